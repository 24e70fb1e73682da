/*
 * Writes a solved linear cutting table into Excel worksheets. ValidateInput and DoChecks read the
 * stock rows and part columns from named inputs into Table's parallel lists. DoPostChecks parses
 * the settings texts into Output. Each Build* method then walks Table.BarGroups, uses NextGroup to
 * collapse consecutive bars with the same name into one row, and writes column blocks through
 * Host. Three pieces of state are shared between methods: maxLabelWidth is set in DoPostChecks and
 * read in OnBeforeBuild, currentBarLength is set in WriteHeader and read in WriteStart, and the
 * length matrix fields are filled by BuildLengthMatrix for the two summary builders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>
/// Overrides the input, check and sheet-building hooks of CPaintJob. Every reading step returns an
/// error string, and an empty string means success. Each sheet builder tracks its next free
/// worksheet row in a local or ref row counter.
/// </summary>
public sealed class ExcelSheetExporter : CPaintJob
{
	/// <summary>
	/// Stock length of the first bar of the block most recently passed to WriteHeader. WriteStart
	/// places the right-margin cut from it, so WriteHeader must run for a bar before WriteStart
	/// does.
	/// </summary>
	private double currentBarLength;
	/// <summary>
	/// Largest part count among the fraction-style settings texts parsed in DoPostChecks. It is
	/// reset to 0 at the start of DoPostChecks, and OnBeforeBuild widens the cached number format
	/// when the format has fewer parts than this.
	/// </summary>
	public int maxLabelWidth;
	/// <summary>
	/// Permutation built by BuildLengthMatrix that orders the distinct part lengths from longest to
	/// shortest. It is replaced on every call.
	/// </summary>
	private IndexCollection lengthOrder;

	/// <summary>
	/// The next three lists run parallel to lengthNames, one entry per distinct label-and-length
	/// pair. After BuildLengthMatrix they are in lengthOrder's sorted order.
	/// </summary>
	private List<string> lengthNames = new List<string>();
	/// <summary>
	/// Maps the label, separator and length text to an index. The indexes are assigned before the
	/// sort in BuildLengthMatrix, so they match the lists only in their pre-sort order.
	/// </summary>
	private Dictionary<string, int> lengthKeys = new Dictionary<string, int>();
	private DoubleSortableList distinctLengths = new DoubleSortableList();
	private List<string> lengthTexts = new List<string>();
	/// <summary>
	/// For each bar index, holds a count vector with one slot per distinct length, saying how many
	/// pieces of that length the bar carries. Only bars that received at least one masked slot have
	/// an entry.
	/// </summary>
	private Dictionary<int, IndexCollection> barLengthCounts = new Dictionary<int, IndexCollection>();

	public ExcelSheetExporter()
	{
	}

	protected override bool IsExtended() { return true; }

	/// <summary>
	/// Grows values to count and writes fill only into the newly added positions, so entries
	/// already read are kept. For example, a list of 2 grown to 5 with fill -1 gets -1 at indexes
	/// 2, 3 and 4. When count is not above the current size, the loop body never runs.
	/// </summary>
	private void FillTo(IndexCollection values, int count, int fill)
	{
		int start = values.GetCount();
		values.SetCount(count);
		for (int i = start; i < count; i++)
		{
			values[i] = fill;
		}
	}

	/// <summary>
	/// Double-valued twin of the integer FillTo. ValidateInput uses it to pad RowBases with 0.0.
	/// </summary>
	private void FillTo(DoubleSortableList values, int count, double fill)
	{
		int start = values.GetCount();
		values.SetCount(count);
		for (int i = start; i < count; i++)
		{
			values[i] = fill;
		}
	}

	/// <summary>
	/// Appends a second set of stock rows after the rows ValidateInput already loaded, reading
	/// labels, lengths, quantities, base values, targets and names in that order. The first failing
	/// required read returns its error at once. Every appended row gets a base value of -1.0 and a
	/// kind of 1, so later cost handling can tell these rows apart.
	/// </summary>
	private string ReadExtraStock()
	{
		string error;
		DoubleSortableList values;
		int i;
		int j;
		string[] entries = null;
		error = ReadEntries(StringResolver.Resolve(-605698780), false, out entries);
		if (error != string.Empty)
		{
			return error;
		}
		// This overwrites the HasStockNames flag set by ValidateInput, so the presence of names in
		// this second input decides the flag.
		Table.HasStockNames = entries != null;
		Table.RowLabels.AddRange(Table.ToList(entries));
		// The list is filled by the read below. Its count then sets the number of appended rows
		// for the quantity padding and the kind marking.
		values = new DoubleSortableList();
		error = WriteSheetToFile(StringResolver.Resolve(-605698773), true, values);
		if (error != string.Empty)
		{
			return error;
		}
		Table.RowValues.AddRange(values);
		IndexCollection quantities = new IndexCollection();
		// Appended quantities default to 0 and are padded with 0 up to the number of lengths read.
		// ValidateInput uses -1 instead, so the two sources differ for rows with no quantity
		// given.
		error = ReadIndexes(StringResolver.Resolve(-605698350), true, quantities, 0);
		if (error != string.Empty)
		{
			return error;
		}
		this.FillTo(quantities, values.GetCount(), 0);
		Table.RowQuantities.AddRange(quantities);
		// The length list is reused and overwritten with -1.0. Appending it gives each added row a
		// base of -1.0, which GetItemValues returns as cost, and the sheet builders then show the
		// row with the negative-cost marker and a cost of 0.
		for (i = 0; i < values.GetCount(); i++)
		{
			values[i] = -1.0;
		}
		Table.RowBases.AddRange(values);
		// The same list object is passed again to receive the target values for the appended rows.
		error = WriteSheetToFile(StringResolver.Resolve(-605698344), false, values);
		if (error != string.Empty)
		{
			return error;
		}
		Table.RowTargets.AddRange(values);
		// The error from this name read is not checked here. It becomes the method's return value
		// at the end.
		error = ReadEntries(StringResolver.Resolve(-605698354), false, out entries);
		Table.RowNames.AddRange(Table.ToList(entries));
		// Only the kind entries from the old end up to the new row count are set to 1. Kinds of
		// the rows loaded by ValidateInput keep the value they already had.
		int first = Table.RowKinds.GetCount();
		Table.RowKinds.SetCount(Table.RowValues.GetCount());
		for (j = first; j < Table.RowKinds.GetCount(); j++)
		{
			Table.RowKinds[j] = 1;
		}
		return error;
	}

	/// <summary>
	/// Loads the primary stock rows into Table's row lists: labels, lengths (required), quantities,
	/// base values, targets and names. Each failing read returns its error immediately. The lists
	/// are kept the same length by padding quantities with -1 and bases with 0.0 to the number of
	/// lengths. With option eighteen set, ReadExtraStock then appends further rows and its error
	/// replaces the one from the name read.
	/// </summary>
	protected override string ValidateInput()
	{
		string[] entries = null;
		string error = ReadEntries(StringResolver.Resolve(-605698316), false, out entries);
		if (error != string.Empty)
		{
			return error;
		}
		// A null entry array means the label input was absent. HasStockNames records this so the
		// appendix and index sheets can leave out the name column.
		Table.HasStockNames = entries != null;
		Table.RowLabels = Table.ToList(entries);
		// ShowDetails is the inverse of option twenty-five. The same option, inverted, is the
		// simplify flag passed to every number write in this class.
		Table.ShowDetails = !Options.IsOptionTwentyFive();
		error = WriteSheetToFile(StringResolver.Resolve(-605698309), true, Table.RowValues);
		if (error != string.Empty)
		{
			return error;
		}
		// Quantities default to -1 when the input is absent or short. The FillTo below pads up to
		// the length count with the same -1.
		error = ReadIndexes(StringResolver.Resolve(-605698334), false, Table.RowQuantities, -1);
		if (error != string.Empty)
		{
			return error;
		}
		this.FillTo(Table.RowQuantities, Table.RowValues.GetCount(), -1);
		error = WriteSheetToFile(StringResolver.Resolve(-605698327), false, Table.RowBases);
		if (error != string.Empty)
		{
			return error;
		}
		this.FillTo(Table.RowBases, Table.RowValues.GetCount(), 0.0);
		error = WriteSheetToFile(StringResolver.Resolve(-605698416), false, Table.RowTargets);
		if (error != string.Empty)
		{
			return error;
		}
		// The error from the name read is not checked before the kinds are reset. It is returned
		// unless the extra-stock branch replaces it.
		error = ReadEntries(StringResolver.Resolve(-605698425), false, out entries);
		Table.RowNames = Table.ToList(entries);
		// Clearing and then resizing leaves one kind entry per primary row. ReadExtraStock relies
		// on this count as the start point for marking its own rows.
		Table.RowKinds.Clear();
		Table.RowKinds.SetCount(Table.RowValues.GetCount());
		if (Options.IsOptionEighteen())
		{
			error = this.ReadExtraStock();
		}
		// Summary's decimal places are set to 4 only when the method reaches its end. Early error
		// returns leave the setting unchanged.
		Summary.GetConfig().DecimalPlaces = 4;
		return error;
	}

	/// <summary>
	/// Loads the part columns into Table: labels, lengths (required), the report title format, the
	/// result texts, counts, targets and names. With option fourteen set, it also loads lower and
	/// upper bounds, which BuildFooter writes as start and end angles. The first failing checked
	/// read returns its error.
	/// </summary>
	protected override string DoChecks()
	{
		string[] entries = null;
		string error = ReadEntries(StringResolver.Resolve(-605698418), false, out entries);
		if (error != string.Empty)
		{
			return error;
		}
		Table.ColumnLabels = Table.ToList(entries);
		Table.HasPartNames = entries != null;
		// The lengths and the ColumnResults texts below come from the same input key. The numbers
		// feed calculations, and WriteChain writes the texts instead when the format is fraction
		// style.
		error = WriteSheetToFile(StringResolver.Resolve(-605698379), true, Table.ColumnValues);
		if (error != string.Empty)
		{
			return error;
		}
		string text = StringResolver.Resolve(-605698379);
		// The title is taken from the number format stored under the same key as the part lengths.
		Table.ReportTitle = Options.GetFormat(text);
		Table.ShowDetails = !Options.IsOptionTwentyFive();
		// This second read of the same key keeps the raw entry texts and ignores its error,
		// because the numeric read above already validated the input.
		ReadEntries(StringResolver.Resolve(-605698379), false, out entries);
		Table.ColumnResults = Table.ToList(entries);
		error = ReadIndexes(StringResolver.Resolve(-605698372), true, Table.ColumnCounts);
		if (error != string.Empty)
		{
			return error;
		}
		error = WriteSheetToFile(StringResolver.Resolve(-605698397), false, Table.ColumnTargets);
		if (error != string.Empty)
		{
			return error;
		}
		error = ReadEntries(StringResolver.Resolve(-605698390), false, out entries);
		Table.ColumnNames = Table.ToList(entries);
		// Bounds are read only when option fourteen is on. Without it the bound lists stay as they
		// were.
		if (Options.IsOptionFourteen())
		{
			error = WriteSheetToFile(StringResolver.Resolve(-605698479), true, Table.ColumnLowerBounds);
			if (error != string.Empty)
			{
				return error;
			}
			error = WriteSheetToFile(StringResolver.Resolve(-605698472), true, Table.ColumnUpperBounds);
			if (error != string.Empty)
			{
				return error;
			}
		}
		// Without option fourteen this returns the unchecked error from the name read.
		return error;
	}

	/// <summary>
	/// Parses text into cell, first setting the cell's simplify mode from the inverted option
	/// twenty-five. Any exception from parsing is caught and turned into a formatted message
	/// containing the text, focus is moved to the setting bound under settingName, and false is
	/// returned. Callers pass their own text variable as message, so a success empties it and a
	/// failure leaves the message in it for the caller to return.
	/// </summary>
	private bool TryParseValue(NumberCell cell, string text, string settingName, ref string message)
	{
		bool result;
		try
		{
			cell.SetSimplify(!Options.IsOptionTwentyFive());
			cell.ParseFormattedText(text);
			message = string.Empty;
			result = true;
		}
		catch
		{
			message = string.Format(StringResolver.Resolve(-605698481), text);
			Options.FocusBinding(settingName);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Only fraction-style texts count toward the width. The text is parsed with the shared number
	/// format helper, and maxLabelWidth is raised to that helper's part count. For example, texts
	/// with 2 and then 3 parts leave it at 3.
	/// </summary>
	private void TrackFractionWidth(string text)
	{
		if (NumberCell.IsFraction(text))
		{
			Host.GetNumberFormatHelper().ParseFormattedText(text);
			this.maxLabelWidth = Math.Max(this.maxLabelWidth, Host.GetNumberFormatHelper().GetPartCount());
		}
	}

	/// <summary>
	/// Binds Summary as Table's engine before solving, then returns the string Table.Solve
	/// produces.
	/// </summary>
	public override string GetFallbackOutput() { Table.Engine = Summary; return Table.Solve(); }

	/// <summary>
	/// Only sets Table.CalcAborted. Whatever reads that flag decides what happens next.
	/// </summary>
	public void RequestRefresh()
	{
		Table.CalcAborted = true;
	}

	/// <summary>
	/// When the result number format is fraction style and has fewer parts than maxLabelWidth, it
	/// is replaced in the cached options with a format built from 10 to the power of maxLabelWidth
	/// minus 1. For maxLabelWidth 3 that value is 100. This key also formats part lengths, remnants
	/// and cut positions, so all of those pick up the change.
	/// </summary>
	protected override void OnBeforeBuild()
	{
		string text = Options.GetFormat(StringResolver.Resolve(-605698379));
		if (NumberCell.IsRationalText(text))
		{
			Host.GetNumberFormatHelper().SetFormat(text);
			int partCount = Host.GetNumberFormatHelper().GetPartCount();
			if (partCount < this.maxLabelWidth)
			{
				text = string.Format(StringResolver.Resolve(-605698535), Math.Pow(10.0, this.maxLabelWidth - 1));
				Options.SetCachedValue(StringResolver.Resolve(-605698379), text);
			}
		}
	}

	/// <summary>
	/// Parses the four trim, kerf and remnant settings into Output items, then copies the boolean
	/// options and numeric extras into Output. It returns the first parse or range error, or an
	/// empty string on success. maxLabelWidth is rebuilt here from every fraction text it sees,
	/// before OnBeforeBuild reads it.
	/// </summary>
	protected override string DoPostChecks()
	{
		string text = string.Empty;
		this.maxLabelWidth = 0;
		if (Options != null)
			text = Options.GetLeadingTrimText();
		else
			text = string.Empty;

		// An empty leading-trim text is skipped entirely, so the global offset item keeps its
		// previous value.
		if (!string.IsNullOrEmpty(text))
		{
			this.TrackFractionWidth(text);
			if (!this.TryParseValue(Output.GetGlobalOffset(), text, StringResolver.Resolve(-605698547), ref text))
			{
				return text;
			}
		}
		if (Options != null)
			text = Options.GetTrailingTrimText();
		else
			text = string.Empty;

		// A trailing-trim text selects BothEnds for the legend position, and an empty one selects
		// SingleEnd. A bad trailing-trim text returns before either is set.
		if (!string.IsNullOrEmpty(text))
		{
			this.TrackFractionWidth(text);
			if (!this.TryParseValue(Output.GetScaleFactorItem(), text, StringResolver.Resolve(-605698508), ref text))
			{
				return text;
			}
			Output.SetLegendPosition(BoundMode.BothEnds);
		}
		else
		{
			Output.SetLegendPosition(BoundMode.SingleEnd);
		}
		// When Options is null, auto scale defaults to on.
		Output.SetAutoScale(Options != null ? Options.IsOptionOne() : true);
		if (Options != null)
			text = Options.GetKerfText();
		else
			text = string.Empty;

		// Kerf and minimum remnant are never skipped. An empty text is replaced by the same
		// resolved default string before parsing, so the margin items are always parsed.
		if (string.IsNullOrEmpty(text))
		{
			text = StringResolver.Resolve(-605687913);
		}
		this.TrackFractionWidth(text);
		if (!this.TryParseValue(Output.GetMarginLeftItem(), text, StringResolver.Resolve(-605698501), ref text))
		{
			return text;
		}
		if (Options != null)
			text = Options.GetMinRemnantText();
		else
			text = string.Empty;

		if (string.IsNullOrEmpty(text))
		{
			text = StringResolver.Resolve(-605687913);
		}
		this.TrackFractionWidth(text);
		if (!this.TryParseValue(Output.GetMarginRightItem(), text, StringResolver.Resolve(-605698526), ref text))
		{
			return text;
		}
		// Option twelve sets the bar width to 100 and reads the cut limit as an integer. A
		// non-numeric text selects index 0, and an empty text leaves the selected index as it was.
		// Without the option the bar width is 0.
		if (Options.IsOptionTwelve())
		{
			Output.SetBarWidth((double)100);
			if (Options != null)
				text = Options.GetCutLimitText();
			else
				text = string.Empty;

			if (!string.IsNullOrEmpty(text))
			{
				int cutLimit;
				if (int.TryParse(text, out cutLimit))
					Output.SetSelectedIndex(cutLimit);
				else
					Output.SetSelectedIndex(0);
			}
		}
		else
		{
			Output.SetBarWidth((double)0);
		}
		if (Options.IsOptionFourteen())
		{
			// The default width is parsed only when neither rows nor columns supplied targets. A
			// negative parsed offset is rejected with its own message. When targets exist, the
			// label offset is set to -1.0.
			if (Table.RowTargets.GetCount() == 0 && Table.ColumnTargets.GetCount() == 0)
			{
				if (Options != null)
					text = Options.GetDefaultWidthText();
				else
					text = string.Empty;

				if (string.IsNullOrEmpty(text))
				{
					text = StringResolver.Resolve(-605687913);
				}
				if (!this.TryParseValue(Output.GetLabelOffsetItem(), text, StringResolver.Resolve(-605698519), ref text))
				{
					return text;
				}
				if (Output.GetLabelOffset() < 0.0)
				{
					return StringResolver.Resolve(-605698081);
				}
			}
			else
			{
				Output.SetLabelOffset(-1.0);
			}
			Output.SetLocked(Options.IsOptionSixteen());
			Output.SetSelectable(Options.IsOptionFifteen());
			Output.SetFrozen(Options.IsOptionSeventeen());
		}
		else
		{
			Output.SetLabelOffset((double)0);
		}
		// Option nineteen takes the start offset from the zoom level and reads a percentage cell.
		// For example, "50" gives a line width of 0.5, a non-integer gives 0, and an empty cell
		// leaves the line width unchanged.
		if (Options.IsOptionNineteen())
		{
			Output.SetStartOffset(Options.ZoomLevel());
			text = Options.ReadCell(StringResolver.Resolve(-605698158));
			if (!string.IsNullOrEmpty(text))
			{
				int percent;
				if (int.TryParse(text, out percent))
					Output.SetLineWidth((double)percent * 0.01);
				else
					Output.SetLineWidth((double)0);
			}
		}
		else
		{
			Output.SetStartOffset(0);
		}
		Output.SetExporting(Options.IsOptionTwentySix());
		// With option twenty the page index is the row count when option twenty-one is set and -1
		// otherwise, and read-only follows option twenty-two. Without option twenty the page index
		// is 0.
		if (Options.IsOptionTwenty())
		{
			if (Options.IsOptionTwentyOne())
			{
				Output.SetPageIndex(Options.RowCount());
			}
			else
			{
				Output.SetPageIndex(-1);
			}
			Output.SetReadOnly(Options.IsOptionTwentyTwo());
		}
		else
		{
			Output.SetPageIndex(0);
		}
		return string.Empty;
	}

	/// <summary>
	/// Collects the figures shown for one bar. SlotSources maps the bar to a stock row, and values
	/// below -1 encode a group of stock rows that Table.DecodeGroup expands. For a group, the names
	/// are joined by the resolved separator, which is added only after the first name, and lengths
	/// and base costs are summed. For example, rows of 6000 and 3000 give a length of 9000. Remnant
	/// comes from SlotValues, and the piece count is the length of the bar's slot chain.
	/// </summary>
	public void GetItemValues(int bar, out string name, out double length, out double remnant, out double wastePercent, out double cost, out int pieceCount)
	{
		int stock = Table.SlotSources[bar];
		if (stock < -1)
		{
			name = string.Empty;
			length = 0.0;
			cost = 0.0;
			IndexCollection group = Table.DecodeGroup(stock);
			int i = 0;
			while (i < group.GetCount())
			{
				stock = group[i];
				// The separator argument is empty for the first member, so the joined name does
				// not start with a separator.
				name = string.Format(StringResolver.Resolve(-605690880), new object[]
				{
					name,
					(!string.IsNullOrEmpty(name)) ? StringResolver.Resolve(-605690832) : string.Empty,
					Table.RowLabels[stock]
				});
				length += Table.RowValues[stock];
				cost += Table.RowBases[stock];
				i++;
			}
		}
		else
		{
			name = Table.RowLabels[stock];
			length = Table.RowValues[stock];
			cost = Table.RowBases[stock];
		}
		remnant = Table.SlotValues[bar];
		IndexCollection pieces = new IndexCollection();
		Table.GetSlotChain(bar, pieces);
		pieceCount = pieces.GetCount();
		// SlotResults holds a fraction. It is turned into a percentage rounded to two places, so
		// 0.08341 becomes 8.34.
		wastePercent = Table.SlotResults[bar] * 100.0;
		wastePercent = Math.Round(wastePercent, 2);
	}

	/// <summary>
	/// Reads the values of the bar at position bar, then moves bar past every following bar up to
	/// lastBar whose slot name matches that name, ignoring case under the invariant culture. count
	/// is the length of the run. bar ends on the first bar that does not match, so callers can loop
	/// until false and find the run's first bar as bar minus count. Only the first bar's length,
	/// remnant, waste, cost and piece count are reported. For bars 4 to 7 named A, A, B, B, the
	/// calls return counts 2 and 2, then false.
	/// </summary>
	private bool NextGroup(ref int bar, int lastBar, out int count, out string name, out double length, out double remnant, out double wastePercent, out double cost, out int pieceCount)
	{
		count = 0;
		name = string.Empty;
		length = 0.0;
		remnant = 0.0;
		wastePercent = 0.0;
		cost = 0.0;
		pieceCount = 0;
		// Past the end, every out value is already zeroed and false stops the caller's loop.
		if (bar > lastBar)
		{
			return false;
		}
		this.GetItemValues(bar, out name, out length, out remnant, out wastePercent, out cost, out pieceCount);
		bar++;
		count = 1;
		while (bar <= lastBar)
		{
			if (!string.Equals(Table.GetSlotName(bar), name, StringComparison.InvariantCultureIgnoreCase))
			{
				break;
			}
			count++;
			bar++;
		}
		return true;
	}

	/// <summary>
	/// Writes the header block for a run of barCount bars starting at firstBar. Nine labels go down
	/// the first column, a number block goes beside them from row+1, and the stock length, remnant
	/// and optional width and comment lines follow. It advances row by 9, plus one for each
	/// optional line written, and stores the first bar's length in currentBarLength for WriteStart.
	/// </summary>
	protected override void WriteHeader(int firstBar, int barCount, ref int row)
	{
		string range;
		bool simplify;
		string[] stockNameRow;
		string[] commentRow;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605698152),
			StringResolver.Resolve(-605698121),
			StringResolver.Resolve(-605698116),
			StringResolver.Resolve(-605698130),
			StringResolver.Resolve(-605698222),
			StringResolver.Resolve(-605698238),
			StringResolver.Resolve(-605698189),
			string.Empty,
			string.Empty
		};
		// The eighth label is filled only when bars carry widths. Otherwise it stays empty, like
		// the ninth.
		if (Table.HasWidths)
		{
			labels[7] = StringResolver.Resolve(-605698194);
		}
		range = this.FormatPageTitle(row, 9, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, labels);
		range = this.FormatPageTitle(row, 1, StringResolver.Resolve(-605699029));
		Host.BoldRange(range);
		range = this.FormatPageTitle(row + 9, 1, StringResolver.Resolve(-605699029));
		Host.BoldRange(range);
		simplify = !Options.IsOptionTwentyFive();
		// The five numbers are the bar count, a fixed 0, the summed positive slot values over the
		// run, the waste percentage, and 100 minus the waste. A waste of 12.5 gives 87.5. Waste
		// comes from the first bar only.
		DoubleSortableList values = new DoubleSortableList();
		values.SetCount(5);
		values[0] = barCount;
		string name;
		double length;
		double remnant;
		double wastePercent;
		double cost;
		int pieceCount;
		this.GetItemValues(firstBar, out name, out length, out remnant, out wastePercent, out cost, out pieceCount);
		this.currentBarLength = length;
		values[1] = 0.0;
		values[2] = 0.0;
		int bar = firstBar;
		while (bar < firstBar + barCount)
		{
			// Only positive slot values are added, so zero or negative entries do not reduce the
			// sum.
			double usedLength = Table.GetSlotValue(bar);
			if (usedLength > 0.0)
			{
				values[2] = values[2] + usedLength;
			}
			bar++;
		}
		values[3] = wastePercent;
		values[4] = 100.0 - wastePercent;
		range = this.FormatPageTitle(row + 1, 5, StringResolver.Resolve(-605698274));
		Host.WriteNumbers(range, values, false, !Options.IsOptionTwentyFive());
		values.SetCount(1);
		values[0] = length;
		range = this.FormatPageTitle(row + 2, 1, StringResolver.Resolve(-605698274));
		Host.WriteNumbers(range, values, Options.GetFormat(StringResolver.Resolve(-605698309)), false, simplify);
		values[0] = remnant;
		range = this.FormatPageTitle(row + 6, 1, StringResolver.Resolve(-605698274));
		Host.WriteNumbers(range, values, Options.GetFormat(StringResolver.Resolve(-605698379)), false, simplify);
		// The active worksheet's name is written beside the block only when Excel reports an
		// active sheet.
		Excel.Worksheet worksheet = (Excel.Worksheet)Host.ExcelApplication.ActiveSheet;
		if (worksheet != null)
		{
			stockNameRow = new string[]
			{
				StringResolver.Resolve(-605698298),
				worksheet.Name
			};
			range = this.RangeAddress(StringResolver.Resolve(-605684275), StringResolver.Resolve(-605684000), row);
			Host.WriteValues(range, stockNameRow);
			Host.BoldRange(range);
		}
		// Number formats are applied again to the length, base and remnant cells, so those cells
		// keep their formats even though the values were written separately.
		range = this.FormatPageTitle(row + 2, 1, StringResolver.Resolve(-605698274));
		Host.SetNumberFormat(range, Options.GetFormat(StringResolver.Resolve(-605698309)));
		range = this.FormatPageTitle(row + 3, 1, StringResolver.Resolve(-605698274));
		Host.SetNumberFormat(range, Options.GetFormat(StringResolver.Resolve(-605698327)));
		range = this.FormatPageTitle(row + 6, 1, StringResolver.Resolve(-605698274));
		Host.SetNumberFormat(range, Options.GetFormat(StringResolver.Resolve(-605698379)));
		// The width line sits at row+7 and shifts every later line down by one through the row
		// increment.
		if (Table.HasWidths)
		{
			values.SetCount(1);
			values[0] = Table.GetBarWidth(firstBar);
			range = this.FormatPageTitle(row + 7, 1, StringResolver.Resolve(-605698274));
			Host.WriteNumbers(range, values, Options.GetFormat(StringResolver.Resolve(-605698416)), false, simplify);
			row++;
		}
		if (Table.HasComments)
		{
			commentRow = new string[]
			{
				StringResolver.Resolve(-605698294),
				Table.GetBarComment(firstBar)
			};
			// Because of the row increment for widths, the comment lands one row lower when widths
			// are present.
			range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605698274), row + 7);
			Host.WriteValues(range, commentRow);
			row++;
		}
		row += 9;
	}

	/// <summary>
	/// Leaves a blank row, writes a label and the group count, bolds them, and advances once more,
	/// so each group takes two rows.
	/// </summary>
	protected override void WriteGroup(string groupName, int count, ref int row)
	{
		string[] values = new string[]
		{
			StringResolver.Resolve(-605698121),
			count.ToString()
		};
		row++;
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605698274), row);
		Host.WriteValues(range, values);
		Host.BoldRange(range);
		row++;
	}

	/// <summary>
	/// Writes one bold row of four column headings for the piece table that follows. Grid lines
	/// follow option twenty-four.
	/// </summary>
	protected override void AdvanceRow(ref int row)
	{
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605698267),
			StringResolver.Resolve(-605697834),
			StringResolver.Resolve(-605697832),
			StringResolver.Resolve(-605697845)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605697796), row);
		Host.WriteValues(range, labels, Options.IsOptionTwentyFour());
		Host.BoldRange(range);
		row++;
	}

	/// <summary>
	/// Writes one row per piece of a bar: the bar label, the part name, the part length and the cut
	/// length. SlotColumns maps each piece slot to its part column. The cut length is read from
	/// ColumnScores by slot index, not by part index. The row counter advances by the piece count
	/// plus one blank row.
	/// </summary>
	protected override void WriteChain(IndexCollection pieces, string barLabel, ref int row)
	{
		int i;
		string range;
		bool gridLines = Options.IsOptionTwentyFour();
		DoubleSortableList lengths;
		DoubleSortableList cutLengths;
		int part;
		string format;
		bool simplify = !Options.IsOptionTwentyFive();
		string[] labels = new string[pieces.GetCount()];
		string[] names = new string[pieces.GetCount()];
		string[] texts = new string[pieces.GetCount()];
		lengths = new DoubleSortableList();
		lengths.SetCount(pieces.GetCount());
		cutLengths = new DoubleSortableList();
		cutLengths.SetCount(pieces.GetCount());
		for (i = 0; i < pieces.GetCount(); i++)
		{
			int piece = pieces[i];
			part = Table.SlotColumns[piece];
			labels[i] = barLabel;
			names[i] = Table.ColumnLabels[part];
			texts[i] = Table.ColumnResults[part];
			lengths[i] = Table.ColumnValues[part];
			cutLengths[i] = Table.ColumnScores[piece];
		}
		range = this.FormatPageTitle(row, pieces.GetCount(), StringResolver.Resolve(-605699029));
		Host.WriteValues(range, labels, gridLines);
		range = this.FormatPageTitle(row, pieces.GetCount(), StringResolver.Resolve(-605698274));
		Host.WriteValues(range, names, gridLines);
		range = this.FormatPageTitle(row, pieces.GetCount(), StringResolver.Resolve(-605697820));
		format = Options.GetFormat(StringResolver.Resolve(-605698379));
		// With a fraction-style format, the part lengths are written as the texts stored in
		// ColumnResults rather than as numbers. The cut-length column is still written as numbers
		// with this same format.
		if (NumberCell.IsRationalText(format))
		{
			Host.WriteValues(range, texts, gridLines);
		}
		else
		{
			Host.WriteNumbers(range, lengths, format, gridLines, simplify);
		}
		range = this.FormatPageTitle(row, pieces.GetCount(), StringResolver.Resolve(-605697796));
		Host.WriteNumbers(range, cutLengths, format, gridLines, simplify);
		row += pieces.GetCount() + 1;
	}

	/// <summary>
	/// Writes the cut plan for a bar: a title, one heading row, then a row of cut numbers, a row of
	/// positions, and an angle row when angles exist. A left margin adds a first 90-degree cut at
	/// the margin minus half the kerf, which shifts the numbering of later cuts by one. A right
	/// margin adds a final cut when it lies more than one kerf beyond the last position. With no
	/// cuts at all, a single placeholder label is written instead.
	/// </summary>
	protected override void WriteStart(int bar, ref int row)
	{
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605697812)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;

		if (Table.HasAngles)
		{
			labels = new string[]
			{
				StringResolver.Resolve(-605697892),
				StringResolver.Resolve(-605697906),
				StringResolver.Resolve(-605697861)
			};
		}
		else
		{
			labels = new string[]
			{
				StringResolver.Resolve(-605697892),
				StringResolver.Resolve(-605697906)
			};
		}
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, labels, gridLines);
		DoubleSortableList cutPositions = new DoubleSortableList();
		DoubleSortableList cutAngles = new DoubleSortableList();
		Table.GetCutPositions(bar, cutPositions, cutAngles);
		// offset is 1 when a left-margin cut is present. The numbers list is sized for every cut
		// plus that one.
		int offset = (Summary.GetConfig().GetMarginLeft() > 0.0) ? 1 : 0;
		DoubleSortableList positions = new DoubleSortableList();
		DoubleSortableList angles = new DoubleSortableList();
		IndexCollection numbers = new IndexCollection();
		numbers.SetCount(cutPositions.GetCount() + offset);
		double halfKerf = Summary.GetConfig().GetOffset() * 0.5;
		// With option twenty-three, each position is pulled back by the kerf consumed before it.
		// With kerf 4 and cuts at 500 and 1000, the first shift is 2, giving 498, and after it the
		// shift becomes 1×4+2=6, giving 994. With the option off, the positions stay 500 and 1000.
		double shift = Options.IsOptionTwentyThree() ? halfKerf : 0.0;
		if (Summary.GetConfig().GetMarginLeft() > 0.0)
		{
			positions.Add(Summary.GetConfig().GetMarginLeft() - halfKerf - shift);
			angles.Add(90.0);
			numbers[0] = 1;
		}
		for (int i = 0; i < cutPositions.GetCount(); i++)
		{
			positions.Add(cutPositions[i] - shift);
			angles.Add(cutAngles[i]);
			numbers[i + offset] = i + offset + 1;
			if (Options.IsOptionTwentyThree())
			{
				shift = (double)(i + 1) * Summary.GetConfig().GetOffset() + halfKerf;
			}
		}
		if (Summary.GetConfig().GetMarginRight() > 0.0)
		{
			// The end cut is computed from currentBarLength, which WriteHeader set for this bar,
			// and the shift is reset to the half-kerf value first. With length 6000, right margin
			// 10 and kerf 4 with the option off, the end cut is at 6000-10+2=5992.
			double lastPosition = 0.0;
			if (positions.GetCount() > 0)
			{
				lastPosition = positions[positions.GetCount() - 1];
			}
			shift = (Options.IsOptionTwentyThree() ? halfKerf : 0.0);
			double endPosition = this.currentBarLength - Summary.GetConfig().GetMarginRight() + halfKerf - shift;
			if (endPosition > lastPosition + Summary.GetConfig().GetOffset())
			{
				positions.Add(endPosition);
				angles.Add(90.0);
				// Appended after SetCount, so the end cut's number equals the position count, the
				// next number in sequence.
				numbers.Add(positions.GetCount());
			}
		}
		// numbers is empty only when there is no left margin, no cut and no qualifying end cut.
		if (numbers.GetCount() > 0)
		{
			range = this.RangeAddress(StringResolver.Resolve(-605698274), ExcelHelper.ColumnLetters(StringResolver.Resolve(-605698274), numbers.GetCount()), row);
			Host.WriteIntegers(range, numbers, false, gridLines);
			row++;
			range = this.RangeAddress(StringResolver.Resolve(-605698274), ExcelHelper.ColumnLetters(StringResolver.Resolve(-605698274), positions.GetCount()), row);
			Host.WriteNumbers(range, positions, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
			if (Table.HasAngles)
			{
				range = this.RangeAddress(StringResolver.Resolve(-605698274), ExcelHelper.ColumnLetters(StringResolver.Resolve(-605698274), angles.GetCount()), row + 1);
				Host.WriteNumbers(range, angles, string.Empty, gridLines, simplify);
			}
		}
		else
		{
			labels = new string[]
			{
				StringResolver.Resolve(-605684259)
			};
			range = this.RangeAddress(StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274), row);
			Host.WriteValues(range, labels, gridLines);
			row++;
		}
		// The two extra rows leave space for the angle row and a gap. Row was already advanced
		// once past the numbers.
		row += 2;
	}

	/// <summary>
	/// Writes one chart row of distances for a bar starting at column. Each cut is written as its
	/// distance from the end of the previous cut, where previous is the cut position plus half the
	/// kerf. With no margins, cuts at 500 and 1000 and half-kerf 2, the row reads 500, then
	/// 1000-502=498. Margin entries are added before the loop, left first and then right, so they
	/// lead the row. When angles exist, they go one row below. row is passed by value, so the
	/// caller must count that extra row.
	/// </summary>
	protected void WriteChartRows(int bar, double barLength, string column, int row, bool isEmpty, bool gridLines, bool simplify)
	{
		DoubleSortableList positions;
		DoubleSortableList cutPositions = new DoubleSortableList();
		DoubleSortableList cutAngles = new DoubleSortableList();
		DoubleSortableList angles;
		Table.GetCutPositions(bar, cutPositions, cutAngles);
		int cutCount = cutPositions.GetCount();
		double endPosition = 0.0;
		double previous = 0.0;
		double halfKerf = Summary.GetConfig().GetOffset() * 0.5;
		double shift = Options.IsOptionTwentyThree() ? halfKerf : 0.0;
		positions = new DoubleSortableList();
		angles = new DoubleSortableList();
		if (Summary.GetConfig().GetMarginLeft() > 0.0)
		{
			positions.Add(Summary.GetConfig().GetMarginLeft() - halfKerf - shift);
			angles.Add(90.0);
			previous = Summary.GetConfig().GetMarginLeft();
		}
		if (Summary.GetConfig().GetMarginRight() > 0.0)
		{
			endPosition = barLength - Summary.GetConfig().GetMarginRight() + halfKerf - shift;
			double lastPosition = 0.0;
			if (cutPositions.GetCount() > 0)
			{
				lastPosition = cutPositions[cutPositions.GetCount() - 1];
			}
			// When the last cut plus half a kerf reaches the end-margin point, the last cut itself
			// becomes the right-margin entry and is removed from the loop through cutCount.
			if (lastPosition + halfKerf < endPosition)
			{
				positions.Add(endPosition - Summary.GetConfig().GetMarginLeft());
				angles.Add(90.0);
			}
			else
			{
				positions.Add(lastPosition - Summary.GetConfig().GetMarginLeft());
				angles.Add(90.0);
				cutCount--;
			}
		}
		for (int i = 0; i < cutCount; i++)
		{
			positions.Add(cutPositions[i] - previous - shift);
			angles.Add(cutAngles[i]);
			previous = cutPositions[i] + halfKerf;
		}
		if (positions.GetCount() > 0)
		{
			string range = this.RangeAddress(column, positions.GetCount(), row);
			Host.WriteNumbers(range, positions, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
			if (Table.HasAngles)
			{
				row++;
				range = this.RangeAddress(column, ExcelHelper.ColumnLetters(column, positions.GetCount()), row);
				Host.WriteNumbers(range, angles, gridLines, !Options.IsOptionTwentyFive());
			}
		}
	}

	/// <summary>
	/// Resets order to the identity, then sorts it by the column that PrecisionDigits selects. The
	/// values 0 to 7 choose length, bar count, group number, piece count, remnant, waste, cost, and
	/// width (or length when no widths exist). Option six makes the sort descending. Any other
	/// selector returns with order unsorted and every list untouched. Otherwise every parallel list
	/// is permuted with the same order so each row's cells stay together.
	/// </summary>
	private void SortResults(IndexCollection order, List<string> names, DoubleSortableList lengths, IndexCollection barCounts, IndexCollection groups, DoubleSortableList remnants, DoubleSortableList wastes, DoubleSortableList costs, IndexCollection pieceCounts, List<string> comments, DoubleSortableList widths, List<string> flags)
	{
		order.SetCount(lengths.GetCount());
		for (int i = 0; i < order.GetCount(); i++)
		{
			order[i] = i;
		}
		bool descending = Options.IsOptionSix();
		switch (Options.PrecisionDigits())
		{
		case 0:
			lengths.SortIndirectSwap(order, descending);
			break;
		case 1:
			barCounts.SortIndirectSwap(order, descending);
			break;
		case 2:
			groups.SortIndirectSwap(order, descending);
			break;
		case 3:
			pieceCounts.SortIndirectSwap(order, descending);
			break;
		case 4:
			remnants.SortIndirectSwap(order, descending);
			break;
		case 5:
			wastes.SortIndirectSwap(order, descending);
			break;
		case 6:
			costs.SortIndirectSwap(order, descending);
			break;
		case 7:
			if (Table.HasWidths)
			{
				widths.SortIndirectSwap(order, descending);
			}
			else
			{
				lengths.SortIndirectSwap(order, descending);
			}
			break;
		default:
			return;
		}
		ArrayHelpers.PermuteList(names, order);
		lengths.Permute(order);
		barCounts.Permute(order);
		groups.Permute(order);
		remnants.Permute(order);
		wastes.Permute(order);
		costs.Permute(order);
		pieceCounts.Permute(order);
		// Comments and widths are permuted only when BuildMain actually filled them. Otherwise the
		// lists are empty and there is nothing to permute.
		if (Table.HasComments)
		{
			ArrayHelpers.PermuteList(comments, order);
		}
		if (Table.HasWidths)
		{
			widths.Permute(order);
		}
		ArrayHelpers.PermuteList(flags, order);
	}

	/// <summary>
	/// Skips an empty value without advancing row. Otherwise it moves down first and then writes,
	/// so the first setting lands on row 2 under the title at row 1. The value cell is
	/// right-aligned.
	/// </summary>
	private void WriteSettingRow(ref int row, string label, string value)
	{
		if (value == string.Empty)
		{
			return;
		}
		row++;
		string[] values = new string[]
		{
			label,
			value
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605684275), StringResolver.Resolve(-605684000), row);
		Host.WriteValues(range, values);
		range = this.RangeAddress(StringResolver.Resolve(-605684000), StringResolver.Resolve(-605684000), row);
		Host.RightAlignRange(range);
	}

	/// <summary>
	/// Writes nothing when all four settings texts are empty. Otherwise it lists trailing trim,
	/// leading trim, kerf and minimum remnant in that order, skipping empty ones, and auto-fits the
	/// two columns used.
	/// </summary>
	protected override void BuildOverview()
	{
		if (Options.GetLeadingTrimText() == string.Empty && Options.GetTrailingTrimText() == string.Empty && Options.GetKerfText() == string.Empty && Options.GetMinRemnantText() == string.Empty)
		{
			return;
		}
		int row = 1;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605697877)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605684000), StringResolver.Resolve(-605684000), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		this.WriteSettingRow(ref row, StringResolver.Resolve(-605697956), Options.GetTrailingTrimText());
		this.WriteSettingRow(ref row, StringResolver.Resolve(-605697930), Options.GetLeadingTrimText());
		this.WriteSettingRow(ref row, StringResolver.Resolve(-605697946), Options.GetKerfText());
		this.WriteSettingRow(ref row, StringResolver.Resolve(-605698032), Options.GetMinRemnantText());
		Host.AutoFitColumns(SheetName, StringResolver.Resolve(-605684275), StringResolver.Resolve(-605684000));
	}

	/// <summary>
	/// Builds the main results sheet. It writes two count blocks, then a table with one row per run
	/// of same-named bars within each bar group, in sort order, then an overall waste percentage
	/// and a total cost. Optional width, comment and flag columns move every later column one
	/// letter to the right, in the same order in which the headings are added.
	/// </summary>
	protected override void BuildMain()
	{
		int row = 1;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605698048)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		labels = new string[]
		{
			StringResolver.Resolve(-605697997),
			StringResolver.Resolve(-605698013),
			StringResolver.Resolve(-605697583)
		};
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605698274));
		Host.WriteValues(range, labels);
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605697820));
		IndexCollection numbers = new IndexCollection();
		numbers.Add(Table.AccumulatedCount);
		// The second count is the slots not included in AccumulatedCount, or 0 when
		// Table.NothingToSpend is set.
		if (!Table.NothingToSpend)
		{
			numbers.Add(Table.SlotSources.GetCount() - Table.AccumulatedCount);
		}
		else
		{
			numbers.Add(0);
		}
		numbers.Add(Table.BarGroups.Count);
		Host.WriteIntegers(range, numbers);
		row += 4;
		labels = new string[]
		{
			StringResolver.Resolve(-605697585)
		};
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		labels = new string[]
		{
			StringResolver.Resolve(-605697549),
			StringResolver.Resolve(-605697566)
		};
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605698274));
		Host.WriteValues(range, labels);
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605697820));
		// numbers is reused three times: for the bar counts, for the step counts, and then as the
		// per-row group number list.
		numbers.SetCount(0);
		numbers.Add(Table.AccumulatedSteps);
		numbers.Add(Table.SlotColumns.GetCount() - Table.AccumulatedSteps);
		Host.WriteIntegers(range, numbers);
		row += 4;
		List<string> headers = new List<string>();
		headers.Add(StringResolver.Resolve(-605698267));
		headers.Add(StringResolver.Resolve(-605697648));
		if (Table.HasWidths)
		{
			headers.Add(StringResolver.Resolve(-605697651));
		}
		if (Table.HasComments)
		{
			headers.Add(StringResolver.Resolve(-605697602));
		}
		headers.Add(StringResolver.Resolve(-605697622));
		headers.Add(StringResolver.Resolve(-605697712));
		headers.Add(StringResolver.Resolve(-605697713));
		headers.Add(StringResolver.Resolve(-605697665));
		headers.Add(StringResolver.Resolve(-605697685));
		headers.Add(StringResolver.Resolve(-605697786));
		if (Options.IsOptionEighteen())
		{
			headers.Add(StringResolver.Resolve(-605697781));
		}
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		range = this.RangeAddress(StringResolver.Resolve(-605699029), headers.Count, row);
		Host.WriteValues(range, headers, gridLines);
		Host.BoldRange(range);
		row++;
		double totalLength = 0.0;
		double totalCost = 0.0;
		double totalWaste = 0.0;
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection barCounts = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList remnants = new DoubleSortableList();
		DoubleSortableList wastes = new DoubleSortableList();
		DoubleSortableList costs = new DoubleSortableList();
		IndexCollection pieceCounts = new IndexCollection();
		DoubleSortableList widths = new DoubleSortableList();
		List<string> comments = new List<string>();
		List<string> flags = new List<string>();
		numbers.SetCount(0);
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			int bar = group.Start;
			int lastBar = group.Start + group.Count - 1;
			int barCount;
			string name;
			double length;
			double remnant;
			double wastePercent;
			double cost;
			int pieceCount;
			while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
			{
				names.Add(name);
				if (Table.HasWidths)
				{
					// bar has already moved past the run, so bar minus barCount is the run's first
					// bar, the same bar whose values NextGroup returned.
					widths.Add(Table.GetBarWidth(bar - barCount));
				}
				if (Table.HasComments)
				{
					comments.Add(Table.GetBarComment(bar - barCount));
				}
				lengths.Add(length);
				barCounts.Add(barCount);
				numbers.Add(i + 1);
				remnants.Add(remnant);
				wastes.Add(wastePercent);
				// A negative cost, as on rows appended by ReadExtraStock with a base of -1, gets
				// the first flag text and is shown and totalled as 0.
				if (cost < 0.0)
				{
					flags.Add(StringResolver.Resolve(-605697734));
					cost = 0.0;
				}
				else
				{
					flags.Add(StringResolver.Resolve(-605697746));
				}
				costs.Add(cost);
				pieceCounts.Add(pieceCount);
				// Totals are weighted by the number of bars in the run. totalWaste adds the used
				// length, length × count × (1 − waste/100).
				totalCost += cost * (double)barCount;
				totalLength += length * (double)barCount;
				totalWaste += (1.0 - wastePercent * 0.01) * (double)barCount * length;
				rowCount++;
			}
		}
		IndexCollection order = new IndexCollection();
		this.SortResults(order, names, lengths, barCounts, numbers, remnants, wastes, costs, pieceCounts, comments, widths, flags);
		int column = 0;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteValues(range, names, gridLines);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698309)), gridLines, simplify);
		if (Table.HasWidths)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, widths, Options.GetFormat(StringResolver.Resolve(-605698416)), gridLines, simplify);
		}
		if (Table.HasComments)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, comments, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, barCounts, false, gridLines);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, numbers, false, gridLines);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, pieceCounts, false, gridLines);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, remnants, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, wastes, gridLines, simplify);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, costs, Options.GetFormat(StringResolver.Resolve(-605698327)), gridLines, simplify);
		if (Options.IsOptionEighteen())
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, flags, gridLines);
		}
		row += rowCount + 2;
		labels = new string[]
		{
			StringResolver.Resolve(-605697328)
		};
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		costs.SetCount(1);
		// The result equals the length-weighted waste percentage. For one run of 2 bars of 6000 at
		// 10% waste, totalWaste is 10800 against a total of 12000, giving (1−0.9)×100=10.
		costs[0] = Math.Round((1.0 - totalWaste / totalLength) * 100.0, 2);
		range = this.RangeAddress(StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274), row);
		Host.WriteNumbers(range, costs, false, simplify);
		Host.BoldRange(range);
		row++;
		labels = new string[]
		{
			StringResolver.Resolve(-605697334)
		};
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		costs.SetCount(1);
		// costs is reused as a one-cell list for the total. totalCost already has negative costs
		// counted as 0.
		costs[0] = totalCost;
		range = this.RangeAddress(StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274), row);
		Host.WriteNumbers(range, costs, Options.GetFormat(StringResolver.Resolve(-605698327)), false, simplify);
		Host.BoldRange(range);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605699029), StringResolver.Resolve(-605698274));
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605697796), StringResolver.Resolve(-605697288));
	}

	/// <summary>
	/// Rebuilds the distinct-length tables from the slots whose SkippedMask entry is set. A
	/// label-and-length key identifies each distinct part size, kept in first-seen order. A second
	/// pass counts, per bar from ColumnSlots, how many slots of each size the bar holds. Finally
	/// the sizes are sorted longest first, and the names, texts and every bar's count vector are
	/// permuted into that order.
	/// </summary>
	private void BuildLengthMatrix()
	{
		this.lengthKeys.Clear();
		this.lengthNames.Clear();
		this.distinctLengths.Clear();
		this.lengthTexts.Clear();
		for (int i = 0; i < Table.SlotColumns.GetCount(); i++)
		{
			int part = Table.SlotColumns[i];
			if (Table.SkippedMask[i])
			{
				// The length enters the key through its ToString text. Equal labels with lengths
				// that print differently form separate entries.
				string key = Table.ColumnLabels[part] + StringResolver.Resolve(-605697312) + Table.ColumnValues[part].ToString();
				if (!this.lengthKeys.ContainsKey(key))
				{
					this.lengthKeys[key] = this.lengthNames.Count;
					this.lengthNames.Add(Table.ColumnLabels[part]);
					this.distinctLengths.Add(Table.ColumnValues[part]);
					this.lengthTexts.Add(Table.ColumnResults[part]);
				}
			}
		}
		this.barLengthCounts.Clear();
		for (int i = 0; i < Table.SlotColumns.GetCount(); i++)
		{
			int part = Table.SlotColumns[i];
			if (Table.SkippedMask[i])
			{
				int bar = Table.ColumnSlots[i];
				IndexCollection counts;
				if (!this.barLengthCounts.ContainsKey(bar))
				{
					counts = new IndexCollection();
					// Every bar's vector has one zeroed slot per distinct size found in the first
					// pass, so both passes must use the same mask.
					counts.SetCount(this.lengthNames.Count);
					for (int j = 0; j < counts.GetCount(); j++)
					{
						counts[j] = 0;
					}
					this.barLengthCounts[bar] = counts;
				}
				else
				{
					counts = this.barLengthCounts[bar];
				}
				string key = Table.ColumnLabels[part] + StringResolver.Resolve(-605697312) + Table.ColumnValues[part].ToString();
				int index = this.lengthKeys[key];
				counts[index] = counts[index] + 1;
			}
		}
		this.lengthOrder = new IndexCollection();
		this.lengthOrder.SetCount(this.distinctLengths.GetCount());
		for (int i = 0; i < this.distinctLengths.GetCount(); i++)
		{
			this.lengthOrder[i] = i;
		}
		// The comparator reads lengthOrder at the two positions it receives. It puts longer
		// lengths first, then shorter names, then names in string.Compare order. Lengths 500 "A",
		// 1200 "B" and 500 "AB" sort as B, A, AB.
		this.lengthOrder.SortWith(delegate (int left, int right)
		{
			int first = this.lengthOrder[left];
			int second = this.lengthOrder[right];
			int result = Math.Sign(this.distinctLengths[second] - this.distinctLengths[first]);
			if (result == 0)
			{
				result = Math.Sign(this.lengthNames[first].Length - this.lengthNames[second].Length);
				if (result == 0)
				{
					result = string.Compare(this.lengthNames[first], this.lengthNames[second]);
				}
			}
			return result;
		});
		this.distinctLengths.Permute(this.lengthOrder);
		ArrayHelpers.PermuteList(this.lengthTexts, this.lengthOrder);
		ArrayHelpers.PermuteList(this.lengthNames, this.lengthOrder);
		// Each bar's count vector gets the same permutation, so count slot k always refers to
		// distinctLengths[k] and lengthNames[k].
		foreach (IndexCollection counts in this.barLengthCounts.Values)
		{
			counts.Permute(this.lengthOrder);
		}
	}

	/// <summary>
	/// Builds the notes sheet. Three title lines come first, then a heading row, then one row per
	/// run holding the name, bar count, length and remnant. Beside each row, WriteChartRows writes
	/// the cut distances. When angles exist, each run also gets a placeholder row with zero values
	/// under its chart row, so the left-hand columns line up with the angle row WriteChartRows
	/// writes there.
	/// </summary>
	protected override void BuildNotes()
	{
		int row = 1;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605697304)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		labels[0] = StringResolver.Resolve(-605697370);
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		row++;
		labels[0] = StringResolver.Resolve(-605697427);
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		row += 2;
		string[] headers = new string[]
		{
			StringResolver.Resolve(-605698267),
			StringResolver.Resolve(-605697032),
			StringResolver.Resolve(-605697832),
			StringResolver.Resolve(-605697047),
			string.Empty,
			string.Empty,
			string.Empty
		};
		// Up to three heading slots from index 4 are filled in turn: a left-margin heading if
		// there is a left margin, a right-margin heading if there is a right margin, then the
		// final heading. With no margins, index 4 takes the final heading and 5 and 6 stay empty.
		int column = 4;
		if (Summary.GetConfig().GetMarginLeft() > 0.0)
		{
			headers[column] = StringResolver.Resolve(-605697124);
			column++;
		}
		if (Summary.GetConfig().GetMarginRight() > 0.0)
		{
			headers[column] = StringResolver.Resolve(-605697140);
			column++;
		}
		headers[column] = StringResolver.Resolve(-605697091);
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		range = this.RangeAddress(StringResolver.Resolve(-605699029), headers.Length, row);
		Host.WriteValues(range, headers, gridLines);
		Host.BoldRange(range);
		row++;
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection barCounts = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList remnants = new DoubleSortableList();
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			int bar = group.Start;
			int lastBar = group.Start + group.Count - 1;
			int barCount;
			string name;
			double length;
			double remnant;
			double wastePercent;
			double cost;
			int pieceCount;
			while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
			{
				names.Add(name);
				lengths.Add(length);
				barCounts.Add(barCount);
				remnants.Add(remnant);
				// The chart row is placed by row plus rowCount, because WriteChartRows cannot
				// advance this method's counter.
				this.WriteChartRows(group.Start, length, StringResolver.Resolve(-605684275), row + rowCount, remnant <= 0.0, gridLines, simplify);
				rowCount++;
				if (Table.HasAngles)
				{
					rowCount++;
					names.Add(StringResolver.Resolve(-605697110));
					lengths.Add(0.0);
					barCounts.Add(0);
					remnants.Add(0.0);
				}
			}
		}
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, names, gridLines);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605698274));
		Host.WriteIntegers(range, barCounts, true, gridLines);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605697820));
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698309)), gridLines, simplify);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605697796));
		Host.WriteNumbers(range, remnants, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605697796));
	}

	/// <summary>
	/// Builds the merge key for one stock row: name, length, width and comment, then a colon and
	/// the flag. Width and comment are included only when their lists reach this index. The lists
	/// are either filled for every row or empty, so all keys have the same shape. Doubles are
	/// appended in their default text form.
	/// </summary>
	private string BuildStockKey(List<string> names, DoubleSortableList lengths, DoubleSortableList widths, List<string> comments, List<string> flags, int index)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(names[index]);
		stringBuilder.Append(';');
		stringBuilder.Append(lengths[index]);
		stringBuilder.Append(';');
		if (widths.GetCount() > index)
		{
			stringBuilder.Append(widths[index]);
			stringBuilder.Append(';');
		}
		if (comments.Count > index)
		{
			stringBuilder.Append(comments[index]);
		}
		stringBuilder.Append(':');
		stringBuilder.Append(flags[index]);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Collapses rows whose BuildStockKey matches into the first such row. Later duplicates add
	/// their counts and costs into it. For example, (A, 6000, 2 bars, cost 20) and (A, 6000, 3
	/// bars, cost 30) become one row with 5 bars and cost 50. The caller's lists are replaced
	/// through ref by the merged lists, and numbers is rewritten as 1 to n for the merged rows.
	/// </summary>
	private void MergeStockRows(ref List<string> names, ref DoubleSortableList lengths, ref DoubleSortableList widths, ref List<string> comments, ref IndexCollection counts, ref DoubleSortableList costs, ref List<string> flags, IndexCollection numbers)
	{
		// A width or comment list counts as present only when it is exactly as long as the length
		// list. Otherwise the merged list is left empty.
		bool hasWidths = widths.GetCount() == lengths.GetCount();
		bool hasComments = comments.Count == lengths.GetCount();
		List<string> mergedNames = new List<string>();
		IndexCollection mergedCounts = new IndexCollection();
		DoubleSortableList mergedLengths = new DoubleSortableList();
		DoubleSortableList mergedCosts = new DoubleSortableList();
		DoubleSortableList mergedWidths = new DoubleSortableList();
		List<string> mergedComments = new List<string>();
		List<string> mergedFlags = new List<string>();
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		for (int i = 0; i < lengths.GetCount(); i++)
		{
			string key = this.BuildStockKey(names, lengths, widths, comments, flags, i);
			int existing;
			if (dictionary.TryGetValue(key, out existing))
			{
				// Costs are summed rather than kept, because callers store each row's cost already
				// multiplied by its bar count.
				mergedCounts[existing] = mergedCounts[existing] + counts[i];
				mergedCosts[existing] = mergedCosts[existing] + costs[i];
			}
			else
			{
				dictionary[key] = mergedLengths.GetCount();
				mergedNames.Add(names[i]);
				mergedLengths.Add(lengths[i]);
				mergedCounts.Add(counts[i]);
				mergedCosts.Add(costs[i]);
				mergedFlags.Add(flags[i]);
				if (hasWidths)
				{
					mergedWidths.Add(widths[i]);
				}
				if (hasComments)
				{
					mergedComments.Add(comments[i]);
				}
			}
		}
		numbers.SetCount(mergedLengths.GetCount());
		for (int j = 0; j < numbers.GetCount(); j++)
		{
			numbers[j] = j + 1;
		}
		names = mergedNames;
		lengths = mergedLengths;
		widths = mergedWidths;
		comments = mergedComments;
		counts = mergedCounts;
		costs = mergedCosts;
		flags = mergedFlags;
	}

	/// <summary>
	/// Same key shape as BuildStockKey, but with start and end angles in place of the flag. Parts
	/// that differ only in angle therefore stay separate.
	/// </summary>
	private string BuildPartKey(List<string> names, DoubleSortableList lengths, DoubleSortableList widths, List<string> comments, DoubleSortableList startAngles, DoubleSortableList endAngles, int index)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(names[index]);
		stringBuilder.Append(';');
		stringBuilder.Append(lengths[index]);
		stringBuilder.Append(';');
		if (widths.GetCount() > index)
		{
			stringBuilder.Append(widths[index]);
			stringBuilder.Append(';');
		}
		if (comments.Count > index)
		{
			stringBuilder.Append(comments[index]);
		}
		stringBuilder.Append(':');
		stringBuilder.Append(startAngles[index]);
		stringBuilder.Append(':');
		stringBuilder.Append(endAngles[index]);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Collapses part rows whose BuildPartKey matches, summing only their counts. The first
	/// occurrence keeps its position and its angle values. The lists are replaced through ref, and
	/// numbers is renumbered 1 to n.
	/// </summary>
	private void MergePartRows(ref List<string> names, ref DoubleSortableList lengths, ref DoubleSortableList widths, ref List<string> comments, ref IndexCollection counts, ref DoubleSortableList startAngles, ref DoubleSortableList endAngles, IndexCollection numbers)
	{
		bool hasWidths = widths.GetCount() == lengths.GetCount();
		bool hasComments = comments.Count == lengths.GetCount();
		List<string> mergedNames = new List<string>();
		IndexCollection mergedCounts = new IndexCollection();
		DoubleSortableList mergedLengths = new DoubleSortableList();
		DoubleSortableList mergedWidths = new DoubleSortableList();
		List<string> mergedComments = new List<string>();
		DoubleSortableList mergedStartAngles = new DoubleSortableList();
		DoubleSortableList mergedEndAngles = new DoubleSortableList();
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		for (int i = 0; i < lengths.GetCount(); i++)
		{
			string key = this.BuildPartKey(names, lengths, widths, comments, startAngles, endAngles, i);
			int existing;
			if (dictionary.TryGetValue(key, out existing))
			{
				mergedCounts[existing] = mergedCounts[existing] + counts[i];
			}
			else
			{
				dictionary[key] = mergedLengths.GetCount();
				mergedNames.Add(names[i]);
				mergedLengths.Add(lengths[i]);
				mergedCounts.Add(counts[i]);
				if (hasWidths)
				{
					mergedWidths.Add(widths[i]);
				}
				if (hasComments)
				{
					mergedComments.Add(comments[i]);
				}
				mergedStartAngles.Add(startAngles[i]);
				mergedEndAngles.Add(endAngles[i]);
			}
		}
		numbers.SetCount(mergedLengths.GetCount());
		for (int j = 0; j < numbers.GetCount(); j++)
		{
			numbers[j] = j + 1;
		}
		names = mergedNames;
		lengths = mergedLengths;
		widths = mergedWidths;
		comments = mergedComments;
		counts = mergedCounts;
		startAngles = mergedStartAngles;
		endAngles = mergedEndAngles;
	}

	/// <summary>
	/// Builds the stock usage sheet: one row per distinct stock, after merging runs with equal
	/// name, length, width, comment and flag. It shows a running number, optional name, length,
	/// optional width and comment, bar count, cost, and an optional flag, then a bold total cost
	/// line.
	/// </summary>
	protected override void BuildAppendix()
	{
		int row = 1;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605697191)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605697820));
		row++;
		List<string> headers = new List<string>();
		headers.Add(StringResolver.Resolve(-605697267));
		if (Table.HasStockNames)
		{
			headers.Add(StringResolver.Resolve(-605698267));
		}
		headers.Add(StringResolver.Resolve(-605697648));
		if (Table.HasWidths)
		{
			headers.Add(StringResolver.Resolve(-605697651));
		}
		if (Table.HasComments)
		{
			headers.Add(StringResolver.Resolve(-605697602));
		}
		headers.Add(StringResolver.Resolve(-605697032));
		headers.Add(StringResolver.Resolve(-605697786));
		if (Options.IsOptionEighteen())
		{
			headers.Add(StringResolver.Resolve(-605697781));
		}
		range = this.RangeAddress(StringResolver.Resolve(-605699029), headers.Count, row);
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		Host.WriteValues(range, headers, gridLines);
		Host.BoldRange(range);
		row++;
		double totalCost = 0.0;
		int rowCount = 0;
		IndexCollection counts = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList costs = new DoubleSortableList();
		DoubleSortableList widths = new DoubleSortableList();
		List<string> comments = new List<string>();
		IndexCollection numbers = new IndexCollection();
		List<string> names = new List<string>();
		List<string> flags = new List<string>();
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			int bar = group.Start;
			int lastBar = group.Start + group.Count - 1;
			int barCount;
			string name;
			double length;
			double remnant;
			double wastePercent;
			double cost;
			int pieceCount;
			while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
			{
				if (Table.HasWidths)
				{
					widths.Add(Table.GetBarWidth(bar - barCount));
				}
				if (Table.HasComments)
				{
					comments.Add(Table.GetBarComment(bar - barCount));
				}
				lengths.Add(length);
				counts.Add(barCount);
				// Without stock names every name is empty, so rows merge on length, width, comment
				// and flag alone.
				if (Table.HasStockNames)
				{
					names.Add(name);
				}
				else
				{
					names.Add(string.Empty);
				}
				if (cost < 0.0)
				{
					cost = 0.0;
					flags.Add(StringResolver.Resolve(-605697734));
				}
				else
				{
					flags.Add(StringResolver.Resolve(-605697746));
				}
				// The stored cost is the per-bar cost times the run's bar count, with negative
				// costs already clamped to 0. This is why MergeStockRows adds costs together.
				costs.Add(cost * (double)barCount);
				totalCost += cost * (double)barCount;
			}
		}
		this.MergeStockRows(ref names, ref lengths, ref widths, ref comments, ref counts, ref costs, ref flags, numbers);
		rowCount = lengths.GetCount();
		int column = 0;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, numbers, false, gridLines);
		if (Table.HasStockNames)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, names, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698309)), gridLines, simplify);
		if (Table.HasWidths)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, widths, Options.GetFormat(StringResolver.Resolve(-605698416)), gridLines, simplify);
		}
		if (Table.HasComments)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, comments, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, counts, false, gridLines);
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, costs, Options.GetFormat(StringResolver.Resolve(-605698327)), gridLines, simplify);
		if (Options.IsOptionEighteen())
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, flags, gridLines);
		}
		row += rowCount + 2;
		labels = new string[]
		{
			StringResolver.Resolve(-605697334)
		};
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), row);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		costs.SetCount(1);
		costs[0] = totalCost;
		range = this.RangeAddress(StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274), row);
		Host.WriteNumbers(range, costs, Options.GetFormat(StringResolver.Resolve(-605698327)), false, simplify);
		Host.BoldRange(range);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605684000));
	}

	/// <summary>
	/// Builds the remnant sheet from runs whose remnant is above zero. The remnant takes the place
	/// of the length in the merge, so runs with equal name, remnant, width, comment and flag are
	/// counted together.
	/// </summary>
	protected override void BuildIndex()
	{
		int row = 1;
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605697227)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605697820));
		row++;
		List<string> headers = new List<string>();
		headers.Add(StringResolver.Resolve(-605697267));
		if (Table.HasStockNames)
		{
			headers.Add(StringResolver.Resolve(-605698267));
		}
		headers.Add(StringResolver.Resolve(-605697648));
		if (Table.HasWidths)
		{
			headers.Add(StringResolver.Resolve(-605697651));
		}
		if (Table.HasComments)
		{
			headers.Add(StringResolver.Resolve(-605697602));
		}
		headers.Add(StringResolver.Resolve(-605697032));
		if (Options.IsOptionEighteen())
		{
			headers.Add(StringResolver.Resolve(-605697781));
		}
		labels = headers.ToArray();
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		range = this.RangeAddress(StringResolver.Resolve(-605699029), labels.Length, row);
		Host.WriteValues(range, labels, gridLines);
		Host.BoldRange(range);
		row++;
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection counts = new IndexCollection();
		DoubleSortableList remnants = new DoubleSortableList();
		DoubleSortableList costs = new DoubleSortableList();
		DoubleSortableList widths = new DoubleSortableList();
		List<string> comments = new List<string>();
		List<string> flags = new List<string>();
		IndexCollection numbers = new IndexCollection();
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			int bar = group.Start;
			int lastBar = group.Start + group.Count - 1;
			int barCount;
			string name;
			double length;
			double remnant;
			double wastePercent;
			double cost;
			int pieceCount;
			while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
			{
				if (remnant > 0.0)
				{
					if (Table.HasStockNames)
					{
						names.Add(name);
					}
					else
					{
						names.Add(string.Empty);
					}
					if (Table.HasWidths)
					{
						widths.Add(Table.GetBarWidth(bar - barCount));
					}
					if (Table.HasComments)
					{
						comments.Add(Table.GetBarComment(bar - barCount));
					}
					remnants.Add(remnant);
					counts.Add(barCount);
					if (cost < 0.0)
					{
						flags.Add(StringResolver.Resolve(-605697734));
						cost = 0.0;
					}
					else
					{
						flags.Add(StringResolver.Resolve(-605697746));
					}
					costs.Add(cost * (double)barCount);
				}
			}
		}
		// remnants is passed in the length position, so the merge key and the count check both use
		// remnant values.
		this.MergeStockRows(ref names, ref remnants, ref widths, ref comments, ref counts, ref costs, ref flags, numbers);
		rowCount = remnants.GetCount();
		int column = 0;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, numbers, false, gridLines);
		if (Table.HasStockNames)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, names, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, remnants, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		if (Table.HasWidths)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, widths, Options.GetFormat(StringResolver.Resolve(-605698416)), gridLines, simplify);
		}
		if (Table.HasComments)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, comments, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, counts, false, gridLines);
		if (Options.IsOptionEighteen())
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, flags, gridLines);
		}
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605696788));
	}

	/// <summary>
	/// Builds the sheet of parts that were not placed. If every slot was accumulated, it writes a
	/// single bold message and stops. Otherwise it gives one row per part slot whose ColumnSlots
	/// entry is -1, then merges identical parts so the last column shows how many of each remain.
	/// </summary>
	protected override void BuildFooter()
	{
		int row = 1;
		string[] labels;
		string range;
		if (Table.SlotColumns.GetCount() == Table.AccumulatedSteps)
		{
			labels = new string[]
			{
				StringResolver.Resolve(-605696876)
			};
			range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
			Host.WriteValues(range, labels);
			Host.BoldRange(range);
			return;
		}
		labels = new string[]
		{
			StringResolver.Resolve(-605696863)
		};
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		range = this.FormatPageTitle(row, labels.Length, StringResolver.Resolve(-605697820));
		row++;
		List<string> headers = new List<string>();
		headers.Add(StringResolver.Resolve(-605697267));
		if (Table.HasPartNames)
		{
			headers.Add(StringResolver.Resolve(-605697834));
		}
		headers.Add(StringResolver.Resolve(-605696897));
		if (Table.HasWidths)
		{
			headers.Add(StringResolver.Resolve(-605697651));
		}
		if (Table.HasComments)
		{
			headers.Add(StringResolver.Resolve(-605697602));
		}
		if (Table.HasAngles)
		{
			headers.Add(StringResolver.Resolve(-605696915));
			headers.Add(StringResolver.Resolve(-605696997));
		}
		headers.Add(StringResolver.Resolve(-605697032));
		labels = headers.ToArray();
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		range = this.RangeAddress(StringResolver.Resolve(-605699029), labels.Length, row);
		Host.WriteValues(range, labels, gridLines);
		Host.BoldRange(range);
		row++;
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection counts = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList widths = new DoubleSortableList();
		List<string> comments = new List<string>();
		IndexCollection numbers = new IndexCollection();
		DoubleSortableList startAngles = new DoubleSortableList();
		DoubleSortableList endAngles = new DoubleSortableList();
		for (int i = 0; i < Table.ColumnSlots.GetCount(); i++)
		{
			// ColumnSlots and SlotColumns are read at the same index i. A value of -1 means the
			// slot has no bar.
			if (Table.ColumnSlots[i] == -1)
			{
				int part = Table.SlotColumns[i];
				if (Table.HasPartNames)
				{
					names.Add(Table.ColumnLabels[part]);
				}
				else
				{
					names.Add(string.Empty);
				}
				if (Table.HasWidths)
				{
					widths.Add(Table.ColumnTargets[part]);
				}
				if (Table.HasComments)
				{
					comments.Add(Table.ColumnNames[part]);
				}
				lengths.Add(Table.ColumnValues[part]);
				counts.Add(1);
				if (Table.HasAngles)
				{
					startAngles.Add(Table.ColumnLowerBounds[part]);
					endAngles.Add(Table.ColumnUpperBounds[part]);
				}
				else
				{
					// Without angles, both angles are 0.0, so the part key still has its fixed
					// shape and angles never separate rows.
					startAngles.Add(0.0);
					endAngles.Add(0.0);
				}
			}
		}
		this.MergePartRows(ref names, ref lengths, ref widths, ref comments, ref counts, ref startAngles, ref endAngles, numbers);
		rowCount = lengths.GetCount();
		int column = 0;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, numbers, false, gridLines);
		if (Table.HasPartNames)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, names, gridLines);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		if (Table.HasWidths)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, widths, Options.GetFormat(StringResolver.Resolve(-605698397)), gridLines, simplify);
		}
		if (Table.HasComments)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteValues(range, comments, gridLines);
		}
		if (Table.HasAngles)
		{
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, startAngles, Options.GetFormat(StringResolver.Resolve(-605698479)), gridLines, simplify);
			column++;
			range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
			Host.WriteNumbers(range, endAngles, Options.GetFormat(StringResolver.Resolve(-605698472)), gridLines, simplify);
		}
		column++;
		range = this.FormatPageTitle(row, rowCount, ExcelHelper.ColumnLetters(column));
		Host.WriteIntegers(range, counts, false, gridLines);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605696788));
	}

	/// <summary>
	/// Writes the wide summary: one row per run and one column per distinct length. The matrix
	/// cells give how many pieces of that length the run's first bar carries. Six fixed columns
	/// plus one per distinct length must fit within Host.CountRangeValues. Otherwise only a message
	/// with that limit is written. With a limit of 256, 250 lengths fit, but 251 need 257 columns
	/// and are refused.
	/// </summary>
	protected override void BuildWideSummary()
	{
		this.BuildLengthMatrix();
		string[] labels;
		string range;
		int maxColumns = Host.CountRangeValues();
		if (this.lengthNames.Count + 6 > maxColumns)
		{
			labels = new string[]
			{
				string.Format(StringResolver.Resolve(-605697013), maxColumns),
				StringResolver.Resolve(-605696514)
			};
			range = this.FormatPageTitle(1, 2, StringResolver.Resolve(-605699029));
			Host.WriteValues(range, labels);
			Host.BoldRange(range);
			return;
		}
		int row = 1;
		labels = new string[]
		{
			StringResolver.Resolve(-605696594)
		};
		range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		row++;
		// Heading row 2 holds six fixed headings followed by the sorted length names, and row 3
		// holds the matching lengths. The matrix starts at row 4, which is why matrixRow starts at
		// 4 and moves in step with rowCount.
		labels = new string[6 + this.lengthNames.Count];
		labels[0] = StringResolver.Resolve(-605698267);
		labels[1] = StringResolver.Resolve(-605697648);
		labels[2] = StringResolver.Resolve(-605696649);
		labels[3] = StringResolver.Resolve(-605697712);
		labels[4] = StringResolver.Resolve(-605697665);
		labels[5] = StringResolver.Resolve(-605696666);
		int column = 6;
		for (int i = 0; i < this.lengthNames.Count; i++)
		{
			labels[column] = this.lengthNames[i];
			column++;
		}
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		range = this.RangeAddress(StringResolver.Resolve(-605699029), labels.Length, row);
		Host.WriteValues(range, labels, gridLines);
		range = this.RangeAddress(StringResolver.Resolve(-605684000), labels.Length, row);
		Host.CenterAlignRange(range);
		Host.BoldRange(range);
		row++;
		range = this.RangeAddress(StringResolver.Resolve(-605696788), labels.Length, row);
		string format = Options.GetFormat(StringResolver.Resolve(-605698379));
		Host.WriteNumbers(range, this.distinctLengths, format, gridLines, simplify);
		Host.CenterAlignRange(range);
		row++;
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection sizes = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList remnants = new DoubleSortableList();
		IndexCollection pieceCounts = new IndexCollection();
		IndexCollection groups = new IndexCollection();
		IndexCollection groupSizes = new IndexCollection();
		IndexCollection groupStarts = new IndexCollection();
		int matrixRow = 4;
		groups.SetCount(0);
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			// GroupRows fills groupStarts and groupSizes for this bar group. Each part is then
			// walked with NextGroup.
			this.GroupRows(group.Start, group.Count, groupSizes, groupStarts);
			for (int j = 0; j < groupStarts.GetCount(); j++)
			{
				int barStart = groupStarts[j];
				int bar = barStart;
				int lastBar = bar + groupSizes[j] - 1;
				int barCount;
				string name;
				double length;
				double remnant;
				double wastePercent;
				double cost;
				int pieceCount;
				while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
				{
					names.Add(name);
					lengths.Add(length);
					remnants.Add(remnant);
					// The size column shows the size of the GroupRows part, not the run's own bar
					// count.
					sizes.Add(groupSizes[j]);
					pieceCounts.Add(pieceCount);
					groups.Add(i + 1);
					range = this.RangeAddress(StringResolver.Resolve(-605696788), labels.Length, matrixRow);
					// barStart is the run's first bar, updated after each run. That bar must have
					// a barLengthCounts entry, which exists only for bars that received at least
					// one masked slot.
					IndexCollection barCounts = this.barLengthCounts[barStart];
					Host.WriteIntegers(range, barCounts, true, gridLines);
					Host.CenterAlignRange(range);
					matrixRow++;
					rowCount++;
					barStart = bar;
				}
			}
		}
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, names, gridLines);
		Host.BoldRange(range);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605698274));
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698309)), gridLines, simplify);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605697820));
		Host.WriteIntegers(range, sizes, false, gridLines);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605697796));
		Host.WriteIntegers(range, groups, false, gridLines);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605684275));
		Host.WriteNumbers(range, remnants, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605684275));
		range = this.RangeAddress(StringResolver.Resolve(-605684000), StringResolver.Resolve(-605684000), 3);
		labels = new string[]
		{
			StringResolver.Resolve(-605696745)
		};
		Host.WriteValues(range, labels, gridLines);
		Host.BoldRange(range);
		range = this.FormatPageTitle(row, rowCount, StringResolver.Resolve(-605684000));
		Host.WriteIntegers(range, pieceCounts, false, gridLines);
		Host.CenterAlignRange(range);
		Host.BoldRange(range);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605684000), StringResolver.Resolve(-605684000));
	}

	/// <summary>
	/// Writes the summary transposed: one column per run from the second column after the base
	/// letter. Rows 2 to 6 hold name, length, size, group and remnant, row 7 holds the piece
	/// counts, and rows 8 onward hold the count for each distinct length. When the next column
	/// would pass Host.CountRangeValues, the sheet is cleared and replaced by a message with that
	/// limit. With a limit of 256, the 255th run pushes the column to 257 and triggers the clear.
	/// </summary>
	protected override void BuildSummary()
	{
		string[] labels = new string[]
		{
			StringResolver.Resolve(-605696594)
		};
		string range = this.RangeAddress(StringResolver.Resolve(-605699029), StringResolver.Resolve(-605699029), 1);
		Host.WriteValues(range, labels);
		Host.BoldRange(range);
		this.BuildLengthMatrix();
		bool gridLines = Options.IsOptionTwentyFour();
		bool simplify = !Options.IsOptionTwentyFive();
		labels = new string[]
		{
			StringResolver.Resolve(-605696767),
			StringResolver.Resolve(-605696719),
			StringResolver.Resolve(-605696723),
			StringResolver.Resolve(-605696293),
			StringResolver.Resolve(-605698189)
		};
		range = this.FormatPageTitle(2, labels.Length, StringResolver.Resolve(-605698274));
		Host.WriteValues(range, labels, gridLines);
		labels = new string[this.lengthNames.Count + 1];
		labels[0] = StringResolver.Resolve(-605697834);
		for (int i = 0; i < this.lengthNames.Count; i++)
		{
			labels[i + 1] = this.lengthNames[i];
		}
		range = this.FormatPageTitle(7, labels.Length, StringResolver.Resolve(-605699029));
		Host.WriteValues(range, labels, gridLines);
		Host.CenterAlignRange(range);
		Host.BoldRange(range);
		range = this.FormatPageTitle(8, this.distinctLengths.GetCount(), StringResolver.Resolve(-605698274));
		string format = Options.GetFormat(StringResolver.Resolve(-605698379));
		Host.WriteNumbers(range, this.distinctLengths, format, gridLines, simplify);
		Host.CenterAlignRange(range);
		int rowCount = 0;
		List<string> names = new List<string>();
		IndexCollection sizes = new IndexCollection();
		DoubleSortableList lengths = new DoubleSortableList();
		DoubleSortableList remnants = new DoubleSortableList();
		IndexCollection pieceCounts = new IndexCollection();
		IndexCollection groups = new IndexCollection();
		IndexCollection groupSizes = new IndexCollection();
		IndexCollection groupStarts = new IndexCollection();
		int column = 2;
		groups.SetCount(0);
		int maxColumns = Host.CountRangeValues();
		for (int i = 0; i < Table.BarGroups.Count; i++)
		{
			GridOffset group = Table.BarGroups[i];
			this.GroupRows(group.Start, group.Count, groupSizes, groupStarts);
			for (int j = 0; j < groupStarts.GetCount(); j++)
			{
				int barStart = groupStarts[j];
				int bar = barStart;
				int lastBar = bar + groupSizes[j] - 1;
				int barCount;
				string name;
				double length;
				double remnant;
				double wastePercent;
				double cost;
				int pieceCount;
				while (this.NextGroup(ref bar, lastBar, out barCount, out name, out length, out remnant, out wastePercent, out cost, out pieceCount))
				{
					names.Add(name);
					lengths.Add(length);
					remnants.Add(remnant);
					sizes.Add(groupSizes[j]);
					pieceCounts.Add(pieceCount);
					groups.Add(i + 1);
					IndexCollection barCounts = this.barLengthCounts[barStart];
					// Each run's count vector is written down one column from row 8, one entry per
					// distinct length, in the same order as the length labels in column one.
					range = this.FormatPageTitle(8, barCounts.GetCount(), ExcelHelper.ColumnLetters(StringResolver.Resolve(-605699029), column));
					Host.WriteIntegers(range, barCounts, true, gridLines);
					Host.CenterAlignRange(range);
					column++;
					rowCount++;
					barStart = bar;
					// The check comes after a column has already been written, so the partial
					// output is removed by clearing the active sheet.
					if (column > maxColumns)
					{
						Host.ClearActiveSheet();
						labels = new string[]
						{
							string.Format(StringResolver.Resolve(-605696311), maxColumns),
							StringResolver.Resolve(-605696514)
						};
						range = this.FormatPageTitle(1, 2, StringResolver.Resolve(-605699029));
						Host.WriteValues(range, labels);
						Host.BoldRange(range);
						return;
					}
				}
			}
		}
		range = this.RangeAddress(StringResolver.Resolve(-605697820), names.Count, 2);
		Host.WriteValues(range, names, gridLines);
		Host.CenterAlignRange(range);
		Host.BoldRange(range);
		range = this.RangeAddress(StringResolver.Resolve(-605697820), lengths.GetCount(), 3);
		Host.WriteNumbers(range, lengths, Options.GetFormat(StringResolver.Resolve(-605698309)), gridLines, simplify);
		range = this.RangeAddress(StringResolver.Resolve(-605697820), sizes.GetCount(), 4);
		Host.WriteIntegers(range, sizes, false, gridLines);
		range = this.RangeAddress(StringResolver.Resolve(-605697820), groups.GetCount(), 5);
		Host.WriteIntegers(range, groups, false, gridLines);
		range = this.RangeAddress(StringResolver.Resolve(-605697820), remnants.GetCount(), 6);
		Host.WriteNumbers(range, remnants, Options.GetFormat(StringResolver.Resolve(-605698379)), gridLines, simplify);
		range = this.RangeAddress(StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274), 7);
		labels = new string[]
		{
			StringResolver.Resolve(-605696326)
		};
		Host.WriteValues(range, labels, gridLines);
		Host.BoldRange(range);
		range = this.RangeAddress(StringResolver.Resolve(-605697820), pieceCounts.GetCount(), 7);
		Host.WriteIntegers(range, pieceCounts, false, gridLines);
		Host.CenterAlignRange(range);
		Host.BoldRange(range);
		Host.AutoFitColumns(this.SheetName, StringResolver.Resolve(-605698274), StringResolver.Resolve(-605698274));
	}

	/// <summary>
	/// Sizes the drawing for one bar. The height scales 60 by the bar's length over the layout's
	/// reference length, so a 3000 bar against a reference of 6000 gets a height of 30. The bounds
	/// run from the origin to that length and height. The height is then given to every item in
	/// three named layers. In the third layer, each arc's width is also formatted into its custom
	/// label through the shared number helper.
	/// </summary>
	protected override void OnPageWritten(int bar)
	{
		Layer layer;
		double barLength = Table.GetSlotWeight(bar);
		double ratio = barLength / Layout.GetReferenceLength();
		double height = 60.0 * ratio;
		Bounds2 bounds = new Bounds2(0.0, 0.0, barLength, height);
		Book.SetBounds(bounds);
		Book.SetFitToView(true);
		layer = Book.Find(StringResolver.Resolve(-605699841));
		foreach (LayoutItem item in layer.GetItems().Values)
		{
			item.SetHeight(height);
		}
		// The second and third layers are looked up through a cast and skipped when the lookup
		// gives null.
		layer = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699900));
		if (layer != null)
		{
			foreach (LayoutItem item in layer.GetItems().Values)
			{
				item.SetHeight(height);
			}
		}
		layer = (GridLabelRenderer)Book.Find(StringResolver.Resolve(-605699863));
		if (layer != null)
		{
			foreach (LabeledArc arc in layer.GetItems().Values)
			{
				// The shared helper is given each arc's width, and its formatted text becomes that
				// arc's label. This is the same helper DoPostChecks and OnBeforeBuild use for
				// fraction texts.
				Host.GetNumberFormatHelper().SetValue(arc.GetWidth());
				arc.customLabel = Host.GetNumberFormatHelper().GetFormattedText();
				arc.SetHeight(height);
			}
		}
	}
}
