// The optimisation engine (ScheduleSolver -> Builder -> GroupwiseCutter -> SolverBase2.Solve ...) driven the way
// CPaintJob.Run and OptimizationRun.Solve drive it: the licence's demo limits, the chart document's settings,
// the stock through TryAddCount, the parts through TryAddSingle, then Execute and the plan read back.
using System.Collections.Generic;
using Xunit;

public class EngineTests
{
	sealed class Cut
	{
		public double X;
		public double Length;
		public string Label;
	}

	sealed class Plan
	{
		public string Error;
		public Dictionary<int, List<Cut>> Bars = new Dictionary<int, List<Cut>>();
		public List<string> Uncut = new List<string>();
	}

	// CPaintJob.Run: the licence sets the limits, the chart document is the engine's config
	static ScheduleSolver NewEngine(double kerf, double trimStart, double trimEnd, bool allPartsCut)
	{
		StringOption licence = new StringOption(false);
		// Activate's result is ignored. Only the demo limits read afterwards matter here.
		licence.Activate();
		ScheduleSolver engine = new ScheduleSolver();
		engine.SetMaxPairs(licence.DemoTimeLimit);
		engine.SetMaxCount(licence.DemoUseLimit);
		engine.SetConfig(new ChartDocument());
		engine.Reset();
		// OptimizationRun.RestoreSettings
		ChartDocument config = engine.GetConfig();
		config.SetOffset(kerf);
		config.SetScaleFactor(0.0);
		config.SetLegendPosition(BoundMode.Free);
		// AutoScale carries "all parts must be cut": false leaves parts uncut, true turns a
		// shortage into an error.
		config.SetAutoScale(allPartsCut);
		config.SetMarginLeft(trimStart);
		config.SetMarginRight(trimEnd);
		config.SetAlignment(ChartKind.Linear);
		config.SetMode(11);
		return engine;
	}

	// OptimizationRun.AddRowGroup / AddColumnGroup, Execute, then the plan as CollectColumnSlots reads it
	static Plan Solve(ScheduleSolver engine, double[] stock, int[] stockCounts, double[] parts, int[] partCounts)
	{
		for (int i = 0; i < stock.Length; i++)
		{
			// Each stock length is added once with its count. Parts below are added once per copy.
			Assert.True(engine.TryAddCount(stock[i], 1, stockCounts[i], i.ToString(), 0));
		}
		for (int i = 0; i < parts.Length; i++)
		{
			for (int copy = 0; copy < partCounts[i]; copy++)
			{
				Assert.True(engine.TryAddSingle(parts[i], 1, 0, 0, "P" + i, string.Empty, string.Empty));
			}
		}
		Plan plan = new Plan();
		plan.Error = engine.Execute(true);
		for (int position = 0; position < engine.GetForwardMap().GetCount(); position++)
		{
			int bar;
			double length, start, end, x;
			string label;
			bool mirrored, showLabel;
			// False means the part was not placed, but its label is still filled in for the uncut
			// list.
			if (engine.TryGetEntryDetail(engine.GetForwardMap()[position], out bar, out length, out start, out end, out x, out label, out mirrored, out showLabel))
			{
				if (!plan.Bars.ContainsKey(bar))
				{
					plan.Bars[bar] = new List<Cut>();
				}
				plan.Bars[bar].Add(new Cut { X = x, Length = length, Label = label });
			}
			else
			{
				plan.Uncut.Add(label);
			}
		}
		return plan;
	}

	// every cut of a bar starts after the trim and a kerf behind the previous one and ends before the end trim
	static void AssertFits(ScheduleSolver engine, Plan plan, double kerf, double trimStart, double trimEnd)
	{
		foreach (KeyValuePair<int, List<Cut>> bar in plan.Bars)
		{
			Assert.True(engine.GetDimensions()[bar.Key].IsMovable());
			List<Cut> cuts = bar.Value;
			cuts.Sort((a, b) => a.X.CompareTo(b.X));
			// Starting one kerf before the trim lets the first cut begin exactly at trimStart.
			double end = trimStart - kerf;
			foreach (Cut cut in cuts)
			{
				// 1e-6 absorbs floating-point error in the positions.
				Assert.True(cut.X >= end + kerf - 1e-6);
				end = cut.X + cut.Length;
			}
			Assert.True(end <= engine.GetDimensions()[bar.Key].GetWidth() - trimEnd + 1e-6);
		}
	}

	static int CountCuts(Plan plan, string label)
	{
		int count = 0;
		foreach (List<Cut> cuts in plan.Bars.Values)
		{
			count += cuts.FindAll(cut => cut.Label == label).Count;
		}
		return count;
	}

	[Fact]
	public void PlanCutsEveryPartOnTheFewestBars()
	{
		// 500 + 300 + 200 and 400 + 400 + 200 fill two bars of 1000; taking the longest part first needs three
		ScheduleSolver engine = NewEngine(0.0, 0.0, 0.0, true);
		Plan plan = Solve(engine, new double[] { 1000.0 }, new int[] { 5 }, new double[] { 500.0, 400.0, 300.0, 200.0 }, new int[] { 1, 2, 1, 2 });

		Assert.Equal(string.Empty, plan.Error);
		Assert.Equal(2, plan.Bars.Count);
		Assert.Equal(2, engine.GetSize());
		Assert.Empty(plan.Uncut);
		Assert.Equal(1, CountCuts(plan, "P0"));
		Assert.Equal(2, CountCuts(plan, "P1"));
		Assert.Equal(1, CountCuts(plan, "P2"));
		Assert.Equal(2, CountCuts(plan, "P3"));
		AssertFits(engine, plan, 0.0, 0.0, 0.0);
	}

	[Fact]
	public void KerfAndTrimsCountOnEveryBar()
	{
		// 5 + 490 + 10 + 490 + 5 = 1000: both parts on one bar, the second one kerf behind the first
		ScheduleSolver engine = NewEngine(10.0, 5.0, 5.0, true);
		Plan plan = Solve(engine, new double[] { 1000.0 }, new int[] { 5 }, new double[] { 490.0 }, new int[] { 2 });
		Assert.Equal(string.Empty, plan.Error);
		Assert.Single(plan.Bars);
		List<double> starts = plan.Bars[0].ConvertAll(cut => cut.X);
		starts.Sort();
		Assert.Equal(new double[] { 5.0, 505.0 }, starts);
		AssertFits(engine, plan, 10.0, 5.0, 5.0);

		// one more on each part no longer fits
		engine = NewEngine(10.0, 5.0, 5.0, true);
		// 5 + 491 + 10 + 491 + 5 = 1002 > 1000, so the second part needs a bar of its own.
		plan = Solve(engine, new double[] { 1000.0 }, new int[] { 5 }, new double[] { 491.0 }, new int[] { 2 });
		Assert.Equal(string.Empty, plan.Error);
		Assert.Equal(2, plan.Bars.Count);
		AssertFits(engine, plan, 10.0, 5.0, 5.0);
	}

	[Fact]
	public void PartsStayUncutWhenTheStockRunsOut()
	{
		ScheduleSolver engine = NewEngine(0.0, 0.0, 0.0, false);
		// One 1000 bar holds two 400 parts (800). The third copy is left in the uncut list.
		Plan plan = Solve(engine, new double[] { 1000.0 }, new int[] { 1 }, new double[] { 400.0 }, new int[] { 3 });

		Assert.Equal(string.Empty, plan.Error);
		Assert.Equal(2, CountCuts(plan, "P0"));
		Assert.Equal(new string[] { "P0" }, plan.Uncut.ToArray());
		AssertFits(engine, plan, 0.0, 0.0, 0.0);
	}

	[Fact]
	public void NoPlanWhenAllPartsMustBeCutAndTheStockRunsOut()
	{
		ScheduleSolver engine = NewEngine(0.0, 0.0, 0.0, true);
		// The same input with every part required gives an error and leaves no entries at all.
		Plan plan = Solve(engine, new double[] { 1000.0 }, new int[] { 1 }, new double[] { 400.0 }, new int[] { 3 });

		Assert.NotEqual(string.Empty, plan.Error);
		Assert.Equal(0, engine.GetEntries().GetCount());
	}

	[Fact]
	public void CancelStopsTheRun()
	{
		// OptimizationRun hands its ReportCalcState to the engine; the export dialog's cancel sets the flag it reports
		ScheduleSolver engine = NewEngine(3.0, 5.0, 5.0, true);
		int calls = 0;
		// The flag is set on the first report, so the run stops at the first check.
		engine.CalcStateCallback = (ref bool aborted) => { calls++; aborted = true; };
		// The job is large enough for the engine to report its state at least once before
		// finishing.
		Plan plan = Solve(engine, new double[] { 6000.0, 5000.0 }, new int[] { 200, 100 },
			new double[] { 2500.0, 1800.0, 1200.0, 700.0, 430.0, 2950.0, 1640.0 }, new int[] { 30, 25, 40, 35, 20, 15, 30 });

		Assert.True(calls > 0);
		Assert.Equal(StringResolver.Resolve(-605689640), plan.Error);
		Assert.Empty(plan.Bars);
	}
}
