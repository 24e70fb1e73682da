/*
 * Holds an ordered list of NodeChain items with a parallel list of weights and an integer Cost.
 * Weights are optional: items can be added without one, so the weight list may be shorter than the
 * item list, and the copy, slice, reorder and append methods check the counts before touching
 * weights. Sorting builds a permutation and applies it through Reorder.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class CutSequence
{
	private List<NodeChain> items = new List<NodeChain>();
	private DoubleSortableList weights = new DoubleSortableList();
	private bool frozen;
	public int Cost;
	/// <summary>
	/// Items are shared with other, not cloned, and Cost and the frozen flag keep their current
	/// values.
	/// </summary>
	public void CopyFrom(CutSequence other)
	{
		items.Clear();
		items.Capacity = other.GetCount();
		weights.Assign(other.GetWeights());
		for (int i = 0; i < other.GetCount(); i++)
		{
			items.Add(other[i]);
		}
	}
	public void AddItem(NodeChain item)
	{
		items.Add(item);
	}
	public void AddItem(NodeChain item, double weight)
	{
		items.Add(item);
		weights.Add(weight);
	}
	public void RemoveItemAt(int index)
	{
		items.RemoveAt(index);
		weights.RemoveAt(index);
	}
	public void ClearItems()
	{
		items.Clear();
		weights.SetCount(0);
		Cost = 0;
	}
	public CutSequence Slice()
	{
		// Copies the whole sequence with cloned items; on an empty sequence the range is 0 to -1
		// and the copy is empty.
		return Slice(0, items.Count - 1);
	}
	public CutSequence Slice(int first, int last)
	{
		CutSequence result = new CutSequence();
		result.items.Clear();
		result.items.Capacity = last - first + 1;
		result.weights.Clear();
		result.weights.EnsureCapacity(result.items.Capacity);
		for (int i = first; i <= last; i++)
		{
			result.items.Add(this[i].Clone());
			// A weight is copied only where the source has one at that position, so the slice's
			// weights stay aligned from the front.
			if (weights.GetCount() > i)
			{
				result.weights.Add(weights[i]);
			}
		}
		result.Cost = Cost;
		return result;
	}
	public void Sort(IComparer<NodeChain> comparer)
	{
		items.Sort(comparer);
	}
	/// <summary>
	/// order[i] names the old position that moves to i, e.g. order 2,0,1 on A,B,C gives C,A,B. Old
	/// items are snapshotted first because writing in place would overwrite entries still to be
	/// read; weights are permuted only when their count matches the items.
	/// </summary>
	public void Reorder(IndexCollection order)
	{
		NodeChain[] oldItems = new NodeChain[GetCount()];
		bool hasWeights = weights.GetCount() == GetCount();
		double[] oldWeights = null;
		if (hasWeights)
		{
			oldWeights = new double[GetCount()];
		}
		for (int i = 0; i < GetCount(); i++)
		{
			oldItems[i] = this[i];
			if (hasWeights)
			{
				oldWeights[i] = weights[i];
			}
		}
		for (int i = 0; i < GetCount(); i++)
		{
			int source = order[i];
			items[i] = oldItems[source];
			if (hasWeights)
			{
				weights[i] = oldWeights[source];
			}
		}
	}
	public void Append(CutSequence other, bool clone)
	{
		if (other != null)
		{
			Cost += other.Cost;
			for (int i = 0; i < other.GetCount(); i++)
			{
				AddItem(clone ? other[i].Clone() : other[i]);
				if (other.GetWeights().GetCount() > i)
				{
					weights.Add(other.GetWeights()[i]);
				}
			}
		}
	}
	public void SortByWeights()
	{
		// Starts from the identity permutation 0..n-1, which the weight sort rearranges before
		// Reorder moves the items to match.
		IndexCollection order = new IndexCollection();
		order.SetCount(weights.GetCount());
		for (int i = 0; i < weights.GetCount(); i++)
		{
			order[i] = i;
		}
		weights.SortIndirectSwap(order, false);
		Reorder(order);
	}
	public void SortByCost(bool descending)
	{
		IndexCollection order = new IndexCollection();
		IndexCollection keys = new IndexCollection();
		order.SetCount(items.Count);
		keys.SetCount(order.GetCount());
		for (int i = 0; i < items.Count; i++)
		{
			order[i] = i;
			// The sort key is each item's own element count, not the Cost field.
			keys[i] = items[i].GetCount();
		}
		keys.SortIndirectSwap(order, descending);
		Reorder(order);
	}
	public void ResetItems()
	{
		for (int i = 0; i < GetCount(); i++)
		{
			this[i].Clear();
		}
	}
	public void RemoveNulls()
	{
		// Walks backwards so removals do not shift positions not yet visited; RemoveItemAt also
		// drops the weight at the same index.
		for (int i = GetCount() - 1; i >= 0; i--)
		{
			if (items[i] == null)
			{
				RemoveItemAt(i);
			}
		}
	}
	public DoubleSortableList GetWeights()
	{
		return weights;
	}

	public NodeChain this[int index]
	{
		get
		{
			return items[index];
		}
		set
		{
			items[index] = value;
		}
	}
	public int SumItemSizes()
	{
		int total = 0;
		for (int i = 0; i < items.Count; i++)
		{
			total += this[i].GetCount();
		}
		return total;
	}
	public int GetCapacity()
	{
		return items.Capacity;
	}
	public void SetCapacity(int capacity)
	{
		items.Capacity = capacity;
	}
	public int GetCount()
	{
		return items.Count;
	}
	public void Resize(int count)
	{
		if (count < items.Count)
		{
			items.RemoveRange(count, items.Count - count);
		}
		for (int i = items.Count; i < count; i++)
		{
			items.Add(null);
		}
		// New slots hold null items, and the weight list is set to the same count so the two lists
		// line up again.
		weights.SetCount(count);
	}
	public int SumItemSizesFromList()
	{
		int total = 0;
		for (int i = 0; i < items.Count; i++)
		{
			total += items[i].GetCount();
		}
		return total;
	}
	public bool IsFrozen()
	{
		return frozen;
	}
	public void SetFrozen(bool value)
	{
		frozen = value;
	}
	public bool HasFlaggedItem()
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].RightFirst)
			{
				return true;
			}
		}
		return false;
	}
}
