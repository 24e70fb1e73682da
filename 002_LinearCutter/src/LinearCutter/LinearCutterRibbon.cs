/*
 * A click on the ribbon button opens the options dialog loaded from fctExcelSupport and disposes
 * it once closed.
 */
using Microsoft.Office.Tools.Ribbon;

namespace LinearCutter
{
  public partial class LinearCutterRibbon
  {
    public ExcelHelper fctExcelSupport;

    private void optionsButton_Click(object sender, RibbonControlEventArgs e)
    {
      using (OptionsForm lForm = new OptionsForm())
      {
        lForm.LoadSettings(fctExcelSupport);
        lForm.ShowDialog();
      }
    }
  }
}
