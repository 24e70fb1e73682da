/*
 * A strip-cutting solver that adds four step sizes to the base grid computation and, once
 * UnitScale is fixed, converts them and the current item's height into grid units. It allows
 * rotation, so container sizes also shape the grid, and it checks that every item fits some
 * container.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public class StripCutter : Validator
{
	private int extraIndex;
	private double widthStep;
	private double heightStep;
	private double areaStep;
	private double marginStep;
	protected int StripCount;
	protected int WidthSteps;
	protected int HeightSteps;
	protected int AreaSteps;
	protected int MarginSteps;
	protected int ExtraSteps;
	protected void ComputeStripCount()
	{
		StripCount = (int)Math.Round(GetCurrentItem().GetHeight() / (double)UnitScale);
		// scaleFactor is the strip count times the length in grid units, e.g. 200 by 6000 gives
		// 1,200,000.
		scaleFactor = (double)StripCount * (double)ScaledLength;
	}
	private bool HasParts()
	{
		ComputeStripCount();
		if (PlacedParts.Length == 0)
		{
			errorMessage = StringResolver.Resolve(-605689338);
			return false;
		}
		return true;
	}
	protected override bool CanRotate()
	{
		return true;
	}
	protected override void BeginExtraValues()
	{
		extraIndex = 0;
	}
	protected override bool NextExtraValue(double scale, ref int units)
	{
		if (extraIndex == 0)
		{
			// Steps go in the order width, area, height, margin and are snapped in place; a zero
			// step yields 0 units because the snap result is ignored.
			SnapToGrid(scale, ref widthStep, out units);
		}
		else if (extraIndex == 1)
		{
			SnapToGrid(scale, ref areaStep, out units);
		}
		else if (extraIndex == 2)
		{
			SnapToGrid(scale, ref heightStep, out units);
		}
		else
		{
			SnapToGrid(scale, ref marginStep, out units);
		}
		extraIndex++;
		// True for the first three calls only, so the margin step is snapped on the fourth call
		// but the base loop does not add its units.
		return extraIndex <= 3;
	}
	protected override void OnBeforeRun()
	{
		// The base call comes first so steps convert with the final UnitScale, e.g. widthStep 2.5
		// at 0.5 gives 5.
		base.OnBeforeRun();
		WidthSteps = (int)Math.Round(widthStep / (double)UnitScale);
		HeightSteps = (int)Math.Round(heightStep / (double)UnitScale);
		AreaSteps = (int)Math.Round(areaStep / (double)UnitScale);
		MarginSteps = (int)Math.Round(marginStep / (double)UnitScale);
	}
	private bool FitsWithin(double required, double available)
	{
		double difference = available - required;
		if (difference < 0.0)
		{
			// A shortfall under 1e-5 of the available size passes: 100.0005 needed in 100 gives
			// 5e-6; with 0 available the ratio is infinite and fails.
			difference = (0.0 - difference) / available;
			return difference < 1E-05;
		}
		return true;
	}
	protected override bool CheckItemsFit()
	{
		for (int i = 0; i < GetSolutionSet().GetCount(); i++)
		{
			LabeledArc item = (LabeledArc)GetSolutionSet()[i];
			bool found = false;
			for (int j = 0; j < GetContainers().GetCount(); j++)
			{
				TreeNode2 container = GetContainers()[j];
				if (FitsWithin(item.GetWidth(), container.GetWidth()) && FitsWithin(item.GetHeight(), container.GetHeight()))
				{
					found = true;
					break;
				}
				// Only visible items try the rotated fit; the first item fitting nowhere sets an
				// error naming its label.
				if (item.IsVisible() && FitsWithin(item.GetWidth(), container.GetHeight()) && FitsWithin(item.GetHeight(), container.GetWidth()))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				errorMessage = string.Format(StringResolver.Resolve(-605689297), item.GetLabelText());
				return false;
			}
		}
		return true;
	}
	public double GetWidthStep()
	{
		return widthStep;
	}
	public void SetWidthStep(double value)
	{
		widthStep = value;
	}
	public double GetHeightStep()
	{
		return heightStep;
	}
	public void SetHeightStep(double value)
	{
		heightStep = value;
	}
	public double GetAreaStep()
	{
		return areaStep;
	}
	public void SetAreaStep(double value)
	{
		areaStep = value;
	}
	public double GetMarginStep()
	{
		return marginStep;
	}
	public void SetMarginStep(double value)
	{
		marginStep = value;
	}
}
