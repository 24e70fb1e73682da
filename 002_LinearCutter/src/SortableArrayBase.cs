/*
 * Growable array base that leaves element storage to subclasses through Resize, MoveItems,
 * CompareItems, Swap and the copy hooks, while it keeps Count and Capacity. Every sort uses the
 * same quicksort over item indices. The variants differ in whether they compare with CompareItems
 * times a direction or with a caller's comparer, and in whether they swap items, the positions in
 * an IndexCollection, or both. The sort settings (direction, permutation, comparer) are stored in
 * fields just before the recursion starts, and the private sorts read them from there.
 */
using System;
using System.Collections;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SortableArrayBase
{
	/// <summary>
	/// Raising Count past Capacity grows Capacity to exactly the new count; lowering Count leaves
	/// Capacity as it is.
	/// </summary>
	private void SetCountCore(int i)
	{
		if (i > this.Capacity)
		{
			this.SetCapacityCore(i);
		}
		this.Count = i;
	}

	/// <summary>
	/// Resize receives the old and new sizes before Capacity changes. Shrinking below Count
	/// truncates Count to the new capacity.
	/// </summary>
	private void SetCapacityCore(int i)
	{
		if (this.Capacity != i)
		{
			this.Resize(this.Capacity, i);
			this.Capacity = i;
			if (this.Count > this.Capacity)
			{
				this.Count = this.Capacity;
			}
		}
	}

	/// <summary>
	/// Hoare partition around the middle index. Comparisons are by index, so when the pivot element
	/// is swapped, the pivot index follows it; otherwise later comparisons would use whatever item
	/// moved into the old slot. The left part recurses and the outer loop handles the right part.
	/// direction is 1 or -1, which turns the order into descending.
	/// </summary>
	private void QuickSort(int left, int right)
	{
		int i;
		do
		{
			i = left;
			int j = right;
			int pivot = (left + right) / 2;
			do
			{
				while (this.CompareItems(i, pivot) * this.direction < 0)
				{
					i++;
				}
				while (this.CompareItems(j, pivot) * this.direction > 0)
				{
					j--;
				}
				if (i <= j)
				{
					this.Swap(i, j);
					if (pivot == i)
					{
						pivot = j;
					}
					else if (pivot == j)
					{
						pivot = i;
					}
					i++;
					j--;
				}
			}
			while (i <= j);
			if (left < j)
			{
				this.QuickSort(left, j);
			}
			left = i;
		}
		while (i < right);
	}

	/// <summary>
	/// Same scheme, ordered by the caller's comparer with no direction.
	/// </summary>
	private void QuickSortWith(int left, int right)
	{
		int i;
		do
		{
			i = left;
			int j = right;
			int pivot = (left + right) / 2;
			do
			{
				while (this.comparer(i, pivot) < 0)
				{
					i++;
				}
				while (this.comparer(j, pivot) > 0)
				{
					j--;
				}
				if (i <= j)
				{
					this.Swap(i, j);
					if (pivot == i)
					{
						pivot = j;
					}
					else if (pivot == j)
					{
						pivot = i;
					}
					i++;
					j--;
				}
			}
			while (i <= j);
			if (left < j)
			{
				this.QuickSortWith(left, j);
			}
			left = i;
		}
		while (i < right);
	}

	/// <summary>
	/// Swaps the same positions in permutation as well. If it started as 0, 1, 2, ...,
	/// permutation[k] ends up as the original index of the item now at k.
	/// </summary>
	private void QuickSortIndirect(int left, int right)
	{
		int i;
		do
		{
			i = left;
			int j = right;
			int pivot = (left + right) / 2;
			do
			{
				while (this.CompareItems(i, pivot) * this.direction < 0)
				{
					i++;
				}
				while (this.CompareItems(j, pivot) * this.direction > 0)
				{
					j--;
				}
				if (i <= j)
				{
					this.Swap(i, j);
					this.permutation.Swap(i, j);
					if (pivot == i)
					{
						pivot = j;
					}
					else if (pivot == j)
					{
						pivot = i;
					}
					i++;
					j--;
				}
			}
			while (i <= j);
			if (left < j)
			{
				this.QuickSortIndirect(left, j);
			}
			left = i;
		}
		while (i < right);
	}

	/// <summary>
	/// Leaves the items in place and sorts only permutation, whose entries are item indices
	/// compared through CompareItems.
	/// </summary>
	private void QuickSortIndirectSwap(int left, int right)
	{
		int i;
		do
		{
			i = left;
			int j = right;
			int pivot = (left + right) / 2;
			do
			{
				while (this.CompareItems(this.permutation.Indices[i], this.permutation.Indices[pivot]) * this.direction < 0)
				{
					i++;
				}
				while (this.CompareItems(this.permutation.Indices[j], this.permutation.Indices[pivot]) * this.direction > 0)
				{
					j--;
				}
				if (i <= j)
				{
					this.permutation.Swap(i, j);
					if (pivot == i)
					{
						pivot = j;
					}
					else if (pivot == j)
					{
						pivot = i;
					}
					i++;
					j--;
				}
			}
			while (i <= j);
			if (left < j)
			{
				this.QuickSortIndirectSwap(left, j);
			}
			left = i;
		}
		while (i < right);
	}

	/// <summary>
	/// The caller's comparer receives the item indices stored in permutation.
	/// </summary>
	private void QuickSortIndirectWith(int left, int right)
	{
		int i;
		do
		{
			i = left;
			int j = right;
			int pivot = (left + right) / 2;
			do
			{
				while (this.comparer(this.permutation[i], this.permutation[pivot]) < 0)
				{
					i++;
				}
				while (this.comparer(this.permutation[j], this.permutation[pivot]) > 0)
				{
					j--;
				}
				if (i <= j)
				{
					this.permutation.Swap(i, j);
					if (pivot == i)
					{
						pivot = j;
					}
					else if (pivot == j)
					{
						pivot = i;
					}
					i++;
					j--;
				}
			}
			while (i <= j);
			if (left < j)
			{
				this.QuickSortIndirectWith(left, j);
			}
			left = i;
		}
		while (i < right);
	}

	protected void Grow()
	{
		int num;
		// Growth step: a quarter of the capacity above 64, 16 above 8, otherwise 4. Capacity 100
		// grows to 125, 10 to 26, and 0 to 4.
		if (this.Capacity > 64)
		{
			num = this.Capacity / 4;
		}
		else if (this.Capacity > 8)
		{
			num = 16;
		}
		else
		{
			num = 4;
		}
		this.SetCapacityCore(this.Capacity + num);
	}

	protected void MoveItems(int src, int dst)
	{
		this.MoveItems(src, dst, 1);
	}

	public void Assign(SortableArrayBase i_src)
	{
		// Count is set first so the storage can hold every source item before CopyFrom runs.
		this.SetCount(i_src.GetCount());
		this.CopyFrom(i_src);
	}

	public void Assign(SortableArrayBase i_src, IndexCollection p)
	{
		this.SetCount(i_src.GetCount());
		this.CopyPermuted(i_src, p);
	}

	public void Assign(SortableArrayBase i_src, BitArray select, int numSelectedItems)
	{
		// An empty source clears this array and also releases its capacity. numSelectedItems -1
		// counts the set bits; any other value is taken as that count.
		if (i_src.GetCount() == 0)
		{
			this.Clear();
			return;
		}
		int num;
		if (numSelectedItems == -1)
		{
			num = 0;
			for (int i = 0; i < select.Count; i++)
			{
				if (select[i])
				{
					num++;
				}
			}
		}
		else
		{
			num = numSelectedItems;
		}
		this.SetCount(num);
		this.CopySelected(i_src, select);
	}

	public void Assign(SortableArrayBase i_src, BitArray select)
	{
		this.Assign(i_src, select, -1);
	}

	public void Clear()
	{
		// Count is zeroed first so nothing is left to truncate; then Resize(old, 0) releases the
		// storage.
		this.SetCountCore(0);
		this.SetCapacityCore(0);
	}

	public virtual void Permute(IndexCollection p)
	{
	}

	public static void PermuteBits(BitArray hp, IndexCollection p)
	{
		if (hp == null || hp.Length <= 1)
		{
			return;
		}
		// Gathers from a copy: new bit i is old bit p.Indices[i], so earlier writes cannot feed
		// later reads. p needs an entry for every bit.
		BitArray bitArray = new BitArray(hp);
		for (int i = 0; i < bitArray.Length; i++)
		{
			hp[i] = bitArray[p.Indices[i]];
		}
	}

	public void Sort()
	{
		this.Sort(true);
	}

	public void SortWith(IntCompareHandler i_comparer)
	{
		this.comparer = i_comparer;
		if (this.GetCount() > 1)
		{
			this.QuickSortWith(0, this.GetCount() - 1);
			this.comparer = null;
		}
	}

	public void Sort(bool ascending)
	{
		if (this.GetCount() <= 1)
		{
			return;
		}
		if (ascending)
		{
			this.direction = 1;
		}
		else
		{
			this.direction = -1;
		}
		this.QuickSort(0, this.GetCount() - 1);
	}

	public void SortIndirect(IndexCollection p)
	{
		this.SortIndirect(p, true);
	}

	public void SortIndirect(IndexCollection p, bool ascending)
	{
		if (this.GetCount() <= 1)
		{
			return;
		}
		this.permutation = p;
		if (ascending)
		{
			this.direction = 1;
		}
		else
		{
			this.direction = -1;
		}
		// permutation is swapped alongside the items, so it needs at least Count entries.
		this.QuickSortIndirect(0, this.GetCount() - 1);
	}

	public void SortIndirectSwap(IndexCollection p, bool ascending)
	{
		if (this.GetCount() <= 1)
		{
			return;
		}
		this.permutation = p;
		if (ascending)
		{
			this.direction = 1;
		}
		else
		{
			this.direction = -1;
		}
		// The range comes from the permutation's count, not from Count.
		this.QuickSortIndirectSwap(0, this.permutation.GetCount() - 1);
	}

	public void SortIndirectWith(IndexCollection i_p, IntCompareHandler i_comparer)
	{
		if (this.GetCount() <= 1)
		{
			return;
		}
		this.permutation = i_p;
		this.comparer = i_comparer;
		this.QuickSortIndirectWith(0, this.permutation.GetCount() - 1);
	}

	public void InsertIndices(IndexCollection p)
	{
		// p lists the final positions of the new slots in ascending order. Working backward, each
		// block of old items shifts right past its slot. For items A, B with p = {0, 2}, B moves
		// from 1 to 3 and A from 0 to 1, leaving slots 0 and 2 open.
		this.SetCount(this.GetCount() + p.GetCount());
		int end = this.GetCount();
		for (int i = p.GetCount() - 1; i >= 0; i--)
		{
			int num = p.Indices[i];
			int num2 = num - i;
			int num3 = num + 1;
			this.MoveItems(num2, num3, end - num3);
			end = num;
		}
	}

	public void RemoveIndices(IndexCollection p)
	{
		if (p.GetCount() == 0 || this.GetCount() == 0)
		{
			return;
		}
		// p lists indices to remove in ascending order. Each pass slides the run between removals
		// left, then the tail follows. A B C D E with p = {1, 3} moves C to 1 and E to 2, leaving
		// A C E.
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < p.GetCount(); i++)
		{
			num2 = p.Indices[i];
			int num3 = num + i;
			this.MoveItems(num3, num, num2 - num3);
			num = num2 - i;
		}
		num2 = this.GetCount();
		int num4 = num + p.GetCount();
		int num5 = num;
		this.MoveItems(num4, num5, num2 - num4);
		this.SetCount(this.GetCount() - p.GetCount());
	}

	public virtual void RemoveAt(int index)
	{
		// index must be below Count; the items after it shift down one place.
		this.MoveItems(index + 1, index, this.GetCount() - index - 1);
		this.SetCount(this.GetCount() - 1);
	}

	public int IndexOfMax()
	{
		// Only a strictly larger item replaces the best, so ties keep the first. direction is
		// ignored, and an empty array gives 0.
		int num = 0;
		for (int i = 1; i < this.GetCount(); i++)
		{
			if (this.CompareItems(num, i) < 0)
			{
				num = i;
			}
		}
		return num;
	}

	public int IndexOfMin()
	{
		int num = 0;
		for (int i = 1; i < this.GetCount(); i++)
		{
			if (this.CompareItems(num, i) > 0)
			{
				num = i;
			}
		}
		return num;
	}

	public int GetCapacity()
	{
		return this.Capacity;
	}

	public void EnsureCapacity(int capacity)
	{
		this.SetCapacityCore(capacity);
	}

	public int GetCount()
	{
		return this.Count;
	}

	public void SetCount(int count)
	{
		this.SetCountCore(count);
	}

	public SortableArrayBase(int count)
	{
		// A non-zero count calls the abstract Resize from here, before the subclass constructor
		// body runs.
		this.SetCount(count);
	}

	public SortableArrayBase() : this(0)
	{
	}

	protected abstract void Resize(int oldSize, int newSize);

	protected abstract void CopyFrom(SortableArrayBase i_src);

	protected abstract void CopyPermuted(SortableArrayBase i_src, IndexCollection p);

	protected abstract int CompareItems(int e1, int e2);

	protected abstract void MoveItems(int src, int dst, int count);

	protected abstract void CopySelected(SortableArrayBase i_src, BitArray select);

	public abstract void Swap(int index1, int index2);

	/// <summary>
	/// 1 for ascending, -1 for descending.
	/// </summary>
	private sbyte direction;

	private IndexCollection permutation;

	protected int Count;

	protected int Capacity;

	protected IntCompareHandler comparer;
}
