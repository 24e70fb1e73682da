/*
 * Reads cutting-optimization input from Excel ranges, runs the stock manager's search, and writes
 * the results back into the workbook as report worksheets. ExecuteRuntime runs three stages in
 * order: PrepareEngine stores the Excel, data and license objects and fills the manager through
 * the abstract Define and Setup methods, CalculateEngine runs the search, and OutputResults
 * deletes earlier result sheets and appends new ones. Subclasses supply how stocks and parts are
 * read and what each report contains. The base class handles sheet naming, reading ranges with
 * error messages, grouping identical layouts and inserting pictures. fCurrentWorkSheet is the
 * shared target sheet for the address helpers and picture insertion, so it is set before each
 * report is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using LicenseHandler;
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualStudio.Tools.Applications;
using System.Drawing.Imaging;
using System.IO;
using MsOfficeSupport;
using GN;
using System.Reflection;

namespace LinearCutter
{
    // common functiality for excel integrated cutters
  public abstract class ExcelGNCutterBase
  {
    /// <summary>
    /// The r-prefixed fields hold the objects handed to PrepareEngine; they are null until it runs,
    /// so no range or output helper can be used before then.
    /// </summary>
    protected ExcelSupport rExcelManager;
    protected LinearCutterData rExcelData;
    protected License rLicense;                                                                           
    protected DrawEngine fDrawEngine;
    protected LayerManager fLayerManager;                                           
    protected String fCurrentWorkSheet;
    /// <summary>
    /// fData supplies the stocks, parts, blocks and sort IDs read by the layout and pattern code;
    /// fStockTask is passed to the manager in PrepareEngine.
    /// </summary>
    protected CuttingData fData = new CuttingData();
    protected LinearStockTask fStockTask = new LinearStockTask();
    protected LinearStockManager fManager = new LinearStockManager();
    protected DoubleList fPrices = new DoubleList();

    #region Helper

    /// <summary>
    /// The prefix depends on IsLinear. A kind of zero or more appends the number itself, so kind 3
    /// gives prefix plus "3" for the third layout sheet. Kinds -2 to -6 append a fixed page name.
    /// -1, like any other negative kind, falls to NotDefinedPage, and OutputResults uses that name
    /// for the main result sheet.
    /// </summary>
    private String WorksheetName(int aKind)
    {
        String lResult = StringDefs.LayoutPage;
        if (IsLinear())
            lResult = StringDefs.CutPage;
        if (aKind < 0)
            switch (aKind)
            {
                case -2: return lResult + StringDefs.MatrixPage;
                case -3: return lResult + StringDefs.InstructionPage;
                case -4: return lResult + StringDefs.OrderPage;
                case -5: return lResult + StringDefs.WastePage;
                case -6: return lResult + StringDefs.PartsPage;
                default: return lResult + StringDefs.NotDefinedPage;
            }
        else
            return lResult + aKind.ToString();
    }

    /// <summary>
    /// Only null and zero length count as empty; a string of spaces does not.
    /// </summary>
    protected Boolean EmptyString(String aValue)
    {
        return aValue == null || aValue == String.Empty;
    }

    /// <summary>
    /// Numbered layout sheets are deleted from 1 upward and the scan stops at the first missing
    /// name, so a sheet after a gap in the numbering is left in place. The fixed sheets -6 to -1
    /// are then deleted one by one if present. AutomationSecurity is set to false for the deletions
    /// and restored in finally, even if a delete throws.
    /// </summary>
    private void ClearWorkSheets()
    {
      Worksheet lSheet;        
      int lIndex = 1;
      String lWorkSheetName;
      bool lForceWorkSheet = rExcelManager.AppObject.AutomationSecurity;

      rExcelManager.AppObject.AutomationSecurity = false;
      try
      {
        while (true)
        {
          lWorkSheetName = WorksheetName(lIndex);
          lSheet = rExcelManager.WorkSheetByName(lWorkSheetName);
          if (lSheet == null) 
            break;
          lSheet.Delete();
          lIndex++;
        }
        for (int i = -6; i <= -1; i++)
        {
          lWorkSheetName = WorksheetName(i);
          lSheet = rExcelManager.WorkSheetByName(lWorkSheetName);
          if (lSheet != null)
            lSheet.Delete();
        }
      }
      finally
      {
        rExcelManager.AppObject.AutomationSecurity = lForceWorkSheet;
      }
    }

    /// <summary>
    /// The returned string is an error message, not data: it is empty on success, and also when an
    /// optional range is unset, in which case aValues stays null. For a missing mandatory range or
    /// a failed read, edit focus moves to that range's input and the message names the range title.
    /// </summary>
    protected string GetRangeAsStrings(String aStorageID, Boolean aMandatory, out String[] aValues)
    {
      String lRange = rExcelData.GetRange(aStorageID);
      aValues = null;
      if (lRange == String.Empty)
      {
        if (aMandatory)
        {
          rExcelData.SetFocusEditRange(aStorageID);
          return StringDefs.RangeMissing + rExcelData.GetRangeTitle(aStorageID);
        }
        else
          return String.Empty;
      }

      String lError = String.Empty;
      if (!rExcelManager.GetRangeCellsAsStrings(lRange, ref aValues, ref lError))
      {
        rExcelData.SetFocusEditRange(aStorageID);
        return StringDefs.RangeError + rExcelData.GetRangeTitle(aStorageID) + StringDefs.RangeErrorText;
      }
      return String.Empty;
    }

    /// <summary>
    /// Uses 0 as the value handed on for the null-value argument.
    /// </summary>
    protected string GetRangeAsIntegers(String aStorageID, Boolean aMandatory, IntList aValues)
    {
        return GetRangeAsIntegers(aStorageID, aMandatory, aValues, 0);
    }

    /// <summary>
    /// Same contract as GetRangeAsStrings, but the list is cleared first, so on a missing range or
    /// a failed read the caller gets the cleared list. aNullValue is handed to
    /// GetRangeCellsAsInteger.
    /// </summary>
    protected string GetRangeAsIntegers(String aStorageID, Boolean aMandatory, IntList aValues, int aNullValue)
    {
      String lRange = rExcelData.GetRange(aStorageID);
      aValues.Clear(0);
      if (lRange == String.Empty)
      {
        if (aMandatory)
        {
          rExcelData.SetFocusEditRange(aStorageID);
          return StringDefs.RangeMissing + rExcelData.GetRangeTitle(aStorageID);
        }
        else
          return String.Empty;
      }

      if (!rExcelManager.GetRangeCellsAsInteger(lRange, aValues, aNullValue, true))
      {
        rExcelData.SetFocusEditRange(aStorageID);
        return StringDefs.RangeError + rExcelData.GetRangeTitle(aStorageID) + StringDefs.IntegerErrorText;
      }
      return String.Empty;
    }

    /// <summary>
    /// Same contract as the integer reader. It also passes the inverse of FractionStandard to the
    /// read and, only on success, stores the number format the read reported under the same storage
    /// ID.
    /// </summary>
    protected string GetRangeAsDoubles(String aStorageID, Boolean aMandatory, DoubleList aValues)
    {
      String lRange = rExcelData.GetRange(aStorageID);
      aValues.Clear(0);
      if (lRange == String.Empty)
      {
        if (aMandatory)
        {
          rExcelData.SetFocusEditRange(aStorageID);
          return StringDefs.RangeMissing + rExcelData.GetRangeTitle(aStorageID);
        }
        else
          return String.Empty;
      }

      String lFormat = String.Empty; 
      if (!rExcelManager.GetRangeCellsAsDouble(lRange, aValues, 0.0, true, !rExcelData.FractionStandard, out lFormat))
      {
        rExcelData.SetFocusEditRange(aStorageID);                
        return StringDefs.RangeError + rExcelData.GetRangeTitle(aStorageID) + StringDefs.DoubleErrorText;
      }
      rExcelData.SetRangeFormat(aStorageID, lFormat);
      return String.Empty;
    }

    /// <summary>
    /// The last row is aStartRow + aRowCount - 1, so start 10 with count 3 gives rows 10 to 12. A
    /// count of 1 or less gives a single-cell address on fCurrentWorkSheet.
    /// </summary>
    protected String GetRangeAddress(int aStartRow, int aRowCount, String aColumn)
    {
      if (aRowCount > 1)
        return String.Format(StringDefs.RangeAddress, fCurrentWorkSheet, aColumn, aStartRow, aColumn, aStartRow + aRowCount - 1);
      else
        return String.Format(StringDefs.CellAddress, fCurrentWorkSheet, aColumn, aStartRow);
    }

    /// <summary>
    /// When the start and end columns are equal, a single-cell address is produced instead of a
    /// range.
    /// </summary>
    protected String GetRowRangeAddress(String aStartColumn, String aEndColumn, int aRowIndex)
    {
      if (aStartColumn != aEndColumn)
        return String.Format(StringDefs.RangeAddress, fCurrentWorkSheet, aStartColumn, aRowIndex, aEndColumn, aRowIndex);
      else
        return String.Format(StringDefs.CellAddress, fCurrentWorkSheet, aStartColumn, aRowIndex);
    }

    /// <summary>
    /// The end column lies aColumnCount - 1 columns after the start, so a count of 1 gives the same
    /// column and therefore a single-cell address.
    /// </summary>
    protected String GetRowRangeAddress(String aStartColumn, int aColumnCount, int aRowIndex)
    {
      String lEndColumn = ExcelSupport.ColumnNameByIndex(aStartColumn, aColumnCount - 1);
      return GetRowRangeAddress(aStartColumn, lEndColumn, aRowIndex);
    }
    #endregion

    /// <summary>
    /// Pixel sizes are converted to points at 72 per inch, so 960 px at 96 dpi gives 720 pt.
    /// Returns false if either side exceeds 10000 pt. A width over 440 pt is scaled to 440 keeping
    /// the aspect ratio, unless the scaled height would be 10 pt or less; then the size becomes a
    /// fixed 440 by 10. For example, 720 by 300 scales by 0.611 to 440 by 183.
    /// </summary>
    private Boolean InsertGraphic(String aFileName, ref int aRow)
    {
      Double lWidth, lHeight;
      using (Image lImage = Image.FromFile(aFileName))
      {
        lWidth = lImage.Width * 72.0 / lImage.HorizontalResolution;
        lHeight = lImage.Height * 72.0 / lImage.VerticalResolution;
        if ((lHeight > 10000) || (lWidth > 10000)) 
          return false;
        if (lWidth > 440.0)
        {
          Double lRatio = 440.0 / lWidth;
          if (lHeight * lRatio > 10.0)
          {
            lWidth = lWidth * lRatio;
            lHeight = lHeight * lRatio;
          }
          else
          {
            lWidth = 440.0;
            lHeight = 10.0;
          }
        }
      }
      {
        // If the sheet is not found, nothing is inserted, aRow is unchanged, and the method still
        // returns true.
        Worksheet lSheet = rExcelManager.WorkSheetByName(fCurrentWorkSheet);
        if (lSheet != null)
        {
          Range lAddress = lSheet.Range[StringDefs.CutList, String.Format(StringDefs.ColumnAddress, aRow)];
          // The height of the range up to row aRow, divided by aRow, gives an average row height;
          // the picture top is then set half a row above the bottom of row aRow, at 5 pt from the
          // left.
          Double lRowHeight = Convert.ToDouble(lAddress.Height) / aRow;
          Double lTop = aRow * lRowHeight - lRowHeight / 2;
          lSheet.Shapes.AddPicture(aFileName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 5, (float)lTop, (float)lWidth, (float)lHeight);
          // Moves aRow past the picture plus one spare row: a 100 pt picture with 15 pt rows
          // advances ceil(6.67) + 1 = 8 rows.
          aRow = aRow + ((int)Math.Ceiling(lHeight / lRowHeight) + 1);
        }
      }
      return true;
    }

    /// <summary>
    /// Builds the view from fData's stocks, parts and demands. It hides the data area and field
    /// content on the escape and hole-region layers, and also the group lines on the hole-region
    /// layer for linear cutters. The draw engine gets a 580 by 580 scale and starts on stock 0.
    /// OutputResults calls this before the layout loop because ChangeStockForDrawEngine relies on
    /// both objects. The casts throw if a layer with that name has another type.
    /// </summary>
    private void CreateLayerManager()
    {
        fLayerManager = new LayerManager();
        ViewDefinition lDefinition = new ViewDefinition(fLayerManager, fData.AllStocks, fData.StockParts, fData.HDemands, 8, 8);
        EscapeLayer lEscape = (EscapeLayer)fLayerManager.FindLayerByName(StringDefs.EscapeLayerName);
        if (lEscape != null)
        {
            lEscape.ShowDataArea = false;
            lEscape.ShowFieldContent = false;
        }
        lEscape = (EscapeLayer)fLayerManager.FindLayerByName(StringDefs.HoleRegionLayerName);
        if (lEscape != null)
        {
            lEscape.ShowDataArea = false;
            lEscape.ShowFieldContent = false;
            if (IsLinear())
            {
                lEscape.ShowGroupLines = false;
            }
        }
        fDrawEngine = new DrawEngine();
        fDrawEngine.InitiateRuntimeScale();
        fDrawEngine.CurrentStock = 0; // make this the active stock
        fDrawEngine.LayerManager = fLayerManager;
        fDrawEngine.ScaleWidth = 580;
        fDrawEngine.ScaleHeight = 580;
        fDrawEngine.AdaptTextScale();
        fLayerManager.AcceptChanges();
    }

    /// <summary>
    /// Points the escape, hole-region and filled layers at aStock before the rescale, so the scale
    /// is computed for the stock that is about to be drawn.
    /// </summary>
    private void ChangeStockForDrawEngine(int aStock)
    {
        EscapeLayer lEscape = (EscapeLayer)fLayerManager.FindLayerByName(StringDefs.EscapeLayerName);
        if (lEscape != null)
        {
            lEscape.Stock = aStock;
        }
        lEscape = (EscapeLayer)fLayerManager.FindLayerByName(StringDefs.HoleRegionLayerName);
        if (lEscape != null)
        {
            lEscape.Stock = aStock;
        }
        FilledLayer lFilled = (FilledLayer)fLayerManager.FindLayerByName(StringDefs.FilledLayerName);
        if (lFilled != null)
        {
            lFilled.Stock = aStock;
        }
        UpdateDrawEngine(aStock);
        fLayerManager.AcceptChanges();
    }

    /// <summary>
    /// Subclass hook, called before the draw engine is rescaled for a stock.
    /// </summary>
    protected virtual void PrepareStockFoRender(int aStock)
    {
        // do nothing
    }

    private void UpdateDrawEngine(int aStock)
    {
        // The hook runs first so that the rescale and text scaling see the prepared stock.
        PrepareStockFoRender(aStock);
        fDrawEngine.InitiateRuntimeScale();
        fDrawEngine.AdaptTextScale();
    }

    /// <summary>
    /// Draws the stock into an EMF metafile, saves it to a fixed temp file name, inserts it, and
    /// then deletes the file. A drawing error or a file error writes a message into the CutList
    /// cells and advances five rows. A picture that InsertGraphic rejects writes one message and
    /// advances two rows. A failure of the final delete is ignored.
    /// </summary>
    private void RenderGraphic(int aStock, ref int aRow)
    {
      string lFileName = System.IO.Path.GetTempPath() + StringDefs.TemporaryGraphicName;
      try
      {
        // The temp name is reused for every stock, so any earlier file is removed before the new
        // one is saved.
        if (System.IO.File.Exists(lFileName))
          System.IO.File.Delete(lFileName);
        ChangeStockForDrawEngine(aStock);
        using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
        {
          IntPtr h = IntPtr.Zero;
          h = g.GetHdc();
          // The metafile takes its reference device context from a Graphics created for the
          // desktop window handle, IntPtr.Zero.
          Metafile lMetafile = new Metafile(h, System.Drawing.Imaging.EmfType.EmfOnly);
          try
          {
            using (Graphics gg = Graphics.FromImage(lMetafile))
            {
              try
              {
                // Only failures inside GenerateImage reach this inner handler; failures in saving
                // or in getting the device context reach the outer one.
                fDrawEngine.GenerateImage(gg);
              }
              catch (Exception ex)
              {
                String[] lTemp = new String[] { StringDefs.PictureCreationError, lFileName, StringDefs.PictureError, ex.Message };
                String lCopyResult = GetRangeAddress(aRow, aRow + 4, StringDefs.CutList);
                rExcelManager.SetRangeCellsAsStrings(lCopyResult, lTemp);
                aRow = aRow + 5;
                return;
              }
            }
            PicturePort.MetaFileSave(lFileName, lMetafile);
          }
          finally
          {
            lMetafile.Dispose();
          }
          if (h != IntPtr.Zero)
            g.ReleaseHdc(h);
        }
      }
      catch (Exception ex)
      {
        String[] lValues = new String[] { StringDefs.PictureFileError, lFileName, StringDefs.PictureError, ex.Message };
        String lRange = GetRangeAddress(aRow, aRow + 4, StringDefs.CutList);
        rExcelManager.SetRangeCellsAsStrings(lRange, lValues);
        aRow = aRow + 5;
        return;
      }

      if (!InsertGraphic(lFileName, ref aRow))
      {
        String[] lValues = new String[] { StringDefs.PictureShapeError };
        String lRange = GetRangeAddress(aRow, aRow, StringDefs.CutList);
        rExcelManager.SetRangeCellsAsStrings(lRange, lValues);
        aRow = aRow + 2;
      }
      try
      {
        System.IO.File.Delete(lFileName);
      }
      catch { }
    }

    /// <summary>
    /// Groups the sheets aSheetStart to aSheetStart + aSheetCount - 1 by identical layout. The key
    /// is the stock sort ID followed by each part's original sort ID, tab-separated, in layout
    /// order, so the same parts in a different order form different patterns. The first sheet with
    /// a new key is recorded with count 1; a repeat increments the count at the key's position,
    /// which matches because lStrings and aLayoutCount grow in step. Sheets A, A, B give counts [2,
    /// 1] and indices [start, start + 2].
    /// </summary>
    protected void GetDifferentStockPattern(int aSheetStart, int aSheetCount, IntList aLayoutCount, IntList aLayoutIndex)
    {
      IntList lParts = new IntList();
      aLayoutCount.Clear(0);
      aLayoutIndex.Clear(0);
      List<String> lStrings = new List<String>();
      int lSheet;
      StringBuilder lSB;
      for (lSheet = 0; lSheet < aSheetCount; lSheet++)
      {
        fData.AllLayoutPartsOnStock(aSheetStart + lSheet, lParts);
        lSB = new StringBuilder();
        lSB.Append(fData.StockSortID(aSheetStart + lSheet));
        lSB.Append('\t');
        for (int lPartIndex = 0; lPartIndex < lParts.Count(); lPartIndex++)
        {
          int lPartNr = fData.StockPartNr[lParts[lPartIndex]];
          lSB.Append(fData.PartSortIDOriginal[lPartNr]);
          lSB.Append('\t');
        }
        String lPattern = lSB.ToString();
        int j = lStrings.IndexOf(lPattern);
        if (j == -1)
        {
          aLayoutCount.Append(1);
          aLayoutIndex.Append(aSheetStart + lSheet);
          lStrings.Add(lPattern);
        }
        else
          aLayoutCount[j]++;
      }
    }
    #region Output
    /// <summary>
    /// Writes one layout sheet for a block: stock information, an optional cut list, then for each
    /// distinct pattern its count, an optional picture and an optional part list. lRow is passed by
    /// ref, so each writer continues below the rows the previous one used.
    /// </summary>
    private void OutputStockCuts(int aSheetStart, int aSheetCount)
    {
      rExcelManager.AppendWorkSheet(fCurrentWorkSheet);      
      int lRow = 1;
      OutputStockInformation(aSheetStart, aSheetCount, ref lRow);
      if (rExcelData.IncludeCutList)
      {
        // Calls the abstract overload, passing the block's first stock index.
        OutputStockCuts(aSheetStart, ref lRow);
      }
      IntList lStockIndex = new IntList();
      IntList lCounts = new IntList();

      IntList lParts = new IntList();

      GetDifferentStockPattern(aSheetStart, aSheetCount, lCounts, lStockIndex);
      for (int i = 0; i < lStockIndex.Count(); i++)
      {
        int lStock = lStockIndex[i];
        string lStockID = fData.StockSortID(lStock);        

        OutputNumberPattern(lStockID, lCounts[i], ref lRow);         

        if (rExcelData.InsertGraphic)
        {
            RenderGraphic(lStock, ref lRow);
        }

        if (rExcelData.IncludePartInfo)
        {
            OutputPartHeader(ref lRow);
            fData.AllLayoutPartsOnStock(lStock, lParts);
            OutputParts(lParts, lStockID, ref lRow);
        }
      }
      lRow++;
      // Best-fits the CutList column after all rows are written, so picture error texts and part
      // rows are included in the width.
      rExcelManager.BestColumnFit(fCurrentWorkSheet, StringDefs.CutList, StringDefs.CutList);
    }

    #endregion


    #region Abstract methods

    /// <summary>
    /// read stocks from excel
    /// </summary>
    protected abstract String DefineStocks();

    /// <summary>
    ///  read parts from excel
    /// </summary>
    protected abstract String DefineParts();

    /// <summary>
    ///  copies the stocks and parts to the engine and prepares it for execution
    /// </summary>
    protected abstract String SetupEngine();

    #endregion

    #region Abstract output methods
    /// <summary>
    /// Selects the sheet-name prefix and whether hole-region group lines are hidden.
    /// </summary>
    protected abstract Boolean IsLinear();

    // common report creation
    protected abstract void OutputStockInformation(int aSheetStart, int aSheetCount, ref int aCurRow);

    protected abstract void OutputPartHeader(ref int aCurRow);

    protected abstract void OutputParts(IntList aPartIndices, string aStockID, ref int aCurRow);

    protected abstract void OutputStockCuts(int aStockIndex, ref int aCurRow);

    protected abstract void OutputNumberPattern(string aStockID, int aCount, ref int aCurRow);

    protected abstract void CreateLayoutReport();

    protected abstract void InsertSettings();

    protected abstract void CreateMatrixLayoutStockPart();
    protected abstract void CreateMatrixLayoutPartStock();

    protected abstract void CreateCuttingInstructions();

    protected abstract void CreateStockOrder();

    protected abstract void CreateWasteList();

    protected abstract void CreateUncutPartList();
    #endregion

    /// <summary>
    /// Runs at the start of OutputResults, before earlier result sheets are deleted.
    /// </summary>
    protected virtual void AfterCalculation()
    {
        // do nothing  
    }

    /// <summary>
    /// Returns the search's error text; ExecuteRuntime treats null or empty as success.
    /// </summary>
    public virtual String CalculateEngine()
    {
        return fManager.SearchForBestFit(true);
    }

    /// <summary>
    /// Stops at the first stage that returns text and returns that text. Output is written only
    /// when preparation and calculation both return empty.
    /// </summary>
    public String ExecuteRuntime(ExcelSupport aExcelManager, LinearCutterData aExcelData, License aLicense)
    {
        String lError = PrepareEngine(aExcelManager, aExcelData, aLicense);
        if (String.IsNullOrEmpty(lError))
        {
            lError = CalculateEngine();
            if (String.IsNullOrEmpty(lError))
            {
                OutputResults();
            }
        }
        return lError;
    }

    /// <summary>
    /// The license part and cut limits are copied to the manager before any stock or part is
    /// defined. SizeTrimmed is reset first, so the SizeChanged message appears only if trimming
    /// happened during this run. That message is returned as non-empty text even after all steps
    /// succeed, so ExecuteRuntime then skips calculation and output.
    /// </summary>
    public String PrepareEngine(ExcelSupport aExcelManager, LinearCutterData aExcelData, License aLicense)
    {
        rExcelManager = aExcelManager;
        rExcelData = aExcelData;
        rLicense = aLicense;
        rLicense.SetActivationKey();

        fManager.PartLimit = rLicense.PartLimit;
        fManager.CutLimit = rLicense.CutLimit;

        String lError = String.Empty;
        fManager.FindDifferentStockMaterial(fStockTask);
        fManager.ClearRuntimeRestriction();
        rExcelData.SizeTrimmed = false;
        lError = DefineStocks();
        if (lError != String.Empty)
            return lError;
        lError = DefineParts();
        if (lError != String.Empty)
            return lError;
        lError = SetupEngine();
        if (lError != String.Empty)
            return lError;
        if (rExcelData.SizeTrimmed)
            return String.Format(StringDefs.SizeChanged, rLicense.CutLimit, rLicense.PartLimit);
        return lError;
    }

    /// <summary>
    /// The result sheet is always written, and the other sheets depend on their flags. The
    /// uncut-parts sheet is skipped in CompleteMode. Each block gets a layout sheet numbered from
    /// 1, after the layer manager is built. Each sheet is appended and made current before its
    /// report method runs.
    /// </summary>
    public void OutputResults()
    {
        AfterCalculation();
        ClearWorkSheets();
        // 'Result' worksheet
        fCurrentWorkSheet = WorksheetName(-1);         
        rExcelManager.AppendWorkSheet(fCurrentWorkSheet);
        CreateLayoutReport();
        InsertSettings();              
        // 'Matrix' worksheet
        if (rExcelData.IncludeMatrix)
        {
          fCurrentWorkSheet = WorksheetName(-2);
          rExcelManager.AppendWorkSheet(fCurrentWorkSheet);
          if (rExcelData.MatrixOrderStockPart)
          {
              CreateMatrixLayoutStockPart();
          }
          else
          {
              CreateMatrixLayoutPartStock();
          }
        }
        // 'Instructions' worksheet
        if (rExcelData.IncludeCutInstruction)
        {
          fCurrentWorkSheet = WorksheetName(-3);
          rExcelManager.AppendWorkSheet(fCurrentWorkSheet);
          CreateCuttingInstructions();
        }
        // 'Order' worksheet
        if (rExcelData.IncludeStockOrder)
        {
          fCurrentWorkSheet = WorksheetName(-4);
          rExcelManager.AppendWorkSheet(fCurrentWorkSheet);          
          CreateStockOrder();
        }
        // 'waste' worksheet
        if (rExcelData.IncludeWaste)
        {
          fCurrentWorkSheet = WorksheetName(-5);
          rExcelManager.AppendWorkSheet(fCurrentWorkSheet);
          CreateWasteList();
        }      
        // 'parts' worksheet
        if (rExcelData.IncludeUncutParts && !rExcelData.CompleteMode)
        {
          fCurrentWorkSheet = WorksheetName(-6);
          rExcelManager.AppendWorkSheet(fCurrentWorkSheet);
          CreateUncutPartList();
        }
        // 'layout' worksheets
        if (rExcelData.IncludeLayouts)
        {
          CreateLayerManager();
          for (int j = 0; j < fData.BlockList.Count; j++)
          {
            fCurrentWorkSheet = WorksheetName(j+1);
            Block lBlock = fData.BlockList[j];
            OutputStockCuts(lBlock.StartStockIndex, lBlock.StockCount);
          }
        }                
        // Missing.Value stands for the omitted optional COM argument of Select, which ends with
        // the main result sheet selected.
        object lMissing = System.Reflection.Missing.Value;
        ((_Worksheet)rExcelManager.WorkSheetByName(WorksheetName(-1))).Select(lMissing); 
    }

      /// <summary>
      /// Gives access to the manager that PrepareEngine filled and CalculateEngine searched.
      /// </summary>
      public LinearStockManager StockManager
      {
        get
        {
          return fManager;
        }
      }
    /// <summary>
    /// Gives access to the task that PrepareEngine passed to FindDifferentStockMaterial.
    /// </summary>
    public LinearStockTask StockTask
    {
      get            
      {
          return fStockTask;
      }
    }
  }
}
