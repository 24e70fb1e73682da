using System.Runtime.InteropServices;

public sealed partial class NativeGdi
{
	// values of SetBkMode
	public enum BackgroundMode
	{
		Transparent = 1
	}

	// values of CreatePen (PS_SOLID)
	public enum PenStyle
	{
		Solid = 0
	}

	[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
	public static extern bool DeleteDC(nint deviceContext);
}
