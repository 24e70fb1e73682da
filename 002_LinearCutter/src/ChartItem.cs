/*
 * Draws each layout item as a GDI rectangle, placed by the viewport origin and the scroll offset.
 * SetSource makes the list its only item, and SetSelectedIndex selects within that list.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Layer that draws its items as filled rectangles. Given a list of sheets as its source, it shows the selected sheet.
/// </summary>
[ComVisible(false)]
public sealed class ChartItem : Layer
{
	private SortableItemList source;

	private Color fillColor = Color.LightGray;

	private Color borderColor = Color.Navy;

	protected override string ComputeName()
	{
		return StringResolver.Resolve(-605699841);
	}

	[System.Security.SecuritySafeCritical]
	public override void DrawItem(LayoutItem item, nint hdc, int scrollX, int scrollY, int clipRight, int clipBottom)
	{
		Rectangle view = this.GetView().GetViewport();
		// For example, viewport X 5, item X 100 and scroll 30 give left = 5 + 100 - 30 = 75.
		int left = view.X + item.GetBounds().X - scrollX;
		int top = view.Y + item.GetBounds().Y - scrollY;
		nint brush = NativeGdi.SelectObject(hdc, NativeGdi.CreateSolidBrush(NativeGdi.ToColorRef(this.fillColor)));
		nint pen = NativeGdi.SelectObject(hdc, NativeGdi.CreatePen(0, 1, NativeGdi.ToColorRef(this.borderColor)));
		// GDI's Rectangle leaves out the right and bottom edge, so +1 makes the outline span the
		// full item size.
		NativeGdi.Rectangle(hdc, left, top, left + item.GetBounds().Width + 1, top + item.GetBounds().Height + 1);
		// Selecting the saved objects back restores the DC and returns the created pen and brush,
		// which are then deleted.
		NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, pen));
		NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, brush));
	}

	public void SetSource(SortableItemList value)
	{
		this.source = value;
		this.ClearItems();
		this.AddItem(value);
	}

	public void SetSelectedIndex(int value)
	{
		if (this.source != null)
		{
			this.source.SelectItem(value);
		}
	}
}
