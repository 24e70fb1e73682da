/*
 * Holds the names of the settings-sheet cells as static readonly strings. Each name is looked up
 * once in StringResolver's table by its integer key, when the class is first used. Static
 * initializers run in the order they are written, so every field is set in that pass and none is
 * looked up again afterwards.
 */
using System;

namespace LinearCutter
{
    // The cells of the hidden settings sheet that RuntimeCutter binds, reads and writes:
    // the same keys as the settings dialog (OptionsForm.BindCells) and the exporter read (twin: LinearCutterData.cell_*)
    static class fAppendNamedRange
    {
        // Stock
        public static readonly String StockID       = StringResolver.Resolve(-605698316);
        /// <summary>
        /// Each key goes to Resolve exactly as written, so swapping two keys swaps the cells these
        /// fields name, and nothing at compile time catches it.
        /// </summary>
        public static readonly String StockLength   = StringResolver.Resolve(-605698309);
        public static readonly String StockQty      = StringResolver.Resolve(-605698334);
        public static readonly String StockPrice    = StringResolver.Resolve(-605698327);
        public static readonly String StockDiamtr   = StringResolver.Resolve(-605698416);
        public static readonly String StockMatrl    = StringResolver.Resolve(-605698425);

        // Waste stock
        public static readonly String WsteStockID   = StringResolver.Resolve(-605698780);
        /// <summary>
        /// A key changed in this group must also change in LinearCutterData's matching list, or the
        /// two readers bind different cells.
        /// </summary>
        public static readonly String WsteStockLen  = StringResolver.Resolve(-605698773);
        public static readonly String WsteStockQty  = StringResolver.Resolve(-605698350);
        public static readonly String WsteDiamtrOD  = StringResolver.Resolve(-605698344);
        public static readonly String WsteMatrl     = StringResolver.Resolve(-605698354);

        // Cut parts
        public static readonly String PartsStockID  = StringResolver.Resolve(-605698418);
        public static readonly String PartsLength   = StringResolver.Resolve(-605698379);
        public static readonly String PartsQty      = StringResolver.Resolve(-605698372);
        public static readonly String PartsDiamtrOD = StringResolver.Resolve(-605698397);
        public static readonly String PartsMatrl    = StringResolver.Resolve(-605698390);
        public static readonly String AnglCutBgn    = StringResolver.Resolve(-605698479);
        public static readonly String AnglCutEnd    = StringResolver.Resolve(-605698472);

        // Calculation settings
        public static readonly String MinOffCut     = StringResolver.Resolve(-605698508);
        /// <summary>
        /// These are the calculation settings; the code in this class does not check any of their
        /// values.
        /// </summary>
        public static readonly String KerfCut       = StringResolver.Resolve(-605698547);
        public static readonly String TrimBeginning = StringResolver.Resolve(-605698501);
        public static readonly String TrimEnd       = StringResolver.Resolve(-605698526);
        public static readonly String AnglCrossSect = StringResolver.Resolve(-605698519);
        public static readonly String StockMaxLen   = StringResolver.Resolve(-605694199);
        /// <summary>
        /// NameCell13 and NameCellB are resolved the same way as the other fields.
        /// </summary>
        public static readonly String NameCell13    = StringResolver.Resolve(-605693793);
        public static readonly String NameCellB     = StringResolver.Resolve(-605698158);
    }
}
