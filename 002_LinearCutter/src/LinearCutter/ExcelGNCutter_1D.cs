/*
 * Runs a one-dimensional cutting job against an Excel workbook. It reads the stock, waste-stock
 * and part ranges into fData and copies the sheet settings (kerf, trims, minimum waste, angles,
 * layout limits) onto fStockTask. It then starts the engine through fData.aav and writes the
 * results back as several report sheets. Every report walks fData.ze, splits each entry's index
 * range into runs of equal stock ID with NextStockGroup, and fills parallel arrays that are
 * written one column at a time. SetupEngine feeds fPartFeetInchLowerDigits to AfterCalculation,
 * OutputStockInformation feeds fCurStockLength to OutputStockCuts, and PrepareNameSort feeds the
 * name-sort fields read by the matrix layouts.
 */
using Microsoft.Office.Interop.Excel;
using MsOfficeSupport;
using System;
using System.Collections.Generic;
using System.Text;


namespace LinearCutter
{
    /// <summary>
    /// Linear variant of ExcelGNCutterBase. IsLinear returns true, and each override fills or reads
    /// the fData, fStockTask, fManager and rExcelManager objects, which are not declared in this
    /// class.
    /// </summary>
    public class ExcelGNCutter_1D : ExcelGNCutterBase
    {
        /// <summary>
        /// One part name per distinct name-and-value key, collected by PrepareNameSort. It is
        /// reordered by the sort and then used as the matrix column or row headers.
        /// </summary>
        List<string> fNameSortStringsTmp = new List<string>();
        /// <summary>
        /// Maps each key (part name, "_" and the yo value as text) to the position its entry had
        /// when first added. Only PrepareNameSort reads it, and it is never reordered, so its
        /// positions refer to the order before sorting.
        /// </summary>
        Dictionary<string, int> fNameSortIndexForNamesHash = new Dictionary<string, int>();
        /// <summary>
        /// Holds the fData.yo value for each distinct key, parallel to fNameSortStringsTmp. It is
        /// the first criterion in CompareNameSortIndex and is written under the matrix headers with
        /// the PartLength format.
        /// </summary>
        DoubleArray fNameSortPriceTmp = new DoubleArray();
        /// <summary>
        /// Holds the fData.yn text for each distinct key. The first entry seen for a key supplies
        /// it, and it is reordered together with the names.
        /// </summary>
        List<string> fNameSortText2Tmp = new List<string>();
        /// <summary>
        /// One counter array per fData.zi value, with one slot per distinct key; each slot counts
        /// the zk-flagged entries sharing that zi value and key. The matrix layouts index this
        /// dictionary by pattern start, so a start with no entry throws KeyNotFoundException.
        /// </summary>
        Dictionary<int, IntegerArray> fWasteStockPriceQualityUsedHash = new Dictionary<int, IntegerArray>();
        /// <summary>
        /// Index list built by PrepareNameSort. It starts as 0..n-1, is ordered through cog with
        /// CompareNameSortIndex, and is then passed with every name-sort list and counter array to
        /// em.cap or __n7275520e617ce09ce260cb2d.
        /// </summary>
        IntegerArray fNameSortIndexTmp;

        /// <summary>
        /// Length of the first stock of the sheet last passed to OutputStockInformation.
        /// OutputStockCuts places the end-trim cut from it, so it only matches the current sheet
        /// once OutputStockInformation has run for that sheet.
        /// </summary>
        double fCurStockLength;
        /// <summary>
        /// Largest eom() result seen for any setting parsed in SetupEngine. SetupEngine resets it
        /// to 0, and AfterCalculation compares it with the digits of the PartLength format.
        /// </summary>
        public int fPartFeetInchLowerDigits;

        protected override bool IsLinear() {
            return true;
        }

        /// <summary>
        /// Reads coq() before calling cor(aSize), then writes aValue into each index from that old
        /// value up to aSize - 1. With an old value of 3 and aSize 5, indices 3 and 4 get aValue;
        /// when aSize is not larger than the old value, the loop writes nothing.
        /// </summary>
        private void Resize(IntegerArray aArray, int aSize, int aValue) {
            int B2 = aArray.coq();
            aArray.cor(aSize);
            for (int D = B2, B3 = aSize; D < B3; ++D)
                aArray[D] = aValue;

        }

        /// <summary>
        /// Same padding for a DoubleArray. DefineStocks uses it so that every stock length has an
        /// fData.yh entry, 0 where the StockQuality range is shorter than the lengths.
        /// </summary>
        private void Resize(DoubleArray aArray, int aSize, double aValue) {
            int B2 = aArray.coq();
            aArray.cor(aSize);
            for (int D = B2, B3 = aSize; D < B3; ++D)
                aArray[D] = aValue;

        }

        /// <summary>
        /// Appends the waste-stock rows after the regular stocks that DefineStocks has already put
        /// into fData, so it must run after DefineStocks. Each early return passes the reader's
        /// message on unchanged; an empty string means success.
        /// </summary>
        private string DefineWasteStocks() {
            string B;
            DoubleArray DoubleArray1;
            int I, B1, B2;
            string[] stringArr1 = null;
            B = GetRangeAsStrings(DictStrings.Waste, false, out stringArr1);
            if (B != string.Empty)
                return B;
            // This overwrites the fData.yc flag that DefineStocks set from the regular stock
            // names.
            fData.yc = stringArr1 != null;

            // AddRange appends, so the waste names follow the regular stock names already in
            // fData.yb.
            fData.yb.AddRange(fData.aaz(stringArr1));
            DoubleArray1 = new DoubleArray();
            B = GetRangeAsDoubles(DictStrings.WasteLength, true, DoubleArray1);
            if (B != string.Empty)
                return B;
            fData.yd.ejk(DoubleArray1);


            var IntegerArray1 = new IntegerArray();
            // Amounts default to 0, and Resize pads the list to the number of waste lengths, also
            // with 0. For example, three lengths and one amount read give amounts at indices 1 and
            // 2 of 0.
            B = GetRangeAsIntegers(DictStrings.WasteAmount, true, IntegerArray1, 0);
            if (B != string.Empty)
                return B;
            Resize(IntegerArray1, DoubleArray1.coq(), 0);
            fData.yg.cfg(IntegerArray1);

            // The length buffer is reused: every entry becomes -1 and the buffer goes to fData.yh,
            // so each waste stock gets -1 there. GetStockInfo returns fData.yh as the price, and
            // the reports show a negative price as DictStrings.REDUCED and count it as 0.
            for (B2 = 0; B2 < DoubleArray1.coq(); B2++)
                DoubleArray1[B2] = -1;

            fData.yh.ejk(DoubleArray1);
            // The same buffer is refilled from the WastePrice range and passed to fData.ye.
            B = GetRangeAsDoubles(DictStrings.WastePrice, false, DoubleArray1);
            if (B != string.Empty)
                return B;
            fData.ye.ejk(DoubleArray1);




            // The cross-section reader's message is not checked before use; it becomes the
            // method's return value.
            B = GetRangeAsStrings(DictStrings.WasteCrossSection, false, out stringArr1);
            fData.yf.AddRange(fData.aaz(stringArr1));
            // fData.yi is extended to the new stock count, and only the added positions are set to
            // 1; the positions of the regular stocks are left as DefineStocks set them.
            I = fData.yi.coq();
            fData.yi.cor(fData.yd.coq());
            for (B1 = I; B1 < fData.yi.coq(); B1++)
                fData.yi[B1] = 1;
            return B;
        }

        /// <summary>
        /// Reads the stock ranges into fData and returns the first non-empty reader message.
        /// Lengths are read before amount, quality and price because the lengths' coq() is the size
        /// the later lists are padded to. The waste rows are appended only when WasteStockUsed is
        /// set.
        /// </summary>
        protected override string DefineStocks() {

            string[] stringArr1 = null;
            string B = GetRangeAsStrings(DictStrings.StockType, false, out stringArr1);
            if (B != string.Empty)
                return B;
            fData.yc = stringArr1 != null;

            // Unlike DefineWasteStocks, this assigns fData.yb instead of appending to it, so each
            // run starts from the sheet's stock names only.
            fData.yb = fData.aaz(stringArr1);
            // fData.yl is true when FractionStandard is false, the same condition the report
            // methods store in exactFration; DefineParts sets it the same way.
            fData.yl = rExcelData.FractionStandard == false;
            B = GetRangeAsDoubles(DictStrings.StockLength, true, fData.yd);
            if (B != string.Empty)
                return B;
            // Missing amounts default to -1, and Resize pads with -1 too, so a stock without an
            // amount in the sheet carries -1 rather than 0.
            B = GetRangeAsIntegers(DictStrings.StockAmount, false, fData.yg, -1);
            if (B != string.Empty)
                return B;
            Resize(fData.yg, fData.yd.coq(), -1);
            // StockQuality values go into fData.yh, padded with 0. GetStockInfo later returns
            // fData.yh as the stock price, which is why the report price columns use the
            // StockQuality range format.
            B = GetRangeAsDoubles(DictStrings.StockQuality, false, fData.yh);
            if (B != string.Empty)
                return B;
            Resize(fData.yh, fData.yd.coq(), 0d);
            B = GetRangeAsDoubles(DictStrings.cPrice, false, fData.ye);
            if (B != string.Empty)
                return B;
            B = GetRangeAsStrings(DictStrings.CrossSection, false, out stringArr1);
            fData.yf = fData.aaz(stringArr1);
            // fData.yi is reset through cod() and cor() to the number of lengths read.
            // DefineWasteStocks then sets the positions it appends beyond these.
            fData.yi.cod();
            fData.yi.cor(fData.yd.coq());
            if (rExcelData.WasteStockUsed)
                B = DefineWasteStocks();
            fManager.bww().afb = 4;
            return B;
        }
        /// <summary>
        /// Fills the part lists in fData from the part ranges and returns the first reader message.
        /// PartLength is read twice: as numbers into fData.yo and as the range's strings into
        /// fData.yn. OutputParts writes the strings instead of the numbers when jp.ens accepts the
        /// PartLength format.
        /// </summary>
        protected override string DefineParts() {

            string[] stringArr1 = null;
            string B = GetRangeAsStrings(DictStrings.PartType, false, out stringArr1);
            if (B != string.Empty)
                return B;
            fData.ym = fData.aaz(stringArr1);
            fData.yj = stringArr1 != null;
            B = GetRangeAsDoubles(DictStrings.PartLength, true, fData.yo);
            if (B != string.Empty)
                return B;

            // The PartLength number format is kept in fData.yk next to the values.
            fData.yk = rExcelData.GetRangeFormat(DictStrings.PartLength);
            fData.yl = rExcelData.FractionStandard == false;
            // The message from this second read is not kept; the same range has already passed the
            // numeric read above.
            GetRangeAsStrings(DictStrings.PartLength, false, out stringArr1);
            fData.yn = fData.aaz(stringArr1);

            B = GetRangeAsIntegers(DictStrings.PartAmount, true, fData.yp);
            if (B != string.Empty)
                return B;

            B = GetRangeAsDoubles(DictStrings.PartPrice, false, fData.yq);
            if (B != string.Empty)
                return B;

            B = GetRangeAsStrings(DictStrings.PartCrossSection, false, out stringArr1);
            fData.yt = fData.aaz(stringArr1);
            // The angle ranges are read only when AngleUsed is set. Otherwise the method leaves
            // fData.yr and fData.ys untouched, and the exact-angle read's message is returned
            // directly.
            if (rExcelData.AngleUsed) {
                B = GetRangeAsDoubles(DictStrings.PartIntendedAngle, true, fData.yr);
                if (B != string.Empty)
                    return B;

                B = GetRangeAsDoubles(DictStrings.PartExactAngle, true, fData.ys);
                return B;
            }
            return B;
        }
        /// <summary>
        /// Sets jp1's fraction mode, then parses s into it with eoa. Any exception becomes the
        /// ErrorInSetting message for s, and the sheet focus moves to the setting cell named by ss.
        /// On success it returns true with retError cleared.
        /// </summary>
        private bool TrySetFloat(jp jp1, string s, string ss, ref string retError) {
            try {
                jp1.eoo(rExcelData.FractionStandard == false);
                jp1.eoa(s);
                retError = String.Empty;
                return true;
            } catch {
                retError = String.Format(DictStrings.ErrorInSetting, s);
                rExcelData.SetFocusEditRange(ss);
                return false;
            }
        }
        /// <summary>
        /// Skips values that jp.ent rejects. Otherwise it parses the value with the FloatConvert
        /// held by rExcelManager, replacing whatever that object last held, and keeps the largest
        /// eom() result seen so far.
        /// </summary>
        private void UpdateFeetInchDigits(string value) {
            if (!jp.ent(value))
                return;

            rExcelManager.FloatConvert.eoa(value);
            fPartFeetInchLowerDigits = Math.Max(fPartFeetInchLowerDigits, rExcelManager.FloatConvert.eom());
        }

        /// <summary>
        /// Hands fManager to fData through xv before aav runs, then returns aav's message as is.
        /// </summary>
        public override string CalculateEngine() {

            fData.xv = fManager;
            return fData.aav();
        }
        /// <summary>
        /// Only sets fData.zs to true and returns at once.
        /// </summary>
        public void Abort() {

            fData.zs = true;
        }

        /// <summary>
        /// When jp.ens accepts the PartLength format, that format is loaded into FloatConvert and
        /// its eom() is compared with the digits gathered in SetupEngine. If the settings needed
        /// more digits, the range gets a new format from DictStrings._None__F_ with 10^(digits -
        /// 1); for 3 digits that argument is Math.Pow(10, 2) = 100.
        /// </summary>
        protected override void AfterCalculation() {
            string rangeFormat = rExcelData.GetRangeFormat(DictStrings.PartLength);
            if (jp.ens(rangeFormat)) {


                rExcelManager.FloatConvert.eol(rangeFormat);
                if (rExcelManager.FloatConvert.eom() < fPartFeetInchLowerDigits) {

                    rangeFormat = String.Format(DictStrings._None__F_, Math.Pow(10, (fPartFeetInchLowerDigits - 1)));
                    rExcelData.SetRangeFormat(DictStrings.PartLength, rangeFormat);
                }
            }
        }
        /// <summary>
        /// Copies the sheet settings onto fStockTask in a fixed order and stops at the first value
        /// TrySetFloat cannot parse, returning its message. An empty return means every step ran.
        /// fPartFeetInchLowerDigits is reset first, then raised by each kerf, minimum-waste and
        /// trim value.
        /// </summary>
        protected override string SetupEngine() {
            string retError = string.Empty;
            fPartFeetInchLowerDigits = 0;
            // retError also holds each setting's text. An empty kerf skips both the digit update
            // and the afx update.
            retError = rExcelData != null ? rExcelData.GetSawKerf() : string.Empty;
            if (!string.IsNullOrEmpty(retError)) {
                UpdateFeetInchDigits(retError);
                if (!TrySetFloat(fStockTask.afx(), retError, DictStrings.CELLReduceCutSawKerfrCUT_LOSS, ref retError))
                    return retError;
            }

            // A non-empty minimum waste is parsed into ahp and passes (eo)2 to ahm; an empty one
            // passes (eo)1 and leaves ahp unchanged.
            retError = rExcelData != null ? rExcelData.GetMinWaste() : string.Empty;
            if (!string.IsNullOrEmpty(retError)) {
                UpdateFeetInchDigits(retError);
                if (!TrySetFloat(fStockTask.ahp(), retError, DictStrings.CELLReduceStockWasterMIN, ref retError))
                    return retError;
                fStockTask.ahm((eo)2);
            }
            else {

                fStockTask.ahm((eo)1);
            }


            fStockTask.aif(rExcelData != null ? rExcelData.CompleteMode : true);
            // Empty trims become "0", so, unlike kerf and minimum waste, both trims always reach
            // UpdateFeetInchDigits and TrySetFloat.
            retError = (rExcelData != null ? rExcelData.GetTrimBeginning() : String.Empty);
            if (string.IsNullOrEmpty(retError)) {

                retError = "0";
            }
            UpdateFeetInchDigits(retError);
            if (!TrySetFloat(fStockTask.agh(), retError, DictStrings.CELLReduceStockTrimBeginning, ref retError))
                return retError;
            retError = (rExcelData != null ? rExcelData.GetTrimEnd() : String.Empty);
            if (string.IsNullOrEmpty(retError))

                retError = "0";
            UpdateFeetInchDigits(retError);
            if (!TrySetFloat(fStockTask.agn(), retError, DictStrings.CELLStockTrimEnd, ref retError))
                return retError;

            // With MinimizeLayouts, aic gets 100, and a non-empty maximum layout size is parsed as
            // an integer into ahk. Text that int.TryParse rejects, such as "12.5", gives 0, and an
            // empty size leaves ahk unchanged. Without MinimizeLayouts, aic gets 0.
            if (rExcelData.MinimizeLayouts) {
                fStockTask.aic(100);
                retError = rExcelData != null ? rExcelData.GetMaxLayoutSize() : string.Empty;


                if (!string.IsNullOrEmpty(retError))
                {
                    int intvalue;
                    if (int.TryParse(retError, out intvalue))
                    {
                        fStockTask.ahk(intvalue);
                    }
                    else {
                        fStockTask.ahk(0);
                    }
                }

            }

            else
                fStockTask.aic(0);
            if (rExcelData.AngleUsed) {
                // The tolerance is parsed into ahs only when both fData.ye and fData.yq have a
                // coq() of 0. An empty cross-section text defaults to "0", and OutOfRange is
                // returned when ahq() is then below 0. Otherwise ahr gets -1.
                if (fData.ye.coq() == 0 && fData.yq.coq() == 0) {
                    retError = (rExcelData != null ? rExcelData.GetCrossSection() : String.Empty);
                    if (string.IsNullOrEmpty(retError)) {

                        retError = "0";
                    }
                    if (!TrySetFloat(fStockTask.ahs(), retError, DictStrings.CELLCUT_ANlGE_TOLERANCE, ref retError))
                        return retError;

                    if (fStockTask.ahq() < 0)
                        return DictStrings.OutOfRange;
                }

                else
                    fStockTask.ahr(-1);
                // The rotate, exact and flip flags are copied only under AngleUsed; without it,
                // only ahr is set, to 0.
                fStockTask.ahu(rExcelData.AngleRotate);


                fStockTask.ahy(rExcelData.AngleExact);

                fStockTask.ahw(rExcelData.AngleFlip);
            }
            else
                fStockTask.ahr(0);
            // With PartsPerStockUsed, the count goes to ain, and the CELLMAX_LENGTH text is parsed
            // as an integer and multiplied by 0.01 before aip, so "150" becomes 1.5. Non-integer
            // text gives 0, and empty text leaves aip unchanged.
            if (rExcelData.PartsPerStockUsed) {

                fStockTask.ain(rExcelData.PartsPerStockCount);
                retError = rExcelData.GetRange(DictStrings.CELLMAX_LENGTH);
                if (!string.IsNullOrEmpty(retError)) {
                    int intvalue;
                    if (int.TryParse(retError, out intvalue)) {
                        fStockTask.aip(intvalue * 0.01);
                    }
                    else {
                        fStockTask.aip(0);
                    }
                }
            }
            else {

                fStockTask.ain(0);
            }
            fStockTask.aiu(rExcelData.AscendingOrder);
            // With complex stock allowed, aiw gets ComplexStockLimit when the limit is on and -1
            // otherwise, and aiy gets the waste flag. With complex stock off, aiw gets 0 and aiy
            // is not touched.
            if (rExcelData.AllowComplexStock) {
                if (rExcelData.AllowComplexStockLimit) {
                    fStockTask.aiw(rExcelData.ComplexStockLimit);
                }
                else {
                    fStockTask.aiw(-1);
                }
                fStockTask.aiy(rExcelData.AllowComplexStockWaste);
            }
            else
                fStockTask.aiw(0);
            return String.Empty;
        }
        /// <summary>
        /// Looks up fData.yv at aStock. A value below -1 goes through fData.aba to a list of stock
        /// indices: their yb names are joined with commas, and their yd and yh values are summed.
        /// Other values index those arrays directly. Waste, part count and utilization are read at
        /// aStock itself.
        /// </summary>
        public void GetStockInfo(int aStock, out string aID, out double aLength, out double aWasteLength, out double aUtilization, out double aPrice, out int aPartCount) {

            int stock = fData.yv[aStock];
            if (stock < -1)
            {
                aID = String.Empty;
                aLength = 0;
                aPrice = 0;
                IntegerArray stockParts = fData.aba(stock);
                for (int i = 0; i < stockParts.coq(); i++)
                {
                    stock = stockParts[i];
                    // With names A and B, the first pass gives "A" (no comma while aID is empty)
                    // and the second gives "A,B".
                    aID = string.Format("{0}{1}{2}", aID, (string.IsNullOrEmpty(aID) ? string.Empty : ","), fData.yb[stock]);
                    aLength = aLength + fData.yd[stock];
                    aPrice = aPrice + fData.yh[stock];
                }
            }

            else            {
                aID = fData.yb[stock];
                aLength = fData.yd[stock];
                aPrice = fData.yh[stock];
            }
            aWasteLength = fData.zf[aStock];
            var partIndices = new IntegerArray();
            fData.aaw(aStock, partIndices);
            aPartCount = partIndices.coq();
            // Utilization is scaled to a percent and rounded to two places, so a zg value of
            // 0.87654 gives 87.65.
            aUtilization = fData.zg[aStock] * 100;
            aUtilization = Math.Round(aUtilization, 2);
        }
        /// <summary>
        /// Walks stock indices from aStock to aLastStock. It returns false once aStock is past
        /// aLastStock; otherwise it reads aStock through GetStockInfo and moves past every
        /// following index whose fData.abb equals that ID, ignoring case. For IDs A, a, B at
        /// indices 4..6, the calls give count 2 (aStock 6), then count 1 (aStock 7), then false.
        /// </summary>
        private bool NextStockGroup(ref int aStock, int aLastStock, out int aCount, out string aID, out double aLength, out double aWasteLength, out double aUtilization, out double aPrice, out int aPartCount) {
            // All outputs are cleared first because out parameters must be assigned even on the
            // false path.
            aCount = 0;
            aID = string.Empty;
            aLength = 0;
            aWasteLength = 0;
            aUtilization = 0;
            aPrice = 0;
            aPartCount = 0;
            if (aStock > aLastStock)
            {
                return false;
            }
            GetStockInfo(aStock, out aID, out aLength, out aWasteLength, out aUtilization, out aPrice, out aPartCount);
            aStock = aStock + 1;
            aCount = 1;
            while (aStock <= aLastStock)
            {
                // Only the ID is compared. The returned length, price, waste and utilization are
                // those of the first stock in the run.
                if (!string.Equals(fData.abb(aStock), aID, StringComparison.InvariantCultureIgnoreCase))
                    break;
                aCount = aCount + 1;
                aStock = aStock + 1;
            }
            return true;
        }
        /// <summary>
        /// Writes the header block for the sheet whose stocks run from aSheetStart over aSheetCount
        /// indices. It records the first stock's length in fCurStockLength for OutputStockCuts.
        /// aCurRow advances by 9, plus one for each of the optional cost and cross-section lines.
        /// </summary>
        protected override void OutputStockInformation(int aSheetStart, int aSheetCount, ref int aCurRow) {

            string address;
            string[] texts = new string[] {
                DictStrings.Stock, DictStrings.Type, DictStrings.Length, DictStrings.TotalLength, DictStrings.WasteHeader, DictStrings.cUtilization,
                DictStrings.Price, "", ""
            };

            // The eighth label is filled only when fData.xy is set; the ninth always stays empty.
            if (fData.xy)
            {
                texts[7] = DictStrings.cKost;
            }

            address = GetRangeAddress(aCurRow, 9, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            address = GetRangeAddress(aCurRow, 1, DictStrings.cData);
            rExcelManager.SetCellsBold(address);
            address = GetRangeAddress(aCurRow + 9, 1, DictStrings.cData);
            rExcelManager.SetCellsBold(address);

            bool exactFration = rExcelData.FractionStandard == false;

            // Five values written down one column: the sheet count, 0, the sum of positive abc
            // values over the sheet's stocks, the utilization, and 100 minus the utilization. A
            // utilization of 87.65 gives 87.65 and 12.35 as the last two.
            var doubleArray1 = new DoubleArray();
            doubleArray1.cor(5);
            doubleArray1[0] = aSheetCount;


            // The value of AppObject.fjc is cast to an Interop Worksheet; when it is null, the
            // tool-name row is skipped.
            Worksheet workSheet1 = (Microsoft.Office.Interop.Excel.Worksheet)rExcelManager.AppObject.fjc;
            if (workSheet1 != null)
            {
                var texts1 = new[] { DictStrings.Tool,  workSheet1.Name };
                address = GetRowRangeAddress(DictStrings.A, DictStrings.B, aCurRow);
                rExcelManager.SetRangeCellsAsStrings(address, texts1);
                rExcelManager.SetCellsBold(address);
            }




            double length, wasteLength, utilization, price;
            string id;
            int amount;
            // Only the sheet's first stock is read; its length, waste and utilization stand for
            // the whole sheet.
            GetStockInfo(aSheetStart, out id, out length, out wasteLength, out utilization, out price, out amount);
            fCurStockLength = length;
            doubleArray1[1] = 0;
            doubleArray1[2] = 0;
            // Only values above 0 are added, so stocks whose abc value is 0 or negative do not
            // change the total.
            for (int i = aSheetStart; i < aSheetStart + aSheetCount; i++)
            {
                double currentStockPrice = fData.abc(i);
                if (currentStockPrice > 0)
                    doubleArray1[2] += currentStockPrice;
            }
            doubleArray1[3] = utilization;
            doubleArray1[4] = 100 - utilization;

            address = GetRangeAddress((aCurRow + 1), 5, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, false, (!rExcelData.FractionStandard));

            // The buffer is reduced to one entry and reused for each single-cell value below.
            doubleArray1.cor(1);
            doubleArray1[0] = length;
            address = GetRangeAddress((aCurRow + 2), 1, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.StockLength), false, exactFration);

            doubleArray1[0] = wasteLength;
            address = GetRangeAddress((aCurRow + 6), 1, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.PartLength), false, exactFration);


            // Number formats for the length, quality and waste rows are applied after their values
            // have been written.
            address = GetRangeAddress((aCurRow + 2), 1, DictStrings.RowLength);
            rExcelManager.SetRangeNumberFormat(address, rExcelData.GetRangeFormat(DictStrings.StockLength));
            address = GetRangeAddress((aCurRow + 3), 1, DictStrings.RowLength);
            rExcelManager.SetRangeNumberFormat(address, rExcelData.GetRangeFormat(DictStrings.StockQuality));
            address = GetRangeAddress((aCurRow + 6), 1, DictStrings.RowLength);
            rExcelManager.SetRangeNumberFormat(address, rExcelData.GetRangeFormat(DictStrings.PartLength));

            // Each optional line raises aCurRow by one before the final +9, so the cross-section
            // line lands one row lower when the cost line is present.
            if (fData.xy)
            {
                doubleArray1.cor(1);
                doubleArray1[0] = fData.abe(aSheetStart);
                address = GetRangeAddress((aCurRow + 7), 1, DictStrings.RowLength);
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.cPrice), false, exactFration);
                aCurRow = aCurRow + 1;
            }
            if (fData.xz)
            {

                var texts1 = new string[]
                {
                    DictStrings.CrossSectionTitle, fData.abf(aSheetStart)
                };
                address = GetRowRangeAddress(DictStrings.cData, DictStrings.RowLength, aCurRow + 7);
                rExcelManager.SetRangeCellsAsStrings(address, texts1);
                aCurRow = aCurRow + 1;
            }

            aCurRow = aCurRow + 9;
        }
        /// <summary>
        /// Leaves one blank row, writes the Type label with aCount on the next row in bold, and
        /// moves below it, so it uses two rows. aStockID is not written.
        /// </summary>
        protected override void OutputNumberPattern(string aStockID, int aCount, ref int aCurRow) {

            string[] texts = new string[] { DictStrings.Type, aCount.ToString() };
            aCurRow = aCurRow + 1;

            string address = GetRowRangeAddress(DictStrings.cData, DictStrings.RowLength, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow = aCurRow + 1;
        }
        /// <summary>
        /// Writes the four part-table headings, the last being the literal "mm", in bold, and
        /// advances one row.
        /// </summary>
        protected override void OutputPartHeader(ref int aCurRow) {

            string[] texts1 = new string[] { DictStrings.StandardWO, DictStrings.BankOrderNumber, DictStrings.AntalWO, "mm" };
            string address = GetRowRangeAddress(DictStrings.cData, DictStrings.kLength, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts1, rExcelData.UseTableBorder);
            rExcelManager.SetCellsBold(address);
            aCurRow = aCurRow + 1;
        }
        /// <summary>
        /// Writes one row per entry of aPartIndices. Each entry is mapped through fData.yw to the
        /// part row used for names, texts and yo values, while zj is read at the entry itself. Each
        /// column is written in one call, and aCurRow moves past the rows plus one blank row.
        /// </summary>
        protected override void OutputParts(IntegerArray aPartIndices, string aStockID, ref int aCurRow) {

            bool borders = rExcelData.UseTableBorder;
            bool exactFration = rExcelData.FractionStandard == false;
            string[] stockIDs = new string[aPartIndices.coq()];
            string[] partNames = new string[aPartIndices.coq()];
            string[] partLengthTexts = new string[aPartIndices.coq()];
            var doubleArray2 = new DoubleArray();
            doubleArray2.cor(aPartIndices.coq());
            var doubleArray4 = new DoubleArray();
            doubleArray4.cor(aPartIndices.coq());
            for (int i = 0; i < aPartIndices.coq(); i++)
            {
                var partIndex = aPartIndices[i];
                int index = fData.yw[partIndex];
                stockIDs[i] = aStockID;
                partNames[i] = fData.ym[index];
                partLengthTexts[i] = fData.yn[index];
                doubleArray2[i] = fData.yo[index];
                doubleArray4[i] = fData.zj[partIndex];
            }

            string address = GetRangeAddress(aCurRow, aPartIndices.coq(), DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, stockIDs, borders);
            address = GetRangeAddress(aCurRow, aPartIndices.coq(), DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsStrings(address, partNames, borders);
            address = GetRangeAddress(aCurRow, aPartIndices.coq(), DictStrings.kPrice);


            string partFormat = rExcelData.GetRangeFormat(DictStrings.PartLength);
            // When jp.ens accepts the PartLength format, the cells get the range's strings from
            // fData.yn instead of the yo numbers.
            if (jp.ens(partFormat))
            {
                rExcelManager.SetRangeCellsAsStrings(address, partLengthTexts, borders);
            }
            else {
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray2, partFormat, borders, exactFration);
            }
            // The zj column uses the part format as well, whichever branch wrote the column before
            // it.
            address = GetRangeAddress(aCurRow, aPartIndices.coq(), DictStrings.kLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray4, partFormat, borders, exactFration);

            aCurRow = aCurRow + (aPartIndices.coq() + 1);
        }
        /// <summary>
        /// Writes the cut table for one stock: a heading, the column labels, a row of cut numbers,
        /// a row of cut positions and, with fData.ya, a row of angles. Positions come from
        /// fData.aax, with an optional first cut at the start trim agf and a last cut near the end
        /// trim agl. With ReduceCutSawKerf, each position is moved back by the kerf used so far.
        /// </summary>
        protected override void OutputStockCuts(int aStockIndex, ref int aCurRow) {

            bool borders = rExcelData.UseTableBorder;
            var cutNumbers = new IntegerArray();
            var doubleArray2 = new DoubleArray();
            var doubleArray3 = new DoubleArray();
            var doubleArray4 = new DoubleArray();
            var cutLengths = new DoubleArray();
            bool exactFration = rExcelData.FractionStandard == false;

            string[] texts1 = new string[] { DictStrings.RelativeStart };
            string address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts1);
            rExcelManager.SetCellsBold(address);
            aCurRow = aCurRow + 1;
            if (fData.ya)
            {
                texts1 = new string[] {
                    DictStrings.cLength, DictStrings.cExactLength, DictStrings.Angle
                };
            }
            else {
                texts1 = new string[] {
                    DictStrings.cLength, DictStrings.cExactLength
                };
            }
            address = GetRangeAddress(aCurRow, texts1.Length, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts1, borders);
            fData.aax(aStockIndex, doubleArray2, doubleArray4);
            int cutCount = doubleArray2.coq();
            // trimStart is 1 when a start trim exists. cutNumbers[0] is then the trim cut, and the
            // regular cuts are numbered from 2.
            int trimStart = fManager.bww().agf() > 0 ? 1 : 0;
            cutNumbers.cor(cutCount + trimStart);

            // halfKerf is half of afv(). kerf is the amount taken off the next position: half a
            // kerf when ReduceCutSawKerf is set, otherwise 0.
            double halfKerf = fManager.bww().afv() * 0.5;
            double kerf = rExcelData.ReduceCutSawKerf ? halfKerf : 0;

            if (fManager.bww().agf() > 0)
            {

                // With agf 10, afv 4 and ReduceCutSawKerf, the trim cut sits at 10 - 2 - 2 = 6;
                // without the option it sits at 8. Trim cuts get the angle 90.
                cutLengths.ejk(fManager.bww().agf() - halfKerf - kerf);
                doubleArray3.ejk(90);
                cutNumbers[0] = 1;
            }

            for (int i = 0; i < doubleArray2.coq(); i++)
            {
                cutLengths.ejk(doubleArray2[i] - kerf);
                doubleArray3.ejk(doubleArray4[i]);
                cutNumbers[i + trimStart] = i + trimStart + 1;
                // After cut i the amount becomes (i + 1) kerfs plus a half. With afv 4, successive
                // positions lose 2, 6, 10 and so on.
                if (rExcelData.ReduceCutSawKerf)
                    kerf = (i + 1) * fManager.bww().afv() + halfKerf;
            }
            // The end cut sits at fCurStockLength - agl + halfKerf - kerf and is added only if it
            // lies more than one kerf past the last position. Length 1000, agl 20 and afv 4
            // without kerf reduction give 982, added only when the last position is below 978.
            if (fManager.bww().agl() > 0)
            {
                double lastCut = 0;
                if (cutLengths.coq() > 0)
                    lastCut = cutLengths[(cutLengths.coq() - 1)];
                kerf = rExcelData.ReduceCutSawKerf ? halfKerf : 0;
                double endCut = fCurStockLength - fManager.bww().agl() + halfKerf - kerf;
                if (endCut > lastCut + fManager.bww().afv())
                {
                    cutLengths.ejk(endCut);
                    doubleArray3.ejk(90);
                    // Its number is the new coq() of cutLengths, so it continues after the last
                    // regular cut.
                    cutNumbers.cfg(cutLengths.coq());
                }
            }

            // With no cut numbers, a single NoCutting text takes the place of both rows.
            if (cutNumbers.coq() > 0)
            {
                address = GetRowRangeAddress(DictStrings.RowLength, ExcelSupport.ColumnNameByIndex(DictStrings.RowLength, cutNumbers.coq()), aCurRow);
                rExcelManager.SetRangeCellsAsInteger(address, cutNumbers, false, borders);
                aCurRow = aCurRow + 1;
                address = GetRowRangeAddress(DictStrings.RowLength, ExcelSupport.ColumnNameByIndex(DictStrings.RowLength, cutLengths.coq()), aCurRow);
                rExcelManager.SetRangeCellsAsDouble(address, cutLengths, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);
                if (fData.ya)
                {
                    address = GetRowRangeAddress(DictStrings.RowLength, ExcelSupport.ColumnNameByIndex(DictStrings.RowLength, doubleArray3.coq()), aCurRow + 1);
                    rExcelManager.SetRangeCellsAsDouble(address, doubleArray3, string.Empty, borders, exactFration);
                }
            }
            else
            {
                texts1 = new string[] { DictStrings.NoCutting };
                address = GetRowRangeAddress(DictStrings.RowLength, DictStrings.RowLength, aCurRow);
                rExcelManager.SetRangeCellsAsStrings(address, texts1, borders);
                aCurRow = aCurRow + 1;
            }
            aCurRow = aCurRow + 2;
        }
        /// <summary>
        /// Writes one row of segment lengths, each measured from the previous cut, starting at
        /// aStartCol; with fData.ya, the angles go on the next row. Start and end trims add entries
        /// before the part segments.
        /// </summary>
        protected void OutputStockCutInstructions(int aStockIndex, double aStockLen, string aStartCol, int aCurRow, bool aNoWaste, bool aUseBorder, bool aExactFraction) {

            var doubleArray1 = new DoubleArray();
            var doubleArray4 = new DoubleArray();
            int i;
            double cur;
            var doubleArray2 = new DoubleArray();
            var doubleArray3 = new DoubleArray();
            int j;

            double halfKerf = fManager.bww().afv() * 0.5;
            double kerf = rExcelData.ReduceCutSawKerf ? halfKerf : 0;

            fData.aax(aStockIndex, doubleArray1, doubleArray4);
            j = doubleArray1.coq();
            double lastCut = 0;
            cur = 0;

            doubleArray2 = new DoubleArray();
            doubleArray3 = new DoubleArray();
            // With a start trim, the first entry is the trim cut, and cur moves to agf so the
            // first part segment is measured from the trim.
            if (fManager.bww().agf() > 0)
            {

                doubleArray2.ejk(fManager.bww().agf() - halfKerf - kerf);
                doubleArray3.ejk(90);
                cur = fManager.bww().agf();
            }
            // With an end trim, its entry is added before the loop, so it follows the start-trim
            // entry rather than coming last. If the last aax position plus half a kerf is still
            // short of the end cut, the end cut minus agf is used. Otherwise the last position
            // minus agf is used, and j is reduced so the loop skips that position.
            if (fManager.bww().agl() > 0)
            {

                lastCut = aStockLen - fManager.bww().agl() + halfKerf - kerf;


                double currentStockLastCut = 0;
                if (doubleArray1.coq() > 0)
                    currentStockLastCut = doubleArray1[(doubleArray1.coq() - 1)];
                if (currentStockLastCut + halfKerf < lastCut)
                {

                    doubleArray2.ejk(lastCut - fManager.bww().agf());
                    doubleArray3.ejk(90);


                }
                else {
                    doubleArray2.ejk(currentStockLastCut - fManager.bww().agf());
                    doubleArray3.ejk(90);
                    j--;


                }

            }

            // Each entry is the gap from cur to position i minus kerf, and cur then moves half a
            // kerf past position i. Positions 100 and 250 with afv 4, no trims and no kerf
            // reduction give 100 and 250 - 102 = 148.
            for (i = 0; i < j; i++)
            {
                doubleArray2.ejk(doubleArray1[i] - cur - kerf);
                doubleArray3.ejk(doubleArray4[i]);
                cur = doubleArray1[i] + halfKerf;

            }
            if (doubleArray2.coq() > 0)
            {
                string address = GetRowRangeAddress(aStartCol, doubleArray2.coq(), aCurRow);
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray2, rExcelData.GetRangeFormat(DictStrings.PartLength), aUseBorder, aExactFraction);
                if (fData.ya)
                {
                    // The assignment inside the call moves aCurRow down one row for the angle row.
                    // aCurRow is a value parameter, so the caller's row does not change.
                    address = GetRowRangeAddress(aStartCol, ExcelSupport.ColumnNameByIndex(aStartCol, doubleArray2.coq()), aCurRow = aCurRow + 1);
                    rExcelManager.SetRangeCellsAsDouble(address, doubleArray3, aUseBorder, !rExcelData.FractionStandard);
                }
            }
        }
        /// <summary>
        /// Sorts the summary columns together. sortIndices is set to 0..n-1 from the lengths'
        /// coq(), then coi is called on the column chosen by SortColumnSummary with the direction
        /// from SortColumnSummaryAscending. Finally the same sortIndices is applied to every list.
        /// A SortColumnSummary outside 0..7 returns before any list is touched, so the rows keep
        /// their collection order.
        /// </summary>
        private void SortSummary(IntegerArray sortIndices, List<string> ids, DoubleArray lengths, IntegerArray counts, IntegerArray stockNumbers, DoubleArray wasteLengths, DoubleArray utilizations, DoubleArray prices, IntegerArray partCounts, List<string> crossSections, DoubleArray costs, List<string> wasteUsed) {

            bool flag2;

            sortIndices.cor(lengths.coq());
            for (int i = 0; i < sortIndices.coq(); i++) {

                sortIndices[i] = i;
            }
            flag2 = rExcelData.SortColumnSummaryAscending;
            switch (rExcelData.SortColumnSummary)
            {
                case 0:
                    lengths.coi(sortIndices, flag2);
                    break;

                case 1:
                    counts.coi(sortIndices, flag2);
                    break;

                case 2:
                    stockNumbers.coi(sortIndices, flag2);
                    break;

                case 3:
                    partCounts.coi(sortIndices, flag2);
                    break;

                case 4:
                    wasteLengths.coi(sortIndices, flag2);
                    break;

                case 5:
                    utilizations.coi(sortIndices, flag2);
                    break;

                case 6:
                    prices.coi(sortIndices, flag2);
                    break;

                // Case 7 uses the costs column only when fData.xy is set, because costs is filled
                // only then; otherwise it sorts by length.
                case 7:
                    if (fData.xy)
                    {
                        costs.coi(sortIndices, flag2);
                    }
                    else
                    {
                        lengths.coi(sortIndices, flag2);
                    }
                    break;

                default:
                    return;
            }

            em.cap(ids, sortIndices);
            lengths.__n7275520e617ce09ce260cb2d(sortIndices);
            counts.__n7275520e617ce09ce260cb2d(sortIndices);
            stockNumbers.__n7275520e617ce09ce260cb2d(sortIndices);
            wasteLengths.__n7275520e617ce09ce260cb2d(sortIndices);
            utilizations.__n7275520e617ce09ce260cb2d(sortIndices);
            prices.__n7275520e617ce09ce260cb2d(sortIndices);
            partCounts.__n7275520e617ce09ce260cb2d(sortIndices);
            // crossSections and costs are reordered only under fData.xz and fData.xy, the same
            // conditions under which CreateLayoutReport fills them.
            if (fData.xz)
            {
                em.cap(crossSections, sortIndices);
            }
            if (fData.xy)
            {
                costs.__n7275520e617ce09ce260cb2d(sortIndices);
            }
            em.cap(wasteUsed, sortIndices);
        }

        /// <summary>
        /// Does nothing for an empty value. Otherwise it moves one row down, writes the label and
        /// value in the DictStrings.A to DictStrings.B range, and right-aligns the value, so only
        /// the settings that are set take a row.
        /// </summary>
        private void InsertSettingLine(ref int aCurRow, string A1, string ss) {

            if (ss == (string.Empty))
                return;
            aCurRow = aCurRow + 1;
            string[] texts = new string[] {
                A1, ss
            };

            string address = GetRowRangeAddress(DictStrings.A, DictStrings.B, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);

            address = GetRowRangeAddress(DictStrings.B, DictStrings.B, aCurRow);
            rExcelManager.SetCellsAlignmentRight(address);
        }
        /// <summary>
        /// Writes nothing when all four settings are empty. Otherwise it writes a bold title and up
        /// to four label-value lines in the order minimum waste, kerf, start trim, end trim. The
        /// texts are read again from rExcelData, so the sheet's own strings appear, not the parsed
        /// values.
        /// </summary>
        protected override void InsertSettings() {

            if (rExcelData.GetSawKerf() == string.Empty
                && rExcelData.GetMinWaste() == string.Empty
                && rExcelData.GetTrimBeginning() == string.Empty
                && rExcelData.GetTrimEnd() == string.Empty)
            {
                return;
            }

            int aCurRow = 1;

            string[] texts = new string[] { "Inställningar" };
            string address = GetRowRangeAddress(DictStrings.B, DictStrings.B, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            // address holds a setting's text here, not a cell address.
            address = rExcelData.GetMinWaste();
            InsertSettingLine(ref aCurRow, "Min avfall", address);

            address = rExcelData.GetSawKerf();
            InsertSettingLine(ref aCurRow, "Sågsnitt", address);

            address = rExcelData.GetTrimBeginning();
            InsertSettingLine(ref aCurRow, "Trimning före", address);

            address = rExcelData.GetTrimEnd();
            InsertSettingLine(ref aCurRow, "Trimning efter", address);

            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.A, DictStrings.B);
        }
        /// <summary>
        /// Builds the summary sheet: used and unused stock counts and the pattern count, cut and
        /// uncut part counts, then one table row per run of equal stock IDs in each fData.ze entry.
        /// The table is sorted by SortSummary and followed by the overall utilization and the total
        /// price.
        /// </summary>
        protected override void CreateLayoutReport() {

            string address;
            int aCurRow = 1;
            int aCurCol;
            string[] texts = new string[] { DictStrings.ReportTitle };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, 1);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            texts = new string[] { DictStrings.ReportStocksUsed, DictStrings.ReportStocksUnused, DictStrings.ReportPatterns };
            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.kPrice);
            // Three counts: fData.zp, then the coq() of fData.yv minus zp (0 when fData.xx is
            // set), then the number of fData.ze entries.
            var values = new IntegerArray();
            values.cfg(fData.zp);
            if (!fData.xx)
            {
                values.cfg(fData.yv.coq() - fData.zp);
            }
            else
            {
                values.cfg(0);
            }
            values.cfg(fData.ze.Count);
            rExcelManager.SetRangeCellsAsInteger(address, values);
            aCurRow += 4;

            texts = new string[] { DictStrings.ReportPartsTitle };
            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            texts = new string[] { DictStrings.ReportPartsCut, DictStrings.ReportPartsUncut };
            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.kPrice);
            // values is passed through cor(0) and reused for the two part counts: zq, and the
            // coq() of fData.yw minus zq.
            values.cor(0);
            values.cfg(fData.zq);
            values.cfg(fData.yw.coq() - fData.zq);
            rExcelManager.SetRangeCellsAsInteger(address, values);
            aCurRow += 4;

            // The optional headers follow the order of the optional data columns written later.
            // Adding one without the other shifts every following column.
            var texts1 = new List<string>();
            texts1.Add(DictStrings.StandardWO);
            texts1.Add(DictStrings.cAmount);
            if (fData.xy)
                texts1.Add(DictStrings.cCost);
            if (fData.xz)
                texts1.Add(DictStrings.cCrossSection);
            texts1.Add(DictStrings.ReportCount);
            texts1.Add(DictStrings.StockNumber);
            texts1.Add(DictStrings.PartCount);
            texts1.Add(DictStrings.cWaste);
            texts1.Add(DictStrings.ReportUtilization);
            texts1.Add(DictStrings.Utilization);
            if (rExcelData.WasteStockUsed)
                texts1.Add(DictStrings.WasteUsed);

            bool borders = rExcelData.UseTableBorder;
            bool exactFration = rExcelData.FractionStandard == false;
            address = GetRowRangeAddress(DictStrings.cData, texts1.Count, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts1, borders);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            double totalPrice = 0;
            double totalLength = 0;
            double totalWaste = 0;
            int count = 0;
            var ids = new List<string>();
            var counts = new IntegerArray();
            var lengths = new DoubleArray();
            var wasteLengths = new DoubleArray();
            var utilizations = new DoubleArray();
            var prices = new DoubleArray();
            var partCounts = new IntegerArray();
            var stockNumbers = new IntegerArray();
            var costs = new DoubleArray();
            var crossSections = new List<string>();
            var wasteUsed = new List<string>();

            for (int i = 0; i < fData.ze.Count; i++)
            {
                // Each fData.ze entry covers the stock indices ctz to ctz + cua - 1; ctz 5 and cua
                // 3 give indices 5 to 7.
                var stock = fData.ze[i];
                int j = stock.ctz;
                int j2 = stock.ctz + stock.cua - 1;
                int curStockCount, curStockPartCount;
                string curStockID;
                double curStockLength, curStockwasteLength, curStockUtilization, curStockPrice;
                while (NextStockGroup(ref j, j2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockPrice, out curStockPartCount))
                {
                    ids.Add(curStockID);
                    // Cost and cross section are read at j2, the last index of the whole ze entry,
                    // so every run of one entry shows the same values.
                    if (fData.xy)
                    {
                        costs.ejk(fData.abe(j2));
                    }
                    if (fData.xz)
                    {
                        crossSections.Add(fData.abf(j2));
                    }
                    lengths.ejk(curStockLength);
                    counts.cfg(curStockCount);
                    stockNumbers.cfg(i + 1);
                    wasteLengths.ejk(curStockwasteLength);
                    utilizations.ejk(curStockUtilization);
                    // A negative price, as DefineWasteStocks gives waste stocks, is marked REDUCED
                    // and then counted as 0 in the column and the totals.
                    if (curStockPrice < 0)
                    {
                        wasteUsed.Add(DictStrings.REDUCED);
                        curStockPrice = 0;
                    }
                    else
                    {
                        wasteUsed.Add(DictStrings.NO);
                    }
                    prices.ejk(curStockPrice);
                    partCounts.cfg(curStockPartCount);
                    // Totals are weighted by the run count. Waste comes from the rounded
                    // utilization: 87.65, count 2 and length 6000 add 0.1235 * 2 * 6000 = 1482 to
                    // totalWaste.
                    totalPrice += curStockPrice * curStockCount;
                    totalLength += curStockLength * curStockCount;
                    totalWaste += (1 - curStockUtilization * 0.01) * curStockCount * curStockLength;
                    count++;
                }
            }

            // count is the number of rows collected. Every column write below uses it, and
            // SortSummary keeps all lists at that length.
            var sortIndices = new IntegerArray();
            SortSummary(sortIndices, ids, lengths, counts, stockNumbers, wasteLengths, utilizations, prices, partCounts, crossSections, costs, wasteUsed);

            // aCurCol follows the header order: fixed columns always advance it, optional columns
            // only when their header was added.
            aCurCol = 0;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsStrings(address, ids, borders);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, lengths, rExcelData.GetRangeFormat(DictStrings.StockLength), borders, exactFration);
            if (fData.xy)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsDouble(address, costs, rExcelData.GetRangeFormat(DictStrings.cPrice), borders, exactFration);
            }
            if (fData.xz)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, crossSections, borders);
            }
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, counts, false, borders);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, stockNumbers, false, borders);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, partCounts, false, borders);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, wasteLengths, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, utilizations, borders, exactFration);
            aCurCol++;
            address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, prices, rExcelData.GetRangeFormat(DictStrings.StockQuality), borders, exactFration);
            if (rExcelData.WasteStockUsed)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, count, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, wasteUsed, borders);
            }
            aCurRow += count + 2;

            texts = new string[] { DictStrings.TotalUtilization };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            // The prices buffer is reused for single-cell totals once the table has been written.
            prices.cor(1);
            // Overall utilization is 1 - totalWaste / totalLength as a percent, rounded to two
            // places. With no rows, both totals are 0, and double division gives NaN.
            prices[0] = Math.Round((1 - totalWaste / totalLength) * 100, 2);
            address = GetRowRangeAddress(DictStrings.RowLength, DictStrings.RowLength, aCurRow);
            rExcelManager.SetRangeCellsAsDouble(address, prices, false, exactFration);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            texts = new string[] { DictStrings.cTotalLength };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            prices.cor(1);
            // The cTotalLength label is written next to totalPrice, the sum of price times count.
            prices[0] = totalPrice;
            address = GetRowRangeAddress(DictStrings.RowLength, DictStrings.RowLength, aCurRow);
            rExcelManager.SetRangeCellsAsDouble(address, prices, rExcelData.GetRangeFormat(DictStrings.StockQuality), false, exactFration);
            rExcelManager.SetCellsBold(address);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.cData, DictStrings.RowLength);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.kLength, DictStrings.ReportLastColumn);
        }
        /// <summary>
        /// Comparison passed to cog. Both arguments are positions in fNameSortIndexTmp and are
        /// mapped through it to entries. Larger fNameSortPriceTmp values come first: 300 against
        /// 200 gives Math.Sign(200 - 300) = -1. Ties put the shorter name first, and remaining ties
        /// use culture-sensitive string.Compare.
        /// </summary>
        private int CompareNameSortIndex(int IntegerArray, int ii) {

            int B4 = fNameSortIndexTmp[IntegerArray];
            int B5 = fNameSortIndexTmp[ii];
            int B6 = Math.Sign(fNameSortPriceTmp[B5] - fNameSortPriceTmp[B4]);
            if (B6 == 0)
            {
                B6 = Math.Sign(fNameSortStringsTmp[B4].Length - fNameSortStringsTmp[B5].Length);
                if (B6 == 0)
                {
                    B6 = string.Compare(fNameSortStringsTmp[B4], fNameSortStringsTmp[B5]);
                }
            }
            return B6;
        }
        /// <summary>
        /// Rebuilds the name-sort state from scratch. A first pass over the zk-flagged fData.yw
        /// entries collects one entry per distinct key, and a second pass counts those entries per
        /// fData.zi value. Finally, the entries and every counter array are reordered with the same
        /// index list sorted by CompareNameSortIndex.
        /// </summary>
        private void PrepareNameSort() {

            fNameSortIndexForNamesHash.Clear();
            fNameSortStringsTmp.Clear();
            fNameSortPriceTmp.cod();
            fNameSortText2Tmp.Clear();



            int tmpIndex = 0;
            for (; tmpIndex < fData.yw.coq(); tmpIndex++) {
                var index = fData.yw[tmpIndex];
                if (fData.zk[tmpIndex]) {




                    // The key joins the name and the yo value's text. Name A with 100 and with 200
                    // gives A_100 and A_200: two entries whose headers show the same name.
                    var itemName = fData.ym[index] + "_" + fData.yo[index].ToString();



                    // The first entry of each key supplies its name, value and yn text; later
                    // duplicates add nothing here.
                    if (!fNameSortIndexForNamesHash.ContainsKey(itemName)) {

                        fNameSortIndexForNamesHash[itemName] = fNameSortStringsTmp.Count;
                        fNameSortStringsTmp.Add(fData.ym[index]);
                        fNameSortPriceTmp.ejk(fData.yo[index]);
                        fNameSortText2Tmp.Add(fData.yn[index]);


                    }

                }
            }

            fWasteStockPriceQualityUsedHash.Clear();

            tmpIndex = 0;
            for (; tmpIndex < fData.yw.coq(); tmpIndex++) {
                var index = fData.yw[tmpIndex];
                if (fData.zk[tmpIndex]) {
                    int LineID = fData.zi[tmpIndex];
                    IntegerArray stockLineSummaryArray;
                    // A counter array is created the first time each zi value appears, with one
                    // zero slot per distinct key, so all arrays match the length of
                    // fNameSortStringsTmp.
                    if (!fWasteStockPriceQualityUsedHash.ContainsKey(LineID)) {

                        stockLineSummaryArray = new IntegerArray();
                        stockLineSummaryArray.cor(fNameSortStringsTmp.Count);

                        for (int j = 0; j < stockLineSummaryArray.coq(); j++) {
                            stockLineSummaryArray[j] = 0;

                        }
                        fWasteStockPriceQualityUsedHash[LineID] = stockLineSummaryArray;
                    }
                    else {

                        stockLineSummaryArray = fWasteStockPriceQualityUsedHash[LineID];
                    }
                    var itemName = fData.ym[index] + "_" + fData.yo[index].ToString();




                    // The key is always present because the first pass used the same filter and
                    // the same key text.
                    var nameIndex = fNameSortIndexForNamesHash[itemName];
                    stockLineSummaryArray[nameIndex]++;



                }
            }
            // fNameSortIndexTmp starts as 0..n-1 before cog orders it with CompareNameSortIndex.
            fNameSortIndexTmp = new IntegerArray();
            fNameSortIndexTmp.cor(fNameSortPriceTmp.coq());
            for (tmpIndex = 0; tmpIndex < fNameSortPriceTmp.coq(); tmpIndex++) {
                fNameSortIndexTmp[tmpIndex] = tmpIndex;

            }

            fNameSortIndexTmp.cog(CompareNameSortIndex);
            // The same index list is applied to the values, texts, names and every counter array,
            // so slot s of each counter stays under header s.
            fNameSortPriceTmp.__n7275520e617ce09ce260cb2d(fNameSortIndexTmp);
            em.cap(fNameSortText2Tmp, fNameSortIndexTmp);
            em.cap(fNameSortStringsTmp, fNameSortIndexTmp);

            foreach (IntegerArray stockLine in fWasteStockPriceQualityUsedHash.Values)
            {
                stockLine.__n7275520e617ce09ce260cb2d(fNameSortIndexTmp);


            }



        }

        /// <summary>
        /// Writes the cutting instruction sheet: three title lines, a header whose trim columns
        /// appear only when agf or agl is above 0, then one row per run of equal stock IDs. Each
        /// row holds the ID, count, length and waste, and the segment lengths from
        /// OutputStockCutInstructions start at the DictStrings.A column.
        /// </summary>
        protected override void CreateCuttingInstructions() {

            int aCurRow = 1;
            string address;
            string[] texts = new string[1];

            texts[0] = DictStrings.Instructions;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            texts[0] = DictStrings.RELATIVE_TO_FIRST_CUT_3_4;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            aCurRow++;

            texts[0] = DictStrings.TO_CHECK_ON_TAPE_3_4;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            aCurRow = aCurRow + 2;

            // Seven slots: four fixed labels, SawkerfStart and SawkerfEnd when their trims are
            // above 0, and MainSawkerf in the next free slot; the rest stay empty. With no trims,
            // MainSawkerf lands in slot 4.
            texts = new string[] {
                DictStrings.StandardWO, DictStrings.WorkOrder, DictStrings.AntalWO, DictStrings.TO_CUT, "", "", ""
            };

            int bb = 4;

            if (fManager.bww().agf() > 0)
            {
                texts[bb] = DictStrings.SawkerfStart;
                bb++;

            }
            if (fManager.bww().agl() > 0)
            {
                texts[bb] = DictStrings.SawkerfEnd;
                bb++;

            }
            texts[bb] = DictStrings.MainSawkerf;

            bool borders = rExcelData.UseTableBorder;
            bool exactFration = rExcelData.FractionStandard == false;

            address = GetRowRangeAddress(DictStrings.cData, texts.Length, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsBold(address);
            aCurRow = aCurRow + 1;

            int curStock = 0;
            var texts2 = new List<string>();
            var countArray = new IntegerArray();
            var doubleArray1 = new DoubleArray();
            var doubleArray3 = new DoubleArray();

            for (int i = 0; i < fData.ze.Count; i++)
            {
                var stock = fData.ze[i];



                double curStockLength, curStockwasteLength, curStockUtilization, curStockPrice;
                int curStockCount, curStockPartCount;
                string curStockID;
                int j = stock.ctz;
                int j2 = stock.ctz + stock.cua - 1;
                while (NextStockGroup(ref j, j2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockPrice, out curStockPartCount))
                {
                    texts2.Add(curStockID);
                    doubleArray1.ejk(curStockLength);
                    countArray.cfg(curStockCount);
                    doubleArray3.ejk(curStockwasteLength);
                    // Passes stock.ctz, the first index of the ze entry, so every run in that
                    // entry shows that first stock's cuts. curStock is the row offset, so each run
                    // gets its own row.
                    OutputStockCutInstructions(stock.ctz, curStockLength, DictStrings.A, aCurRow + curStock, curStockwasteLength <= 0, borders, exactFration);
                    curStock++;
                    // With angles, each run is followed by a placeholder row, because
                    // OutputStockCutInstructions writes its angle row there; the summary columns
                    // get the ATMOST text and zeros on that row.
                    if (fData.ya)
                    {
                        curStock++;
                        texts2.Add(DictStrings.ATMOST_FOR_THE_LENGTHS_5_1_4);
                        doubleArray1.ejk(0);
                        countArray.cfg(0);
                        doubleArray3.ejk(0);
                    }
                }
            }

            // The summary columns are written after the loop, with curStock rows including the
            // placeholder rows.
            address = GetRangeAddress(aCurRow, curStock, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts2, borders);
            address = GetRangeAddress(aCurRow, curStock, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsInteger(address, countArray, true, borders);
            address = GetRangeAddress(aCurRow, curStock, DictStrings.kPrice);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.StockLength), borders, exactFration);
            address = GetRangeAddress(aCurRow, curStock, DictStrings.kLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray3, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.kLength);
        }

        /// <summary>
        /// Builds the merge key: id, ";", length, ";", then cost and ";" when costs has an entry at
        /// index, then the cross section when present, then ":" and the wasteUsed text. ID S1 and
        /// length 6000 with no cost or cross section give "S1;6000;:" followed by the waste text.
        /// </summary>
        private string GetStockKey(List<string> ids, DoubleArray lengths, DoubleArray costs, List<string> crossSections, List<string> wasteUsed, int index) {

            var stockKey = new StringBuilder();
            stockKey.Append(ids[index]);
            stockKey.Append(';');
            stockKey.Append(lengths[index]);
            stockKey.Append(';');
            if (costs.coq() > index)
            {
                stockKey.Append(costs[index]);
                stockKey.Append(';');

            }
            if (crossSections.Count > index)
            {
                stockKey.Append(crossSections[index]);
            }
            stockKey.Append(':');
            stockKey.Append(wasteUsed[index]);
            return stockKey.ToString();
        }
        /// <summary>
        /// Collapses rows with equal GetStockKey. The first row keeps its id, length, waste text,
        /// cost and cross section, and later duplicates only add their counts and prices. The ref
        /// lists are then replaced by the merged lists, and numbers gets 1..n. Costs and cross
        /// sections are carried only when their list has one entry per length; otherwise they come
        /// back empty.
        /// </summary>
        private void MergeStockLines(ref List<string> ids, ref DoubleArray lengths, ref DoubleArray costs, ref List<string> crossSections, ref IntegerArray counts, ref DoubleArray prices, ref List<string> wasteUsed, IntegerArray numbers) {

            int index;
            string key;
            int existing;
            var idsTmp = new List<string>();
            var countsTmp = new IntegerArray();
            var lengthsTmp = new DoubleArray();
            var costsTmp = new DoubleArray();
            var crossSectionsTmp = new List<string>();
            var wasteUsedTmp = new List<string>();
            var pricesTmp = new DoubleArray();

            var hash = new Dictionary<string, int>();

            bool hasCosts = costs.coq() == lengths.coq();
            bool hasCrossSections = crossSections.Count == lengths.coq();
            for (index = 0; index < lengths.coq(); index++) {
                key = GetStockKey(ids, lengths, costs, crossSections, wasteUsed, index);
                if (hash.TryGetValue(key, out existing)) {
                    // countsTmp and pricesTmp are indexed by the position stored when the key was
                    // first seen, which is the coq() of lengthsTmp at that moment.
                    countsTmp[existing] += counts[index];
                    pricesTmp[existing] += prices[index];
                }
                else {
                    hash[key] = lengthsTmp.coq();
                    idsTmp.Add(ids[index]);
                    lengthsTmp.ejk(lengths[index]);
                    countsTmp.cfg(counts[index]);
                    pricesTmp.ejk(prices[index]);
                    wasteUsedTmp.Add(wasteUsed[index]);
                    if (hasCosts) {
                        costsTmp.ejk(costs[index]);
                    }
                    if (hasCrossSections) {
                        crossSectionsTmp.Add(crossSections[index]);
                    }

                }
            }
            numbers.cor(lengthsTmp.coq());
            for (index = 0; index < numbers.coq(); index++) {
                numbers[index] = index + 1;
            }
            ids = idsTmp;
            lengths = lengthsTmp;
            costs = costsTmp;
            crossSections = crossSectionsTmp;
            counts = countsTmp;
            prices = pricesTmp;
            wasteUsed = wasteUsedTmp;
        }
        /// <summary>
        /// Like GetStockKey, but it ends with the two angle values, so parts with equal name and
        /// length but different angles stay separate. angles and exactAngles need an entry at every
        /// index; CreateUncutPartList adds 0 to both when fData.ya is off.
        /// </summary>
        private string GetPartKey(List<string> names, DoubleArray lengths, DoubleArray prices, List<string> crossSections, DoubleArray angles, DoubleArray exactAngles, int index) {

            var tmpStr = new StringBuilder();
            tmpStr.Append(names[index]);
            tmpStr.Append(';');
            tmpStr.Append(lengths[index]);
            tmpStr.Append(';');
            if (prices.coq() > index)
            {
                tmpStr.Append(prices[index]);
                tmpStr.Append(';');


            }
            if (crossSections.Count > index)
            {
                tmpStr.Append(crossSections[index]);
            }
            tmpStr.Append(':');
            tmpStr.Append(angles[index]);
            tmpStr.Append(':');
            tmpStr.Append(exactAngles[index]);
            return tmpStr.ToString();
        }
        /// <summary>
        /// Merges part rows with equal GetPartKey and sums only the counts; unlike MergeStockLines,
        /// prices keep the first row's value. numbers gets 1..n, and prices and cross sections come
        /// back empty unless they had one entry per length.
        /// </summary>
        private void MergePartLines(ref List<string> names, ref DoubleArray lengths, ref DoubleArray prices, ref List<string> crossSections, ref IntegerArray counts, ref DoubleArray angles, ref DoubleArray exactAngles, IntegerArray numbers) {

            int index;
            int B2;
            string text;

            bool hasPrices = prices.coq() == lengths.coq();
            bool hasCrossSections = crossSections.Count == lengths.coq();

            List<string> tmpStrings = new List<string>();
            IntegerArray countsTmp = new IntegerArray();
            DoubleArray lengthsTmp = new DoubleArray();
            DoubleArray pricesTmp = new DoubleArray();
            List<string> crossSectionsTmp = new List<string>();
            DoubleArray anglesTmp = new DoubleArray();
            DoubleArray exactAnglesTmp = new DoubleArray();
            Dictionary<string, int> hash = new Dictionary<string, int>();

            for (index = 0; index < lengths.coq(); index++) {
                text = GetPartKey(names, lengths, prices, crossSections, angles, exactAngles, index);
                if (hash.TryGetValue(text, out B2)) {
                    countsTmp[B2] += counts[index];
                }
                else {
                    hash[text] = lengthsTmp.coq();
                    tmpStrings.Add(names[index]);
                    lengthsTmp.ejk(lengths[index]);
                    countsTmp.cfg(counts[index]);
                    if (hasPrices) {
                        pricesTmp.ejk(prices[index]);
                    }
                    if (hasCrossSections) {
                        crossSectionsTmp.Add(crossSections[index]);
                    }
                    anglesTmp.ejk(angles[index]);
                    exactAnglesTmp.ejk(exactAngles[index]);
                }
            }
            numbers.cor(lengthsTmp.coq());
            for (B2 = 0; B2 < numbers.coq(); B2++) {
                numbers[B2] = B2 + 1;
            }
            names = tmpStrings;
            lengths = lengthsTmp;
            prices = pricesTmp;
            crossSections = crossSectionsTmp;
            counts = countsTmp;
            angles = anglesTmp;
            exactAngles = exactAnglesTmp;
        }

        /// <summary>
        /// Writes the stock order sheet. It collects one row per run of equal stock IDs, merges
        /// equal rows with MergeStockLines, numbers them, and ends with the sum of price times
        /// count over all rows.
        /// </summary>
        protected override void CreateStockOrder() {

            int aCurRow = 1;
            string address;

            string[] texts = new string[1];

            texts[0] = DictStrings.StockOrder;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.kPrice);
            aCurRow++;

            var texts1 = new List<string>();
            texts1.Add(DictStrings.cStockPatternWO);
            if (fData.yc)
                texts1.Add(DictStrings.StandardWO);
            texts1.Add(DictStrings.cAmount);
            if (fData.xy)
                texts1.Add(DictStrings.cCost);
            if (fData.xz)
                texts1.Add(DictStrings.cCrossSection);
            texts1.Add(DictStrings.WorkOrder);
            texts1.Add(DictStrings.Utilization);
            if (rExcelData.WasteStockUsed)
                texts1.Add(DictStrings.WasteUsed);

            address = GetRowRangeAddress(DictStrings.cData, texts1.Count, aCurRow);
            var borders = rExcelData.UseTableBorder;

            var doubleArray5 = new DoubleArray();

            rExcelManager.SetRangeCellsAsStrings(address, texts1, borders);
            bool exactFration = rExcelData.FractionStandard == false;
            rExcelManager.SetCellsBold(address);
            aCurRow++;
            double totalLength = 0;
            int curStock;

            DoubleArray doubleArray1Tmp = new DoubleArray();
            IntegerArray partIndexArr = new IntegerArray();
            IntegerArray sortArray = new IntegerArray();
            DoubleArray doubleArray5Tmp = new DoubleArray();
            List<string> texts3 = new List<string>();
            List<string> texts4Old = new List<string>();
            List<string> texts4 = new List<string>();

            for (int i = 0; i < fData.ze.Count; i++)
            {
                var stock = fData.ze[i];
                double curStockLength, curStockwasteLength, curStockUtilization, curStockLoss;
                int curStockCount, curStockPartCount;
                string curStockID;
                int j = stock.ctz;
                int j2 = stock.ctz + stock.cua - 1;
                while (NextStockGroup(ref j, j2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockLoss, out curStockPartCount))
                {
                    if (fData.xy) {
                        doubleArray5Tmp.ejk(fData.abe(j2));
                    }
                    if (fData.xz) {
                        texts4.Add(fData.abf(j2));
                    }
                    doubleArray1Tmp.ejk(curStockLength);
                    partIndexArr.cfg(curStockCount);
                    // Without fData.yc the id column holds empty strings, so the merge then groups
                    // rows by length, cost, cross section and waste text alone.
                    if (fData.yc)
                    {
                        texts3.Add(curStockID);
                    }
                    else
                    {
                        texts3.Add(string.Empty);
                    }
                    // A negative price, as DefineWasteStocks gives waste stocks, is marked REDUCED
                    // and counted as 0 in the row value and the total.
                    if (curStockLoss < 0)
                    {
                        curStockLoss = 0;
                        texts4Old.Add(DictStrings.REDUCED);
                    }
                    else
                    {
                        texts4Old.Add(DictStrings.NO);
                    }
                    // doubleArray5 gets price times count. MergeStockLines adds these across
                    // merged rows, so each merged line shows its total price.
                    doubleArray5.ejk(curStockLoss * curStockCount);
                    totalLength += curStockLoss * curStockCount;
                }
            }

            // The argument order decides the roles: doubleArray1Tmp is the lengths list that sets
            // the key and row count, doubleArray5Tmp is treated as costs, and doubleArray5 as
            // prices. Swapping them would change which values are summed.
            MergeStockLines(ref texts3, ref doubleArray1Tmp, ref doubleArray5Tmp, ref texts4, ref partIndexArr, ref doubleArray5, ref texts4Old, sortArray);
            // curStock is the merged row count used for every column write below.
            curStock = doubleArray1Tmp.coq();
            int t = 0;
            address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
            rExcelManager.SetRangeCellsAsInteger(address, sortArray, false, borders);
            if (fData.yc)
            {
                t++;
                address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
                rExcelManager.SetRangeCellsAsStrings(address, texts3, borders);
            }
            t++;
            address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1Tmp, rExcelData.GetRangeFormat(DictStrings.StockLength), borders, exactFration);
            if (fData.xy)
            {
                t++;
                address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray5Tmp, rExcelData.GetRangeFormat(DictStrings.cPrice), borders, exactFration);
            }
            if (fData.xz)
            {
                t++;
                address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
                rExcelManager.SetRangeCellsAsStrings(address, texts4, borders);
            }
            t++;
            address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
            rExcelManager.SetRangeCellsAsInteger(address, partIndexArr, false, borders);
            t++;
            address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray5, rExcelData.GetRangeFormat(DictStrings.StockQuality), borders, exactFration);
            if (rExcelData.WasteStockUsed)
            {
                t++;
                address = GetRangeAddress(aCurRow, curStock, ExcelSupport.ColumnNameByIndex(t));
                rExcelManager.SetRangeCellsAsStrings(address, texts4Old, borders);
            }
            aCurRow += curStock + 2;

            texts = new string[] {
                DictStrings.cTotalLength
            };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);

            // doubleArray5 now refers to the merged list and is reused for the single total cell.
            doubleArray5.cor(1);
            doubleArray5[0] = totalLength;

            address = GetRowRangeAddress(DictStrings.RowLength, DictStrings.RowLength, aCurRow);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray5, rExcelData.GetRangeFormat(DictStrings.StockQuality), false, exactFration);
            rExcelManager.SetCellsBold(address);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.B);
        }

        /// <summary>
        /// Lists the runs whose waste length from GetStockInfo is above 0 and merges them with
        /// MergeStockLines. The waste length fills the lengths slot, so runs with equal waste, ID,
        /// cost, cross section and waste text become one numbered row.
        /// </summary>
        protected override void CreateWasteList() {

            int aCurRow = 1;
            string address;

            string[] texts = new string[1];

            texts[0] = DictStrings.LIST_OF_AVAILABLE_WASTE;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.kPrice);
            aCurRow++;

            var texts1 = new List<string>();
            texts1.Add(DictStrings.cStockPatternWO);
            if (fData.yc)
                texts1.Add(DictStrings.StandardWO);
            texts1.Add(DictStrings.cAmount);
            if (fData.xy)
                texts1.Add(DictStrings.cCost);
            if (fData.xz)
                texts1.Add(DictStrings.cCrossSection);
            texts1.Add(DictStrings.WorkOrder);

            if (rExcelData.WasteStockUsed)
                texts1.Add(DictStrings.WasteUsed);

            texts = texts1.ToArray();
            bool borders = rExcelData.UseTableBorder;
            bool exactFration = rExcelData.FractionStandard == false;
            address = GetRowRangeAddress(DictStrings.cData, texts.Length, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsBold(address);
            aCurRow++;
            List<string> texts4 = new List<string>();
            DoubleArray doubleArray4 = new DoubleArray();
            var doubleArray1 = new DoubleArray();
            var prices = new DoubleArray();
            int aCurCol = 0;
            var counts = new IntegerArray();
            var numbers = new IntegerArray();
            List<string> texts3New = new List<string>();
            List<string> texts4New = new List<string>();


            int k;

            for (k = 0; k < fData.ze.Count; k++)
            {
                var stock = fData.ze[k];
                int j = stock.ctz;
                int j2 = stock.ctz + stock.cua - 1;
                int curStockCount, curStockPartCount;
                string curStockID;
                double curStockLength, curStockwasteLength, curStockUtilization, curStockLoss;
                while (NextStockGroup(ref j, j2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockLoss, out curStockPartCount))
                {
                    // Runs without leftover waste are skipped, so with no waste the sheet holds
                    // only the title and the header row.
                    if (curStockwasteLength > 0)
                    {
                        if (fData.yc)
                        {
                            texts3New.Add(curStockID);
                        }
                        else
                        {
                            texts3New.Add(string.Empty);
                        }
                        if (fData.xy)
                        {
                            doubleArray1.ejk(fData.abe(j2));
                        }

                        if (fData.xz)
                        {
                            texts4.Add(fData.abf(j2));
                        }

                        doubleArray4.ejk(curStockwasteLength);
                        counts.cfg(curStockCount);
                        if (curStockLoss < 0)
                        {
                            texts4New.Add(DictStrings.REDUCED);
                            curStockLoss = 0;
                        }
                        else
                        {
                            texts4New.Add(DictStrings.NO);
                        }
                        prices.ejk(curStockLoss * curStockCount);
                    }
                }
            }

            // doubleArray4 (waste lengths) sits in the lengths slot, so the key and the merged row
            // count come from the waste lengths.
            MergeStockLines(ref texts3New, ref doubleArray4, ref doubleArray1, ref texts4, ref counts, ref prices, ref texts4New, numbers);
            k = doubleArray4.coq();
            aCurCol = 0;
            address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, numbers, false, borders);

            if (fData.yc)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, texts3New, borders);
            }
            aCurCol++;
            address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray4, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);

            if (fData.xy)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.cPrice), borders, exactFration);
            }

            if (fData.xz)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, texts4, borders);
            }

            aCurCol++;
            address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, counts, false, borders);
            if (rExcelData.WasteStockUsed)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, k, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, texts4New, borders);
            }
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.F);
        }
        /// <summary>
        /// When the coq() of fData.yw equals fData.zq, writes only AllPartsHaveBeenCut. Otherwise
        /// it lists each entry whose fData.zi is -1 as one part row, merges equal rows with
        /// MergePartLines, and writes the columns in header order.
        /// </summary>
        protected override void CreateUncutPartList() {

            int aCurRow = 1;
            string address;

            string[] texts = new string[]
            {
                DictStrings.AllPartsHaveBeenCut
            };
            if (fData.yw.coq() == fData.zq)
            {
                address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
                rExcelManager.SetRangeCellsAsStrings(address, texts);
                rExcelManager.SetCellsBold(address);
                return;
            }

            texts[0] = DictStrings.PartsNotProccessed;
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            address = GetRangeAddress(aCurRow, texts.Length, DictStrings.kPrice);
            aCurRow++;

            var texts1 = new List<string>();
            texts1.Add(DictStrings.cStockPatternWO);
            if (fData.yj)
                texts1.Add(DictStrings.BankOrderNumber);
            texts1.Add(DictStrings.Amount);
            if (fData.xy)
                texts1.Add(DictStrings.cCost);
            if (fData.xz)
                texts1.Add(DictStrings.cCrossSection);
            if (fData.ya)
            {
                texts1.Add(DictStrings.cAngle);
                texts1.Add(DictStrings.cExactAngle);
            }
            texts1.Add(DictStrings.WorkOrder);
            texts = texts1.ToArray();
            bool borders = rExcelData.UseTableBorder;
            bool exactFration = rExcelData.FractionStandard == false;
            address = GetRowRangeAddress(DictStrings.cData, texts.Length, aCurRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsBold(address);
            aCurRow++;

            var texts2 = new List<string>();
            var doubleArray2 = new DoubleArray();
            var doubleArray4 = new DoubleArray();
            var crossSections = new List<string>();
            var partIndexArray = new IntegerArray();
            var partIndexArr = new IntegerArray();
            var doubleArray3 = new DoubleArray();
            var doubleArray5 = new DoubleArray();

            // Each uncut entry adds a count of 1, and merging sums the counts, so three uncut
            // entries of the same part become one row with 3.
            for (int i = 0; i < fData.zi.coq(); i++)
            {
                if (fData.zi[i] == -1)
                {
                    int index = fData.yw[i];
                    if (fData.yj)
                    {
                        texts2.Add(fData.ym[index]);
                    }
                    else
                    {
                        texts2.Add(string.Empty);
                    }
                    if (fData.xy)
                    {
                        doubleArray4.ejk(fData.yq[index]);
                    }

                    if (fData.xz)
                    {
                        crossSections.Add(fData.yt[index]);
                    }

                    doubleArray2.ejk(fData.yo[index]);
                    partIndexArray.cfg(1);
                    // Angles are added as 0 when fData.ya is off, so GetPartKey finds an entry at
                    // each index.
                    if (fData.ya)
                    {
                        doubleArray3.ejk(fData.yr[index]);
                        doubleArray5.ejk(fData.ys[index]);
                    }
                    else {
                        doubleArray3.ejk(0);
                        doubleArray5.ejk(0);
                    }
                }
            }

            // partIndexArray goes in as the counts and comes back merged for the last column.
            // partIndexArr receives the numbers 1..n for the first column.
            MergePartLines(ref texts2, ref doubleArray2, ref doubleArray4, ref crossSections, ref partIndexArray, ref doubleArray3, ref doubleArray5, partIndexArr);
            int num6 = doubleArray2.coq();
            int aCurCol = 0;
            address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, partIndexArr, false, borders);
            if (fData.yj)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, texts2, borders);
            }
            aCurCol++;
            address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray2, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);

            if (fData.xy)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray4, rExcelData.GetRangeFormat(DictStrings.PartPrice), borders, exactFration);
            }
            if (fData.xz)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsStrings(address, crossSections, borders);
            }

            if (fData.ya)
            {
                aCurCol++;
                address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray3, rExcelData.GetRangeFormat(DictStrings.PartIntendedAngle), borders, exactFration);
                aCurCol++;
                address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
                rExcelManager.SetRangeCellsAsDouble(address, doubleArray5, rExcelData.GetRangeFormat(DictStrings.PartExactAngle), borders, exactFration);
            }

            aCurCol++;
            address = GetRangeAddress(aCurRow, num6, ExcelSupport.ColumnNameByIndex(aCurCol));
            rExcelManager.SetRangeCellsAsInteger(address, partIndexArray, false, borders);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.F);
        }

        /// <summary>
        /// Writes a matrix with one row per stock run and one column per distinct part key from
        /// PrepareNameSort; each cell counts how many entries of that key the pattern uses. It
        /// writes only a message when six fixed columns plus the keys exceed GetMaxColumn.
        /// </summary>
        protected override void CreateMatrixLayoutStockPart() {

            PrepareNameSort();
            string address;
            string[] texts;
            bool borders;
            int j;
            int i;
            int k;
            bool exactFration;
            int k2;
            int k1;
            int count;
            var patternCounts = new IntegerArray();
            var patternStarts = new IntegerArray();

            int maxColumn = rExcelManager.GetMaxColumn();

            // 250 keys need 256 columns, which fits a maximum of 256 but not of 255.
            if (fNameSortStringsTmp.Count + 6 > maxColumn)
            {

                texts = new string[] {
                    string.Format(DictStrings._Stock, maxColumn), DictStrings.Sorry
                };
                address = GetRangeAddress(1, 2, DictStrings.cData);
                rExcelManager.SetRangeCellsAsStrings(address, texts);
                rExcelManager.SetCellsBold(address);
                return;

            }

            int curRow = 1;
            texts = new string[] {
                DictStrings.OrderPatternWO
            };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, 1);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);
            curRow++;
            texts = new string[(6 + fNameSortStringsTmp.Count)];
            texts[0] = DictStrings.StandardWO;
            texts[1] = DictStrings.cAmount;
            texts[2] = DictStrings.TotalAmount;
            texts[3] = DictStrings.StockNumber;
            texts[4] = DictStrings.cWaste;
            texts[5] = DictStrings.Singleur;
            k2 = 6;
            for (k1 = 0; k1 < fNameSortStringsTmp.Count; k1++)
            {
                texts[k2] = fNameSortStringsTmp[k1];
                k2++;
            }

            borders = rExcelData.UseTableBorder;
            exactFration = rExcelData.FractionStandard == false;
            address = GetRowRangeAddress(DictStrings.cData, texts.Length, curRow);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            address = GetRowRangeAddress(DictStrings.B, texts.Length, curRow);
            rExcelManager.SetCellsAlignmentCenter(address);
            rExcelManager.SetCellsBold(address);

            curRow++;
            address = GetRowRangeAddress(DictStrings.F, texts.Length, curRow);
            string priceFormat = rExcelData.GetRangeFormat(DictStrings.PartLength);
            rExcelManager.SetRangeCellsAsDouble(address, fNameSortPriceTmp, priceFormat, borders, exactFration);
            rExcelManager.SetCellsAlignmentCenter(address);
            curRow++;

            count = 0;
            var texts2 = new List<string>();
            var counts = new IntegerArray();
            var doubleArray1 = new DoubleArray();
            var wasteLeft = new DoubleArray();
            var partCounts = new IntegerArray();
            var stockNumbers = new IntegerArray();

            j = 4;
            stockNumbers.cor(0);
            for (i = 0; i < fData.ze.Count; i++)
            {
                var stock = fData.ze[i];
                // GetDifferentStockPattern fills patternStarts and patternCounts for the entry;
                // pattern k spans patternStarts[k] to patternStarts[k] + patternCounts[k] - 1
                // here.
                GetDifferentStockPattern(stock.ctz, stock.cua, patternCounts, patternStarts);
                for (k = 0; k < patternStarts.coq(); k++)
                {
                    int patternStart = patternStarts[k];
                    int m = patternStart;
                    int m2 = m + patternCounts[k] - 1;
                    int curStockCount, curStockPartCount;
                    string curStockID;
                    double curStockLength, curStockwasteLength, curStockUtilization, curStockPrice;
                    while (NextStockGroup(ref m, m2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockPrice, out curStockPartCount))
                    {
                        texts2.Add(curStockID);
                        doubleArray1.ejk(curStockLength);
                        wasteLeft.ejk(curStockwasteLength);
                        // The count column gets patternCounts[k], not curStockCount, so it shows
                        // the size of the whole pattern even when its IDs form several runs.
                        counts.cfg(patternCounts[k]);
                        partCounts.cfg(curStockPartCount);
                        stockNumbers.cfg(i + 1);
                        // Row j starts at 4, below the title, header and value rows, and grows by
                        // one per run, matching the columns written from curRow 4 after the loop.
                        address = GetRowRangeAddress(DictStrings.F, texts.Length, j);
                        // Counters are looked up by patternStart, which is then moved to m, so a
                        // later run in the same pattern looks up its own first index.
                        IntegerArray usage = fWasteStockPriceQualityUsedHash[patternStart];
                        rExcelManager.SetRangeCellsAsInteger(address, usage, true, borders);
                        rExcelManager.SetCellsAlignmentCenter(address);
                        j++;
                        count++;
                        patternStart = m;
                    }
                }
            }

            address = GetRangeAddress(curRow, count, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts2, borders);
            rExcelManager.SetCellsBold(address);

            address = GetRangeAddress(curRow, count, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.StockLength), borders, exactFration);
            address = GetRangeAddress(curRow, count, DictStrings.kPrice);
            rExcelManager.SetRangeCellsAsInteger(address, counts, false, borders);
            address = GetRangeAddress(curRow, count, DictStrings.kLength);
            rExcelManager.SetRangeCellsAsInteger(address, stockNumbers, false, borders);
            address = GetRangeAddress(curRow, count, DictStrings.A);
            rExcelManager.SetRangeCellsAsDouble(address, wasteLeft, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.A);

            // Row 3 of the DictStrings.B column gets the Rest label, and the part counts are
            // written below it from curRow.
            address = GetRowRangeAddress(DictStrings.B, DictStrings.B, 3);
            texts = new string[] {
                DictStrings.Rest
            };
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsBold(address);
            address = GetRangeAddress(curRow, count, DictStrings.B);
            rExcelManager.SetRangeCellsAsInteger(address, partCounts, false, borders);
            rExcelManager.SetCellsAlignmentCenter(address);
            rExcelManager.SetCellsBold(address);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.B, DictStrings.B);
        }
        /// <summary>
        /// Transposed matrix: key names and values run down the first columns from row 7, and each
        /// stock run gets its own column of counters from row 8, with run details in rows 2 to 7.
        /// If the column index passes GetMaxColumn, the sheet is cleared and replaced by a message.
        /// </summary>
        protected override void CreateMatrixLayoutPartStock() {

            string address;
            string[] texts;
            texts = new string[]
            {
                DictStrings.OrderPatternWO
            };
            address = GetRowRangeAddress(DictStrings.cData, DictStrings.cData, 1);
            rExcelManager.SetRangeCellsAsStrings(address, texts);
            rExcelManager.SetCellsBold(address);

            PrepareNameSort();
            bool borders = rExcelData.UseTableBorder;
            int i;
            int j;
            int k;
            IntegerArray stockNumbers;
            int l;
            bool exactFration = rExcelData.FractionStandard == false;

            texts = new string[] {
                DictStrings.MatrixLength, DictStrings.Cut, DictStrings.MatrixStock, DictStrings.MatrixStockLength, DictStrings.Price
            };
            address = GetRangeAddress(2, texts.Length, DictStrings.RowLength);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);

            texts = new string[fNameSortStringsTmp.Count + 1];
            texts[0] = DictStrings.BankOrderNumber;
            {
                for (i = 0; i < fNameSortStringsTmp.Count; i++)
                {
                    texts[i + 1] = fNameSortStringsTmp[i];
                }
            }

            address = GetRangeAddress(7, texts.Length, DictStrings.cData);
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsAlignmentCenter(address);
            rExcelManager.SetCellsBold(address);

            address = GetRangeAddress(8, fNameSortPriceTmp.coq(), DictStrings.RowLength);
            string priceFormat = rExcelData.GetRangeFormat(DictStrings.PartLength);
            rExcelManager.SetRangeCellsAsDouble(address, fNameSortPriceTmp, priceFormat, borders, exactFration);
            rExcelManager.SetCellsAlignmentCenter(address);
            int count = 0;
            var texts2 = new List<string>();
            var counts = new IntegerArray();
            var doubleArray1 = new DoubleArray();
            var doubleArray3 = new DoubleArray();
            var partCounts = new IntegerArray();
            stockNumbers = new IntegerArray();
            var patternCounts = new IntegerArray();
            var patternStarts = new IntegerArray();
            // k is the column offset from cData for the next run's counters; starting at 2 keeps
            // the name and value columns free.
            k = 2;
            stockNumbers.cor(0);
            l = rExcelManager.GetMaxColumn();
            for (i = 0; i < fData.ze.Count; i++)
            {
                var stock = fData.ze[i];

                GetDifferentStockPattern(stock.ctz, stock.cua, patternCounts, patternStarts);
                for (j = 0; j < patternStarts.coq(); j++)
                {
                    int patternStart = patternStarts[j];
                    int m = patternStart;
                    int m2 = m + patternCounts[j] - 1;
                    int curStockCount, curStockPartCount;
                    string curStockID;
                    double curStockLength, curStockwasteLength, curStockUtilization, curStockPrice;
                    while (NextStockGroup(ref m, m2, out curStockCount, out curStockID, out curStockLength, out curStockwasteLength, out curStockUtilization, out curStockPrice, out curStockPartCount))
                    {
                        texts2.Add(curStockID);
                        doubleArray1.ejk(curStockLength);
                        doubleArray3.ejk(curStockwasteLength);
                        counts.cfg(patternCounts[j]);
                        partCounts.cfg(curStockPartCount);
                        stockNumbers.cfg(i + 1);
                        IntegerArray usage = fWasteStockPriceQualityUsedHash[patternStart];
                        address = GetRangeAddress(8, usage.coq(), ExcelSupport.ColumnNameByIndex(DictStrings.cData, k));
                        rExcelManager.SetRangeCellsAsInteger(address, usage, true, borders);
                        rExcelManager.SetCellsAlignmentCenter(address);
                        k++;
                        count++;
                        patternStart = m;
                        // The check comes after the write and the increment, so the message
                        // replaces the sheet once k passes l.
                        if (k > l)
                        {
                            rExcelManager.ClearWorkSheet();
                            texts = new string[] {
                                string.Format(DictStrings.ThereIsNotEnoughSpaceInTheColumnForError, l), DictStrings.Sorry
                            };
                            address = GetRangeAddress(1, 2, DictStrings.cData);
                            rExcelManager.SetRangeCellsAsStrings(address, texts);
                            rExcelManager.SetCellsBold(address);
                            return;
                        }
                    }
                }
            }

            // The run details are written across from the kPrice column in rows 2 to 7, one column
            // per run, in the same order as the counter columns.
            address = GetRowRangeAddress(DictStrings.kPrice, texts2.Count, 2);
            rExcelManager.SetRangeCellsAsStrings(address, texts2, borders);
            rExcelManager.SetCellsAlignmentCenter(address);
            rExcelManager.SetCellsBold(address);

            address = GetRowRangeAddress(DictStrings.kPrice, doubleArray1.coq(), 3);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray1, rExcelData.GetRangeFormat(DictStrings.StockLength), borders, exactFration);

            address = GetRowRangeAddress(DictStrings.kPrice, counts.coq(), 4);
            rExcelManager.SetRangeCellsAsInteger(address, counts, false, borders);

            address = GetRowRangeAddress(DictStrings.kPrice, stockNumbers.coq(), 5);
            rExcelManager.SetRangeCellsAsInteger(address, stockNumbers, false, borders);

            address = GetRowRangeAddress(DictStrings.kPrice, doubleArray3.coq(), 6);
            rExcelManager.SetRangeCellsAsDouble(address, doubleArray3, rExcelData.GetRangeFormat(DictStrings.PartLength), borders, exactFration);

            address = GetRowRangeAddress(DictStrings.RowLength, DictStrings.RowLength, 7);
            texts = new string[] {
                DictStrings.REST
            };
            rExcelManager.SetRangeCellsAsStrings(address, texts, borders);
            rExcelManager.SetCellsBold(address);

            address = GetRowRangeAddress(DictStrings.kPrice, partCounts.coq(), 7);
            rExcelManager.SetRangeCellsAsInteger(address, partCounts, false, borders);
            rExcelManager.SetCellsAlignmentCenter(address);
            rExcelManager.SetCellsBold(address);
            rExcelManager.BestColumnFit(fCurrentWorkSheet, DictStrings.RowLength, DictStrings.RowLength);
        }

        /// <summary>
        /// Sizes the drawing for one stock. y is fData.abd for the stock, and y3 is 60 * y /
        /// fDrawEngine.ere(); y 6000 with ere() 3000 gives 120. An ia built from (0, 0, y, y3) goes
        /// to fLayerManager.fei, and the items on the Stockfar, ORDER and STOCK layers get cna(y3).
        /// </summary>
        protected override void PrepareStockFoRender(int aStock) {

            r list1;
            double y3;
            double y = fData.abd(aStock);
            double y2 = y / fDrawEngine.ere();
            y3 = 60 * y2;

            ia r1 = new ia(0, 0, y, y3);
            fLayerManager.fei(r1);
            fLayerManager.fek(true);

            list1 = fLayerManager.fdr(DictStrings.Stockfar);
            foreach (fl i in list1.ra().Values)
            {
                i.cna(y3);
            }


            list1 = fLayerManager.fdr(DictStrings.ORDER);
            if (list1 != null)
            {
                foreach (fl i in list1.ra().Values)
                {
                    i.cna(y3);
                }
            }

            list1 = fLayerManager.fdr(DictStrings.STOCK);
            if (list1 != null)
            {
                foreach (s i in list1.ra().Values)
                {


                    // Each STOCK item's cnb() goes through FloatConvert.eoe, and enz() is stored
                    // in rj before cna is applied.
                    rExcelManager.FloatConvert.eoe(i.cnb());
                    i.rj = rExcelManager.FloatConvert.enz();

                    i.cna(y3);
                }
            }
        }
    }
}
