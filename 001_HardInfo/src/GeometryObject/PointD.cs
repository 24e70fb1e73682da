/*
 * Plain mutable pair of double coordinates, a value type copied on each assignment.
 */
namespace GeometryObject
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public struct PointD
    {
        public double X;
        public double Y;
        public PointD(double AX, double AY)
        {
            this.X = AX;
            this.Y = AY;
        }
    }
}
