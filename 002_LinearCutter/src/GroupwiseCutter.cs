/*
 * Two separate pieces live here: a progress dialog that runs a spreadsheet export and reports its
 * outcome, and a strip-cutting solver that searches group by group for the best set of cut
 * sequences, with a factory that configures it. The dialog starts a worker from its Shown event
 * and polls it on the UI thread, pumping messages until the worker reports finished or cancelled.
 * The solver's RunSolver forms container groups and wires one shared ItemEvaluator into its
 * layout, fingerprinting and subtree helpers. It then runs greedy and refining passes that mark
 * items used in that evaluator and keep the best RouteCollection seen, and finally places that
 * collection. Search stages check TryUpdate between steps and stop further work once it returns
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Callers must set Bindings, Excel and License before the form is shown, because the Shown handler
/// hands them straight to a new worker.
/// </summary>
public sealed class ExportDialog : Form
{
    private System.ComponentModel.IContainer components;
    private Button hideButton;
    private GroupBox progressGroup;
    private Label waitLabel;
    private Label speedLabel;
    private Label elapsedValueLabel;
    private Label elapsedLabel;
    private Label startValueLabel;
    private Label startLabel;
    private GroupBox errorGroup;
    private Label errorLabel;
    private GroupBox successGroup;
    private Label successLabel;
    public SheetBindings Bindings;
    public ExcelHelper Excel;
    public StringOption License;
    /// <summary>
    /// Set only when polling ends: true when the worker was not cancelled and left an empty Result
    /// string.
    /// </summary>
    public bool Completed;
    /// <summary>
    /// Non-null only from the start of the Shown handler until its polling loop ends; the Hide
    /// button's handler does nothing while it is null.
    /// </summary>
    private ExportWorker worker;

    public ExportDialog()
    {
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The three group boxes share nearly the same position, and only one is meant to be visible at
    /// a time: error and success start hidden and the Shown handler swaps them. The Hide button
    /// cancels a running worker and closes the form; after completion it is relabelled OK and
    /// closes through its DialogResult instead.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportDialog));
        this.hideButton = new System.Windows.Forms.Button();
        this.progressGroup = new System.Windows.Forms.GroupBox();
        this.speedLabel = new System.Windows.Forms.Label();
        this.elapsedValueLabel = new System.Windows.Forms.Label();
        this.elapsedLabel = new System.Windows.Forms.Label();
        this.startValueLabel = new System.Windows.Forms.Label();
        this.startLabel = new System.Windows.Forms.Label();
        this.waitLabel = new System.Windows.Forms.Label();
        this.errorGroup = new System.Windows.Forms.GroupBox();
        this.errorLabel = new System.Windows.Forms.Label();
        this.successGroup = new System.Windows.Forms.GroupBox();
        this.successLabel = new System.Windows.Forms.Label();
        this.progressGroup.SuspendLayout();
        this.errorGroup.SuspendLayout();
        this.successGroup.SuspendLayout();
        this.SuspendLayout();

        this.hideButton.Location = new Point(200, 139);
        this.hideButton.Margin = new Padding(3, 3, 3, 10);
        this.hideButton.Name = "_LWButton1";
        this.hideButton.Size = new Size(75, 27);
        this.hideButton.TabIndex = 2;
        this.hideButton.Text = "Hide";
        this.hideButton.UseVisualStyleBackColor = true;
        this.hideButton.Click += new EventHandler(delegate { if (this.worker != null) { this.worker.Cancel(); this.Close(); } });

        this.progressGroup.Controls.Add(this.speedLabel);
        this.progressGroup.Controls.Add(this.elapsedValueLabel);
        this.progressGroup.Controls.Add(this.elapsedLabel);
        this.progressGroup.Controls.Add(this.startValueLabel);
        this.progressGroup.Controls.Add(this.startLabel);
        this.progressGroup.Controls.Add(this.waitLabel);
        this.progressGroup.Location = new Point(11, 6);
        this.progressGroup.Name = "_LWGroupBox1";
        this.progressGroup.Size = new Size(448, 122);
        this.progressGroup.TabIndex = 3;
        this.progressGroup.TabStop = false;

        this.speedLabel.AutoSize = true;
        this.speedLabel.Location = new Point(18, 91);
        this.speedLabel.Name = "_LWLabel6";
        this.speedLabel.Size = new Size(349, 14);
        this.speedLabel.TabIndex = 5;
        this.speedLabel.Text = "Your computer has sufficient processing speed to calculate the solution in real time.";

        this.elapsedValueLabel.AutoSize = true;
        this.elapsedValueLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
        this.elapsedValueLabel.Location = new Point(120, 62);
        this.elapsedValueLabel.Name = "_LWLabel5";
        this.elapsedValueLabel.Size = new Size(42, 14);
        this.elapsedValueLabel.TabIndex = 4;
        this.elapsedValueLabel.Text = "0:00:00";

        this.elapsedLabel.AutoSize = true;
        this.elapsedLabel.Location = new Point(44, 62);
        this.elapsedLabel.Name = "_LWLabel4";
        this.elapsedLabel.Size = new Size(70, 14);
        this.elapsedLabel.TabIndex = 3;
        this.elapsedLabel.Text = "Elapsed time:";

        this.startValueLabel.AutoSize = true;
        this.startValueLabel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
        this.startValueLabel.Location = new Point(119, 41);
        this.startValueLabel.Name = "_LWLabel3";
        this.startValueLabel.Size = new Size(49, 14);
        this.startValueLabel.TabIndex = 2;
        this.startValueLabel.Text = "00:00:00";

        this.startLabel.AutoSize = true;
        this.startLabel.Location = new Point(15, 40);
        this.startLabel.Name = "_LWLabel2";
        this.startLabel.Size = new Size(99, 14);
        this.startLabel.TabIndex = 1;
        this.startLabel.Text = "Starting time is:";

        this.waitLabel.AutoSize = true;
        this.waitLabel.Location = new Point(15, 16);
        this.waitLabel.Name = "_LWLabel1";
        this.waitLabel.Size = new Size(242, 14);
        this.waitLabel.TabIndex = 0;
        this.waitLabel.Text = "Please wait while your layout is being optimized.";

        this.errorGroup.AutoSize = true;
        this.errorGroup.Controls.Add(this.errorLabel);
        this.errorGroup.Location = new Point(12, 6);
        this.errorGroup.Name = "_LWGroupBox3";
        this.errorGroup.Size = new Size(446, 117);
        this.errorGroup.TabIndex = 4;
        this.errorGroup.TabStop = false;
        this.errorGroup.Text = "Optimization";
        this.errorGroup.Visible = false;

        this.errorLabel.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.errorLabel.ForeColor = Color.Maroon;
        this.errorLabel.Location = new Point(17, 24);
        this.errorLabel.Name = "_LWLabel8";
        this.errorLabel.Size = new Size(389, 69);
        this.errorLabel.TabIndex = 5;
        this.errorLabel.Text = "Error";
        this.errorLabel.TextAlign = ContentAlignment.MiddleCenter;

        this.successGroup.AutoSize = true;
        this.successGroup.Controls.Add(this.successLabel);
        this.successGroup.Location = new Point(12, 6);
        this.successGroup.Name = "_LWGroupBox4";
        this.successGroup.Size = new Size(446, 120);
        this.successGroup.TabIndex = 5;
        this.successGroup.TabStop = false;
        this.successGroup.Visible = false;

        this.successLabel.Font = new Font("Tahoma", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
        this.successLabel.ForeColor = Color.Navy;
        this.successLabel.Location = new Point(17, 24);
        this.successLabel.Name = "_LWLabel9";
        this.successLabel.Size = new Size(389, 69);
        this.successLabel.TabIndex = 5;
        this.successLabel.Text = "";
        this.successLabel.TextAlign = ContentAlignment.MiddleCenter;

        this.AutoScaleDimensions = new SizeF(96.0f, 96.0f);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.AutoSize = true;
        this.ClientSize = new Size(471, 180);
        this.ControlBox = false;
        this.Controls.Add(this.hideButton);
        this.Controls.Add(this.progressGroup);
        this.Controls.Add(this.successGroup);
        this.Controls.Add(this.errorGroup);
        this.Font = new Font("Tahoma", 8.25f);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "Form103";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Optimizing";
        this.Shown += new EventHandler(ExportDialog_Shown);
        this.progressGroup.ResumeLayout(false);
        this.progressGroup.PerformLayout();
        this.errorGroup.ResumeLayout(false);
        this.successGroup.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// The whole export is driven from inside the Shown event. Start runs Exporter.Run on the UI
    /// thread before any thread exists, so an error returned there leaves no thread and the loop
    /// below ends on its first check.
    /// </summary>
    private void ExportDialog_Shown(object sender, EventArgs e)
    {
        this.worker = new ExportWorker();
        this.worker.Excel = this.Excel;
        this.worker.Bindings = this.Bindings;
        this.worker.Option = this.License;
        this.worker.Start();
        // Taken after Start returns, so the synchronous Run step is not counted in the elapsed
        // time.
        DateTime startTime = DateTime.Now;
        this.startValueLabel.Text = startTime.ToLongTimeString();

        // DoEvents keeps the form painting and lets the Hide button's Click run while this handler
        // is still on the stack. Each pass waits 100 ms here plus 10 ms inside IsFinished.
        while (!this.worker.IsFinished())
        {
            TimeSpan elapsed = DateTime.Now.Subtract(startTime);
            // Example: 75 seconds elapsed has Hours 0 and shows "1:15"; 3725 seconds has Hours 1
            // and shows "1:02:05".
            if (elapsed.Hours > 0)
            {
                this.elapsedValueLabel.Text = string.Format("{0:0}:{1:00}:{2:00}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
            }
            else
            {
                this.elapsedValueLabel.Text = string.Format("{0:0}:{1:00}", elapsed.Minutes, elapsed.Seconds);
            }
            Application.DoEvents();
            Thread.Sleep(100);
        }

        this.hideButton.Text = "OK";
        this.hideButton.DialogResult = DialogResult.OK;
        this.speedLabel.Font = new Font(this.speedLabel.Font, FontStyle.Bold);
        // A cancel shows the error box, with errorLabel holding whatever Result contained; a
        // non-empty Result from Run or from the thread also shows the error box.
        this.Completed = !this.worker.Cancelled && string.IsNullOrEmpty(this.worker.Result);
        this.errorLabel.Text = this.worker.Result;
        this.progressGroup.Visible = false;
        this.errorGroup.Visible = !this.Completed;
        this.successGroup.Visible = this.Completed;
        // Clearing the worker means a later click on the button no longer reaches Cancel and acts
        // only through DialogResult.
        this.worker = null;
    }

    /// <summary>
    /// Runs the exporter in two stages: Run on the calling thread, then GetFallbackOutput on a
    /// background thread. Result carries error text, and empty means success.
    /// </summary>
    private sealed class ExportWorker
    {
        public SheetBindings Bindings;
        public ExcelHelper Excel;
        public StringOption Option;
        public ExcelSheetExporter Exporter;
        private Thread thread;
        public bool Cancelled;
        public string Result = string.Empty;

        /// <summary>
        /// Thread body; it overwrites Result, so a non-empty value returned here turns the final
        /// outcome into an error.
        /// </summary>
        private void RunExport()
        {
            this.Result = this.Exporter.GetFallbackOutput();
        }

        /// <summary>
        /// Must be called before IsFinished or Cancel. The background thread starts only when Run
        /// returned an empty string; otherwise thread stays null and the worker counts as finished.
        /// </summary>
        public void Start()
        {
            this.Cancelled = false;
            this.Exporter = new ExcelSheetExporter();

            this.Result = this.Exporter.Run(this.Excel, this.Bindings, this.Option);

            if (string.IsNullOrEmpty(this.Result))
            {
                this.thread = null;
                this.thread = new Thread(this.RunExport);
                this.thread.Start();
            }
        }

        /// <summary>
        /// Polled repeatedly by the dialog. Finish runs on the first call that sees the thread
        /// Stopped with no cancel and an empty Result; since the dialog stops polling once this
        /// returns true, that happens at most once per run.
        /// </summary>
        public bool IsFinished()
        {
            if ((this.thread == null) || this.Cancelled)
            {
                return true;
            }
            else
            {
                Thread.Sleep(10);
                bool stopped = (this.thread.ThreadState == ThreadState.Stopped);

                if (stopped && !this.Cancelled && string.IsNullOrEmpty(this.Result))
                {
                    this.Exporter.Finish();
                }
                return stopped;
            }
        }

        /// <summary>
        /// A no-op when no thread was started. Otherwise the flag makes IsFinished return true at
        /// once without waiting for the thread, and the exporter is asked to refresh.
        /// </summary>
        public void Cancel()
        {
            if (this.thread == null)
            {
                return;
            }
            else
            {
                this.Cancelled = true;
                this.Exporter.RequestRefresh();
            }
        }
    }
}

/// <summary>
/// Sorts containers, splits them into groups of consecutive indices, evaluates cut sequences per
/// group and keeps the best RouteCollection across many passes.
/// </summary>
[ComVisible(false)]
public sealed class GroupwiseCutter : StripCutter
{
    /// <summary>
    /// Shared by layout, subtreeProcessor and every fingerprinter; MarkItems adds sequences to it
    /// or removes them, so each temporary mark must be undone with a matching removal.
    /// </summary>
    private ItemEvaluator evaluator = new ItemEvaluator();
    private SegmentLayout layout = new SegmentLayout();
    /// <summary>
    /// Best collection found so far; replaced only through KeepIfBetter and placed by RunSolver.
    /// </summary>
    private RouteCollection bestRoutes = new RouteCollection();
    private CutJobRunner jobRunner = new CutJobRunner();
    private SubtreeProcessor subtreeProcessor = new SubtreeProcessor();
    /// <summary>
    /// The four group lists are parallel, indexed by group number: first container index, container
    /// count, and the scaled length and strip count of each group's first container. PrepareGroups
    /// fills them.
    /// </summary>
    private IndexCollection groupStarts = new IndexCollection();
    private IndexCollection groupSizes = new IndexCollection();
    private IndexCollection groupLengths = new IndexCollection();
    private IndexCollection groupStripCounts = new IndexCollection();
    /// <summary>
    /// Reused by FindBestCandidate and cleared at the start of each call.
    /// </summary>
    private RouteCollection candidates = new RouteCollection();
    /// <summary>
    /// Passed to SetCostFactor by ConfigureEvaluator when overlap is allowed; Optimize switches it
    /// between 0.65 and 0.9.
    /// </summary>
    private double fillRatio = 0.9;
    private delegate void CandidateAdjuster(SolutionCandidate candidate);

    /// <summary>
    /// Copies the cutter's settings into the target's inner evaluator. SpanCount is minOffset for
    /// any bound mode other than Linear and 0 for Linear. The cost factor is set only when overlap
    /// is allowed.
    /// </summary>
    private void ConfigureEvaluator(ItemEvaluator target)
    {
        target.GetEvaluator().SetMaxDepth(this.GetPrecision());
        target.GetEvaluator().Items = this.PlacedParts;
        target.GetEvaluator().GetNodeStore().Nodes = this.PlacedParts;

        if (this.GetBoundMode() != BoundMode.Linear)
        {
            target.GetEvaluator().SpanCount = minOffset;
        }
        else
        {
            target.GetEvaluator().SpanCount = 0;
        }
        target.GetEvaluator().SetAllowSwap(this.AllowsHorizontalRotation());
        target.GetEvaluator().SetAllowMove(this.AllowsVerticalRotation());
        target.GetEvaluator().SetMaxDepth(this.GetPrecision());
        target.GetEvaluator().Reset();
        target.GetEvaluator().SetIsActive(this.IsComplete());
        target.GetEvaluator().SetUseHeuristic(this.useHeuristic);
        target.GetEvaluator().SetDepthLimit(this.maxIterations);

        if (this.allowsOverlap)
        {
            target.GetEvaluator().SetCostFactor(this.fillRatio);
        }
        target.GetEvaluator().SetIsLocked(this.IsCheckingEnabled());
        target.GetEvaluator().IsPending = this.IsPrepared();
        target.GetEvaluator().IsVisible = this.allowsOverlap;
        target.SetState(this.GetState());
    }

    /// <summary>
    /// Points layout and subtreeProcessor at the same parts and at the shared evaluator, so they
    /// and the search read the same evaluator state.
    /// </summary>
    private void ConfigureLayout()
    {
        this.layout.Network = context;
        this.layout.Nodes = PlacedParts;
        this.layout.Items2 = this.GetSolutionSet();
        this.layout.flipStates = this.FlipFlags;
        this.layout.scale = this.UnitScale;
        this.layout.Output = this.GetSettings();
        this.layout.SetOwner(this.evaluator);

        this.subtreeProcessor.Nodes = this.PlacedParts;
        this.subtreeProcessor.SetOwner(this.evaluator);
    }

    /// <summary>
    /// Places one sequence from container start. An empty sequence leaves every counter untouched.
    /// ComputeStripCount after SwitchToContainer refreshes StripCount and ScaledLength for that
    /// container, and the layout reads both.
    /// </summary>
    private void PlaceSequence(CutSequence sequence, int start)
    {
        if (sequence.GetCount() == 0)
        {
            return;
        }

        this.SwitchToContainer(start);
        this.ComputeStripCount();

        this.layout.Items = sequence;
        this.FingerprintSequence(this.layout.Items, start);
        this.layout.offset = start;
        this.layout.SetSecondaryIndex(this.StripCount);
        this.layout.SetTertiaryIndex(this.ScaledLength);
        this.layout.gridUnit = LeftMargin;
        this.layout.angleTolerance = this.verticalPadding;
        this.layout.directMode = this.allowsOverlap;
        this.layout.rotatedMode = this.isLocked;

        this.errorMessage = this.layout.Arrange();

        // Arrange reports failure as text. On success, a 3-item sequence at start 4 marks
        // containers 4, 5 and 6 movable and adds 3 to precisionLevel.
        if (string.IsNullOrEmpty(this.errorMessage))
        {
            this.offsetCount -= this.layout.GetPlacedCount();
            this.precisionLevel += this.layout.Items.GetCount();

            for (int index = start; index < start + this.layout.Items.GetCount(); index++)
            {
                this.GetContainers()[index].SetMovable(true);
            }
            this.MarkItems(this.layout.Items, true);
        }
    }

    protected override void OnAfterPlacement()
    {
    }

    protected void MarkItems(CutSequence sequence, bool add)
    {
        this.evaluator.AddItems(sequence, add);
    }

    /// <summary>
    /// Feeds the plan only groups whose current item depth equals mode. Example: groups with
    /// lengths 120, 120 and 80 and sizes 2, 3 and 1 give keys 120 (count 5) and 80 (count 1).
    /// groupByLength[120] ends on the second group, because later groups overwrite earlier ones.
    /// </summary>
    private SortedPlan BuildPlan(Dictionary<int, int> groupByLength, BitArray excluded, List<int> partIndexes, int mode, out bool hasCrossLinks)
    {
        hasCrossLinks = false;
        SortedPlan plan = new SortedPlan();
        plan.SetMaxGap(minOffset);
        plan.SetScaleBase(this.LeftMargin);
        plan.SetScaleExponent(this.RightMargin);
        plan.SetMirrorMode(this.showPreview);
        plan.SetStrictMatch(this.allowSwap);
        plan.SetAllowBothSides(this.keepSorted);
        plan.SetBlockSize(seedValue);
        plan.SetThreshold(blendFactor);

        for (int group = 0; group < this.groupSizes.GetCount(); group++)
        {
            int size = this.groupSizes[group];
            int start = this.groupStarts[group];
            this.SwitchToContainer(start);
            this.ComputeStripCount();

            if (this.GetCurrentItem().GetDepth() == mode)
            {
                groupByLength[this.ScaledLength] = group;
                plan.AddOrIncrement(this.ScaledLength, size);
            }
        }

        // With no matching group, null tells the caller to add no routes.
        if (plan.GetKeys().GetCount() == 0)
        {
            return null;
        }

        // partIndexes keeps the source part of each plan entry in AddEntry order, so skipping
        // excluded parts leaves no gaps in the plan.
        partIndexes.Clear();

        for (int part = 0; part < this.PlacedParts.Length; part++)
        {
            if (excluded[part])
            {
                continue;
            }

            RotatableRect rect = this.PlacedParts[part];
            partIndexes.Add(part);
            plan.AddEntry(rect.Width, rect.ScaleX, rect.ScaleY);
        }
        hasCrossLinks = plan.HasCrossLinks();
        return plan;
    }

    /// <summary>
    /// Solves the plan with jobRunner under its time limit, then turns each used length into a
    /// sequence and records it as a route at the start of the group that length maps to.
    /// </summary>
    private void CollectGroupRoutes(RouteCollection routes, BitArray excluded, int mode, out bool hasCrossLinks)
    {
        SortedPlan plan;
        int index, length;
        Dictionary<int, int> groupByLength = new Dictionary<int, int>();
        List<int> partIndexes = new List<int>();

        plan = this.BuildPlan(groupByLength, excluded, partIndexes, mode, out hasCrossLinks);

        if (plan == null)
        {
            return;
        }
        plan.PrepareIndexes();
        this.jobRunner.Context = plan;
        this.jobRunner.SetState(this.GetState());
        this.jobRunner.RunTimed();
        plan.CommitIndexes();

        // When TryUpdate returns true, the solved plan is discarded and routes gains nothing.
        if (this.TryUpdate())
        {
            return;
        }
        this.subtreeProcessor.SetSecondaryIndex(this.StripCount);

        for (index = 0; index < plan.GetUsed().GetCount(); index++)
        {
            length = plan.GetKeys()[index];
            CutSequence sequence = this.subtreeProcessor.BuildRecordSet(plan, length, this.GetSolutionSet(), excluded, partIndexes);

            if (sequence != null)
            {
                int group = groupByLength[length];
                int start = this.groupStarts[group];
                routes.AddOrUpdate(start, group, sequence, true, length);
            }
        }
    }

    /// <summary>
    /// Both depth modes share one excluded set and one routes collection. proceed is cleared when
    /// either plan reports cross-links, or when any trail node in the kept routes holds more than
    /// 100 items.
    /// </summary>
    private void RunGroupwiseSearch(ref bool proceed)
    {
        RouteCollection routes = new RouteCollection();
        routes.changed = true;
        int index;
        BitArray excluded = new BitArray(this.GetSolutionSet().GetCount(), false);
        this.isLocked = false;
        bool hasCrossLinks;

        this.CollectGroupRoutes(routes, excluded, 1, out hasCrossLinks);
        if (hasCrossLinks)
        {
            this.isLocked = true;
        }

        this.CollectGroupRoutes(routes, excluded, 0, out hasCrossLinks);
        if (hasCrossLinks)
        {
            this.isLocked = true;
        }

        if (this.isLocked)
        {
            proceed = false;
        }
        // Runs even after proceed is cleared, so these plan-based routes can still become the best
        // result.
        this.KeepIfBetter(routes);

        if (proceed)
        {
            foreach (SolutionCandidate candidate in routes.Routes)
            {
                for (index = 0; index < candidate.Trail.GetCount(); index++)
                {
                    NodeChain node = candidate.Trail[index];

                    if (node.GetCount() > 100)
                    {
                        proceed = false;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the group's containers not yet covered by placed. Example: size 5 with placed weight
    /// 2 leaves 3. With countActive, only those 3 containers with depth above 0 are counted.
    /// Evaluation starts at the first uncovered container.
    /// </summary>
    private CutSequence EvaluateGroup(RouteCollection routes, RouteCollection placed, int group, int precision, bool complete, bool firstOption, bool secondOption, bool countActive)
    {
        int count, placedCount, index;
        CutSequence sequence = null;
        placedCount = placed != null ? placed.GetWeight(group) : 0;
        count = this.groupSizes[group] - placedCount;

        if (count > 0)
        {
            if (countActive)
            {
                count = 0;
                index = this.groupStarts[group] + placedCount;

                for (int end = this.groupStarts[group] + this.groupSizes[group]; end > index; index++)
                {
                    if (this.GetContainers()[index].GetDepth() > 0)
                    {
                        count++;
                    }
                }
            }
        }

        if (count > 0)
        {
            index = this.groupStarts[group] + placedCount;
            sequence = this.EvaluateSequence(routes, index, group, count, precision, complete, firstOption, secondOption);
        }
        return sequence;
    }

    /// <summary>
    /// Evaluates every group independently, pools the routes in candidates and asks for the best.
    /// Returns null when nothing with a non-zero item size qualifies.
    /// </summary>
    private SolutionCandidate FindBestCandidate(int precision, RouteCollection placed, bool complete, bool strict, bool firstOption, bool secondOption, bool countActive)
    {
        this.candidates.Clear();
        RouteCollection groupRoutes;
        int group;

        for (group = 0; group < this.groupSizes.GetCount(); group++)
        {
            groupRoutes = new RouteCollection();
            this.EvaluateGroup(groupRoutes, placed, group, precision, complete, firstOption, secondOption, countActive);
            this.candidates.AddAll(groupRoutes, false);
            // EvaluateSequence marks its sequence as used; undoing that here makes each group see
            // the same marks as the first group did.
            this.MarkUsed(groupRoutes, false);
        }
        // strict only applies when checking is enabled. The last flag is true when either rotation
        // direction is disallowed.
        SolutionCandidate best = this.candidates.SelectBest(this.offsetCount, !this.IsCheckingEnabled() ? false : strict, complete, !this.AllowsHorizontalRotation() || !this.AllowsVerticalRotation());

        // A chosen candidate with zero total item size counts as none. Only a strict call retries,
        // non-strict, over the same pool.
        if (best == null || (best.Trail.SumItemSizes() == 0))
        {
            best = null;

            if (this.candidates.Routes.Count > 0)
            {
                if (strict)
                {
                    best = this.candidates.SelectBest(this.offsetCount, false, complete, !this.AllowsHorizontalRotation() || !this.AllowsVerticalRotation());
                }
            }
        }
        return best;
    }

    /// <summary>
    /// Takes the best non-strict candidate until none is left. Each chosen candidate stays marked
    /// and is added to placed with weights.
    /// </summary>
    private void FillGreedy(int precision, bool complete, bool firstOption, bool secondOption, RouteCollection placed)
    {
        while (true)
        {
            SolutionCandidate candidate = this.FindBestCandidate(precision, placed, complete, false, firstOption, secondOption, true);

            if (candidate == null)
            {
                return;
            }
            this.MarkUsed(candidate, true);
            placed.AddAll(candidate, true);
        }
    }

    /// <summary>
    /// One pass: a greedy fill, then refining picks that are each kept if better, then a layout
    /// solve over everything placed.
    /// </summary>
    private void RunPass(int precision, CandidateAdjuster adjuster, bool complete, bool firstOption, bool secondOption)
    {
        RouteCollection placed = new RouteCollection();
        this.FillGreedy(precision, complete, firstOption, secondOption, placed);
        SolutionCandidate candidate;
        bool strict = true;

        // Only the first pick is strict. The loop ends when no candidate is found or TryUpdate
        // returns true.
        do
        {
            candidate = this.FindBestCandidate(precision, placed, complete, strict, firstOption, secondOption, false);

            if (candidate == null) { break; }
            strict = false;
            this.MarkUsed(candidate, true);
            placed.AddAll(candidate, true);
            this.KeepIfBetter(placed);

            // The adjuster runs on a candidate that is unmarked and removed from placed first,
            // then marked and added back, so the evaluator and placed both reflect its adjusted
            // trail.
            if (adjuster != null)
            {
                this.MarkUsed(candidate, false);
                placed.RemoveWeight(candidate.ToIndex, candidate.Trail.GetCount());
                adjuster(candidate);
                this.MarkUsed(candidate, true);
                placed.AddAll(candidate, false);
            }
        } while (!this.TryUpdate());

        // A non-null candidate means TryUpdate ended the loop, so the layout solve and the final
        // comparison are skipped.
        if (candidate != null)
        {
            return;
        }
        this.SolveLayout(placed);

        this.KeepIfBetter(placed);
        // Unmarking everything placed lets the next pass start from the same evaluator state.
        this.MarkUsed(placed, false);
    }

    /// <summary>
    /// Keeps a fraction based on the first trail weight times 0.35; a first weight of 200 gives 70.
    /// </summary>
    private void TrimCandidate(SolutionCandidate candidate)
    {
        candidate.KeepFraction(this.evaluator, candidate.Trail.GetWeights()[0] * (1.0d - 0.65));
    }

    /// <summary>
    /// Runs the four passes with trimming. A single group in complete mode also gets four untrimmed
    /// passes. The best routes' weights are cleared before returning.
    /// </summary>
    private bool OptimizeWithPrecision(int precision, bool secondOption)
    {
        this.RunAllPasses(precision, new CandidateAdjuster(this.TrimCandidate), secondOption);

        if ((this.groupSizes.GetCount() == 1) && this.IsComplete())
        {
            this.RunAllPasses(precision, null, secondOption);
        }

        if (this.bestRoutes != null)
        {
            this.bestRoutes.ClearWeights();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Regroups a sequence by its fingerprint blocks. When every block has one item, the sequence
    /// is left unchanged and false is returned. Example: block counts 3, 1 and 2 give a new 5-item
    /// sequence with Cost raised by 2, and the single-item block is dropped.
    /// </summary>
    private bool MergeBlocks(ref CutSequence sequence, int start)
    {
        int index;
        List<GridOffset> blocks = new List<GridOffset>();
        this.FingerprintSequence(sequence, 0, blocks);
        bool merged;
        int offset;
        CutSequence result = new CutSequence();
        merged = false;

        for (index = 0; index < blocks.Count; index++)
        {
            if (blocks[index].Count > 1)
            {
                merged = true;
                break;
            }
        }

        if (!merged)
        {
            return merged;
        }

        for (index = 0; index < blocks.Count; index++)
        {
            int position;
            GridOffset block = blocks[index];

            if (block.Count > 1)
            {
                for (offset = 0; offset < block.Count; offset++)
                {
                    position = block.Start + offset;
                    result.AddItem(sequence[position], sequence.GetWeights()[position]);
                }
                result.Cost++;
            }
            else
            {
                merged = true;
            }
        }
        sequence = result;
        return merged;
    }

    /// <summary>
    /// Sets the evaluator depth and activity, makes start the current container and asks the
    /// evaluator for sections covering count containers. A successful result is recorded in routes
    /// under the group.
    /// </summary>
    private CutSequence EvaluateSequence(RouteCollection routes, int start, int group, int count, int precision, bool complete, bool firstOption, bool secondOption)
    {
        this.evaluator.GetEvaluator().SetMaxDepth(precision);
        this.evaluator.GetEvaluator().SetIsActive(complete);
        this.unusedCount = start;
        this.SwitchToContainer(this.unusedCount);
        this.ComputeStripCount();
        CutSequence sequence = null;

        if (this.evaluator.Process(this.ScaledLength, this.StripCount, count, firstOption, secondOption))
        {
            sequence = this.evaluator.GetEvaluator().GetSections();

            if (sequence != null)
            {
                sequence = sequence.Slice();
                double weight;

                // Route weight is the group's scaled length when overlap is allowed, and otherwise
                // the area of the starting container.
                if (this.allowsOverlap)
                {
                    weight = this.groupLengths[group];
                }
                else
                {
                    weight = this.GetContainers()[start].GetHeight() * this.GetContainers()[start].GetWidth();
                }

                // Block merging is done while the sequence is unmarked, and the merged sequence is
                // what gets marked and recorded.
                if (complete && this.IsComplete())
                {
                    this.MarkItems(sequence, false);
                    MergeBlocks(ref sequence, this.unusedCount);
                }
                this.MarkItems(sequence, true);
                routes.AddOrUpdate(start, group, sequence, false, weight);
            }
        }
        return sequence;
    }

    protected void FingerprintSequence(CutSequence sequence, int start)
    {
        this.FingerprintSequence(sequence, start, this.GetBlocks());
    }

    /// <summary>
    /// Fills blocks from the sequence. minRun comes from maxIterations, and the linear walk is used
    /// when overlap is allowed.
    /// </summary>
    protected void FingerprintSequence(CutSequence sequence, int start, List<GridOffset> blocks)
    {
        TreeFingerprinter fingerprinter = new TreeFingerprinter();
        fingerprinter.SetOwner(this.evaluator);
        fingerprinter.Items = sequence;
        fingerprinter.Nodes = this.PlacedParts;
        fingerprinter.SetBlocks(blocks);
        fingerprinter.minRun = this.maxIterations;
        fingerprinter.useLinearWalk = this.allowsOverlap;
        fingerprinter.Prepare(start, true);
    }

    protected override void BuildBlocks()
    {
    }

    /// <summary>
    /// Resets offsetCount to the solution set size, then places routes in order and stops at the
    /// first one that leaves an error message.
    /// </summary>
    private void PlaceRoutes(RouteCollection routes)
    {
        this.offsetCount = this.GetSolutionSet().GetCount();

        SolutionCandidate candidate;

        for (int index = 0; index < routes.Routes.Count; index++)
        {
            candidate = routes.Routes[index];
            this.PlaceSequence(candidate.Trail, candidate.FromIndex);

            if (!string.IsNullOrEmpty(this.errorMessage))
            {
                return;
            }
        }
    }

    private void MarkUsed(RouteCollection routes, bool add)
    {
        if (routes == null) { return; }

        for (int index = 0; index < routes.Routes.Count; index++)
        {
            this.MarkUsed(routes.Routes[index], add);
        }
    }

    private void MarkUsed(SolutionCandidate candidate, bool add)
    {
        if ((candidate != null))
        {
            this.MarkItems(candidate.Trail, add);
        }
    }

    /// <summary>
    /// Break indices split the sorted containers into groups. Example: breaks 0, 3 and 7 over 10
    /// containers give groups (0, 3), (3, 4) and (7, 3), and the last group runs to the end.
    /// </summary>
    private void PrepareGroups()
    {
        this.FinalizeParts();
        this.GetContainers().SortByArea(!this.logResults);

        IndexCollection breaks = this.CollectBreakIndices();

        this.groupStarts.SetCount(0);
        this.groupSizes.SetCount(0);
        int previous = -1;

        for (int index = 0; index < breaks.GetCount(); index++)
        {
            if ((previous > -1))
            {
                this.groupStarts.Add(previous);
                this.groupSizes.Add(breaks[index] - previous);
            }
            previous = breaks[index];
        }
        this.groupStarts.Add(previous);
        this.groupSizes.Add(this.GetContainers().GetCount() - previous);

        this.groupLengths.Clear();
        this.groupStripCounts.Clear();

        // Length and strip count are read from each group's first container only.
        for (int group = 0; group < this.groupStarts.GetCount(); group++)
        {
            this.SwitchToContainer(this.groupStarts[group]);
            this.ComputeStripCount();
            this.groupStripCounts.Add(this.StripCount);
            this.groupLengths.Add(this.ScaledLength);
        }
    }

    /// <summary>
    /// Hands the group lists to the solver, which works on routes using the shared evaluator.
    /// </summary>
    private void SolveLayout(RouteCollection routes)
    {
        LayoutSolver solver = new LayoutSolver();
        solver.options = this.evaluator;
        solver.network = routes;
        solver.indexes = this.groupStarts;
        solver.sizes = this.groupSizes;
        solver.weights = this.groupLengths;
        solver.scales = this.groupStripCounts;
        solver.Solve();
    }

    /// <summary>
    /// bestRoutes is kept as the same object: when ChooseBetter picks the new collection, its
    /// routes and changed flag are copied in.
    /// </summary>
    private void KeepIfBetter(RouteCollection routes)
    {
        RouteCollection better = RouteCollection.ChooseBetter(this.bestRoutes, routes, this.offsetCount, this.IsCheckingEnabled(), this.IsComplete(), !this.AllowsVerticalRotation() || !this.AllowsHorizontalRotation());

        if (ReferenceEquals(better, routes))
        {
            this.bestRoutes.Clear();
            this.bestRoutes.AddAll(routes, true);
            this.bestRoutes.changed = routes.changed;
        }
    }

    /// <summary>
    /// Four passes in a fixed order, with complete off then on and the first option on then off,
    /// stopping as soon as TryUpdate returns true.
    /// </summary>
    private void RunAllPasses(int precision, CandidateAdjuster adjuster, bool secondOption)
    {
        this.RunPass(precision, adjuster, false, true, secondOption);

        if (this.TryUpdate())
        {
            return;
        }
        this.RunPass(precision, adjuster, false, false, secondOption);

        if (this.TryUpdate())
        {
            return;
        }
        this.RunPass(precision, adjuster, true, true, secondOption);

        if (this.TryUpdate())
        {
            return;
        }
        this.RunPass(precision, adjuster, true, false, secondOption);

        this.TryUpdate();
    }

    /// <summary>
    /// Without overlap, precision 2 is tried first when the configured precision is higher, then
    /// the full precision, each with the second option off and then on. With overlap, the
    /// plan-based search runs, and the precision-3 passes follow only if proceed survives.
    /// </summary>
    private void Optimize()
    {
        this.precisionLevel = 0;

        if (!this.allowsOverlap)
        {
            if (this.GetPrecision() > 2)
            {
                this.OptimizeWithPrecision(2, false);
                if (this.TryUpdate()) return;

                this.OptimizeWithPrecision(2, true);
                if (this.TryUpdate()) return;
            }

            this.OptimizeWithPrecision(this.GetPrecision(), false);
            if (this.TryUpdate()) return;

            this.OptimizeWithPrecision(this.GetPrecision(), true);
            if (this.TryUpdate()) return;
        }
        else
        {
            // A non-zero seedValue skips the precision-3 passes and the normalization below.
            bool proceed = (this.seedValue == 0);
            this.RunGroupwiseSearch(ref proceed);

            if (this.TryUpdate()) return;

            if (proceed)
            {
                this.fillRatio = 0.65D;
                this.OptimizeWithPrecision(3, false);
                if (this.TryUpdate()) return;

                this.OptimizeWithPrecision(3, true);
                if (this.TryUpdate()) return;

                if (this.IsComplete())
                {
                    this.fillRatio = 0.9;
                    this.OptimizeWithPrecision(3, false);
                    if (this.TryUpdate()) return;

                    this.OptimizeWithPrecision(3, true);
                    if (this.TryUpdate()) return;
                }
                // ShiftForest runs only when normalization left bestRoutes unchanged.
                this.subtreeProcessor.Normalize(this.bestRoutes, this.forceRefresh);

                if (!this.bestRoutes.changed)
                {
                    this.subtreeProcessor.ShiftForest(this.bestRoutes, this.RightMargin);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when Prepare fails. Blocks, best routes and context are reset before Optimize,
    /// and the context is sized to the container count.
    /// </summary>
    protected override bool RunSolver()
    {
        if (!this.Prepare())
        {
            return false;
        }
        this.PrepareGroups();

        this.ConfigureEvaluator(this.evaluator);
        this.ConfigureLayout();

        if (this.GetSettings() != null)
        {
            this.GetSettings().ClearItems();
        }
        this.GetBlocks().Clear();

        this.bestRoutes.Clear();
        this.GetContext().Reset();
        this.GetContext().SetCount(this.GetContainers().GetCount());

        this.Optimize();

        // An empty best result is an error only when checking is enabled, and the message depends
        // on the bound mode.
        if ((this.bestRoutes.TotalCount() == 0) && this.IsCheckingEnabled())
        {
            if (this.GetBoundMode() != BoundMode.Linear)
            {
                this.errorMessage = "No valid pattern was found on the sheet. Please adjust your parameters and try again.";
            }
            else
            {
                this.errorMessage = "No cuts were generated. If you used an excess piece on entry please try to reduce its size so that it can fit on the sheet. Please adjust your parameters and try again.";
            }
        }
        else
        {
            this.PlaceRoutes(this.bestRoutes);
        }
        return string.IsNullOrEmpty(this.errorMessage);
    }
}

[ComVisible(false)]
public sealed class Builder
{
    /// <summary>
    /// A positive minimumSize selects RowToRow bounds with that size; zero or a negative value
    /// selects Linear with size 0.
    /// </summary>
    public static SolverBase2 Create(bool allowsOverlap, int precision, GeometryCollection context, ItemList settings, List<GridOffset> blocks, double widthStep, double heightStep, double areaStep, double marginStep, double minimumSize, double completeThreshold, int maxIterations, int decimalDigits, double horizontalPadding, double verticalPadding, bool showPreview, bool allowSwap, bool keepSorted, bool useHeuristic, int seedValue, double blendFactor, bool logResults, bool forceRefresh)
    {
        StripCutter cutter = new GroupwiseCutter();

        if (minimumSize > 0D)
        {
            cutter.SetBoundMode(BoundMode.RowToRow);
            cutter.SetMinimumSize(minimumSize);
        }
        else
        {
            cutter.SetBoundMode(BoundMode.Linear);
            cutter.SetMinimumSize(0.0D);
        }
        cutter.SetBlocks(blocks);
        cutter.allowsOverlap = allowsOverlap;
        cutter.SetBlocks(blocks);
        cutter.SetWidthStep(widthStep);
        cutter.SetHeightStep(heightStep);
        cutter.SetAreaStep(areaStep);
        cutter.SetMarginStep(marginStep);
        cutter.SetContext(context);
        cutter.SetSettings(settings);
        cutter.DecimalDigits = decimalDigits;
        // Only the sign of completeThreshold is used, and maxIterations is applied only in
        // complete mode.
        cutter.SetComplete((completeThreshold > 0D));
        if (cutter.IsComplete())
        {
            cutter.maxIterations = maxIterations;
        }
        cutter.SetPrecision(precision);
        cutter.horizontalPadding = horizontalPadding;
        cutter.verticalPadding = verticalPadding;
        cutter.showPreview = showPreview;
        cutter.allowSwap = allowSwap;
        cutter.useHeuristic = useHeuristic;
        cutter.seedValue = seedValue;
        cutter.blendFactor = blendFactor;
        cutter.keepSorted = keepSorted;
        cutter.logResults = logResults;
        cutter.forceRefresh = forceRefresh;
        return cutter;
    }
}
