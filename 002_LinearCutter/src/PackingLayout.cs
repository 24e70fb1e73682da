/*
 * Quantizes item and container widths to integer units and joins containers into longer ones when
 * no existing bucket serves an item length. Run picks the unit, reduces item lengths to distinct
 * values with counts and files containers into length buckets, keeping depth-0 ones in a second
 * set unless depth is ignored. Assign serves each length from the bucket Ceiling returns and
 * otherwise hands over to Combine, where a subset search chooses parts that Merge appends as new
 * container entries. Merged parts are nulled, not removed, so stored indices stay valid.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class PackingLayout : ThrottledUpdater
{
    private CutSolverBase solver;
    /// <summary>
    /// Width of one integer step; every quantized length is a width divided by this and rounded.
    /// </summary>
    private double unit;
    /// <summary>
    /// Decimal places for the quantizing scale 10^decimals; ChooseUnit lowers it until ComputeUnit
    /// accepts a unit.
    /// </summary>
    private int decimals = 3;
    /// <summary>
    /// Keyed by quantized container length, each key listing container indices; primary takes
    /// nonzero-depth containers unless depth is ignored, secondary the depth-0 ones.
    /// </summary>
    private BucketIndex primaryBuckets = new BucketIndex();
    private BucketIndex secondaryBuckets = new BucketIndex();
    private IndexCollection lengths = new IndexCollection();
    private IndexCollection lengthCounts = new IndexCollection();
    private int minimumSize;
    private bool ignoreDepth;
    private double totalLength;
    private int blockSize = 1;

    public PackingLayout()
    {
    }

    /// <summary>
    /// Rounds value to the scale's grid and fails when the result is not positive; scale 1000 and
    /// 0.0004 round to 0 and fail.
    /// </summary>
    protected bool TryQuantize(double scale, double value, out int quantized)
    {
        quantized = (int)Math.Round(value * scale);
        value = quantized / scale;
        return value > 0d;
    }

    /// <summary>
    /// Quantizes every item width, container width and any positive minimum size, then derives unit
    /// from FindMinimumGcd. Fails on a non-positive quantized width, or when the longest container
    /// exceeds 1e7 units: 20000 at unit 0.001 is 2e7. An early failure returns before unit is
    /// reassigned.
    /// </summary>
    private bool ComputeUnit()
    {
        MinimumGcdFinder finder = new MinimumGcdFinder();
        double scale = Math.Pow(10d, decimals);
        int quantized, itemIndex, containerIndex;
        double longest = 0d;
        LayoutItem container;

        for (itemIndex = 0; itemIndex < solver.GetSolutionSet().GetCount(); itemIndex++)
        {
            LayoutItem item = solver.GetSolutionSet()[itemIndex];
            if (!TryQuantize(scale, item.GetWidth(), out quantized))
            {
                return false;
            }
            finder.AddValue(quantized);
        }

        for (containerIndex = 0; containerIndex < solver.GetContainers().GetCount(); containerIndex++)
        {
            container = solver.GetContainers()[containerIndex];
            if (!TryQuantize(scale, container.GetWidth(), out quantized))
            {
                return false;
            }
            finder.AddValue(quantized);
            longest = Math.Max(container.GetWidth(), longest);
        }

        if (solver.GetMinimumSize() > 0d)
        {
            if (!TryQuantize(scale, solver.GetMinimumSize(), out quantized))
            {
                return false;
            }
            finder.AddValue(quantized);
        }

        quantized = finder.FindMinimumGcd();
        unit = quantized / scale;

        return (longest / unit) <= 1e7;
    }

    private void ChooseUnit()
    {
        // Stops at decimals 1 even if ComputeUnit still fails, leaving unit as last assigned.
        while (!ComputeUnit() && decimals > 1)
        {
            decimals--;
        }
    }

    private void FillBuckets()
    {
        primaryBuckets.Clear();
        secondaryBuckets.Clear();
        int length, index;
        Dictionary<int, int> seen = new Dictionary<int, int>();

        for (index = 0; index < solver.GetContainers().GetCount(); index++)
        {
            TreeNode2 container = solver.GetContainers()[index];
            length = (int)Math.Round(container.GetWidth() / unit);
            // A repeated length is dropped once the containers kept for it reach totalLength: with
            // totalLength 100 and length 30, a fifth container sees 30 * 4 = 120 and is skipped,
            // so four are kept.
            if (seen.TryGetValue(length, out int count))
            {
                double total = length * (double)count;
                if (total > totalLength)
                {
                    continue;
                }
                seen[length] = count + 1;
            }
            else
            {
                seen.Add(length, 1);
            }

            // Depth splits containers between the two passes Run makes: nonzero depth goes to
            // primary, depth 0 to secondary.
            if (!ignoreDepth)
            {
                if (container.GetDepth() != 0)
                {
                    primaryBuckets.Add(length, index);
                    continue;
                }
                secondaryBuckets.Add(length, index);
                continue;
            }

            primaryBuckets.Add(length, index);
        }
    }

    private void QuantizeItems(ItemList items, IndexCollection values)
    {
        totalLength = 0d;
        values.SetCount(items.GetCount());
        {
            int length;
            int i = 0;
            while (true)
            {
                if (i >= items.GetCount())
                {
                    break;
                }
                LayoutItem item = items[i];
                length = (int)Math.Round(item.GetWidth() / unit);
                values[i] = length;
                totalLength += length;
                i++;
            }
        }
        // Sorting brings equal lengths together, which CountRuns needs to count each length as one
        // run.
        values.Sort(false);
    }

    /// <summary>
    /// Counts runs of consecutive equal values: 5,5,3 gives distinct 5,3 and counts 2,1.
    /// </summary>
    private void CountRuns(IndexCollection values, IndexCollection distinct, IndexCollection counts)
    {
        distinct.SetCount(0);
        counts.SetCount(0);
        int value;
        int previous = -1;
        for (int i = 0; i < values.GetCount(); i++)
        {
            value = values[i];
            if (value != previous)
            {
                distinct.Add(value);
                counts.Add(1);
                previous = value;
                continue;
            }

            int last = counts.GetCount() - 1;
            counts[last] = counts[last] + 1;
        }
    }

    /// <summary>
    /// Cuts lengths after its last entry above buckets.Min(): lengths 9,7,5,3 with Min 4 keep
    /// 9,7,5. If no entry exceeds Min nothing is cut; lengthCounts stays aligned because only the
    /// tail goes.
    /// </summary>
    private void TrimLengths(BucketIndex buckets)
    {
        int largest = buckets.Min();
        for (int i = lengths.GetCount() - 1; i >= 0; i--)
        {
            if (lengths[i] > largest)
            {
                lengths.SetCount(i + 1);
                break;
            }
        }
    }

    /// <summary>
    /// Adds slots for bucket lengths from Max downward via Floor, each length at most length /
    /// bucket + 1 times, enough for it alone to pass length: length 100, bucket 30 and 5 containers
    /// give 4 slots. A negative blockSize is clamped to 0.
    /// </summary>
    private SlotTable CreateTable(BucketIndex buckets, int length)
    {
        SlotTable table = new SlotTable(length);
        table.SetMaxGap(minimumSize);
        table.SetBlockSize(blockSize < 0 ? 0 : blockSize);
        table.SetThreshold(0d);
        for (int bucket = buckets.Max(); !SortedMultiSet<int>.IsSentinel(bucket); bucket = buckets.Floor(bucket - 1))
        {
            IndexCollection indices = buckets.GetValues(bucket);
            for (int n = Math.Min(indices.GetCount(), length / bucket + 1); n > 0; n--)
            {
                table.AddEmpty(bucket);
            }
        }
        return table;
    }

    /// <summary>
    /// Reruns the bounded search with capacity length + slack as slack halves to 0, so length 100
    /// tries 200, 150, 125, 112, 106, 103, 101, 100. A run is kept when its first count reaches
    /// length and beats the best so far; result then holds the weights of slots linked to slot 0,
    /// and stays empty for a table without slots.
    /// </summary>
    private void FindCombination(BucketIndex buckets, int length, IndexCollection result)
    {
        result.SetCount(0);
        SubsetSearch search;
        int slack, i;
        IndexCollection slots;
        SlotTable table = CreateTable(buckets, length);
        if (table.GetTotalSlots() == 0)
        {
            return;
        }
        search = new SubsetSearch();
        search.UseBoundedSearch = true;
        int best = int.MaxValue;
        slack = length;
        while (true)
        {
            search.State = table.Clone();
            search.State.SetCapacity(length + slack);
            search.Run();
            if (search.State.GetSlotCount() > 0 && search.State.GetCounts()[0] >= length && search.State.GetCounts()[0] < best)
            {
                best = search.State.GetCounts()[0];
                slots = search.State.GetLinkedSlots(0);
                result.SetCount(slots.GetCount());
                for (i = 0; i < slots.GetCount(); i++)
                {
                    result[i] = search.State.GetWeights()[slots[i]];
                }
            }
            if (slack == 0)
            {
                return;
            }
            slack /= 2;
        }
    }

    /// <summary>
    /// Each round finds one combination and merges it as often as every group can supply its share,
    /// capped by the remaining count: combination 40,40,30 with 5 containers of 40 and 3 of 30
    /// gives batch min(count, 2, 3). Returns false once no combination is found.
    /// </summary>
    private bool Combine(BucketIndex buckets, int length, int count)
    {
        int i;
        IndexCollection distinct;
        int batch;
        IndexCollection combination = new IndexCollection();
        distinct = new IndexCollection();
        IndexCollection distinctCounts = new IndexCollection();
        List<IndexCollection> groups = new List<IndexCollection>();
        while (count > 0)
        {
            FindCombination(buckets, length, combination);
            if (combination.GetCount() == 0)
            {
                return false;
            }
            CountRuns(combination, distinct, distinctCounts);
            groups.Clear();
            batch = count;
            for (i = 0; i < distinct.GetCount(); i++)
            {
                IndexCollection group = buckets.GetValues(distinct[i]);
                groups.Add(group);
                int available = group.GetCount() / distinctCounts[i];
                batch = Math.Min(batch, available);
            }
            Merge(batch, groups, distinct, distinctCounts);
            count -= batch;
        }
        return count == 0;
    }

    /// <summary>
    /// Creates count new containers, each taking groupCounts[i] indices from the end of every
    /// group, summing widths, keeping the largest depth and the last part's height, and chaining
    /// tags. Parts become children and their list slots are set to null; groups shrink by what was
    /// used.
    /// </summary>
    private void Merge(int count, List<IndexCollection> groups, IndexCollection groupLengths, IndexCollection groupCounts)
    {
        TreeNode2 merged, part;
        int i, j;
        int index;
        while (count > 0)
        {
            merged = solver.GetContainers().AddItem(0d, 0d);
            merged.SetTag(string.Empty);
            merged.Children = new List<TreeNode2>();
            for (i = 0; i < groups.Count; i++)
            {
                IndexCollection group = groups[i];
                int used = groupCounts[i];
                for (j = 1; j <= used; j++)
                {
                    index = group[group.GetCount() - j];
                    part = solver.GetContainers()[index];
                    merged.SetHeight(part.GetHeight());
                    merged.SetDepth(Math.Max(merged.GetDepth(), part.GetDepth()));
                    if (!string.IsNullOrEmpty(part.GetTag2()))
                    {
                        merged.SetTag(string.Format(StringResolver.Resolve(-605690880), new object[]
                        {
                            part.GetTag2(),
                            string.IsNullOrEmpty(merged.GetTag2()) ? string.Empty : StringResolver.Resolve(-605690832),
                            merged.GetTag2()
                        }));
                    }
                    merged.SetWidth(merged.GetWidth() + part.GetWidth());
                    merged.Children.Add(part);
                    solver.GetContainers()[index] = null;
                }
                group.SetCount(group.GetCount() - used);
            }
            merged.Children.Reverse();
            count--;
        }
    }

    /// <summary>
    /// Serves count of one length from the bucket Ceiling returns: a bucket with more indices than
    /// count is shortened by count and false is returned; otherwise it is emptied, removed, and the
    /// rest retried, so count 3 against 2 indices leaves 1. With no bucket, Combine takes over.
    /// </summary>
    private bool Assign(BucketIndex buckets, int length, int count)
    {
        IndexCollection indices;
        int bucket = buckets.Ceiling(length);
        if (!SortedMultiSet<int>.IsSentinel(bucket))
        {
            indices = buckets.GetValues(bucket);
            if (indices.GetCount() > count)
            {
                indices.SetCount(indices.GetCount() - count);
                return false;
            }
            count -= indices.GetCount();
            indices.SetCount(0);
            buckets.Remove(bucket);
            if (count <= 0)
            {
                return true;
            }
            return this.Assign(buckets, length, count);
        }
        return this.Combine(buckets, length, count);
    }

    public void Run(CutSolverBase cutSolver, bool enabled, int newBlockSize, bool ignoreDepthLevels)
    {
        if (!enabled || newBlockSize == 0)
        {
            return;
        }
        solver = cutSolver;
        decimals = solver.DecimalDigits;
        blockSize = newBlockSize;
        ignoreDepth = ignoreDepthLevels;
        ChooseUnit();
        // The quantized minimum size becomes the SlotTable maximum gap in CreateTable.
        minimumSize = (int)Math.Round(solver.GetMinimumSize() / unit);
        QuantizeItems(solver.GetSolutionSet(), lengths);
        FillBuckets();
        IndexCollection distinct = new IndexCollection();
        CountRuns(lengths, distinct, lengthCounts);
        // lengths now holds each distinct length once, index-aligned with lengthCounts.
        lengths = distinct;
        TrimLengths(primaryBuckets);
        for (int i = 0; i < lengths.GetCount(); i++)
        {
            Assign(primaryBuckets, lengths[i], lengthCounts[i]);
        }
        if (!secondaryBuckets.IsEmpty())
        {
            TrimLengths(secondaryBuckets);
            // The secondary pass gets the full counts again, since Assign receives each count by
            // value and the primary pass leaves lengthCounts unchanged.
            for (int j = 0; j < lengths.GetCount(); j++)
            {
                Assign(secondaryBuckets, lengths[j], lengthCounts[j]);
            }
        }
        solver.GetContainers().ClearItems();
    }
}
