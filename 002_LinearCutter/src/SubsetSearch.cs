/// <summary>
/// SubsetSearch fills groups by solving a subset problem over slot weights with a solver from
/// MatrixOrdering. Each solve that beats its threshold allocates a group and assigns the chosen
/// slots to it. BuildGroupStarts splits the weight list into runs of equal adjacent values. The
/// bounded mode tries combinations of those runs to fill one group exactly, falling back to a
/// cached solve. The unbounded mode keeps solving over the free slots while any remain.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SubsetSearch : SearchBase
{
	private CountingCache cache;
	public bool UseBoundedSearch;
	private IndexCollection weights = new IndexCollection();
	private IndexCollection slotIndexes = new IndexCollection();
	private IndexCollection groupStarts = new IndexCollection();

	public SubsetSearch()
	{
	}

	/// <summary>
	/// Follows the free list from GetFirstFree. weights and slotIndexes stay parallel, so solver
	/// item i refers to slot slotIndexes[i].
	/// </summary>
	private void CollectFreeSlots()
	{
		weights.SetCount(0);
		slotIndexes.SetCount(0);
		int restoreStack = State.GetFirstFree();
		
		while (restoreStack != -1)
		{
			weights.Add(State.GetWeights()[restoreStack]);
			slotIndexes.Add(restoreStack);
			restoreStack = State.FindNextFree(restoreStack);
		}
	}

	/// <summary>
	/// Each chosen run adds every slot from its start while the weight stays equal.
	/// </summary>
	private void CollectGroups(IndexCollection xs)
	{
		weights.SetCount(0);
		slotIndexes.SetCount(0);
		for (int i = 0; i < xs.GetCount(); i++)
		{
			int groupBegin = groupStarts[xs[i]];
			int matGroupId = State.GetWeights()[groupBegin];
			for (; groupBegin < State.GetTotalSlots(); groupBegin++)
			{
				int c = State.GetWeights()[groupBegin];
				if (c != matGroupId)
				{
					break;
				}

				weights.Add(c);
				slotIndexes.Add(groupBegin);
			}
		}
	}

	private void BuildGroupStarts()
	{
		groupStarts.SetCount(0);
		int lastGroupId = -1;
		// Weights [5, 5, 3, 3, 3, 2] give run starts [0, 2, 5].
		for (int i = 0; i < State.GetWeights().GetCount(); i++)
		{
			if (State.GetWeights()[i] != lastGroupId)
			{
				groupStarts.Add(i);
				lastGroupId = State.GetWeights()[i];
			}
		}
	}

	/// <summary>
	/// A threshold of 0 collects the free slots first. A positive threshold reuses the weights
	/// already collected and clears all assignments before storing a better result.
	/// </summary>
	private void SolveOnce(int groupMatUtilCounter)
	{
		if (groupMatUtilCounter == 0)
		{
			CollectFreeSlots();
		}

		// The cache is passed as the heuristic. The third argument is true only when no cache was
		// built.
		SearchSolverBase st = MatrixOrdering.CreateSolver(weights, State.GetCapacity(), cache == null);
		st.Tolerance = State.GetMaxGap();
		st.Heuristic = cache;
		st.Solve();
		if (st.GetBestValue() > groupMatUtilCounter)
		{
			if (groupMatUtilCounter > 0)
			{
				State.ClearAll();
			}

			int cni = State.Allocate(0);
			for (int i = 0; i < st.GetItemCount(); i++)
			{
				if (st[i])
				{
					State.Assign(slotIndexes[i], cni);
				}
			}
		}
	}

	private void CreateCache()
	{
		cache = new CountingCache();
		cache.SetWeights(State.GetWeights());
		cache.ItemCount = State.GetCapacity();
		cache.MaxEntries = State.GetBlockSize();
		cache.MaxFillRatio = State.GetThreshold();
		cache.LeftSlots = State.GetOwners();
		cache.SetPermutation(slotIndexes);
	}

	private void SolveAll()
	{
		if (State.GetBlockSize() > 0)
		{
			CreateCache();
		}

		while (State.GetFreeCount() > 0)
		{
			SolveOnce(0);
		}
	}

	/// <summary>
	/// Adds run indexes in increasing order, so each set of groupMatUtilCounter runs is tried once.
	/// For example, 12 runs at depth 3 give 220 sets. Success means group 0 is filled to exactly
	/// the capacity.
	/// </summary>
	private bool TryCombinations(int groupMatUtilCounter, int xStart, IndexCollection xs)
	{
		if (groupMatUtilCounter == 0)
		{
			CollectGroups(xs);
			SolveOnce(((State.GetSlotCount() > 0) ? State.GetCounts()[0] : 1));
			return State.GetSlotCount() > 0 && State.GetCounts()[0] == State.GetCapacity();
		}

		for (int i = xStart; i < groupStarts.GetCount(); i++)
		{
			xs.Add(i);
			if (TryCombinations(groupMatUtilCounter - 1, i + 1, xs))
			{
				return true;
			}

			xs.SetCount(xs.GetCount() - 1);
		}
		return false;
	}

	private void SolveBounded()
	{
		if (State.GetBlockSize() == 0 || State.GetBlockSize() >= groupStarts.GetCount())
		{
			SolveOnce(0);
			return;
		}

		IndexCollection xs = new IndexCollection();
		xs.EnsureCapacity(State.GetBlockSize());
		int matUtilCounter;
		// Fewer runs allow deeper combinations: below 10 runs, 4; below 15, 3; below 20, 2; below
		// 30, 1; otherwise 0. The result is also capped by the block size.
		if (groupStarts.GetCount() < 10)
		{
			matUtilCounter = 4;
		}
		else
		if (groupStarts.GetCount() < 15)
		{
			matUtilCounter = 3;
		}
		else
		if (groupStarts.GetCount() < 20)
		{
			matUtilCounter = 2;
		}
		else
		if (groupStarts.GetCount() < 30)
		{
			matUtilCounter = 1;
		}
		else
		{
			matUtilCounter = 0;
		}

		matUtilCounter = System.Math.Min(matUtilCounter, State.GetBlockSize());
		if (TryCombinations(matUtilCounter, 0, xs))
		{
			return;
		}

		// Without an exact fill, a cached solve must beat group 0's current count to replace it.
		CreateCache();
		SolveOnce(State.GetCounts()[0]);
	}

	protected override void Evaluate()
	{
		canContinue = false;
		weights.EnsureCapacity(State.GetTotalSlots());
		slotIndexes.EnsureCapacity(State.GetTotalSlots());
		weights.SetCount(0);
		slotIndexes.SetCount(0);
		cache = null;
		BuildGroupStarts();
		if (UseBoundedSearch)
		{
			SolveBounded();
		}
		else
		{
			SolveAll();
		}
	}
}
