/*
 * Works on the shared Context: it orders the bars densest first and drops the sparse tail. For
 * each length key it solves the freed pieces in a Subset with SearchSolver, which shares this
 * pass's progress state, then puts the results into newly allocated bars. The plan is saved only
 * when not aborted and Context is satisfied, and RestoreState runs after that either way.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Last pass of CutJobRunner: takes the best plan found so far, releases the pieces of its bars
/// that are filled less densely than the average bar, cuts them again one stock length after the
/// other and keeps the new plan when it is better.
/// </summary>
[ComVisible(false)]
public sealed class DensityFilter : TimedAlgorithm
{
	private SearchSolver solver = new SearchSolver();

	private IndexCollection selected = new IndexCollection();

	public DensityFilter()
	{
	}

	private double GetDensity(int bar)
	{
		return (double)Context.GetCounts()[bar] / (double)Context.GetCapacities()[bar];
	}

	// the densest bars first
	private int CompareDensity(int first, int second)
	{
		// Second minus first sorts higher densities earlier, so the sparsest bars end up last,
		// where RemoveLastSlots can drop them.
		return Math.Sign(GetDensity(second) - GetDensity(first));
	}

	private int ReleaseSparseBars()
	{
		double average = 0.0;
		for (int bar = 0; bar < Context.GetSlotCount(); bar++)
		{
			average += GetDensity(bar);
		}
		average /= Context.GetSlotCount();
		Context.ReindexWith(new IntCompareHandler(CompareDensity));
		int released = 0;
		// Counts from the end while bars fall below the average; densities 0.9, 0.8 and 0.5
		// average 0.733, so only the last bar is released.
		while (released < Context.GetSlotCount() && GetDensity(Context.GetSlotCount() - 1 - released) < average)
		{
			released++;
		}
		Context.RemoveLastSlots(released);
		return released;
	}

	private bool CutLength(int index)
	{
		int length = Context.GetKeys()[index];
		// Counts2 minus Used; at zero or below, no bar of this length is cut.
		int remaining = Context.GetCounts2()[index] - Context.GetUsed()[index];
		if (remaining <= 0)
		{
			return false;
		}
		SlotTable table = Context.Subset(length, selected);
		if (table.GetFreeCount() == 0)
		{
			return false;
		}
		IndexCollection previous = null;
		// The search state's permutation and fields are switched to the selected pieces for the
		// run and restored afterwards, so the shared state is as before.
		if (table.GetSearchState() != null)
		{
			previous = table.GetSearchState().GetPermutation();
			table.GetSearchState().SetPermutation(selected);
			table.GetSearchState().RightSlots = table.GetOwners();
			table.GetSearchState().ItemCount = length;
		}
		solver.State = table;
		solver.SetState(GetState());
		solver.Run();
		if (table.GetSearchState() != null)
		{
			table.GetSearchState().SetPermutation(previous);
			table.GetSearchState().RightSlots = null;
		}
		// On abort it returns before any piece is reassigned.
		if (TryUpdate())
		{
			return false;
		}
		table.Reindex();
		// Keeps at most remaining bars of this length, dropping the extra ones the solver found.
		if (table.GetSlotCount() > remaining)
		{
			table.RemoveLastSlots(table.GetSlotCount() - remaining);
		}
		for (int bar = 0; bar < table.GetSlotCount(); bar++)
		{
			// Each kept bar gets a new bar of exactly this length; pieces map back through
			// selected and keep their lower and upper flags.
			int target = Context.AllocateExact(length);
			IndexCollection linked = table.GetLinkedSlots(bar);
			for (int k = 0; k < linked.GetCount(); k++)
			{
				int piece = linked[k];
				Context.AssignWithFlags(selected[piece], target, table.GetLowerFlags()[piece], table.GetUpperFlags()[piece]);
			}
		}
		return true;
	}

	protected override void Execute()
	{
		// With fewer than two bars, or none below average, it returns at once without
		// RestoreState.
		if (Context.GetSlotCount() < 2 || ReleaseSparseBars() == 0)
		{
			return;
		}
		for (int index = 0; index < Context.GetKeys().GetCount() && Context.GetFreeCount() > 0; index++)
		{
			CutLength(index);
			if (TryUpdate())
			{
				break;
			}
		}
		if (!TryUpdate() && Context.IsSatisfied())
		{
			Context.SaveState();
		}
		Context.RestoreState();
	}
}
