/*
 * A span uses Start to its limit as its active interval, unless Start equals the limit; in that
 * case Stop to Bound is used instead. GetLength and the overlap tests all go through that choice.
 * Overlap tests treat intervals as half-open, so [1,3) and [3,5) do not overlap.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class SpanRange
{
    public int Start;

    public int Stop;

    private int limit;

    public int Bound;

    public SpanRange(int start, int stop, int limit, int bound)
    {
        Start = start;
        Stop = stop;
        SetLimit(limit);
        Bound = bound;
    }

    public int GetLimit()
    {
        return limit;
    }

    public void SetLimit(int value)
    {
        limit = value;
    }

    public bool IsDegenerate()
    {
        return Start == GetLimit();
    }

    public int GetLength()
    {
        if (!IsDegenerate())
        {
            return GetLimit() - Start;
        }
        return Bound - Stop;
    }

    /// <summary>
    /// Which of the other span's two intervals is tested depends on whether this span is
    /// degenerate, not on the other span.
    /// </summary>
    public bool Overlaps(SpanRange other)
    {
        if (IsDegenerate())
        {
            return Overlaps(other.Stop, other.Bound);
        }
        return Overlaps(other.Start, other.GetLimit());
    }

    public bool Overlaps(int from, int to)
    {
        if (IsDegenerate())
        {
            return Overlaps(Stop, Bound, from, to);
        }
        return Overlaps(Start, GetLimit(), from, to);
    }

    public static bool Overlaps(int firstFrom, int firstTo, int secondFrom, int secondTo)
    {
        return firstFrom < secondTo && firstTo > secondFrom;
    }

    /// <summary>
    /// Splits outer into the parts not covered by inner. Outer 0..10 with inner 3..7 gives leading
    /// 0..3 and trailing 7..10, and a part that does not exist stays -1..-1.
    /// </summary>
    public static void ComputeGaps(int outerFrom, int outerTo, int innerFrom, int innerTo, out int leadingFrom, out int leadingTo, out int trailingFrom, out int trailingTo)
    {
        leadingFrom = -1;
        leadingTo = -1;
        trailingFrom = -1;
        trailingTo = -1;
        if (innerFrom > outerFrom)
        {
            leadingFrom = outerFrom;
            leadingTo = innerFrom;
        }
        if (innerTo < outerTo)
        {
            trailingFrom = innerTo;
            trailingTo = outerTo;
        }
    }
}
