/*
 * Assigns weighted items to capacity-limited slots on a shared State, aiming for as few slots as
 * possible. Evaluate wires every helper to the same State, derives a lower bound from slack and
 * BoundCalculator, takes a first solution from ProcessingPipeline and, when that is above the
 * bound, runs RepeatedCompaction and two LocalSearchSolver passes over the range between bound and
 * best count, saving the state whenever a pass lowers the count. TryUpdate is checked between
 * stages and ends the run when true. The recursive SearchFrom builds candidate slot fillings with
 * EnumerateSubsets, prunes them by dominance, and works through version numbers: each level
 * records the version, fills one new slot and rolls back on the way out.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class SearchSolver : SearchBase
{
    private RepeatedCompaction compaction = new RepeatedCompaction();
    private PartitionSolver2 partitionSolver = new PartitionSolver2();
    private LocalSearchSolver localSearch = new LocalSearchSolver();
    private LocalSearchSolver secondBoundChecker = new LocalSearchSolver();
    private ProcessingPipeline pipeline = new ProcessingPipeline();
    private BoundCalculator boundCalculator = new BoundCalculator();
    private WeightComparer comparer;
    private int lowerBound;
    private int bestCount;
    private int slackLimit;
    private int totalSlack;
    private IndexCollection openItems = new IndexCollection();
    private IndexCollection marks = new IndexCollection();
    private IndexCollection groupIndex = new IndexCollection();
    /// <summary>
    /// Current stamp for marks; raising it unmarks every item at once without clearing the
    /// collection, because older entries are smaller.
    /// </summary>
    private int markStamp;
    /// <summary>
    /// Set once a solution reaches lowerBound; IsComplete returns it.
    /// </summary>
    private bool solved;
    private bool timedOut;

    public SearchSolver()
    {
    }

    /// <summary>
    /// Every helper must share this State and GetState() before Evaluate runs any of them;
    /// compaction also gets boundCalculator and partitionSolver as its two collaborators.
    /// </summary>
    private void ConnectHelpers()
    {
        pipeline.State = this.State;
        partitionSolver.Host = this.State;
        boundCalculator.Host = this.State;
        compaction.Host = this.State;
        compaction.Expander = boundCalculator;
        compaction.Compactor = partitionSolver;
        localSearch.State = this.State;
        secondBoundChecker.State = this.State;
        pipeline.SetState(GetState());
        partitionSolver.SetState(GetState());
        boundCalculator.SetState(GetState());
        compaction.SetState(GetState());
        compaction.SetState(GetState());
        compaction.SetState(GetState());
        localSearch.SetState(GetState());
        secondBoundChecker.SetState(GetState());
    }

    private bool IsExhaustiveSearchEnabled()
    {
        return false;
    }

    private void AssignSet(IndexCollection s, int slot)
    {
        int item;
        int index = 0;
        while (index < s.GetCount())
        {
            item = s[index];
            State.Assign(item, slot);
            index++;
        }
    }

    /// <summary>
    /// Gives consecutive free items of equal weight the same group number in groupIndex, starting
    /// at 0. The size check runs when a new weight begins and looks at the run just ended; a run of
    /// more than 256 equal weights makes it return false.
    /// </summary>
    private bool BuildGroups()
    {
        groupIndex.SetCount(State.GetTotalSlots());
        int groupSize = 0;
        int item = State.GetFirstFree();
        int lastWeight = -1;
        int group = -1;
        while (item != -1)
        {
            if (State.GetWeights()[item] != lastWeight)
            {
                lastWeight = State.GetWeights()[item];
                group++;
                if (groupSize > 255)
                {
                    return false;
                }
                groupSize = 0;
            }
            else
            {
                groupSize++;
            }
            groupIndex[item] = group;
            item = State.FindNextFree(item);
        }
        return true;
    }

    /// <summary>
    /// Refills openItems with the free items in State's free order and returns their total weight;
    /// EnumerateSubsets indexes openItems by position.
    /// </summary>
    private int CollectOpenItems()
    {
        openItems.SetCount(0);
        int item = State.GetFirstFree();
        int total = 0;
        while (item != -1)
        {
            total += State.GetWeights()[item];
            openItems.Add(item);
            item = State.FindNextFree(item);
        }
        return total;
    }

    /// <summary>
    /// Needs at least 2 items; pairWeight is the weight of the set's last two items. As soon as any
    /// free item lacks the current stamp, the answer is whether the first free item weighs at least
    /// pairWeight; with every free item stamped it is false.
    /// </summary>
    private bool IsDominatedByUnmarked(IndexCollection set)
    {
        if (set.GetCount() < 2)
        {
            return false;
        }
        int pairWeight = State.GetWeights()[set[set.GetCount() - 1]] + State.GetWeights()[set[set.GetCount() - 2]];
        int item = State.GetFirstFree();
        while (item != -1)
        {
            if (this.marks[item] < this.markStamp)
            {
                return (State.GetWeights()[State.GetFirstFree()] >= pairWeight);
            }
            item = State.FindNextFree(item);
        }
        return false;
    }

    private void MarkSet(IndexCollection set)
    {
        for (int i = 0; i < set.GetCount(); i++)
        {
            this.marks[set[i]] = this.markStamp;
        }
    }

    /// <summary>
    /// set dominates other when the first item of set not in other weighs at least as much as
    /// other's last two items together. Example: other weighing 5, 3, 2 gives pairWeight 5, so a
    /// set whose first item outside other weighs 6 dominates it. A set lying wholly inside other,
    /// or an other of fewer than two items, gives false.
    /// </summary>
    private bool Dominates(IndexCollection set, IndexCollection other)
    {
        if (other.GetCount() < 2)
        {
            return false;
        }
        this.markStamp++;
        for (int i = 0; i < other.GetCount(); i++)
        {
            this.marks[other[i]] = this.markStamp;
        }
        int pairWeight = State.GetWeights()[other[other.GetCount() - 1]] + State.GetWeights()[other[other.GetCount() - 2]];
        for (int j = 0; j < set.GetCount(); j++)
        {
            if (this.marks[set[j]] != this.markStamp)
            {
                return (State.GetWeights()[set[j]] >= pairWeight);
            }
        }
        return false;
    }

    /// <summary>
    /// Sorts with comparer, keeps at most 5 sets, then nulls out any set dominated by another; a
    /// set dominated by a later one is dropped and its inner loop stops. Next, all survivors are
    /// stamped together and those IsDominatedByUnmarked rejects are dropped; the rest are returned
    /// in sorted order in a new list.
    /// </summary>
    private List<IndexCollection> FilterCandidates(List<IndexCollection> sets)
    {
        sets.Sort(comparer);
        int maxCandidates = 5;
        if (sets.Count > maxCandidates)
        {
            sets.RemoveRange(maxCandidates, sets.Count - maxCandidates);
        }
        for (int i = 0; i < sets.Count; i++)
        {
            IndexCollection currentSet = sets[i];
            if (currentSet != null)
            {
                for (int j = i + 1; j < sets.Count; j++)
                {
                    IndexCollection toRemove = sets[j];
                    if (toRemove != null)
                    {
                        if (Dominates(currentSet, toRemove))
                        {
                            sets[j] = null;
                        }
                        else if (Dominates(toRemove, currentSet))
                        {
                            sets[i] = null;
                            break;
                        }
                    }
                }
            }
        }
        this.markStamp++;
        for (int k = 0; k < sets.Count; k++)
        {
            IndexCollection item = sets[k];
            if (item != null)
            {
                MarkSet(item);
            }
        }
        for (int count = 0; count < sets.Count; count++)
        {
            IndexCollection candidate = sets[count];
            if ((candidate != null) && IsDominatedByUnmarked(candidate))
            {
                sets[count] = null;
            }
        }
        List<IndexCollection> list = new List<IndexCollection>();
        for (int m = 0; m < sets.Count; m++)
        {
            if (sets[m] != null)
            {
                list.Add(sets[m]);
            }
        }
        return list;
    }

    /// <summary>
    /// EnumerateSubsets keeps reusing and truncating one working set, so stored results must be
    /// separate copies.
    /// </summary>
    private void AddCopy(List<IndexCollection> alpha, IndexCollection beta)
    {
        IndexCollection item = new IndexCollection();
        item.SetCount(beta.GetCount());
        for (int i = 0; i < beta.GetCount(); i++)
        {
            item[i] = beta[i];
        }
        alpha.Add(item);
    }

    /// <summary>
    /// Steps backward with FindPreviousSlot from GetLastFree(), matching the set's items from its
    /// end; the weight of the first item that does not match is returned, or 0 if either runs out
    /// first. This relies on the set listing items in the same order as the free items.
    /// </summary>
    private int GetBlockingWeight(IndexCollection set)
    {
        int index = set.GetCount() - 1;
        for (int item = State.GetLastFree(); (item != -1) && (index >= 0); item = State.FindPreviousSlot(item))
        {
            if (item == set[index])
            {
                index--;
            }
            else
            {
                return State.GetWeights()[item];
            }
        }
        return 0;
    }

    /// <summary>
    /// Depth-first enumeration of sets that fit hs, the capacity still left, using openItems from
    /// position start on. Each fitting item is added, recursed on with its weight taken from hs,
    /// then removed by resetting the count. A set is recorded only at a leaf (past the end, or when
    /// nothing from start fits) and only when hs is below GetBlockingWeight. Growth stops once
    /// alpha holds 100000 sets.
    /// </summary>
    private void EnumerateSubsets(List<IndexCollection> alpha, IndexCollection set, int hs, int start)
    {
        if (start >= openItems.GetCount())
        {
            int blocking = GetBlockingWeight(set);
            if (hs < blocking)
            {
                AddCopy(alpha, set);
            }
        }
        else
        {
            int item;
            int weight = 0;
            bool added = false;
            while ((start < openItems.GetCount()) && (alpha.Count < 100000))
            {
                item = openItems[start];
                if (State.GetWeights()[item] <= hs)
                {
                    int previousCount = set.GetCount();
                    set.Add(item);
                    weight = State.GetWeights()[item];
                    this.EnumerateSubsets(alpha, set, hs - weight, start + 1);
                    set.SetCount(previousCount);
                    added = true;
                }
                start++;
            }
            if (!added)
            {
                int blocking = GetBlockingWeight(set);
                if (hs < blocking)
                {
                    AddCopy(alpha, set);
                }
            }
        }
    }

    /// <summary>
    /// Saves the state only when State reports it satisfied; reaching lowerBound slots sets solved,
    /// and bestCount tracks the fewest slots seen.
    /// </summary>
    private void RecordSolution()
    {
        if (State.IsSatisfied())
        {
            State.SaveState();
        }
        if (State.GetSlotCount() <= lowerBound)
        {
            solved = true;
        }
        if (State.GetSlotCount() < bestCount)
        {
            bestCount = State.GetSlotCount();
        }
    }

    /// <summary>
    /// When all free items fit in one slot the only candidate is all of them. Otherwise the first
    /// open item is fixed and EnumerateSubsets fills the rest of its slot, then FilterCandidates
    /// trims the list. Example: capacity 10 and free weights 6, 4, 3 total 13, so 6 is fixed and hs
    /// starts at 4.
    /// </summary>
    private List<IndexCollection> GetCandidateSets()
    {
        int technique = CollectOpenItems();
        List<IndexCollection> list = new List<IndexCollection>();
        IndexCollection item = new IndexCollection();
        if (technique <= State.GetCapacity())
        {
            int openItem = State.GetFirstFree();
            while (openItem != -1)
            {
                item.Add(openItem);
                openItem = State.FindNextFree(openItem);
            }
            list.Add(item);
        }
        else
        {
            item.Add(openItems[0]);
            this.EnumerateSubsets(list, item, State.GetCapacity() - this.SumWeights(item), 1);
            list = this.FilterCandidates(list);
        }
        return list;
    }

    private int SumWeights(IndexCollection alpha)
    {
        int sum = 0;
        for (int i = 0; i < alpha.GetCount(); i++)
        {
            sum += State.GetWeights()[alpha[i]];
        }
        return sum;
    }

    /// <summary>
    /// Unused capacity summed over the slots listed in GetCounts.
    /// </summary>
    private int GetFreeSpace()
    {
        int free = 0;
        for (int i = 0; i < State.GetCounts().GetCount(); i++)
        {
            free += State.GetCapacity() - State.GetCounts()[i];
        }
        return free;
    }

    /// <summary>
    /// Free weight divided by capacity, rounded up. Example: weights 7, 5 and 4 with capacity 10
    /// give ceil(1.6) = 2.
    /// </summary>
    private int GetLowerBinCount()
    {
        double total = 0.0;
        int cardContainer = State.GetFirstFree();
        while (cardContainer != -1)
        {
            total += State.GetWeights()[cardContainer];
            cardContainer = State.FindNextFree(cardContainer);
        }
        total = Math.Ceiling((double) (total / ((double) State.GetCapacity())));
        return (int) total;
    }

    /// <summary>
    /// One search level: records the version, opens a new slot for set, lets partitionSolver
    /// continue, and either records a full solution or recurses on candidate sets for the next
    /// slot. A branch is cut when the slot count plus GetLowerBinCount cannot beat bestCount. Exits
    /// on timeout or completion skip the rollback, and after the loops it is skipped once solved is
    /// set.
    /// </summary>
    private void SearchFrom(IndexCollection set, int depth)
    {
        // timedOut stays true once set, so every level above unwinds without asking again.
        this.timedOut = this.timedOut || IsTimedOut();
        if (this.timedOut)
        {
            return;
        }
        if (TryUpdate())
        {
            return;
        }
        int countChanged = State.GetVersionNumber();
        State.IncrementVersion();
        this.AssignSet(set, State.Allocate(0));
        this.partitionSolver.Execute();
        if (State.GetFreeCount() == 0)
        {
            RecordSolution();
            State.RollbackTo(countChanged);
        }
        else
        {
            if ((State.GetSlotCount() + GetLowerBinCount()) < bestCount)
            {
                List<IndexCollection> candidates = this.GetCandidateSets();
                int[] openCells = new int[candidates.Count];
                int freeSpace = GetFreeSpace();
                // Candidates whose leftover capacity fits within freeSpace are tried first, the
                // others in a second pass; freeSpace is taken once before both loops.
                for (int i = 0; i < candidates.Count; i++)
                {
                    openCells[i] = this.SumWeights(candidates[i]);
                    if ((State.GetCapacity() - openCells[i]) <= freeSpace)
                    {
                        this.SearchFrom(candidates[i], depth + 1);
                        if ((this.timedOut || this.IsComplete()))
                        {
                            return;
                        }
                    }
                }
                for (int j = 0; j < candidates.Count; j++)
                {
                    if ((State.GetCapacity() - openCells[j]) > freeSpace)
                    {
                        this.SearchFrom(candidates[j], depth + 1);
                        if ((this.timedOut || this.IsComplete()))
                        {
                            return;
                        }
                    }
                }
                if (!solved)
                {
                    State.RollbackTo(countChanged);
                }
            }
            else
            {
                State.RollbackTo(countChanged);
            }
        }
    }

    private void SearchAll()
    {
        // lowerBound times capacity minus totalSlack is the waste a lowerBound-slot solution could
        // absorb. Candidates whose leftover fits within it are searched first; then lowerBound is
        // raised by one and the rest are searched.
        slackLimit = (lowerBound * State.GetCapacity()) - totalSlack;
        List<IndexCollection> sets = GetCandidateSets();
        int[] openCells = new int[sets.Count];
        for (int i = 0; i < sets.Count; i++)
        {
            openCells[i] = SumWeights(sets[i]);
            if ((State.GetCapacity() - openCells[i]) <= slackLimit)
            {
                this.SearchFrom(sets[i], 1);
                if ((this.timedOut || this.solved))
                {
                    return;
                }
            }
        }
        lowerBound++;
        for (int j = 0; j < sets.Count; j++)
        {
            if ((State.GetCapacity() - openCells[j]) > slackLimit)
            {
                this.SearchFrom(sets[j], 1);
                if (timedOut || solved)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Sum over all items of weight minus GetUpperSlack; Evaluate divides it by capacity for the
    /// first lower bound.
    /// </summary>
    private void ComputeTotalSlack()
    {
        totalSlack = 0;
        for (int i = 0; i < State.GetWeights().GetCount(); i++)
        {
            totalSlack += State.GetWeights()[i] - State.GetUpperSlack()[i];
        }
    }

    public bool IsComplete()
    {
        return solved;
    }

    protected override void Evaluate()
    {
        this.canContinue = true;
        this.SetTimeout(20000);
        ConnectHelpers();
        this.ComputeTotalSlack();
        solved = true;
        // With both GetScaleBase and GetBlockSize at 0, partitionSolver runs once up front, and if
        // it leaves no free item the run ends there.
        if ((State.GetScaleBase() == 0) && (State.GetBlockSize() == 0))
        {
            this.partitionSolver.Execute();
            if (State.GetFreeCount() == 0)
            {
                return;
            }
        }
        if (TryUpdate())
        {
            return;
        }
        // Example: totalSlack 25 and capacity 10 give ceil(2.5) = 3; BoundCalculator's result can
        // only raise it.
        lowerBound = (int) Math.Ceiling((double) (((double) totalSlack) / ((double) State.GetCapacity())));
        this.boundCalculator.Execute();
        lowerBound = Math.Max(lowerBound, boundCalculator.GetResult());
        if (TryUpdate())
        {
            return;
        }
        this.pipeline.Run();
        // The pipeline's slot count is the first best count; the improvement stages run only if it
        // exceeds lowerBound, the State has no cross links and block size is not positive.
        bestCount = State.GetSlotCount();
        if (((bestCount > lowerBound) && !State.HasCrossLinks()) && (State.GetBlockSize() <= 0))
        {
            if (TryUpdate())
            {
                return;
            }
            State.ClearAll();
            this.compaction.Execute();
            if (compaction.IsFinished())
            {
                return;
            }
            if (TryUpdate())
            {
                return;
            }
            // Compaction's peak can raise the lower bound; if the best count already meets it,
            // RestoreState is called and the run stops.
            lowerBound = Math.Max(this.lowerBound, this.compaction.GetPeak());
            if (bestCount <= lowerBound)
            {
                State.RestoreState();
                return;
            }
            // Each local search gets the window from lowerBound to bestCount; an EndLevel below
            // bestCount after the run is saved and becomes the window top for the next pass.
            this.localSearch.StartLevel = lowerBound;
            this.localSearch.EndLevel = this.bestCount;
            this.localSearch.Run();
            if (this.localSearch.IsFinished())
            {
                return;
            }
            if (this.TryUpdate())
            {
                return;
            }
            if (this.localSearch.EndLevel < this.bestCount)
            {
                this.State.SaveState();
                this.bestCount = this.localSearch.EndLevel;
            }
            this.secondBoundChecker.StartLevel = this.lowerBound;
            this.secondBoundChecker.EndLevel = this.bestCount;
            this.secondBoundChecker.Run();
            if (this.secondBoundChecker.IsFinished())
            {
                return;
            }
            if (this.TryUpdate())
            {
                return;
            }
            if (this.secondBoundChecker.EndLevel < this.bestCount)
            {
                this.State.SaveState();
                this.bestCount = this.secondBoundChecker.EndLevel;
            }
            if (this.IsExhaustiveSearchEnabled())
            {
                this.SearchAll();
            }
            this.State.RestoreState();
        }
    }

    /// <summary>
    /// Remembers sets as per-position count vectors in a singly linked list, with indexMap mapping
    /// each item to a position. dimension is one more than indexMap's last entry, so that entry
    /// must be the largest.
    /// </summary>
    private class SeenPatternStore
    {
        private IndexCollection indexMap;
        private int dimension;
        private Node head;
        private Node tail;

        public SeenPatternStore(IndexCollection exactSet)
        {
            this.indexMap = exactSet;
            this.dimension = (int) (this.indexMap[exactSet.GetCount() - 1] + 1);
        }

        private void Project(ref byte[] proj, IndexCollection set)
        {
            for (int i = 0; i < this.dimension; i++)
            {
                proj[i] = 0;
            }
            for (int j = 0; j < set.GetCount(); j++)
            {
                int position = this.indexMap[set[j]];
                // Counts are bytes; the unchecked cast wraps a count past 255 back to 0.
                proj[position] = (byte) (proj[position] + 1);
            }
        }

        /// <summary>
        /// Linear scan; a stored vector matches when it equals the query at every position where
        /// the query is nonzero, so zero positions act as wildcards. Example: stored 2, 1, 0
        /// matches query 2, 0, 0 but not 2, 1, 1.
        /// </summary>
        public bool Contains(IndexCollection set)
        {
            Node next = this.head;
            byte[] proj = new byte[this.dimension];
            this.Project(ref proj, set);
            while (next != null)
            {
                bool matches = true;
                for (int i = 0; i < this.dimension; i++)
                {
                    if ((proj[i] != 0) && (proj[i] != next.counts[i]))
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                {
                    return true;
                }
                next = next.next;
            }
            return false;
        }

        /// <summary>
        /// Appends at the tail so entries keep insertion order; duplicates are not checked.
        /// </summary>
        public void Add(IndexCollection set)
        {
            Node node = new Node(this.dimension);
            this.Project(ref node.counts, set);
            if (this.head != null)
            {
                this.tail.next = node;
                this.tail = node;
            }
            else
            {
                this.head = node;
                this.tail = node;
            }
        }

        internal class Node
        {
            public byte[] counts;
            public Node next;

            public Node(int dim)
            {
                this.counts = new byte[dim];
                for (int i = 0; i < dim; i++)
                {
                	counts[i] = 0;
                }
            }
        }
    }

    private class WeightComparer : IComparer<IndexCollection>
    {
        private SlotTable slots;

        public WeightComparer(SlotTable cs)
        {
            this.slots = cs;
        }

        /// <summary>
        /// Orders sets by total weight descending, ties by fewer items first, and puts nulls after
        /// all sets. Example: {8} sorts before {5, 3} because both weigh 8 and 1 - 2 = -1.
        /// </summary>
        public int Compare(IndexCollection a, IndexCollection b)
        {
            if (a == null)
            {
                if (b == null)
                {
                    return 0;
                }
                return 1;
            }
            if (b == null)
            {
                return -1;
            }
            int weightA = 0;
            int weightB = 0;
            for (int i = 0; i < a.GetCount(); i++)
            {
                weightA += slots.GetWeights()[a[i]];
            }
            for (int j = 0; j < b.GetCount(); j++)
            {
                weightB += slots.GetWeights()[b[j]];
            }
            int result = weightB - weightA;
            if (result == 0)
            {
                result = a.GetCount() - b.GetCount();
            }
            return result;
        }
    }
}
