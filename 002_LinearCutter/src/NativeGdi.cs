/*
 * Declares user32 and gdi32 drawing and device-context functions for P/Invoke and adds small
 * managed helpers over them. Rect and Point2 use the default sequential layout, so their field
 * order lines up with the Win32 RECT and POINT they are passed as. The helper overloads flatten a
 * Rect or an int array into the native argument lists, ToColorRef packs a Color into a COLORREF,
 * and SaveEnhancedMetafile writes an EMF to disk. Handles come back as raw nint values that
 * callers release with ReleaseDC, DeleteObject or DeleteEnhMetaFile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Security;
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed partial class NativeGdi
{
	/// <summary>
	/// Field order Left, Top, Right, Bottom must stay as it is, since FillRect receives this struct
	/// by reference as a RECT.
	/// </summary>
	public struct Rect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		public Rect(int left, int top, int right, int bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		/// <summary>
		/// No normalization is done: a Rect with Bottom above Top gives a negative height, and
		/// Width behaves the same way.
		/// </summary>
		public int Height()
		{
			return this.Bottom - this.Top;
		}

		public int Width()
		{
			return this.Right - this.Left;
		}
	}

	public struct Point2
	{
		public int X;

		public int Y;

		public Point2(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}
	}

	public NativeGdi()
	{
	}

	[DllImport("user32.dll", EntryPoint = "GetDC")]
	public static extern nint GetDC(nint windowHandle);

	[DllImport("user32.dll", EntryPoint = "ReleaseDC")]
	public static extern int ReleaseDC(nint windowHandle, nint deviceContext);

	[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
	public static extern int DeleteObject(nint handle);

	[DllImport("gdi32.dll", EntryPoint = "SelectObject")]
	public static extern nint SelectObject(nint deviceContext, nint handle);

	[DllImport("gdi32.dll", EntryPoint = "SetBkMode")]
	public static extern int SetBkMode(nint deviceContext, BackgroundMode mode);

	[DllImport("gdi32.dll", EntryPoint = "SetTextColor")]
	public static extern int SetTextColor(nint deviceContext, int color);

	[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
	public static extern int GetDeviceCaps(nint deviceContext, int index);

	[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
	public static extern bool BitBlt(nint deviceContext, int x, int y, int width, int height, nint sourceContext, int sourceX, int sourceY, uint rasterOperation);

	[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
	public static extern nint CreateCompatibleDC(nint deviceContext);

	[DllImport("gdi32.dll", EntryPoint = "CreateCompatibleBitmap")]
	public static extern nint CreateCompatibleBitmap(nint deviceContext, int width, int height);

	[DllImport("gdi32.dll", EntryPoint = "MoveToEx")]
	public static extern bool MoveToEx(nint deviceContext, int x, int y, ref Point2 previous);

	[DllImport("gdi32.dll", EntryPoint = "LineTo")]
	public static extern bool LineTo(nint deviceContext, int x, int y);

	[DllImport("gdi32.dll", EntryPoint = "Rectangle")]
	public static extern bool Rectangle(nint deviceContext, int left, int top, int right, int bottom);

	/// <summary>
	/// points holds x,y pairs back to back, and count is the number of points, which is half the
	/// array length.
	/// </summary>
	[DllImport("gdi32.dll", EntryPoint = "Polyline")]
	public static extern int Polyline(nint deviceContext, int[] points, int count);

	[DllImport("gdi32.dll", EntryPoint = "Polygon")]
	public static extern bool Polygon(nint deviceContext, int[] points, int count);

	[DllImport("user32.dll", EntryPoint = "FillRect")]
	public static extern int FillRect(nint deviceContext, ref Rect rect, nint brush);

	[DllImport("gdi32.dll", EntryPoint = "CreateSolidBrush")]
	public static extern nint CreateSolidBrush(int color);

	[DllImport("gdi32.dll", EntryPoint = "CreateHatchBrush")]
	public static extern nint CreateHatchBrush(int style, int color);

	[DllImport("gdi32.dll", EntryPoint = "CreatePen")]
	public static extern nint CreatePen(int style, int width, int color);

	[DllImport("gdi32.dll", EntryPoint = "Ellipse")]
	public static extern int Ellipse(nint deviceContext, int left, int top, int right, int bottom);

	[DllImport("user32.dll", EntryPoint = "IsWindow")]
	public static extern bool IsWindow(nint windowHandle);

	/// <summary>
	/// With size 0 and a null buffer this returns the byte size the metafile needs, which
	/// SaveEnhancedMetafile uses to allocate its buffer.
	/// </summary>
	[DllImport("gdi32", EntryPoint = "GetEnhMetaFileBits")]
	public static extern int GetEnhMetaFileBits(nint metafileHandle, int size, byte[] buffer);

	[DllImport("gdi32", EntryPoint = "DeleteEnhMetaFile")]
	public static extern bool DeleteEnhMetaFile(nint metafileHandle);

	[SecuritySafeCritical]
	public static bool Rectangle(nint deviceContext, Rect rect)
	{
		return Rectangle(deviceContext, rect.Left, rect.Top, rect.Right, rect.Bottom);
	}

	[SecuritySafeCritical]
	public static bool Polygon(nint deviceContext, int[] points)
	{
		// Each point takes two ints, so 6 values give 3 points; an odd trailing value is ignored
		// by the division.
		return Polygon(deviceContext, points, points.Length / 2);
	}

	[SecuritySafeCritical]
	public static int DrawLine(nint deviceContext, int x1, int y1, int x2, int y2)
	{
		int[] points = new int[4];
		points[0] = x1;
		points[1] = y1;
		points[2] = x2;
		points[3] = y2;
		return Polyline(deviceContext, points, 2);
	}

	public static int ToColorRef(Color color)
	{
		// COLORREF keeps red in the low byte, then green, then blue, and alpha is dropped: R 0x12,
		// G 0x34, B 0x56 gives 0x563412.
		return (int)color.R + ((int)color.G << 8) + ((int)color.B << 16);
	}

	[SecuritySafeCritical]
	public static bool SaveEnhancedMetafile(string path, Metafile metafile)
	{
		nint handle = metafile.GetHenhmetafile();
		bool saved = false;
		try
		{
			// The first call only sizes the buffer; the second copies the bits, and a result of 0
			// sends control to the Metafile.Save path instead.
			int size = GetEnhMetaFileBits(handle, 0, null);
			byte[] buffer = new byte[size];
			if (GetEnhMetaFileBits(handle, size, buffer) > 0)
			{
				FileStream stream = File.Open(path, FileMode.Create);
				try
				{
					stream.Write(buffer, 0, size);
				}
				finally
				{
					stream.Close();
				}
				saved = true;
			}
			else
			{
				metafile.Save(path, ImageFormat.Emf);
			}
		}
		finally
		{
			// Runs on every exit path, so the handle from GetHenhmetafile is freed even when
			// writing the file throws.
			DeleteEnhMetaFile(handle);
		}
		// True only when the raw bits were written; the Save path leaves saved false even if it
		// writes the file.
		return saved;
	}
}
