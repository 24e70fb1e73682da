// The Run job from the input cells to the result sheets, through ExcelSheetExporter (CPaintJob),
// in the Excel stand-in (stubs/Office).
using System;
using System.Reflection;
using MethodInvoker = System.Windows.Forms.MethodInvoker;
using Microsoft.Office.Interop.Excel;
using Xunit;

public class RunTests
{
	// settings cells (keys OptionsForm.BindCells binds; their values are the addresses of the input ranges)
	const int StockIdCell = -605698316, StockLengthCell = -605698309, StockCountCell = -605698334, StockPriceCell = -605698327;
	const int PartIdCell = -605698418, PartLengthCell = -605698379, PartCountCell = -605698372;
	// the first value DoPostChecks parses: the saw kerf (the twin ExcelGNCutter_1D reads GetSawKerf here)
	const int KerfCell = -605698547;
	// the minimum waste (offcut) length a remnant must have to count as usable stock
	const int MinWasteCell = -605698508;
	// column letters and sheet names of the result sheets
	static readonly string ColA = Key(-605699029), ColB = Key(-605698274), ColC = Key(-605697820);

	static string Key(int key) { return StringResolver.Resolve(key); }

	/// <summary>
	/// The result sheet names share one prefix, followed by the key of the suffix.
	/// </summary>
	static string SheetName(int suffix) { return Key(-605699171) + Key(suffix); }

	sealed class Book
	{
		public Application App;
		public ExcelHelper Host;
		public SheetBindings Bindings;
	}

	// stock S1: 6000 long, stockCount of them at 10 each; parts P1 3000 x2 and P2 2000 x3 (12000 in all: two full bars)
	static Book MakeBook(int stockCount)
	{
		Book book = new Book();
		book.App = new Application();
		book.App.Workbooks.Add(Missing.Value);
		Worksheet input = (Worksheet)book.App.ActiveSheet;
		input.Name = "Input";
		// The price is 10 a bar, so two bars cost the 20 checked on the main sheet.
		input.get_Range("A2", "D2").set_Value(Missing.Value, new object[,] { { "S1", 6000.0, (double)stockCount, 10.0 } });
		input.get_Range("F2", "H3").set_Value(Missing.Value, new object[,] { { "P1", 3000.0, 2.0 }, { "P2", 2000.0, 3.0 } });
		Worksheet settings = (Worksheet)book.App.ActiveWorkbook.Worksheets.Add(Missing.Value, Missing.Value, 1, XlSheetType.xlWorksheet);
		settings.Visible = XlSheetVisibility.xlSheetVeryHidden;
		settings.Name = Key(-605692699);
		input.Select(Missing.Value);
		book.Host = new ExcelHelper();
		book.Host.ExcelApplication = book.App;
		book.Bindings = new SheetBindings(book.Host, settings);
		book.Bindings.WriteCell(Key(StockIdCell), "Input!$A$2");
		book.Bindings.WriteCell(Key(StockLengthCell), "Input!$B$2");
		book.Bindings.WriteCell(Key(StockCountCell), "Input!$C$2");
		book.Bindings.WriteCell(Key(StockPriceCell), "Input!$D$2");
		book.Bindings.WriteCell(Key(PartIdCell), "Input!$F$2:$F$3");
		book.Bindings.WriteCell(Key(PartLengthCell), "Input!$G$2:$G$3");
		book.Bindings.WriteCell(Key(PartCountCell), "Input!$H$2:$H$3");
		// no layout pages (their pictures are the drawing path), and the optional sheets off
		book.Bindings.SetOptionThree(false);
		book.Bindings.SetOptionSeven(false);
		book.Bindings.SetOptionEight(false);
		book.Bindings.SetOptionNine(false);
		book.Bindings.SetOptionTen(false);
		book.Bindings.SetOptionEleven(false);
		return book;
	}

	static object Value(Worksheet sheet, string column, int row)
	{
		return sheet.get_Range(column + row, column + row).get_Value(XlRangeValueDataType.xlRangeValueDefault);
	}

	static double Number(Worksheet sheet, string column, int row)
	{
		return Convert.ToDouble(Value(sheet, column, row));
	}

	static Worksheet Sheet(Book book, int suffix)
	{
		return book.Host.FindWorksheet(SheetName(suffix));
	}

	[Fact]
	public void RunFromExportDialogWritesTheMainSheet()
	{
		Book book = MakeBook(10);
		StringOption license = new StringOption(false);
		// The job needs a usable licence: either the trial is still open or activation succeeds.
		Assert.True(!license.IsTrialExpired() || license.Activate());
		ExportDialog dialog = new ExportDialog();
		dialog.Bindings = book.Bindings;
		dialog.Excel = book.Host;
		dialog.License = license;
		// ExportDialog_Shown runs the job to its end; then close the dialog as its OK button does
		dialog.Shown += delegate { dialog.BeginInvoke(new MethodInvoker(dialog.Close)); };
		// BeginInvoke queues the close on the dialog's message loop, so ShowDialog returns only
		// after Shown has finished the job.
		dialog.ShowDialog();
		Assert.True(dialog.Completed);

		Worksheet main = Sheet(book, -605699213);
		Assert.NotNull(main);
		Assert.Equal(2.0, Number(main, ColC, 2));   // bars used
		Assert.Equal(5.0, Number(main, ColC, 7));   // pieces cut
		Assert.Equal(0.0, Number(main, ColC, 8));   // pieces left
		// from row 12 one row per bar pattern: stock, length, bars, group, pieces, remnant, utilisation %, cost
		double bars = 0.0, pieces = 0.0;
		int row = 12;
		// The loop stops at the first empty stock cell, leaving row at that blank row.
		for (; Value(main, ColA, row) != null; row++)
		{
			Assert.Equal("S1", Value(main, ColA, row));
			Assert.Equal(6000.0, Number(main, ColB, row));
			bars += Number(main, ColC, row);
			pieces += Number(main, ColC, row) * Number(main, "E", row);
			Assert.Equal(0.0, Number(main, "F", row));
			// 3000 + 3000 and 2000 * 3 each fill 6000 exactly, so every pattern leaves remnant 0
			// at 100 % use.
			Assert.Equal(100.0, Number(main, "G", row));
		}
		Assert.Equal(2.0, bars);
		Assert.Equal(5.0, pieces);
		Assert.Equal(Number(main, ColC, 4), row - 12);   // patterns
		// The totals start two rows below the blank row after the patterns.
		Assert.Equal(100.0, Number(main, ColB, row + 2)); // utilisation of all bars
		// 2 bars at 10 each.
		Assert.Equal(20.0, Number(main, ColB, row + 3));  // cost of all bars
	}

	[Fact]
	public void OptionsChooseTheOptionalSheets()
	{
		Book book = MakeBook(1);
		book.Bindings.SetOptionOne(false);   // not all parts need a bar: one bar for five parts
		book.Bindings.SetOptionSeven(true);
		book.Bindings.SetOptionEight(true);
		book.Bindings.SetOptionNine(true);
		book.Bindings.SetOptionTen(true);
		book.Bindings.SetOptionEleven(true);
		Assert.Equal(string.Empty, new ExcelSheetExporter().Generate(book.Host, book.Bindings, new StringOption(false)));

		Worksheet main = Sheet(book, -605699213);
		Assert.Equal(1.0, Number(main, ColC, 2));
		double cut = Number(main, ColC, 7), left = Number(main, ColC, 8);
		Assert.Equal(5.0, cut + left);
		// One 6000 bar holds at most three of the five pieces, so at least two are left.
		Assert.True(left >= 2.0);
		Assert.Equal("S1", Value(Sheet(book, -605699197), ColA, 4));   // matrix: the one bar pattern
		Assert.NotNull(Sheet(book, -605699146));   // cutting instructions
		Worksheet order = Sheet(book, -605699144);
		Assert.Equal("S1", Value(order, ColB, 4));   // the stock to order: one S1 of 6000
		Assert.Equal(6000.0, Number(order, ColC, 4));
		Assert.Equal(1.0, Number(order, "D", 4));
		Assert.NotNull(Sheet(book, -605699242));   // waste list
		Worksheet uncut = Sheet(book, -605699259);
		double listed = 0.0;
		for (int row = 4; Value(uncut, ColA, row) != null; row++)
			listed += Number(uncut, "D", row);
		Assert.Equal(left, listed);

		book.Bindings.SetOptionSeven(false);
		book.Bindings.SetOptionEight(false);
		book.Bindings.SetOptionNine(false);
		book.Bindings.SetOptionTen(false);
		book.Bindings.SetOptionOne(true);   // the uncut parts sheet only comes without complete mode, which needs bars enough
		((Worksheet)book.App.ActiveWorkbook.Worksheets["Input"]).get_Range("C2", "C2").set_Value(Missing.Value, 10.0);
		Assert.Equal(string.Empty, new ExcelSheetExporter().Generate(book.Host, book.Bindings, new StringOption(false)));
		// The rerun removes the optional sheets of the first run. Option eleven is still on; its
		// sheet is missing only because complete mode leaves nothing uncut.
		Assert.NotNull(Sheet(book, -605699213));
		Assert.Null(Sheet(book, -605699197));
		Assert.Null(Sheet(book, -605699146));
		Assert.Null(Sheet(book, -605699144));
		Assert.Null(Sheet(book, -605699242));
		Assert.Null(Sheet(book, -605699259));
	}

	[Fact]
	public void MinimumWasteLengthStillGivesAPlan()
	{
		// with a minimum waste length the engine drops bars it emptied while it packs (SlotTable.RemoveEmptyEntries);
		// the later bars kept their old numbers and the run ended in "No valid pattern was found"
		Book book = MakeBook(22);
		Worksheet input = (Worksheet)book.App.ActiveWorkbook.Worksheets["Input"];
		input.get_Range("B2", "B2").set_Value(Missing.Value, 5500.0);
		// 6 + 1 + 2 + 3 = 12 pieces, all of which are checked as cut below.
		input.get_Range("F2", "H5").set_Value(Missing.Value, new object[,] { { "P1", 2812.0, 6.0 }, { "P2", 393.0, 1.0 }, { "P3", 2009.0, 2.0 }, { "P4", 1205.0, 3.0 } });
		book.Bindings.WriteCell(Key(PartIdCell), "Input!$F$2:$F$5");
		book.Bindings.WriteCell(Key(PartLengthCell), "Input!$G$2:$G$5");
		book.Bindings.WriteCell(Key(PartCountCell), "Input!$H$2:$H$5");
		// These settings cells hold values rather than addresses: kerf 1 and minimum waste 300.
		book.Bindings.WriteCell(Key(KerfCell), "1");
		book.Bindings.WriteCell(Key(MinWasteCell), "300");
		Assert.Equal(string.Empty, new ExcelSheetExporter().Generate(book.Host, book.Bindings, new StringOption(false)));
		Assert.Equal(12.0, Number(Sheet(book, -605699213), ColC, 7));   // pieces cut
	}

	[Fact]
	public void BadKerfGivesItsMessage()
	{
		Book book = MakeBook(10);
		book.Bindings.WriteCell(Key(KerfCell), "abc");
		// The message carries the text that failed to parse, and no main sheet is written.
		Assert.Equal(string.Format(Key(-605698481), "abc"), new ExcelSheetExporter().Generate(book.Host, book.Bindings, new StringOption(false)));
		Assert.Null(Sheet(book, -605699213));
	}

	[Fact]
	public void MissingPartLengthsGiveTheirMessage()
	{
		Book book = MakeBook(10);
		// An empty address for the part lengths.
		book.Bindings.WriteCell(Key(PartLengthCell), string.Empty);
		Assert.Equal(Key(-605699226), new ExcelSheetExporter().Generate(book.Host, book.Bindings, new StringOption(false)));
		Assert.Null(Sheet(book, -605699213));
	}

	[Fact]
	public void UnlicensedRunTakesTenStockSizesAndTwentyPartSizes()
	{
		Book book = MakeBook(10);
		Worksheet input = (Worksheet)book.App.ActiveWorkbook.Worksheets["Input"];
		// One row past each limit: 11 stock rows and 21 part rows, written from row 2.
		object[,] stock = new object[11, 4];
		object[,] parts = new object[21, 3];
		for (int i = 0; i < 21; i++)
		{
			if (i < 11)
			{
				stock[i, 0] = "S" + i;
				stock[i, 1] = 6000.0 + i;
				stock[i, 2] = 10.0;
				stock[i, 3] = 10.0;
			}
			parts[i, 0] = "P" + i;
			parts[i, 1] = 100.0 + i;
			parts[i, 2] = 1.0;
		}
		input.get_Range("A2", "D12").set_Value(Missing.Value, stock);
		input.get_Range("F2", "H22").set_Value(Missing.Value, parts);
		StringOption license = new StringOption(false);
		string refused = string.Format(Key(-605698713), license.DemoUseLimit, license.DemoTimeLimit);
		// (stock rows, part rows): one size too many of either is refused, ten and twenty run
		foreach (int[] sizes in new int[][] { new int[] { 11, 20 }, new int[] { 10, 21 }, new int[] { 10, 20 } })
		{
			// Data starts at row 2, so the last row is the count plus 1. The refused cases run
			// before the accepted one, so no main sheet can exist yet when they check for its
			// absence.
			string last = (1 + sizes[0]).ToString(), lastPart = (1 + sizes[1]).ToString();
			book.Bindings.WriteCell(Key(StockIdCell), "Input!$A$2:$A$" + last);
			book.Bindings.WriteCell(Key(StockLengthCell), "Input!$B$2:$B$" + last);
			book.Bindings.WriteCell(Key(StockCountCell), "Input!$C$2:$C$" + last);
			book.Bindings.WriteCell(Key(StockPriceCell), "Input!$D$2:$D$" + last);
			book.Bindings.WriteCell(Key(PartIdCell), "Input!$F$2:$F$" + lastPart);
			book.Bindings.WriteCell(Key(PartLengthCell), "Input!$G$2:$G$" + lastPart);
			book.Bindings.WriteCell(Key(PartCountCell), "Input!$H$2:$H$" + lastPart);
			bool runs = sizes[0] == 10 && sizes[1] == 20;
			// The refusal message carries the demo use and time limits.
			Assert.Equal(runs ? string.Empty : refused, new ExcelSheetExporter().Generate(book.Host, book.Bindings, license));
			Assert.Equal(runs, Sheet(book, -605699213) != null);
		}
	}
}
