/*
 * Runs a job that checks its input from a control sheet and then writes result worksheets into
 * Excel. Generate calls Run, which binds Host, Options and Source, gives the license limits to the
 * Summary solver and runs the three abstract check stages in order. If Run and GetFallbackOutput
 * both return empty, Finish builds the output. Finish removes the old result sheets, then creates
 * a main sheet and optional sheets chosen by option flags, plus one page sheet per bar group with
 * a chart image. SheetName is shared state: every Build and Write hook writes into whichever sheet
 * it names when called, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Interop.Excel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Base class for a job which validates its input and writes its results into Excel sheets.
/// </summary>
public abstract class CPaintJob
{
    /// <summary>
    /// Reference to the class containing Excel access
    /// </summary>
    protected ExcelHelper Host;
    /// <summary>
    /// Reference to the class which accesses control panel input
    /// </summary>
    protected SheetBindings Options;
    /// <summary>
    /// Reference to the licence that limits the run
    /// </summary>
    protected TrialLicenseBase Source;
    /// <summary>
    /// Plot controller needed to output a page to an image
    /// </summary>
    protected PlotController Layout;
    /// <summary>
    /// Layers needed to output a page to an image
    /// </summary>
    protected LayerCollection Book;
    /// <summary>
    /// Name of the spreadsheet to write the job in
    /// </summary>
    protected string SheetName;

    /// <summary>
    /// Run continues only when this returns string.Empty. Any other value, null included, ends Run
    /// and is returned as its message.
    /// </summary>
    protected abstract string ValidateInput();

    protected abstract string DoChecks();

    protected abstract string DoPostChecks();

    /// <summary>
    /// Chooses the alternative base sheet name and, for the second label layer, hides vertical
    /// labels.
    /// </summary>
    protected abstract bool IsExtended();

    /// <summary>
    /// The write hooks take the current sheet row by reference and must leave it on the next free
    /// row.
    /// </summary>
    protected abstract void WriteHeader(int first, int count, ref int row);

    protected abstract void AdvanceRow(ref int row);

    protected abstract void WriteChain(IndexCollection chain, string slotName, ref int row);

    protected abstract void WriteStart(int first, ref int row);

    protected abstract void WriteGroup(string slotName, int groupSize, ref int row);

    protected abstract void BuildMain();

    protected abstract void BuildOverview();

    protected abstract void BuildWideSummary();

    protected abstract void BuildSummary();

    protected abstract void BuildNotes();

    protected abstract void BuildAppendix();

    protected abstract void BuildIndex();

    protected abstract void BuildFooter();

    /// <summary>
    /// Holds the slots, chains, column labels, bar groups and adjacency data read by the paging and
    /// image code.
    /// </summary>
    protected OptimizationRun Table = new OptimizationRun();

    /// <summary>
    /// Run passes this to Summary as its configuration.
    /// </summary>
    protected ChartDocument Output = new ChartDocument();

    protected ScheduleSolver Summary = new ScheduleSolver();

    protected DoubleSortableList Params = new DoubleSortableList();

    /// <summary>
    /// Constructor
    /// </summary>
    protected CPaintJob()
    {
    }

    /// <summary>
    /// The base name depends on IsExtended. Positive numbers append their digits, so 3 gives the
    /// base name plus "3". The values -2 to -6 append fixed suffixes, and -1 or any other negative
    /// gets the default suffix. Finish uses -1 for the main sheet, -2 to -6 for the optional sheets
    /// and 1 upward for pages.
    /// </summary>
    private string PaintJobSheetName(int sheetNum)
    {
        string returnSheetName = StringResolver.Resolve(-605699177);
        if (IsExtended())
        {
            returnSheetName = StringResolver.Resolve(-605699171);
        }
        if (sheetNum < 0)
        {
            if (sheetNum == -2)
            {
                return returnSheetName + StringResolver.Resolve(-605699197);
            }
            if (sheetNum == -3)
            {
                return returnSheetName + StringResolver.Resolve(-605699146);
            }
            if (sheetNum == -4)
            {
                return returnSheetName + StringResolver.Resolve(-605699144);
            }
            if (sheetNum == -5)
            {
                return returnSheetName + StringResolver.Resolve(-605699242);
            }
            if (sheetNum == -6)
            {
                return returnSheetName + StringResolver.Resolve(-605699259);
            }
            return returnSheetName + StringResolver.Resolve(-605699213);
        }
        return returnSheetName + sheetNum.ToString();
    }// paintJobSheetName

    protected bool IsEmpty(string value)
    {
        return value == null || value == string.Empty;
    }

    /// <summary>
    /// Excel alerts are switched off so deleting sheets asks for no confirmation, and the finally
    /// block restores the previous setting. Page sheets are deleted from 1 upward until the first
    /// number with no sheet, so a page after a gap stays. Names come from the current IsExtended
    /// choice.
    /// </summary>
    private void DeleteResultSheets()
    {
        bool displayAlerts = Host.ExcelApplication.DisplayAlerts;
        Host.ExcelApplication.DisplayAlerts = false;
        try
        {
            int sheetNumber = 1;
            while (true)
            {
                Worksheet sheet = Host.FindWorksheet(PaintJobSheetName(sheetNumber));
                if (sheet == null)
                {
                    break;
                }
                sheet.Delete();
                sheetNumber++;
            }
            for (int special = -6; special <= -1; special++)
            {
                Worksheet sheet = Host.FindWorksheet(PaintJobSheetName(special));
                if (sheet != null)
                {
                    sheet.Delete();
                }
            }
        }
        finally
        {
            Host.ExcelApplication.DisplayAlerts = displayAlerts;
        }
    }

    /// <summary>
    /// The cell bound to key holds a range address. An empty address fails only when required, and
    /// then focuses that binding and names its default. An empty address that is not required
    /// succeeds with values left null. An address that cannot be read also focuses the binding and
    /// returns an error.
    /// </summary>
    protected string ReadEntries(string key, bool required, out string[] values)
    {
        string address = Options.ReadCell(key);
        values = null;
        if (address == string.Empty)
        {
            if (required)
            {
                Options.FocusBinding(key);
                return StringResolver.Resolve(-605699226) + Options.GetDefault(key);
            }
            return string.Empty;
        }
        string error = string.Empty;
        if (!Host.GetRangeValues(address, ref values, ref error))
        {
            Options.FocusBinding(key);
            return StringResolver.Resolve(-605699312) + Options.GetDefault(key) + StringResolver.Resolve(-605699276);
        }
        return string.Empty;
    }

    protected string ReadIndexes(string key, bool required, IndexCollection values)
    {
        return ReadIndexes(key, required, values, 0);
    }

    protected string ReadIndexes(string key, bool required, IndexCollection values, int offset)
    {
        string address = Options.ReadCell(key);
        // The collection is cleared first, so an empty optional address returns success with no
        // entries.
        values.SetCount(0);
        if (address == string.Empty)
        {
            if (required)
            {
                Options.FocusBinding(key);
                return StringResolver.Resolve(-605699226) + Options.GetDefault(key);
            }
            return string.Empty;
        }
        // The offset is passed through to Host together with the parsed integers.
        if (!Host.WriteIntegerStrings(address, values, offset, true))
        {
            Options.FocusBinding(key);
            return StringResolver.Resolve(-605699312) + Options.GetDefault(key) + StringResolver.Resolve(-605699295);
        }
        return string.Empty;
    }

    /// <summary>
    /// Reads numbers from the bound range into values, using 0.0 and the inverse of option
    /// twenty-five as read settings. On success it stores the string Host returns as the cached
    /// value for key. Empty-address and failure handling match ReadEntries.
    /// </summary>
    protected string WriteSheetToFile(string key, bool required, DoubleSortableList values)
    {
        string address = Options.ReadCell(key);
        values.SetCount(0);
        if (address == string.Empty)
        {
            if (required)
            {
                Options.FocusBinding(key);
                return StringResolver.Resolve(-605699226) + Options.GetDefault(key);
            }
            return string.Empty;
        }
        string cachedValue = string.Empty;
        if (!Host.WriteFormattedNumbers(address, values, 0.0, true, !Options.IsOptionTwentyFive(), out cachedValue))
        {
            Options.FocusBinding(key);
            return StringResolver.Resolve(-605699312) + Options.GetDefault(key) + StringResolver.Resolve(-605698841);
        }
        Options.SetCachedValue(key, cachedValue);
        return string.Empty;
    }

    /// <summary>
    /// With count above 1 this builds a two-cell range from row to row + count - 1 in one column.
    /// For example, row 10 with count 3 spans rows 10 to 12. Otherwise it builds a single-cell
    /// address. Both forms carry the current SheetName.
    /// </summary>
    protected string FormatPageTitle(int row, int count, string column)
    {
        if (count > 1)
        {
            string precoor = StringResolver.Resolve(-605698883);
            String coor = String.Format(precoor, SheetName, column, row, column, row + count - 1);
            return coor;
        }
        return String.Format(StringResolver.Resolve(-605698987), SheetName, column, row);
    }

    /// <summary>
    /// When both columns are the same, the single-cell form is used instead of a range.
    /// </summary>
    protected string RangeAddress(string firstColumn, string lastColumn, int row)
    {
        if (firstColumn != lastColumn)
        {
            string preCoor = StringResolver.Resolve(-605698883);
            String coor = String.Format(preCoor, SheetName, firstColumn, row, lastColumn, row);
            return coor;
        }
        String singleCoor = String.Format(StringResolver.Resolve(-605698987), SheetName, firstColumn, row);
        return singleCoor;
    }// coordinateLocation

    protected string RangeAddress(string firstColumn, int columnCount, int row)
    {
        // The last column is found by moving columnCount - 1 columns right, so a count of 1 gives
        // the same column and a single-cell address.
        string lastColumn = ExcelHelper.ColumnLetters(firstColumn, columnCount - 1);
        return RangeAddress(firstColumn, lastColumn, row);
    }

    /// <summary>
    /// Pixel size becomes points as pixels × 72 / DPI, so 880 px at 96 DPI gives 660 pt. Images
    /// over 10000 pt on either side return false and are not inserted. Wider images are scaled to
    /// 440 pt: 660×330 becomes 440×220. If the scaled height would be 10 pt or less, the size
    /// becomes 440×10. The image is disposed before AddPicture, releasing the file that
    /// Image.FromFile keeps open.
    /// </summary>
    private bool CreateImage(string name, ref int row)
    {
        double width, height;
        Image image = Image.FromFile(name);
        try
        {
            width = image.Width * 72.0 / image.HorizontalResolution;
            height = image.Height * 72.0 / image.VerticalResolution;
            if ((height > 10000.0) || (width > 10000.0))
            {
                return false;
            }
            if (width > 440.0)
            {
                double scale = 440.0 / width;
                if (height * scale > 10.0)
                {
                    width *= scale;
                    height *= scale;
                }
                else
                {
                    width = 440.0;
                    height = 10.0;
                }
            }
        }
        finally
        {
            image.Dispose();
        }
        Worksheet cutterSheet = Host.FindWorksheet(SheetName);
        if (cutterSheet != null)
        {
            Range cells = cutterSheet.get_Range(StringResolver.Resolve(-605699004), String.Format(StringResolver.Resolve(-605698997), row));
            // The average row height is the range's height divided by row. The picture's top is
            // placed at the middle of the current row: with a height of 165 and row 11, cellSize
            // is 15 and top is 157.5. A 220 pt picture then moves row on by ceil(14.67) + 1 = 16.
            // If the sheet is missing, nothing is inserted but true is still returned.
            double cellSize = System.Convert.ToDouble(cells.Height) / row;
            double top = row * cellSize - cellSize / 2.0;

            cutterSheet.Shapes.AddPicture(name, Microsoft.Office.Core.MsoTriState.msoFalse,
                    Microsoft.Office.Core.MsoTriState.msoTrue, 5f, (float)top, (float)width, (float)height);
            row += (int)Math.Ceiling(height / cellSize) + 1;
        }
        return true;
    }

    /// <summary>
    /// Builds the layer collection from the table's adjacency and statistics. On each label layer
    /// that is found, top labels and the selection badge are hidden. The layout is fixed at 580 by
    /// 580 with no top margin, inside one BeginUpdate and EndUpdate pair. This must run before
    /// SelectPage and WriteImage, which both use Book and Layout.
    /// </summary>
    private void SetupImageClasses()
    {
        Book = new LayerCollection();
        new ChartLayerBuilder(Book, Table.FirstAdjacency, Table.SecondAdjacency, Table.Statistics, 8, 8);

        GridLabelRenderer labels = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699900));
        if (labels != null)
        {
            labels.SetShowTopLabels(false);
            labels.SetShowSelectionBadge(false);
        }
        labels = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699863));
        if (labels != null)
        {
            labels.SetShowTopLabels(false);
            labels.SetShowSelectionBadge(false);
            if (IsExtended())
            {
                labels.SetShowVerticalLabels(false);
            }
        }
        Layout = new PlotController();
        Layout.BeginUpdate();
        Layout.SetMarginTop(0);
        Layout.SetDocument(Book);
        Layout.SetFixedHeight(580);
        Layout.SetFixedWidth(580);
        Layout.EndUpdate();
        Book.ResizeAll();
    }// setupImageClasses

    /// <summary>
    /// Points both label layers and the chart item at the page. RefreshLayout then calls
    /// OnPageWritten before the update pair, and ResizeAll runs last.
    /// </summary>
    private void SelectPage(int page)
    {
        GridLabelRenderer labels = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699900));
        if (labels != null)
        {
            labels.SetSelectedIndex(page);
        }
        labels = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699863));
        if (labels != null)
        {
            labels.SetSelectedIndex(page);
        }
        ChartItem item = (ChartItem)Book.Find(StringResolver.Resolve(-605699841));
        if (item != null)
        {
            item.SetSelectedIndex(page);
        }
        RefreshLayout(page);
        Book.ResizeAll();
    }

    protected virtual void OnPageWritten(int page)
    {
    }

    private void RefreshLayout(int page)
    {
        OnPageWritten(page);
        Layout.BeginUpdate();
        Layout.EndUpdate();
    }

    /// <summary>
    /// Draws the selected page into an EMF file in the temp folder and inserts it as a picture. The
    /// file is deleted first. A drawing failure and any other exception each write four message
    /// lines in the resolved column and move row on by 5. An image too large for CreateImage writes
    /// one line and moves row on by 2. Failing to delete the file afterwards is ignored.
    /// </summary>
    private void WriteImage(int page, ref int row)
    {
        string fileName = Path.GetTempPath() + StringResolver.Resolve(-605698960);
        try
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            SelectPage(page);
            // The screen's device context serves as the reference device for the metafile.
            using (Graphics screen = Graphics.FromHwndInternal(IntPtr.Zero))
            {
                IntPtr hdc = screen.GetHdc();
                using (Metafile metafile = new Metafile(hdc, EmfType.EmfOnly))
                {
                    using (Graphics graphics = Graphics.FromImage(metafile))
                    {
                        try
                        {
                            Layout.DrawTo(graphics);
                        }
                        catch (Exception e)
                        {
                            string[] lines = new string[4];
                            lines[0] = StringResolver.Resolve(-605698963);
                            lines[1] = fileName;
                            lines[2] = StringResolver.Resolve(-605699064);
                            lines[3] = e.Message;
                            string address = FormatPageTitle(row, row + 4, StringResolver.Resolve(-605699029));
                            Host.WriteValues(address, lines);
                            row += 5;
                            return;
                        }
                    }
                    // Saving happens after the inner Graphics is disposed, because GDI+ completes
                    // a metafile's recording only when its Graphics is disposed.
                    NativeGdi.SaveEnhancedMetafile(fileName, metafile);
                }
                if (hdc != IntPtr.Zero)
                {
                    screen.ReleaseHdc(hdc);
                }
            }
        }
        catch (Exception e)
        {
            string[] lines = new string[4];
            lines[0] = StringResolver.Resolve(-605698605);
            lines[1] = fileName;
            lines[2] = StringResolver.Resolve(-605699064);
            lines[3] = e.Message;
            string address = FormatPageTitle(row, row + 4, StringResolver.Resolve(-605699029));
            Host.WriteValues(address, lines);
            row += 5;
            return;
        }
        if (!CreateImage(fileName, ref row))
        {
            string[] lines = new string[1];
            lines[0] = StringResolver.Resolve(-605698651);
            string address = FormatPageTitle(row, row, StringResolver.Resolve(-605699029));
            Host.WriteValues(address, lines);
            row += 2;
        }
        try
        {
            File.Delete(fileName);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Merges slots whose name and chain of column labels are the same. Each key is the slot name,
    /// then each chain column's label, all tab-terminated. groupRows keeps the first slot of each
    /// key in order of appearance, and groupSizes counts the matches. For example, slots 4, 5 and 6
    /// with keys A, B and A give groupRows [4,5] and groupSizes [2,1]. A count of 0 leaves both
    /// empty.
    /// </summary>
    protected void GroupRows(int first, int count, IndexCollection groupSizes, IndexCollection groupRows)
    {
        IndexCollection chain = new IndexCollection();
        groupSizes.SetCount(0);
        groupRows.SetCount(0);
        List<string> keys = new List<string>();
        for (int offset = 0; offset < count; offset++)
        {
            Table.GetSlotChain(first + offset, chain);
            StringBuilder key = new StringBuilder();
            key.Append(Table.GetSlotName(first + offset));
            key.Append('\t');
            for (int link = 0; link < chain.GetCount(); link++)
            {
                int column = Table.SlotColumns[chain[link]];
                key.Append(Table.ColumnLabels[column]);
                key.Append('\t');
            }
            string keyText = key.ToString();
            int index = keys.IndexOf(keyText);
            if (index == -1)
            {
                groupSizes.Add(1);
                groupRows.Add(first + offset);
                keys.Add(keyText);
            }
            else
            {
                groupSizes[index] = groupSizes[index] + 1;
            }
        }
    }

    /// <summary>
    /// Writing starts at row 1. The header comes first, then the start block under option five.
    /// Each group then gets its line, its image under option two, and its chain under option four
    /// with a row advanced first. The resolved column is autofitted at the end.
    /// </summary>
    private void WritePage(int first, int count)
    {
        Host.GetOrCreateWorksheet(SheetName);
        IndexCollection chain = new IndexCollection();
        IndexCollection groupSizes = new IndexCollection();
        IndexCollection groupRows = new IndexCollection();
        int row = 1;
        WriteHeader(first, count, ref row);
        if (Options.IsOptionFive())
        {
            WriteStart(first, ref row);
        }
        GroupRows(first, count, groupSizes, groupRows);
        for (int group = 0; group < groupRows.GetCount(); group++)
        {
            int slot = groupRows[group];
            string slotName = Table.GetSlotName(slot);
            WriteGroup(slotName, groupSizes[group], ref row);
            if (Options.IsOptionTwo())
            {
                WriteImage(slot, ref row);
            }
            if (Options.IsOptionFour())
            {
                AdvanceRow(ref row);
                Table.GetSlotChain(slot, chain);
                WriteChain(chain, slotName, ref row);
            }
        }
        Host.AutoFitColumns(SheetName, StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029));
    }

    protected virtual void OnBeforeBuild()
    {
    }

    /// <summary>
    /// Runs the summary solver. A non-empty result stops Generate before any sheet is written.
    /// </summary>
    public virtual string GetFallbackOutput()
    {
        return Summary.Execute(true);
    }

    /// <summary>
    /// Check the input and, when it is valid, write the result sheets
    /// </summary>
    public string Generate(ExcelHelper host, SheetBindings options, TrialLicenseBase source)
    {
        string message = Run(host, options, source);
        if (string.IsNullOrEmpty(message))
        {
            message = GetFallbackOutput();
            if (string.IsNullOrEmpty(message))
            {
                Finish();
            }
        }
        return message;
    }// generator

    /// <summary>
    /// Must run before Finish because it assigns Host, Options and Source. The license is activated
    /// before its limits are read: the time limit caps pairs and the use limit caps count. IsDirty
    /// is cleared before the checks, so if a check sets it, the run ends with a message formatted
    /// from the use limit, then the time limit.
    /// </summary>
    public string Run(ExcelHelper host, SheetBindings options, TrialLicenseBase source)
    {
        Host = host;
        Options = options;
        Source = source;
        Source.Activate();
        Summary.SetMaxPairs(Source.DemoTimeLimit);
        Summary.SetMaxCount(Source.DemoUseLimit);
        Summary.SetConfig(Output);
        Summary.Reset();
        Options.IsDirty = false;
        string message = ValidateInput();
        if (message != string.Empty)
        {
            return message;
        }
        message = DoChecks();
        if (message != string.Empty)
        {
            return message;
        }
        message = DoPostChecks();
        if (message != string.Empty)
        {
            return message;
        }
        if (Options.IsDirty)
        {
            return String.Format(StringResolver.Resolve(-605698713), Source.DemoUseLimit, Source.DemoTimeLimit);
        }
        return message;
    }

    /// <summary>
    /// Old results are deleted before anything is created. SheetName is set again before each hook
    /// so that hook writes into its own sheet. Option thirteen picks the wide summary, and the
    /// sheet for option eleven is skipped when option one is on.
    /// </summary>
    public void Finish()
    {
        OnBeforeBuild();
        DeleteResultSheets();
        SheetName = PaintJobSheetName(-1);
        Host.GetOrCreateWorksheet(SheetName);
        BuildMain();
        BuildOverview();
        if (Options.IsOptionSeven())
        {
            SheetName = PaintJobSheetName(-2);
            Host.GetOrCreateWorksheet(SheetName);
            if (Options.IsOptionThirteen())
            {
                BuildWideSummary();
            }
            else
            {
                BuildSummary();
            }
        }
        if (Options.IsOptionEight())
        {
            SheetName = PaintJobSheetName(-3);
            Host.GetOrCreateWorksheet(SheetName);
            BuildNotes();
        }
        if (Options.IsOptionNine())
        {
            SheetName = PaintJobSheetName(-4);
            Host.GetOrCreateWorksheet(SheetName);
            BuildAppendix();
        }
        if (Options.IsOptionTen())
        {
            SheetName = PaintJobSheetName(-5);
            Host.GetOrCreateWorksheet(SheetName);
            BuildIndex();
        }
        if (Options.IsOptionEleven() && !Options.IsOptionOne())
        {
            SheetName = PaintJobSheetName(-6);
            Host.GetOrCreateWorksheet(SheetName);
            BuildFooter();
        }
        if (Options.IsOptionThree())
        {
            SetupImageClasses();
            for (int page = 0; page < Table.BarGroups.Count; page++)
            {
                // Page sheets are numbered from 1, and WritePage creates each one.
                SheetName = PaintJobSheetName(page + 1);
                GridOffset item = Table.BarGroups[page];
                WritePage(item.Start, item.Count);
            }
        }
        object missing = System.Reflection.Missing.Value;
        // The main sheet, created earlier in this method, is selected so it is the one shown after
        // generation.
        Worksheet firstSheet = Host.FindWorksheet(PaintJobSheetName(-1));
        firstSheet.Select(missing);
    }

    public ScheduleSolver GetSummary()
    {
        return Summary;
    }

    public ChartDocument GetOutput()
    {
        return Output;
    }
} // class c paint job
