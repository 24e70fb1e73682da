/*
 * Estimates how many capacity-sized containers the free items need and adds Host's slot count; the
 * value is read through GetResult after OnExecute runs. OnExecute compares the first and last free
 * weights with half the capacity and picks one of three methods: total weight over capacity, a
 * plain count of free items, or a split method that mixes both. The split method keeps its running
 * sums and counts in fields that EstimateCount reads, so ComputeSplitBound must update them before
 * each estimate. Items are visited through Host's free-item links, not by array position.
 */
using System;
using System.Windows.Forms;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class BoundCalculator : SearchBase2
{

    /// <summary>
    /// Reset to 0 at the start of every OnExecute, so GetResult returns 0 when no free items exist.
    /// </summary>
    int result;
    /// <summary>
    /// baseCount, smallCount and smallSum are the inputs of EstimateCount; largeSum is the total
    /// weight of free items from the split index to the end.
    /// </summary>
    int baseCount;
    int smallCount;
    int largeSum;
    int smallSum;
    int groupSum;


    public BoundCalculator()
        : base()
    {
    }

    void ComputeAverageBound()
    {
        double Sum = 0.0;

        int a = Host.GetFirstFree();

        while (a != -1)
        {
            Sum += Host.GetWeights()[a];
            a = Host.FindNextFree(a);
        }
        // Example: free weights 7, 5 and 4 with capacity 10 give 16 / 10 = 1.6, rounded up to 2
        // before the slot count is added.
        Sum /= (double)Host.GetCapacity();
        this.result = (int)Math.Ceiling(Sum) + Host.GetSlotCount();
    }

    void ComputeCountBound()
    {
        this.result = Host.GetFreeCount() + Host.GetSlotCount();
    }

    int SumRange(int Index, int LastIndex, ref int ItemNum)
    {
        int r = 0;
        // ItemNum is cleared first, so the caller gets the count for this range only; a start of
        // -1 returns 0 with a count of 0.
        ItemNum = 0;
        while (Index != -1 && (Index <= LastIndex))
        {
            r += Host.GetWeights()[Index];
            Index = Host.FindNextFree(Index);
            ItemNum++;
        }
        return r;
    }

    int SumEqualRun(ref int ix)
    {
        int r = 0;
        int m = Host.GetWeights()[ix];
        int v = ix;

        // Stops at the first weight that differs from the starting one and leaves ix on the last
        // item of the run. For weights 6, 6, 4 starting at the first 6, it returns 12 with ix on
        // the second 6.
        while (v != -1)
        {
            if (Host.GetWeights()[v] != m)
                break;
            r += m;
            ix = v;
            v = Host.FindNextFree(v);
        }
        return r;
    }

    int EstimateCount(int ToSubtract)
    {
        // Example: ToSubtract 12, smallSum 6, capacity 10, smallCount 1 and baseCount 2 give 1.8 -
        // 1 = 0.8, which rounds up to 1, so the result is 3.
        double tmp = (double)(ToSubtract + smallSum) / (double)Host.GetCapacity() - smallCount;

        tmp = Math.Ceiling(tmp);

        return (int)tmp + baseCount;
    }

    int FindFirstFitting(int index, int k)
    {
        int rIndex = index;

        // Walks back while the weight is at least k and returns the last index that passed. If the
        // starting index already fails, that index is returned unchanged.
        while ((index != -1) && (Host.GetWeights()[index] >= k))
        {
            rIndex = index;
            index = Host.FindPreviousSlot(index);
        }
        return rIndex;
    }

    void ComputeSplitBound()
    {
        int k;
        int v;
        int r;
        int cnt = 0;

        // Capacity / 2 is an integer division before the cast, so a capacity of 11 searches with
        // 5.0.
        k = Host.FindUpperSlot(Host.GetTotalSlots(), (double)(Host.GetCapacity() / 2));

        if (k == -1)
        {
            k = Host.FindUpperSlot(Host.GetTotalSlots(), (double)(Host.GetCapacity() / 2));
        }

        baseCount = Host.CountFreeBefore(k);
        largeSum = this.SumRange(k, Host.GetTotalSlots() - 1, ref cnt);

        // The threshold is the room left beside item k. smallSum and smallCount then cover the
        // items from that point up to just before k.
        v = this.FindFirstFitting(k, Host.GetCapacity() - Host.GetWeights()[k]);

        smallSum = this.SumRange(v, k - 1, ref this.smallCount);


        r = k;
        this.groupSum = this.SumEqualRun(ref r);

        int maxValue = baseCount;

        v = Host.FindPreviousSlot(v);
        // Each round grows the group by the next run of equal weights and pulls in further smaller
        // items that fit beside r. It stops when even the full largeSum cannot raise the estimate
        // above maxValue.
        while (r != -1)
        {
            maxValue = Math.Max(maxValue, (int)this.EstimateCount(this.groupSum));
            r = Host.FindNextFree(r);
            if (r == -1)
                break;
            this.groupSum = this.groupSum + this.SumEqualRun(ref r);
            while ((v >= 0) && (Host.GetWeights()[v] <= (Host.GetCapacity() - Host.GetWeights()[r])))
            {
                this.smallCount++;
                smallSum = smallSum + Host.GetWeights()[v];
                v = Host.FindPreviousSlot(v);
            }
            if (this.EstimateCount(largeSum) <= maxValue)
                break;
        }
        this.result = maxValue + Host.GetSlotCount();
    }

    protected override void OnExecute()
    {
        this.result = 0;
        // With no free items the result stays 0, and the slot count is not added.
        if (Host.GetFreeCount() == 0)
            return;

        // If even the first free weight is at most half the capacity, the weight-total method is
        // used.
        if (Host.GetWeights()[Host.GetFirstFree()] <= Host.GetCapacity() / 2)
        {
            this.ComputeAverageBound();
            return;
        }
        // If the last free weight is above half the capacity, each free item is counted as needing
        // its own container.
        if (Host.GetWeights()[Host.GetLastFree()] > Host.GetCapacity() / 2)
        {
            this.ComputeCountBound();
            return;
        }
        this.ComputeSplitBound();
    }

    public int GetResult()
    {
        return this.result;
    }
}
