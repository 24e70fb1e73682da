/// <summary>
/// Stores a rectangle as an origin (X, Y) plus Width and Height; GetRight and GetBottom add the
/// size to the origin.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public struct Bounds2
{
	public Bounds2(double east, double north, double sizeE, double sizeN)
	{
		this.X = east;
		this.Y = north;
		this.Width = sizeE;
		this.Height = sizeN;
	}

	public double GetRight()
	{
		return this.X + this.Width;
	}

	public double GetBottom()
	{
		return this.Y + this.Height;
	}

	public double X;

	public double Y;

	public double Width;

	public double Height;
}
