/*
 * Wraps an Excel Application COM object so callers can read and write blocks of cells addressed by
 * text such as "Sheet1!A1:C4", "[Book.xlsx]Data!B2", "A:C" or "2:4". Every range-based method
 * resolves its address through GetRange, which splits it with SplitAddress, finds the sheet
 * through WorkSheetByName or the active sheet, and widens column-only or row-only references to
 * whole columns or rows. Writers clear the target, resize it to just enough rows to hold the list
 * filled row by row, build a 2D array and assign it in one call; readers collect strings area by
 * area and then convert them. One FloatConvert instance keeps format, type and exactness settings
 * between calls, so its setters must run before each conversion that depends on them. AppObject
 * must be assigned before any instance method that reaches Excel.
 */
namespace MsOfficeSupport {
    using Microsoft.Office.Interop.Excel;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using Utilities;
    
    public class ExcelSupport {        
        
        /// <summary>
        /// Excel application every instance member works against; GetRange falls back to its
        /// ActiveSheet and WorkSheetByName to its ActiveWorkbook when an address names no sheet or
        /// workbook.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Application AppObject;
        
        /// <summary>
        /// Shared converter; the double readers and writers reset its cell format, type and exact
        /// flag on each call, and the FloatConvert property hands out this same instance, so
        /// settings made outside persist into later calls.
        /// </summary>
        private FloatConvert floatConvert = new FloatConvert();
        
        public ExcelSupport() {
        }
        
        /// <summary>
        /// Splits at the first '!' and then at the first ':'. Example: "Sheet1!A1:B5" gives
        /// "Sheet1", "A1", "B5"; "C3" gives an empty sheet name and "C3" for both cells. A
        /// separator at position 0 is not treated as one, so the whole text stays in the cell part.
        /// A bracketed workbook prefix stays inside the sheet name for WorkSheetByName to take
        /// apart.
        /// </summary>
        private void SplitAddress(string address, ref string sheetName, ref string firstCell, ref string lastCell) {
            int separator = address.IndexOf('!');
            string cells = address;
            if ((separator > 0)) {
                sheetName = address.Substring(0, separator);
                cells = address.Substring((separator + 1));
            }
            else {
                sheetName = string.Empty;
            }
            separator = cells.IndexOf(':');
            if ((separator > 0)) {
                firstCell = cells.Substring(0, separator);
                lastCell = cells.Substring((separator + 1));
            }
            else {
                firstCell = cells;
                lastCell = cells;
            }
        }
        
        /// <summary>
        /// Detects column-only references such as "B" or "$C"; an empty string also counts as
        /// having no digits.
        /// </summary>
        private bool HasNoDigits(string text) {
            char[] digits = new char[] {
                    '0',
                    '1',
                    '2',
                    '3',
                    '4',
                    '5',
                    '6',
                    '7',
                    '8',
                    '9'};
            for (int position = 0; (position < text.Length); position = (position + 1)) {
                for (int digit = 0; (digit < 10); digit = (digit + 1)) {
                    if ((text[position] == digits[digit])) {
                        return false;
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Detects row-only references made of '$' and digits, such as "5" or "$12"; letters make
        /// it false, and an empty string yields true.
        /// </summary>
        private bool IsRowReference(string text) {
            char[] allowed = new char[] {
                    '$',
                    '0',
                    '1',
                    '2',
                    '3',
                    '4',
                    '5',
                    '6',
                    '7',
                    '8',
                    '9'};
            for (int position = 0; (position < text.Length); position = (position + 1)) {
                bool found = false;
                for (int index = 0; (index < 11); index = (index + 1)) {
                    if ((text[position] == allowed[index])) {
                        found = true;
                        break;
                    }
                }
                if ((found == false)) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns null for an empty address, a sheet that cannot be found, or any exception from
        /// get_Range, so callers only need a null check. With visibleOnly, multi-cell ranges are
        /// narrowed to their visible cells, which may split them into several areas.
        /// </summary>
        private Range GetRange(string address, bool visibleOnly) {
            address = address.Trim();
            if ((address == string.Empty)) {
                return null;
            }
            string firstCell = string.Empty;
            string lastCell = string.Empty;
            string sheetName = string.Empty;
            this.SplitAddress(address, ref sheetName, ref firstCell, ref lastCell);
            Worksheet sheet;
            if ((sheetName != string.Empty)) {
                sheet = this.WorkSheetByName(sheetName);
            }
            else {
                sheet = ((Worksheet)(this.AppObject.ActiveSheet));
            }
            if ((sheet == null)) {
                return null;
            }
            Microsoft.Office.Interop.Excel.Range range;
            object missing = Missing.Value;
            try {
                // Column reference: "A:C" becomes "A$3" and "C$3", and EntireColumn widens that
                // block to the full columns A through C, so the row used as anchor does not affect
                // the result.
                if ((this.HasNoDigits(firstCell) && this.HasNoDigits(lastCell))) {
                    firstCell = (firstCell + "$3");
                    lastCell = (lastCell + "$3");
                    range = sheet.get_Range(firstCell, lastCell);
                    range = range.EntireColumn;
                }
                else {
                    // Row reference: "2:4" becomes "$B2" and "$B4", and EntireRow widens it to all
                    // of rows 2 through 4 whatever column was used as anchor.
                    if ((this.IsRowReference(firstCell) && this.IsRowReference(lastCell))) {
                        firstCell = ("$B" + firstCell);
                        lastCell = ("$B" + lastCell);
                        range = sheet.get_Range(firstCell, lastCell);
                        range = range.EntireRow;
                    }
                    else {
                        range = sheet.get_Range(firstCell, lastCell);
                    }
                }
            }
            catch {
                return null;
            }
            // Compares the possibly rewritten cell strings, so a single cell, a single column ("A"
            // gives "A$3" twice) or a single row is returned without the visible-cells filter.
            if (firstCell.Equals(lastCell)) {
                return range;
            }
            else {
                // SpecialCells keeps only visible cells, skipping rows or columns hidden for
                // example by filtering; any exception it raises turns into a null result, which
                // callers treat as failure.
                if (visibleOnly) {
                    Microsoft.Office.Interop.Excel.Range visibleCells = null;
                    try {
                        visibleCells = range.SpecialCells(XlCellType.xlCellTypeVisible, missing);
                    }
                    catch {
                        visibleCells = null;
                    }
                    return visibleCells;
                }
                else {
                    return range;
                }
            }
        }
        
        /// <summary>
        /// Appends the range's values to aList in row-major order and returns whether anything was
        /// read. For a multi-cell range get_Value yields a 1-based object[,]; for a single cell it
        /// yields a scalar, the cast gives null, and the fallback below reads the cell's displayed
        /// Text instead.
        /// </summary>
        public bool GetRangeAsStrings(Microsoft.Office.Interop.Excel.Range aRange, ArrayList aList) {
            object[,] values;
            object missing = Missing.Value;
            int rowCount = 0;
            int columnCount = 0;
            aRange.get_Address(missing, missing, XlReferenceStyle.xlA1, missing, missing);
            try {
                values = aRange.get_Value(XlRangeValueDataType.xlRangeValueDefault) as object[,];
            }
            catch {
                values = null;
            }
            if ((values == null)) {
                // Text is the cell as shown with its number format; if reading it fails, or a
                // multi-cell range produced no array, the method returns false without adding
                // anything.
                if ((aRange.Count == 1)) {
                    try {
                        aList.Add(aRange.Text.ToString());
                        return true;
                    }
                    catch {
                    }
                }
                return false;
            }
            else {
                // The array is 1-based, so the upper bounds equal the row and column counts: a 2x3
                // range gives bounds 2 and 3 and adds six strings.
                rowCount = values.GetUpperBound(0);
                columnCount = values.GetUpperBound(1);
                for (int row = 1; (row <= rowCount); row = (row + 1)) {
                    for (int column = 1; (column <= columnCount); column = (column + 1)) {
                        if ((values[row, column] != null)) {
                            aList.Add(values[row, column].ToString());
                        }
                        else {
                            // Empty cells add an empty string so every cell keeps its position in
                            // the flat list.
                            aList.Add(string.Empty);
                        }
                    }
                }
                return true;
            }
        }
        
        /// <summary>
        /// Reads only visible cells and returns false when the address does not resolve.
        /// aCellFormat receives the range's local number format as text; aList is replaced by a new
        /// array of trimmed strings.
        /// </summary>
        public bool GetRangeCellsAsStrings(string aAddress, ref string[] aList, ref string aCellFormat) {
            int index;
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, true);
            if ((range == null)) {
                return false;
            }
            aCellFormat = range.NumberFormatLocal.ToString();
            ArrayList values = new ArrayList();
            // A filtered range can consist of several separate areas; each is appended in turn,
            // row-major within the area. An area that cannot be read adds nothing, so the list can
            // be shorter than the visible cell count.
            for (int area = 1; (area <= range.Areas.Count); area = (area + 1)) {
                Microsoft.Office.Interop.Excel.Range areaRange = range.Areas[area];
                this.GetRangeAsStrings(areaRange, values);
            }
            aList = new string[values.Count];
            for (index = 0; (index < aList.Length); index = (index + 1)) {
                aList[index] = values[index].ToString().Trim();
            }
            return true;
        }
        
        /// <summary>
        /// Clears cells whose row-major position is beyond valueCount, i.e. the unfilled tail of
        /// the last row. Example: 3 columns and 7 values give 3 rows; cells 8 and 9 (row 3, columns
        /// 2 and 3) are cleared. Numeric arrays leave 0 in those slots, so without this the sheet
        /// would show zeros there. Exceptions are ignored.
        /// </summary>
        private void ClearSurplusCells(Microsoft.Office.Interop.Excel.Range range, int columnCount, int rowCount, int valueCount) {
            int column;
            int cellCount = 0;
            try {
                for (int row = 1; (row <= rowCount); row = (row + 1)) {
                    for (column = 1; (column <= columnCount); column = (column + 1)) {
                        cellCount = (cellCount + 1);
                        if ((cellCount > valueCount)) {
                            ((Microsoft.Office.Interop.Excel.Range)(range.Cells[row, column])).Clear();
                        }
                    }
                }
            }
            catch {
            }
        }
        
        /// <summary>
        /// Sets a continuous line style through the range's Borders collection.
        /// </summary>
        private void SetBorders(Microsoft.Office.Interop.Excel.Range range) {
            range.Borders.LineStyle = XlLineStyle.xlContinuous;
        }
        
        public bool SetRangeCellsAsStrings(string aAddress, System.Collections.Generic.List<string> aList) {
            return this.SetRangeCellsAsStrings(aAddress, aList, false);
        }
        
        /// <summary>
        /// The address fixes the column count; the row count becomes ceil(values / columns).
        /// Example: "A1:C1" with 7 values gives 7 / 3 = 2, and 2 * 3 &lt; 7 raises it to 3, so the
        /// block written is A1:C3 whatever height the address had.
        /// </summary>
        public bool SetRangeCellsAsStrings(string aAddress, System.Collections.Generic.List<string> aList, bool aUseBorder) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range == null)) {
                return false;
            }
            // The target is cleared before the emptiness check, so an empty list still wipes the
            // addressed range and then reports false.
            range.Clear();
            if ((aList.Count == 0)) {
                return false;
            }
            int index = 0;
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            int valueCount = aList.Count;
            rowCount = (valueCount / columnCount);
            if (((rowCount * columnCount) 
                        < valueCount)) {
                rowCount = (rowCount + 1);
            }
            range = range.get_Resize(rowCount, columnCount);
            // Slots past the last value stay null. Unlike the array overload, this one sets no
            // text number format before writing.
            string[,] values = new string[rowCount, columnCount];
            object missing = Missing.Value;
            for (int row = 0; (row < rowCount); row = (row + 1)) {
                for (int column = 0; ((column < columnCount) 
                            && (index < valueCount)); column = (column + 1)) {
                    values[row, column] = aList[index];
                    index = (index + 1);
                }
            }
            try {
                range.set_Value(missing, values);
                if (aUseBorder) {
                    this.SetBorders(range);
                }
            }
            catch {
                return false;
            }
            return true;
        }
        
        public bool SetRangeCellsAsStrings(string aAddress, string[] aList) {
            return this.SetRangeCellsAsStrings(aAddress, aList, false);
        }
        
        /// <summary>
        /// Same sizing and filling as the List overload, but the resized range gets the text format
        /// "@" before the values are assigned.
        /// </summary>
        public bool SetRangeCellsAsStrings(string aAddress, string[] aList, bool aUseBorder) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range == null)) {
                return false;
            }
            range.Clear();
            if ((aList.Length == 0)) {
                return false;
            }
            int index = 0;
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            int valueCount = aList.Length;
            rowCount = (valueCount / columnCount);
            if (((rowCount * columnCount) 
                        < valueCount)) {
                rowCount = (rowCount + 1);
            }
            range = range.get_Resize(rowCount, columnCount);
            string[,] values = new string[rowCount, columnCount];
            object missing = Missing.Value;
            for (int row = 0; (row < rowCount); row = (row + 1)) {
                for (int column = 0; ((column < columnCount) 
                            && (index < valueCount)); column = (column + 1)) {
                    values[row, column] = aList[index];
                    index = (index + 1);
                }
            }
            try {
                // The format must be set before set_Value so the strings are stored as text and
                // not reinterpreted by Excel as numbers or dates.
                range.NumberFormat = "@";
                range.set_Value(missing, values);
                if (aUseBorder) {
                    this.SetBorders(range);
                }
            }
            catch {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Applies aCellFormat as the local number format unless it is empty or
        /// FloatConvert.IsDateTime accepts it; a skipped format still returns true, and false comes
        /// only from an unresolved address or an exception.
        /// </summary>
        public bool SetRangeNumberFormat(string aAddress, string aCellFormat) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range == null)) {
                return false;
            }
            try {
                if (((string.IsNullOrEmpty(aCellFormat) == false) 
                            && (FloatConvert.IsDateTime(aCellFormat) == false))) {
                    range.NumberFormatLocal = aCellFormat;
                }
            }
            catch {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Writes doubles into a block sized like the string writers (columns from the address,
        /// rows = ceil(count / columns)). A date-time format writes texts made by floatConvert; a
        /// date-only format writes the converter's double for each value; any other format writes
        /// the raw doubles. NaN becomes an empty text in date-time mode and 0 otherwise. An empty
        /// list clears the target and returns false.
        /// </summary>
        public bool SetRangeCellsAsDouble(
                    string aAddress, 
                    Utilities.DoubleValues aList, 
                    string aCellFormat, 
                    bool aUseBorder, 
                    bool aIsExact) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range == null)) {
                return false;
            }
            range.Clear();
            if ((aList.Count == 0)) {
                return false;
            }
            int index = 0;
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            int valueCount = aList.Count;
            rowCount = (valueCount / columnCount);
            if (((rowCount * columnCount) 
                        < valueCount)) {
                rowCount = (rowCount + 1);
            }
            range = range.get_Resize(rowCount, columnCount);
            double[,] numbers = null;
            string[,] texts = null;
            // The date-time test takes precedence: when it is true the text branch is used
            // whatever IsDateOnlyFormat returns.
            bool isDateTime = FloatConvert.IsDateTime(aCellFormat);
            bool isDateOnly = FloatConvert.IsDateOnlyFormat(aCellFormat);
            if (isDateTime) {
                texts = new string[rowCount, columnCount];
                this.floatConvert.SetCellFormat(aCellFormat);
                this.floatConvert.SetCellType(FloatNumberTypes.fmtDateTime);
            }
            else {
                numbers = new double[rowCount, columnCount];
                this.floatConvert.SetCellFormat(aCellFormat);
                this.floatConvert.SetCellType(
                    (isDateOnly
                                ? FloatNumberTypes.fmtDate
                                : FloatNumberTypes.fmtFloat));
            }
            // The exact flag stays set on the shared converter after this call.
            this.floatConvert.SetExact(aIsExact);
            object missing = Missing.Value;
            for (int row = 0; (row < rowCount); row = (row + 1)) {
                for (int column = 0; ((column < columnCount) 
                            && (index < valueCount)); column = (column + 1)) {
                    if (isDateTime) {
                        if ((double.IsNaN(aList[index]) == false)) {
                            this.floatConvert.SetValue(aList[index]);
                            texts[row, column] = this.floatConvert.GetStringValue();
                        }
                        else {
                            texts[row, column] = string.Empty;
                        }
                    }
                    else {
                        if ((double.IsNaN(aList[index]) == false)) {
                            if (isDateOnly) {
                                this.floatConvert.SetValue(aList[index]);
                                numbers[row, column] = this.floatConvert.GetDblValue();
                            }
                            else {
                                numbers[row, column] = aList[index];
                            }
                        }
                        else {
                            numbers[row, column] = 0;
                        }
                    }
                    index = (index + 1);
                }
            }
            try {
                if ((isDateTime == false)) {
                    // The format is assigned before the values so they display in it; with an
                    // empty format the cells keep the defaults left by the earlier Clear.
                    if ((aCellFormat != string.Empty)) {
                        range.NumberFormatLocal = aCellFormat;
                    }
                    range.set_Value(missing, numbers);
                }
                else {
                    range.set_Value(missing, texts);
                }
                if (aUseBorder) {
                    this.SetBorders(range);
                }
            }
            catch {
                return false;
            }
            // Runs only after a successful write; clearing the surplus cells also drops any format
            // or border just applied to them.
            this.ClearSurplusCells(range, columnCount, rowCount, valueCount);
            return true;
        }
        
        /// <summary>
        /// Empty format: values are written as raw doubles with no number format set.
        /// </summary>
        public bool SetRangeCellsAsDouble(string aAddress, Utilities.DoubleValues aList, bool aUseBorder, bool aIsExact) {
            return this.SetRangeCellsAsDouble(aAddress, aList, string.Empty, aUseBorder, aIsExact);
        }
        
        /// <summary>
        /// Decides whether cell texts look like fractions. The first text FloatConvert sees as
        /// date-time returns false and the first date-only one returns true. Otherwise it keeps the
        /// numeric text with the longest part from the current culture's decimal separator on; that
        /// count includes the separator, so "1.2345678" gives 8 and "0.2345678". Above 6 and
        /// parseable, the part goes to DblToFraction, and true follows only when the numerator is
        /// below 50 and the denominator below 100.
        /// </summary>
        private bool LooksLikeFraction(string[] values) {
            string numeric;
            int separator;
            int maxDecimals;
            string longestFraction = string.Empty;
            maxDecimals = 0;
            foreach (string value in values) {
                if (FloatConvert.IsDateTime(value)) {
                    return false;
                }
                if (FloatConvert.IsDateOnlyFormat(value)) {
                    return true;
                }
                numeric = FloatConvert.GetNumericString(value);
                separator = numeric.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                // A separator at position 0 is skipped, so a value such as ".5" does not take
                // part.
                if ((separator > 0)) {
                    int decimals = (numeric.Length - separator);
                    if ((decimals > maxDecimals)) {
                        maxDecimals = decimals;
                        longestFraction = ("0" + numeric.Substring(separator));
                    }
                }
            }
            double fraction;
            if (((maxDecimals > 6) 
                        && (double.TryParse(longestFraction, out fraction) == true))) {
                int numerator;
                int denominator;
                Utilities.Converter.DblToFraction(fraction, true, 3, out numerator, out denominator);
                if (((numerator 
                            < 50) 
                            && (denominator < 100))) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Reads the visible cells as strings and converts each through floatConvert. Empty texts
        /// and, unless aStrict, texts that fail to convert add aNullValue; with aStrict the first
        /// failure returns false with aList partly filled. aCellFormat starts as the range's number
        /// format and may be replaced below.
        /// </summary>
        public bool GetRangeCellsAsDouble(
                    string aAddress, 
                    Utilities.DoubleValues aList, 
                    double aNullValue, 
                    bool aStrict, 
                    bool aExactFraction, 
                    out string aCellFormat) {
            string[] texts = new string[1];
            aCellFormat = string.Empty;
            if ((this.GetRangeCellsAsStrings(aAddress, ref texts, ref aCellFormat) == false)) {
                return false;
            }
            // Only when the range reported no number format: texts that look like fractions switch
            // the converter's format to "@".
            if (((string.IsNullOrEmpty(aCellFormat) == true) 
                        && (this.LooksLikeFraction(texts) == true))) {
                aCellFormat = "@";
            }
            this.floatConvert.SetCellFormat(aCellFormat);
            this.floatConvert.SetExact(aExactFraction);
            aList.ValuesDouble(texts.Length);
            aList.Count = 0;
            int precision = 0;
            for (int index = 0; (index < texts.Length); index = (index + 1)) {
                try {
                    string text = texts[index];
                    if ((string.IsNullOrEmpty(text) == false)) {
                        this.floatConvert.SetString(text);
                        aList.AddValue(this.floatConvert.GetDblValue());
                        // Tracks the largest precision reported for date or date-time cells, with
                        // a minimum of 1 once any such cell appears. Example: precisions 3 then 2
                        // give 3; a single date cell reporting 0 gives 1.
                        if (((this.floatConvert.GetCellType() == FloatNumberTypes.fmtDate) 
                                    || (this.floatConvert.GetCellType() == FloatNumberTypes.fmtDateTime))) {
                            if ((precision 
                                        < this.floatConvert.GetPrecession())) {
                                precision = this.floatConvert.GetPrecession();
                            }
                            else {
                                if ((precision < 1)) {
                                    precision = 1;
                                }
                            }
                        }
                    }
                    else {
                        aList.AddValue(aNullValue);
                    }
                }
                catch {
                    if (aStrict) {
                        return false;
                    }
                    aList.AddValue(aNullValue);
                }
            }
            if ((precision > 0)) {
                string decimals = new string('?', precision);
                // GetCellType reflects the last converted text, so that cell decides between the
                // date-time pattern and the number pattern. Precision 3 gives "dd.mm.yyyy
                // hh:mm:ss.???" or, when the format was empty or "0.0#", "0.???".
                if ((this.floatConvert.GetCellType() == FloatNumberTypes.fmtDateTime)) {
                    aCellFormat = string.Format("dd.mm.yyyy hh:mm:ss.{0}", decimals);
                }
                else {
                    if (((string.IsNullOrEmpty(aCellFormat) == true) 
                                || aCellFormat.Equals("0.0#", System.StringComparison.InvariantCultureIgnoreCase))) {
                        aCellFormat = string.Format("0.{0}", decimals);
                    }
                }
            }
            return true;
        }
        
        public bool SetRangeCellsAsInteger(string aAddress, Utilities.LongValues aList) {
            return this.SetRangeCellsAsInteger(aAddress, aList, false, false);
        }
        
        public bool SetRangeCellsAsInteger(string aAddress, Utilities.LongValues aList, bool aHideZero) {
            return this.SetRangeCellsAsInteger(aAddress, aList, aHideZero, false);
        }
        
        /// <summary>
        /// Writes integers into a block sized like the other writers (columns from the address,
        /// rows = ceil(count / columns)). With aHideZero the format "#;(#);#" shows positives
        /// plainly, negatives in parentheses and zeros as blank; otherwise "0". The format is set
        /// before the values, and the zero-filled tail of the last row is cleared afterwards.
        /// </summary>
        public bool SetRangeCellsAsInteger(
                    string aAddress, 
                    Utilities.LongValues aList, 
                    bool aHideZero, 
                    bool aUseBorder) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range == null)) {
                return false;
            }
            range.Clear();
            if ((aList.Count == 0)) {
                return false;
            }
            int index = 0;
            int columnCount = range.Columns.Count;
            int rowCount = range.Rows.Count;
            int valueCount = aList.Count;
            rowCount = (valueCount / columnCount);
            if (((rowCount * columnCount) 
                        < valueCount)) {
                rowCount = (rowCount + 1);
            }
            range = range.get_Resize(rowCount, columnCount);
            if (aHideZero) {
                range.NumberFormat = "#;(#);#";
            }
            else {
                range.NumberFormat = "0";
            }
            int[,] values = new int[rowCount, columnCount];
            object missing = Missing.Value;
            for (int row = 0; (row < rowCount); row = (row + 1)) {
                for (int column = 0; ((column < columnCount) 
                            && (index < valueCount)); column = (column + 1)) {
                    values[row, column] = aList[index];
                    index = (index + 1);
                }
            }
            try {
                range.set_Value(missing, values);
                if (aUseBorder) {
                    this.SetBorders(range);
                }
            }
            catch {
                return false;
            }
            this.ClearSurplusCells(range, columnCount, rowCount, valueCount);
            return true;
        }
        
        /// <summary>
        /// Parses each visible cell text with int.Parse in the current culture, so text such as
        /// "3.5" or "1e3" fails and becomes aNullValue, or makes the method return false when
        /// aStrict. Empty cells add aNullValue.
        /// </summary>
        public bool GetRangeCellsAsInteger(string aAddress, Utilities.LongValues aList, int aNullValue, bool aStrict) {
            int index;
            string[] texts = new string[1];
            string cellFormat = string.Empty;
            if ((this.GetRangeCellsAsStrings(aAddress, ref texts, ref cellFormat) == false)) {
                return false;
            }
            aList.ValuesLong(texts.Length);
            aList.Count = 0;
            for (index = 0; (index < texts.Length); index = (index + 1)) {
                try {
                    string text = texts[index];
                    if ((string.IsNullOrEmpty(text) == false)) {
                        aList.AddValue(int.Parse(text));
                    }
                    else {
                        aList.AddValue(aNullValue);
                    }
                }
                catch {
                    if (aStrict) {
                        return false;
                    }
                    aList.AddValue(aNullValue);
                }
            }
            return true;
        }
        
        /// <summary>
        /// Shows Excel's InputBox with type 8, which lets the user pick cells, prefilled with
        /// aAddress when it is not empty. A pick returns a Range; cancelling returns a non-Range
        /// value, so the method returns false and aAddress stays unchanged.
        /// </summary>
        public bool SelectRangeByUser(ref string aAddress, string aTitle, string aDescription) {
            object missing = Missing.Value;
            object selection = missing;
            if ((aAddress != string.Empty)) {
                selection = this.AppObject.InputBox(aDescription, aTitle, aAddress, missing, missing, missing, missing, 8);
            }
            else {
                selection = this.AppObject.InputBox(aDescription, aTitle, missing, missing, missing, missing, missing, 8);
            }
            if ((selection is Microsoft.Office.Interop.Excel.Range)) {
                Microsoft.Office.Interop.Excel.Range range = ((Microsoft.Office.Interop.Excel.Range)(selection));
                if ((range != null)) {
                    // The result has the form "Sheet!$A$1:$B$2", or "[Book.xlsx]Sheet!$A$1" when
                    // the picked workbook is not the active one; the bracket branch rebuilds the
                    // string from scratch, so the sheet name appears once. This is the form
                    // GetRange and WorkSheetByName parse back.
                    aAddress = (range.Worksheet.Name + "!");
                    if ((range.Worksheet != null)) {
                        Workbook workbook = ((Workbook)(range.Worksheet.Parent));
                        if ((workbook != this.AppObject.ActiveWorkbook)) {
                            aAddress = ("[" 
                                        + (workbook.Name + "]"));
                            aAddress = (aAddress + (range.Worksheet.Name + "!"));
                        }
                    }
                    aAddress = (aAddress + range.get_AddressLocal(true, true, XlReferenceStyle.xlA1, missing, missing));
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Finds a sheet by name without regard to case, comparing upper-cased names.
        /// "[Book1.xlsx]Data" looks in the open workbook "Book1.xlsx"; a quote after the bracket
        /// ends the sheet name there, so "'[Book1.xlsx]Data'" also yields "Data". Names without
        /// brackets are searched in the active workbook exactly as given. Returns null when the
        /// workbook or sheet is not found, or on any exception.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Worksheet WorkSheetByName(string aSheetName) {
            int openBracket;
            int closeBracket;
            Workbook workbook;
            try {
                openBracket = aSheetName.IndexOf('[');
                closeBracket = aSheetName.IndexOf(']');
                workbook = null;
                if (((openBracket != -1) 
                            && (closeBracket != -1))) {
                    string workbookName = aSheetName.Substring((openBracket + 1), ((closeBracket - openBracket) 
                                    - 1));
                    try {
                        workbook = this.AppObject.Workbooks[workbookName];
                    }
                    catch {
                        return null;
                    }
                    openBracket = aSheetName.IndexOf('\'', (closeBracket + 1));
                    if ((openBracket != -1)) {
                        aSheetName = aSheetName.Substring((closeBracket + 1), ((openBracket - closeBracket) 
                                        - 1));
                    }
                    else {
                        aSheetName = aSheetName.Substring((closeBracket + 1));
                    }
                }
                else {
                    workbook = this.AppObject.ActiveWorkbook;
                }
                if ((workbook == null)) {
                    return null;
                }
                int sheetCount = workbook.Worksheets.Count;
                Worksheet sheet = null;
                string upperName = aSheetName.ToUpper();
                for (int index = 1; (index <= sheetCount); index = (index + 1)) {
                    sheet = ((Worksheet)(workbook.Worksheets[index]));
                    if (((sheet != null) 
                                && (sheet.Name.ToUpper() == upperName))) {
                        return sheet;
                    }
                }
            }
            catch {
            }
            return null;
        }
        
        /// <summary>
        /// Returns the existing sheet when WorkSheetByName finds one; otherwise adds a worksheet
        /// after the last sheet of the active workbook and names it. Exceptions from adding or
        /// naming are not caught here.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Worksheet AppendWorkSheet(string aSheetName) {
            Worksheet sheet = this.WorkSheetByName(aSheetName);
            if ((sheet != null)) {
                return sheet;
            }
            object missing = Missing.Value;
            int sheetCount = this.AppObject.ActiveWorkbook.Worksheets.Count;
            object lastSheet = this.AppObject.ActiveWorkbook.Worksheets[sheetCount];
            sheet = ((Worksheet)(this.AppObject.ActiveWorkbook.Worksheets.Add(missing, lastSheet, 1, XlSheetType.xlWorksheet)));
            sheet.Name = aSheetName;
            return sheet;
        }
        
        /// <summary>
        /// Builds "Sheet!B2:D5" from the sheet and the two column letters, so the AutoFit call
        /// works on rows 2 through 5 of those columns only; nothing happens when the address does
        /// not resolve.
        /// </summary>
        public void BestColumnFit(string aWorkSheet, string aStartColumn, string aEndColumn) {
            string address = string.Format("{0}!{1}2:{2}5", aWorkSheet, aStartColumn, aEndColumn);
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(address, false);
            if ((range != null)) {
                range.AutoFit();
            }
        }
        
        /// <summary>
        /// Applies to whatever GetRange resolves, including whole columns or rows; an unresolved
        /// address does nothing.
        /// </summary>
        public void SetCellsBold(string aAddress) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range != null)) {
                range.Font.Bold = true;
            }
        }
        
        public void SetCellsAlignmentCenter(string aAddress) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range != null)) {
                range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            }
        }
        
        public void SetCellsAlignmentRight(string aAddress) {
            Microsoft.Office.Interop.Excel.Range range = this.GetRange(aAddress, false);
            if ((range != null)) {
                range.HorizontalAlignment = XlHAlign.xlHAlignRight;
            }
        }
        
        /// <summary>
        /// Zero-based index to column letters: 0 gives "A", 25 "Z", 26 "AA", 701 "ZZ", 702 "AAA".
        /// Example for three letters: 16383 minus 702 is 15681; 15681 / 676 = 23 gives 'X', the
        /// remainder 133 gives 133 / 26 = 5 ('F') and 133 % 26 = 3 ('D'), so "XFD".
        /// </summary>
        public static string ColumnNameByIndex(int aColumnIndex) {
            char first;
            if ((aColumnIndex < 26)) {
                first = Convert.ToChar((65 + aColumnIndex));
                return first.ToString();
            }
            char second;
            if ((aColumnIndex < 702)) {
                aColumnIndex = (aColumnIndex - 26);
                first = Convert.ToChar((65 + (aColumnIndex / 26)));
                second = Convert.ToChar((65 + (aColumnIndex % 26)));
                return (first.ToString() + second.ToString());
            }
            aColumnIndex = (aColumnIndex - 702);
            char third;
            int firstIndex = (aColumnIndex / 676);
            first = Convert.ToChar((65 + firstIndex));
            aColumnIndex = (aColumnIndex % 676);
            second = Convert.ToChar((65 + (aColumnIndex / 26)));
            third = Convert.ToChar((65 + (aColumnIndex % 26)));
            return (((first.ToString() + second.ToString()) 
                        + third.ToString()));
        }
        
        /// <summary>
        /// Inverse of ColumnNameByIndex for names of one or two uppercase letters, subtracting the
        /// code of 'A'. "C" gives 2; "AB" gives (0 + 1) * 26 + 1 = 27, which ColumnNameByIndex maps
        /// back to "AB".
        /// </summary>
        public static int ColumnIndexByName(string aColumnName) {
            if ((aColumnName.Length == 1)) {
                return (Convert.ToInt32(aColumnName[0]) - 65);
            }
            int first = (Convert.ToInt32(aColumnName[0]) - 65);
            int second = (Convert.ToInt32(aColumnName[1]) - 65);
            return (((first + 1) * 26) 
                        + second);
        }
        
        /// <summary>
        /// "$3" is a row reference, so GetRange widens it to all of row 3 on the active sheet;
        /// reading that row yields one string per sheet column, and its length is the column count.
        /// 256 is returned when the read fails.
        /// </summary>
        public int GetMaxColumn() {
            string[] texts = new string[0];
            string cellFormat = string.Empty;
            if (this.GetRangeCellsAsStrings("$3", ref texts, ref cellFormat)) {
                return texts.Length;
            }
            return 256;
        }
        
        /// <summary>
        /// Clears contents and formats of every cell on the active sheet.
        /// </summary>
        public void ClearWorkSheet() {
            Worksheet sheet = ((Worksheet)(this.AppObject.ActiveSheet));
            if (((sheet != null) 
                        && (sheet.Cells != null))) {
                sheet.Cells.Clear();
            }
        }
        
        /// <summary>
        /// Probes for cell edit mode by switching Interactive off and back on; Excel raises an
        /// error on that while a cell is being edited, which is reported as true. When Interactive
        /// is already off the probe is skipped and false is returned.
        /// </summary>
        public bool IsEditMode() {
            if (this.AppObject.Interactive) {
                try {
                    this.AppObject.Interactive = false;
                    this.AppObject.Interactive = true;
                    return false;
                }
                catch {
                    return true;
                }
            }
            else {
                return false;
            }
        }
        
        /// <summary>
        /// Sends Escape to Excel, waiting for it to be processed, only when IsEditMode reports an
        /// open edit; errors are ignored.
        /// </summary>
        public void CloseEditBoxes() {
            if (this.IsEditMode()) {
                try {
                    this.AppObject.SendKeys("{ESC}", true);
                }
                catch {
                }
            }
        }
        
        /// <summary>
        /// Offsets a column by letters: "C" with aCount 2 gives index 2 + 2 = 4, i.e. "E".
        /// </summary>
        public static string ColumnNameByIndex(string aStartColumn, int aCount) {
            return ExcelSupport.ColumnNameByIndex((ExcelSupport.ColumnIndexByName(aStartColumn) + aCount));
        }
        
        /// <summary>
        /// Gives callers the same converter instance this class configures, not a copy.
        /// </summary>
        public FloatConvert FloatConvert {
            get {
                return this.floatConvert;
            }
        }
    }
    }
