// COM automation. The add-in hands its RuntimeCutter to the host through RequestComAddInAutomationService (what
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
	const string NoLicense = "license not exist !!!";

	/// <summary>
	/// Sheet names come through StringResolver, so the expected names follow whatever the add-in
	/// itself resolves.
	/// </summary>
	static string Key(int key) { return StringResolver.Resolve(key); }

	// the main result sheet and the optional sheets ReseSettings turns on: matrix, cutting instructions
	static readonly string MainSheet = Key(-605699171) + Key(-605699213), MatrixSheet = Key(-605699171) + Key(-605699197),
		InstructionSheet = Key(-605699171) + Key(-605699146);

	// A workbook with stock S1 (6000, 10 bars) in Input!A2:C2 and parts P1 3000 x2, P2 2000 x3 in Input!F2:H3, the add-in
	// started in it as the VSTO runtime starts it, and its automation object as the host asks for it.
	static IRuntimeCutter StartAddIn(out ExcelHelper host)
	{
		// The sheet must be named "Input" before the run, because SetInputCells addresses every
		// cell as Input!...
		Excel.Application excel = new Excel.Application();
		excel.Workbooks.Add(Missing.Value);
		Worksheet input = (Worksheet)excel.ActiveSheet;
		input.Name = "Input";
		input.get_Range("A2", "C2").set_Value(Missing.Value, new object[,] { { "S1", 6000.0, 10.0 } });
		input.get_Range("F2", "H3").set_Value(Missing.Value, new object[,] { { "P1", 3000.0, 2.0 }, { "P2", 2000.0, 3.0 } });
		IEntryPoint addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(excel), null);
		// Same order as the VSTO runtime, with no host context. The automation object is asked for
		// only after FinishInitialization.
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
		// An empty string from Execute means the run succeeded. Any other text is the refusal or
		// error message.
		Assert.Equal(string.Empty, cutter.Execute());

		Worksheet main = host.FindWorksheet(MainSheet);
		Assert.NotNull(main);
		// 3000 + 3000 fills one 6000 bar and 2000 x 3 fills the other, so 2 bars are used and all
		// 5 pieces are cut.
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
				// Year, month and day packed into one number. Sixteen days back is one past the 15
				// the trial allows.
				key.SetValue("", (long)(day.Year * 20000 + day.Month * 200 + day.Day * 2), RegistryValueKind.QWord);
			}
			ExcelHelper host;
			IRuntimeCutter cutter = StartAddIn(out host);
			SetInputCells(cutter);
			Assert.Equal(NoLicense, cutter.Execute());
			// A refused run writes no sheet and does not reset the settings, so the cell addresses
			// stay as the macro set them.
			Assert.Null(host.FindWorksheet(MainSheet));
			Assert.Equal("Input!$A$2", cutter.Cells_StockID);
		}
		finally
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
			{
				DateTime day = DateTime.Now;
				// Restarting the trial today keeps the shared registry fresh for the other tests.
				key.SetValue("", (long)(day.Year * 20000 + day.Month * 200 + day.Day * 2), RegistryValueKind.QWord);
			}
		}
	}
}
