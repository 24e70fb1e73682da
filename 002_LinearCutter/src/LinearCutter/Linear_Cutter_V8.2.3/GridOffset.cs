[System.Runtime.InteropServices.ComVisible(false)]
public struct GridOffset
{
    public int X;
    public int Y;
    public double Factor;

    public GridOffset(int x, int y)
    {
        X = x;
        Y = y;
        Factor = 1.0;
    }

    public GridOffset(int x, int y, double factor)
    {
        X = x;
        Y = y;
        Factor = factor;
    }
}
