/*
 * Groups items whose two size values give the same key and limits how many items of each group may
 * be selected. Each time the graph is requested it recounts the selectable items per group and
 * buckets the groups by count. It then picks the largest part count whose summed group areas reach
 * scale times PenaltyFactor. With a divisor above 1, only the first count / divisor selectable
 * items of each group stay selectable, and CanSelect consults that mask unless it is forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class PartitionBalancer : Optimizer
{
	/// <summary>
	/// One flag per entry of ActiveFlags, indexed through ToItemIndex; BuildGroups rebuilds it with
	/// every flag false.
	/// </summary>
	private BitArray selectableMask;

	private IndexCollection groupCounts = new IndexCollection();

	private IndexCollection assignedCounts = new IndexCollection();

	private DoubleSortableList groupAreas = new DoubleSortableList();

	private Dictionary<long, int> groupIndexByKey = new Dictionary<long, int>();

	/// <summary>
	/// While this stays 1, CanSelect allows every item.
	/// </summary>
	private int divisor = 1;

	private BucketIndex buckets = new BucketIndex();

	public PartitionBalancer()
	{
	}

	private long GetGroupKey(int item)
	{
		int num = this.ItemCodes[item];
		if (num < 0)
		{
			// A negative code refers to another item through ItemIndex, and that item's values
			// form the key.
			num = this.ToItemIndex(num);
			item = this.ItemIndex[num];
		}
		int n = this.GetFirstValue(item);
		int n2 = this.GetSecondValue(item);
		return this.MakeKey(n, n2);
	}

	private int FindGroup(int item)
	{
		long key = this.GetGroupKey(item);
		int result;
		if (!this.groupIndexByKey.TryGetValue(key, out result))
		{
			result = -1;
		}
		return result;
	}

	private void BuildGroups()
	{
		this.groupIndexByKey.Clear();
		this.groupCounts.SetCount(0);
		this.groupAreas.SetCount(0);
		this.selectableMask = new BitArray(this.ActiveFlags.Length, false);
		for (int i = 0; i < this.ItemCodes.GetCount(); i++)
		{
			// Only items with a non-negative code that pass Fits form groups.
			if (this.ItemCodes[i] >= 0)
			{
				if (this.Fits(i))
				{
					long key = this.GetGroupKey(i);
					int num;
					if (!this.groupIndexByKey.TryGetValue(key, out num))
					{
						// Add returns the new position, which becomes the group number. groupAreas
						// is appended in the same branch, so both lists share indices, and the
						// area is the product of the first item seen with that key, multiplied as
						// doubles.
						num = this.groupCounts.Add(1);
						this.groupAreas.Add((double)this.GetSecondValue(i) * (double)this.GetFirstValue(i));
						this.groupIndexByKey[key] = num;
					}
					else
					{
						this.groupCounts[num]++;
					}
				}
			}
		}
		this.assignedCounts.SetCount(this.groupCounts.GetCount());
	}

	[System.Runtime.CompilerServices.SpecialName]
	protected override bool CanContinue()
	{
		return true;
	}

	protected override void OnPrepared()
	{
		this.BuildGroups();
	}

	protected override bool CanSelect(int item, bool force)
	{
		if (!force && this.divisor > 1)
		{
			int index = this.ToItemIndex(this.ItemCodes[item]);
			return this.selectableMask[index];
		}
		return true;
	}

	private void CountSelectable()
	{
		if (this.groupCounts.GetCount() == 0)
		{
			return;
		}
		for (int i = 0; i < this.groupCounts.GetCount(); i++)
		{
			this.groupCounts[i] = 0;
		}
		for (int i = 0; i < this.ItemCodes.GetCount(); i++)
		{
			if (this.IsSelectable(i, true))
			{
				if (this.ItemCodes[i] >= 0)
				{
					// An item whose key was never grouped gets -1 and is not counted.
					int num = this.FindGroup(i);
					if (num != -1)
					{
						this.groupCounts[num]++;
					}
				}
			}
		}
	}

	private double GetWeightedArea(int group, int parts)
	{
		double num = this.groupAreas[group];
		// Count divided by parts is integer division: an area of 6, a count of 5 and 2 parts give
		// 6 × 2 = 12.
		num *= this.groupCounts[group] / parts;
		return num;
	}

	private double SumAreaFrom(int parts)
	{
		double num = 0.0;
		int position;
		int key = this.buckets.Max(out position);
		// Walks the bucket keys, which are group counts, from the largest down and stops at the
		// sentinel or at the first count below parts.
		while (!SortedMultiSet<int>.IsSentinel(key) && key >= parts)
		{
			IndexCollection groups = this.buckets.GetValues(key);
			for (int i = 0; i < groups.GetCount(); i++)
			{
				num += this.GetWeightedArea(groups[i], parts);
			}
			key = this.buckets.Floor(key - 1);
		}
		return num;
	}

	private void ChooseDivisor()
	{
		int num = this.buckets.Max();
		this.divisor = 1;
		if (this.Budget > 0)
		{
			// A positive Budget caps the largest part count tried.
			num = Math.Min(num, this.Budget);
		}
		// Tries part counts downward and keeps the first whose summed area reaches the threshold;
		// if none does, the divisor stays 1.
		while (num > 1)
		{
			double num2 = this.SumAreaFrom(num);
			if (num2 >= this.scale * this.PenaltyFactor)
			{
				this.divisor = num;
				return;
			}
			num--;
		}
	}

	private bool Fits(int item)
	{
		int n = this.GetFirstValue(item);
		int n2 = this.GetSecondValue(item);
		// A set ValidFlags entry lets the item also be tried with its two values swapped.
		return (!this.ValidFlags[item]) ? this.IsFeasible(n, n2, this.MaxRows, this.MaxColumns, true, false) : (this.IsFeasible(n, n2, this.MaxRows, this.MaxColumns, true, false) || this.IsFeasible(n2, n, this.MaxRows, this.MaxColumns, true, false));
	}

	private void MarkSelectable()
	{
		for (int i = 0; i < this.assignedCounts.GetCount(); i++)
		{
			this.assignedCounts[i] = 0;
		}
		for (int i = 0; i < this.ItemCodes.GetCount(); i++)
		{
			if (this.ItemCodes[i] >= 0)
			{
				if (this.IsSelectable(i, true))
				{
					int num = this.FindGroup(i);
					if (num != -1)
					{
						// A quota per group: with 7 selectable items and a divisor of 3 the quota
						// is 2, so the first two in ItemCodes order are marked true and the other
						// five false.
						int num2 = this.groupCounts[num] / this.divisor;
						int index = this.ToItemIndex(this.ItemCodes[i]);
						this.selectableMask[index] = (this.assignedCounts[num] < num2);
						this.assignedCounts[num]++;
					}
				}
			}
		}
	}

	protected override BucketIndex GetGraph()
	{
		// Counts must be fresh before bucketing, and the mask is updated before the base
		// implementation runs.
		this.CountSelectable();
		this.buckets.Clear();
		for (int i = 0; i < this.groupCounts.GetCount(); i++)
		{
			this.buckets.Add(this.groupCounts[i], i);
		}
		this.ChooseDivisor();
		if (this.divisor > 1)
		{
			this.MarkSelectable();
		}
		return base.GetGraph();
	}
}
