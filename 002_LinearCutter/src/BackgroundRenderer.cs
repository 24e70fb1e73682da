/*
 * Abstract base for a job whose Render runs either on the caller's thread or on a new thread that
 * callers poll through IsFinished. Subclasses fill the source table, and CopyRowsToTarget appends
 * each source slot as a new column of the target plan that GetTarget returns.
 */
using System.Runtime.InteropServices;
using System.Threading;

[ComVisible(false)]
public abstract class BackgroundRenderer : ThrottledUpdater
{
	private Thread worker;

	/// <summary>
	/// Assigned by subclasses; it must be set before CopyRowsToTarget runs.
	/// </summary>
	protected SlotTable source;

	private SortedPlan target;

	public BackgroundRenderer(SortedPlan plan)
	{
		this.target = plan.Clone2();
	}

	protected void CopyRowsToTarget()
	{
		// The target's slot count before copying, so source slot j lands in column i + j: with 3
		// existing slots, slot 0 goes to column 3.
		int i = this.target.GetSlotCount();
		for (int j = 0; j < this.source.GetSlotCount(); j++)
		{
			this.target.AllocateExact(this.source.GetCapacity());
			int column = i + j;
			IndexCollection linked = this.source.GetLinkedSlots(j);
			for (int k = 0; k < linked.GetCount(); k++)
			{
				int slot = linked[k];
				// Each linked slot is matched in the target by its weight and its two slack
				// values, and that match is then assigned to the new column with the slot's flags.
				int match = this.target.FindMatchIndex(this.source.GetWeights()[slot], this.source.GetUpperSlack()[slot], this.source.GetLowerSlack()[slot]);
				this.target.AssignWithFlags(match, column, this.source.GetLowerFlags()[slot], this.source.GetUpperFlags()[slot]);
			}
		}
	}

	protected abstract void Render();

	public void Run()
	{
		// Clearing the thread reference makes IsFinished report true during and after a
		// synchronous run.
		this.worker = null;
		this.Render();
	}

	public void RunAsync()
	{
		this.worker = null;
		this.worker = new Thread(new ThreadStart(this.Render));
		this.worker.Start();
	}

	public bool IsFinished()
	{
		if (this.worker == null)
		{
			return true;
		}
		// Sleeps one millisecond per poll, and only the Stopped state counts as finished.
		Thread.Sleep(1);
		return this.worker.ThreadState == ThreadState.Stopped;
	}

	public SortedPlan GetTarget()
	{
		return this.target;
	}
}
