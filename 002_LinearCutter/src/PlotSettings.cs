/*
 * Holds plot display settings on top of a rectangle size: two offsets, an integer precision, grid
 * and label flags, and a title and caption. OnReadStarted and OnWriteStarted extend the base read
 * and write hooks with five keyed values, and each key is the same in both methods. Title and
 * Caption are not among those five, but CopyFrom copies them with everything else.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public class PlotSettings : RectangleSize
{
    public double OffsetX;

    public double OffsetY;

    /// <summary>
    /// Starts at 1 and is only changed by SetPrecision, OnReadStarted or CopyFrom.
    /// </summary>
    private int precision = 1;

    private bool showGrid = true;

    private bool showLabels = true;

    public string Title = string.Empty;

    public string Caption = string.Empty;

    public PlotSettings() : base()
    {
    }

    // reads

    protected override void OnReadStarted()
    {
        base.OnReadStarted();
        // The base hook runs first, then the extra values are read under the same keys
        // OnWriteStarted writes.
        precision = ReadInt(StringResolver.Resolve(-605684529));
        showGrid = ReadBool(StringResolver.Resolve(-605712869));
        // This is the only read given an explicit fallback, true, which matches the field's
        // initial value.
        showLabels = ReadBool(StringResolver.Resolve(-605712882), true);
        OffsetX = ReadDouble(StringResolver.Resolve(-605712834));
        OffsetY = ReadDouble(StringResolver.Resolve(-605712851));
    }

    // saves

    protected override void OnWriteStarted()
    {
        base.OnWriteStarted();
        WriteInt(StringResolver.Resolve(-605684529), precision);
        WriteBool(StringResolver.Resolve(-605712869), showGrid);
        WriteBool(StringResolver.Resolve(-605712882), showLabels);
        WriteDouble(StringResolver.Resolve(-605712834), OffsetX);
        WriteDouble(StringResolver.Resolve(-605712851), OffsetY);
    }

    // copies

    public virtual void CopyFrom(PlotSettings source)
    {
        // Copies the base name, size and tag, then every field of this class, including Title and
        // Caption, which are not saved.
        SetName(source.GetName());
        SetWidth(source.GetWidth());
        SetHeight(source.GetHeight());
        precision = source.GetPrecision();
        showGrid = source.GetShowGrid();
        showLabels = source.GetShowLabels();
        Caption = source.Caption;
        Title = source.Title;
        OffsetX = source.OffsetX;
        OffsetY = source.OffsetY;
        SetTag(source.GetTag());
    }

    public int GetPrecision()
    {
        return precision;
    }

    public void SetPrecision(int value)
    {
        precision = value;
    }

    public bool GetShowGrid()
    {
        return showGrid;
    }

    public void SetShowGrid(bool value)
    {
        showGrid = value;
    }

    public bool GetShowLabels()
    {
        return showLabels;
    }

    public void SetShowLabels(bool value)
    {
        showLabels = value;
    }
}
