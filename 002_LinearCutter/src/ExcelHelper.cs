/*
 * Reads and writes Excel worksheet ranges through the interop Application held in
 * ExcelApplication. Every range operation resolves its address text through GetRange, which
 * accepts a "sheet!first:last" form, column-only references and row-only references. Failures come
 * back as false or null rather than as exceptions. Writers lay a flat list out row by row into a
 * block as wide as the target range and as tall as needed, anchored at its top-left cell. Number
 * parsing and formatting share one NumberCell instance, whose format, kind and simplify settings
 * persist between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System.Globalization;

public sealed class ExcelHelper {
  /// <summary>
  /// Must be assigned before any method that reaches a worksheet, since none of them checks it for
  /// null.
  /// </summary>
  public Application ExcelApplication;
  // number format for cell to float value
  private NumberCell numberCell = new NumberCell();

  public ExcelHelper() {

  }

  #region Excel Access
  /// <summary>
  /// Splits "Sheet1!A1:B5" into sheet "Sheet1", first cell "A1" and last cell "B5". Without '!' the
  /// sheet is empty, and without ':' the first and last cells get the same text. A separator at
  /// position 0 is not treated as one, so "!A1" keeps the '!' in the cell part.
  /// </summary>
  private void SplitRangeAddress(string excelRange,
                                ref string sheetName,
                                ref string firstCell,
                                ref string lastCell) {
    int ind = excelRange.IndexOf('!');
    string rest = excelRange;
    if (ind > 0) {
      sheetName = excelRange.Substring(0, ind);
      rest = excelRange.Substring(ind + 1);
    } else {
      sheetName = string.Empty;
    }

    ind = rest.IndexOf(':');
    if (ind > 0) {
      firstCell = rest.Substring(0, ind);
      lastCell = rest.Substring(ind + 1);
      return;
    }
    firstCell = rest;
    lastCell = rest;
  }

  /// <summary>
  /// True when no character is 0 to 9, so "C" or "$C" is read as a column-only reference. An empty
  /// string also counts.
  /// </summary>
  private bool ContainsNoDigits(string s) {
    char[] numbers = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
    for (int i = 0; i < s.Length; i++) {
      for (int k = 0; k < 10; k++) {
        if (s[i] == numbers[k]) return false;
      }
    }
    return true;
  }

  /// <summary>
  /// True when every character is a digit or '$', so "5" or "$5" is read as a row-only reference.
  /// This check only runs after the column-only check has failed.
  /// </summary>
  private bool ContainsOnlyDigits(string s) {
    char[] numbers = new char[] { '$', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
    for (int i = 0; i < s.Length; i++) {
      bool found = false;
      for (int k = 0; k < 11; k++) {
        if (s[i] == numbers[k]) {
          found = true;
          break;
        }
      }
      if (!found) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Resolves an address text to a Range on the named sheet, or on the active sheet when no sheet
  /// is given. It returns null for blank text, an unknown sheet or an address Excel rejects.
  /// </summary>
  private Range GetRange(string excelRange,
                  bool visibleCellsOnly) {
    excelRange = excelRange.Trim();
    if (excelRange == string.Empty) {
      return null;
    }
    string firstCell, lastCell;
    Range cellsRange;
    Worksheet worksheet;
    Range visibleCells;
    string sheetName = string.Empty;
    firstCell = string.Empty;
    lastCell = string.Empty;
    SplitRangeAddress(excelRange, ref sheetName, ref firstCell, ref lastCell);
    if (sheetName != string.Empty) {
      worksheet = FindWorksheet(sheetName);
    } else {
      worksheet = (Worksheet)ExcelApplication.ActiveSheet;
    }
    if (worksheet == null) {
      return null;
    }
    object oMissing = System.Reflection.Missing.Value;
    try {
      // Column-only references such as "B:D" become "B$3:D$3" and are widened to whole columns.
      // Row-only ones such as "2:4" become "A2:A4" and are widened to whole rows.
      if (ContainsNoDigits(firstCell) && ContainsNoDigits(lastCell)) {
        firstCell = firstCell + "$3";
        lastCell = lastCell + "$3";
        cellsRange = worksheet.get_Range(firstCell, lastCell);
        cellsRange = cellsRange.EntireColumn;
      } else if (ContainsOnlyDigits(firstCell) && ContainsOnlyDigits(lastCell)) {
        firstCell = "A" + firstCell;
        lastCell = "A" + lastCell;
        cellsRange = worksheet.get_Range(firstCell, lastCell);
        cellsRange = cellsRange.EntireRow;
      } else {
        cellsRange = worksheet.get_Range(firstCell, lastCell);
      }
    } catch {
      return null;
    }
    // This compares the adjusted texts, so a single cell, or a single column or row like "B",
    // returns here without the visible-cells filter.
    if (firstCell.Equals(lastCell)) {
      return cellsRange;
    }
    if (visibleCellsOnly) {
      visibleCells = null;
      try {
        // Any error from SpecialCells yields null, which callers treat as a range that could not
        // be resolved.
        visibleCells = cellsRange.SpecialCells(XlCellType.xlCellTypeVisible, oMissing);
      } catch {
        visibleCells = null;
      }
      return visibleCells;
    } else {
      return cellsRange;
    }
  }

  /// <summary>
  /// Appends the range's cells to values as strings in row-major order, using empty text for empty
  /// cells. It returns false only when the value is not a 2-D array and the range is not a readable
  /// single cell.
  /// </summary>
  public bool CollectValues(Range cells,
                                        ArrayList values) {
    object[,] uniformValues;
    object oMissing = System.Reflection.Missing.Value;

    int maxRowIndex = 0;
    int maxColumnIndex = 0;
    cells.get_Address(oMissing, oMissing, XlReferenceStyle.xlA1, oMissing, oMissing);
    try {
      uniformValues = cells.get_Value(XlRangeValueDataType.xlRangeValueDefault) as object[,];
    } catch {
      uniformValues = null;
    }
    // A single-cell range returns a scalar rather than object[,], so the cast gives null and the
    // displayed Text is used instead.
    if (uniformValues == null) {
      // single value
      if (cells.Count == 1) {
        try {
          values.Add(cells.Text.ToString());
          return true;
        } catch { }
      }
      return false;
    }

    maxRowIndex = uniformValues.GetUpperBound(0);
    maxColumnIndex = uniformValues.GetUpperBound(1);

    // Excel value arrays are 1-based, so both loops run from 1 up to the upper bound inclusive.
    for (int i = 1; i <= maxRowIndex; i++) {
      for (int j = 1; j <= maxColumnIndex; j++) {
        if (uniformValues[i, j] != null) {
          values.Add(uniformValues[i, j].ToString());
        } else {
          values.Add(string.Empty);
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Reads the visible cells of a range into madeChoice as trimmed strings, area by area, and
  /// reports the range's local number format. The result of CollectValues is not checked, so an
  /// area that cannot be read simply adds nothing.
  /// </summary>
  public bool GetRangeValues(string excelRange,
                            ref string[] madeChoice,
                            ref string numberFormat) {
    int index;
    Range rngSelected = GetRange(excelRange, true);
    if (rngSelected == null) {
      return false;
    }
    numberFormat = rngSelected.NumberFormatLocal.ToString();
    int i;
    ArrayList choiceList = new ArrayList();
    for (i = 1; i <= rngSelected.Areas.Count; i++) {
      Range activeField = rngSelected.Areas[i];
      CollectValues(activeField, choiceList);
    }
    madeChoice = new string[choiceList.Count];
    for (index = 0; index < madeChoice.Length; index++) {
      madeChoice[index] = choiceList[index].ToString().Trim();
    }
    return true;
  }

  /// <summary>
  /// Clears every cell past the first gesamtcellanz cells in row-major order, which is the unfilled
  /// tail of the last row. For example, 3 columns, 2 rows and 5 values clear only cell (2,3). Any
  /// error ends the loop silently.
  /// </summary>
  private void ClearSurplusCells(Range cells,
                               int colanz,
                               int zeilenanz,
                               int gesamtcellanz) {
    int j, i;
    int countwert = 0;
    try {
      for (i = 1; i <= zeilenanz; i++) {
        for (j = 1; j <= colanz; j++) {
          countwert = countwert + 1;
          if (countwert > gesamtcellanz) {
            Range cell = (Range)cells.Cells[i, j];
            cell.Clear();
          }
        }
      }
    } catch {
    }
  }

  private void DrawBorders(Range cellsRange) {
    Borders border = cellsRange.Borders;
    border.LineStyle = XlLineStyle.xlContinuous;
  }

  public bool WriteValues(string excelRange,
                                    List<string> values) {
    return WriteValues(excelRange, values, false);
  }

  /// <summary>
  /// Clears the addressed range, then writes the strings row by row into a block that keeps the
  /// range's column count and has just enough rows. It returns false for an empty list or a failed
  /// write, and in both cases the range is already cleared.
  /// </summary>
  public bool WriteValues(string excelRange,
                                    List<string> values,
                                    bool draw_borders) {
    Range cells = GetRange(excelRange, false);
    if (cells == null) {
      return false;
    }
    cells.Clear();
    if (values.Count == 0) {
      return false;
    }

    int zeilenanz = 0;
    int colanz = 0;
    int zeilen = 0;
    int count1 = 0;
    int count2 = 0;

    // Row count is values divided by columns, rounded up. For example, 7 values into a 3-column
    // range give 7/3 = 2, which is raised to 3 rows. The row count read from the range is
    // overwritten.
    colanz = cells.Columns.Count;
    zeilenanz = cells.Rows.Count;
    int totalcellanz = values.Count;
    zeilenanz = totalcellanz / colanz;
    if (zeilenanz * colanz < totalcellanz) {
      zeilenanz++;
    }
    cells = cells.get_Resize(zeilenanz, colanz);
    string[,] tmp = new string[zeilenanz, colanz];

    object oMissing = System.Reflection.Missing.Value;

    for (zeilen = 0; zeilen < zeilenanz; zeilen++) {
      // count1 walks the flat list across all rows while count2 restarts for each row, so the
      // trailing cells of the last row stay null.
      for (count2 = 0; count2 < colanz && count1 < totalcellanz; count1++, count2++) {
        tmp[zeilen, count2] = values[count1];
      }
    }

    try {
      cells.set_Value(oMissing, tmp);
      if (draw_borders) {
        DrawBorders(cells);
      }
    } catch {
      return false;
    }
    return true;
  }



  public bool WriteValues(string excelRange,
                                    string[] values) {
    return WriteValues(excelRange, values, false);
  }

  /// <summary>
  /// Uses the same layout as the list overload, but first formats the block as text ("@"), so Excel
  /// keeps the strings as written instead of converting them to numbers or dates.
  /// </summary>
  public bool WriteValues(string excelRange,
                                    string[] values,
                                    bool draw_borders) {
    Range cells = GetRange(excelRange, false);
    if (cells == null) {
      return false;
    }
    cells.Clear();
    if (values.Length == 0) {
      return false;
    }

    int zeilenanz = 0;
    int colanz = 0;
    int zeilen = 0;
    int count1 = 0;
    int count2 = 0;

    colanz = cells.Columns.Count;
    zeilenanz = cells.Rows.Count;
    int totalcellanz = values.Length;
    zeilenanz = totalcellanz / colanz;
    if (zeilenanz * colanz < totalcellanz) {
      zeilenanz++;
    }
    cells = cells.get_Resize(zeilenanz, colanz);
    string[,] tmp = new string[zeilenanz, colanz];

    object oMissing = System.Reflection.Missing.Value;

    for (zeilen = 0; zeilen < zeilenanz; zeilen++) {
      for (count2 = 0; count2 < colanz && count1 < totalcellanz; count1++, count2++) {
        tmp[zeilen, count2] = values[count1];
      }
    }

    try {
      cells.NumberFormat = "@";
      cells.set_Value(oMissing, tmp);
      if (draw_borders) {
        DrawBorders(cells);
      }
    } catch {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Applies a local number format unless it is empty or NumberCell.IsRationalText accepts it. In
  /// either of those cases the cell keeps its format and the call still returns true.
  /// </summary>
  public bool SetNumberFormat(string cellname,
                                      string format) {
    Range cell = GetRange(cellname, false);
    if (cell == null) {
      return false;
    }
    try {
      if (!string.IsNullOrEmpty(format) && !NumberCell.IsRationalText(format)) {
        cell.NumberFormatLocal = format;
      }
    } catch {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Writes doubles in the same row-major block layout as WriteValues. When
  /// NumberCell.IsRationalText accepts the format, each value is rendered to text by the shared
  /// NumberCell in date mode. Otherwise values are written as doubles, rounded through NumberCell
  /// when IsFraction accepts the format, and the format itself is applied to the block.
  /// </summary>
  public bool WriteNumbers(string excelRange,
                                   DoubleSortableList values,
                                   string format,
                                   bool draw_borders,
                                   bool single_line) {
    Range cells = GetRange(excelRange, false);
    if (cells == null) {
      return false;
    }
    cells.Clear();
    if (values.GetCount() == 0) {
      return false;
    }
    int rows;
    int colanz = 0;
    int zeilen = 0;
    int count1 = 0;
    int count2 = 0;

    colanz = cells.Columns.Count;
    rows = cells.Rows.Count;

    double[,] tmp = null;
    int totalcellanz;
    totalcellanz = values.GetCount();
    rows = totalcellanz / colanz;
    if (rows * colanz < totalcellanz) {
      rows++;
    }
    cells = cells.get_Resize(rows, colanz);
    tmp = null;
    string[,] tmp_s = null;

    bool is_date = NumberCell.IsRationalText(format);
    bool is_number = NumberCell.IsFraction(format);

    // init format helper
    if (is_date) {
      tmp_s = new string[rows, colanz];
      numberCell.SetFormat(format);
      numberCell.SetKind(NumberKind.Date);
    } else {
      tmp = new double[rows, colanz];
      numberCell.SetFormat(format);
      numberCell.SetKind(is_number ? NumberKind.Number : NumberKind.Other);
    }
    // These settings stay on the shared numberCell after the call, where WriteFormattedNumbers and
    // GetNumberFormatHelper callers will see them.
    numberCell.SetSimplify(single_line);

    object oMissing = System.Reflection.Missing.Value;

    for (zeilen = 0; zeilen < rows; zeilen++) {
      for (count2 = 0; count2 < colanz && count1 < totalcellanz; count1++, count2++) {
        if (is_date) {
          // NaN becomes an empty string in text mode but 0.0 in numeric mode.
          if (!double.IsNaN(values[count1])) {
            numberCell.SetValue(values[count1]);
            tmp_s[zeilen, count2] = numberCell.GetFormattedText();
          } else {
            tmp_s[zeilen, count2] = string.Empty;
          }
        } else {
          if (!double.IsNaN(values[count1])) {
            if (is_number) {
              // numbers are rounded by the format
              numberCell.SetValue(values[count1]);
              tmp[zeilen, count2] = numberCell.GetValue();
            } else {
              tmp[zeilen, count2] = values[count1];
            }
          } else {
            tmp[zeilen, count2] = 0.0;
          }
        }
      }
    }

    try {
      if (!is_date) {
        if (format != string.Empty) {
          cells.NumberFormatLocal = format;
        }
        cells.set_Value(oMissing, tmp);
      } else {
        cells.set_Value(oMissing, tmp_s);
      }
      if (draw_borders) {
        DrawBorders(cells);
      }
    } catch {
      return false;
    }
    // The double array fills unused trailing cells of the last row with 0, so those cells are
    // cleared again here.
    ClearSurplusCells(cells, colanz, rows, totalcellanz);
    return true;
  }


  public bool WriteNumbers(string excelRange,
                                   DoubleSortableList values,
                                   bool draw_borders,
                                   bool single_line) {
    return WriteNumbers(excelRange, values, string.Empty, draw_borders, single_line);
  }

  /// <summary>
  /// Guesses whether sample texts hold decimal numbers. The first text IsRationalText accepts ends
  /// the scan with false, and the first one IsFraction accepts ends it with true. Otherwise the
  /// scan tracks the longest decimal tail for the current culture. If that tail exceeds 6
  /// characters and the built sample parses, MathTools.ToFraction decides, and outputs below 50 and
  /// 100 count as decimal.
  /// </summary>
  private bool ContainsDecimalValues(string[] values) {
    string strNumber;
    int pnt;
    int max_cnt = 0;
    string sample = string.Empty;
    foreach (string strTmp in values) {
      if (NumberCell.IsRationalText(strTmp)) {
        return false;
      }
      if (NumberCell.IsFraction(strTmp)) {
        return true;
      }
      strNumber = NumberCell.KeepNumericChars(strTmp);
      pnt = strNumber.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
      if (pnt > 0) {
        // cnt counts the separator and every character after it. For example, "3.1415926" with '.'
        // gives 8.
        int cnt = strNumber.Length - pnt;
        if (cnt > max_cnt) {
          max_cnt = cnt;
          sample = "." + strNumber.Substring(pnt);
        }
      }
    }

    // are there more than 6 digits?
    // is there a typical real number?
    if (max_cnt > 6) {
      double d;
      if (double.TryParse(sample, out d)) {
        int left;
        int right;
        MathTools.ToFraction(d, true, 3, out left, out right);
        if (left < 50 && right < 100) {
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Reads rather than writes. It parses each visible cell's text into values through the shared
  /// NumberCell, using the range's own local format, or "#.#" when that format is empty and the
  /// texts look decimal. Empty texts become invalidDefault. A parse error either adds
  /// invalidDefault or, with throwOnInvalid, returns false with values partly filled.
  /// </summary>
  public bool WriteFormattedNumbers(string excelRange,
                                   DoubleSortableList values,
                                   double invalidDefault,
                                   bool throwOnInvalid,
                                   bool single_line,
                                   out string format) {
    string[] oStrings = new string[1];
    format = string.Empty;
    if (!GetRangeValues(excelRange, ref oStrings, ref format)) {
      return false;
    }
    if (string.IsNullOrEmpty(format) && ContainsDecimalValues(oStrings)) {
      format = "#.#";
    }
    numberCell.SetFormat(format);
    numberCell.SetSimplify(single_line);
    // values is emptied but keeps room for one entry per cell.
    values.EnsureCapacity(oStrings.Length);
    values.SetCount(0);
    int max_decimal_digits_found = 0;
    string strValue;
    for (int i = 0; i < oStrings.Length; i++) {
      try {
        strValue = oStrings[i];
        if (!string.IsNullOrEmpty(strValue)) {
          numberCell.ParseFormattedText(strValue);
          values.Add(numberCell.GetValue());

          // For date or number kinds the running maximum takes the part count, and it becomes at
          // least 1 once any such value has been parsed.
          if (numberCell.GetKind() == NumberKind.Date ||
              numberCell.GetKind() == NumberKind.Number) {
            if (max_decimal_digits_found < numberCell.GetPartCount()) {
              max_decimal_digits_found = numberCell.GetPartCount();
            } else if (max_decimal_digits_found < 1) {
              max_decimal_digits_found = 1;
            }
          }
        } else {
          values.Add(invalidDefault);
        }
      } catch {
        if (throwOnInvalid) {
          return false;
        } else {
          values.Add(invalidDefault);
        }
      }
    }

    if (max_decimal_digits_found > 0) {
      string pattern = new string('?', max_decimal_digits_found);
      // The kind tested here is the one left by the last parsed text. In the date case the format
      // is set to "h:mm:ss;@" whatever the count. A number format becomes "0." plus one '?' per
      // part, so 3 gives "0.???", and it replaces only an empty or "Standard" format.
      if (numberCell.GetKind() == NumberKind.Date) {
        format = string.Format("h:mm:ss;@", pattern);
      } else {
        if (string.IsNullOrEmpty(format) || format.Equals("Standard", StringComparison.InvariantCultureIgnoreCase)) {
          format = string.Format("0.{0}", (object)pattern);
        }
      }
    }
    return true;
  }

  public bool WriteIntegers(string excelRange,
                                    IndexCollection values) {
    return WriteIntegers(excelRange, values, false, false);
  }

  public bool WriteIntegers(string excelRange,
                                    IndexCollection values,
                                    bool format_as_date) {
    return WriteIntegers(excelRange, values, format_as_date, false);
  }

  /// <summary>
  /// Writes integers in the row-major block layout, formatting the block as "hh:mm:ss" or "0"
  /// before writing. Cells past the last value, which the int array fills with 0, are cleared
  /// afterwards.
  /// </summary>
  public bool WriteIntegers(string excelRange,
                                    IndexCollection values,
                                    bool format_as_date,
                                    bool draw_borders) {
    Range cells = GetRange(excelRange, false);
    if (cells == null) {
      return false;
    }
    cells.Clear();
    if (values.GetCount() == 0) {
      return false;
    }
    int rows;
    int colanz = 0;
    int zeilen = 0;
    int count1 = 0;
    int count2 = 0;

    colanz = cells.Columns.Count;
    rows = cells.Rows.Count;

    int totalcellanz;
    totalcellanz = values.GetCount();
    rows = totalcellanz / colanz;
    if (rows * colanz < totalcellanz) {
      rows++;
    }
    cells = cells.get_Resize(rows, colanz);
    if (format_as_date) {
      cells.NumberFormat = "hh:mm:ss";
    } else {
      cells.NumberFormat = "0";
    }
    int[,] tmp = new int[rows, colanz];


    object oMissing = System.Reflection.Missing.Value;

    for (zeilen = 0; zeilen < rows; zeilen++) {
      for (count2 = 0; count2 < colanz && count1 < totalcellanz; count1++, count2++) {
        tmp[zeilen, count2] = values[count1];
      }
    }

    try {
      cells.set_Value(oMissing, tmp);
      if (draw_borders) {
        DrawBorders(cells);
      }
    } catch {
      return false;
    }

    ClearSurplusCells(cells, colanz, rows, totalcellanz);
    return true;

  }

  /// <summary>
  /// Reads the visible cells of a range and parses each one with int.Parse under the current
  /// culture. Empty text gives invalidDefault. A parse failure either gives invalidDefault or, with
  /// throwOnInvalid, returns false with values partly filled.
  /// </summary>
  public bool WriteIntegerStrings(string excelRange,
                                    IndexCollection values,
                                    int invalidDefault,
                                    bool throwOnInvalid) {
    int index;
    string[] oStrings = new string[1];
    string strValue;

    string numberFormat = string.Empty;
    if (!GetRangeValues(excelRange, ref oStrings, ref numberFormat)) {
      return false;
    }
    values.EnsureCapacity(oStrings.Length);
    values.SetCount(0);
    for (index = 0; index < oStrings.Length; index++) {
      try {
        strValue = oStrings[index];
        if (!string.IsNullOrEmpty(strValue)) {
          values.Add(int.Parse(strValue));
        } else {
          values.Add(invalidDefault);
        }
      } catch {
        if (throwOnInvalid) {
          return false;
        } else {
          values.Add(invalidDefault);
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Shows Excel's InputBox with type 8, so the user selects a range, and cancelling yields a
  /// non-Range value and false. On success cellName becomes an absolute address prefixed by the
  /// sheet, and by "[Book]" when the workbook is not the active one, for example
  /// "[Book2]Data!$A$1:$B$4".
  /// </summary>
  public bool PromptForRange(ref string cellName,
                                   string title,
                                   string prompt) {

    var optional = Missing.Value;
    object gr;
    // A non-empty cellName is offered as the default answer.
    if (cellName != string.Empty) {
      gr = ExcelApplication.InputBox(prompt, title, cellName, optional, optional, optional, optional, 8);
    } else {
      gr = ExcelApplication.InputBox(prompt, title, optional, optional, optional, optional, optional, 8);
    }
    if (!(gr is Range)) {
      return false;
    }
    Range range = (Range)gr;
    if (range != null) {
      cellName = range.Worksheet.Name + "!";
      if (range.Worksheet != null) {
        Workbook wk = (Workbook)range.Worksheet.Parent;
        if (wk != ExcelApplication.Application.ActiveWorkbook) {
          cellName = "[" + wk.Name + "]";
          cellName += range.Worksheet.Name + "!";
        }
      }
      cellName += range.get_Address(true, true, XlReferenceStyle.xlA1, optional, optional);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Looks up a sheet by name, ignoring case through ToUpper. A name like "'[Book2]Data'" is
  /// searched in the open workbook "Book2" for sheet "Data", with the sheet part ending at the next
  /// apostrophe; any other name is searched in the active workbook. Any error gives null.
  /// </summary>
  public Worksheet FindWorksheet(string srcSheetname) {
    try {
      int pos1 = srcSheetname.IndexOf('[');
      int pos2 = srcSheetname.IndexOf(']');
      Workbook wb = null;

      if (pos1 != -1 && pos2 != -1) {
        string swb = srcSheetname.Substring(pos1 + 1, (pos2 - pos1 - 1));
        try {
          wb = ExcelApplication.Workbooks[swb];
        } catch {
          return null;
        }
        pos1 = srcSheetname.IndexOf('\'', pos2 + 1);
        if (pos1 != -1) {
          srcSheetname = srcSheetname.Substring(pos2 + 1, pos1 - pos2 - 1);
        } else {
          srcSheetname = srcSheetname.Substring(pos2 + 1);
        }
      } else {
        wb = ExcelApplication.ActiveWorkbook;
      }
      if (wb == null) {
        return null;
      }
      int anz = wb.Worksheets.Count;
      Worksheet ws = null;
      string name;
      string match = srcSheetname.ToUpper();  // Tabellenuppercase
      for (int i = 1; i <= anz; i++) {
        ws = (Worksheet)wb.Worksheets[i];
        if (ws != null) {
          name = ws.Name.ToUpper();
          if (name == match) {
            return ws;
          }
        }
      }
    } catch { }
    return null;
  }

  /// <summary>
  /// Returns the found sheet, or otherwise appends a new sheet after the last one of the active
  /// workbook under the given name. The lookup can search another workbook when the name has
  /// brackets, but creation always uses the active one.
  /// </summary>
  public Worksheet GetOrCreateWorksheet(string srcSheetname) {
    // first try to find worksheet
    Worksheet destWs = FindWorksheet(srcSheetname);
    // found -> return worksheet
    if (destWs != null) {
      return destWs;
    }
    // Tabelle neu anlegen

    var optional = Missing.Value;
    int count = ExcelApplication.ActiveWorkbook.Worksheets.Count;
    var last = ExcelApplication.ActiveWorkbook.Worksheets[count];
    destWs = (Worksheet)ExcelApplication.ActiveWorkbook.Worksheets.Add(optional, last, 1, XlSheetType.xlWorksheet);
    destWs.Name = srcSheetname;
    return destWs;
  }

  /// <summary>
  /// Autofits sheet!fromCell:toCell as GetRange resolves it, so plain column letters select whole
  /// columns.
  /// </summary>
  public void AutoFitColumns(string sheetName, string fromCell, string toCell) {
    // adjust column width
    string refAA = string.Format("{0}!{1}:{2}", sheetName, fromCell, toCell);
    Range colsA = GetRange(refAA, false);
    if (colsA != null) {
      colsA.AutoFit();
    }
  }

  public void BoldRange(string cellName) {
    Range cell = GetRange(cellName, false);
    if (cell != null) {
      cell.Font.Bold = true;
    }
  }

  public void CenterAlignRange(string cellName) {
    Range cell = GetRange(cellName, false);
    if (cell != null) {
      cell.HorizontalAlignment = XlHAlign.xlHAlignCenter;
    }
  }

  public void RightAlignRange(string cellName) {
    Range cell = GetRange(cellName, false);
    if (cell != null) {
      cell.HorizontalAlignment = XlHAlign.xlHAlignRight;
    }
  }

  /// <summary>
  /// Converts a 0-based column number to letters: 0 to 25 give one letter, 26 to 701 give two, and
  /// higher numbers give three. For example, 27 becomes 1 after subtracting 26, giving "A" then
  /// "B", so "AB". 702 gives "AAA".
  /// </summary>
  public static string ColumnLetters(int nr) {
    char tmp;
    if (nr < 26) {
      tmp = Convert.ToChar(65 + nr);
      return tmp.ToString();
    }
    char tmp2;
    if (nr < 702) {
      nr -= 26;
      tmp = Convert.ToChar(65 + (nr / 26));
      tmp2 = Convert.ToChar(65 + (nr % 26));
      return tmp.ToString() + tmp2.ToString();
    }
    nr -= 702;
    int anzahl = nr / 676;
    char index;
    tmp = Convert.ToChar(65 + anzahl);

    nr = nr % 676;
    tmp2 = Convert.ToChar(65 + (nr / 26));
    index = Convert.ToChar(65 + (nr % 26));
    return tmp.ToString() + tmp2.ToString() + index.ToString();
  }

  /// <summary>
  /// Inverse of ColumnLetters for one or two uppercase letters. For example, "AB" gives (0+1)*26+1
  /// = 27. Any letters after the second are ignored.
  /// </summary>
  public static int ColumnIndex(string alph) {
    if (alph.Length == 1) {
      return Convert.ToInt32(alph[0]) - 65;
    }
    int first = Convert.ToInt32(alph[0]) - 65;
    int second = Convert.ToInt32(alph[1]) - 65;
    return (first + 1) * 26 + second;
  }

  /// <summary>
  /// Counts the cells read from row 3 of the active sheet, since "$3" becomes "A$3" and is widened
  /// to the entire row. It returns 256 when the range cannot be read.
  /// </summary>
  public int CountRangeValues() {
    string[] input = new string[0];
    string numberFormat = string.Empty;
    if (GetRangeValues("$3", ref input, ref numberFormat)) {
      return input.Length;
    } else {
      return 256;
    }
  }

  public void ClearActiveSheet() {
    Worksheet sheet = (Worksheet)ExcelApplication.ActiveSheet; ;
    if (sheet != null && sheet.UsedRange != null) {
      sheet.UsedRange.Clear();
    }
  }

  /// <summary>
  /// Probes Excel by switching Interactive off and on again. It returns true only when Excel was
  /// interactive and the switch threw. It returns false when Excel was not interactive or the
  /// switch succeeded.
  /// </summary>
  public bool TryResetInteractive() {
    // excel is busy when the interactive property cannot be toggled
    bool excelBusy;
    if (ExcelApplication.Interactive) {
      try {
        ExcelApplication.Interactive = false;
        ExcelApplication.Interactive = true;
        excelBusy = false;
      } catch {
        excelBusy = true;
      }
    } else {
      return false;
    }
    return excelBusy;
  }

  /// <summary>
  /// Sends the key "2" and waits for it to be handled, but only when the probe reports true.
  /// </summary>
  public void SendRefreshKeys() {
    if (TryResetInteractive()) {
      try {
        ExcelApplication.SendKeys("2", true);
      } catch { }
    }
  }

  /// <summary>
  /// Offsets a column by anz. For example, ("B", 3) gives 1+3 = 4, which is "E".
  /// </summary>
  public static string ColumnLetters(string alph, int anz) {
    int nr = ColumnIndex(alph) + anz;
    return ColumnLetters(nr);
  }

  /// <summary>
  /// Exposes the shared NumberCell, so callers read and change the same settings the read and write
  /// methods use.
  /// </summary>
  public NumberCell GetNumberFormatHelper() {
    return numberCell;
  }
  #endregion Excel Access
}
