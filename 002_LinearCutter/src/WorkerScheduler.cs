/*
 * Improves the assignment held in Context by splitting it into per-key subsets solved in parallel.
 * Each round, RunTasks builds a WorkerTask for each lookup key still short of its count, and runs
 * them in batches of ThreadCount threads. After the first round, a task result that covers every
 * free item within its slot limit is copied into Context and saved if satisfied. Slots from all
 * task tables are then ranked by average fill and allocated into Context in that order. Rounds
 * stop when no tasks remain or the free count stops falling, and Execute ends with RestoreState.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

[ComVisible(false)]
public sealed class WorkerScheduler : TimedAlgorithm
{
    private List<AverageTracker> trackers = new List<AverageTracker>();
    private List<WorkerTask> tasks = new List<WorkerTask>();

    public WorkerScheduler()
    {
    }

    private void StartTasks(int from, int to)
    {
        for (int i = from; i < to; i++)
        {
            tasks[i].StartThread();
        }
    }

    /// <summary>
    /// Polls until every task in the range has finished; each IsFinished call sleeps 1 ms between
    /// checks.
    /// </summary>
    private void WaitForTasks(int from, int to)
    {
        int i;
        bool allFinished = false;
        while (!allFinished)
        {
            allFinished = true;
            for (i = from; i < to; i++)
            {
                if (!tasks[i].IsFinished())
                {
                    allFinished = false;
                }
            }
        }
    }

    /// <summary>
    /// Allocates one slot of the table's capacity per table slot. Each linked item is assigned to
    /// the table's slot number with the table's flags.
    /// </summary>
    private void CopyAssignments(SlotTable table)
    {
        IndexCollection linked;
        int k, item;
        for (int slot = 0; slot < table.GetCounts().GetCount(); slot++)
        {
            Context.AllocateExact(table.GetCapacity());
            linked = table.GetLinkedSlots(slot);
            for (k = 0; k < linked.GetCount(); k++)
            {
                item = linked[k];
                Context.AssignWithFlags(item, slot, table.GetLowerFlags()[item], table.GetUpperFlags()[item]);
            }
        }
    }

    private void ApplyCompleteResult()
    {
        int freeCount = Context.GetFreeCount();
        SlotTable table;
        for (int i = 0; i < tasks.Count; i++)
        {
            table = tasks[i].item;
            // A table qualifies when it covers exactly Context's free items, leaves none free, and
            // used no more slots than the task's missing count.
            if (table.GetTotalSlots() == freeCount && table.GetFreeCount() == 0 && tasks[i].threshold >= table.GetSlotCount())
            {
                Context.ClearAll();
                CopyAssignments(table);
                if (Context.IsSatisfied())
                {
                    Context.SaveState();
                }
            }
        }
    }

    private void RunTasks()
    {
        tasks.Clear();
        int start, key, batch;
        WorkerTask task;
        int missing, index;
        // Keys are visited from largest down, with Floor(key - 1) finding the next lower key until
        // a sentinel comes back.
        key = Context.GetLookup().Max(out index);
        while (!SortedMultiSet<int>.IsSentinel(key))
        {
            // missing is GetCounts2 minus GetUsed at index. Only positive values get a task, and
            // tasks with no free items are dropped.
            missing = Context.GetCounts2()[index] - Context.GetUsed()[index];
            if (missing > 0)
            {
                task = new WorkerTask(Context.Subset(key, null), missing);
                if (task.item.GetFreeCount() > 0)
                {
                    tasks.Add(task);
                }
            }
            key = Context.GetLookup().Floor(key - 1, out index);
        }
        start = 0;
        while (start < tasks.Count)
        {
            // Example: 10 tasks with ThreadCount 4 run as batches of 4, 4 and 2.
            batch = Math.Min(tasks.Count - start, ThreadCount);
            StartTasks(start, start + batch);
            WaitForTasks(start, start + batch);
            start += batch;
        }
    }

    private void CollectTrackers(SlotTable table)
    {
        int item, slot;
        // offset maps this table's slot numbers into the shared list; items with a negative owner
        // belong to no slot.
        int offset = trackers.Count;
        for (slot = 0; slot < table.GetCounts().GetCount(); slot++)
        {
            trackers.Add(new AverageTracker(table.GetCapacities()[slot]));
        }
        for (item = 0; item < table.GetOwners().GetCount(); item++)
        {
            if (table.GetOwners()[item] >= 0)
            {
                AverageTracker tracker = trackers[offset + table.GetOwners()[item]];
                tracker.AddValue(table.GetWeights()[item]);
            }
        }
    }

    private int CompareByAverage(AverageTracker a, AverageTracker b)
    {
        // Sorts by descending average; Math.Sign turns the double difference into -1, 0 or 1.
        return Math.Sign(b.GetAverage() - a.GetAverage());
    }

    private void SortTrackers()
    {
        trackers.Clear();
        for (int i = 0; i < tasks.Count; i++)
        {
            CollectTrackers(tasks[i].item);
        }
        trackers.Sort(new Comparison<AverageTracker>(CompareByAverage));
    }

    private void AssignTrackers()
    {
        int k, item;
        for (int i = 0; i < trackers.Count; i++)
        {
            AverageTracker tracker = trackers[i];
            // GetCount returns the source slot's capacity, which sizes the new slot. A failed
            // allocation or an unmatched value ends the whole pass, and an unmatched value also
            // removes the last slot.
            int slot = Context.Allocate(tracker.GetCount());
            if (slot == -1)
            {
                return;
            }
            for (k = 0; k < tracker.values.GetCount(); k++)
            {
                item = Context.FindMatchIndex(tracker.values[k], 0, 0);
                if (item == -1)
                {
                    Context.RemoveLastSlots(1);
                    return;
                }
                Context.AssignWithFlags(item, slot, Context.GetLowerFlags()[item], Context.GetUpperFlags()[item]);
            }
        }
    }

    protected override void Execute()
    {
        bool resultApplied = false;
        int lastFree = Context.GetFreeCount();
        while (Context.GetFreeCount() > 0 && Context.GetSlotCount() < Context.GetUsedCount())
        {
            RunTasks();
            // Complete results are only checked after the first round, and Context is cleared
            // before trackers are allocated.
            if (!resultApplied)
            {
                ApplyCompleteResult();
                resultApplied = true;
                Context.ClearAll();
            }
            if (tasks.Count == 0)
            {
                break;
            }
            SortTrackers();
            AssignTrackers();
            // Stops once a round fails to lower the free count, for example 7 free before and 7
            // after.
            if (lastFree <= Context.GetFreeCount())
            {
                break;
            }
            lastFree = Context.GetFreeCount();
        }
        if (Context.IsSatisfied())
        {
            Context.SaveState();
        }
        Context.RestoreState();
    }

    private sealed class WorkerTask : ThrottledUpdater
    {
        private Thread worker;
        public SlotTable item;
        public int threshold;
        public SearchSolver context = new SearchSolver();

        public WorkerTask(SlotTable item, int threshold)
        {
            this.item = item;
            this.threshold = threshold;
        }

        /// <summary>
        /// Gives a private SearchSolver the state from GetState and this task's table, then runs it
        /// on whichever thread calls Run.
        /// </summary>
        private void Run()
        {
            context.SetState(GetState());
            context.State = item;
            context.Run();
        }

        public void RunSynchronously()
        {
            worker = null;
            Run();
        }

        public void StartThread()
        {
            worker = null;
            worker = new Thread(new ThreadStart(Run));
            worker.Start();
        }

        /// <summary>
        /// A null worker counts as finished, which covers RunSynchronously.
        /// </summary>
        public bool IsFinished()
        {
            if (worker == null)
            {
                return true;
            }
            Thread.Sleep(1);
            return worker.ThreadState == ThreadState.Stopped;
        }
    }

    private sealed class AverageTracker
    {
        private int total;
        private int capacity;
        public IndexCollection values = new IndexCollection();

        public AverageTracker(int capacity)
        {
            this.capacity = capacity;
        }

        public void AddValue(int value)
        {
            values.Add(value);
            total += value;
        }

        public int GetCount()
        {
            return capacity;
        }

        public int GetTotal()
        {
            return total;
        }

        /// <summary>
        /// The average is total over capacity, not over the number of values: values 30 and 40 with
        /// capacity 100 give 0.7.
        /// </summary>
        public double GetAverage()
        {
            return (double)total / (double)capacity;
        }
    }
}
