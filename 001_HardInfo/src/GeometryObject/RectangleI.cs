/*
 * Integer rectangle held as origin plus size, with Right and Bottom derived from those fields on
 * each read.
 */
namespace GeometryObject
{
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public struct RectangleI
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        /// <summary>
        /// Int addition is unchecked by default, so a sum past int.MaxValue wraps.
        /// </summary>
        public int Right =>(this.X + this.Width);
        public int Bottom =>(this.Y + this.Height);
        public RectangleI(int AX, int AY, int AWidth, int AHeight)
        {
            this.X = AX;
            this.Y = AY;
            this.Width = AWidth;
            this.Height = AHeight;
        }
    }
}
