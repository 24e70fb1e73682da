/// <summary>
/// Holds a rectangle's position, size and display flags. Rotation swaps width and height and
/// records that it did, so Reset can undo it.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class RotatableRect
{
	private bool rotated;
	public int X;
	public int Y;
	public int Width;
	public int Height;
	public bool IsMarked;
	public double ScaleX;
	public double ScaleY;
	public bool IsLocked;
	public bool IsHidden;
	private bool active = true;
	
	public RotatableRect(int width, int height) {
		Width = width;
		Height = height;
	}
	
	public RotatableRect(int x, int y, int width, int height) {
		X = x;
		Y = y;
		Width = width;
		Height = height;
	}
	
	/// <summary>
	/// Reset moves the rectangle to the origin, unmarked and unrotated, but keeps its scale, lock,
	/// hidden and active flags.
	/// </summary>
	public void Reset() {
		X = 0;
		Y = 0;
		IsMarked = false;
		if(rotated) {
			Rotate();
		}
	}
	
	public void Rotate() {
		int temp = Width;
		Width = Height;
		Height = temp;
		rotated = !rotated;
	}
	
	public void CopyFrom(RotatableRect other) {
		// The private rotated and active flags are copied too, so a later Reset on the copy
		// unrotates it like the source.
		rotated = other.IsRotated();
		active = other.IsActive();
		X = other.X;
		Y = other.Y;
		Width = other.Width;
		Height = other.Height;
		IsMarked = other.IsMarked;
		ScaleX = other.ScaleX;
		ScaleY = other.ScaleY;
		IsLocked = other.IsLocked;
		IsHidden = other.IsHidden;
	}
	
	public bool IsRotated() {
		return rotated;
	}
	
	public long Area() {
		// Both sides are widened to long before multiplying, so 50000 by 50000 gives 2500000000
		// rather than overflowing int.
		return (long)Width * (long)Height;
	}
	
	public bool IsActive() {
		return active;
	}
	
	public void SetActive(bool value) {
		active = value;
	}
	
	public int Right() {
		return X + Width;
	}
	
	public int Bottom() {
		return Y + Height;
	}
}
