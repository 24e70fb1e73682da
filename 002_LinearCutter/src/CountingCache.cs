/*
 * Counts how many active items share each combined key and answers whether an item's key can join
 * that set. Items are grouped by a key packed from weight, SecondaryKeys and TertiaryKeys.
 * SetWeights, and SetPermutation if one is used, come before SetActive. The key index is built
 * once, on the first SetActive. Contains and CanSwap then test keys against the counts, the
 * MaxEntries limit and the fill ratio.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class CountingCache
{
	public CountingCache()
	{
	}

	/// <summary>
	/// inverse[permutation[i]] = i, so a slot index can be mapped back to its position. It is sized
	/// by the weight count, so every permutation entry must be below that count.
	/// </summary>
	private void BuildInverse()
	{
		this.inverse = new IndexCollection();
		this.inverse.SetCount(this.weights.GetCount());
		for (int i = 0; i < this.permutation.GetCount(); i++)
		{
			this.inverse[this.permutation[i]] = i;
		}
	}

	private void BuildKeyIndex()
	{
		this.keyIndex.Clear();
		for (int i = 0; i < this.weights.GetCount(); i++)
		{
			this.keyIndex.Add(this.GetKey(i), i);
		}
	}

	/// <summary>
	/// Weight goes above bit 32, the secondary key is shifted by 16 and the tertiary key sits in
	/// the low bits. Weight 3, secondary 2, tertiary 5 gives 12884901888 + 131072 + 5 =
	/// 12885032965. The fields stay apart only while the secondary and tertiary values fit in 16
	/// bits.
	/// </summary>
	private long GetKey(int i)
	{
		long num = (long)this.weights[i] << 32;
		long num2 = (this.SecondaryKeys != null) ? ((long)this.SecondaryKeys[i] << 16) : 0L;
		long num3 = (this.TertiaryKeys != null) ? ((long)this.TertiaryKeys[i]) : 0L;
		return num + num2 + num3;
	}

	/// <summary>
	/// Rebuilds counts and totalWeight from scratch. A null list leaves both empty and zero.
	/// </summary>
	private void CountActive(IndexCollection items)
	{
		this.counts.Clear();
		this.totalWeight = 0;
		if (items == null)
		{
			return;
		}
		for (int i = 0; i < items.GetCount(); i++)
		{
			int item = this.MapIndex(items[i]);
			long key = this.GetKey(item);
			this.totalWeight += this.weights[item];
			int num;
			if (this.counts.TryGetValue(key, out num))
			{
				this.counts[key] = num + 1;
			}
			else
			{
				this.counts.Add(key, 1);
			}
		}
	}

	private int MapIndex(int i)
	{
		if (this.GetPermutation() == null)
		{
			return i;
		}
		return this.GetPermutation()[i];
	}

	public bool Contains(int i)
	{
		int item = this.MapIndex(i);
		long key = this.GetKey(item);
		return this.IsFeasible(key);
	}

	/// <summary>
	/// Adds index's key and weight to the counts for a moment, tests newIndex against that state,
	/// then removes them again. If index's own key is not feasible, it returns false without
	/// testing newIndex.
	/// </summary>
	public bool CanSwap(int index, int newIndex)
	{
		int num = this.MapIndex(index);
		long num2 = this.GetKey(num);
		bool flag = this.IsFeasible(num2);
		int num3 = this.MapIndex(newIndex);
		long key = this.GetKey(num3);
		if (flag)
		{
			this.totalWeight += this.weights[num];
			// Recomputed so that IsFeasible sees the tentative total weight.
			this.fillRatio = (double)this.totalWeight / (double)this.ItemCount;
			int num4;
			if (this.counts.TryGetValue(num2, out num4))
			{
				num4++;
				this.counts[num2] = num4;
			}
			else
			{
				num4 = 1;
				this.counts.Add(num2, num4);
			}
			flag = this.IsFeasible(key);
			this.totalWeight -= this.weights[num];
			this.fillRatio = (double)this.totalWeight / (double)this.ItemCount;
			// The key's entry is removed once its count falls back to zero, so counts.Count keeps
			// matching the number of distinct active keys.
			num4--;
			if (num4 == 0)
			{
				this.counts.Remove(num2);
			}
			else
			{
				this.counts[num2] = num4;
			}
		}
		return flag;
	}

	/// <summary>
	/// Returns true if the key is already counted, or if there are fewer than MaxEntries distinct
	/// keys. Returns false when the fill ratio is above MaxFillRatio. Otherwise every counted key
	/// must pass a check: its count, plus the items with that key already placed in LeftSlots or
	/// RightSlots, must reach the number of items sharing the key.
	/// </summary>
	public bool IsFeasible(long mask)
	{
		if (this.counts.ContainsKey(mask))
		{
			return true;
		}
		if (this.counts.Count < this.MaxEntries)
		{
			return true;
		}
		if (this.fillRatio > this.MaxFillRatio)
		{
			return false;
		}
		using (Dictionary<long, int>.KeyCollection.Enumerator enumerator = this.counts.Keys.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				long key = enumerator.Current;
				int num = this.counts[key];
				IndexCollection items = this.keyIndex.GetValues(key);
				for (int j = 0; j < items.GetCount(); j++)
				{
					int num2 = items[j];
					if (this.LeftSlots[num2] >= 0)
					{
						num++;
					}
					else if (this.RightSlots != null)
					{
						// RightSlots is indexed through inverse, so a permutation must be set
						// whenever RightSlots is non-null.
						num2 = this.inverse[num2];
						if (this.RightSlots[num2] >= 0)
						{
							num++;
						}
					}
				}
				if (num < items.GetCount())
				{
					return false;
				}
			}
		}
		return true;
	}

	public void SetActive(IndexCollection items)
	{
		// Built only when empty, so later changes to weights or key arrays are not picked up.
		if (this.keyIndex.IsEmpty())
		{
			this.BuildKeyIndex();
		}
		this.active = items;
		this.CountActive(items);
		this.fillRatio = (double)this.totalWeight / (double)this.ItemCount;
	}

	public IndexCollection GetWeights()
	{
		return this.weights;
	}

	public void SetWeights(IndexCollection i_cost)
	{
		this.weights = i_cost;
	}

	public IndexCollection GetPermutation()
	{
		return this.permutation;
	}

	public void SetPermutation(IndexCollection value)
	{
		this.permutation = value;
		if (this.permutation != null)
		{
			this.BuildInverse();
		}
	}

	private LongOption keyIndex = new LongOption();

	private Dictionary<long, int> counts = new Dictionary<long, int>();

	private int totalWeight;

	private IndexCollection weights;

	private IndexCollection active;

	private IndexCollection permutation;

	private IndexCollection inverse;

	private double fillRatio;

	public IndexCollection SecondaryKeys;

	public IndexCollection TertiaryKeys;

	public int ItemCount;

	public int MaxEntries;

	public IndexCollection LeftSlots;

	public IndexCollection RightSlots;

	/// <summary>
	/// Above this ratio of total active weight to ItemCount, a new key is refused outright once
	/// MaxEntries distinct keys exist.
	/// </summary>
	public double MaxFillRatio = 0.5;
}
