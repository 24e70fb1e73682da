/*
 * Measures single-line text for a device context by calling DrawText with the calculate-rectangle
 * flag, which fills in a rectangle instead of drawing.
 */
using System;
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class TextMeasure
{
	// DT_CALCRECT | DT_SINGLELINE
	private const uint CalcRectSingleLine = 0x0420;
	
	[DllImport("user32.dll", EntryPoint = "DrawText")]
	public static extern int DrawText(IntPtr hdc, string text, int length, ref NativeGdi.Rect rect, uint format);
	
	[DllImport("gdi32.dll", EntryPoint = "ExtTextOut")]
	public static extern int ExtTextOut(IntPtr hdc, int x, int y, int options, IntPtr rect, string text, int length, IntPtr dx);
	
	public TextMeasure() {
	}
	
	[System.Security.SecuritySafeCritical]
	public static void MeasureText(IntPtr hdc, string text, ref int width, ref int height) {
		// The rectangle starts at 0,0, so once DrawText extends its right and bottom to fit the
		// text, those values are the width and height.
		NativeGdi.Rect rect = new NativeGdi.Rect(0, 0, 0, 0);
		// A null text throws at text.Length before any native call.
		DrawText(hdc, text, text.Length, ref rect, CalcRectSingleLine);
		width = rect.Right;
		height = rect.Bottom;
	}
	
	[System.Security.SecuritySafeCritical]
	public static int MeasureWidth(IntPtr hdc, string text) {
		NativeGdi.Rect rect = new NativeGdi.Rect(0, 0, 0, 0);
		DrawText(hdc, text, text.Length, ref rect, CalcRectSingleLine);
		// Left stays 0, so the width equals Right; the same holds for Top and the height below.
		return rect.Right - rect.Left;
	}
	
	[System.Security.SecuritySafeCritical]
	public static int MeasureHeight(IntPtr hdc, string text) {
		NativeGdi.Rect rect = new NativeGdi.Rect(0, 0, 0, 0);
		DrawText(hdc, text, text.Length, ref rect, CalcRectSingleLine);
		return rect.Bottom - rect.Top;
	}
}
