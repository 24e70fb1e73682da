/// <summary>
/// Adds one integer to the persisted plot settings. It is read and written under the same resolved
/// key after the base hooks run, so one write followed by a read returns the same value.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SavedStateHolder : PlotSettings
{
    private int savedIndex;

    public SavedStateHolder()
    {
    }

    protected override void OnReadStarted()
    {
        base.OnReadStarted();
        savedIndex = ReadInt(StringResolver.Resolve(-605712520));
    }

    protected override void OnWriteStarted()
    {
        base.OnWriteStarted();
        WriteInt(StringResolver.Resolve(-605712520), savedIndex);
    }

    public int GetSavedIndex()
    {
        return savedIndex;
    }

    public void SetSavedIndex(int value)
    {
        savedIndex = value;
    }
}
