/*
 * Searches for a subset of item weights whose sum is as large as possible without passing
 * Capacity. On equal sums it prefers fewer items, and it rejects sums that leave a non-zero
 * remainder smaller than Tolerance. Solve resets the shared state, calls the subclass's
 * RunInitialPass, and replays whatever Selection then holds into Depth and the optional Listener.
 * When Heuristic is null, Solve then trades several selected items for one unselected item of
 * equal total weight and checks pairs and single items. Listener, when set, decides which items
 * may be chosen alongside the marked ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SearchSolverBase : ThrottledUpdater
{
    /*
        knapsack problem is described as follows. Suppose that volume of the knapsack
        and allowed items are given. Then the problem is to find a combination of volumes
        of items in the knapsack which does not surpass the volume of the knapsack
        and it is the closest to the volume of the knapsack.
    */

    private int mSwapAttempts;                          // number of tried exchanges
    /// <summary>
    /// Stored in seconds: Solve divides the tick difference by 1e7, so 25,000,000 ticks gives 2.5.
    /// </summary>
    private double mResolveTime;                        // computational time spent for the problem

    protected IndexCollection Weights;                  // volume of items
    protected int Capacity;                             // volume of the knapsack
    protected int BestValue;                            // best volume found so far
    protected BitArray Selection;                       // decision of items
    protected int ItemCount;                            // number of all items
    protected int Depth;                                // number of chosen items
    protected int BestDepth;                            // number of items of the best combination

    public ReachabilityGraph Listener;
    public int Tolerance;
    /// <summary>
    /// Only tested for null: when set, Solve skips the swapping, pair and single passes.
    /// </summary>
    public CountingCache Heuristic;

    protected abstract void RunInitialPass();

    private BucketIndex mBuckets = new BucketIndex();
    private IndexCollection mSwapPath = new IndexCollection();

    protected SearchSolverBase()
    {
    }

    protected void EnterItem(int index)
    {
        if (Listener != null)
        {
            Listener.Mark(index);
        }
        Depth++;
    }

    protected void ExitItem(int index)
    {
        if (Listener != null)
        {
            Listener.Unmark(index);
        }
        Depth--;
    }

    protected void ResetDepth()
    {
        if (Listener != null)
        {
            Listener.UnmarkAll();
        }
        Depth = 0;
    }

    /// <summary>
    /// Tests whether next could join once index is chosen. It marks index only for the query and
    /// unmarks it afterwards, so the Listener's state is unchanged. Without a Listener, every pair
    /// is allowed.
    /// </summary>
    protected bool TryEnterItem(int index, int next)
    {
        if (Listener != null)
        {
            Listener.Mark(index);
            bool available = Listener.IsAvailable(next);
            Listener.Unmark(index);
            return available;
        }
        return true;
    }

    protected bool IsAllowed(int index)
    {
        if (Listener != null && !Listener.IsAvailable(index))
            return false;
        return true;
    }

    /// <summary>
    /// Accepts a remainder of exactly zero or of at least Tolerance. With Capacity 100 and
    /// Tolerance 5, sums of 100 and 95 pass but 97 (remainder 3) fails. With a non-negative
    /// Tolerance, any sum above Capacity gives a negative remainder and fails.
    /// </summary>
    protected bool IsRemainderAcceptable(int volume)
    {
        volume = Capacity - volume;
        return volume == 0 || !(volume < Tolerance);
    }

    protected bool ShouldSkip(int volume)
    {
        return false;
    }

    protected virtual bool IsValidCandidate(IndexCollection items, int volume)
    {
        return true;
    }

    /// <summary>
    /// An acceptable sum wins when it exceeds BestValue, or when it equals BestValue and the
    /// current Depth is below BestDepth.
    /// </summary>
    protected bool IsBetterBound(int volume)
    {
        if (IsRemainderAcceptable(volume))
        {
            if (volume > BestValue)
                return true;
            return volume == BestValue && Depth < BestDepth;
        }
        return false;
    }

    private void ClearSelection()
    {
        for (int i = 0; i < ItemCount; i++)
            Selection[i] = false;
    }

    private void ApplySelection()
    {
        ResetDepth();
        for (int i = 0; i < ItemCount; i++)
        {
            if (Selection[i])
                EnterItem(i);
        }
    }

    /// <summary>
    /// Indexes each unselected allowed item by weight so that TrySwap can look up one item matching
    /// a given sum.
    /// </summary>
    private void FillBuckets()
    {
        mBuckets.Clear();
        for (int i = 0; i < ItemCount; i++)
        {
            if (!Selection[i] && IsAllowed(i))
                mBuckets.Add(Weights[i], i);
        }
    }

    /// <summary>
    /// Keeps the bucket index in step with a selection change. When the Listener reports a first
    /// target for the item, that target leaves the buckets together with it on selection and
    /// returns to them on deselection.
    /// </summary>
    private void ToggleItem(int index, bool select)
    {
        int target = Listener != null ? Listener.GetFirstTarget(index) : -1;
        if (select)
        {
            EnterItem(index);
            mBuckets.Remove(Weights[index], index);
            if (target != -1)
            {
                mBuckets.Remove(Weights[target], target);
                return;
            }
        }
        else
        {
            ExitItem(index);
            mBuckets.Add(Weights[index], index);
            if (target != -1)
            {
                mBuckets.Add(Weights[target], target);
                ExitItem(target);
            }
        }
    }

    // exchange several chosen items by one not chosen item of the same volume
    private bool TrySwap(IndexCollection path, int start, int volume)
    {
        // Paths of more than four items and searches past 1000 calls are cut off, so a swap
        // replaces two to four selected items.
        if (path.GetCount() > 4 || mSwapAttempts > 1000)
            return false;

        mSwapAttempts++;
        int i, idx;
        // path holds selected items in ascending index order, and volume is their total weight.
        // When the bucket lookup returns exactly that weight, the item found is selected and every
        // path item is dropped. For example, selected items of 30 and 20 can be replaced by one
        // unselected item of 50, keeping the sum and lowering the count.
        if (path.GetCount() > 1 && mBuckets.Floor(volume, out idx) == volume)
        {
            ToggleItem(idx, true);
            Selection[idx] = true;
            for (i = 0; i < path.GetCount(); i++)
            {
                idx = path[i];
                ToggleItem(idx, false);
                Selection[idx] = false;
            }
            return true;
        }

        // Otherwise the path is extended by each later selected item, and the count is shrunk
        // again when the deeper search fails.
        for (i = start; i < ItemCount; i++)
        {
            if (Selection[i])
            {
                path.Add(i);
                if (TrySwap(path, i + 1, volume + Weights[i]))
                    return true;
                path.SetCount(path.GetCount() - 1);
            }
        }
        return false;
    }

    /// <summary>
    /// Repeats swap searches from an empty path until one finds nothing. mSwapAttempts is not reset
    /// between rounds, so all rounds share one budget of about 1000 calls.
    /// </summary>
    private void ImproveBySwapping()
    {
        FillBuckets();
        mSwapAttempts = 0;
        while (mSwapAttempts < 1000)
        {
            mSwapPath.SetCount(0);
            if (!TrySwap(mSwapPath, 0, 0))
                return;
        }
    }

    // check combinations of two items and single items
    private void TryPairsAndSingles()
    {
        int high, volume;
        IndexCollection order = new IndexCollection();
        order.ResetToIdentity(Weights.GetCount());
        // Two-pointer scan over the weights in sorted order: a pair sum above Capacity advances
        // low, and a sum below it retreats high.
        Weights.SortIndirectSwap(order, false);

        int low = 0;
        high = Weights.GetCount() - 1;
        int first, second, i;
        int bestFirst = -1;
        int bestSecond = -1;
        int mark = -1;

        ResetDepth();
        // Depth is forced to 2 so that IsBetterBound scores each pair as two items.
        Depth = 2;
        while (low < high)
        {
            first = order[low];
            second = order[high];
            volume = Weights[first] + Weights[second];
            if (TryEnterItem(first, second) && IsBetterBound(volume))
            {
                BestValue = volume;
                BestDepth = Depth;
                bestFirst = first;
                bestSecond = second;
            }

            // On an exact match, the first matching high is remembered and high keeps moving to
            // try further partners of equal sum. The next non-matching sum advances low and
            // restores high to that mark.
            if (volume == Capacity)
            {
                if (mark == -1)
                    mark = high;
                high--;
            }
            else if (mark != -1)
            {
                low++;
                high = mark;
            }
            else if (volume > Capacity)
            {
                low++;
            }
            else if (volume < Capacity)
            {
                high--;
            }
        }

        if (bestFirst != -1 && bestSecond != -1)
        {
            ClearSelection();
            Selection[bestFirst] = true;
            Selection[bestSecond] = true;
        }

        // Singles are scored with Depth 1, so a single item with the same sum as the best pair
        // replaces it. The first single in sorted order that improves the bound is taken, and the
        // scan ends there.
        Depth = 1;
        for (i = 0; i < order.GetCount(); i++)
        {
            first = order[i];
            volume = Weights[first];
            if (IsBetterBound(volume))
            {
                BestValue = volume;
                BestDepth = Depth;
                ClearSelection();
                Selection[first] = true;
                return;
            }
        }
    }

    /// <summary>
    /// Weights and Capacity must be set beforehand. Selection is reallocated here, so any value
    /// given through SetSelection is replaced.
    /// </summary>
    public void Solve()
    {
        mResolveTime = 0d;
        BestValue = 0;
        Depth = 0;
        BestDepth = Weights.GetCount();
        ItemCount = Weights.GetCount();

        long ticks = DateTime.Now.Ticks;
        Selection = new BitArray(GetItemCount(), false);        // initialize of decision of items

        RunInitialPass();
        ApplySelection();
        if (Heuristic == null)
        {
            ImproveBySwapping();
            TryPairsAndSingles();
        }

        ticks = DateTime.Now.Ticks - ticks;
        mResolveTime = ticks / 1e+07;
    }

    /// <summary>
    /// Valid only when the selected weights add up to BestValue and no unselected allowed item is
    /// strictly lighter than the space left. With Capacity 100 and a selected sum of 90, an
    /// unselected allowed item of 7 makes the solution invalid.
    /// </summary>
    public bool IsSolutionValid()
    {
        int i;
        int volume = 0;
        for (i = 0; i < ItemCount; i++)
        {
            if (Selection[i])
                volume += Weights[i];
        }
        if (BestValue != volume)
            return false;

        volume = Capacity - volume;
        for (i = 0; i < ItemCount; i++)
        {
            if (!Selection[i] && IsAllowed(i) && Weights[i] < volume)
                return false;
        }
        return true;
    }

    public IndexCollection GetWeights()
    {
        return Weights;
    }
    public void SetWeights(IndexCollection value)
    {
        Weights = value;
    }

    /// <summary>
    /// volume of the knapsack
    /// </summary>
    public int GetCapacity()
    {
        return Capacity;
    }
    public void SetCapacity(int value)
    {
        Capacity = value;
    }

    public int GetBestValue()
    {
        return BestValue;
    }
    public void SetBestValue(int value)
    {
        BestValue = value;
    }

    public int GetItemCount()
    {
        return ItemCount;
    }

    public bool this[int index]
    {
        get { return Selection[index]; }
    }

    public BitArray GetSelection()
    {
        return Selection;
    }
    public void SetSelection(BitArray value)
    {
        Selection = value;
    }

    public double GetElapsedSeconds()
    {
        return mResolveTime;
    }
}
