using System;
using System.Runtime.InteropServices;

/// <summary>
/// Measures text in one font, on a memory device context of its own, so that it keeps working after the device context it was set up with is gone
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class TextMeasurer
{
	private IntPtr dc = IntPtr.Zero;

	public TextMeasurer() {
	}

	~TextMeasurer() {
		if (dc != IntPtr.Zero) {
			NativeGdi.DeleteDC(dc);
			dc = IntPtr.Zero;
		}
	}

	[System.Security.SecuritySafeCritical]
	public void SelectFont(IntPtr hdc, IntPtr font) {
		// The memory DC is created from the first hdc only. Later calls select the new font into
		// that same DC.
		if (dc == IntPtr.Zero) {
			dc = NativeGdi.CreateCompatibleDC(hdc);
		}
		NativeGdi.SelectObject(dc, font);
	}

	public int MeasureText(string text) {
		return TextMeasure.MeasureWidth(dc, text);
	}
}
