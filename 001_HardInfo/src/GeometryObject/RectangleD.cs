/*
 * Rectangle with double coordinates, held as origin plus size; Right and Bottom are derived from
 * those four fields on each read and never stored.
 */
namespace GeometryObject
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public struct RectangleD
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;
        /// <summary>
        /// Example: X 2.5 with Width 4 gives Right 6.5.
        /// </summary>
        public double Right =>(this.X + this.Width);
        public double Bottom =>(this.Y + this.Height);
        public RectangleD(double AX, double AY, double AWidth, double AHeight)
        {
            this.X = AX;
            this.Y = AY;
            this.Width = AWidth;
            this.Height = AHeight;
        }
    }
}
