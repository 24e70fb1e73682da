/// <summary>
/// Holds a start position, a count and a scaling factor; the two-argument constructor sets the
/// factor to 1.0.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public struct GridOffset
{
    public int Start;
    public int Count;
    public double Factor;

    public GridOffset(int x, int y)
    {
        Start = x;
        Count = y;
        Factor = 1.0;
    }

    public GridOffset(int x, int y, double factor)
    {
        Start = x;
        Count = y;
        Factor = factor;
    }
}
