// ExcelHelper, which every job reads and writes cells through,
// on the Excel stand-in (stubs/Office).
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Xunit;

public class ExcelHelperTests
{
	static ExcelHelper MakeHelper()
	{
		Application excel = new Application();
		excel.Workbooks.Add(Missing.Value);
		((Worksheet)excel.ActiveSheet).Name = "Data";
		ExcelHelper helper = new ExcelHelper();
		helper.ExcelApplication = excel;
		return helper;
	}

	[Fact]
	public void WritesBlockRowByRowAndReadsItBack()
	{
		ExcelHelper helper = MakeHelper();
		// five values into a range two cells wide: three rows, filled row by row
		Assert.True(helper.WriteValues("Data!B2:C2", new string[] { "Stock", "Length", "S1", "6000", "S2" }));
		string[] values = new string[0];
		string format = string.Empty;
		// Reading B2:C4 returns six strings row by row, and the cell that was never written, C4,
		// comes back empty. "@" is Excel's text number format.
		Assert.True(helper.GetRangeValues("Data!B2:C4", ref values, ref format));
		Assert.Equal(new string[] { "Stock", "Length", "S1", "6000", "S2", "" }, values);
		Assert.Equal("@", format);
	}

	[Fact]
	public void ReadsIntegersWithDefaultForEmptyAndFailsOnText()
	{
		ExcelHelper helper = MakeHelper();
		IndexCollection written = new IndexCollection();
		written.Add(3);
		written.Add(5);
		written.Add(8);
		// The target is one cell, yet the three values go down column A from A1 to A3, as the read
		// below shows.
		Assert.True(helper.WriteIntegers("Data!A1:A1", written));
		IndexCollection read = new IndexCollection();
		// A4 is empty, so it takes the default of -1.
		Assert.True(helper.WriteIntegerStrings("Data!A1:A4", read, -1, true));
		Assert.Equal(new int[] { 3, 5, 8, -1 }, new int[] { read[0], read[1], read[2], read[3] });

		helper.WriteValues("Data!A5", new string[] { "x" });
		// The text "x" in A5 can't be read as an integer, so the whole read fails.
		Assert.False(helper.WriteIntegerStrings("Data!A1:A5", read, -1, true));
	}

	[Fact]
	public void ReadsASheetOfAnotherWorkbookAlsoWhenQuoted()
	{
		// Excel writes a reference into another workbook as [Book]Sheet!A1, or quoted as '[Book]Sheet'!A1
		ExcelHelper helper = MakeHelper();
		Assert.True(helper.WriteValues("Data!B2", new string[] { "S1" }));
		helper.ExcelApplication.Workbooks.Add(Missing.Value);
		string[] values = new string[0];
		string format = string.Empty;
		// A second workbook now exists, and the reference picks the first one by its bracketed
		// name.
		Assert.True(helper.GetRangeValues("[Book1]Data!B2", ref values, ref format));
		Assert.Equal(new string[] { "S1" }, values);
		Assert.True(helper.GetRangeValues("'[Book1]Data'!B2", ref values, ref format));
		Assert.Equal(new string[] { "S1" }, values);
	}

	[Fact]
	public void UnknownSheetOrMalformedAddressGivesFalse()
	{
		ExcelHelper helper = MakeHelper();
		string[] values = new string[0];
		string format = string.Empty;
		// An unknown sheet and an invalid address both come back as false.
		Assert.False(helper.GetRangeValues("Nowhere!A1", ref values, ref format));
		Assert.False(helper.WriteValues("Data!A1:B?", new string[] { "x" }));
	}
}
