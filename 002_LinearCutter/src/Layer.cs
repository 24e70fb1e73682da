/*
 * Abstract layer that keeps layout items keyed by id and places them through a shared
 * ScrollSynchronizer. ResizeItems turns the view's scroll position into item space, asks each item
 * whether it overlaps the viewport and caches whether any does. Draw then paints only the
 * overlapping items, and only while that cache is set and the layer is drawable. RecalculateExtent
 * folds all item bounds into one box, and the empty virtual hooks give subclasses points to
 * extend.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public abstract class Layer : NamedPropertyBase
{
	/// <summary>
	/// Set by LayerCollection.Add and cleared on removal; every method that reads the view needs it
	/// non-null.
	/// </summary>
	private ScrollSynchronizer view;

	/// <summary>
	/// Written only by ResizeItems, so Draw paints nothing until ResizeItems has run at least once.
	/// </summary>
	private bool hasOverlappingItems;

	private string name;

	private int order;

	protected Dictionary<int, LayoutItem> items;

	protected Bounds2 extent;

	private bool visible = true;

	private bool drawable = true;

	public Layer()
	{
		this.extent = new Bounds2(0.0, 0.0, 0.0, 0.0);
		this.items = new Dictionary<int, LayoutItem>();
	}

	protected virtual void OnAttached()
	{
	}

	protected virtual void OnDetached()
	{
	}

	protected virtual void OnShown()
	{
	}

	protected virtual void OnHidden()
	{
	}

	public virtual void ApplyScale()
	{
		foreach (LayoutItem current in this.items.Values)
		{
			current.Scale(this.GetView().GetInverseZoom());
		}
	}

	public virtual void ApplyItemBounds(LayoutItem item, int offsetX, int offsetY, int width, int height)
	{
		item.TestOverlap(offsetX, offsetY, width, height);
	}

	public virtual void ResizeItems()
	{
		// Scroll position times inverse zoom, rounded: scrolled 150 with an inverse zoom of 0.5
		// gives an offset of 75.
		int offsetX = (int)Math.Round(this.GetView().GetScrolledX() * this.GetView().GetInverseZoom());
		int offsetY = (int)Math.Round(this.GetView().GetScrolledY() * this.GetView().GetInverseZoom());
		this.hasOverlappingItems = false;
		foreach (LayoutItem current in this.items.Values)
		{
			this.ApplyItemBounds(current, offsetX, offsetY, this.GetView().GetViewport().Width, this.GetView().GetViewport().Height);
			// A single overlapping item keeps the flag true for the whole pass.
			this.hasOverlappingItems = (this.hasOverlappingItems || current.IsOverlapping());
		}
	}

	public virtual void DrawItem(LayoutItem item, nint hdc, int offsetX, int offsetY, int width, int height)
	{
	}

	protected virtual void BeforeDraw(nint hdc)
	{
	}

	public virtual void Draw(nint hdc)
	{
		if (this.IsDrawable() && this.hasOverlappingItems)
		{
			this.BeforeDraw(hdc);
			int num = (int)Math.Round(this.GetView().GetScrolledX() * this.GetView().GetInverseZoom());
			int num2 = (int)Math.Round(this.GetView().GetScrolledY() * this.GetView().GetInverseZoom());
			// Drawing pads the viewport by the view's precision values, which ResizeItems does
			// not, so the drawn area can be slightly larger than the tested one.
			int width = this.GetView().GetViewport().Width + this.GetView().GetHorizontalPrecision();
			int height = this.GetView().GetViewport().Height + this.GetView().GetVerticalPrecision();
			foreach (LayoutItem current in this.items.Values)
			{
				if (current.IsOverlapping())
				{
					this.DrawItem(current, hdc, num, num2, width, height);
				}
			}
		}
	}

	public virtual void RecalculateExtent()
	{
		// The huge X and Y mean no item has been seen yet; with an empty dictionary the extent
		// keeps them and has zero size.
		this.extent.Y = 10000000000.0;
		this.extent.X = 10000000000.0;
		this.extent.Width = 0.0;
		this.extent.Height = 0.0;
		foreach (LayoutItem current in this.items.Values)
		{
			if (current.GetX() < this.extent.X)
			{
				if (this.extent.X < 10000000000.0)
				{
					// When a later item starts further left, Width grows by the shift so the right
					// edge already found stays put: X 5 with Width 10 and a new item at X 2 gives
					// X 2 with Width 13.
					this.extent.Width += this.extent.X - current.GetX();
				}
				this.extent.X = current.GetX();
			}
			if (current.GetY() < this.extent.Y)
			{
				if (this.extent.Y < 10000000000.0)
				{
					this.extent.Height += this.extent.Y - current.GetY();
				}
				this.extent.Y = current.GetY();
			}
			if (current.GetRight() > this.extent.GetRight())
			{
				this.extent.Width = current.GetRight() - this.extent.X;
			}
			if (current.GetBottom() > this.extent.GetBottom())
			{
				this.extent.Height = current.GetBottom() - this.extent.Y;
			}
		}
	}

	public bool IsVisible()
	{
		return this.visible;
	}

	public void SetVisible(bool value)
	{
		this.visible = value;
	}

	public bool IsDrawable()
	{
		return this.drawable;
	}

	public void SetDrawable(bool value)
	{
		this.drawable = value;
	}

	public int GetItemCount()
	{
		return this.items.Count;
	}

	public ScrollSynchronizer GetView()
	{
		return this.view;
	}

	public void SetView(ScrollSynchronizer value)
	{
		this.view = value;
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.name = value;
	}

	public int GetOrder()
	{
		return this.order;
	}

	public void SetOrder(int value)
	{
		this.order = value;
	}

	public Bounds2 GetExtent()
	{
		return this.extent;
	}

	public LayoutItem GetItem(int id)
	{
		LayoutItem result;
		this.items.TryGetValue(id, out result);
		return result;
	}

	public LayoutItem HitTest(double x, double y)
	{
		// View-local coordinates serve only to reject points left of or above the origin; the item
		// test below receives the raw x and y.
		double num = (x - this.GetView().GetScrolledX()) * this.GetView().GetInverseZoom();
		double num2 = (y - this.GetView().GetScrolledY()) * this.GetView().GetInverseZoom();
		if (num < 0.0 || num2 < 0.0)
		{
			return null;
		}
		foreach (LayoutItem current in this.items.Values)
		{
			// Selected items are skipped, and the first match in dictionary order wins.
			if (!current.IsSelected() && current.ContainsPoint(x, y))
			{
				LayoutItem result = current;
				return result;
			}
		}
		return null;
	}

	public void AddItem(LayoutItem item)
	{
		// An id that is already present is ignored, so the first item added under that id stays.
		LayoutItem existing = this.GetItem(item.GetId());
		if (existing == null)
		{
			this.items.Add(item.GetId(), item);
		}
	}

	public void ClearItems()
	{
		this.items.Clear();
	}

	public bool RemoveItem(int id)
	{
		LayoutItem existing = this.GetItem(id);
		if (existing != null)
		{
			this.items.Remove(id);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the live dictionary, so changes made by callers act on this layer directly.
	/// </summary>
	public Dictionary<int, LayoutItem> GetItems()
	{
		return this.items;
	}
}
