/*
 * Keeps layers both in a list and in a table keyed by name, and gives each added layer the shared
 * view and table. A layer's order starts as its insertion position; Remove and Move renumber
 * orders, and SortByIndex reorders the list to match. RefreshExtent unites all layer extents and
 * pushes the result into the view. It waits while BeginUpdate calls are unmatched and keeps the
 * stored extent while the lock set through SetFitToView is on.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class LayerCollection : NamedPropertyBase
{
	private ArrayList layers;

	private Hashtable layersByName;

	private ScrollSynchronizer view;

	private Bounds2 extent;

	private int updateDepth;

	private bool extentLocked;

	public LayerCollection()
	{
		layers = new ArrayList();
		layersByName = new Hashtable();
		view = new ScrollSynchronizer();
		extent = new Bounds2(0.0, 0.0, 0.0, 0.0);
	}

	protected override string ComputeName()
	{
		return StringResolver.Resolve(-605699926);
	}

	public void SortByIndex()
	{
		LayerCollection.IndexComparer comparer = new LayerCollection.IndexComparer();
		layers.Sort(comparer);
	}

	public Layer Find(string name)
	{
		return (Layer)layersByName[name];
	}

	public void Add(Layer layer)
	{
		// A new layer takes the current count as its order, so it comes last.
		layer.SetOrder(GetItemCount());
		layer.SetView(GetView());
		layer.SetTable(GetTable());
		// Hashtable.Add throws on a duplicate name, and this happens before the list is touched.
		layersByName.Add(((IRangeAccessor)layer).GetName(), layer);
		layers.Add(layer);
	}

	public bool Remove(string name)
	{
		Layer layer = this.Find(name);
		if (layer == null)
		{
			return false;
		}
		this.layersByName.Remove(name);
		this.layers.Remove(layer);
		layer.SetTable(null);
		layer.SetView(null);
		// Layers above the removed one move down by one, so the orders stay contiguous.
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			Layer other = this[i];
			if (other.GetOrder() > layer.GetOrder())
			{
				other.SetOrder(other.GetOrder() - 1);
			}
		}
		this.RefreshExtent();
		return true;
	}

	public bool Move(string name, int delta)
	{
		Layer layer = this.Find(name);
		if (layer == null)
		{
			return false;
		}
		int oldOrder = layer.GetOrder();
		layer.SetOrder(layer.GetOrder() + delta);
		// A target out of range is clamped to 0 or count - 1; if clamping leaves the order
		// unchanged, nothing moves and false is returned.
		if (layer.GetOrder() < 0)
		{
			layer.SetOrder(0);
		}
		else if (layer.GetOrder() > this.GetItemCount() - 1)
		{
			layer.SetOrder(this.GetItemCount() - 1);
		}
		if (layer.GetOrder() == oldOrder)
		{
			return false;
		}
		// These loops index the list by order values, so they rely on list position matching
		// order. Moving the layer at order 1 of four by +2 makes it 3, and the second loop moves
		// the layers at positions 2 and 3 down to 1 and 2. Moving from 2 by -2 makes it 0, and the
		// first loop moves positions 0 and 1 up to 1 and 2.
		for (int i = layer.GetOrder(); i < oldOrder; i++)
		{
			Layer shifted = this[i];
			shifted.SetOrder(shifted.GetOrder() + 1);
		}
		for (int j = oldOrder + 1; j <= layer.GetOrder(); j++)
		{
			Layer shifted = this[j];
			shifted.SetOrder(shifted.GetOrder() - 1);
		}
		return true;
	}

	public bool MoveBackward(string name)
	{
		return this.Move(name, -1);
	}

	public bool MoveForward(string name)
	{
		return this.Move(name, 1);
	}

	public void ApplyZoomAll()
	{
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			this[i].ApplyScale();
		}
	}

	public void ResizeAll()
	{
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			this[i].ResizeItems();
		}
	}

	public void DrawAll(nint hdc)
	{
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			this[i].Draw(hdc);
		}
	}

	public void ClearAll()
	{
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			Layer layer = this[i];
			layer.SetTable(null);
			layer.SetView(null);
		}
		this.layersByName.Clear();
		this.layers.Clear();
	}

	public void BeginUpdate()
	{
		this.updateDepth++;
	}

	public void EndUpdate()
	{
		this.updateDepth--;
		// Extra EndUpdate calls cannot push the depth below zero, and only the outermost call
		// refreshes the extent.
		if (this.updateDepth < 0)
		{
			this.updateDepth = 0;
		}
		if (this.updateDepth == 0)
		{
			this.RefreshExtent();
		}
	}

	public void RefreshExtent()
	{
		if (this.updateDepth != 0)
		{
			return;
		}
		// With the lock on, the stored extent, which SetBounds can replace, is kept as it is but
		// is still pushed into the view below.
		if (!this.IsExtentLocked())
		{
			// Uses the same sentinel union as Layer.RecalculateExtent, applied to each layer's
			// freshly recomputed extent.
			this.extent.Y = 10000000000.0;
			this.extent.X = 10000000000.0;
			this.extent.Width = 0.0;
			this.extent.Height = 0.0;
			for (int i = 0; i < this.GetItemCount(); i++)
			{
				Layer layer = this[i];
				layer.RecalculateExtent();
				Bounds2 bounds = layer.GetExtent();
				if (bounds.X < this.extent.X)
				{
					if (this.extent.X < 10000000000.0)
					{
						this.extent.Width += this.extent.X - bounds.X;
					}
					this.extent.X = bounds.X;
				}
				if (bounds.Y < this.extent.Y)
				{
					if (this.extent.Y < 10000000000.0)
					{
						this.extent.Height += this.extent.Y - bounds.Y;
					}
					this.extent.Y = bounds.Y;
				}
				if (bounds.GetRight() > this.extent.GetRight())
				{
					this.extent.Width = bounds.GetRight() - this.extent.X;
				}
				if (bounds.GetBottom() > this.extent.GetBottom())
				{
					this.extent.Height = bounds.GetBottom() - this.extent.Y;
				}
			}
		}
		this.GetView().SetOriginX(this.extent.X);
		this.GetView().SetOriginY(this.extent.Y);
		this.GetView().SetContentWidth(this.extent.Width);
		this.GetView().SetContentHeight(this.extent.Height);
	}

	public Layer this[int index]
	{
		get
		{
			return (Layer)this.layers[index];
		}
	}

	public int GetItemCount()
	{
		// Counts the name table, which Add, Remove and ClearAll keep in step with the list.
		return this.layersByName.Count;
	}

	public ScrollSynchronizer GetView()
	{
		return this.view;
	}

	public Bounds2 GetExtent()
	{
		return this.extent;
	}

	public void SetBounds(Bounds2 value)
	{
		this.extent = value;
	}

	public bool IsExtentLocked()
	{
		return this.extentLocked;
	}

	public void SetFitToView(bool value)
	{
		this.extentLocked = value;
	}

	private sealed class IndexComparer : IComparer
	{
		public IndexComparer()
		{
		}

		public int Compare(object x, object y)
		{
			Layer first = (Layer)x;
			Layer second = (Layer)y;
			// Orders are small non-negative numbers, so the subtraction gives the sign without
			// overflow.
			return first.GetOrder() - second.GetOrder();
		}
	}
}
