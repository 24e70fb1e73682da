/*
 * SearchBase runs a subclass's Evaluate over a SlotTable under a millisecond timeout. Run reads
 * the table's max gap, sets it to zero for the search, and restores it in a finally block. When
 * the gap is positive, OptimizeTail then re-solves the groups found through the range index. It
 * does this on a smaller SlotTable, assigned to State for the duration and restored in a finally
 * block. IsFeasible checks the result against capacities, allowing unassigned slots only when they
 * fit within the gap.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SearchBase : ThrottledUpdater
{
	private int lastElapsed;
	private long startTicks;
	private int maxGap;

	public SlotTable State;

	protected abstract void Evaluate();

	private int timeout = 2000;

	protected bool canContinue = true;

	protected SearchBase()
	{
	}

	/// <summary>
	/// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds to compare with timeout,
	/// which defaults to 2000.
	/// </summary>
	protected bool IsTimedOut()
	{
		long num = DateTime.Now.Ticks - startTicks;
		return num / 10000 > timeout;
	}

	/// <summary>
	/// Starts at the range-index key just below capacity minus maxGap and steps down through lower
	/// keys until the sentinel or key 0. Each group found is recorded and its slots are unassigned.
	/// Each slot's data is copied into the sub-table, and the slot index is recorded in the same
	/// order, so the Nth recorded slot matches the Nth sub-table entry.
	/// </summary>
	private void CollectTailGroups(IndexCollection fgPrefGroupIdDynamType, IndexCollection matGroupIdPref, SlotTable fgPrefErrDyn)
	{
		int dynmPos;
		IndexCollection fgPrefDyn = new IndexCollection();

		int nextParentGrpIx = State.GetRangeIndex().Floor(State.GetCapacity() - maxGap - 1);
		while (!SortedMultiSet<int>.IsSentinel(nextParentGrpIx) && nextParentGrpIx > 0)
		{
			fgPrefDyn.Assign((SortableArrayBase)State.GetRangeIndex().GetValues(nextParentGrpIx));
			for (int ix = 0; ix < fgPrefDyn.GetCount(); ix++)
			{
				if (TryUpdate())
				{
					return;
				}

				int bpi = fgPrefDyn[ix];
				fgPrefGroupIdDynamType.Add(bpi);

				var matAltPos = State.GetLinkedSlots(bpi);
				for (int j = matAltPos.GetCount() - 1; j >= 0; j--)
				{
					dynmPos = matAltPos[j];
					State.Unassign(dynmPos, bpi);
					fgPrefErrDyn.AddEntryExact(State.GetWeights()[dynmPos], State.GetUpperSlack()[dynmPos], State.GetLowerSlack()[dynmPos], State.GetUpperPenalty()[dynmPos], State.GetLowerPenalty()[dynmPos]);
					matGroupIdPref.Add(dynmPos);
				}
			}

			nextParentGrpIx = State.GetRangeIndex().Floor(nextParentGrpIx - 1);
		}
	}

	private void RestoreTailGroups(IndexCollection fgPrefGroupIdDynamType, IndexCollection matGroupIdPref, SlotTable fgPrefErrDyn, out bool dynResetOk)
	{
		int count = fgPrefGroupIdDynamType.GetCount();
		// The sub-table may have produced more groups than were taken out, so the extra ones are
		// allocated in State with the sub-table's capacities.
		for (int e = count; e < fgPrefErrDyn.GetSlotCount(); e++)
		{
			fgPrefGroupIdDynamType.Add(State.Allocate(fgPrefErrDyn.GetCapacities()[e]));
		}

		for (int i = 0; i < fgPrefErrDyn.GetSlotCount(); i++)
		{
			var fgYErrorList = fgPrefErrDyn.GetLinkedSlots(i);
			for (int j = 0; j < fgYErrorList.GetCount(); j++)
			{
				int bpi = fgYErrorList[j];
				// Maps a sub-table slot back to its original slot, using the order fixed while
				// collecting.
				int groupId = matGroupIdPref[bpi];
				int currGroupId = fgPrefGroupIdDynamType[i];
				State.AssignWithFlags(groupId, currGroupId, fgPrefErrDyn.GetLowerFlags()[bpi], fgPrefErrDyn.GetUpperFlags()[bpi]);
			}
		}

		State.RemoveEmptyEntries(out dynResetOk);
	}

	private void OptimizeTail()
	{
		if (State is SortedPlan)
		{
			return;
		}

		// Nothing is re-solved when the range index has no key below maxGap or the key found is 0.
		int nextParentGrpIx = State.GetRangeIndex().Floor(maxGap - 1);
		if (SortedMultiSet<int>.IsSentinel(nextParentGrpIx) || nextParentGrpIx == 0)
		{
			return;
		}

		IndexCollection matGroupIdPref = new IndexCollection();
		IndexCollection fgPrefGroupIdDynamType = new IndexCollection();

		// The sub-table's capacity is reduced by maxGap, so the regrouped slots leave at least
		// that much room.
		SlotTable fgPrefErrDyn = new SlotTable(State.GetCapacity() - maxGap);
		fgPrefErrDyn.CopySettings(State);
		CollectTailGroups(matGroupIdPref, fgPrefGroupIdDynamType, fgPrefErrDyn);
		if (fgPrefGroupIdDynamType.GetCount() <= 1)
		{
			return;
		}

		SlotTable error1 = State;

		try
		{
			fgPrefErrDyn.PrepareIndexes();
			State = fgPrefErrDyn;
			Evaluate();
			if (TryUpdate())
			{
				return;
			}

			State.TryRebalance();
			fgPrefErrDyn.CommitIndexes();
		}
		finally
		{
			State = error1;
		}

		RestoreTailGroups(matGroupIdPref, fgPrefGroupIdDynamType, fgPrefErrDyn, out var flag);
		State.SetMaxGap(maxGap);
		if (!flag)
		{
			State.TryRebalance();
		}
	}

	/// <summary>
	/// True when every slot's remainder, capacity minus weight, is either zero or at least maxGap.
	/// </summary>
	private bool AllGapsAllowed()
	{
		int num;
		for (int i = 0; i < State.GetWeights().GetCount(); i++)
		{
			num = State.GetCapacity() - State.GetWeights()[i];
			if (num != 0 && num < maxGap)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// True when every remainder is nonzero and smaller than maxGap. Run then returns at once
	/// without searching.
	/// </summary>
	private bool AllWithinGap()
	{
		int num;
		for (int i = 0; i < State.GetWeights().GetCount(); i++)
		{
			num = State.GetCapacity() - State.GetWeights()[i];
			if (num == 0 || num >= maxGap)
			{
				return false;
			}
		}

		return true;
	}

	public void Run()
	{
		lastElapsed = 0;
		startTicks = DateTime.Now.Ticks;
		maxGap = State.GetMaxGap();
		State.SetMaxGap(0);

		try
		{
			bool flag = AllGapsAllowed();
			if (AllWithinGap())
			{
				return;
			}

			if (State.GetTotalSlots() == 1)
			{
				if (flag)
				{
					State.Assign(0, State.Allocate(State.GetCapacity()));
				}

				return;
			}

			Evaluate();
			if (TryUpdate())
			{
				return;
			}

			State.TryRebalance();
			if (maxGap > 0)
			{
				OptimizeTail();
			}

			// Reuses startTicks to hold the elapsed ticks, stored in lastElapsed as milliseconds.
			startTicks = DateTime.Now.Ticks - startTicks;
			lastElapsed = (int)(startTicks / 10000);
		}
		finally
		{
			State.SetMaxGap(maxGap);
		}
	}

	public bool IsFeasible()
	{
		int num = 0;
		for (int i = 0; i < State.GetCapacities().GetCount(); i++)
		{
			num = Math.Max(num, State.GetCapacities()[i]);
		}

		for (int i = 0; i < State.GetTotalSlots(); i++)
		{
			int num2 = State.GetOwners()[i];
			if (num2 == -1)
			{
				// With max capacity 6000 and maxGap 500, an unowned slot of weight 5600 passes and
				// one of 5400 fails. With maxGap 0, any unowned slot fails.
				if (maxGap <= 0 || State.GetWeights()[i] <= num - maxGap)
				{
					return false;
				}
			}
			else if (State.GetCounts()[num2] > State.GetCapacities()[num2])
			{
				return false;
			}
		}

		return true;
	}

	public int GetSelectedCount()
	{
		return State.GetSlotCount();
	}

	public int this[int cni]
	{
		get
		{
			return State.GetOwners()[cni];
		}
	}

	public int GetTotalCount()
	{
		return State.GetTotalSlots();
	}

	public int GetLastElapsed()
	{
		return lastElapsed;
	}

	public int GetTimeout()
	{
		return timeout;
	}

	public void SetTimeout(int value)
	{
		timeout = value;
	}
}
