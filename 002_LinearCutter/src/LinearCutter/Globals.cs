namespace LinearCutter
{
  /// <summary>
  /// VSTO の Globals: アドインとそのファクトリへの入口 (ThisAddIn のコンストラクタと Initialize が設定します)。
  /// </summary>
  internal sealed partial class Globals
  {
    /// <summary>
    /// Static, so every caller in the add-in shares this one instance.
    /// </summary>
    internal static ThisAddIn ThisAddIn { get; set; }

    internal static Microsoft.Office.Tools.Excel.ApplicationFactory Factory { get; set; }
  }
}
