/*
 * Supplies double storage for the generic resizable, sortable array. The base class drives count,
 * capacity, sorting and bulk moves, and calls these overrides for the element work. Values is
 * sized to the capacity, and only the first Count entries are live.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class DoubleSortableList : SortableArrayBase
{
	public DoubleSortableList()
	{
	}

	/// <summary>
	/// Copies the old contents out, allocates newSize, and copies back at most newSize items. When
	/// oldSize is 0 it just allocates.
	/// </summary>
	protected override void Resize(int oldSize, int newSize)
	{
		if (oldSize > 0)
		{
			int num = Values.Length;
			double[] array = new double[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = Values[i];
			}
			this.Values = new double[newSize];
			if (num > newSize)
			{
				num = newSize;
			}
			for (int j = 0; j < num; j++)
			{
				this.Values[j] = array[j];
			}
		}
		else
		{
			this.Values = new double[newSize];
		}
	}

	/// <summary>
	/// Expects Values to be sized already, as Assign does by calling SetCount first. A source of
	/// any other type leaves Values unchanged.
	/// </summary>
	protected override void CopyFrom(SortableArrayBase e)
	{
		if (e is IndexCollection)
		{
			IndexCollection indices = (IndexCollection)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = indices.Indices[i];
			}
		}
		else if (e is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = floats.values[i];
			}
		}
		else if (e is DoubleSortableList)
		{
			DoubleSortableList list = (DoubleSortableList)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = list.Values[i];
			}
		}
		else if (e is PointCollection)
		{
			PointCollection points = (PointCollection)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = points.GetValue(points.Points[i]);
			}
		}
	}

	/// <summary>
	/// Gathers Values[i] = source[p[i]]. With p = [2, 0, 1] and source [a, b, c], the result is [c,
	/// a, b].
	/// </summary>
	protected override void CopyPermuted(SortableArrayBase e, IndexCollection p)
	{
		if (e is IndexCollection)
		{
			IndexCollection indices = (IndexCollection)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = indices.Indices[p.Indices[i]];
			}
		}
		else if (e is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = floats.values[p.Indices[i]];
			}
		}
		else if (e is DoubleSortableList)
		{
			DoubleSortableList list = (DoubleSortableList)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = list.Values[p.Indices[i]];
			}
		}
		else if (e is PointCollection)
		{
			PointCollection points = (PointCollection)e;
			for (int i = 0; i < e.GetCount(); i++)
			{
				this.Values[i] = points.GetValue(points.Points[p.Indices[i]]);
			}
		}
	}

	/// <summary>
	/// A NaN difference makes Math.Sign throw ArithmeticException.
	/// </summary>
	protected override int CompareItems(int e1, int e2)
	{
		return Math.Sign(this.Values[e1] - this.Values[e2]);
	}

	/// <summary>
	/// When moving right, copies from the back so an overlapping range is read before it is
	/// overwritten. For src 0, dst 2, count 3, index 4 is written first.
	/// </summary>
	protected override void MoveItems(int src, int dst, int count)
	{
		if (src == dst)
		{
			return;
		}
		if (src < dst)
		{
			for (int i = count - 1; i >= 0; i--)
			{
				this.Values[dst + i] = this.Values[src + i];
			}
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				this.Values[dst + i] = this.Values[src + i];
			}
		}
	}

	/// <summary>
	/// Packs the selected items to the front in their original order. The source must be a
	/// DoubleSortableList or the cast throws.
	/// </summary>
	protected override void CopySelected(SortableArrayBase e, BitArray selectMap)
	{
		DoubleSortableList list = (DoubleSortableList)e;
		int num = 0;
		for (int i = 0; i < list.GetCount(); i++)
		{
			if (selectMap[i])
			{
				this.Values[num] = list.Values[i];
				num++;
			}
		}
	}

	public override void Swap(int index1, int index2)
	{
		double num = this.Values[index2];
		this.Values[index2] = this.Values[index1];
		this.Values[index1] = num;
	}

	/// <summary>
	/// Grows the capacity when full and returns the index of the new item.
	/// </summary>
	public int Add(double f)
	{
		if (this.Count == this.Capacity)
		{
			this.Grow();
		}
		this.Values[this.Count] = f;
		int result = this.Count;
		this.Count++;
		return result;
	}

	public void AddRange(DoubleSortableList list)
	{
		// Reserves the full size first, so the loop never grows the array.
		this.EnsureCapacity(this.Count + list.GetCount());
		for (int i = 0; i < list.GetCount(); i++)
		{
			this.Values[this.Count + i] = list[i];
		}
		this.Count += list.GetCount();
	}

	public override void RemoveAt(int index)
	{
		for (int i = index + 1; i < this.GetCount(); i++)
		{
			this.Values[i - 1] = this.Values[i];
		}
		this.SetCount(this.GetCount() - 1);
	}

	/// <summary>
	/// Snapshots the live items first, because the gather Values[i] = old[p[i]] would otherwise
	/// read values it has already overwritten.
	/// </summary>
	public override void Permute(IndexCollection p)
	{
		p.GetCount();
		double[] array = new double[this.GetCount()];
		int i = 0;
		while (i < this.GetCount())
		{
			array[i] = this.Values[i];
			i++;
		}
		for (i = 0; i < this.GetCount(); i++)
		{
			this.Values[i] = array[p.Indices[i]];
		}
	}

	/// <summary>
	/// Raises the count first, then shifts items right from the end, opening a gap at index.
	/// </summary>
	public void Insert(int index, double value)
	{
		this.SetCount(this.GetCount() + 1);
		for (int i = this.GetCount() - 1; i >= index + 1; i--)
		{
			this.Values[i] = this.Values[i - 1];
		}
		this.Values[index] = value;
	}

	public double this[int index]
	{
		get
		{
			return this.Values[index];
		}
		set
		{
			this.Values[index] = value;
		}
	}

	public double[] Values;
}
