/*
 * Grid column of text cells that installs DataGridViewFloatCell as its template and holds a
 * min/max range, defaulting to ±1e10, through plain getters and setters.
 */
using ExtraDataGrid;
using System;
using System.Windows.Forms;

public sealed class FloatColumn : DataGridViewTextBoxColumn
{
	private double minValue = -10000000000.0;

	private double maxValue = 10000000000.0;

	public FloatColumn()
	{
		CellTemplate = new DataGridViewFloatCell();
	}

	public override DataGridViewCell CellTemplate
	{
		get
		{
			return base.CellTemplate;
		}
		set
		{
			// A null template is accepted; any other value whose type fails the IsAssignableFrom
			// test throws InvalidCastException.
			if (value != null && !value.GetType().IsAssignableFrom(typeof(DataGridViewFloatCell)))
			{
				throw new InvalidCastException(StringResolver.Resolve(-605684227));
			}
			base.CellTemplate = value;
		}
	}

	public double GetMinValue()
	{
		return minValue;
	}

	public void SetMinValue(double Value)
	{
		minValue = Value;
	}

	public double GetMaxValue()
	{
		return maxValue;
	}

	public void SetMaxValue(double Value)
	{
		maxValue = Value;
	}
}
