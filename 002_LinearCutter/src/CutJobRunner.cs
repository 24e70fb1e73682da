/*
 * Runs one cutting job on the shared Context, which is rebuilt and cleared first. With several
 * keys it runs timed stages in order: pruning, then a scheduler and density filter for small
 * problems. Each stage gets the runner's state, and a TryUpdate check after it ends the run early
 * when true. A single key is solved directly from its slot table.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class CutJobRunner : TimedAlgorithm
{
	private WorkerScheduler scheduler;
	private DensityFilter densityFilter;
	private PruningStrategy pruning = new PruningStrategy();
	private void SolveSingle()
	{
		// indexes maps each table position back to a context index, as the assignment loop below
		// reads it.
		int first = Context.GetKeys()[0];
		IndexCollection indexes = new IndexCollection();
		SlotTable table = Context.Subset(first, indexes);
		if (table.GetWeights().GetCount() == 0)
		{
			return;
		}
		SearchBase search;
		if (Context.HasCrossLinks())
		{
			search = new SearchSolver();
		}
		else
		{
			search = new SubsetSearch();
		}
		// The search state's permutation is swapped for indexes and RightSlots pointed at the
		// owners only for the search, then both are restored so the table is left as found.
		IndexCollection previous = null;
		if (table.GetSearchState() != null)
		{
			previous = table.GetSearchState().GetPermutation();
			table.GetSearchState().SetPermutation(indexes);
			table.GetSearchState().RightSlots = table.GetOwners();
		}
		search.State = table;
		search.SetState(GetState());
		search.Run();
		if (table.GetSearchState() != null)
		{
			table.GetSearchState().SetPermutation(previous);
			table.GetSearchState().RightSlots = null;
		}
		// Slots written back are capped by the first entry of GetCounts2, e.g. 5 table slots with
		// a count of 3 allocate 3.
		int slotCount = Math.Min(table.GetSlotCount(), Context.GetCounts2()[0]);
		for (int i = 0; i < slotCount; i++)
		{
			Context.AllocateExact(first);
			IndexCollection linked = table.GetLinkedSlots(i);
			for (int j = 0; j < linked.GetCount(); j++)
			{
				int index = linked[j];
				int target = indexes[index];
				Context.AssignWithFlags(target, i, table.GetLowerFlags()[index], table.GetUpperFlags()[index]);
			}
		}
	}
	protected override void Execute()
	{
		Context.Rebuild();
		Context.ClearAll();
		if (Context.GetKeys().GetCount() > 1)
		{
			pruning.Context = Context;
			pruning.SetState(GetState());
			pruning.RunTimed();
			if (TryUpdate())
			{
				return;
			}
			// size is keys times total slots; e.g. 40 keys by 300 slots gives 12000, which runs
			// the scheduler but skips the density filter, since that needs under 10000.
			int size = Context.GetKeys().GetCount() * Context.GetTotalSlots();
			if (size < 20000 && Context.GetScaleBase() == 0 && Context.GetBlockSize() == 0)
			{
				scheduler = new WorkerScheduler();
				scheduler.Context = Context;
				scheduler.SetState(GetState());
				scheduler.RunTimed();
				if (TryUpdate())
				{
					return;
				}
				if (size < 10000)
				{
					densityFilter = new DensityFilter();
					densityFilter.Context = Context;
					densityFilter.SetState(GetState());
					densityFilter.RunTimed();
				}
			}
		}
		else
		{
			SolveSingle();
		}
		if (!TryUpdate())
		{
			Context.Sort();
		}
	}
}
