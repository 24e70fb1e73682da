using System.Runtime.InteropServices;

public sealed partial class NativeGdi
{
	// values of SetBkMode
	public enum BackgroundMode
	{
		Transparent = 1
	}

	// styles of CreatePen (the default 0 is PS_SOLID)
	public enum PenStyle
	{
	}

	/// <summary>
	/// Returns false when the device context could not be deleted.
	/// </summary>
	[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
	public static extern bool DeleteDC(nint deviceContext);
}
