/*
 * Runs a cutting optimisation by feeding parallel row lists and column lists to a ScheduleSolver
 * one group at a time. Solve validates, trims and sorts the lists so that rows sharing kind,
 * target and name, and columns sharing target and name, sit together. For each row group it resets
 * the engine, restores the saved config, adds that group's rows and matching column copies,
 * executes, and copies the results into flat arrays at the group's slot offset. The results use
 * two index spaces: row slots, reserved by AllocateSlots, and column copies, one per unit of
 * ColumnCounts.
 */
using CommonLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Extensibility;
public sealed class OptimizationRun
{
	public ScheduleSolver Engine;
	public double Scale = 1;
	/// <summary>
	/// PrepareRows sets this true when no row of kind other than 1 has a positive quantity;
	/// AddRowGroup recomputes it for each group.
	/// </summary>
	public bool NothingToSpend;
	/// <summary>
	/// PrepareData sets these flags, and HasStockNames and HasPartNames are not, from whether both
	/// sides supplied the list; when a flag is false, the matching lists are cleared and padded.
	/// </summary>
	public bool HasWidths;
	public bool HasComments;
	public bool HasAngles;
	public System.Collections.Generic.List<string> RowLabels = new System.Collections.Generic.List<string>();
	public bool HasStockNames;
	/// <summary>
	/// All Row* lists stay index-aligned: every removal and permutation is applied to each of them.
	/// </summary>
	public DoubleSortableList RowValues = new DoubleSortableList();
	public DoubleSortableList RowTargets = new DoubleSortableList();
	public System.Collections.Generic.List<string> RowNames = new System.Collections.Generic.List<string>();
	/// <summary>
	/// For each row, a positive quantity reserves that many slots, a negative one reserves
	/// DefaultRowCount slots, and a zero removes the row.
	/// </summary>
	public IndexCollection RowQuantities = new IndexCollection();
	public DoubleSortableList RowBases = new DoubleSortableList();
	/// <summary>
	/// Kind 1 rows are left out of the spend total, sort ahead of the others and run with AutoScale
	/// off.
	/// </summary>
	public IndexCollection RowKinds = new IndexCollection();
	public string ReportTitle = String.Empty;
	public bool ShowDetails = true;
	public bool HasPartNames;
	public System.Collections.Generic.List<string> ColumnLabels = new System.Collections.Generic.List<string>();
	public System.Collections.Generic.List<string> ColumnResults = new System.Collections.Generic.List<string>();
	/// <summary>
	/// The Column* lists are aligned in the same way; ColumnCounts gives the number of copies of
	/// each column.
	/// </summary>
	public DoubleSortableList ColumnValues = new DoubleSortableList();
	public IndexCollection ColumnCounts = new IndexCollection();
	public DoubleSortableList ColumnTargets = new DoubleSortableList();
	public DoubleSortableList ColumnLowerBounds = new DoubleSortableList();
	public DoubleSortableList ColumnUpperBounds = new DoubleSortableList();
	public System.Collections.Generic.List<string> ColumnNames = new System.Collections.Generic.List<string>();
	/// <summary>
	/// Member lists for slots that combine several rows; a slot refers to group g through source -2
	/// - g.
	/// </summary>
	private System.Collections.Generic.List<IndexCollection> slotGroups = new System.Collections.Generic.List<IndexCollection>();
	/// <summary>
	/// For each row slot, -1 means unset, a value of 0 or more is a position in addedTags, and a
	/// value below -1 is an encoded group.
	/// </summary>
	public IndexCollection SlotSources = new IndexCollection();
	public IndexCollection SlotColumns = new IndexCollection();
	/// <summary>
	/// Together with nextColumn, holds one singly linked list of column copies for each row slot,
	/// with -1 ending each list.
	/// </summary>
	private IndexCollection slotFirstColumn = new IndexCollection();
	private IndexCollection nextColumn = new IndexCollection();
	/// <summary>
	/// Flat storage of ranges for all slots; slotPartOffsets and slotPartCounts give each slot's
	/// share.
	/// </summary>
	private DoubleSortableList partStarts = new DoubleSortableList();
	private DoubleSortableList partEnds = new DoubleSortableList();
	private IndexCollection slotPartOffsets = new IndexCollection();
	private IndexCollection slotPartCounts = new IndexCollection();
	public System.Collections.BitArray ReachableMask;
	/// <summary>
	/// Tags handed to the engine; each tag is the list's count at the moment it is added, so a
	/// tag's text equals its position.
	/// </summary>
	private System.Collections.Generic.List<string> addedTags = new System.Collections.Generic.List<string>();
	public System.Collections.Generic.List<GridOffset> BarGroups = new System.Collections.Generic.List<GridOffset>();
	public DoubleSortableList SlotValues = new DoubleSortableList();
	public DoubleSortableList SlotResults = new DoubleSortableList();
	/// <summary>
	/// For each column copy, the row slot it was placed in, or -1 when it was not placed.
	/// </summary>
	public IndexCollection ColumnSlots = new IndexCollection();
	public DoubleSortableList ColumnScores = new DoubleSortableList();
	/// <summary>
	/// For each column copy, set once the copy is placed, so that later groups do not add it again.
	/// </summary>
	public System.Collections.BitArray SkippedMask;
	/// <summary>
	/// Within one group, maps each engine input position to the column copy behind it.
	/// </summary>
	public IndexCollection ColumnOrder = new IndexCollection();
	public ItemList FirstAdjacency = new ItemList();
	public ItemList SecondAdjacency = new ItemList();
	public SortableItemList Statistics = new SortableItemList(0d, 0d);
	public int AccumulatedCount;
	public int AccumulatedSteps;
	public double AccumulatedTime;
	public bool CalcAborted;
	private int currentKind;
	private double currentTarget;
	private string currentName = String.Empty;
	/// <summary>
	/// Config snapshot taken by SaveSettings and reapplied before every group.
	/// </summary>
	private double[] savedSettings = new double[16];
	/// <summary>
	/// Returns a permutation instead of sorting in place: order[i] is the original index of the
	/// entry that sorts i-th, and the caller applies it to every parallel list. Example: kinds
	/// [0,1,0] with values [5,3,2] give [1,2,0].
	/// </summary>
	private IndexCollection BuildSortOrder(DoubleSortableList values, System.Collections.Generic.List<string> names, System.Collections.Generic.List<string> labels, IndexCollection kinds)
	{
		IndexCollection order = new IndexCollection();
		int index;
		System.Collections.Generic.List<JoinParams> entries = new System.Collections.Generic.List<JoinParams>();
		index = 0;
		while (index < values.GetCount())
		{
			// A null kinds list gives every entry kind 0, so columns sort by value, name and label
			// only.
			entries.Add(new JoinParams(values[index], names[index], labels[index], kinds != null ? kinds[index] : 0, index));
			index++;
		}
		entries.Sort(new JoinComparer());
		order.SetCount(values.GetCount());
		index = 0;
		while (index < order.GetCount())
		{
			int position = entries[index].Order;
			order[index] = position;
			index++;
		}
		return order;
	}
	/// <summary>
	/// Trims list to count entries, then pads it. Padded labels are 1-based positions as text, so a
	/// two-item list grown to four gains "3" and "4"; blank padding adds empty strings.
	/// </summary>
	private void ResizeLabels(System.Collections.Generic.List<string> list, int count, bool blank)
	{
		int index;
		int size = list.Count;
		index = size - 1;
		while (index >= count)
		{
			list.RemoveAt(index);
			index--;
		}
		size = list.Count;
		index = size + 1;
		while (index <= count)
		{
			if (!blank)
				list.Add(index.ToString());
			else
				list.Add(string.Empty);
			index++;
		}
	}
	/// <summary>
	/// Brings the row lists to RowValues' length and checks the total quantity to cut against the
	/// limit.
	/// </summary>
	private string PrepareRows()
	{
		this.RowBases.SetCount(this.RowValues.GetCount());
		this.RowKinds.SetCount(this.RowValues.GetCount());
		this.ResizeLabels(RowLabels, this.RowValues.GetCount(), false);
		if (!this.HasComments)
			this.RowNames.Clear();
		this.ResizeLabels(this.RowNames, this.RowValues.GetCount(), true);
		this.RowBases.SetCount(this.RowValues.GetCount());
		if (!this.HasWidths)
			this.RowTargets.Clear();
		this.RowTargets.SetCount(this.RowValues.GetCount());
		this.NothingToSpend = true;
		int row;
		long total = 0L;
		row = 0;
		// Only positive quantities on rows whose kind is not 1 add to the total and clear
		// NothingToSpend.
		while (row < this.RowQuantities.GetCount())
		{
			if (this.RowQuantities[row] > 0 && this.RowKinds[row] != 1)
			{
				total += this.RowQuantities[row];
				this.NothingToSpend = false;
			}
			row++;
		}
		// Negative quantities become 0 only when some row has something to spend, and
		// RemoveUnmatchedRows then drops those rows. When nothing is to spend, they survive and
		// AllocateSlots gives each of them DefaultRowCount slots.
		if (!this.NothingToSpend)
		{
			row = 0;
			while (row < this.RowQuantities.GetCount())
			{
				if (this.RowQuantities[row] < 0) this.RowQuantities[row] = 0;
				row++;
			}
		}
		// A non-empty message stops Solve; every Prepare step signals success with an empty
		// string.
		if (total > 500000)
			return String.Format("Exceeded maximum cut length: {0} > {1}. Reduce layout size or number of laminae per height", total, 500000);
		return String.Empty;
	}
	/// <summary>
	/// Counts the row slots all groups will write into: a quantity of 3 reserves 3 slots and a
	/// negative quantity reserves DefaultRowCount, which PrepareData sets before this call. Every
	/// slot starts at -1, meaning it has no source.
	/// </summary>
	private void AllocateSlots()
	{
		int row, quantity;
		int slotCount = 0;
		row = 0;
		while (row < this.RowQuantities.GetCount())
		{
			quantity = this.RowQuantities[row];
			if (quantity != 0)
			{
				if (quantity > 0)
					slotCount += quantity;
				else
					slotCount += this.Engine.GetConfig().DefaultRowCount;
			}
			row++;
		}
		this.SlotSources.SetCount(slotCount);
		row = 0;
		while (row < slotCount)
		{
			this.SlotSources[row] = -1;
			row++;
		}
	}
	/// <summary>
	/// Expands each column into one entry per unit of its count, so counts [2,1] give [0,0,1];
	/// AddColumnGroup walks the copies in this same order.
	/// </summary>
	private void BuildSlotColumns()
	{
		int column;
		int count = 0;
		column = 0;
		while (column < this.ColumnCounts.GetCount())
		{
			count += this.ColumnCounts[column];
			column++;
		}
		this.SlotColumns.SetCount(count);
		int copy;
		int position = 0;
		column = 0;
		while (column < this.ColumnCounts.GetCount())
		{
			count = this.ColumnCounts[column];
			copy = 0;
			while (copy < count)
			{
				this.SlotColumns[position] = column;
				position++;
				copy++;
			}
			column++;
		}
	}
	/// <summary>
	/// Shapes the column lists the same way and range-checks the two bound lists when both were
	/// supplied.
	/// </summary>
	private string PrepareColumns()
	{
		this.ColumnCounts.SetCount(this.ColumnValues.GetCount());
		this.ResizeLabels(this.ColumnLabels, this.ColumnValues.GetCount(), false);
		this.ResizeLabels(this.ColumnResults, this.ColumnValues.GetCount(), false);
		if (!this.HasComments)
			this.ColumnNames.Clear();
		this.ResizeLabels(this.ColumnNames, this.ColumnValues.GetCount(), true);
		if (!this.HasWidths)
			this.ColumnTargets.Clear();
		if (this.HasAngles)
		{
			this.ColumnLowerBounds.SetCount(this.ColumnValues.GetCount());
			this.ColumnUpperBounds.SetCount(this.ColumnValues.GetCount());
			for (int column = 0; column < this.ColumnUpperBounds.GetCount(); column++)
			{
				// Both bounds must lie between 10 and 170 inclusive; the first column that breaks
				// this stops preparation, and its label goes into the message.
				if (this.ColumnLowerBounds[column] < 10.0 || this.ColumnLowerBounds[column] > 170.0)
					return string.Format("Parameter 'Y Base' has incorrect value in row {0}", this.ColumnLabels[column]);
				if (this.ColumnUpperBounds[column] < 10.0 || this.ColumnUpperBounds[column] > 170.0)
					return string.Format("Parameter 'X Base' has incorrect value in row {0}", this.ColumnLabels[column]);
			}
		}
		this.ColumnTargets.SetCount(this.ColumnValues.GetCount());
		long total = 0L;
		for (int index = 0; index < this.ColumnCounts.GetCount(); index++)
			if (this.ColumnCounts[index] > 0)
				total += (long)this.ColumnCounts[index];
		if (total > 500000)
			return string.Format("Exceeded maximum cut duration: {0} > {1}", total, 500000);
		return string.Empty;
	}
	/// <summary>
	/// Deletes columns whose value is exactly 0 from every column list; walking backwards keeps the
	/// indices still to be visited valid after each RemoveAt.
	/// </summary>
	private void RemoveEmptyColumns()
	{
		for (int column = this.ColumnValues.GetCount() - 1; column >= 0; column--)
			if (this.ColumnValues[column] == 0)
			{
				this.ColumnLabels.RemoveAt(column);
				this.ColumnResults.RemoveAt(column);
				this.ColumnNames.RemoveAt(column);
				this.ColumnValues.RemoveAt(column);
				this.ColumnCounts.RemoveAt(column);
				this.ColumnTargets.RemoveAt(column);
				if (this.HasAngles)
				{
					this.ColumnLowerBounds.RemoveAt(column);
					this.ColumnUpperBounds.RemoveAt(column);
				}
			}
	}
	/// <summary>
	/// First drops rows with a zero value or quantity, then drops rows whose target and name match
	/// no remaining column, so every row that is left shares both with some column. Names are
	/// compared ordinally ignoring case, and targets with AlmostEquals.
	/// </summary>
	private void RemoveUnmatchedRows()
	{
		for (int row = this.RowValues.GetCount() - 1; row >= 0; row--)
		{
			if (this.RowValues[row] == 0 || this.RowQuantities[row] == 0)
			{
				this.RowLabels.RemoveAt(row);
				this.RowNames.RemoveAt(row);
				this.RowValues.RemoveAt(row);
				this.RowQuantities.RemoveAt(row);
				this.RowBases.RemoveAt(row);
				this.RowTargets.RemoveAt(row);
				this.RowKinds.RemoveAt(row);
			}
		}
		for (int row = this.RowTargets.GetCount() - 1; row >= 0; row--)
		{
			int column;
			bool found;
			double target = this.RowTargets[row];
			string name = this.RowNames[row];
			found = false;
			for (column = 0; column < this.ColumnTargets.GetCount(); column++)
			{
				if (MathTools.AlmostEquals(target, this.ColumnTargets[column]) && String.Equals(name, this.ColumnNames[column], StringComparison.OrdinalIgnoreCase))
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				this.RowLabels.RemoveAt(row);
				this.RowNames.RemoveAt(row);
				this.RowValues.RemoveAt(row);
				this.RowQuantities.RemoveAt(row);
				this.RowBases.RemoveAt(row);
				this.RowTargets.RemoveAt(row);
				this.RowKinds.RemoveAt(row);
			}
		}
	}
	/// <summary>
	/// Order matters here: the flags come first because the Prepare steps clear lists based on
	/// them; removal runs before sorting, so the permutations cover only kept entries;
	/// DefaultRowCount is set before AllocateSlots; and copies are built after the column sort, so
	/// they follow sorted order.
	/// </summary>
	private string PrepareData()
	{
		this.HasWidths = this.RowTargets.GetCount() > 0 && this.ColumnTargets.GetCount() > 0;
		this.HasComments = this.RowNames.Count > 0 && this.ColumnNames.Count > 0;
		this.HasAngles = this.ColumnLowerBounds.GetCount() > 0 && this.ColumnUpperBounds.GetCount() > 0;
		string error = PrepareRows();
		if (error != String.Empty)
			return error;
		error = PrepareColumns();
		if (error != String.Empty)
			return error;
		RemoveEmptyColumns();
		RemoveUnmatchedRows();
		// Sorting rows by kind, target, name and label makes each group a contiguous run, and
		// AddRowGroup relies on that to stop at the first mismatch.
		IndexCollection order = BuildSortOrder(this.RowTargets, this.RowNames, this.RowLabels, this.RowKinds);
		ArrayHelpers.PermuteList(this.RowLabels, order);
		ArrayHelpers.PermuteList(this.RowNames, order);
		this.RowValues.Permute(order);
		this.RowQuantities.Permute(order);
		this.RowBases.Permute(order);
		this.RowTargets.Permute(order);
		this.RowKinds.Permute(order);
		// With more than 50 rows, each negative-quantity row reserves 2000 slots instead of 20000.
		if (RowValues.GetCount() > 50)
			this.Engine.GetConfig().DefaultRowCount = 2000;
		else
			this.Engine.GetConfig().DefaultRowCount = 20000;
		AllocateSlots();
		order = BuildSortOrder(this.ColumnTargets, this.ColumnNames, this.ColumnLabels, null);
		ArrayHelpers.PermuteList(this.ColumnLabels, order);
		ArrayHelpers.PermuteList(this.ColumnResults, order);
		ArrayHelpers.PermuteList(this.ColumnNames, order);
		this.ColumnValues.Permute(order);
		this.ColumnCounts.Permute(order);
		this.ColumnTargets.Permute(order);
		if (this.HasAngles)
		{
			this.ColumnLowerBounds.Permute(order);
			this.ColumnUpperBounds.Permute(order);
		}
		BuildSlotColumns();
		error = CheckColumnsCovered();
		return error;
	}
	/// <summary>
	/// Returns a message for the first positive-value column that no row matches by target and
	/// name. It reports only while the config's AutoScale is on, otherwise it returns an empty
	/// string, and an empty name is shown as "&lt;NULL&gt;".
	/// </summary>
	private string CheckColumnsCovered()
	{
		string name;
		int column, row;
		double target;
		string message = string.Empty;
		for (column = 0; column < this.ColumnTargets.GetCount(); column++)
		{
			if (this.ColumnValues[column] > 0)
			{
				target = this.ColumnTargets[column];
				name = this.ColumnNames[column];
				bool found = false;
				for (row = 0; row < this.RowTargets.GetCount(); row++)
				{
					if (MathTools.AlmostEquals(target, this.RowTargets[row]) && String.Equals(name, this.RowNames[row], StringComparison.InvariantCultureIgnoreCase))
					{
						found = true;
						break;
					}
				}
				if (!found && this.Engine.GetConfig().IsAutoScale())
				{
					if (name == string.Empty)
						name = "<NULL>";
					if (target > 0 && name != string.Empty)
					{
						message = string.Format("Orders with A = {0} and Q = {1} not include in cutted worksheet.\r\n", target, name);
						break;
					}
					else
						if (target > 0)
					{
						message = string.Format("Orders with A = {0} not include in cutted worksheet.\r\n", target);
						break;
					}
					else
					{
						message = string.Format("Orders with Q = {0} not include in cutted worksheet.\r\n", name);
						break;
					}
				}
			}
		}
		return message;
	}
	/// <summary>
	/// Feeds the engine consecutive rows from row onward while they share currentKind,
	/// currentTarget and currentName; row is left on the next group's first row, or past the end.
	/// </summary>
	private string AddRowGroup(ref int row)
	{
		double target;
		string name, tag;
		string error = string.Empty;
		NothingToSpend = true;
		while (row < this.RowValues.GetCount())
		{
			target = this.RowTargets[row];
			name = this.RowNames[row];
			int kind = this.RowKinds[row];
			if (kind != this.currentKind || !MathTools.AlmostEquals(target, this.currentTarget) || !String.Equals(name, this.currentName, StringComparison.OrdinalIgnoreCase))
				return error;
			// Since the tag text equals its position in addedTags, CollectSlots can turn an engine
			// tag back into that position with IndexOf.
			tag = this.addedTags.Count.ToString();
			if (this.RowValues[row] > 0 && this.RowQuantities[row] != 0)
			{
				this.addedTags.Add(tag);
				if (!this.Engine.TryAddCount(this.RowValues[row], 1, this.RowQuantities[row], tag, 0))
				{
					error = string.Format(StringResolver.Resolve(-605698713), this.Engine.GetMaxCount(), this.Engine.GetMaxPairs());
					break;
				}
				else
				{
					// NothingToSpend was reset at the top of the method, so afterwards it reflects
					// only this group.
					if (this.RowQuantities[row] > 0)
						this.NothingToSpend = false;
				}
			}
			row = row + 1;
		}
		return error;
	}
	/// <summary>
	/// Adds one at a time the column copies that match the current target and name. The slot
	/// counter follows SlotColumns order: it jumps past whole columns outside the group and steps
	/// past each copy inside it, placed or not. empty turns false once any copy is added.
	/// </summary>
	private string AddColumnGroup(out bool empty)
	{
		int column, slot;
		NumberCell cell;
		int copy;
		double lowerBound = 0;
		double upperBound = 0;
		string error = string.Empty;
		bool groupStarted = false;
		empty = true;
		cell = new NumberCell();
		cell.SetFormat(this.ReportTitle);
		cell.SetSimplify(this.ShowDetails);
		slot = 0;
		this.ColumnOrder.SetCount(0);
		for (column = 0; column < this.ColumnValues.GetCount(); column++)
		{
			string text;
			double target = this.ColumnTargets[column];
			string name = this.ColumnNames[column];
			if (MathTools.AlmostEquals(target, this.currentTarget) && String.Equals(name, this.currentName, StringComparison.OrdinalIgnoreCase))
			{
				if (this.ColumnValues[column] > 0 && this.ColumnCounts[column] > 0)
				{
					cell.SetValue(this.ColumnValues[column]);
					text = cell.GetFormattedText();
					this.ColumnResults[column] = text;
					if (this.HasAngles)
					{
						lowerBound = this.ColumnLowerBounds[column];
						upperBound = this.ColumnUpperBounds[column];
					}
					for (copy = 0; copy < this.ColumnCounts[column]; copy++)
					{
						// Copies already marked by CollectColumnSlots for an earlier group are
						// skipped, so a copy is not offered twice when row groups of different
						// kinds share a target and name.
						if (!this.SkippedMask[slot])
						{
							// ColumnOrder[i] records the copy behind the i-th single added, which
							// CollectColumnSlots reads back.
							this.ColumnOrder.Add(slot);
							if (!this.Engine.TryAddSingle(this.ColumnValues[column], 1, lowerBound, upperBound, this.ColumnLabels[column], text, string.Empty))
							{
								error = string.Format(StringResolver.Resolve(-605698713), this.Engine.GetMaxCount(), this.Engine.GetMaxPairs());
								break;
							}
							empty = false;
						}
						slot++;
					}
					groupStarted = true;
				}
			}
			else
			{
				// Columns are sorted by target and name, so the first non-matching column after
				// the group has started ends the scan.
				if (groupStarted)
					break;
				slot += this.ColumnCounts[column];
			}
		}
		return error;
	}
	/// <summary>
	/// Returns the first row slot of the group that starts at row rowCount, summing reservations as
	/// AllocateSlots does. Example: quantities [3,-1] with DefaultRowCount 2000 place row 2's group
	/// at slot 2003.
	/// </summary>
	private int GetSlotOffset(int rowCount)
	{
		int offset = 0;
		for (int row = 0; row < rowCount; row++)
		{
			if (this.RowQuantities[row] >= 0)
				offset += this.RowQuantities[row];
			else
				offset += this.Engine.GetConfig().DefaultRowCount;
		}
		return offset;
	}
	/// <summary>
	/// Sizes each per-slot array to SlotSources and each per-copy array to SlotColumns, filling -1
	/// for missing links and 0 or false elsewhere, and clears the results of any earlier Solve.
	/// </summary>
	private void ResetResults()
	{
		this.BarGroups.Clear();
		this.addedTags.Clear();
		this.FirstAdjacency.ClearItems();
		this.SecondAdjacency.ClearItems();
		this.Statistics.ClearAll();
		this.partStarts.SetCount(0);
		this.partEnds.SetCount(0);
		this.slotGroups.Clear();
		this.SlotValues.SetCount(this.SlotSources.GetCount());
		this.SlotResults.SetCount(this.SlotValues.GetCount());
		this.ReachableMask = new System.Collections.BitArray(this.SlotSources.GetCount());
		this.slotPartOffsets.SetCount(this.SlotSources.GetCount());
		this.slotPartCounts.SetCount(this.SlotSources.GetCount());
		for (int slot = 0; slot < this.SlotSources.GetCount(); slot++)
		{
			this.SlotValues[slot] = 0;
			this.SlotResults[slot] = 0;
			this.ReachableMask[slot] = false;
			this.slotPartOffsets[slot] = -1;
			this.slotPartCounts[slot] = 0;
		}
		this.ColumnSlots.SetCount(this.SlotColumns.GetCount());
		this.ColumnScores.SetCount(this.SlotColumns.GetCount());
		this.SkippedMask = new System.Collections.BitArray(this.SlotColumns.GetCount());
		for (int column = 0; column < this.SlotColumns.GetCount(); column++)
		{
			this.ColumnSlots[column] = -1;
			this.ColumnScores[column] = 0;
			this.SkippedMask[column] = false;
		}
		this.ColumnOrder.SetCount(this.SlotColumns.GetCount());
		this.AccumulatedCount = 0;
		this.AccumulatedTime = 0;
		this.AccumulatedSteps = 0;
	}
	/// <summary>
	/// Copies the engine's groups and dimensions into this group's slot range; engine dimension i
	/// maps to row slot offset + i.
	/// </summary>
	private void CollectSlots(int offset)
	{
		int index, groupIndex;
		TreeNode2 node;
		int source;
		IndexCollection members;

		for (groupIndex = 0; groupIndex < this.Engine.GetGroups().Count; groupIndex++)
		{
			GridOffset group = this.Engine.GetGroups()[groupIndex];
			// Group starts are shifted by offset so that they index the run-wide slot range.
			group.Start = group.Start + offset;
			this.BarGroups.Add(group);
		}
		index = 0;
		while (index < this.Engine.GetDimensions().GetCount())
		{
			this.ReachableMask[offset + index] = this.Engine.GetDimensions()[index].IsMovable();
			index++;
		}
		index = 0;
		while (index < this.Engine.GetDimensions().GetCount())
		{
			node = this.Engine.GetDimensions()[index];
			if (node.IsMovable())
			{
				if (node.Children != null)
				{
					members = new IndexCollection();
					// A slot built from several rows gets a new group id: the first group is -2,
					// the next -3, and DecodeGroup maps these back to 0 and 1.
					source = -2 - this.slotGroups.Count;
					this.slotGroups.Add(members);
					foreach (TreeNode2 child in node.Children)
					{
						// Members are stored as positions in addedTags.
						members.Add(this.addedTags.IndexOf(child.GetTag2()));
					}
				}
				else
				{
					source = this.addedTags.IndexOf(this.Engine.GetDimensions()[index].GetTag2());
				}
				this.SlotSources[offset + index] = source;
			}
			index++;
		}
	}
	/// <summary>
	/// Stores the value from each engine reverse entry at its slot, and a ratio for each movable
	/// dimension, both shifted by offset.
	/// </summary>
	private void CollectValues(int offset)
	{
		int index, entry;
		int slot = 0;
		double value = 0;
		double second = 0;
		string label = string.Empty;
		double third;
		entry = 0;
		while (entry < this.Engine.GetReverseEntries().GetCount())
		{
			this.Engine.TryGetSecond(entry, out slot, out value, out second, out third, out label);
			this.SlotValues[offset + slot] = value;
			entry++;
		}
		index = 0;
		while (index < this.Engine.GetDimensions().GetCount())
		{
			if (this.Engine.GetDimensions()[index].IsMovable())
			{
				this.SlotResults[offset + index] = this.Engine.ComputeRatio(index);
			}
			index++;
		}
	}
	/// <summary>
	/// Maps each engine input position back to its column copy through ColumnOrder. A non-negative
	/// forward entry means the copy was placed, so its row slot, shifted by offset, and its score
	/// are stored and the copy is marked in SkippedMask.
	/// </summary>
	private void CollectColumnSlots(int offset)
	{
		int column, position, entry;
		double first, second, third, score;
		int slot = 0;
		first = 0;
		second = 0;
		third = 0;
		score = 0;
		string label = string.Empty;
		bool firstFlag, secondFlag;
		position = 0;
		while (position < this.Engine.GetForwardMap().GetCount())
		{
			entry = this.Engine.GetForwardMap()[position];
			column = this.ColumnOrder[position];
			this.SkippedMask[column] = (entry >= 0);
			if (this.SkippedMask[column])
			{
				this.Engine.TryGetEntryDetail(entry, out slot, out first, out second, out third, out score, out label, out firstFlag, out secondFlag);
				this.ColumnSlots[column] = slot + offset;
				this.ColumnScores[column] = score;
			}
			else
				this.ColumnSlots[column] = -1;
			position++;
		}
	}
	/// <summary>
	/// Appends each movable dimension's ranges to the shared partStarts and partEnds and records
	/// where they begin and how many there are; a slot with no ranges keeps offset -1 and count 0.
	/// </summary>
	private void CollectParts(int offset)
	{
		for (int index = 0; index < this.Engine.GetDimensions().GetCount(); index++)
		{
			int part, partCount;
			int slot = offset + index;
			if (this.Engine.GetDimensions()[index].IsMovable())
			{
				partCount = this.Engine.GetStats().GetOutput().GetEntryLength(index);
				this.slotPartCounts[slot] = partCount;
				if (partCount != 0)
				{
					this.slotPartOffsets[slot] = this.partStarts.GetCount();
					part = 0;
					while (part < partCount)
					{
						double start, end;
						this.Engine.GetStats().GetOutput().TryGetRange(index, part, out start, out end);
						this.partStarts.Add(start);
						this.partEnds.Add(end);
						part++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Clones only the arcs for which IsLocked2 holds and shifts each clone's label index by
	/// offset, so it points into the run-wide slot range.
	/// </summary>
	private void AppendArcs(ItemList target, ItemList source, int offset)
	{
		LabeledArc copy, arc;
		int index = 0;
		while (index < source.GetCount())
		{
			arc = (LabeledArc)source[index];
			if (arc.IsLocked2())
			{
				copy = (LabeledArc)arc.Clone();
				copy.SetLabelIndex(copy.GetLabelIndex() + offset);
				target.AddItem(copy);
			}
			index++;
		}
	}
	/// <summary>
	/// Runs after the engine executes one group; the totals add up across groups and feed the final
	/// check in Solve.
	/// </summary>
	private void CollectResults(int offset)
	{
		AccumulatedCount += Engine.GetSize();
		AccumulatedTime += Engine.GetElapsedSeconds();
		AccumulatedSteps += Engine.GetNodeCount();
		CollectSlots(offset);
		CollectValues(offset);
		CollectColumnSlots(offset);
		CollectParts(offset);
		AppendArcs(FirstAdjacency, Engine.GetEntries(), offset);
		AppendArcs(SecondAdjacency, Engine.GetReverseEntries(), offset);
		TreeNode2 node;
		// Pads Statistics with empty items so that the dimension items added next sit at index
		// offset + dimension, matching slot numbering.
		for (int index = Statistics.GetCount(); index < offset; index++)
			Statistics.AddItem(0, 0);
		for (int dimension = 0; dimension < Engine.GetDimensions().GetCount(); dimension++)
		{
			node=Engine.GetDimensions()[dimension];
			Statistics.AddItem(0, 0).CopyFrom(node);
		}
	}
	/// <summary>
	/// Links the column copies placed in each row slot into a list in ascending copy order.
	/// slotFirstColumn holds the head, nextColumn the next copy, and lastColumn tracks each tail so
	/// every append is direct. Example: ColumnSlots [3,-1,3] give slotFirstColumn[3] = 0 and
	/// nextColumn[0] = 2.
	/// </summary>
	private void BuildColumnChains()
	{
		int index;
		IndexCollection lastColumn = new IndexCollection();
		this.slotFirstColumn.SetCount(this.SlotSources.GetCount());
		lastColumn.SetCount(this.slotFirstColumn.GetCount());
		index = 0;
		while (index < this.slotFirstColumn.GetCount())
		{
			this.slotFirstColumn[index] = -1;
			lastColumn[index] = -1;
			index++;
		}
		this.nextColumn.SetCount(this.SlotColumns.GetCount());
		index = 0;
		while (index < this.nextColumn.GetCount())
		{
			this.nextColumn[index] = -1;
			index++;
		}
		index = 0;
		while (index < this.nextColumn.GetCount())
		{
			int slot = this.ColumnSlots[index];
			if (slot != -1)
			{
				if (this.slotFirstColumn[slot] != -1)
					this.nextColumn[lastColumn[slot]] = index;
				else
					this.slotFirstColumn[slot] = index;
				lastColumn[slot] = index;
			}
			index++;
		}
	}
	/// <summary>
	/// Snapshots the config before the group loop so each group can start from the same settings.
	/// </summary>
	private void SaveSettings()
	{
		this.savedSettings[0] = this.Engine.GetConfig().GetOffset();
		this.savedSettings[1] = this.Engine.GetConfig().GetScaleFactor();
		this.savedSettings[2] = this.Engine.GetConfig().IsAutoScale()?1:0;
		this.savedSettings[3] = 0;
		this.savedSettings[4] = this.Engine.GetConfig().GetMarginLeft();
		this.savedSettings[5] = this.Engine.GetConfig().GetMarginRight();
		this.savedSettings[6] = this.Engine.GetConfig().GetBarWidth();
		this.savedSettings[10] = this.Engine.GetConfig().GetSelectedIndex();
		this.savedSettings[7] = this.Engine.GetConfig().GetLabelOffset();
		this.savedSettings[8] = this.Engine.GetConfig().IsLocked() ? 1 : 0;
		this.savedSettings[9] = this.Engine.GetConfig().IsSelectable()?1 : 0;
		this.savedSettings[11] = this.Engine.GetConfig().IsFrozen()? 1 : 0;
		this.savedSettings[12] = this.Engine.GetConfig().GetStartOffset();
		this.savedSettings[13] = this.Engine.GetConfig().GetLineWidth();
		this.savedSettings[14] = this.Engine.GetConfig().GetPageIndex();
		this.savedSettings[15] = this.Engine.GetConfig().IsReadOnly()?1 : 0;
	}
	/// <summary>
	/// Called before every group, because Solve changes LabelOffset and AutoScale per group.
	/// Besides the saved values it always sets Linear alignment and mode 11, and it picks a Fixed
	/// legend position when the scale factor is positive and Free otherwise.
	/// </summary>
	private void RestoreSettings()
	{
		this.Engine.GetConfig().SetOffset(this.savedSettings[0]);
		this.Engine.GetConfig().SetScaleFactor(this.savedSettings[1]);
		if (this.Engine.GetConfig().GetScaleFactor() > 0.0)
			this.Engine.GetConfig().SetLegendPosition(BoundMode.Fixed);
		else
			this.Engine.GetConfig().SetLegendPosition(BoundMode.Free);
		this.Engine.GetConfig().SetAutoScale(this.savedSettings[2] == 1.0);
		this.Engine.GetConfig().SetMarginLeft(this.savedSettings[4]);
		this.Engine.GetConfig().SetMarginRight(this.savedSettings[5]);
		this.Engine.GetConfig().SetBarWidth(this.savedSettings[6]);
		this.Engine.GetConfig().SetAlignment(ChartKind.Linear);
		this.Engine.GetConfig().SetMode(11);
		this.Engine.GetConfig().SetSelectedIndex((int)this.savedSettings[10]);
		this.Engine.GetConfig().SetLabelOffset(this.savedSettings[7]);
		this.Engine.GetConfig().SetLocked(this.savedSettings[8] == 1.0);
		this.Engine.GetConfig().SetSelectable(this.savedSettings[9] == 1.0);
		this.Engine.GetConfig().SetFrozen(this.savedSettings[11] == 1.0);
		this.Engine.GetConfig().SetStartOffset((int)this.savedSettings[12]);
		this.Engine.GetConfig().SetLineWidth(this.savedSettings[13]);
		this.Engine.GetConfig().SetPageIndex((int)this.savedSettings[14]);
		this.Engine.GetConfig().SetReadOnly(this.savedSettings[15] == 1.0);
	}
	/// <summary>
	/// Engine callback that reports whether CalcAborted has been set; Solve clears the flag at the
	/// start.
	/// </summary>
	private void ReportCalcState(ref bool aborted)
	{
		aborted = this.CalcAborted;
	}
	/// <summary>
	/// Returns an empty string on success, or the first error met, in which case the result arrays
	/// may be only partly filled. Run this before any of the query methods below.
	/// </summary>
	public string Solve()
	{
		string error = PrepareData();
		if (error != String.Empty)
			return error;
		int groupStart = 0;
		int row = 0;
		this.CalcAborted = false;
		this.ResetResults();
        Engine.CalcStateCallback = this.ReportCalcState;
        this.SaveSettings();
		int offset;
        bool empty;
        // Read before the loop, because kind-1 groups turn AutoScale off on the shared config.
        bool requireAll = this.Engine.GetConfig().IsAutoScale();
        while (row < RowValues.GetCount())
        {
            Engine.Reset();
            RestoreSettings();
            groupStart = row;
            // The group's key is taken from its first row, which AddRowGroup then consumes, so
            // each pass moves row forward.
            this.currentKind = this.RowKinds[row];
            this.currentTarget = this.RowTargets[row];
            this.currentName = this.RowNames[row];
			error = AddRowGroup(ref row);
            if (error != String.Empty)
                return error;
			error = AddColumnGroup(out empty);
            if (error != String.Empty)
                return error;
            // A group with no column copies to place is not executed, and its slots keep their
            // reset values.
            if (!empty)
            {
				// A negative label offset is replaced by the group's target when that target is
				// positive.
				if (this.Engine.GetConfig().GetLabelOffset() < 0 && this.currentTarget > 0)
					this.Engine.GetConfig().SetLabelOffset(this.currentTarget);
				if (this.currentKind == 1)
					this.Engine.GetConfig().SetAutoScale(false);
                error = this.Engine.Execute(true);
                if (error != string.Empty)
                {
                    return error;
                }                
				// The offset is computed from the rows before the group's first row, which matches
				// the layout AllocateSlots reserved.
				offset = GetSlotOffset(groupStart);
				CollectResults(offset);
            }
        }
        // When AutoScale was on at the start, returns an error if the summed engine node counts
        // fall short of the number of column copies.
        if (requireAll && this.SlotColumns.GetCount() > this.AccumulatedSteps)
            return StringResolver.Resolve(-605688965);
        BuildColumnChains();
        return error;
    }
	/// <summary>
	/// Fills chain with the column copies placed in slot by following the links from
	/// BuildColumnChains, then reorders them by ColumnScores.
	/// </summary>
	public void GetSlotChain(int slot, IndexCollection chain)
	{
		chain.SetCount(0);
		int column = this.slotFirstColumn[slot];
		while (column != -1)
		{
			chain.Add(column);
			column = this.nextColumn[column];
		}
		this.ColumnScores.SortIndirectSwap(chain, true);
	}
	/// <summary>
	/// Copies the slot's ranges out of the shared arrays; a slot without ranges yields empty lists,
	/// because the loop does not run and its -1 offset is never read.
	/// </summary>
	public void GetCutPositions(int slot, DoubleSortableList starts, DoubleSortableList ends)
	{
		starts.SetCount(this.slotPartCounts[slot]);
		ends.SetCount(starts.GetCount());
		int first = this.slotPartOffsets[slot];
		for (int index = 0; index < starts.GetCount(); index++)
		{
			starts[index] = this.partStarts[first + index];
			ends[index] = this.partEnds[first + index];
		}
	}
	public string[] ToStringArray(System.Collections.Generic.List<string> list)
	{
		if (list != null)
		{
			string[] result = new string[list.Count];
			for (int index = 0; index < list.Count; index++)
				result[index] = list[index];
			return result;
		}
		return null;
	}
	/// <summary>
	/// A null array gives an empty list rather than null.
	/// </summary>
	public System.Collections.Generic.List<string> ToList(string[] items)
	{
		if (items != null)
			return new System.Collections.Generic.List<string>(items);
		return new System.Collections.Generic.List<string>();
	}
	/// <summary>
	/// Inverts the -2 - index encoding from CollectSlots, so -2 maps to 0 and -3 to 1.
	/// </summary>
	public IndexCollection DecodeGroup(int source)
	{
		source = -2 - source;
		return this.slotGroups[source];
	}
	/// <summary>
	/// A single-row slot returns its entry's label, and a group slot joins its members' labels with
	/// ", ". The slot's source must already be set, because -1 would be used directly as an index.
	/// </summary>
	public string GetSlotName(int slot)
	{
		int source = this.SlotSources[slot];
		if (source < -1)
		{
			IndexCollection members = DecodeGroup(source);
			string name = string.Empty;
			for (int index = 0; index < members.GetCount(); index++)
			{
				source = members[index];
				name = string.Format("{0}{1}{2}", name, string.IsNullOrEmpty(name) ? string.Empty : ", ", this.RowLabels[source]);
			}
			return name;
		}
		else
			return this.RowLabels[source];
	}
	/// <summary>
	/// A group slot sums RowBases over its members; a single slot returns its entry's own value.
	/// </summary>
	public double GetSlotValue(int slot)
	{
		int source = this.SlotSources[slot];
		if (source < -1)
		{
			IndexCollection members = DecodeGroup(source);
			double sum = 0;
			for (int index = 0; index < members.GetCount(); index++)
			{
				source = members[index];
				sum += this.RowBases[source];
			}
			return sum;
		}
		else
			return this.RowBases[source];
	}
	/// <summary>
	/// Same shape as GetSlotValue, summing RowValues instead.
	/// </summary>
	public double GetSlotWeight(int slot)
	{
		int source = this.SlotSources[slot];
		if (source < -1)
		{
			IndexCollection members = DecodeGroup(source);
			double sum = 0;
			for (int index = 0; index < members.GetCount(); index++)
			{
				source = members[index];
				sum += this.RowValues[source];
			}
			return sum;
		}
		else
			return this.RowValues[source];
	}
	/// <summary>
	/// Group members come from one engine run, whose rows all matched one target, so the first
	/// member's target stands for the group.
	/// </summary>
	public double GetBarWidth(int slot)
	{
		int source = this.SlotSources[slot];
		if (source < -1)
		{
			IndexCollection members = DecodeGroup(source);
			return this.RowTargets[members[0]];
		}
		else
			return this.RowTargets[source];
	}
	public string GetBarComment(int slot)
	{
		int source = this.SlotSources[slot];
		if (source < -1)
		{
			IndexCollection members = DecodeGroup(source);
			return this.RowNames[members[0]];
		}
		else
			return this.RowNames[source];
	}
	/// <summary>
	/// One sort key per entry; Order keeps the entry's original index so the sorted list can be
	/// turned into a permutation.
	/// </summary>
	private struct JoinParams
	{
		public double Value;
		public string Name;
		public string Label;
		public int Order;
		public int Kind;
		public JoinParams(double value, string name, string label, int kind, int order)
		{
			Value = value;
			Name = name;
			Label = label;
			Kind = kind;
			Order = order;
		}
	}
	/// <summary>
	/// Orders entries by kind descending, then value ascending, then name, then label, using
	/// culture-sensitive string comparison.
	/// </summary>
	private sealed class JoinComparer : System.Collections.Generic.IComparer<JoinParams>
	{
		public int Compare(JoinParams first, JoinParams second)
		{
			// The reversed operands put higher kinds first, so kind-1 rows come before kind-0
			// rows.
			int result = second.Kind - first.Kind;
			if (result == 0)
			{
				// Math.Sign keeps a small difference such as 0.4 from becoming 0, which a cast to
				// int would produce.
				result = System.Math.Sign(first.Value - second.Value);
				if (result == 0)
				{
					result = string.Compare(first.Name, second.Name);
					if (result == 0)
						result = string.Compare(first.Label, second.Label);
				}
			}
			return result;
		}
	}
}
