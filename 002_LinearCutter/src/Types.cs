/*
 * Holds four unrelated types. LocalSearchSolver repeatedly rebuilds an assignment of weighted
 * items to a growing number of groups in State. At each group count, it runs a tabu local search
 * that moves or swaps items out of the most loaded groups until the chosen group's load fits the
 * capacity. AngleFormatter converts between numbers and feet-inch-fraction text.
 * ConstrainedSearchBase runs a subclass's capacity-bounded selection and then swaps groups of two
 * to four chosen items for one unchosen item with equal totals, optionally reporting each change
 * to a ReachabilityGraph. LabeledArc is a layout item whose corners and label rectangles are
 * trimmed by offsets derived from its end angles.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

[ComVisible(false)]
public class LocalSearchSolver : SearchBase
{
	int tabuTenure = 1;
	int iteration = 1;
	int maxIterations = 1;
	int currentLevel;
	bool finished;
	int stepLimit = 1000000;
	int stepCount = 1;
	/// <summary>
	/// Holds the iteration at which each item last moved; 0 means it has not moved since ResetTabu.
	/// </summary>
	int[] lastMoved;
	/// <summary>
	/// Together these form one singly linked list per group: firstArc[group] is the group's first
	/// item, nextArc[item] is the next item in the same group, and -1 ends a list.
	/// </summary>
	protected int[] firstArc;
	protected int[] nextArc;

	public int StartLevel = -1;
	public int EndLevel = -1;

	public LocalSearchSolver()
	{
	}

	/// <summary>
	/// Scales the iteration cap and the tabu tenure with the item count. With 200 items the cap is
	/// 2000 and the tenure is 10. Below 20 items the tenure is 0, so only moves within the same
	/// iteration are blocked.
	/// </summary>
	void ResetTabu()
	{
		maxIterations = 5 * State.GetTotalSlots() + 1000;
		tabuTenure = State.GetTotalSlots() / 20;
		iteration = 1;

		lastMoved = new int[State.GetTotalSlots()];
		for (int index = 0; index < State.GetTotalSlots(); index++)
		{
			lastMoved[index] = 0;
		}
	}

	/// <summary>
	/// stepCount is reset by neither ResetTabu nor Evaluate, so this budget of roughly a million
	/// steps spans every level of a run.
	/// </summary>
	protected bool AdvanceStepBudget()
	{
		if (++stepCount < stepLimit)
			return true;
		return false;
	}

	/// <summary>
	/// Pushes items onto the front of their group's list from last to first, so each list ends up
	/// in ascending item order. nextArc must already be allocated, which Evaluate does.
	/// </summary>
	protected virtual void BuildLinkLists()
	{
		firstArc = new int[State.GetSlotCount()];
		int index;
		for (index = 0; index < firstArc.Length; index++)
		{
			firstArc[index] = -1;
		}
		for (index = State.GetTotalSlots() - 1; index >= 0; index--)
		{
			int group = State[index];
			if (firstArc[group] != -1)
			{
				int next = firstArc[group];
				nextArc[index] = next;
			}
			else
			{
				nextArc[index] = -1;
			}
			firstArc[group] = index;
		}
	}

	/// <summary>
	/// The arc must be in the group's list; otherwise the walk runs off the end and indexes
	/// nextArc[-1].
	/// </summary>
	int FindPrevious(int arc, int group)
	{
		int previous;
		int current;
		previous = -1;
		current = firstArc[group];
		while (current != arc)
		{
			previous = current;
			current = nextArc[current];
		}
		return previous;
	}

	/// <summary>
	/// Unlinks the item from its old list, then pushes it onto the front of the new one.
	/// </summary>
	void RelinkArc(int arc, int fromGroup, int toGroup)
	{
		int previous = FindPrevious(arc, fromGroup);
		if (previous != -1)
		{
			nextArc[previous] = nextArc[arc];
		}
		else
		{
			firstArc[fromGroup] = nextArc[arc];
		}
		if (firstArc[toGroup] != -1)
		{
			nextArc[arc] = firstArc[toGroup];
		}
		else
		{
			nextArc[arc] = -1;
		}
		firstArc[toGroup] = arc;
	}

	void MarkMoved(int arc)
	{
		lastMoved[arc] = iteration;
		return;
	}

	/// <summary>
	/// Rebuilds from scratch with currentLevel groups, putting each free item into the group
	/// State.FindLast returns. At the first level it also sets finished when the load of the group
	/// State.FindFirst returns already fits the capacity.
	/// </summary>
	void InitializeLevel()
	{
		State.ClearAll();
		int index = 0;
		for (; index < currentLevel; index++)
		{
			State.Allocate(0);
		}
		int item = State.GetFirstFree();
		while (item != -1)
		{
			index = State.FindLast();
			State.Assign(item, index);
			item = State.FindNextFree(item);
		}
		if (currentLevel == StartLevel)
		{
			index = State.FindFirst();
			finished = State.GetCounts()[index] <= State.GetCapacity();
		}
	}

	/// <summary>
	/// Returns 0 when every other group is empty or only the two excluded groups exist.
	/// </summary>
	protected int MaxCostExcluding(int first, int second)
	{
		int maxCost;
		maxCost = 0;
		for (int group = 0; group < State.GetSlotCount(); group++)
		{
			if (group != first && group != second && State.GetCounts()[group] > maxCost)
			{
				maxCost = State.GetCounts()[group];
			}
		}
		return maxCost;
	}

	/// <summary>
	/// Examines every allowed item in the group against every other group, both as a plain move and
	/// as a swap with each allowed item there. Each candidate scores the larger of the two
	/// resulting loads, and only scores below the group's current load are kept. For example, with
	/// loads 30 and 20 and an item of 8, a move scores max(22, 28) = 28, and a swap with an item of
	/// 5 scores max(27, 23) = 27, so the swap wins. Running out of step budget returns false
	/// without applying anything.
	/// </summary>
	bool TryImproveGroup(int group)
	{
		int target, arc, otherArc, bestOther, bestTarget;
		int cost;
		int bestArc;
		int sourceCost, targetCost, bestCost;

		bestArc = -1;
		bestOther = -1;
		bestTarget = -1;
		arc = firstArc[group];
		bestCost = State.GetCounts()[group];
		while (arc != -1)
		{
			if (IsMoveAllowed(arc))
			{
				int load = State.GetWeights()[arc];
				int remaining = State.GetCounts()[group] - load;
				for (target = 0; target < State.GetSlotCount(); target++)
				{
					if (target != group)
					{
						sourceCost = remaining;
						targetCost = State.GetCounts()[target] + load;
						cost = Math.Max(sourceCost, targetCost);
						if (cost < bestCost)
						{
							bestCost = cost;
							bestArc = arc;
							bestOther = -1;
							bestTarget = target;
						}
						otherArc = firstArc[target];
						while (otherArc != -1)
						{
							if (IsMoveAllowed(otherArc))
							{
								int otherLoad = State.GetWeights()[otherArc];
								sourceCost = remaining + otherLoad;
								targetCost = State.GetCounts()[target] + load - otherLoad;
								cost = Math.Max(sourceCost, targetCost);
								if (cost < bestCost)
								{
									bestCost = cost;
									bestArc = arc;
									bestOther = otherArc;
									bestTarget = target;
								}
							}
							otherArc = nextArc[otherArc];
							if (!AdvanceStepBudget())
							{
								return false;
							}
						}
					}
				}
			}
			arc = nextArc[arc];
		}

		if (bestTarget == -1)
		{
			return false;
		}

		if (bestOther != -1)
		{
			ApplySwap(bestArc, bestOther, group, bestTarget);
		}
		else
		{
			ApplyMove(bestArc, group, bestTarget);
		}

		return true;
	}

	/// <summary>
	/// An item is blocked only while fewer than tabuTenure + 1 iterations have passed since its
	/// last move.
	/// </summary>
	protected bool IsMoveAllowed(int arc)
	{
		return lastMoved[arc] == 0 || iteration - lastMoved[arc] > tabuTenure;
	}

	protected void ApplyMove(int arc, int fromGroup, int toGroup)
	{
		State.Unassign(arc, fromGroup);
		State.Assign(arc, toGroup);
		RelinkArc(arc, fromGroup, toGroup);
		MarkMoved(arc);
		return;
	}

	/// <summary>
	/// Both items are marked as moved, so neither can move again until the tenure passes.
	/// </summary>
	protected void ApplySwap(int arc, int otherArc, int group, int otherGroup)
	{
		ApplyMove(arc, group, otherGroup);
		ApplyMove(otherArc, otherGroup, group);
		return;
	}

	/// <summary>
	/// Tries only groups whose load equals that of the group State.FindFirst returns, the same
	/// group CheckTermination compares with capacity, and applies the first improvement found.
	/// </summary>
	protected virtual bool FindCandidateMove()
	{
		int worst = State.FindFirst();
		int worstCost = State.GetCounts()[worst];
		for (int group = 0; group < State.GetSlotCount(); group++)
		{
			if (State.GetCounts()[group] == worstCost)
			{
				if (TryImproveGroup(group) == true)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Success records the current group count in EndLevel, which also ends the level loop in
	/// Evaluate. finished is set only if success came at the starting level.
	/// </summary>
	protected bool CheckTermination()
	{
		int worst = State.FindFirst();
		if (State.GetCounts()[worst] <= State.GetCapacity())
		{
			EndLevel = State.GetSlotCount();
			finished = StartLevel == EndLevel;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each level rebuilds the assignment, the tabu state and the lists. The inner loop then
	/// applies one improving move per iteration until no move exists, the load fits, TryUpdate asks
	/// to stop or the cap is reached. nextArc is allocated once because the item count doesn't
	/// change between levels.
	/// </summary>
	protected override void Evaluate()
	{
		canContinue = false;

		currentLevel = StartLevel;

		nextArc = new int[State.GetTotalSlots()];

		while (currentLevel < EndLevel)
		{
			InitializeLevel();
			if (finished)
			{
				return;
			}
			ResetTabu();
			BuildLinkLists();
			while (iteration < maxIterations)
			{
				if (FindCandidateMove() == false)
				{
					break;
				}
				if (CheckTermination() == true)
				{
					return;
				}
				if (TryUpdate() == true)
				{
					return;
				}
				iteration++;
			}
			if (finished == true)
			{
				break;
			}
			currentLevel++;
		}
	}

	public bool IsFinished()
	{
		return finished;
	}
}

[ComVisible(false)]
public sealed class AngleFormatter
{
	public AngleFormatter()
	{
	}

	/// <summary>
	/// Zero parts are omitted: (5,3,1,2) gives 5' 3 1/2", (5,0,0,0) gives 5', and (0,3,0,0) gives
	/// 3". A fraction needs both a nonzero numerator and a nonzero denominator. When everything is
	/// zero, a resolved fallback string is returned.
	/// </summary>
	public static string FormatAngle(int feet, int inches, int numerator, int denominator)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (feet != 0)
		{
			builder.Append(feet);
			builder.Append('\'');
		}
		if (inches != 0)
		{
			if (feet != 0)
				builder.Append(' ');
			builder.Append(inches);
		}

		if (numerator != 0 && denominator != 0)
		{
			if (feet != 0 || inches != 0)
				builder.Append(' ');
			builder.Append(numerator);
			builder.Append('/');
			builder.Append(denominator);
			builder.Append('"');
		}
		else if (inches != 0)
		{
			builder.Append('"');
		}

		if (builder.Length > 0)
		{
			return builder.ToString();
		}

		return StringResolver.Resolve(-605687974);
	}

	/// <summary>
	/// Reads the integer before the first mark, for example 12 from "12'". It fails when the mark
	/// is absent or the prefix is not a number.
	/// </summary>
	static bool TryParsePrefix(string text, char mark, out int value)
	{
		value = 0;
		int position = text.IndexOf(mark);
		return position != -1 && int.TryParse(text.Substring(0, position), out value);
	}

	/// <summary>
	/// Quote characters are located by the Fraction helpers, and whichever characters they find are
	/// used as marks. Space-separated parts are read in order as feet, inches (with or without a
	/// mark) and a fraction ending in the inch mark: "5' 3 1/2\"" gives 5, 3, 1 and 2. Unrecognised
	/// parts are skipped silently. Only a missing quote, empty text or a fraction without a marked
	/// denominator returns false.
	/// </summary>
	public static bool TryParseAngle(string text, out int feet, out int inches, out int numerator, out int denominator)
	{
		feet = 0;
		inches = 0;
		numerator = 0;
		denominator = 0;

		int index;

		int feetMark = Fraction.IndexOfSingleQuote(text);

		int inchMark = Fraction.IndexOfDoubleQuote(text);

		if (feetMark == -1 && inchMark == -1)
		{
			return false;
		}

		char feetChar, inchChar;
		feetChar = (feetMark == -1) ? '\'' : text[feetMark];
		inchChar = (inchMark == -1) ? '"' : text[inchMark];

		string[] parts = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		if (parts.Length == 0)
			return false;

		index = 0;

		if (TryParsePrefix(parts[index], feetChar, out feet))
			index++;

		if (index >= parts.Length)
			return true;

		if (TryParsePrefix(parts[index], inchChar, out inches) == false)
		{
			if (int.TryParse(parts[index], out inches))
			{
				index++;
			}
		}
		else
			index++;

		if (index >= parts.Length)
			return true;

		string part = parts[index];

		if (TryParsePrefix(part, '/', out numerator))
		{
			part = part.Substring(part.IndexOf('/') + 1);
			if (TryParsePrefix(part, inchChar, out denominator) == false)
			{
				numerator = 0;
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Joins the whole number and the fraction with no units: (12,1,4) gives "12 1/4", and all
	/// zeros give an empty string.
	/// </summary>
	public static string FormatDegreesMinutes(int whole, int numerator, int denominator)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (whole != 0)
		{
			builder.Append(whole);
		}

		if (numerator != 0 && denominator != 0)
		{
			if (whole != 0)
				builder.Append(' ');
			builder.Append(numerator);
			builder.Append('/');
			builder.Append(denominator);
		}

		return builder.ToString();
	}

	/// <summary>
	/// Values that MathTools can decode as tagged measurements are formatted with or without feet.
	/// Any other value uses a numeric format string.
	/// </summary>
	public static string FormatAngleValue(double value)
	{
		int feet, inches, numerator, denominator;
		bool withFeet;
		if (MathTools.TryDecodeTagged(value, out withFeet, out feet, out inches, out numerator, out denominator))
		{
			if (withFeet)
				return FormatAngle(feet, inches, numerator, denominator);
			return FormatDegreesMinutes(inches, numerator, denominator);
		}
		return value.ToString(StringResolver.Resolve(-605687999));
	}

	public static string FormatAngle(double value, bool exact)
	{
		int feet, inches, numerator, denominator;
		DecomposeAngle(value, exact, out feet, out inches, out numerator, out denominator);
		return FormatAngle(feet, inches, numerator, denominator);
	}

	public static string FormatMinutesSeconds(double value, bool exact)
	{
		int inches, numerator, denominator;
		DecomposeMinutes(value, exact, out inches, out numerator, out denominator);
		return FormatAngle(0, inches, numerator, denominator);
	}

	/// <summary>
	/// Treats the value as inches: 40.5 gives 3 feet, 4 inches and 0.5 left for the fraction. A
	/// negative sign goes on the first nonzero part, so -40.5 gives -3 feet, while -0.5 negates the
	/// numerator.
	/// </summary>
	public static void DecomposeAngle(double value, bool exact, out int feet, out int inches, out int numerator, out int denominator)
	{
		bool negative = value < 0;

		if (negative)
		{
			value = -value;
		}

		feet = (int)Math.Floor(value / 12);
		value -= feet * 12;

		inches = (int)Math.Floor(value);
		value -= inches;

		numerator = 0;
		denominator = 0;

		Fraction2.ConvertFromDouble(value, exact, 2, ref numerator, ref denominator);

		if (negative == true)
		{
			if (feet > 0)
			{
				feet = -feet;
			}
			else if (inches > 0)
			{
				inches = -inches;
			}
			else
			{
				numerator = -numerator;
			}
		}
	}

	/// <summary>
	/// Works like DecomposeAngle without the feet; -2.25 gives -2 inches, and -0.25 negates the
	/// numerator.
	/// </summary>
	public static void DecomposeMinutes(double value, bool exact, out int inches, out int numerator, out int denominator)
	{
		bool negative = value < 0;

		if (negative)
		{
			value = -value;
		}

		inches = (int)Math.Floor(value);
		value -= inches;

		numerator = 0;
		denominator = 0;

		Fraction2.ConvertFromDouble(value, exact, 2, ref numerator, ref denominator);

		if (negative)
		{
			if (inches > 0)
			{
				inches = -inches;
			}
			else
			{
				numerator = -numerator;
			}
		}
	}
}

[ComVisible(false)]
public sealed class ReservedHelpers
{
	public ReservedHelpers()
	{
	}
}

[ComVisible(false)]
public abstract class ConstrainedSearchBase
{
	/// <summary>
	/// Counts TrySwap calls. ImproveSelection resets it only once, so the limit of about 1000
	/// covers all swap passes together.
	/// </summary>
	int recursionCount;
	int elapsedSeconds;

	/// <summary>
	/// Items marked through NotifyAndRecord, kept so that FlushPending can unmark them all
	/// together.
	/// </summary>
	IndexCollection pending = new IndexCollection();

	protected IndexCollection weights, values;
	protected int capacity, selectedWeight, resultBound;
	protected BitArray selection;

	protected int itemCount;

	/// <summary>
	/// Unselected items that CanSelect allows, grouped by value so that FindItem only scans items
	/// with the needed value.
	/// </summary>
	BucketIndex buckets = new BucketIndex();
	IndexCollection swapSet = new IndexCollection();

	public ReachabilityGraph Listener;

	protected abstract void RunSearch();

	protected ConstrainedSearchBase()
	{
	}

	void FillBuckets()
	{
		buckets.Clear();
		for (int index = 0; index < itemCount; index++)
		{
			if (selection[index] == false)
			{
				if (CanSelect(index))
				{
					buckets.Add(values[index], index);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first bucketed item with exactly the given weight and value, or -1.
	/// </summary>
	int FindItem(int weight, int value)
	{
		int item;

		IndexCollection bucket = buckets.GetValues(value);

		if (bucket == null)
			return -1;

		int position = 0;

		for (; position < bucket.GetCount(); position++)
		{
			item = bucket[position];
			if (weights[item] == weight)
			{
				return item;
			}
		}
		return -1;
	}

	/// <summary>
	/// Depth-first search over combinations of selected items taken in ascending order from start,
	/// accumulating their weight and value. Once the group has two to four items, a single
	/// unselected item with identical totals replaces them. For example, selected items with
	/// weights 3 and 4 and values 5 and 6 are replaced by an unselected item of weight 7 and value
	/// 11. The totals match, so selectedWeight stays correct, and the released items return to the
	/// buckets.
	/// </summary>
	bool TrySwap(IndexCollection group, int start, int weight, int value)
	{
		if (group.GetCount() > 4)
		{
			return false;
		}

		if (recursionCount > 1000)
			return false;

		recursionCount++;

		if (group.GetCount() > 1)
		{
			int item = FindItem(weight, value);
			if (item >= 0)
			{
				buckets.Remove(value, item);
				NotifySelected(item);

				selection[item] = true;

				for (int position = 0; position < group.GetCount(); position++)
				{
					item = group[position];
					buckets.Add(values[item], item);
					NotifyDeselected(item);
					selection[item] = false;
				}
				return true;
			}
		}

		int index = start;
		for (; index < itemCount; index++)
		{
			if (selection[index] == true)
			{
				group.Add(index);
				if (TrySwap(group, index + 1, weight + this.weights[index], value + this.values[index]) == true)
				{
					return true;
				}
				group.SetCount(group.GetCount() - 1);
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps starting fresh searches from an empty group until a pass finds no swap or the shared
	/// call limit is reached.
	/// </summary>
	void ImproveSelection()
	{
		FillBuckets();

		recursionCount = 0;

		bool improved = true;

		while (recursionCount < 1000)
		{
			swapSet.SetCount(0);
			improved = TrySwap(swapSet, 0, 0, 0);
			if (!improved)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Weights must be set first, because they fix itemCount. The selection starts empty and
	/// selectedWeight starts at zero, so RunSearch must keep selectedWeight in step with what it
	/// selects. Elapsed time is whole seconds, at 10,000,000 ticks per second.
	/// </summary>
	public void Solve()
	{
		elapsedSeconds = 0;
		selectedWeight = 0;

		itemCount = weights.GetCount();

		long ticks;
		DateTime start = DateTime.Now;
		ticks = start.Ticks;
		selection = new BitArray(itemCount);
		for (int index = 0; index < itemCount; index++)
		{
			selection[index] = false;
		}

		RunSearch();
		ImproveSelection();
		ticks = DateTime.Now.Ticks - ticks;
		elapsedSeconds = (int)(ticks / 10000000);
		if (Listener != null)
		{
			CheckLinks();
		}
	}

	protected void NotifySelected(int item)
	{
		if (Listener != null)
		{
			Listener.Mark(item);
		}
	}

	protected void NotifyAndRecord(int item)
	{
		if (Listener != null)
		{
			Listener.Mark(item);
			pending.Add(item);
		}
	}

	protected void ClearPending()
	{
		pending.SetCount(0);
	}

	protected void FlushPending()
	{
		if (Listener != null)
		{
			for (int index = 0; index < pending.GetCount(); index++)
			{
				Listener.Unmark(pending[index]);
			}
			pending.SetCount(0);
		}
	}

	protected void NotifyDeselected(int item)
	{
		if (Listener != null)
		{
			Listener.Unmark(item);
		}
	}

	/// <summary>
	/// Without a Listener, every item is selectable.
	/// </summary>
	protected bool CanSelect(int item)
	{
		return Listener == null || Listener.IsAvailable(item);
	}

	void CheckLinks()
	{
		int target;
		int index;
		for (index = 0; index < itemCount; index++)
		{
			if (selection[index] == true)
			{
				target = Listener.GetFirstTarget(index);
				if (target != -1)
				{
					bool linked = selection[target];
				}
			}
		}
	}

	/// <summary>
	/// Fails when the recorded weight differs from the recomputed sum, or when a selectable
	/// unselected item weighs strictly less than the remaining capacity. With capacity 100 and 90
	/// selected, an item of 9 fails the check, but one of 10 does not.
	/// </summary>
	public bool IsValidSolution()
	{
		int index;
		int total;
		total = 0;
		for (index = 0; index < itemCount; index++)
		{
			if (selection[index] == true)
			{
				total += weights[index];
			}
		}

		int recorded;
		recorded = GetSelectedWeight();

		if (recorded != total)
		{
			return false;
		}

		total = capacity - total;
		for (index = 0; index < itemCount; index++)
		{
			if (selection[index] == false && CanSelect(index) == true && weights[index] < total)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Scales so the largest value becomes 1,000,000. Because the maximum starts at 1, inputs that
	/// are all at most 1 are simply multiplied by 1,000,000 (0.25 gives 250000). With a maximum of
	/// 250 the factor is 4000, so 12.5 gives 50000.
	/// </summary>
	public static void NormalizeWeights(DoubleSortableList source, IndexCollection target)
	{
		target.SetCount(source.GetCount());

		double value;
		double maximum = 1;
		for (int index = 0; index < source.GetCount(); index++)
		{
			value = source[index];
			if (value > maximum)
			{
				maximum = value;
			}
		}

		double factor = 1000000 / maximum;

		for (int index = 0; index < source.GetCount(); index++)
		{
			value = source[index];
			value = Math.Round(value * factor);
			target[index] = (int)value;
		}
	}

	public IndexCollection GetWeights()
	{
		return weights;
	}

	public void SetWeights(IndexCollection value)
	{
		weights = value;
	}

	public IndexCollection GetValues()
	{
		return values;
	}

	public void SetValues(IndexCollection value)
	{
		values = value;
	}

	public int GetCapacity()
	{
		return capacity;
	}

	public void SetCapacity(int value)
	{
		capacity = value;
	}

	public int GetResultBound()
	{
		return resultBound;
	}

	public int GetSelectedWeight()
	{
		return selectedWeight;
	}

	public int GetItemCount()
	{
		return itemCount;
	}

	public bool this[int index]
	{
		get
		{
			return selection[index];
		}
	}

	public int GetElapsedSeconds()
	{
		return elapsedSeconds;
	}
}

[ComVisible(false)]
public sealed class LabeledArc : LayoutItem
{
	string labelText;
	bool swapped;
	int labelIndex;
	bool visible = true;
	string subtitle = string.Empty;
	bool locked2;
	/// <summary>
	/// Pixel trims derived from the end angles; Scale recomputes them.
	/// </summary>
	int startOffset, endOffset;

	public string customLabel = string.Empty;
	public string unitText = string.Empty;

	public double startAngle;
	public double endAngle;
	public double radius;
	public double extraValue;

	public bool isMirrored;
	public bool showLabel;

	public int precision = -1;

	public LabeledArc(double h, double w)
	 : base(0, 0, h, w)
	{
		swapped = false;
	}

	/// <summary>
	/// The offsets aren't copied here; Scale recomputes them.
	/// </summary>
	public override void CopyFrom(LayoutItem item)
	{
		LabeledArc source = (LabeledArc)item;
		labelText = source.labelText;
		swapped = source.swapped;
		labelIndex = source.labelIndex;
		visible = source.visible;
		subtitle = source.subtitle;
		SetLocked2(source.IsLocked2());
		unitText = source.unitText;
		customLabel = source.customLabel;
		startAngle = source.startAngle;
		endAngle = source.endAngle;
		radius = source.radius;
		extraValue = source.extraValue;
		isMirrored = source.isMirrored;
		showLabel = source.showLabel;
		base.CopyFrom(item);
	}

	public override LayoutItem CreateInstance()
	{
		return new LabeledArc(0, 0);
	}

	/// <summary>
	/// Treats the base array as four x,y pairs. A positive start offset moves x0 inward, and a
	/// negative one moves x2. A negative end offset moves x6, and a positive one moves x4. If the
	/// trims cross, the crossing corner is clamped and the related y values shift by the height
	/// scaled by its share of the overlap. For example, overhangs of 10 and 30 give a ratio of
	/// 0.25, so a height of 40 shifts by 10.
	/// </summary>
	public override int[] GetCornerCoordinates()
	{
		int[] corners;
		int shift;
		double startOverhang, endOverhang, ratio;

		corners = base.GetCornerCoordinates();

		if (startOffset > 0)
		{
			corners[0] += startOffset;
		}
		else
		{
			corners[2] += -startOffset;
		}

		if (endOffset < 0)
		{
			corners[6] += endOffset;
		}
		else
		{
			corners[4] -= endOffset;
		}

		if (corners[0] > corners[6])
		{
			startOverhang = corners[0] - corners[6];
			endOverhang = corners[4] - corners[2];
			ratio = startOverhang / (startOverhang + endOverhang);

			shift = (int)Math.Round((corners[3] - corners[1]) * ratio);

			corners[0] = corners[6];
			corners[1] += shift;
			corners[7] += shift;

		}
		else if (corners[2] > corners[4])
		{
			startOverhang = corners[6] - corners[0];
			endOverhang = corners[2] - corners[4];
			ratio = endOverhang / (startOverhang + endOverhang);

			shift = (int)Math.Round((corners[3] - corners[1]) * ratio);

			corners[2] = corners[4];
			corners[5] -= shift;
			corners[3] -= shift;
		}

		return corners;
	}

	/// <summary>
	/// Offsets are recomputed after base scaling, and an angle of zero or less gives no offset.
	/// </summary>
	public override void Scale(double factor)
	{
		base.Scale(factor);
		if (startAngle > 0)
		{
			startOffset = MathTools.TangentOffset(startAngle, radius, factor, isMirrored);
		}
		else
		{
			startOffset = 0;
		}

		if (endAngle > 0)
		{
			endOffset = MathTools.TangentOffset(endAngle, radius, factor, isMirrored);
		}
		else
		{
			endOffset = 0;
		}
		return;
	}

	public NativeGdi.Rect OffsetStartLabel(NativeGdi.Rect rect)
	{
		if (startOffset > 0)
		{
			rect.Left += startOffset;
		}
		if (endOffset < 0)
		{
			rect.Right += endOffset;
		}
		return rect;
	}

	/// <summary>
	/// Uses half offsets, and integer division truncates toward zero, so -5 becomes -2.
	/// </summary>
	public NativeGdi.Rect OffsetEndLabel(NativeGdi.Rect rect)
	{
		if (startOffset > 0)
		{
			rect.Left += startOffset / 2;
		}
		if (endOffset < 0)
		{
			rect.Right += endOffset / 2;
		}
		return rect;
	}

	/// <summary>
	/// A positive offset is scaled by labelHeight/height: an offset of 30, a height of 60 and a
	/// label height of 20 give 10. A negative offset adds its full magnitude. The rectangle then
	/// gets 2 pixels of padding and is cut to labelHeight above its bottom. A positive offset with
	/// zero height throws.
	/// </summary>
	public NativeGdi.Rect PlaceStartLabel(NativeGdi.Rect rect, int height, int labelHeight)
	{
		if (startOffset > 0)
		{
			rect.Left += (startOffset * labelHeight) / height;
		}
		else
		{
			rect.Left -= startOffset;
		}

		rect.Left += 2;
		rect.Top = rect.Bottom - labelHeight;
		return rect;
	}

	/// <summary>
	/// Mirrors PlaceStartLabel on the right edge using the end offset.
	/// </summary>
	public NativeGdi.Rect PlaceEndLabel(NativeGdi.Rect rect, int height, int labelHeight)
	{
		if (endOffset < 0)
		{
			rect.Right += (endOffset * labelHeight) / height;
		}
		else
		{
			rect.Right -= endOffset;
		}

		rect.Right -= 2;
		rect.Top = rect.Bottom - labelHeight;

		return rect;
	}

	/// <summary>
	/// Exchanges width and height and toggles swapped, so two calls restore the original state.
	/// </summary>
	public void SwapAngles()
	{
		double temp;

		temp = width;
		width = height;
		height = temp;

		swapped = !swapped;
	}

	public string GetLabelText()
	{
		return labelText;
	}

	public void SetLabelText(string value)
	{
		labelText = value;
	}

	public bool IsSwapped()
	{
		return swapped;
	}

	public int GetLabelIndex()
	{
		return labelIndex;
	}

	public void SetLabelIndex(int value)
	{
		labelIndex = value;
	}

	public bool IsVisible()
	{
		return visible;
	}

	public void SetVisible(bool value)
	{
		visible = value;
	}

	public string GetSubtitle()
	{
		return subtitle;
	}

	public void SetSubtitle(string value)
	{
		subtitle = value;
	}

	public bool IsLocked2()
	{
		return locked2;
	}

	public void SetLocked2(bool value)
	{
		locked2 = value;
		return;
	}

	public int GetStartOffset()
	{
		return startOffset;
	}

	public int GetEndOffset()
	{
		return endOffset;
	}

	/// <summary>
	/// Mirrored arcs show the supplement, so 30 is shown as 150.
	/// </summary>
	public string FormatStartAngle()
	{
		if (isMirrored)
		{
			return string.Format(StringResolver.Resolve(-605699953), 180 - startAngle);
		}
		else
		{
			return startAngle.ToString(StringResolver.Resolve(-605699905));
		}
	}

	public string FormatEndAngle()
	{
		if (isMirrored)
		{
			return string.Format(StringResolver.Resolve(-605699953), 180 - endAngle);
		}
		else
		{
			return endAngle.ToString(StringResolver.Resolve(-605699905));
		}
	}

	/// <summary>
	/// Uses the width unless customLabel is set, and wraps the result in a resolved format when
	/// showLabel is true.
	/// </summary>
	public string FormatLabel()
	{
		string text;
		text = string.IsNullOrEmpty(customLabel) ? GetWidth().ToString() : customLabel;

		if (showLabel)
		{
			return string.Format(StringResolver.Resolve(-605699930), text);
		}
		else
		{
			return text;
		}
	}

	/// <summary>
	/// A radius below 1e-6 falls back to the plain rectangle area. Otherwise, width*radius is
	/// reduced by half of radius times each end's ScaleByCotangent result.
	/// </summary>
	public double ComputeArea()
	{
		double area;

		if (radius < 0.000001)
		{
			return width * height;
		}

		area = width * radius;
		double cut = MathTools.ScaleByCotangent(startAngle, radius);
		area -= cut * radius * 0.5;
		cut = MathTools.ScaleByCotangent(endAngle, radius);
		area -= cut * radius * 0.5;
		return area;
	}
}
