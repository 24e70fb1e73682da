/*
 * Picks a subset of items whose summed Weights IsBetterBound accepts as best against Capacity,
 * recording item i as bit i of a uint mask and copying the winning mask into Selection. Inputs of
 * up to 12 items are searched exhaustively by include/exclude recursion. Larger inputs are split
 * into two halves whose reachable sums are enumerated separately and then paired by a two-pointer
 * scan. Eligibility goes through the base class's IsAllowed, EnterItem and ExitItem, and when a
 * Listener is set, every accepted pair is checked against it.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class MeetInMiddleSolver : SearchSolverBase
{
	/// <summary>
	/// Holds bit i set for item i, while clearMasks holds the complement used on the exclude
	/// branch.
	/// </summary>
	private uint[] itemMasks;

	private uint[] clearMasks;

	private uint bestMask;

	private uint bitMask;

	private uint[] firstMasks;

	private uint[] secondMasks;

	private int combinationCount;

	private int halfCount;

	private int storeIndex;

	private int rangeStart;

	private int rangeEnd;

	private uint[] currentMasks;

	private IndexCollection currentValues;

	private IndexCollection currentDepths;

	private IndexCollection firstValues = new IndexCollection();

	private IndexCollection secondValues = new IndexCollection();

	private IndexCollection firstDepths = new IndexCollection();

	private IndexCollection secondDepths = new IndexCollection();

	public MeetInMiddleSolver()
	{
	}

	/// <summary>
	/// Each call decides item index, first on the exclude branch and then, if IsAllowed, on the
	/// include branch between EnterItem and ExitItem. A branch ends when all items are decided or
	/// the value has reached capacity, and that value is offered to IsBetterBound; a true TryUpdate
	/// abandons the branch.
	/// </summary>
	private void SearchAll(int index, int value, uint mask)
	{
		if (index >= GetItemCount() || value >= GetCapacity())
		{
			if (IsBetterBound(value))
			{
				BestValue = value;
				BestDepth = Depth;
				bestMask = mask;
			}
			return;
		}
		if (TryUpdate())
		{
			return;
		}
		SearchAll(index + 1, value, mask & clearMasks[index]);
		if (IsAllowed(index))
		{
			EnterItem(index);
			SearchAll(index + 1, value + Weights[index], mask | itemMasks[index]);
			ExitItem(index);
		}
	}

	/// <summary>
	/// The first half gets the larger share: 13 items give halfCount 7 and 2^7 = 128 slots per
	/// half, enough for the 6-item second half as well. Slots that EnumerateHalf does not fill stay
	/// at value 0, mask 0 and depth 0.
	/// </summary>
	private void AllocateHalves()
	{
		halfCount = GetItemCount() / 2;
		if (GetItemCount() % 2 != 0)
		{
			halfCount++;
		}
		combinationCount = (int)Math.Pow(2.0, halfCount);
		firstMasks = new uint[combinationCount];
		secondMasks = new uint[combinationCount];
		firstValues.SetCount(combinationCount);
		secondValues.SetCount(combinationCount);
		firstDepths.SetCount(combinationCount);
		secondDepths.SetCount(combinationCount);
		for (int i = 0; i < combinationCount; i++)
		{
			firstMasks[i] = 0u;
			secondMasks[i] = 0u;
			firstValues[i] = 0;
			secondValues[i] = 0;
			firstDepths[i] = 0;
			secondDepths[i] = 0;
		}
	}

	/// <summary>
	/// Runs the same recursion as SearchAll over rangeStart..rangeEnd only, storing each leaf's
	/// mask, value and Depth at storeIndex in whichever half's arrays the current fields point to.
	/// </summary>
	private void EnumerateHalf(int index, int value, uint mask)
	{
		if (index > rangeEnd || value >= Capacity)
		{
			currentMasks[storeIndex] = mask;
			currentValues[storeIndex] = value;
			currentDepths[storeIndex] = Depth;
			storeIndex++;
			return;
		}
		if (TryUpdate())
		{
			return;
		}
		EnumerateHalf(index + 1, value, mask & clearMasks[index]);
		if (IsAllowed(index))
		{
			EnterItem(index);
			EnumerateHalf(index + 1, value + Weights[index], mask | itemMasks[index]);
			ExitItem(index);
		}
	}

	private void SearchMeetInMiddle()
	{
		AllocateHalves();
		currentMasks = firstMasks;
		currentValues = firstValues;
		currentDepths = firstDepths;
		storeIndex = 0;
		rangeStart = 0;
		rangeEnd = halfCount - 1;
		// Depth is reset before each half, so stored depths are per half; CombineHalves adds the
		// two back together.
		Depth = 0;
		EnumerateHalf(rangeStart, 0, 0u);
		currentMasks = secondMasks;
		currentValues = secondValues;
		currentDepths = secondDepths;
		storeIndex = 0;
		rangeStart = halfCount;
		rangeEnd = GetItemCount() - 1;
		Depth = 0;
		EnumerateHalf(rangeStart, 0, 0u);
		CombineHalves();
	}

	/// <summary>
	/// Accepts any pair when there is no Listener. Otherwise it marks every item of the first mask,
	/// then rejects the pair if any item of the second mask is not available.
	/// </summary>
	private bool IsCompatible(uint firstMask, uint secondMask)
	{
		if (Listener == null)
		{
			return true;
		}
		Listener.UnmarkAll();
		uint bit = 1u;
		int index = 0;
		for (; index < GetItemCount(); index++)
		{
			if ((firstMask & bit) > 0u)
			{
				Listener.Mark(index);
			}
			bit <<= 1;
		}
		bit = 1u;
		index = 0;
		for (; index < GetItemCount(); index++)
		{
			if ((secondMask & bit) > 0u && !Listener.IsAvailable(index))
			{
				return false;
			}
			bit <<= 1;
		}
		return true;
	}

	/// <summary>
	/// Sorts index orders of both halves' values, then moves one pointer forward through the first
	/// order and one backward through the second: a sum over Capacity advances the first pointer,
	/// and any other sum steps the second back. Each visited pair goes to IsBetterBound and, if
	/// better, to IsCompatible before its combined mask and depth are kept.
	/// </summary>
	private void CombineHalves()
	{
		int right;
		int secondIndex;
		IndexCollection secondOrder;
		int left;
		IndexCollection firstOrder = new IndexCollection();
		secondOrder = new IndexCollection();
		firstOrder.SetCount(combinationCount);
		secondOrder.SetCount(combinationCount);
		for (int i = 0; i < combinationCount; i++)
		{
			firstOrder[i] = i;
			secondOrder[i] = i;
		}
		firstValues.SortIndirectSwap(firstOrder, false);
		secondValues.SortIndirectSwap(secondOrder, false);
		int sum = 0;
		left = 0;
		right = combinationCount - left - 1;
		// Scanning from the end, this places the second pointer just after the last positive
		// value, which treats zero-value slots as sorted last. If no value is positive, right ends
		// at -1 and no pair is visited.
		for (; right >= 0; right--)
		{
			secondIndex = secondOrder[right];
			if (secondValues[secondIndex] > 0)
			{
				right++;
				break;
			}
		}
		while (left < combinationCount && right >= 0)
		{
			int firstIndex = firstOrder[left];
			secondIndex = secondOrder[right];
			sum = firstValues[firstIndex] + secondValues[secondIndex];
			Depth = firstDepths[firstIndex] + secondDepths[secondIndex];
			if (IsBetterBound(sum) && IsCompatible(firstMasks[firstIndex], secondMasks[secondIndex]))
			{
				BestValue = sum;
				bestMask = firstMasks[firstIndex] | secondMasks[secondIndex];
				BestDepth = Depth;
			}
			if (sum > Capacity)
			{
				left++;
			}
			else
			{
				right--;
			}
		}
	}

	/// <summary>
	/// Builds the per-item masks, runs the search chosen by item count, then expands bestMask into
	/// Selection; for example, bestMask 0b101 selects items 0 and 2.
	/// </summary>
	protected override void RunInitialPass()
	{
		itemMasks = new uint[GetItemCount()];
		clearMasks = new uint[GetItemCount()];
		for (int i = 0; i < GetItemCount(); i++)
		{
			itemMasks[i] = 1u << i;
			clearMasks[i] = ~itemMasks[i];
		}
		bestMask = 0u;
		if (Weights.GetCount() <= 12)
		{
			SearchAll(0, 0, 0u);
		}
		else
		{
			SearchMeetInMiddle();
		}
		bitMask = 1u;
		for (int j = 0; j < GetItemCount(); j++)
		{
			Selection[j] = (bestMask & bitMask) != 0u;
			bitMask <<= 1;
		}
	}
}
