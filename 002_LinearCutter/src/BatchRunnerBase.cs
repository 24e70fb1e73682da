/*
 * Runs background tasks in batches no larger than ThreadCount, then keeps the best of their
 * results. Execute fills the task list through the subclass's PrepareTasks and runs it batch by
 * batch. It then offers each task's plan to Context, which copies the plan whenever it is
 * satisfied against Context's current counts and statistics, and finally saves Context's state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public abstract class BatchRunnerBase : TimedAlgorithm
{
  protected List<BackgroundRenderer> tasks = new List<BackgroundRenderer>();

  protected BatchRunnerBase()
        : base()
  {
  }

  private void StartTasks(int first, int end)
  {
    for (int index = first; index < end; ++index)
      this.tasks[index].RunAsync();
  }

  /// <summary>
  /// Polls in a loop with no pause until every task in [first, end) reports finished.
  /// </summary>
  private void WaitForTasks(int first, int end)
  {
    bool flag = false;
    while (!flag)
    {
      flag = true;
      for (int index = first; index < end; ++index)
      {
        if (!this.tasks[index].IsFinished())
          flag = false;
      }
    }
  }

  protected void RunInBatches()
  {
    int start = 0;
    while (start < this.tasks.Count)
    {
      // With 10 tasks and ThreadCount 4 the batches are [0,4), [4,8) and [8,10); a batch must
      // finish before the next one starts.
      int count = Math.Min(this.tasks.Count - start, ThreadCount);
      this.StartTasks(start, start + count);
      this.WaitForTasks(start, start + count);
      start += count;
    }
  }

  private void CollectBestResult()
  {
    for (int index = 0; index < this.tasks.Count; ++index)
    {
      SortedPlan candidate = this.tasks[index].GetTarget();
      double firstStat;
      double secondStat;
      // Statistics are recomputed on each pass, so a plan copied into Context raises the bar that
      // later candidates are tested against.
      Context.ComputeStatistics(out firstStat, out secondStat);
      if (candidate.IsSatisfiedWith(Context.GetSlotCount(), Context.GetFreeCount(), firstStat, secondStat))
        Context.CopyFrom(candidate);
    }
  }

  protected override void Execute()
  {
    this.PrepareTasks();
    this.RunInBatches();
    this.CollectBestResult();
    Context.SaveState();
  }

  protected abstract void PrepareTasks();
}
