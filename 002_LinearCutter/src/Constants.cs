using System.Windows.Forms;

// System metrics by their GetSystemMetrics index, read through WinForms
public static class Constants
{
    // scroll bar arrow sizes
    private const int SM_CYVSCROLL = 20;
    private const int SM_CXHSCROLL = 21;

    /// <summary>
    /// Index 20 gives the arrow height and 21 the arrow width.
    /// </summary>
    public static int GetValue(int index)
    {
        switch (index)
        {
            case SM_CYVSCROLL:
                return SystemInformation.VerticalScrollBarArrowHeight;
            case SM_CXHSCROLL:
                return SystemInformation.HorizontalScrollBarArrowWidth;
        }
        // like GetSystemMetrics for an index it does not know
        return 0;
    }
}
