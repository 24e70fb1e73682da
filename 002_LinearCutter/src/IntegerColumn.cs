using System;
using System.Windows.Forms;

/// <summary>
/// A grid text column whose cells are integer cells by default.
/// </summary>
public sealed class IntegerColumn : DataGridViewTextBoxColumn
{
    public IntegerColumn()
    {
        this.CellTemplate = new ExtraDataGrid.DataGridViewIntegerCell();
    }

    /// <summary>
    /// Gets or sets the cell template.
    /// </summary>
    public override DataGridViewCell CellTemplate
    {
        get
        {
            return base.CellTemplate;
        }
        set
        {
            // A null template passes, and so does a cell whose runtime type is the integer cell
            // type or one of its base classes; any other type throws.
            if ((value != null) && !value.GetType().IsAssignableFrom(typeof(ExtraDataGrid.DataGridViewIntegerCell)))
            {
                throw new InvalidCastException(StringResolver.Resolve(-605684345));
            }
            base.CellTemplate = value;
        }
    }
}
