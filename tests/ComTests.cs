// J4: COM automation. The add-in hands its RuntimeCutter to the host through RequestComAddInAutomationService (what
// Application.COMAddIns(...).Object gives a VBA macro); the macro sets its properties and calls Execute() on a workbook
// in the Excel stand-in (stubs/Office). The trial lives in Mono's registry under HOME: what a test changes there it puts back.
using System;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Win32;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using LinearCutter;

public class ComTests
{
	const string SettingSheet = "Dranenex_1d_settings";
	const string NoLicense = "license not exist !!!";

	static string Key(int key) { return StringResolver.Resolve(key); }

	// the main result sheet and the optional sheets ReseSettings turns on: matrix, cutting instructions
	static readonly string MainSheet = Key(-605699171) + Key(-605699213), MatrixSheet = Key(-605699171) + Key(-605699197),
		InstructionSheet = Key(-605699171) + Key(-605699146);

	// A workbook with stock S1 (6000, 10 bars) in Input!A2:C2 and parts P1 3000 x2, P2 2000 x3 in Input!F2:H3, the add-in
	// started in it as the VSTO runtime starts it, and its automation object as the host asks for it.
	static IRuntimeCutter StartAddIn(out ExcelHelper host)
	{
		Excel.Application excel = new Excel.Application();
		excel.Workbooks.Add(Missing.Value);
		Worksheet input = (Worksheet)excel.ActiveSheet;
		input.Name = "Input";
		input.get_Range("A2", "C2").set_Value(Missing.Value, new object[,] { { "S1", 6000.0, 10.0 } });
		input.get_Range("F2", "H3").set_Value(Missing.Value, new object[,] { { "P1", 3000.0, 2.0 }, { "P2", 2000.0, 3.0 } });
		IEntryPoint addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(excel), null);
		addIn.Initialize(null);
		addIn.InitializeDataBindings();
		addIn.FinishInitialization();
		object automation = addIn.RequestComAddInAutomationService();
		host = new ExcelHelper();
		host.ExcelApplication = excel;
		return (IRuntimeCutter)automation;
	}

	// the macro's lines before Execute: where the stock and the parts are
	static void SetInputCells(IRuntimeCutter cutter)
	{
		cutter.Cells_StockID = "Input!$A$2";
		cutter.Cells_StockLength = "Input!$B$2";
		cutter.Cells_StockQty = "Input!$C$2";
		cutter.Cells_PartID = "Input!$F$2:$F$3";
		cutter.Cells_PartLength = "Input!$G$2:$G$3";
		cutter.Cells_PartQty = "Input!$H$2:$H$3";
	}

	static double Number(Worksheet sheet, string cell)
	{
		return Convert.ToDouble(sheet.get_Range(cell, cell).get_Value(XlRangeValueDataType.xlRangeValueDefault));
	}

	[Fact]
	public void MacroRunWritesTheResultSheets()
	{
		ExcelHelper host;
		IRuntimeCutter cutter = StartAddIn(out host);
		SetInputCells(cutter);
		Assert.Equal(string.Empty, cutter.Execute());

		Worksheet main = host.FindWorksheet(MainSheet);
		Assert.NotNull(main);
		Assert.Equal(2.0, Number(main, "C2"));   // bars used
		Assert.Equal(5.0, Number(main, "C7"));   // pieces cut
		Assert.Equal(0.0, Number(main, "C8"));   // pieces left
		Assert.NotNull(host.FindWorksheet(MatrixSheet));
		Assert.NotNull(host.FindWorksheet(InstructionSheet));
		// after the run the settings are back to ReseSettings': the input cells are cleared
		Assert.Equal(string.Empty, cutter.Cells_StockID);
		Assert.True(cutter.CompleteMode);
	}

	[Fact]
	public void ExpiredTrialRefusesTheMacroRun()
	{
		StringOption license = new StringOption(false);
		Assert.False(license.IsTrialExpired());   // the first check starts the trial
		string path = (string)typeof(TrialLicenseBase).GetMethod("GetTrialKeyPath", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(license, null);
		try
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
			{
				DateTime day = DateTime.Now.AddDays(-16);
				key.SetValue("", (long)(day.Year * 20000 + day.Month * 200 + day.Day * 2), RegistryValueKind.QWord);
			}
			ExcelHelper host;
			IRuntimeCutter cutter = StartAddIn(out host);
			SetInputCells(cutter);
			Assert.Equal(NoLicense, cutter.Execute());
			Assert.Null(host.FindWorksheet(MainSheet));
			Assert.Equal("Input!$A$2", cutter.Cells_StockID);
		}
		finally
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
			{
				DateTime day = DateTime.Now;
				key.SetValue("", (long)(day.Year * 20000 + day.Month * 200 + day.Day * 2), RegistryValueKind.QWord);
			}
		}
	}

	[Fact]
	public void PropertiesRoundTripThroughTheHiddenSettingsSheet()
	{
		ExcelHelper host;
		IRuntimeCutter cutter = StartAddIn(out host);
		// ReseSettings' defaults on first use
		Assert.Equal(5, cutter.SortColumnSummary);
		Assert.True(cutter.IncludeMatrix);
		Assert.False(cutter.UseAngle);

		cutter.MinOffCut = "100";
		cutter.Kerf = "3";
		cutter.TrimBeginning = "5";
		cutter.TrimEnd = "7";
		cutter.Cells_PartLength = "Input!$G$2:$G$3";
		cutter.Cells_WasteStockLength = "Input!$K$2:$K$4";
		cutter.Cells_AngleEnd = "Input!$J$2:$J$3";
		cutter.AngleCrossSection = "40";
		cutter.MaxLayoutSize = "12000";
		cutter.PartsPerStockCount = "4";
		cutter.PartsPerStockThreshold = "30";
		cutter.CompleteMode = false;
		cutter.SortColumnSummary = 2;
		cutter.CombineStockLimit = 3;
		cutter.IncludeStockOrder = false;

		Worksheet sheet = host.FindWorksheet(SettingSheet);
		Assert.Equal(XlSheetVisibility.xlSheetVeryHidden, sheet.Visible);
		// the cells as the dialog's and the exporter's SheetBindings read them
		SheetBindings read = new SheetBindings(host, sheet);
		// min waste, kerf, start and end trim: the cells DoPostChecks parses into the engine's ScaleFactor, offset, MarginLeft, MarginRight
		Assert.Equal("100", read.ReadCell(Key(-605698508)));
		Assert.Equal("3", read.ReadCell(Key(-605698547)));
		Assert.Equal("5", read.ReadCell(Key(-605698501)));
		Assert.Equal("7", read.ReadCell(Key(-605698526)));
		Assert.Equal("Input!$G$2:$G$3", read.ReadCell(Key(-605698379)));
		Assert.Equal("Input!$K$2:$K$4", read.ReadCell(Key(-605698773)));
		Assert.Equal("Input!$J$2:$J$3", read.ReadCell(Key(-605698472)));
		Assert.Equal("40", read.ReadCell(Key(-605698519)));
		Assert.Equal("12000", read.GetCutLimitText());
		Assert.Equal(4, read.ZoomLevel());
		Assert.Equal("30", read.ReadCell(Key(-605698158)));
		Assert.False(read.IsOptionOne());
		Assert.Equal(2, read.PrecisionDigits());
		Assert.Equal(3, read.RowCount());
		Assert.False(read.IsOptionNine());

		// and back through the properties
		Assert.Equal("3", cutter.Kerf);
		Assert.Equal("Input!$K$2:$K$4", cutter.Cells_WasteStockLength);
		Assert.Equal("30", cutter.PartsPerStockThreshold);
		Assert.False(cutter.CompleteMode);
		Assert.Equal(3, cutter.CombineStockLimit);
		Assert.False(cutter.IncludeUsedStockList);   // the same cell as IncludeStockOrder
	}
}
