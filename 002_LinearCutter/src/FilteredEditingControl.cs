/*
 * Grid text-cell editor that lets a keystroke through only when InputValidator accepts it at the
 * current selection; others are marked handled and dropped.
 */
using System.Windows.Forms;

public sealed class FilteredEditingControl : DataGridViewTextBoxEditingControl
{
	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		int selectionStart = base.SelectionStart;
		int selectionLength = base.SelectionLength;
		if (InputValidator.IsValidTextAt(Text, e.KeyChar, selectionStart, selectionLength))
		{
			base.OnKeyPress(e);
		}
		else
		{
			e.Handled = true;
		}
	}
}
