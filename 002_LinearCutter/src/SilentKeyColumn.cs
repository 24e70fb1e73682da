/*
 * DataGrid text column whose constructor attaches an empty KeyPress handler to its TextBox.
 */
using System.Windows.Forms;

public sealed class SilentKeyColumn : DataGridTextBoxColumn
{
	public SilentKeyColumn()
	{
		TextBox.KeyPress += delegate
		{
		};
	}
}
