// The layout pictures of the result sheets. With layout sheets (IsOptionThree) and pictures (IsOptionTwo) on,
// CPaintJob.WritePage draws each layout through the layers (ChartLayerBuilder, PlotController) into a metafile,
// saves it (NativeGdi.SaveEnhancedMetafile) and puts it on the sheet (Shapes.AddPicture of the Excel stand-in).
// The GDI calls of the layers go to the GDI stand-in (stubs/gdi), which records them as the metafile's records.
using System;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Xunit;

public class PictureTests
{
	static string Key(int key) { return StringResolver.Resolve(key); }

	// stock S1: 6000 long, ten of them; parts P1 3000 x2 and P2 2000 x3; layout sheets on, the other optional sheets off
	static ExcelHelper MakeBook(bool pictures, out SheetBindings bindings)
	{
		Application app = new Application();
		app.Workbooks.Add(Missing.Value);
		Worksheet input = (Worksheet)app.ActiveSheet;
		input.Name = "Input";
		input.get_Range("A2", "D2").set_Value(Missing.Value, new object[,] { { "S1", 6000.0, 10.0, 10.0 } });
		input.get_Range("F2", "H3").set_Value(Missing.Value, new object[,] { { "P1", 3000.0, 2.0 }, { "P2", 2000.0, 3.0 } });
		Worksheet settings = (Worksheet)app.ActiveWorkbook.Worksheets.Add(Missing.Value, Missing.Value, 1, XlSheetType.xlWorksheet);
		settings.Visible = XlSheetVisibility.xlSheetVeryHidden;
		settings.Name = Key(-605692699);
		// Adding the settings sheet made it active; selecting Input again leaves the input sheet
		// active for the run.
		input.Select(Missing.Value);
		ExcelHelper host = new ExcelHelper();
		host.ExcelApplication = app;
		bindings = new SheetBindings(host, settings);
		bindings.WriteCell(Key(-605698316), "Input!$A$2");
		bindings.WriteCell(Key(-605698309), "Input!$B$2");
		bindings.WriteCell(Key(-605698334), "Input!$C$2");
		bindings.WriteCell(Key(-605698327), "Input!$D$2");
		bindings.WriteCell(Key(-605698418), "Input!$F$2:$F$3");
		bindings.WriteCell(Key(-605698379), "Input!$G$2:$G$3");
		bindings.WriteCell(Key(-605698372), "Input!$H$2:$H$3");
		bindings.SetOptionTwo(pictures);
		bindings.SetOptionThree(true);
		bindings.SetOptionSeven(false);
		bindings.SetOptionEight(false);
		bindings.SetOptionNine(false);
		bindings.SetOptionTen(false);
		bindings.SetOptionEleven(false);
		return host;
	}

	// the layout sheets LC_1, LC_2, ... that the run wrote
	static Worksheet[] LayoutSheets(ExcelHelper host)
	{
		System.Collections.Generic.List<Worksheet> sheets = new System.Collections.Generic.List<Worksheet>();
		// Sheets are numbered from 1, and the first missing number ends the list.
		for (Worksheet sheet; (sheet = host.FindWorksheet(Key(-605699171) + (sheets.Count + 1))) != null; )
		{
			sheets.Add(sheet);
		}
		return sheets.ToArray();
	}

	// the types of the records of an enhanced metafile
	static System.Collections.Generic.List<int> Records(byte[] emf)
	{
		System.Collections.Generic.List<int> types = new System.Collections.Generic.List<int>();
		// Each record starts with its type and then its size in bytes. The size steps to the next
		// record, and the offset + 8 bound keeps both reads inside the array.
		for (int offset = 0; offset + 8 <= emf.Length; offset += BitConverter.ToInt32(emf, offset + 4))
		{
			types.Add(BitConverter.ToInt32(emf, offset));
		}
		return types;
	}

	[Fact]
	public void EachLayoutGetsItsPicture()
	{
		SheetBindings bindings;
		ExcelHelper host = MakeBook(true, out bindings);
		// An empty string means the run finished without a message.
		Assert.Equal(string.Empty, new ExcelSheetExporter().Generate(host, bindings, new StringOption(false)));

		Worksheet[] sheets = LayoutSheets(host);
		Assert.NotEmpty(sheets);
		int pieces = 0;
		foreach (Worksheet sheet in sheets)
		{
			Assert.True(sheet.Shapes.Count > 0);
			foreach (Shape shape in sheet.Shapes)
			{
				// an enhanced metafile: its header, then what the layers drew, then its end
				Assert.Equal(1, BitConverter.ToInt32(shape.Picture, 0));
				// Offset 40 of the header holds the metafile signature.
				Assert.Equal(0x464D4520, BitConverter.ToInt32(shape.Picture, 40));
				System.Collections.Generic.List<int> records = Records(shape.Picture);
				Assert.Equal(14, records[records.Count - 1]);
				Assert.Contains(43, records);   // the bar (ChartItem: Rectangle)
				pieces += records.FindAll(type => type == 86).Count;   // its pieces (GridLabelRenderer: Polygon)
				// 580 pixels wide at 96 dpi, within the 440 points the code allows; half a row (15 points) above the next row
				Assert.Equal(5f, shape.Left);
				// 580 pixels * 72 / 96 = 435 points.
				Assert.InRange(shape.Width, 430f, 440f);
				Assert.Equal(7.5f, shape.Top % 15f);
			}
			// none of the lines CPaintJob writes when drawing or saving fails
			object[,] cells = (object[,])sheet.UsedRange.get_Value(XlRangeValueDataType.xlRangeValueDefault);
			foreach (int message in new int[] { -605698963, -605698605, -605698651 })
			{
				foreach (object cell in cells)
				{
					Assert.NotEqual(Key(message), cell as string);
				}
			}
		}
		// each layout is used once here: the pictures show the five pieces
		Assert.Equal(5, pieces);
	}

	[Fact]
	public void NoPicturesWithPicturesOff()
	{
		SheetBindings bindings;
		ExcelHelper host = MakeBook(false, out bindings);
		Assert.Equal(string.Empty, new ExcelSheetExporter().Generate(host, bindings, new StringOption(false)));

		Worksheet[] sheets = LayoutSheets(host);
		Assert.NotEmpty(sheets);
		foreach (Worksheet sheet in sheets)
		{
			// With pictures off, the layout sheets are still written but carry no shapes.
			Assert.Equal(0, sheet.Shapes.Count);
		}
	}
}
