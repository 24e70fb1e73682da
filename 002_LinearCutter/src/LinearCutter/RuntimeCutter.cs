/*
 * Exposes the cutting calculation to COM callers. Property setters store settings and input-cell
 * addresses in a SheetBindings object tied to a very hidden worksheet, and Execute runs the
 * calculation over them. Every property goes through CheckCutterData. That method points the Excel
 * helper at the add-in's current Excel application and, on first use, finds or creates the
 * settings sheet, builds the bindings and loads defaults with ReseSettings. Execute checks the
 * license, then RunCalculation hands the helper, bindings and license object to the exporter and
 * resets the bindings afterwards, so a caller's settings last for one run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

using CommonLib;

namespace LinearCutter
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class RuntimeCutter : IRuntimeCutter
    {
        /// <summary>
        /// Wraps the Excel application. Its ExcelApplication is reassigned on every CheckCutterData
        /// call, before any sheet is touched.
        /// </summary>
        ExcelHelper fExcelManager = new ExcelHelper();

        /// <summary>
        /// Name of the settings worksheet that GetSettingSheet looks up and, if absent, creates.
        /// </summary>
        const string fSettingSheet  = @"Dranenex_1d_settings";
        /// <summary>
        /// Null until the first CheckCutterData call; after that, every property and ReseSettings
        /// read and write through it.
        /// </summary>
        SheetBindings fCutterData;
        /// <summary>
        /// License object that Execute queries and that is passed to the exporter on each run.
        /// </summary>
        StringOption fLicense = new StringOption(false);
        /// <summary>
        /// Produces Execute's result string from the helper, bindings and license object.
        /// </summary>
        ExcelSheetExporter calculator = new ExcelSheetExporter();
        /// <summary>
        /// Passed for optional COM arguments of the Excel interop calls, so that Excel uses its
        /// defaults for them.
        /// </summary>
        Object fMissing = Type.Missing;

        /// <summary>
        /// Does no work here. The Excel link, settings sheet and bindings are set up lazily on the
        /// first property access.
        /// </summary>
        public RuntimeCutter()
        {
        }

        /// <summary>
        /// Returns the settings sheet, creating it in the active workbook when it is not found. Any
        /// exception is swallowed, so the caller can get null. If a step after Add throws, the
        /// caller gets a sheet that was added but not hidden or named.
        /// </summary>
        Worksheet GetSettingSheet()
        {
            Worksheet tSheet = null;
            try
            {
                tSheet = fExcelManager.FindWorksheet(fSettingSheet);
                if (tSheet == null)
                {
                    // Worksheets.Add needs a workbook, so one is created when Excel has none open.
                    if (fExcelManager.ExcelApplication.ActiveWorkbook == null)
                        fExcelManager.ExcelApplication.Workbooks.Add(fMissing);
                    
                    // The count argument asks for one sheet of type xlWorksheet. Before and after
                    // are left as Missing, so Excel places the sheet at its default position.
                    tSheet = (Worksheet)fExcelManager.ExcelApplication.ActiveWorkbook.Worksheets.Add(fMissing, fMissing, 1, XlSheetType.xlWorksheet);
                    // xlSheetVeryHidden keeps the sheet out of Excel's Unhide dialog; only code
                    // can make it visible again.
                    tSheet.Visible = XlSheetVisibility.xlSheetVeryHidden;
                    tSheet.Name = fSettingSheet;
                }
            }
            catch { }

            return tSheet;
        }

        /// <summary>
        /// Rebuilds the binding map from scratch and restores default options. It runs when the
        /// bindings are first created and again after every calculation.
        /// </summary>
        void ReseSettings()
        {
            // Starts from an empty binding set, so each reset produces the same map whatever
            // callers bound before.
            fCutterData.ClearBindings();
            // Stock inputs sit in row 8, columns A to F, and each is bound together with H8.
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockID     , @"A8"  , @"H8" );
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockLength , @"B8"  , @"H8" );
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockQty    , @"C8"  , @"H8" );
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockPrice  , @"D8"  , @"H8" );
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockDiamtr , @"E8"  , @"H8" );
            fCutterData.BindCell(String.Empty, fAppendNamedRange.StockMatrl  , @"F8"  , @"H8" );

            // Waste stock uses row 45 with the same columns as stock, except D, which gets no
            // binding here.
            fCutterData.BindCell(String.Empty, fAppendNamedRange.WsteStockID , @"A45" , @"H45");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.WsteStockLen, @"B45" , @"H45");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.WsteStockQty, @"C45" , @"H45");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.WsteDiamtrOD, @"E45" , @"H45");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.WsteMatrl   , @"F45" , @"H45");

            // Part inputs use row 83 but shift left after column C. Diameter is D and material is
            // E, where stock uses E and F.
            fCutterData.BindCell(String.Empty, fAppendNamedRange.PartsStockID , @"A83" , @"H83");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.PartsLength  , @"B83" , @"H83");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.PartsQty     , @"C83" , @"H83");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.PartsDiamtrOD, @"D83" , @"H83");
            fCutterData.BindCell(String.Empty, fAppendNamedRange.PartsMatrl   , @"E83" , @"H83");

            // The four calculation settings get their two cell addresses from StringResolver
            // lookups instead of literals.
            fCutterData.BindCell(String.Empty, fAppendNamedRange.MinOffCut    , StringResolver.Resolve(-605707661), StringResolver.Resolve(-605707677));
            fCutterData.BindCell(String.Empty, fAppendNamedRange.KerfCut      , StringResolver.Resolve(-605707749), StringResolver.Resolve(-605707764));
            fCutterData.BindCell(String.Empty, fAppendNamedRange.TrimBeginning, StringResolver.Resolve(-605707739), StringResolver.Resolve(-605707312));
            fCutterData.BindCell(String.Empty, fAppendNamedRange.TrimEnd      , StringResolver.Resolve(-605707277), StringResolver.Resolve(-605707292));

            // Defaults go through the public setters. CheckCutterData assigns fCutterData before
            // it calls this method, so the setters' own CheckCutterData calls skip creation and do
            // not recurse.
            CompleteMode = true;
            InsertGraphic = true;
            IncludeLayouts = true;
            IncludeCutList = true;
            IncludePartInfo = true;
            // Stored through SetPrecisionDigits; see the SortColumnSummary property.
            SortColumnSummary = 5;
            SortColumnSummaryAscending = true;
            IncludeMatrix = true;

            MatrixOrderStockPart = true;
            IncludeCutInstruction = true;
            // Options not assigned here, such as IncludeStockOrder, UseWasteStock,
            // AllowAngleRotate or AllowCombineStock, are left as they are by this method.
            UseAngle = false;
            PartsPerStockUsed = false;
            AscendingOrder = false;
        }
        /// <summary>
        /// Runs the exporter, then resets bindings and defaults, so any settings a caller made
        /// apply to this one run only. The exporter's string is returned unchanged.
        /// </summary>
        String RunCalculation()
        {
            String rtnResult = calculator.Generate(fExcelManager, fCutterData, fLicense);
            // The reset comes after Generate has used the bindings; doing it first would run the
            // calculation on defaults.
            ReseSettings();
            return rtnResult;
        }

        /// <summary>
        /// Reads the value bound to the given named-range key, creating the bindings first if
        /// needed.
        /// </summary>
        String GetRangeCells(String aRange)
        {
            CheckCutterData();
            return fCutterData.ReadCell(aRange);
        }

        void SetRangeCells(String aRange, String aValue)
        {
            CheckCutterData();
            fCutterData.WriteCell(aRange, aValue);
        }

        /// <summary>
        /// Lazy setup shared by every property. It refreshes the Excel application reference on
        /// each call and builds the bindings only once.
        /// </summary>
        void CheckCutterData()
        {
            // Taken from the running add-in on every call, so the helper follows whatever
            // application the add-in currently holds.
            fExcelManager.ExcelApplication = Globals.ThisAddIn.Application;
            if (fCutterData == null)
            {
                // Creates the bindings on the settings sheet, then loads defaults. This is the
                // only place fCutterData is assigned.
                fCutterData = new SheetBindings(fExcelManager, GetSettingSheet());
                ReseSettings();
            }
        }

        #region Execute
        /// <summary>
        /// Fetches the machine id first, then runs the calculation only if the license check
        /// passes. Otherwise it returns a fixed message instead of a result.
        /// </summary>
        public String Execute()
        {
            fLicense.GetMachineId();

            // Activate is called only when the trial has expired, because || stops at a true first
            // operand. For example, a trial that is still valid goes straight to RunCalculation
            // without activation.
            if (!fLicense.IsTrialExpired() || fLicense.Activate())
                return RunCalculation();

            return "license not exist !!!";
        }

        #endregion
        
        #region Exposed Property

        // Calculation Settings
        public String MinOffCut
        {
            // String settings are stored in the bindings under a named-range key. GetRangeCells
            // and SetRangeCells run CheckCutterData first.
            get { return GetRangeCells(fAppendNamedRange.MinOffCut); }
            set { SetRangeCells(fAppendNamedRange.MinOffCut, value); }
        }
        
        public String Kerf
        {
            get { return GetRangeCells(fAppendNamedRange.KerfCut); }
            set { SetRangeCells(fAppendNamedRange.KerfCut, value); }
        }

        public String TrimBeginning
        {
            get { return GetRangeCells(fAppendNamedRange.TrimBeginning); }
            set { SetRangeCells(fAppendNamedRange.TrimBeginning, value); }
        }

        public String TrimEnd
        {
            get { return GetRangeCells(fAppendNamedRange.TrimEnd); }
            set { SetRangeCells(fAppendNamedRange.TrimEnd, value); }
        }

        /// <summary>
        /// Bool properties follow one pattern: make sure the bindings exist, then get or set a
        /// numbered option flag. The option numbers do not follow declaration order.
        /// </summary>
        public bool CompleteMode
        {
            get { CheckCutterData(); return fCutterData.IsOptionOne(); }
            set { CheckCutterData(); fCutterData.SetOptionOne(value); }
        }

        public bool InsertGraphic
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwo(); }
            set { CheckCutterData(); fCutterData.SetOptionTwo(value); }
        }

        public bool IncludeLayouts
        {
            get { CheckCutterData(); return fCutterData.IsOptionThree(); }
            set { CheckCutterData(); fCutterData.SetOptionThree(value); }
        }

        public bool IncludeCutList
        {
            // The cut list maps to option five and part info to option four, the reverse of their
            // order in this class.
            get { CheckCutterData(); return fCutterData.IsOptionFive(); }
            set { CheckCutterData(); fCutterData.SetOptionFive(value); }
        }

        public bool IncludePartInfo
        {
            get { CheckCutterData(); return fCutterData.IsOptionFour(); }
            set { CheckCutterData(); fCutterData.SetOptionFour(value); }
        }

        public int SortColumnSummary
        {
            // The sort column is kept through PrecisionDigits and SetPrecisionDigits; ReseSettings
            // sets it to 5 after every run.
            get { CheckCutterData(); return fCutterData.PrecisionDigits(); }
            set { CheckCutterData(); fCutterData.SetPrecisionDigits(value); }
        }

        public bool SortColumnSummaryAscending
        {
            get { CheckCutterData(); return fCutterData.IsOptionSix(); }
            set { CheckCutterData(); fCutterData.SetOptionSix(value); }
        }

        public bool IncludeMatrix
        {
            get { CheckCutterData(); return fCutterData.IsOptionSeven(); }
            set { CheckCutterData(); fCutterData.SetOptionSeven(value); }
        }

        public bool MatrixOrderStockPart
        {
            get { CheckCutterData(); return fCutterData.IsOptionThirteen(); }
            set { CheckCutterData(); fCutterData.SetOptionThirteen(value); }
        }

        public bool IncludeCutInstruction
        {
            get { CheckCutterData(); return fCutterData.IsOptionEight(); }
            set { CheckCutterData(); fCutterData.SetOptionEight(value); }
        }
        
        public bool IncludeStockOrder
        {
            // Shares option nine with IncludeUsedStockList, so setting either one changes what
            // both return.
            get { CheckCutterData(); return fCutterData.IsOptionNine(); }
            set { CheckCutterData(); fCutterData.SetOptionNine(value); }
        }

        public bool IncludeWasteList
        {
            get { CheckCutterData(); return fCutterData.IsOptionTen(); }
            set { CheckCutterData(); fCutterData.SetOptionTen(value); }
        }

        public bool IncludeUsedStockList
        {
            // Same flag as IncludeStockOrder.
            get { CheckCutterData(); return fCutterData.IsOptionNine(); }
            set { CheckCutterData(); fCutterData.SetOptionNine(value); }
        }

        public bool IncludeUncutPartList
        {
            get { CheckCutterData(); return fCutterData.IsOptionEleven(); }
            set { CheckCutterData(); fCutterData.SetOptionEleven(value); }
        }

        public bool UseWasteStock
        {
            get { CheckCutterData(); return fCutterData.IsOptionEighteen(); }
            set { CheckCutterData(); fCutterData.SetOptionEighteen(value); }
        }

        public bool MinimizeLayouts
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwelve(); }
            set { CheckCutterData(); fCutterData.SetOptionTwelve(value); }
        }
        // Cells
        // Stock
        public String Cells_StockID
        {
            get { return GetRangeCells(fAppendNamedRange.StockID); }
            set { SetRangeCells(fAppendNamedRange.StockID, value); }
        }
        public String Cells_StockLength
        {
            get { return GetRangeCells(fAppendNamedRange.StockLength); }
            set { SetRangeCells(fAppendNamedRange.StockLength, value); }
        }
        public String Cells_StockQty
        {
            get { return GetRangeCells(fAppendNamedRange.StockQty); }
            set { SetRangeCells(fAppendNamedRange.StockQty, value); }
        }
        public String Cells_StockPrice
        {
            get { return GetRangeCells(fAppendNamedRange.StockPrice); }
            set { SetRangeCells(fAppendNamedRange.StockPrice, value); }
        }
        public String Cells_StockDiameter
        {
            get { return GetRangeCells(fAppendNamedRange.StockDiamtr); }
            set { SetRangeCells(fAppendNamedRange.StockDiamtr, value); }
        }
        public String Cells_StockMaterial
        {
            get { return GetRangeCells(fAppendNamedRange.StockMatrl); }
            set { SetRangeCells(fAppendNamedRange.StockMatrl, value); }
        }

        // Waste
        public String Cells_WasteStockID
        {
            get { return GetRangeCells(fAppendNamedRange.WsteStockID); }
            set { SetRangeCells(fAppendNamedRange.WsteStockID, value); }
        }
        public String Cells_WasteStockLength
        {
            get { return GetRangeCells(fAppendNamedRange.WsteStockLen); }
            set { SetRangeCells(fAppendNamedRange.WsteStockLen, value); }
        }
        public String Cells_WasteStockQty
        {
            get { return GetRangeCells(fAppendNamedRange.WsteStockQty); }
            set { SetRangeCells(fAppendNamedRange.WsteStockQty, value); }
        }
        public String Cells_WasteStockDiameter
        {
            get { return GetRangeCells(fAppendNamedRange.WsteDiamtrOD); }
            set { SetRangeCells(fAppendNamedRange.WsteDiamtrOD, value); }
        }
        public String Cells_WasteStockMaterial
        {
            get { return GetRangeCells(fAppendNamedRange.WsteMatrl); }
            set { SetRangeCells(fAppendNamedRange.WsteMatrl, value); }
        }

        // Cut Part
        public String Cells_PartID
        {
            get { return GetRangeCells(fAppendNamedRange.PartsStockID); }
            set { SetRangeCells(fAppendNamedRange.PartsStockID, value); }
        }
        public String Cells_PartLength
        {
            get { return GetRangeCells(fAppendNamedRange.PartsLength); }
            set { SetRangeCells(fAppendNamedRange.PartsLength, value); }
        }
        public String Cells_PartQty
        {
            get { return GetRangeCells(fAppendNamedRange.PartsQty); }
            set { SetRangeCells(fAppendNamedRange.PartsQty, value); }
        }
        public String Cells_PartDiameter
        {
            get { return GetRangeCells(fAppendNamedRange.PartsDiamtrOD); }
            set { SetRangeCells(fAppendNamedRange.PartsDiamtrOD, value); }
        }
        public String Cells_PartMaterial
        {
            get { return GetRangeCells(fAppendNamedRange.PartsMatrl); }
            set { SetRangeCells(fAppendNamedRange.PartsMatrl, value); }
        }

        public bool UseAngle
        {
            // UseAngle goes back to false after every run; the rotate, flip and exact-angle
            // options below are not reset.
            get { CheckCutterData(); return fCutterData.IsOptionFourteen(); }
            set { CheckCutterData(); fCutterData.SetOptionFourteen(value); }
        }

        public bool AllowAngleRotate
        {
            get { CheckCutterData(); return fCutterData.IsOptionSixteen(); }
            set { CheckCutterData(); fCutterData.SetOptionSixteen(value); }
        }

        public bool AllowAngleFlip
        {
            get { CheckCutterData(); return fCutterData.IsOptionSeventeen(); }
            set { CheckCutterData(); fCutterData.SetOptionSeventeen(value); }
        }

        public bool ExcactAngleOnly
        {
            get { CheckCutterData(); return fCutterData.IsOptionFifteen(); }
            set { CheckCutterData(); fCutterData.SetOptionFifteen(value); }
        }

        public bool AscendingOrder
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwentySix(); }
            set { CheckCutterData(); fCutterData.SetOptionTwentySix(value); }
        }

        public String Cells_AngleBeginning
        {
            get { return GetRangeCells(fAppendNamedRange.AnglCutBgn); }
            set { SetRangeCells(fAppendNamedRange.AnglCutBgn, value); }
        }
        public String Cells_AngleEnd
        {
            get { return GetRangeCells(fAppendNamedRange.AnglCutEnd); }
            set { SetRangeCells(fAppendNamedRange.AnglCutEnd, value); }
        }
        public String AngleCrossSection
        {
            get { return GetRangeCells(fAppendNamedRange.AnglCrossSect); }
            set { SetRangeCells(fAppendNamedRange.AnglCrossSect, value); }
        }
        public String MaxLayoutSize
        {
            // Backed by the StockMaxLen key as a cell value, not by an option flag.
            get { return GetRangeCells(fAppendNamedRange.StockMaxLen); }
            set { SetRangeCells(fAppendNamedRange.StockMaxLen, value); }
        }

        public bool ReduceCutSawKerf
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwentyThree(); }
            set { CheckCutterData(); fCutterData.SetOptionTwentyThree(value); }
        }

        public bool UseTableBorder
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwentyFour(); }
            set { CheckCutterData(); fCutterData.SetOptionTwentyFour(value); }
        }
        public bool PartsPerStockUsed
        {
            get { CheckCutterData(); return fCutterData.IsOptionNineteen(); }
            set { CheckCutterData(); fCutterData.SetOptionNineteen(value); }
        }

        public String PartsPerStockCount
        {
            // The count and the threshold are plain cell values stored under NameCell13 and
            // NameCellB, read and written as strings.
            get { return GetRangeCells(fAppendNamedRange.NameCell13); }
            set { SetRangeCells(fAppendNamedRange.NameCell13, value); }
        }

        public String PartsPerStockThreshold
        {
            get { return GetRangeCells(fAppendNamedRange.NameCellB); }
            set { SetRangeCells(fAppendNamedRange.NameCellB, value); }
        }

        public bool AllowCombineStock
        {
            get { CheckCutterData(); return fCutterData.IsOptionTwenty(); }
            set { CheckCutterData(); fCutterData.SetOptionTwenty(value); }
        }
        public Int32 CombineStockLimit
        {
            // Stored through RowCount and SetRowCount of the bindings, and exposed as an int,
            // unlike the string cell properties.
            get { CheckCutterData(); return fCutterData.RowCount(); }
            set { CheckCutterData(); fCutterData.SetRowCount(value); }
        }
        public bool AllowCombineStockWaste
        {
            // Waste combining has its own flag, option twenty-two, separate from
            // AllowCombineStock's option twenty.
            get { CheckCutterData(); return fCutterData.IsOptionTwentyTwo(); }
            set { CheckCutterData(); fCutterData.SetOptionTwentyTwo(value); }
        }

        #endregion
    }
}
