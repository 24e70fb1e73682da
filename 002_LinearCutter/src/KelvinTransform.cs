/*
 * Holds three small helpers: a temperature offset converter, a typed list of measured records, and
 * a table that keeps a running average of costs per 64-bit key. The three types share no state.
 * CostTable keys are usually built with MakeKey from two integers, then fed costs with Add and
 * read back with GetAverage.
 */
using System.Collections.Generic;

/// <summary>
/// Offset conversion of absolute temperature values
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class KelvinTransform : Transform
{
    /// <summary>
    /// Passes two resolved strings to the Transform base; what they hold is decided by the base
    /// class.
    /// </summary>
    public KelvinTransform()
        : base(StringResolver.Resolve(-605684854), StringResolver.Resolve(-605684814))
    {
    }

    /// <summary>
    /// Forward subtracts the fixed offset and Inverse adds it back, so Inverse(Forward(x)) returns
    /// x up to floating-point rounding; for example, Forward(300) gives about 26.85.
    /// </summary>
    public override double Forward(double value)
    {
        return value - 273.1499938964844;
    }

    public override double Inverse(double value)
    {
        return value + 273.1499938964844;
    }
}

/// <summary>
/// Collection of measured records
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class AxisList : RecordCollection
{
    public AxisList()
    {
    }

    /// <summary>
    /// The base collection calls this to make new elements, so every item it creates is a
    /// MeasuredRecord, which keeps the cast in the indexer valid.
    /// </summary>
    protected override PlotSettings CreateItem()
    {
        return new MeasuredRecord();
    }

    public MeasuredRecord this[int index]
    {
        get
        {
            // Read-only typed access; an index outside the base list fails there, and an item of
            // another type added some other way fails the cast.
            return (MeasuredRecord)items[index];
        }
    }
}

/// <summary>
/// Average cost per key
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class CostTable
{
    /// <summary>
    /// Maps a key to the running total and count of the costs added for it.
    /// </summary>
    private Dictionary<long, Entry> entries = new Dictionary<long, Entry>();

    public CostTable()
    {
    }

    /// <summary>
    /// Puts first in the upper 32 bits and adds second; for example, MakeKey(1, 2) = 4294967296 + 2
    /// = 4294967298.
    /// </summary>
    public static long MakeKey(int first, int second)
    {
        long key = first;
        key <<= 32;
        key += second;
        return key;
    }

    public void Reset()
    {
        entries.Clear();
    }

    public void Add(long key, double cost)
    {
        // Entry is a struct, so the updated copy must be written back into the dictionary or the
        // new total and count would be lost.
        Entry entry;
        if (entries.TryGetValue(key, out entry))
        {
            entry.Total = entry.Total + cost;
            entry.Count = entry.Count + 1;
            entries[key] = entry;
            return;
        }
        entries[key] = new Entry(cost);
    }

    public double GetAverage(long key)
    {
        Entry entry;
        if (entries.TryGetValue(key, out entry))
        {
            return entry.Average();
        }
        // Unknown keys return -1 rather than throwing, so callers can test for a negative result.
        return -1d;
    }

    /// <summary>
    /// Keeps a running sum and count; the first cost starts the count at 1, so Average never
    /// divides by zero.
    /// </summary>
    private struct Entry
    {
        public double Total;
        public int Count;

        public Entry(double total)
        {
            Total = total;
            Count = 1;
        }

        public double Average()
        {
            return Total / Count;
        }
    }
}
