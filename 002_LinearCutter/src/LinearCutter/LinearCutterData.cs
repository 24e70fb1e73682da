/*
 * Stores the cutter's settings as text in fixed cells of an Excel worksheet and links them to
 * WinForms text boxes. The typed properties read cell text through GetRange, parse it and fall
 * back to defaults, and they write back through SetRange, which forces text format. RegisterRange
 * links each storage ID (a cell address) to a text box or a fixed value. LoadEditRanges fills the
 * boxes from the cells and SaveEditRanges writes them back. A box's button hides the form so the
 * user can pick a range in Excel. Without a sheet, reads come from the registered items and writes
 * are skipped.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LinearCutter
{
  /// <summary>
  /// Kept out of COM type export, so automation clients cannot create or see this class.
  /// </summary>
  [ComVisible(false)]
  public class LinearCutterData
  {
    /// <summary>
    /// Used only by the edit-button handler, to let the user pick a range in Excel.
    /// </summary>
    private MsOfficeSupport.ExcelSupport fExcelManager;
    /// <summary>
    /// May be null; GetRange then answers from registered items, and SetRange writes nothing.
    /// </summary>
    private Microsoft.Office.Interop.Excel.Worksheet fSettingSheet;
    /// <summary>
    /// Searched linearly by FindStorage and by the button handler; with duplicate IDs or buttons
    /// the earliest registration wins.
    /// </summary>
    private List<StorageItem> fStorageItems = new List<StorageItem>();
    /// <summary>
    /// Form that owns the registered text boxes. It is hidden while the user picks a range and
    /// shown again afterwards.
    /// </summary>
    private Form fForm;
    public bool SizeTrimmed;

    /// <summary>
    /// Cell addresses on the settings sheet. Each one also serves as the StorageID that GetRange
    /// looks up when there is no sheet.
    /// </summary>
    public const string cell_Version            = "A1";
    public const string cell_StockID            = "A2";
    public const string cell_StockLength        = "A3";
    public const string cell_StockCount         = "A4";
    public const string cell_StockPrice         = "A5";
    public const string cell_StockDiameter      = "A6";
    public const string cell_StockMaterial      = "A7";

    public const string cell_WasteStockID       = "A8";
    public const string cell_WasteStockLength   = "A9";
    public const string cell_WasteStockCount    = "A10";
    public const string cell_WasteStockDiameter = "A12";
    public const string cell_WasteStockMaterial = "A13";

    public const string cell_PartID             = "B2";
    public const string cell_PartLength         = "B3";
    public const string cell_PartCount          = "B4";
    public const string cell_PartDiameter       = "B5";
    public const string cell_PartMaterial       = "B6";
    public const string cell_PartAngleStart     = "B7";
    public const string cell_PartAngleEnd       = "B8";

    public const string cell_MinWaste           = "C2";
    public const string cell_SawKerf            = "C3";
    public const string cell_CompleteMode       = "C4";
    public const string cell_InsertGraphic      = "C5";
    public const string cell_TrimBeginning      = "C6";
    public const string cell_TrimEnd            = "C7";
    public const string cell_IncludeLayouts     = "C8";
    public const string cell_IncludeCutList     = "C9";
    public const string cell_IncludePartInfo    = "C10";
    public const string cell_SortColumnSummary  = "C11";
    public const string cell_SortColumnSummaryAscending  = "C12";
    public const string cell_IncludeMatrix      = "C13";
    public const string cell_MatrixOrderStockPart  = "C14";
    public const string cell_IncludeCutInstruction = "C15";
    public const string cell_MinimizeLayouts    = "C16";
    public const string cell_AngleCrossSection  = "C17";
    public const string cell_AngleExact         = "C18";
    public const string cell_AngleRotate        = "C19";
    public const string cell_AngleUsed          = "C20";
    public const string cell_IncludeStockOrder  = "C21";
    public const string cell_MaxLayoutSize      = "C22";
    public const string cell_WasteStock         = "C23";
    public const string cell_IncludeWaste       = "C24";
    public const string cell_ReduceCutSawKerf   = "C25";
    public const string cell_UseTableBorder     = "C26";
    public const string cell_IncludeUncutParts  = "C27";
    public const string cell_AngleFlip          = "C28";
    public const string cell_PartsPerStock      = "C29";
    public const string cell_PartsPerStockThreshold = "C30";
    public const string cell_PartsPerStockCount = "C31";
    public const string cell_FractionStandard   = "C32";
    public const string cell_AscendingOrder     = "C33";
    public const string cell_ComplexStockLimit  = "C34";
    public const string cell_ComplexStockWaste  = "C35";
    public const string cell_AllowComplexStock  = "C36";
    public const string cell_AllowComplexLimit  = "C37";

    public const string cell_InputDialogLeft    = "D1";
    public const string cell_InputDialogTop     = "D2";
    public const string cell_InputDialogWidth   = "D3";
    public const string cell_InputDialogHeight  = "D4";

    /// <summary>
    /// One registered setting: either a text box with an optional picker button, or a fixed value
    /// with no controls.
    /// </summary>
    private sealed class StorageItem
    {
      public TextBox EditBox;
      public Button EditButton;
      public string StorageID;
      public string Title;
      public string Description;
      public string RangeValue;
      /// <summary>
      /// Only stored and returned by SetRangeFormat and GetRangeFormat; SetRange never applies it,
      /// because it always writes with text format.
      /// </summary>
      public string NumberFormat = string.Empty;

      public StorageItem(TextBox aEditBox, Button aButton, string aStorageID, string aTitle, string aDescription)
      {
        EditBox = aEditBox;
        EditButton = aButton;
        RangeValue = string.Empty;
        StorageID = aStorageID;
        Title = aTitle;
        Description = aDescription;
      }
      /// <summary>
      /// Control-less item. Its RangeValue is what GetRange returns for this ID when no sheet is
      /// attached.
      /// </summary>
      public StorageItem(string aRangeValue, string aStorageID, string aTitle, string aDescription)
      {
        EditBox = null;
        EditButton = null;
        RangeValue = aRangeValue;
        StorageID = aStorageID;
        Title = aTitle;
        Description = aDescription;
      }
    }

    // passive data store on worksheet (space from A1 and height/left-pos from D1 to D4)

    public LinearCutterData(MsOfficeSupport.ExcelSupport aExcelManager, Microsoft.Office.Interop.Excel.Worksheet aSettingSheet)
    {
      fExcelManager = aExcelManager;
      fSettingSheet = aSettingSheet;
    }

    /// <summary>
    /// Returns the cell's displayed text when a sheet is attached. Otherwise it returns the
    /// RangeValue of the first item registered under this ID, which is empty for text-box items. An
    /// unknown ID gives an empty string.
    /// </summary>
    public string GetRange(string aCell)
    {
      Microsoft.Office.Interop.Excel.Range iResult;
      Microsoft.Office.Interop.Excel.Range lResultRange;

      if (fSettingSheet != null)
      {
        iResult = fSettingSheet.get_Range(aCell, aCell);
        if (iResult != null)
        {
          // Range("A1") on a range is relative to that range, so this picks its top-left cell; a
          // multi-cell address such as "C2:C5" yields the text of C2.
          lResultRange = iResult.get_Range("A1", "A1");
          return lResultRange.Text;
        }
        else
        {
          return string.Empty;
        }
      }
      else
      {
        StorageItem lFound = FindStorage(aCell);
        if (lFound != null)
        {
          return lFound.RangeValue; 
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Affects only the in-memory item; an unregistered ID is silently ignored.
    /// </summary>
    public void SetRangeFormat(string aStorageID, string aNumberFormat)
    {
      StorageItem lFound = FindStorage(aStorageID);
      if (lFound != null)
      {
        lFound.NumberFormat = aNumberFormat;
      }
    }

    public string GetRangeFormat(string aStorageID)
    {
      StorageItem lFound = FindStorage(aStorageID);
      if (lFound != null)
      {
        return lFound.NumberFormat;
      }
      return string.Empty;
    }

    /// <summary>
    /// Returns false only when a sheet is attached and the cell cannot be resolved or written. With
    /// no sheet nothing is stored and the result stays true.
    /// </summary>
    public bool SetRange(string aCell, string aValue)
    {
      bool iResult = true;
      string lResult;

      Microsoft.Office.Interop.Excel.Range lResultRange;
      Microsoft.Office.Interop.Excel.Range lStockRange;

      if (fSettingSheet != null)
      {
        lResultRange = fSettingSheet.get_Range(aCell, aCell);
        if (lResultRange != null)
        {
          lResult = aValue;
          lStockRange = lResultRange;

          object lMissing = System.Reflection.Missing.Value;

          try
          {
            // Text format ("@") is set before the value, so Excel keeps strings such as "TRUE" or
            // "540" as literal text. GetRange then returns exactly what was written, and the
            // string comparisons in the properties stay valid.
            lStockRange.NumberFormat = "@";
            lStockRange.set_Value(lMissing, lResult);
          }
          catch
          {
            iResult = false;
          }
        }
        else
        {
          iResult = false;
        }
      }

      return iResult;
    }

    /// <summary>
    /// Click handler attached by RegisterRange. It finds the item owning the clicked button and
    /// lets the user replace the box's address by selecting a range in Excel.
    /// </summary>
    private void LocateEditButtonClick(object sender, EventArgs e)
    {
      Button lButton = (Button)sender;
      StorageItem lFound = null;
      int i;
      StorageItem iResult;

      for (i = 0; i < fStorageItems.Count; i++)
      {
        iResult = fStorageItems[i];
        if (iResult.EditButton == lButton)
        {
          lFound = iResult;
          break;
        }
      }
      // A button not found in the list, for example after ClearRanges, does nothing.
      if (lFound == null)
      {
        return;
      }

      string lRef = lFound.EditBox.Text;
      try
      {
        // Hides the dialog so the workbook can be reached during the selection. The box text is
        // changed only when SelectRangeByUser reports success.
        fForm.Hide();
        if (fExcelManager.SelectRangeByUser(ref lRef, lFound.Title, lFound.Description))
        {
          lFound.EditBox.Text = lRef;
        }
      }
      finally
      {
        // Runs in finally, so the dialog reappears and comes to the front even if the selection
        // throws.
        fForm.Show();
        fForm.BringToFront();
      }
    }

    /// <summary>
    /// Linear scan with ordinal string comparison, so "c2" does not match "C2". Returns null when
    /// nothing matches.
    /// </summary>
    private StorageItem FindStorage(string aStorageID)
    {
      int i;
      StorageItem iResult;

      for (i = 0; i < fStorageItems.Count; i++)
      {
        iResult = fStorageItems[i];
        if (iResult.StorageID == aStorageID)
        {
          return iResult;
        }
      }
      return null;
    }

    /// <summary>
    /// aEditBox must not be null, because FindForm is called on it. The box's text is not loaded
    /// here; LoadEditRanges does that.
    /// </summary>
    public void RegisterRange(TextBox aEditBox, Button aButton, string aStorageID, string aTitle, string aDescription)
    {
      // FindForm returns null for a box not yet placed on a form. The form is therefore looked up
      // again on each later registration until one succeeds.
      if (fForm == null)
      {
        fForm = aEditBox.FindForm();
      }

      StorageItem lRef = new StorageItem(aEditBox, aButton, aStorageID, aTitle, aDescription);
      // A duplicate StorageID is appended, not replaced, and lookups keep returning the earlier
      // item.
      fStorageItems.Add(lRef);
      if (lRef.EditButton != null)
      {
        // Each registration adds its own handler; registering the same button twice makes one
        // click open the picker twice.
        lRef.EditButton.Click += LocateEditButtonClick;
      }
    }

    /// <summary>
    /// Only empties the list; text boxes, buttons and the cached form are left as they are.
    /// </summary>
    public void ClearRanges()
    {
      fStorageItems.Clear();
    }

    /// <summary>
    /// Keeps the value in memory and also writes it to the sheet cell named by aStorageID. The cell
    /// write happens only when a sheet is attached.
    /// </summary>
    public void RegisterRange(string aRangeValue, string aStorageID, string aTitle, string aDescription)
    {
      fStorageItems.Add(new StorageItem(aRangeValue, aStorageID, aTitle, aDescription));
      SetRange(aStorageID, aRangeValue);
    }

    /// <summary>
    /// Copies cell text into every registered text box; fixed-value items are skipped.
    /// </summary>
    public void LoadEditRanges()
    {
      StorageItem lRef;
      int i;

      for (i = 0; i < fStorageItems.Count; i++)
      {
        lRef = fStorageItems[i];
        if (lRef.EditBox != null)
          lRef.EditBox.Text = GetRange(lRef.StorageID);
      }
    }

    /// <summary>
    /// Writes every text box back to its cell. A failed write is not reported, because SetRange's
    /// result is discarded here.
    /// </summary>
    public void SaveEditRanges()
    {
      StorageItem lRef;
      int i;

      for (i = 0; i < fStorageItems.Count; i++)
      {
        lRef = fStorageItems[i];
        if (lRef.EditBox != null)
          SetRange(lRef.StorageID, lRef.EditBox.Text);
      }
    }

    public string GetRangeTitle(string aStorageID)
    {
      StorageItem lRef = FindStorage(aStorageID);
      if (lRef != null)
      {
        return lRef.Title;
      }
      return string.Empty;
    }

    /// <summary>
    /// Focus cannot land on a hidden control. When the box is not visible, the nearest enclosing
    /// TabPage is therefore selected first, which makes the box visible when its page was the only
    /// thing hiding it.
    /// </summary>
    public void SetFocusEditRange(string aStorageID)
    {
      StorageItem lRef = FindStorage(aStorageID);
      if (lRef != null)
      {
        if (lRef.EditBox != null)
        {
          if (!lRef.EditBox.Visible)
          {
            Control lParent;

            lParent = lRef.EditBox.Parent;
            while ((lParent != null) && !(lParent is TabPage))
            {
              lParent = lParent.Parent;
            }
            if (lParent != null)
            {
              TabControl lTabCtrl = lParent.Parent as TabControl;
              if (lTabCtrl != null)
              {
                lTabCtrl.SelectedTab = (TabPage)lParent;
              }
            }
          }
          lRef.EditBox.Focus();
        }
      }
    }

    /// <summary>
    /// Reads 1 when the cell is empty or not an integer, so a sheet without a stored version is
    /// treated as format 1.
    /// </summary>
    public int VersionID
    {
      get
      {
        string lValue = GetRange(cell_Version);
        int iResult = 1; // Version sheet format number

        if (!int.TryParse(lValue, out iResult))
        {
          iResult = 1;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_Version, value.ToString());
      }
    }
    /// <summary>
    /// Routed through virtual methods so a derived class can store or compute this flag
    /// differently.
    /// </summary>
    public bool CompleteMode
    {
      get
      {
        return GetCompleteMode();
      }

      set
      {
        SetCompleteMode(value);
      }
    }

    /// <summary>
    /// This group of flags reads true unless the cell holds exactly "FALSE". An empty cell, a
    /// missing item or "false" in lower case all count as true.
    /// </summary>
    public bool InsertGraphic
    {
      get
      {
        return !(GetRange(cell_InsertGraphic) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_InsertGraphic, "TRUE");
        }
        else
        {
          SetRange(cell_InsertGraphic, "FALSE");
        }
      }
    }

    public bool IncludeLayouts
    {
      get
      {
        return !(GetRange(cell_IncludeLayouts) == "FALSE");
      }

      set
      {
        if (value)
        {
          SetRange(cell_IncludeLayouts, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeLayouts, "FALSE");
        }
      }
    }

    public bool IncludePartInfo
    {
      get
      {
        return !(GetRange(cell_IncludePartInfo) == "FALSE");
      }

      set
      {
        if (value)
        {
          SetRange(cell_IncludePartInfo, "TRUE");
        }
        else
        {
          SetRange(cell_IncludePartInfo, "FALSE");
        }
      }
    }

    public bool IncludeCutList
    {
      get
      {
        return !(GetRange(cell_IncludeCutList) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeCutList, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeCutList, "FALSE");
        }
      }
    }

    /// <summary>
    /// Falls back to 5 when the cell is empty or not an integer.
    /// </summary>
    public int SortColumnSummary
    {
      get
      {
        int iResult;

        if (!int.TryParse(GetRange(cell_SortColumnSummary), out iResult))
        {
          iResult = 5; // part id
        }
        return iResult;
      }
      set
      {
        SetRange(cell_SortColumnSummary, value.ToString());
      }
    }

    public bool SortColumnSummaryAscending
    {
      get
      {
        return !(GetRange(cell_SortColumnSummaryAscending) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_SortColumnSummaryAscending, "TRUE");
        }
        else
        {
          SetRange(cell_SortColumnSummaryAscending, "FALSE");
        }
      }
    }

    public bool IncludeMatrix
    {
      get
      {
        return !(GetRange(cell_IncludeMatrix) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeMatrix, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeMatrix, "FALSE");
        }
      }
    }

    public bool IncludeCutInstruction
    {
      get
      {
        return !(GetRange(cell_IncludeCutInstruction) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeCutInstruction, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeCutInstruction, "FALSE");
        }
      }
    }

    public bool IncludeStockOrder
    {
      get
      {
        return !(GetRange(cell_IncludeStockOrder) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeStockOrder, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeStockOrder, "FALSE");
        }
      }
    }
    public bool IncludeWaste
    {
      get
      {
        return !(GetRange(cell_IncludeWaste) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeWaste, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeWaste, "FALSE");
        }
      }
    }

    public bool IncludeUncutParts
    {
      get
      {
        return !(GetRange(cell_IncludeUncutParts) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_IncludeUncutParts, "TRUE");
        }
        else
        {
          SetRange(cell_IncludeUncutParts, "FALSE");
        }
      }
    }

    /// <summary>
    /// Unlike the flags above, this one reads true only for exactly "TRUE", so an empty cell means
    /// false.
    /// </summary>
    public bool MinimizeLayouts
    {
      get
      {
        return GetRange(cell_MinimizeLayouts) == "TRUE";       
      }
      set
      {
        if (value)
        {
          SetRange(cell_MinimizeLayouts, "TRUE");
        }
        else
        {
          SetRange(cell_MinimizeLayouts, "FALSE");
        }
      }
    }

    public bool MatrixOrderStockPart
    {
      get
      {
        return !(GetRange(cell_MatrixOrderStockPart) == "FALSE");
      }
      set
      {
        if (value)
        {
          SetRange(cell_MatrixOrderStockPart, "TRUE");
        }
        else
        {
          SetRange(cell_MatrixOrderStockPart, "FALSE");
        }
      }
    }

    /// <summary>
    /// Defaults to true when the cell is anything other than exactly "FALSE".
    /// </summary>
    protected virtual bool GetCompleteMode()
    {
      return GetRange(cell_CompleteMode) != "FALSE";
    }
    protected virtual void SetCompleteMode(bool aState)
    {
      if (aState)
      {
        SetRange(cell_CompleteMode, "TRUE");
      }
      else
      {
        SetRange(cell_CompleteMode, "FALSE");
      }
    }

    /// <summary>
    /// The numeric settings are returned as raw cell text without parsing; callers interpret the
    /// units. These methods are virtual so a subclass can substitute its own values.
    /// </summary>
    public virtual string GetMinWaste()
    {
      return GetRange(cell_MinWaste);
    }

    public virtual string GetMaxLayoutSize()
    {
      return GetRange(cell_MaxLayoutSize);
    }

    public virtual string GetSawKerf()
    {
      string lSawKerf = GetRange(cell_SawKerf);
      return lSawKerf;
    }

    public virtual string GetTrimBeginning()
    {
      string lTrim = GetRange(cell_TrimBeginning);
      return lTrim;
    }

    public virtual string GetTrimEnd()
    {
      string lTrim = GetRange(cell_TrimEnd);
      return lTrim;
    }

    /// <summary>
    /// Left edge of the dialog on the primary screen, kept so the dialog stays on it. Example with
    /// a 1920 px screen and width 540: no stored value gives 960 - 270 = 690. A stored 1500 exceeds
    /// 1920 - 540 = 1380 and becomes 1380. A stored -20 becomes 0 + 10 = 10.
    /// </summary>
    public int InputDialogLeft
    {
      get
      {
        int halfwidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - InputDialogWidth;
        int iResult;

        if (!int.TryParse(GetRange(cell_InputDialogLeft), out iResult))
        {
          iResult = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 2) - (this.InputDialogWidth / 2);
        }

        // The upper clamp is checked first, so a value that is both too large and too small can
        // only take the upper bound.
        if (iResult > halfwidth)
        {
          iResult = halfwidth;
        }
        else
        if (iResult < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left)
        {
          iResult = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left + 10;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_InputDialogLeft, value.ToString());
      }
    }

    /// <summary>
    /// Same scheme vertically. With a 1080 px screen and height 560, the default is 540 - 280 = 260
    /// and the upper bound is 1080 - 560 = 520.
    /// </summary>
    public int InputDialogTop
    {
      get
      {
        int halfheight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - InputDialogHeight;
        int iResult;

        if (!int.TryParse(GetRange(cell_InputDialogTop), out iResult))
        {
          iResult = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / 2) - (this.InputDialogHeight / 2);
        }
        if (iResult > halfheight)
        {
          iResult = halfheight;
        }
        else
        if (iResult < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top)
        {
          iResult = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top + 10;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_InputDialogTop, value.ToString());
      }
    }

    /// <summary>
    /// Falls back to 540 when the cell is empty or not an integer. InputDialogLeft uses this width
    /// both for centring and for its upper bound.
    /// </summary>
    public int InputDialogWidth
    {
      get
      {
        int iResult;

        if (!int.TryParse(GetRange(cell_InputDialogWidth), out iResult))
        {
          iResult = 540;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_InputDialogWidth, value.ToString());
      }
    }

    /// <summary>
    /// Falls back to 560 when the cell is empty or not an integer; InputDialogTop uses it the same
    /// way.
    /// </summary>
    public int InputDialogHeight
    {
      get
      {
        int iResult;

        if (!int.TryParse(GetRange(cell_InputDialogHeight), out iResult))
        {
          iResult = 560;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_InputDialogHeight, value.ToString());
      }
    }

    /// <summary>
    /// The flags from here on read true only for exactly "TRUE" and write "TRUE" or "FALSE". An
    /// empty cell therefore means false.
    /// </summary>
    public bool AngleUsed
    {
      get
      {
        return GetRange(cell_AngleUsed) == "TRUE";
      }
      set
      {
        SetRange(cell_AngleUsed, value ? "TRUE" : "FALSE");
      }
    }

    public bool AngleExact
    {
      get
      {
        return GetRange(cell_AngleExact) == "TRUE";
      }
      set
      {
        SetRange(cell_AngleExact, value ? "TRUE" : "FALSE");
      }
    }
    public bool AngleRotate
    {
      get
      {
        return GetRange(cell_AngleRotate) == "TRUE";
      }
      set
      {
        SetRange(cell_AngleRotate, value ? "TRUE" : "FALSE");
      }
    }

    public bool AngleFlip
    {
      get
      {
        return GetRange(cell_AngleFlip) == "TRUE";
      }
      set
      {
        SetRange(cell_AngleFlip, value ? "TRUE" : "FALSE");
      }
    }

    public bool WasteStockUsed
    {
      get
      {
        return GetRange(cell_WasteStock) == "TRUE";
      }
      set
      {
        SetRange(cell_WasteStock, value? "TRUE" : "FALSE");
      }
    }

    public bool PartsPerStockUsed
    {
      get
      {
        return GetRange(cell_PartsPerStock) == "TRUE";
      }
      set
      {
        SetRange(cell_PartsPerStock, value ? "TRUE" : "FALSE");
      }
    }

    /// <summary>
    /// Falls back to 1 when the cell is empty or not an integer. Zero or negative stored values are
    /// passed through unchanged.
    /// </summary>
    public int PartsPerStockCount
    {
      get
      {
        int iResult;

        if (!int.TryParse(GetRange(cell_PartsPerStockCount), out iResult))
        {
          iResult = 1;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_PartsPerStockCount, value.ToString());
      }
    }

    public bool AllowComplexStock
    {
      get
      {
        return GetRange(cell_AllowComplexStock) == "TRUE";
      }
      set
      {
        SetRange(cell_AllowComplexStock, value ? "TRUE" : "FALSE");
      }
    }

    public bool AllowComplexStockLimit
    {
      get
      {
        return GetRange(cell_AllowComplexLimit) == "TRUE";
      }
      set
      {
        SetRange(cell_AllowComplexLimit, value ? "TRUE" : "FALSE");
      }
    }

    /// <summary>
    /// Falls back to 1 when the cell is empty or not an integer.
    /// </summary>
    public int ComplexStockLimit
    {
      get
      {
        int iResult;

        if (!int.TryParse(GetRange(cell_ComplexStockLimit), out iResult))
        {
          iResult = 1;
        }
        return iResult;
      }
      set
      {
        SetRange(cell_ComplexStockLimit, value.ToString());
      }
    }

    public bool AllowComplexStockWaste
    {
      get
      {
        return GetRange(cell_ComplexStockWaste) == "TRUE";
      }
      set
      {
        SetRange(cell_ComplexStockWaste, value ? "TRUE" : "FALSE");
      }
    }

    public bool ReduceCutSawKerf
    {
      get
      {
        return GetRange(cell_ReduceCutSawKerf) == "TRUE";
      }
      set
      {
        SetRange(cell_ReduceCutSawKerf, value ? "TRUE" : "FALSE");
      }
    }

    /// <summary>
    /// Returns the stored cross-section text without parsing; it is virtual so a subclass can
    /// supply it.
    /// </summary>
    public virtual string GetCrossSection()
    {
      string lStart = GetRange(cell_AngleCrossSection);
      return lStart;
    }

    public bool UseTableBorder
    {
      get
      {
        return GetRange(cell_UseTableBorder) == "TRUE";
      }
      set
      {
        SetRange(cell_UseTableBorder, value ? "TRUE" : "FALSE");
      }
    }

    public bool FractionStandard
    {
      get
      {
        return GetRange(cell_FractionStandard) == "TRUE";
      }
      set
      {
        SetRange(cell_FractionStandard, value ? "TRUE" : "FALSE");
      }
    }

    public bool AscendingOrder
    {
      get
      {
        return GetRange(cell_AscendingOrder) == "TRUE";
      }
      set
      {
        SetRange(cell_AscendingOrder, value ? "TRUE" : "FALSE");
      }
    }
  }
}
