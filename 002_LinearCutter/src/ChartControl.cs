/*
 * Keeps two ranges for an axis layer: the data range, kept in private fields by the setters and
 * copied into the layer's extent by RecalculateExtent, and the visible range, recomputed from the
 * view's scroll position, viewport size and scale after every resize. Subclasses supply the name
 * and the drawing, and Draw calls Render only while the layer is drawable.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Base of the layers that draw chart axes: SetMinX..SetMaxY give the data range, which is the extent of the layer,
/// and XMin..YMax the part of it that is in view.
/// </summary>
[ComVisible(false)]
public abstract class ChartControl : Layer
{
	public double XMin;

	public double XMax;

	public double YMin;

	public double YMax;

	public int XDecimals;

	public int YDecimals;

	private double dataMinX;

	private double dataMaxX;

	private double dataMinY;

	private double dataMaxY;

	protected abstract string GetDisplayName();

	public abstract void Render(nint hdc);

	protected override string ComputeName()
	{
		return this.GetDisplayName();
	}

	public virtual void UpdateLayout()
	{
		this.XMin = this.GetView().GetScrolledX();
		// The viewport size is multiplied by the view's scale, so a 400-wide viewport at scale 0.5
		// scrolled to 10 gives XMax = 10 + 400 * 0.5 = 210.
		this.XMax = this.XMin + this.GetView().GetViewport().Width * this.GetView().GetScale();
		this.YMin = this.GetView().GetScrolledY();
		this.YMax = this.YMin + this.GetView().GetViewport().Height * this.GetView().GetScale();
	}

	public override void ResizeItems()
	{
		base.ResizeItems();
		// Runs after the base resize, so the visible range is refreshed on every resize.
		this.UpdateLayout();
	}

	public override void Draw(nint hdc)
	{
		if (this.IsDrawable())
		{
			this.Render(hdc);
		}
	}

	public override void RecalculateExtent()
	{
		// The setters do not touch the extent, so new data limits appear in it only once this
		// runs; the size is max minus min.
		this.extent.X = this.dataMinX;
		this.extent.Y = this.dataMinY;
		this.extent.Width = this.dataMaxX - this.dataMinX;
		this.extent.Height = this.dataMaxY - this.dataMinY;
	}

	public double GetXDataMin()
	{
		return this.dataMinX;
	}

	public void SetMinX(double value)
	{
		this.dataMinX = value;
	}

	public double GetXDataMax()
	{
		return this.dataMaxX;
	}

	public void SetMaxX(double value)
	{
		this.dataMaxX = value;
	}

	public double GetYDataMin()
	{
		return this.dataMinY;
	}

	public void SetMinY(double value)
	{
		this.dataMinY = value;
	}

	public double GetYDataMax()
	{
		return this.dataMaxY;
	}

	public void SetMaxY(double value)
	{
		this.dataMaxY = value;
	}
}
