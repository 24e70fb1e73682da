/*
 * Draws an overlay onto a WinForms control with off-screen buffering. Each time the target raises
 * Paint, or Refresh is called, RenderOverlay fills a width-by-height memory bitmap with the
 * overlay color. It then lets the subclass draw into it through DrawOverlay and copies the result
 * onto the control at the configured offset. The control's window handle is cached and fetched
 * again after SetTarget resets it or when IsWindow no longer accepts it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public abstract class ControlOverlayPainter
{
	/// <summary>
	/// Raster operation for BitBlt that copies the source pixels unchanged over the destination.
	/// </summary>
	private const uint SourceCopy = 0x00CC0020;

	protected abstract void DrawOverlay(IntPtr hdc);

	private IntPtr handle = IntPtr.Zero;

	private Control target;

	private int offsetX;

	private int offsetY;

	private int width;

	private int height;

	private Color overlayColor = Color.White;

	protected ControlOverlayPainter()
	{
	}

	private void EnsureHandle()
	{
		if (GetTarget() != null)
		{
			// A zero handle means SetTarget just reset it. A handle that IsWindow rejects means
			// the control's window is gone, so its current Handle is read again.
			if (handle == IntPtr.Zero || !NativeGdi.IsWindow(handle))
			{
				handle = GetTarget().Handle;
			}
		}
	}

	private void RenderOverlay()
	{
		if (GetTarget() == null)
		{
			return;
		}
		EnsureHandle();
		// The rectangle starts at the bitmap origin. The offset is applied only at the final blit,
		// so DrawOverlay always works in overlay-local coordinates.
		NativeGdi.Rect bounds = new NativeGdi.Rect(0, 0, GetWidth(), GetHeight());
		int colorRef = NativeGdi.ToColorRef(GetOverlayColor());
		IntPtr screenDc = NativeGdi.GetDC(handle);
		IntPtr memoryDc = NativeGdi.CreateCompatibleDC(screenDc);
		IntPtr bitmap = NativeGdi.CreateCompatibleBitmap(screenDc, bounds.Width(), bounds.Height());
		// The bitmap that was selected before is kept so it can be put back before the new bitmap
		// is deleted, because GDI cannot delete a bitmap still selected into a DC.
		IntPtr previousBitmap = NativeGdi.SelectObject(memoryDc, bitmap);
		try
		{
			IntPtr brush = NativeGdi.CreateSolidBrush(colorRef);
			// The background is filled first so DrawOverlay draws over a solid overlay color. The
			// brush is freed at once because it is not needed after the fill.
			NativeGdi.FillRect(memoryDc, ref bounds, brush);
			NativeGdi.DeleteObject(brush);
			DrawOverlay(memoryDc);
			NativeGdi.BitBlt(screenDc, GetOffsetX(), GetOffsetY(), bounds.Width(), bounds.Height(), memoryDc, 0, 0, SourceCopy);
		}
		finally
		{
			NativeGdi.SelectObject(memoryDc, previousBitmap);
			NativeGdi.DeleteObject(bitmap);
			NativeGdi.DeleteDC(memoryDc);
			NativeGdi.ReleaseDC(handle, screenDc);
		}
	}

	protected virtual void OnPaint(object sender, PaintEventArgs e)
	{
		RenderOverlay();
	}

	protected virtual void OnTargetChanged()
	{
	}

	public void Refresh()
	{
		RenderOverlay();
	}

	public Control GetTarget()
	{
		return target;
	}

	/// <summary>
	/// Clearing the handle makes the next render fetch the new control's handle. OnTargetChanged
	/// runs even when the same control is passed again.
	/// </summary>
	public void SetTarget(Control control)
	{
		if (target != control)
		{
			target = control;
			handle = IntPtr.Zero;
			if (target != null)
			{
				target.Paint += new PaintEventHandler(OnPaint);
			}
		}
		OnTargetChanged();
	}

	public int GetOffsetX()
	{
		return offsetX;
	}

	public void SetOffsetX(int value)
	{
		offsetX = value;
	}

	public int GetOffsetY()
	{
		return offsetY;
	}

	public void SetOffsetY(int value)
	{
		offsetY = value;
	}

	public int GetWidth()
	{
		return width;
	}

	public void SetWidth(int value)
	{
		width = value;
	}

	public int GetHeight()
	{
		return height;
	}

	public void SetHeight(int value)
	{
		height = value;
	}

	public Color GetOverlayColor()
	{
		return overlayColor;
	}

	public void SetOverlayColor(Color value)
	{
		overlayColor = value;
	}
}
