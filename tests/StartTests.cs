// ThisAddIn started as the VSTO runtime starts it, in the Excel stand-in (stubs/Office); its ribbon button opens
// the settings dialog, which keeps its settings on a very hidden sheet of the workbook.
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

public class StartTests
{
	[Fact]
	public void RibbonButtonOpensSettingsOnWorkbook()
	{
		Excel.Application excel = new Excel.Application();
		excel.Workbooks.Add(Missing.Value);
		LinearCutter.ThisAddIn addIn = new LinearCutter.ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(excel), null);
		bool started = false;
		addIn.Startup += delegate { started = true; };
		// The three calls follow the order in which the VSTO runtime starts an add-in.
		IEntryPoint entry = addIn;
		entry.Initialize(null);
		entry.InitializeDataBindings();
		entry.FinishInitialization();
		Assert.True(started);

		RibbonManager ribbon = (RibbonManager)entry.CreateRibbonExtensibilityObject();
		// Single throws unless the custom UI declares exactly one button.
		XElement button = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Excel.Workbook")).Descendants().Single(e => e.Name.LocalName == "button");
		// the dialog is modal: close it as soon as it shows
		OptionsForm shown = null;
		// A Forms timer ticks through the message loop that the modal dialog itself runs, so this
		// check fires while OnAction is still blocked.
		using (Timer timer = new Timer { Interval = 200 })
		{
			timer.Tick += delegate
			{
				shown = System.Windows.Forms.Application.OpenForms.OfType<OptionsForm>().FirstOrDefault();
				if (shown != null)
				{
					timer.Stop();
					shown.Close();
				}
			};
			timer.Start();
			ribbon.OnAction((string)button.Attribute("id"));
		}
		Assert.NotNull(shown);
		// Looked up only after the dialog has closed, so the sheet must exist by then.
		Worksheet settings = (Worksheet)excel.ActiveWorkbook.Worksheets[StringResolver.Resolve(-605692699)];
		Assert.Equal(XlSheetVisibility.xlSheetVeryHidden, settings.Visible);
		entry.OnShutdown();
	}
}
