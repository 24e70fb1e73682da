/*
 * Turns real-valued part and container sizes into an integer grid for a cutting solver. Before the
 * run, AdjustPrecision snaps sizes to a decimal grid, lowering DecimalDigits while the computation
 * fails, and derives UnitScale and tolerance. RunSolver then normalizes parts, sorts containers,
 * takes the largest as the current item, rescales if needed, builds integer PlacedParts and hides
 * parts that few containers can hold. After placement the parts' marked flags are copied back to
 * the items. Subclasses feed extra grid values through BeginExtraValues and NextExtraValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public class CutSolverBase : SolverBase2
{
	protected int ScaledLength;
	protected double UnitScale;
	protected RotatableRect[] PlacedParts;
	protected int ReservedCount;
	protected BitArray FlipFlags;
	protected int LeftMargin;
	protected int RightMargin;
	public int DecimalDigits = 3;
	private sealed class PriorityComparer : IComparer<LayoutItem>
	{
		/// <summary>
		/// Non-visible items come first, then width, height and id, each descending:
		/// Math.Sign(second - first) is positive when second is larger, which puts first after it.
		/// </summary>
		public int Compare(LayoutItem x, LayoutItem y)
		{
			LabeledArc first = (LabeledArc)x;
			LabeledArc second = (LabeledArc)y;
			if (first.IsVisible() != second.IsVisible())
			{
				if (!first.IsVisible())
				{
					return -1;
				}
				return 1;
			}
			int result = Math.Sign(second.GetWidth() - first.GetWidth());
			if (result == 0)
			{
				result = Math.Sign(second.GetHeight() - first.GetHeight());
				if (result == 0)
				{
					result = Math.Sign(second.GetId() - first.GetId());
				}
			}
			return result;
		}
	}
	private void NormalizeItems()
	{
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[i];
			item.SetLocked2(false);
			// Visible items taller than wide are turned via SwapAngles; FlipFlags then records,
			// per sorted position, whether each item ended up swapped.
			if (item.GetHeight() > item.GetWidth() && item.IsVisible())
			{
				item.SwapAngles();
			}
		}
		GetSolutionSet().SortWith(new PriorityComparer());
		FlipFlags = new BitArray(GetSolutionSet().GetCount());
		for (int j = 0; j < GetSolutionSet().GetCount(); j++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[j];
			FlipFlags[j] = item.IsSwapped();
		}
	}
	private void PrepareContainers()
	{
		GetContainers().SortByMagnitude(true);
	}
	protected bool SnapToGrid(double scale, ref double value, out int units)
	{
		// Rounds to the nearest step of 1/scale and writes it back; e.g. scale 1000 turns 12.3456
		// into 12346 units and 12.346. Returns false when the result is not positive, as for
		// 0.0004.
		units = (int)Math.Round(value * scale);
		value = (double)units / scale;
		return value > 0.0;
	}
	private bool TryComputeUnitScale()
	{
		MinimumGcdFinder finder = new MinimumGcdFinder();
		double scale = Math.Pow(10.0, (double)DecimalDigits);
		int units;
		double value;
		if (verticalPadding > 0.0)
		{
			value = verticalPadding;
			if (!SnapToGrid(scale, ref value, out units))
			{
				return false;
			}
			finder.AddValue(units);
		}
		if (horizontalPadding > 0.0)
		{
			value = horizontalPadding;
			if (!SnapToGrid(scale, ref value, out units))
			{
				return false;
			}
			finder.AddValue(units);
		}
		for (int j = 0; j < GetSolutionSet().GetCount(); j++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[j];
			value = item.GetWidth();
			if (!SnapToGrid(scale, ref value, out units))
			{
				return false;
			}
			item.SetWidth(value);
			finder.AddValue(units);
			value = item.GetHeight();
			if (!SnapToGrid(scale, ref value, out units))
			{
				return false;
			}
			item.SetHeight(value);
			finder.AddValue(units);
			if (MathTools.IsValidAngle(item.startAngle))
			{
				// A valid start or end angle adds a unit of 1 and sets isLocked, which later caps
				// UnitScale at 0.001.
				finder.AddValue(1);
				isLocked = true;
			}
			if (MathTools.IsValidAngle(item.endAngle))
			{
				finder.AddValue(1);
				isLocked = true;
			}
		}
		if (CanRotate())
		{
			for (int k = 0; k < GetContainers().GetCount(); k++)
			{
				TreeNode2 container = GetContainers()[k];
				value = container.GetWidth();
				if (!SnapToGrid(scale, ref value, out units))
				{
					return false;
				}
				container.SetWidth(value);
				finder.AddValue(units);
				value = container.GetHeight();
				if (!SnapToGrid(scale, ref value, out units))
				{
					return false;
				}
				container.SetHeight(value);
				finder.AddValue(units);
			}
		}
		BeginExtraValues();
		units = 0;
		while (NextExtraValue(scale, ref units))
		{
			finder.AddValue(units);
		}
		units = finder.FindMinimumGcd();
		// UnitScale is the finder's result in grid units over scale, e.g. 50 at scale 1000 gives
		// 0.05; the attempt fails when the current item's width would exceed 10^7 units.
		UnitScale = (double)units / scale;
		return GetCurrentItem().GetWidth() / UnitScale <= 1E+07;
	}
	protected virtual bool NextExtraValue(double scale, ref int units)
	{
		units = 0;
		return false;
	}
	protected virtual void BeginExtraValues()
	{
	}
	private void AdjustPrecision()
	{
		// Stops at 1 digit even if the computation still fails; tolerance is 0.6 of whatever
		// UnitScale results.
		while (!TryComputeUnitScale() && DecimalDigits > 1)
		{
			DecimalDigits--;
		}
		if (isLocked && UnitScale > 0.001)
		{
			UnitScale = 0.001;
		}
		tolerance = UnitScale * 0.6;
	}
	protected IndexCollection CollectBreakIndices()
	{
		IndexCollection breaks = new IndexCollection();
		double lastWidth = 0.0;
		double lastHeight = 0.0;
		for (int i = 0; i < GetContainers().GetCount(); i++)
		{
			TreeNode2 container = GetContainers()[i];
			// A break marks where a container's size differs from the one before, starting a run
			// of equal-sized neighbours; the first container opens a run unless both its sides are
			// almost zero.
			if (!MathTools.AlmostEquals(container.GetWidth(), lastWidth) || !MathTools.AlmostEquals(container.GetHeight(), lastHeight))
			{
				lastWidth = container.GetWidth();
				lastHeight = container.GetHeight();
				breaks.Add(i);
			}
		}
		return breaks;
	}
	protected override void OnContainerChanged()
	{
		ScaleToLimit();
	}
	protected bool ScaleToLimit()
	{
		double value = GetCurrentItem().GetWidth() / UnitScale;
		// Above 10^7 units an unlocked job fails with an error, while a locked one doubles
		// UnitScale until it fits: width 30000 at 0.001 is 3e7 units, then 1.5e7, then 7.5e6 at
		// 0.004.
		if (value > 1E+07)
		{
			if (!isLocked)
			{
				errorMessage = string.Format(StringResolver.Resolve(-605689630), value);
				return false;
			}
			do
			{
				UnitScale *= 2.0;
				value = GetCurrentItem().GetWidth() / UnitScale;
			}
			while (value > 1E+07);
			tolerance = UnitScale * 0.6;
		}
		ScaledLength = (int)Math.Round(value);
		return true;
	}
	private void BuildPlacedParts()
	{
		PlacedParts = new RotatableRect[GetSolutionSet().GetCount()];
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[i];
			item.SetLocked2(false);
			RotatableRect part = new RotatableRect((int)Math.Round(item.GetWidth() / UnitScale), (int)Math.Round(item.GetHeight() / UnitScale));
			part.SetActive(item.IsVisible());
			part.ScaleX = item.startAngle;
			part.ScaleY = item.endAngle;
			PlacedParts[i] = part;
		}
		// Horizontal padding becomes LeftMargin and vertical padding RightMargin, both in grid
		// units.
		LeftMargin = (int)Math.Round(horizontalPadding / UnitScale);
		RightMargin = (int)Math.Round(verticalPadding / UnitScale);
	}
	private double SumCoveredArea(IndexCollection breaks, double width, double height, bool canRotate)
	{
		double total = 0.0;
		for (int i = 0; i < breaks.GetCount(); i++)
		{
			int start = breaks[i];
			// A run lasts to the next break or the end, e.g. breaks 0,3 over 5 containers give
			// runs of 3 and 2; each run is judged by its first container and adds its area times
			// its length when the part fits, turned only if canRotate.
			int count = ((i < breaks.GetCount() - 1) ? (breaks[i + 1] - start) : (GetContainers().GetCount() - start));
			TreeNode2 container = GetContainers()[start];
			if (container.GetWidth() >= width && container.GetHeight() >= height)
			{
				total += container.GetArea() * (double)count;
			}
			else if (canRotate && container.GetWidth() >= height && container.GetHeight() >= width)
			{
				total += container.GetArea() * (double)count;
			}
		}
		return total;
	}
	private long GetSizeKey(RotatableRect part)
	{
		long key = part.Width;
		// Width goes in the high 32 bits plus height, so 100 by 50 becomes 100 times 2^32 plus 50
		// and equal integer sizes share a key.
		key <<= 32;
		return key + part.Height;
	}
	private void CountSizes(IndexCollection breaks, Dictionary<long, int> counts, Dictionary<long, double> areas, out double minArea)
	{
		minArea = 0.0;
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			RotatableRect part = PlacedParts[i];
			long key = GetSizeKey(part);
			int count;
			if (counts.TryGetValue(key, out count))
			{
				count++;
				counts[key] = count;
				continue;
			}
			counts.Add(key, 1);
			LabeledArc item = (LabeledArc)GetSolutionSet()[i];
			// Covered area is computed once per distinct size; minArea tracks the smallest, with 0
			// meaning none yet.
			double area = SumCoveredArea(breaks, item.GetWidth(), item.GetHeight(), item.IsVisible());
			areas.Add(key, area);
			if (minArea == 0.0 || minArea > area)
			{
				minArea = area;
			}
		}
	}
	private void MarkHiddenParts()
	{
		IndexCollection breaks = CollectBreakIndices();
		if (breaks.GetCount() <= 1)
		{
			return;
		}
		Dictionary<long, int> counts = new Dictionary<long, int>();
		Dictionary<long, double> areas = new Dictionary<long, double>();
		double threshold;
		CountSizes(breaks, counts, areas, out threshold);
		// Parts covered by under 1.2 times the smallest area are hidden, e.g. smallest 1000 gives
		// 1200, so 1100 is hidden and 1500 is not.
		threshold *= 1.2;
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			long key = GetSizeKey(PlacedParts[i]);
			double area = areas[key];
			PlacedParts[i].IsHidden = area < threshold;
		}
	}
	protected void ApplyPlacedFlags()
	{
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[i];
			item.SetLocked2(PlacedParts[i].IsMarked);
		}
	}
	protected override void OnBeforeRun()
	{
		AdjustPrecision();
	}
	protected override void OnAfterPlacement()
	{
		ApplyPlacedFlags();
	}
	protected override bool RunSolver()
	{
		NormalizeItems();
		GetContainers().ResetItems();
		PrepareContainers();
		// ScaleToLimit takes ScaledLength from this container's width, and its failure aborts the
		// run.
		currentItem = GetContainers()[GetContainers().FindLargestIndex(false)];
		if (!ScaleToLimit())
		{
			return false;
		}
		BuildPlacedParts();
		MarkHiddenParts();
		return true;
	}
	protected virtual void FinalizeParts()
	{
		for (int i = 0; i < PlacedParts.Length; i++)
		{
			PlacedParts[i].Reset();
		}
		offsetCount = PlacedParts.Length;
	}
	protected override void PrepareSolution()
	{
		if (!allowsOverlap)
		{
			if (GetCurrentItem() != null)
			{
				// Without a current item the profile gets a zero width and height.
				evaluator = new BandedProfile(GetSolutionSet(), GetContainers(), GetCurrentItem().GetWidth(), GetCurrentItem().GetHeight(), UnitScale);
			}
			else
			{
				evaluator = new BandedProfile(GetSolutionSet(), GetContainers(), 0.0, 0.0, UnitScale);
			}
		}
	}
	public int CountUnplaced()
	{
		int count = 0;
		for (int i = 0; i < PlacedParts.Length; i++)
		{
			if (!PlacedParts[i].IsMarked)
			{
				count++;
			}
		}
		return count;
	}
	public double GetUnitScale()
	{
		return UnitScale;
	}
}
