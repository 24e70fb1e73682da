/*
 * Holds one point as a mutable pair of double coordinates.
 */
using System.Runtime.InteropServices;
[ComVisible(false)]
public struct DoublePoint
{
    public double X;
    public double Y;
    public DoublePoint(double x, double y)
    {
        this.X = x;
        this.Y = y;
    }
}
