/*
 * Builds a cut sequence from the free RotatableRect items by turning them into key arrays for a
 * solver. BuildResult calls BuildSequence, which fills the keys, copies the builder's settings
 * into a SolverConfig and runs it, then marks the returned sections. The solver class,
 * PartitionBalancer or Optimizer, follows GetIsActive and is rebuilt in OnActiveChanged, which the
 * constructor calls once.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class SequenceBuilder : ProcessorBase
{
	private BitArray activeFlags;
	private BitArray hiddenFlags;
	private SolverConfig config;
	private Optimizer optimizer;
	private sealed class SolverConfig : ThrottledUpdater
	{
		private Optimizer solver;
		public int Variant;
		public IndexCollection FirstKeys;
		public IndexCollection SecondKeys;
		public IndexCollection IndexMap;
		public BitArray UsedFlags;
		public BitArray MirroredFlags;
		public string ErrorMessage = string.Empty;
		public int LowerBound;
		public int UpperBound;
		public bool AllowRotation = true;
		public bool AllowMirror;
		public bool AllowFlip = true;
		public bool AllowSwap = true;
		public int MaxDepth = 2147483647;
		public int MaxNodes = 2147483647;
		public bool UseExtended;
		public bool PreferDense;
		public int PassLimit;
		public double GrowthFactor = 1.1;
		public bool UseBounds = true;
		public bool ReverseOrder;
		public bool SkipOrdering;
		public ItemEvaluator Progress;
		public SolverConfig(bool extended)
		{
			if (extended)
			{
				solver = new PartitionBalancer();
			}
			else
			{
				solver = new Optimizer();
			}
		}
		/// <summary>
		/// Copies every setting onto the solver before Configure runs; an exception from Configure
		/// is kept as ErrorMessage rather than thrown here.
		/// </summary>
		private void Apply()
		{
			solver.WidthValues = FirstKeys;
			solver.HeightValues = SecondKeys;
			solver.ItemCodes = IndexMap;
			solver.ValidFlags = UsedFlags;
			solver.PinnedFlags = MirroredFlags;
			solver.Tolerance = Variant;
			solver.SetSearchDepth(MaxDepth);
			solver.MaxValue = MaxNodes;
			solver.SetFlagEnabled(PreferDense);
			solver.Budget = PassLimit;
			solver.SetPenaltyFactor(GrowthFactor);
			solver.IsEnabled = UseBounds;
			solver.IsAligned = ReverseOrder;
			solver.IsBounded = SkipOrdering;
			solver.SetState(GetState());
			solver.Options = Progress;
			try
			{
				solver.Configure(LowerBound, UpperBound, AllowFlip, AllowSwap, AllowRotation, AllowMirror);
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.Message;
			}
		}

		public void Run()
		{
			// Clearing first keeps an earlier failure from resurfacing; a stored failure is
			// rethrown as a plain Exception carrying only the message, so one with an empty
			// message is not rethrown.
			ErrorMessage = string.Empty;
			Apply();
			if (!string.IsNullOrEmpty(ErrorMessage))
			{
				throw new Exception(ErrorMessage);
			}
		}
		public CutSequence GetResult()
		{
			return solver.GetResult();
		}
	}
	public SequenceBuilder()
	{
		OnActiveChanged();
	}
	private bool BuildKeys()
	{
		int freeCount = GetFreeCount();
		if (freeCount == 0)
		{
			return false;
		}
		int total = Items.Length;
		// Each free item takes two slots: the first half holds width then height with its own
		// index, and the second half holds them swapped with -1 - index marking the rotated copy.
		// E.g. free items 0 and 2 give groupIndexes 0, 2, -1, -3.
		rowKeys.SetCount(freeCount * 2);
		colKeys.SetCount(rowKeys.GetCount());
		groupIndexes.SetCount(rowKeys.GetCount());
		// activeFlags and hiddenFlags are indexed by item, not by slot; the rotated half of
		// hiddenFlags starts at total, the full item count.
		activeFlags = new BitArray(total, defaultValue: false);
		hiddenFlags = new BitArray(total * 2, defaultValue: false);
		int count = 0;
		for (int i = 0; i < Items.Length; i++)
		{
			if (IsFree(i))
			{
				RotatableRect item = Items[i];
				rowKeys[count] = item.Width;
				colKeys[count] = item.Height;
				groupIndexes[count] = i;
				activeFlags[i] = item.IsActive();
				hiddenFlags[i] = item.IsHidden;
				count++;
			}
		}
		for (int i = 0; i < Items.Length; i++)
		{
			if (IsFree(i))
			{
				RotatableRect item = Items[i];
				rowKeys[count] = item.Height;
				colKeys[count] = item.Width;
				hiddenFlags[total + i] = item.IsHidden;
				groupIndexes[count] = -1 - i;
				count++;
			}
		}
		// When all hidden bits agree the array is replaced with null.
		if (MathTools.AllBitsEqual(hiddenFlags))
		{
			hiddenFlags = null;
		}
		return true;
	}
	protected override void OnActiveChanged()
	{
		config = new SolverConfig(GetIsActive());
		if (GetIsActive())
		{
			optimizer = new PartitionBalancer();
		}
		else
		{
			optimizer = new Optimizer();
		}
	}
	private void Configure(SolverConfig target, int lowerBound, int upperBound, bool allowRotation, bool allowMirror)
	{
		target.LowerBound = lowerBound;
		target.UpperBound = upperBound;
		target.AllowRotation = allowRotation;
		target.AllowMirror = allowMirror;
		// AllowFlip takes GetAllowSwap, AllowSwap takes GetAllowMove and SkipOrdering takes
		// IsVisible.
		target.AllowFlip = GetAllowSwap();
		target.AllowSwap = GetAllowMove();
		target.Variant = SpanCount;
		target.SecondKeys = colKeys;
		target.FirstKeys = rowKeys;
		target.IndexMap = groupIndexes;
		target.UsedFlags = activeFlags;
		target.MirroredFlags = hiddenFlags;
		target.MaxDepth = GetMaxDepth();
		target.MaxNodes = GetMaxCost();
		target.UseExtended = GetIsActive();
		target.PreferDense = GetIsLocked();
		target.PassLimit = GetDepthLimit();
		target.GrowthFactor = GetCostFactor();
		target.UseBounds = GetUseHeuristic();
		target.ReverseOrder = ReverseOrder;
		target.SkipOrdering = IsVisible;
		target.SetState(GetState());
		target.Progress = Settings;
		target.Run();
	}
	private CutSequence BuildSequence(int start, int end, bool skipCheck, bool dirty)
	{
		// No free items means no keys and a null result, which BuildResult reports as false.
		if (BuildKeys())
		{
			Configure(config, start, end, skipCheck, dirty);
			return config.GetResult();
		}
		return null;
	}
	protected override bool BuildResult()
	{
		sections = BuildSequence(StartIndex, EndIndex, GetSkipCheck(), GetDirty());
		if (sections != null)
		{
			MarkSections(GetSections(), true);
			return true;
		}
		return false;
	}
}
