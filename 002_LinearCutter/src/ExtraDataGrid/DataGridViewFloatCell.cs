using System;
using System.Windows.Forms;

namespace ExtraDataGrid
{
	// The cell of FloatColumn: edited in a FilteredEditingControl, which lets through
	// only the keys InputValidator accepts for a number (decimal, fraction, feet and inches).
	public sealed class DataGridViewFloatCell : DataGridViewTextBoxCell
	{
		public DataGridViewFloatCell()
		{
		}

		public override Type EditType
		{
			get
			{
				return typeof(FilteredEditingControl);
			}
		}
	}
}
