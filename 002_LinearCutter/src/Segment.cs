using System.Runtime.InteropServices;

/// <summary>
/// A cut line of a layout: a horizontal or vertical line between two points,
/// or an angled cut at a position
/// </summary>
[ComVisible(false)]
public sealed class Segment
{
    public int StartX;
    public int EndX;
    public int StartY;
    public int EndY;
    public bool IsVertical;
    public double Angle;
    public bool IsAngle;
    // cut level given by the split into guillotine cuts, -1 = not assigned
    public int Rank = -1;

    /// <summary>
    /// Equal x at both ends makes the segment vertical, so a single point counts as vertical too.
    /// </summary>
    public Segment(int x1, int y1, int x2, int y2)
    {
        StartX = x1;
        StartY = y1;
        EndX = x2;
        EndY = y2;
        IsVertical = x1 == x2;
    }

    /// <summary>
    /// Angle cuts are always vertical, with StartY and EndY left at 0, and Merge never joins them.
    /// </summary>
    public Segment(int position, double angle)
    {
        StartX = position;
        EndX = position;
        IsVertical = true;
        Angle = angle;
        IsAngle = true;
    }

    /// <summary>
    /// Joins a following segment on the same line that touches or overlaps this one
    /// </summary>
    public bool Merge(Segment other)
    {
        // Other must start at or after this segment's start, as after a position sort, because
        // only the end is extended. Touching ends merge, e.g. y 0..10 and 10..20 become 0..20,
        // while a gap returns false.
        if (IsAngle || other.IsAngle || IsVertical != other.IsVertical)
        {
            return false;
        }
        if (IsVertical)
        {
            if (other.StartX != StartX || other.StartY > EndY)
            {
                return false;
            }
            if (other.EndY > EndY)
            {
                EndY = other.EndY;
            }
            return true;
        }
        if (other.StartY != StartY || other.StartX > EndX)
        {
            return false;
        }
        if (other.EndX > EndX)
        {
            EndX = other.EndX;
        }
        return true;
    }

    /// <summary>
    /// Whether the segment runs across the whole sheet of the given size
    /// </summary>
    public bool CrossesSheet(int width, int height)
    {
        // Only an exact span from 0 to the sheet size counts.
        if (IsVertical)
        {
            return StartY == 0 && EndY == height;
        }
        return StartX == 0 && EndX == width;
    }
}
