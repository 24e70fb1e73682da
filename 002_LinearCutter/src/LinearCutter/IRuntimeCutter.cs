/*
 * Defines the COM contract for driving the cutting calculation from outside .NET. It has one
 * Execute call that returns a string, plus read-write properties for calculation settings, report
 * options and the cell addresses of stock, waste-stock and part input data. Each member has a
 * fixed DispId, which late-bound IDispatch callers use to reach it, so a member is identified by
 * its number and not by its position in the interface. Most properties are strings or bools, and
 * two are integers.
 */
using System;
using System.Runtime.InteropServices;

using CommonLib;

namespace LinearCutter
{
    /// <summary>
    /// InterfaceIsDual exposes the members through IDispatch by DispId and also through a vtable
    /// for early-bound clients.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRuntimeCutter
    {
        #region Execute

        /// <summary>
        /// DispId 1 is the only method; every other member is a property numbered from 100 up.
        /// </summary>
        [DispId(1)]
        String Execute();

        #endregion
        
        #region Exposed Property

        // Calculation Settings

        [DispId(100)]
        String MinOffCut { get; set; }
        
        [DispId(101)]
        String Kerf { get; set; }

        [DispId(102)]
        String TrimBeginning { get; set; }

        [DispId(103)]
        String TrimEnd { get; set; }

        /// <summary>
        /// Listed among the early settings but numbered 127. DispIds here do not follow declaration
        /// order, so a new member needs a number no other member already uses.
        /// </summary>
        [DispId(127)]
        bool AllowAngleRotate { get; set; }

        [DispId(146)]
        bool AllowAngleFlip { get; set; }

        [DispId(104)]
        bool CompleteMode { get; set; }

        [DispId(105)]
        bool InsertGraphic { get; set; }

        [DispId(106)]
        bool IncludeLayouts { get; set; }

        [DispId(107)]
        bool IncludeCutList { get; set; }

        [DispId(108)]
        bool IncludePartInfo { get; set; }

        /// <summary>
        /// One of the two integer properties; CombineStockLimit is the other.
        /// </summary>
        [DispId(109)]
        int SortColumnSummary { get; set; }

        [DispId(110)]
        bool SortColumnSummaryAscending { get; set; }

        [DispId(111)]
        bool IncludeMatrix { get; set; }

        [DispId(112)]
        bool MatrixOrderStockPart { get; set; }

        [DispId(113)]
        bool IncludeCutInstruction { get; set; }
        
        [DispId(153)]
        bool AscendingOrder { get; set; }

        // Stock Used

        [DispId(132)]
        bool IncludeStockOrder { get; set; }

        /// <summary>
        /// The implementing class backs this with the same option flag as IncludeStockOrder, so the
        /// two always read alike.
        /// </summary>
        [DispId(141)]
        bool IncludeUsedStockList { get; set; }

        // Stock Waste
        [DispId(133)]
        bool IncludeWasteList { get; set; }

        [DispId(134)]
        bool UseWasteStock { get; set; }

        /// <summary>
        /// A string like the numeric settings at the top, not a bool.
        /// </summary>
        [DispId(142)]
        String MaxLayoutSize { get; set; }
        
        // Uncut Part
        [DispId(145)]
        bool IncludeUncutPartList { get; set; }

        // Input Cells
        // Stock
        [DispId(114)]
        String Cells_StockID { get; set; }

        [DispId(115)]
        String Cells_StockLength { get; set; }

        [DispId(116)]
        String Cells_StockQty { get; set; }

        [DispId(117)]
        String Cells_StockPrice { get; set; }

        [DispId(118)]
        String Cells_StockDiameter { get; set; }

        [DispId(119)]
        String Cells_StockMaterial { get; set; }

        [DispId(135)]
        String Cells_WasteStockID { get; set; }

        [DispId(136)]
        String Cells_WasteStockLength { get; set; }

        [DispId(137)]
        String Cells_WasteStockQty { get; set; }

        [DispId(139)]
        String Cells_WasteStockDiameter { get; set; }

        [DispId(140)]
        String Cells_WasteStockMaterial { get; set; }

        // Cut Parts
        [DispId(120)]
        String Cells_PartID { get; set; }

        [DispId(121)]
        String Cells_PartLength { get; set; }

        [DispId(122)]
        String Cells_PartQty { get; set; }

        [DispId(123)]
        String Cells_PartDiameter { get; set; }

        [DispId(124)]
        String Cells_PartMaterial { get; set; }
        
        // Angles
        [DispId(126)]
        bool UseAngle { get; set; }

        [DispId(128)]
        bool ExcactAngleOnly { get; set; }

        [DispId(129)]
        String Cells_AngleBeginning { get; set; }

        [DispId(130)]
        String Cells_AngleEnd { get; set; }

        [DispId(131)]
        String AngleCrossSection { get; set; }

        [DispId(125)]
        bool MinimizeLayouts { get; set; }

        [DispId(143)]
        bool ReduceCutSawKerf { get; set; }

        [DispId(144)]
        bool UseTableBorder { get; set; }

        [DispId(150)]
        bool PartsPerStockUsed { get; set; }

        [DispId(151)]
        String PartsPerStockCount { get; set; }

        [DispId(152)]
        String PartsPerStockThreshold { get; set; }

        // Combine Layout
        [DispId(154)]
        bool AllowCombineStock { get; set; }

        [DispId(155)]
        Int32 CombineStockLimit { get; set; }

        [DispId(156)]
        bool AllowCombineStockWaste { get; set; }
        #endregion
    }
}
