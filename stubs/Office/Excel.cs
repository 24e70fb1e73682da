// Stands in for Microsoft Excel (Microsoft.Office.Interop.Excel): Excel does not run here, so this is a small
// in-memory workbook with only the members LinearCutter calls. Cells are kept sparse (a whole column is 1,048,576 rows).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlCellType { xlCellTypeVisible = 12 }
	public enum XlSheetVisibility { xlSheetVeryHidden = 2 }
	public enum XlReferenceStyle { xlA1 = 1 }
	public enum XlSheetType { xlWorksheet = -4167 }
	public enum XlLineStyle { xlContinuous = 1 }
	public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignRight = -4152 }
	public enum XlRangeValueDataType { xlRangeValueDefault = 10 }

	// Excel's Application has a property Application; C# lets a class have it only through its base, as in _Application.
	public abstract class _Application
	{
		public Application Application => (Application)this;
	}

	public class Application : _Application
	{
		public Application() { Workbooks = new Workbooks(this); }
		public Workbooks Workbooks { get; }
		public Workbook ActiveWorkbook { get; internal set; }
		public object ActiveSheet => ActiveWorkbook?.ActiveSheet;
		public bool DisplayAlerts { get; set; } = true;
		/// <summary>There is no cell edit mode here, so setting it never fails.</summary>
		public bool Interactive { get; set; } = true;
		/// <summary>Stands in for the user answering InputBox type 8 (prompt, title, default address or null):
		/// returns the Range chosen, or false for Cancel. Unset means Cancel.</summary>
		public Func<string, string, string, object> InputBoxAnswer;

		/// <summary>Type 8 (a range) is the only one the code asks for.</summary>
		public object InputBox(object Prompt, object Title, object Default, object Left, object Top, object HelpFile, object HelpContextID, object Type)
			=> InputBoxAnswer == null ? false : InputBoxAnswer(Prompt as string, Title as string, Default as string);

		/// <summary>The code sends keys only when Excel is busy in edit mode, which it never is here.</summary>
		public void SendKeys(object Keys, object Wait) { throw new NotSupportedException("there is no keyboard to send keys to"); }
	}

	public class Workbooks
	{
		readonly Application app;
		readonly List<Workbook> books = new List<Workbook>();
		int made;
		internal Workbooks(Application app) { this.app = app; }
		/// <summary>The open workbook of that name.</summary>
		public Workbook this[object Index] =>
			books.FirstOrDefault(b => string.Equals(b.Name, Index as string, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("Subscript out of range");

		/// <summary>A new workbook with one sheet; it becomes the active workbook.</summary>
		public Workbook Add(object Template)
		{
			Workbook book = new Workbook("Book" + ++made);
			book.Worksheets.Add(Missing.Value, Missing.Value, 1, XlSheetType.xlWorksheet);
			books.Add(book);
			app.ActiveWorkbook = book;
			return book;
		}
	}

	public class Workbook
	{
		internal Workbook(string name) { Name = name; Worksheets = new Sheets(this); }
		public string Name { get; }
		public Sheets Worksheets { get; }
		internal object ActiveSheet { get; set; }
	}

	public class Sheets
	{
		readonly Workbook book;
		internal readonly List<Worksheet> list = new List<Worksheet>();
		int made;
		internal Sheets(Workbook book) { this.book = book; }
		public int Count => list.Count;
		/// <summary>1-based index (very hidden sheets included) or sheet name.</summary>
		public object this[object Index]
		{
			get
			{
				Worksheet sheet = Index is string name ? list.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
					: Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= list.Count ? list[Convert.ToInt32(Index) - 1] : null;
				return sheet ?? throw new COMException("Subscript out of range");
			}
		}

		/// <summary>Adds one sheet (the callers' Count) after After, or else before the active sheet; it becomes active.</summary>
		public object Add(object Before, object After, object Count, object Type)
		{
			int at = After is Worksheet after ? list.IndexOf(after) + 1 : Math.Max(0, list.IndexOf((Worksheet)book.ActiveSheet));
			string name;
			do name = "Sheet" + ++made; while (list.Any(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)));
			Worksheet sheet = new Worksheet(book, name);
			list.Insert(at, sheet);
			book.ActiveSheet = sheet;
			return sheet;
		}

		// Excel moves the selection to the nearest visible sheet when the active one is hidden or deleted.
		internal void ActivateOtherThan(Worksheet sheet)
		{
			int at = list.IndexOf(sheet);
			Worksheet next = list.Skip(at + 1).Concat(list.Take(at).Reverse()).FirstOrDefault(s => s.Visible != XlSheetVisibility.xlSheetVeryHidden);
			if (next == null)
				throw new COMException("A workbook must contain at least one visible worksheet.");
			if (book.ActiveSheet == sheet)
				book.ActiveSheet = next;
		}
	}

	public class Worksheet
	{
		internal const int MaxRows = 1048576, MaxColumns = 16384;
		internal readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();
		readonly Workbook book;
		string name;
		XlSheetVisibility visible = (XlSheetVisibility)(-1); // Excel's xlSheetVisible, which no caller names

		internal Worksheet(Workbook book, string name)
		{
			this.book = book;
			this.name = name;
		}

		public object Parent => book;
		public Shapes Shapes { get; } = new Shapes();
		public Range Cells => new Range(this, 1, 1, MaxRows, MaxColumns);

		public string Name
		{
			get { return name; }
			set
			{
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny("[]:*?/\\".ToCharArray()) >= 0
					|| book.Worksheets.list.Any(s => s != this && string.Equals(s.name, value, StringComparison.OrdinalIgnoreCase)))
					throw new COMException("That name is already taken or not a valid sheet name: " + value);
				name = value;
			}
		}

		public XlSheetVisibility Visible
		{
			get { return visible; }
			set
			{
				if (value == XlSheetVisibility.xlSheetVeryHidden && visible != XlSheetVisibility.xlSheetVeryHidden)
					book.Worksheets.ActivateOtherThan(this);
				visible = value;
			}
		}

		/// <summary>The rectangle from A1... spanning every cell that holds a value or a format (A1 when none).</summary>
		public Range UsedRange
		{
			get
			{
				if (cells.Count == 0)
					return new Range(this, 1, 1, 1, 1);
				var keys = cells.Keys;
				return new Range(this, keys.Min(k => Row(k)), keys.Min(k => Col(k)), keys.Max(k => Row(k)), keys.Max(k => Col(k)));
			}
		}

		public Range get_Range(object Cell1, object Cell2)
		{
			int[] a = Resolve(Cell1), b = Resolve(Cell2);
			return new Range(this, Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[2], b[2]), Math.Max(a[3], b[3]));
		}

		public void Delete()
		{
			book.Worksheets.ActivateOtherThan(this);
			book.Worksheets.list.Remove(this);
		}

		public void Select(object Replace)
		{
			if (visible == XlSheetVisibility.xlSheetVeryHidden)
				throw new COMException("Select method of Worksheet class failed");
			book.ActiveSheet = this;
		}

		internal static long Key(int row, int col) => (long)row * (MaxColumns + 1) + col;
		internal static int Row(long key) => (int)(key / (MaxColumns + 1));
		internal static int Col(long key) => (int)(key % (MaxColumns + 1));

		int[] Resolve(object cell) => cell is Range r ? new[] { r.r1, r.c1, r.r2, r.c2 } : ParseAddress((string)cell);

		static readonly Regex CellRef = new Regex(@"^(?:\$?([A-Za-z]{1,3}))?(?:\$?([0-9]{1,7}))?$");

		/// <summary>A1, $A$1, B$3, $B5, A1:B5, B:D (columns), 3:5 (rows) -> {row1, col1, row2, col2}; anything else throws.</summary>
		internal static int[] ParseAddress(string address)
		{
			string[] parts = address.Split(':');
			if (parts.Length > 2)
				throw new COMException("Invalid address: " + address);
			int[] a = ParsePart(parts[0], address), b = ParsePart(parts[parts.Length - 1], address);
			if ((a[0] == 0) != (b[0] == 0) || (a[1] == 0) != (b[1] == 0) || (parts.Length == 1 && (a[0] == 0 || a[1] == 0)))
				throw new COMException("Invalid address: " + address);
			int r1 = a[0] == 0 ? 1 : a[0], r2 = b[0] == 0 ? MaxRows : b[0], c1 = a[1] == 0 ? 1 : a[1], c2 = b[1] == 0 ? MaxColumns : b[1];
			return new[] { Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2) };
		}

		static int[] ParsePart(string part, string address)
		{
			Match m = CellRef.Match(part);
			if (part.Length == 0 || !m.Success || (!m.Groups[1].Success && !m.Groups[2].Success))
				throw new COMException("Invalid address: " + address);
			int col = 0;
			foreach (char ch in m.Groups[1].Value.ToUpperInvariant())
				col = col * 26 + ch - 'A' + 1;
			int row = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
			if (col > MaxColumns || row > MaxRows || (m.Groups[2].Success && row < 1))
				throw new COMException("Invalid address: " + address);
			return new[] { row, col };
		}

		internal static string ColumnName(int col)
		{
			string s = string.Empty;
			for (; col > 0; col = (col - 1) / 26)
				s = (char)('A' + (col - 1) % 26) + s;
			return s;
		}
	}

	internal sealed class Cell
	{
		public object Value;
		public string Format;
		public object Bold, HorizontalAlignment, LineStyle;
	}

	public class Range
	{
		internal readonly Worksheet sheet;
		internal readonly int r1, c1, r2, c2;
		readonly int countBy; // 0 cells, 1 columns, 2 rows

		internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, int countBy = 0)
		{
			if (r1 < 1 || c1 < 1 || r2 > Worksheet.MaxRows || c2 > Worksheet.MaxColumns || r1 > r2 || c1 > c2)
				throw new COMException("Application-defined or object-defined error");
			this.sheet = sheet;
			this.r1 = r1; this.c1 = c1; this.r2 = r2; this.c2 = c2;
			this.countBy = countBy;
		}

		int RowCount => r2 - r1 + 1;
		int ColumnCount => c2 - c1 + 1;

		public Worksheet Worksheet => sheet;
		public int Row => r1;
		public int Column => c1;
		public int Count => countBy == 1 ? ColumnCount : countBy == 2 ? RowCount : (int)Math.Min(int.MaxValue, (long)RowCount * ColumnCount);
		public Range Columns => new Range(sheet, r1, c1, r2, c2, 1);
		public Range Rows => new Range(sheet, r1, c1, r2, c2, 2);
		public Range Cells => new Range(sheet, r1, c1, r2, c2);
		public Range EntireColumn => new Range(sheet, 1, c1, Worksheet.MaxRows, c2);
		public Range EntireRow => new Range(sheet, r1, 1, r2, Worksheet.MaxColumns);
		public Areas Areas => new Areas(this);
		/// <summary>Rows and row heights are not kept: every row is 15 points high.</summary>
		public double Height => RowCount * 15.0;

		/// <summary>The cell at (row, column) counted from this range's top-left cell, as Cells[r, c] does.</summary>
		public object this[object RowIndex, object ColumnIndex]
		{
			get
			{
				int r = r1 + Convert.ToInt32(RowIndex) - 1, c = c1 + Convert.ToInt32(ColumnIndex) - 1;
				return new Range(sheet, r, c, r, c);
			}
		}

		public Range get_Resize(object RowSize, object ColumnSize)
			=> new Range(sheet, r1, c1, r1 + Convert.ToInt32(RowSize) - 1, c1 + Convert.ToInt32(ColumnSize) - 1);

		/// <summary>No row or column is hidden in the stand-in, so every cell is visible.</summary>
		public Range SpecialCells(XlCellType Type, object Value) => this;

		/// <summary>A scalar for one cell, else a 1-based object[,] (null, double or string).</summary>
		public object get_Value(object RangeValueDataType)
		{
			if (r1 == r2 && c1 == c2)
				return Peek(r1, c1)?.Value;
			Array values = Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
			foreach (var p in Stored())
				values.SetValue(p.Value.Value, Worksheet.Row(p.Key) - r1 + 1, Worksheet.Col(p.Key) - c1 + 1);
			return values;
		}

		/// <summary>A 2-D array (any lower bounds) fills the cells it covers; a scalar fills every cell.
		/// Text that reads as a number in the current culture becomes a number unless the cell is formatted "@".</summary>
		public void set_Value(object RangeValueDataType, object value)
		{
			Array array = value as Array;
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
				{
					if (array == null)
						Put(Cell(r, c), value);
					else if (r - r1 < array.GetLength(0) && c - c1 < array.GetLength(1))
						Put(Cell(r, c), array.GetValue(array.GetLowerBound(0) + r - r1, array.GetLowerBound(1) + c - c1));
				}
		}

		static void Put(Cell cell, object value)
		{
			double number;
			if (value is string text)
			{
				if (text.Length == 0)
					value = null;
				else if (cell.Format != "@" && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number)
					&& !double.IsNaN(number) && !double.IsInfinity(number))
					value = number;
			}
			else if (value != null)
				value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			cell.Value = value;
		}

		/// <summary>The text shown in the top-left cell: numbers through its number format, in the current culture.</summary>
		public string Text => Display(Peek(r1, c1));

		internal static string Display(Cell cell)
		{
			if (cell?.Value == null)
				return string.Empty;
			if (!(cell.Value is double))
				return cell.Value.ToString();
			double number = (double)cell.Value;
			string format = cell.Format;
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (format == null || format == "@" || format == "General" || format == "Standard")
				return number.ToString(culture);
			try
			{
				if (format.IndexOf('h') >= 0) // a time format such as hh:mm:ss or h:mm:ss;@ (Excel's h is .NET's H)
					return DateTime.FromOADate(number).ToString(format.Split(';')[0].Replace('h', 'H'), culture);
				return number.ToString(format.Replace('?', '#'), culture);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException)
			{
				return number.ToString(culture);
			}
		}

		public object NumberFormat
		{
			get { return Peek(r1, c1)?.Format ?? "General"; }
			set { string f = value as string; Each(cell => cell.Format = f == "General" ? null : f); }
		}

		public object NumberFormatLocal
		{
			get { return NumberFormat; }
			set { NumberFormat = value; }
		}

		public object HorizontalAlignment
		{
			set { Each(cell => cell.HorizontalAlignment = value); }
		}

		public Font Font => new Font(this);
		public Borders Borders => new Borders(this);

		/// <summary>Removes values and formats.</summary>
		public void Clear()
		{
			foreach (long key in Stored().Select(p => p.Key).ToList())
				sheet.cells.Remove(key);
		}

		/// <summary>Column widths are not kept, so there is nothing to fit.</summary>
		public object AutoFit() => true;

		public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
		{
			string rowMark = RowAbsolute is bool && !(bool)RowAbsolute ? string.Empty : "$";
			string colMark = ColumnAbsolute is bool && !(bool)ColumnAbsolute ? string.Empty : "$";
			if (r1 == 1 && r2 == Worksheet.MaxRows)
				return colMark + Worksheet.ColumnName(c1) + ":" + colMark + Worksheet.ColumnName(c2);
			if (c1 == 1 && c2 == Worksheet.MaxColumns)
				return rowMark + r1 + ":" + rowMark + r2;
			string first = colMark + Worksheet.ColumnName(c1) + rowMark + r1;
			return r1 == r2 && c1 == c2 ? first : first + ":" + colMark + Worksheet.ColumnName(c2) + rowMark + r2;
		}

		Cell Peek(int r, int c)
		{
			Cell cell;
			sheet.cells.TryGetValue(Worksheet.Key(r, c), out cell);
			return cell;
		}

		Cell Cell(int r, int c)
		{
			long key = Worksheet.Key(r, c);
			Cell cell;
			if (!sheet.cells.TryGetValue(key, out cell))
				sheet.cells[key] = cell = new Cell();
			return cell;
		}

		internal void Each(Action<Cell> action)
		{
			for (int r = r1; r <= r2; r++)
				for (int c = c1; c <= c2; c++)
					action(Cell(r, c));
		}

		// the stored cells inside this range, without walking empty ones
		IEnumerable<KeyValuePair<long, Cell>> Stored()
		{
			if ((long)RowCount * ColumnCount > sheet.cells.Count)
				return sheet.cells.Where(p => Worksheet.Row(p.Key) >= r1 && Worksheet.Row(p.Key) <= r2 && Worksheet.Col(p.Key) >= c1 && Worksheet.Col(p.Key) <= c2);
			return Enumerable.Range(r1, RowCount).SelectMany(r => Enumerable.Range(c1, ColumnCount).Select(c => Worksheet.Key(r, c)))
				.Where(sheet.cells.ContainsKey).Select(k => new KeyValuePair<long, Cell>(k, sheet.cells[k]));
		}
	}

	/// <summary>A range made in the stand-in is always one rectangle, so it is its only area.</summary>
	public class Areas
	{
		readonly Range range;
		internal Areas(Range range) { this.range = range; }
		public int Count => 1;
		public Range this[int Index] => Index == 1 ? range : throw new COMException("Subscript out of range");
	}

	public class Font
	{
		readonly Range range;
		internal Font(Range range) { this.range = range; }
		public object Bold
		{
			set { range.Each(cell => cell.Bold = value); }
		}
	}

	public class Borders
	{
		readonly Range range;
		internal Borders(Range range) { this.range = range; }
		public object LineStyle
		{
			set { range.Each(cell => cell.LineStyle = value); }
		}
	}

	/// <summary>A picture on a sheet. AddPicture keeps the file's bytes, since the caller deletes the file.</summary>
	public class Shape
	{
		public string Name { get; internal set; }
		public float Left { get; internal set; }
		public float Top { get; internal set; }
		public float Width { get; internal set; }
		public string SourceFile { get; internal set; }
		public byte[] Picture { get; internal set; }
	}

	public class Shapes : IEnumerable
	{
		readonly List<Shape> list = new List<Shape>();
		public int Count => list.Count;

		public Shape AddPicture(string Filename, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height)
		{
			Shape shape = new Shape { Name = "Picture " + (list.Count + 1), Left = Left, Top = Top, Width = Width,
				SourceFile = Filename, Picture = File.ReadAllBytes(Filename) };
			list.Add(shape);
			return shape;
		}

		public IEnumerator GetEnumerator() => list.GetEnumerator();
	}
}
