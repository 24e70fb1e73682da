/*
 * Provides the shared pipeline of a placement solver, and subclasses supply RunSolver,
 * PrepareSolution and the virtual hooks. Solve first checks inputs and makes the widest container
 * current. It then applies the size, threshold and minimum-size checks, runs the solver with its
 * exceptions captured, and on success checks overlaps, computes the unused fraction, sorts the
 * placed items, checks them against the evaluator's rectangles and groups the containers into
 * blocks. When a step fails, errorMessage holds the reason and Solve returns false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public abstract class SolverBase2 : ThrottledUpdater
{
  public bool allowSwap = true;

  public double blendFactor = 0.5;

  private ItemList items;

  private SortableItemList containers;
  private IndexedResultSet parameters;
  private List<GridOffset> blocks;

  private double utilization = 0.0;
  /// <summary>
  /// Defaults to 1E+20, so unless set, no container exceeds it in TryFitCurrentItem.
  /// </summary>
  private double threshold = 1E+20;
  private int currentIndex = 0;
  private int finalCount = 0;
  private bool checkingEnabled = true;
  private ChartKind rotationMode = ChartKind.lcFrameCutter1And2;
  private bool prepared = false;
  private BoundMode boundMode = BoundMode.lcAllowNoContour;
  private double minimumSize = 0.0;
  private double upperLimit = 0.0;
  private bool complete = false;
  /// <summary>
  /// Margin in the overlap tests: edges closer than this count as touching, not overlapping.
  /// </summary>
  protected double tolerance = 0.0001;
  protected TreeNode2 currentItem;
  protected string errorMessage;
  protected int precisionLevel = 1;
  protected ColumnBase evaluator;
  protected int unusedCount;
  protected int offsetCount;
  public bool allowsOverlap;
  public bool isLocked;
  public double horizontalPadding;
  public double verticalPadding;
  public bool showPreview;
  public bool keepSorted;
  public bool useHeuristic;
  public int maxIterations;
  public int seedValue;

  public bool logResults;
  public bool forceRefresh;

  protected SolverBase2()
    : base()
  {
  }

  protected abstract bool RunSolver();

  protected abstract void PrepareSolution();

  protected bool AreApproxEqual(double first, double second)
  {
    return MathTools.AlmostEquals(first, second, this.tolerance);
  }

  protected int GetCurrentIndex()
  {
    return this.currentIndex;
  }

  /// <summary>
  /// Stores the fraction left unused, not the fraction filled. The total comes from the containers'
  /// total extent when any are selected, otherwise from the current item's area, and falls back to
  /// 1.0. Example: total 200 and used 150 gives 0.25.
  /// </summary>
  protected void ComputeUtilization()
  {
    double totalArea = 1.0;
    if (this.GetContainers().CountSelected() == 0)
    {
      if (this.currentItem != null)
        totalArea = this.currentItem.GetArea();
    }
    else
      totalArea = this.GetContainers().TotalExtent();
    double usedArea = this.GetContainers().TotalSelectedWeight();
    this.utilization = 1.0 - usedArea / totalArea;
  }

  /// <summary>
  /// Fails when the solution set or the container list is missing, or when any container has a
  /// width or height of zero or less; an empty container list passes.
  /// </summary>
  protected virtual bool ValidateInputs()
  {
    if (this.GetSolutionSet() == null || this.GetContainers() == null)
      return false;
    for (int index = 0; index < this.GetContainers().GetCount(); ++index)
    {
      if (this.GetContainers()[index].GetWidth() <= 0.0)
      {
        this.errorMessage = string.Format(StringResolver.Resolve(-605690824), (object) index, (object) this.GetContainers()[index].GetWidth());
        return false;
      }
      if (this.GetContainers()[index].GetHeight() <= 0.0)
      {
        this.errorMessage = string.Format(StringResolver.Resolve(-605690446), (object) index, (object) this.GetContainers()[index].GetHeight());
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Keeps the first container with the strictly largest width, so later containers of equal width
  /// do not replace it.
  /// </summary>
  protected void SelectLargestContainer()
  {
    double maxWidth = 0.0;
    for (int index = 0; index < this.containers.GetCount(); ++index)
    {
      if (this.containers[index].GetWidth() > maxWidth)
      {
        this.currentItem = this.containers[index];
        maxWidth = this.currentItem.GetWidth();
      }
    }
  }

  protected virtual void OnContainerChanged()
  {
  }

  /// <summary>
  /// Sets the index directly without calling SelectItem on the list, unlike SwitchToContainer.
  /// </summary>
  protected void ResetToFirstContainer()
  {
    this.currentIndex = 0;
    this.currentItem = this.containers[this.currentIndex];
    this.OnContainerChanged();
  }

  /// <summary>
  /// Reads the index back from the list's selection after SelectItem, so currentIndex follows what
  /// the list reports.
  /// </summary>
  protected void SwitchToContainer(int index)
  {
    this.containers.SelectItem(index);
    this.currentIndex = this.containers.GetSelectedIndex();
    this.currentItem = this.containers[this.currentIndex];
    this.OnContainerChanged();
  }

  /// <summary>
  /// Past the last container, currentItem becomes null and false is returned.
  /// </summary>
  protected virtual bool AdvanceToNext()
  {
    ++this.currentIndex;
    if (this.currentIndex < this.containers.GetCount())
    {
      this.SwitchToContainer(this.currentIndex);
      return true;
    }
    this.currentItem = (TreeNode2) null;
    return false;
  }

  protected virtual bool CanRotate()
  {
    return false;
  }

  protected virtual void OnBeforeRun()
  {
  }

  protected virtual void OnAfterPlacement()
  {
  }

  /// <summary>
  /// Swaps X with Y and width with height for each item, mirroring the layout across the diagonal.
  /// </summary>
  protected void TransposeItems(ItemList list)
  {
    if (list == null)
      return;

    for (int index = 0; index < list.GetCount(); ++index)
    {
      LayoutItem item = list[index];
      double swap = item.GetX();
      item.SetX(item.GetY());
      item.SetY(swap);
      swap = item.GetWidth();
      item.SetWidth(item.GetHeight());
      item.SetHeight(swap);
    }
  }

  protected void TransposeSolution()
  {
    this.TransposeItems(this.GetSolutionSet());
    this.GetContainers().Rotate();
  }

  /// <summary>
  /// An item whose IsVisible is false fails when its width exceeds limit. A visible item fails only
  /// when both its width and height exceed limit. Example with limit 100: a visible item of 120 by
  /// 80 passes, one of 120 by 110 fails.
  /// </summary>
  protected bool VerifyItemsWithin(double limit, string limitName)
  {
    for (int index = 0; index < this.GetSolutionSet().GetCount(); ++index)
    {
      LabeledArc item = (LabeledArc) this.GetSolutionSet()[index];
      if (!item.IsVisible() && item.GetWidth() > limit || item.IsVisible() && (item.GetWidth() > limit && item.GetHeight() > limit))
      {
        this.errorMessage = string.Format(StringResolver.Resolve(-605690612), (object) item.GetLabelText(), (object) limitName);
        return false;
      }
    }
    return true;
  }

  protected virtual bool CheckItemsFit()
  {
    return this.VerifyItemsWithin(this.GetCurrentItem().GetWidth(), StringResolver.Resolve(-605690584));
  }

  /// <summary>
  /// Only lcNoContourShorterThanMinStripWidth checks anything: widths below the minimum fail, and
  /// heights below it fail too unless allowsOverlap is set. Items without label text are named by
  /// their index in the message.
  /// </summary>
  private bool CheckMinimumSizes()
  {
    if (this.GetBoundMode() == BoundMode.lcAllowNoContour)
      return true;

    for (int index = 0; index < this.GetSolutionSet().GetCount(); ++index)
    {
      LabeledArc item = (LabeledArc) this.GetSolutionSet()[index];
      if (this.GetBoundMode() == BoundMode.lcNoContourShorterThanMinStripWidth)
      {
        if (item.GetWidth() < this.GetMinimumSize())
        {
          string str = !(item.GetLabelText() == string.Empty) ? item.GetLabelText() : index.ToString();
          this.errorMessage = string.Format(StringResolver.Resolve(-605690127), (object) str, (object) item.GetWidth(), (object) this.GetMinimumSize());
          return false;
        }
        if (!this.allowsOverlap && item.GetHeight() < this.GetMinimumSize())
        {
          string str = !(item.GetLabelText() == string.Empty) ? item.GetLabelText() : index.ToString();
          this.errorMessage = string.Format(StringResolver.Resolve(-605690189), (object) str, (object) item.GetHeight(), (object) this.GetMinimumSize());
          return false;
        }
      }
    }
    return true;
  }

  protected bool CheckItemLimits(double limit)
  {
    for (int index = 0; index < this.GetSolutionSet().GetCount(); ++index)
    {
      LabeledArc item = (LabeledArc) this.GetSolutionSet()[index];
      if (item.GetWidth() > limit || item.GetHeight() > limit)
      {
        string str = !(item.GetLabelText() == string.Empty) ? item.GetLabelText() : index.ToString();
        this.errorMessage = string.Format(StringResolver.Resolve(-605690255), (object) str);
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Compares the threshold with the current container's width and height. When rotation is
  /// allowed, it fails only if both exceed it and otherwise narrows the rotation mode; when it is
  /// not, a wide container fails and every item must fit within the threshold.
  /// </summary>
  protected bool TryFitCurrentItem()
  {
    bool flag = this.GetThreshold() < this.GetCurrentItem().GetWidth();
    if (this.CanRotate())
    {
      bool heightExceeds = this.GetThreshold() < this.GetCurrentItem().GetHeight();
      if (heightExceeds)
      {
        if (flag)
        {
          this.errorMessage = StringResolver.Resolve(-605690353);
          return false;
        }
        // Height exceeds, width does not: only lcFrameCutter1 remains, which
        // AllowsHorizontalRotation accepts and AllowsVerticalRotation rejects.
        this.SetRotationMode(ChartKind.lcFrameCutter1);
      }
      else if (flag)
        this.SetRotationMode(ChartKind.lcFrameCutter2);
    }
    else
    {
      if (flag)
      {
        this.errorMessage = StringResolver.Resolve(-605689905);
        return false;
      }
      return this.CheckItemLimits(this.GetThreshold());
    }
    return true;
  }

  /// <summary>
  /// Only two items that both pass IsLocked2 and share a label index can overlap. Edges within
  /// tolerance count as touching: with tolerance 0.0001, spans 0 to 10 and 10 to 20 do not overlap.
  /// </summary>
  private bool AreOverlapping(int first, int second)
  {
    LabeledArc item1 = (LabeledArc) this.GetSolutionSet()[first];
    LabeledArc item2 = (LabeledArc) this.GetSolutionSet()[second];
    if (!item1.IsLocked2() || !item2.IsLocked2() || item1.GetLabelIndex() != item2.GetLabelIndex())
      return false;
    if (item1.GetX() + this.tolerance >= item2.GetX() + item2.GetWidth() || item1.GetX() + item1.GetWidth() <= item2.GetX() + this.tolerance || (item1.GetY() + item1.GetHeight() <= item2.GetY() + this.tolerance || item1.GetY() + this.tolerance >= item2.GetY() + item2.GetHeight()))
      return false;
    return true;
  }

  protected bool IsOverlappingRect(int index, int labelIndex, double left, double top, double right, double bottom)
  {
    return this.IsOverlappingRect((LabeledArc) this.GetSolutionSet()[index], labelIndex, left, top, right, bottom);
  }

  /// <summary>
  /// Same test as AreOverlapping, with one item against a rectangle given by its corners and
  /// against the label index passed in.
  /// </summary>
  protected bool IsOverlappingRect(LabeledArc item, int labelIndex, double left, double top, double right, double bottom)
  {
    if (!item.IsLocked2() || item.GetLabelIndex() != labelIndex)
      return false;
    if (item.GetX() + this.tolerance >= right || item.GetX() + item.GetWidth() <= left + this.tolerance || item.GetY() + item.GetHeight() <= top + this.tolerance || item.GetY() + this.tolerance >= bottom)
      return false;
    return true;
  }

  /// <summary>
  /// Checks every pair once and stops at the first overlap. Before the message is built, an item
  /// with empty label text gets its index as its label, which changes the item itself.
  /// </summary>
  protected virtual bool CheckOverlaps()
  {
    if (this.allowsOverlap)
      return true;

    for (int index1 = 0; index1 < this.GetSolutionSet().GetCount(); ++index1)
    {
      for (int index2 = index1 + 1; index2 < this.GetSolutionSet().GetCount(); ++index2)
      {
        if (this.AreOverlapping(index1, index2))
        {
          LabeledArc item1 = (LabeledArc) this.GetSolutionSet()[index1];
          LabeledArc item2 = (LabeledArc) this.GetSolutionSet()[index2];
          if (string.IsNullOrEmpty(item1.GetLabelText()))
            item1.SetLabelText(index1.ToString());
          if (string.IsNullOrEmpty(item2.GetLabelText()))
            item2.SetLabelText(index2.ToString());
          this.errorMessage = string.Format(StringResolver.Resolve(-605689958), (object) item1.GetLabelIndex(), (object) item1.GetLabelText(), (object) item2.GetLabelText());
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>
  /// For each locked item, the evaluator reports a count and a label index, and Process fills one
  /// rectangle per count. The check fails when any locked item with that label index overlaps one
  /// of these rectangles.
  /// </summary>
  protected virtual bool CheckPlacementGrid()
  {
    if (this.GetEvaluator() == null || this.allowsOverlap)
      return true;
    DoublePoint start = new DoublePoint(0.0, 0.0);
    DoublePoint end = new DoublePoint(0.0, 0.0);

    for (int index1 = 0; index1 < this.GetSolutionSet().GetCount(); ++index1)
    {
      if (((LabeledArc) this.GetSolutionSet()[index1]).IsLocked2())
      {
        int count = this.GetEvaluator().Evaluate(index1);
        int nCurve = this.GetEvaluator().__n7f4cce105ccd5506cacfa4ce(index1);
        for (int index2 = 0; index2 < count; ++index2)
        {
          this.GetEvaluator().Process(index1, index2, ref start, ref end);
          for (int index3 = 0; index3 < this.GetSolutionSet().GetCount(); ++index3)
          {
            if (this.IsOverlappingRect(index3, nCurve, start.X, start.Y, end.X, end.Y))
            {
              this.errorMessage = string.Format(StringResolver.Resolve(-605689996), (object) index1, (object) index2, (object) ((LabeledArc) this.GetSolutionSet()[index3]).GetLabelText());
              return false;
            }
          }
        }
      }
    }
    return true;
  }

  protected bool AllowsVerticalRotation()
  {
    if (this.GetRotationMode() != ChartKind.lcFrameCutter2)
      return this.GetRotationMode() == ChartKind.lcFrameCutter1And2;
    return true;
  }

  protected bool AllowsHorizontalRotation()
  {
    if (this.GetRotationMode() != ChartKind.lcFrameCutter1)
      return this.GetRotationMode() == ChartKind.lcFrameCutter1And2;
    return true;
  }

  /// <summary>
  /// Default cap so large that block length is limited in practice only by labels and immovable
  /// containers.
  /// </summary>
  protected virtual int GetMaxBlockLength()
  {
    return 1000000000;
  }

  /// <summary>
  /// Groups consecutive movable containers with the same label into GridOffset(start, length) runs,
  /// starting a new run when a run reaches the maximum length. Immovable containers close the
  /// current run and belong to none. Example: labels A, A, B, an immovable container, then B give
  /// (0,2), (2,1), (4,1); with maximum length 2, A, A, A gives (0,2), (2,1).
  /// </summary>
  protected virtual void BuildBlocks()
  {
    int maxLength = this.GetMaxBlockLength();
    this.blocks.Clear();
    string label = string.Empty;
    int start = -1;
    for (int index = 0; index < this.GetContainers().GetCount(); ++index)
    {
      TreeNode2 container = this.GetContainers()[index];
      if (!container.IsMovable())
      {
        label = string.Empty;
        if (start != -1)
          this.blocks.Add(new GridOffset(start, index - start));
        start = -1;
      }
      else if (start == -1 || container.GetLabel() != label || index - start == maxLength)
      {
        label = container.GetLabel();
        if (start != -1)
          this.blocks.Add(new GridOffset(start, index - start));
        start = index;
      }
    }
    if (start == -1)
      return;
    this.blocks.Add(new GridOffset(start, this.GetContainers().GetCount() - start));
  }

  public bool Solve()
  {
    this.errorMessage = string.Empty;
    if (!this.ValidateInputs())
      return false;
    this.SelectLargestContainer();
    // && binds tighter than ||, so CheckItemsFit runs only when checking is enabled, while
    // TryFitCurrentItem and CheckMinimumSizes always run, in that order, stopping at the first
    // failure.
    if (this.IsCheckingEnabled() && !this.CheckItemsFit() || !this.TryFitCurrentItem() || !this.CheckMinimumSizes())
      return false;
    this.OnBeforeRun();
    bool flag = false;
    try
    {
      flag = this.RunSolver();
    }
    catch (Exception ex)
    {
      this.errorMessage = StringResolver.Resolve(-605690065) + ex.Message;
    }
    // A true result from the inherited TryUpdate turns the run into a failure, even when the
    // solver succeeded.
    if (this.TryUpdate())
    {
      this.errorMessage = StringResolver.Resolve(-605689640);
      flag = false;
    }
    if (flag)
    {
      this.OnAfterPlacement();
      flag = this.CheckOverlaps();
      if (flag)
      {
        this.ComputeUtilization();
        // Sorting comes before PrepareSolution and the grid check, so both see locked items first,
        // ordered by label index and then position.
        this.GetSolutionSet().SortWith(new SolverBase2.ItemComparer());
        this.PrepareSolution();
        flag = this.CheckPlacementGrid();
        if (flag && this.GetBlocks() != null)
          this.BuildBlocks();
        // Items counted in offsetCount are left out of the final count.
        this.finalCount = this.GetSolutionSet().GetCount() - this.offsetCount;
      }
    }
    return flag;
  }

  public TreeNode2 GetCurrentItem()
  {
    return this.currentItem;
  }

  public ItemList GetSolutionSet()
  {
    return this.items;
  }

  public void SetSolutionSet(ItemList value)
  {
    this.items = value;
  }

  public SortableItemList GetContainers()
  {
    return this.containers;
  }

  public void SetContainers(SortableItemList value)
  {
    this.containers = value;
  }

  public string GetErrorMessage()
  {
    return this.errorMessage;
  }

  public int GetPrecisionLevel()
  {
    return this.precisionLevel;
  }

  public double GetUtilization()
  {
    return this.utilization;
  }

  public ColumnBase GetEvaluator()
  {
    return this.evaluator;
  }

  public ChartKind GetRotationMode()
  {
    return this.rotationMode;
  }

  public void SetRotationMode(ChartKind value)
  {
    this.rotationMode = value;
  }

  public bool IsPrepared()
  {
    return this.prepared;
  }

  public void SetPrepared(bool value)
  {
    this.prepared = value;
  }

  public BoundMode GetBoundMode()
  {
    return this.boundMode;
  }

  public void SetBoundMode(BoundMode value)
  {
    this.boundMode = value;
  }

  public double GetMinimumSize()
  {
    return this.minimumSize;
  }

  public void SetMinimumSize(double value)
  {
    this.minimumSize = value;
  }

  public double GetUpperLimit()
  {
    return this.upperLimit;
  }

  public void SetUpperLimit(double value)
  {
    this.upperLimit = value;
  }

  public double GetThreshold()
  {
    return this.threshold;
  }

  public void SetThreshold(double value)
  {
    this.threshold = value;
  }

  public List<GridOffset> GetBlocks()
  {
    return this.blocks;
  }

  public void SetBlocks(List<GridOffset> value)
  {
    this.blocks = value;
  }

  public IndexedResultSet GetParameters()
  {
    return this.parameters;
  }

  public void SetParameters(IndexedResultSet value)
  {
    this.parameters = value;
  }

  public bool IsCheckingEnabled()
  {
    return this.checkingEnabled;
  }

  public void SetCheckingEnabled(bool value)
  {
    this.checkingEnabled = value;
  }

  public bool IsComplete()
  {
    return this.complete;
  }

  public void SetComplete(bool value)
  {
    this.complete = value;
  }

  public int GetFinalCount()
  {
    return this.finalCount;
  }

  private sealed class ItemComparer : IComparer<LayoutItem>
  {
    public ItemComparer()
      : base()
    {
    }

    /// <summary>
    /// Locked items sort before unlocked ones; after that the order is by label index ascending,
    /// then by Y, then by X, with Math.Sign turning the double differences into -1, 0 or 1.
    /// </summary>
    public int Compare(LayoutItem first, LayoutItem second)
    {
      LabeledArc item1 = (LabeledArc) first;
      LabeledArc item2 = (LabeledArc) second;
      if (item1.IsLocked2() != item2.IsLocked2())
      {
        if (item1.IsLocked2())
          return -1;
        return 1;
      }
      int result = item1.GetLabelIndex() - item2.GetLabelIndex();
      if (result == 0)
      {
        result = Math.Sign(item1.GetY() - item2.GetY());
        if (result == 0)
          result = Math.Sign(item1.GetX() - item2.GetX());
      }
      return result;
    }
  }
}
