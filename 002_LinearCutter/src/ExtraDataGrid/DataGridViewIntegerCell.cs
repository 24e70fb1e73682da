using System;
using System.Windows.Forms;

namespace ExtraDataGrid
{
	// The cell of IntegerColumn: edited in a NumericEditingControl, which lets through
	// only digits and minus signs.
	public sealed class DataGridViewIntegerCell : DataGridViewTextBoxCell
	{
		public DataGridViewIntegerCell()
		{
		}

		public override Type EditType
		{
			get
			{
				return typeof(NumericEditingControl);
			}
		}
	}
}
