/*
 * Converts each item's rectangle into cells of a square grid of size step and, sheet by sheet,
 * derives the outline lines each locked item needs: the spans of its top and left borders that do
 * not abut an item marked earlier, plus optional bottom and right borders. The constructor builds
 * one SegmentInfo per item, then BuildProfile walks the items of one sheet and calls TraceEdges
 * before MarkCurrent for each, so an item is only compared with items earlier in the list.
 * columnTops, columnRows and current are the state those helpers share. Evaluate, Process and
 * Configure then expose the result per item as numbered lines in shifted, clamped coordinates.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class BandedProfile : ColumnBase
{
    /// <summary>
    /// For each grid column, the last row of the most recently marked item covering it, or -1 if
    /// none; TraceTopEdges treats a column whose value is exactly the row above an item as touching
    /// that item.
    /// </summary>
    private int[] columnTops;
    /// <summary>
    /// Per column, a lazily created bit per row, set by MarkCurrent only for items whose last
    /// column is that column; TraceLeftEdges reads the column just left of an item.
    /// </summary>
    private BitArray[] columnRows;
    private SegmentInfo[] segments;
    private double gridStep;
    private int rowCount;
    /// <summary>
    /// The item being traced or marked; the private helpers work on this field instead of a
    /// parameter, so it must be set before they are called.
    /// </summary>
    private SegmentInfo current;
    private int columnCount;
    private double offset;
    private double shiftX;
    private double shiftY;

    public BandedProfile(ItemList items, SortableItemList sheets, double width, double height, double step) : base(items)
    {
        this.gridStep = step;
        this.segments = new SegmentInfo[this.itemSource.GetCount()];
        for (int i = 0; i < this.itemSource.GetCount(); i++)
        {
            this.segments[i] = new SegmentInfo(this.gridStep, (LabeledArc) this.itemSource[i]);
        }
        // With selected sheets, each movable sheet gets its own profile sized from the sheet list;
        // otherwise one profile for sheet id 0 uses the given width and height.
        if (sheets.CountSelected() > 0)
        {
            this.BuildSheetProfiles(sheets);
        }
        else
        {
            this.BuildProfile(0, width, height);
        }
    }

    private void FillColumnTops(int value)
    {
        for (int i = 0; i < this.columnTops.Length; i++)
        {
            this.columnTops[i] = value;
        }
    }

    private void ClearRows()
    {
        for (int i = 0; i < this.columnRows.Length; i++)
        {
            this.columnRows[i] = null;
        }
    }

    /// <summary>
    /// Allocation waits until a column is first used, and the size is the rowCount at that moment,
    /// which is why ClearRows must run whenever rowCount changes.
    /// </summary>
    private BitArray GetRows(int column)
    {
        if (this.columnRows[column] == null)
        {
            this.columnRows[column] = new BitArray(this.rowCount);
        }
        return this.columnRows[column];
    }

    /// <summary>
    /// Records the current item as placed. hasLeftGap is true when the item stops above the last
    /// grid row and hasRightGap when it stops left of the last column; Process later emits a bottom
    /// or right border only for these. Every covered column's top becomes lastRow, but row bits are
    /// set only in lastColumn.
    /// </summary>
    private void MarkCurrent()
    {
        this.current.hasLeftGap = this.current.lastRow < (this.rowCount - 1);
        this.current.hasRightGap = this.current.lastColumn < (this.columnCount - 1);
        for (int i = this.current.firstColumn; i <= this.current.lastColumn; i++)
        {
            this.columnTops[i] = this.current.lastRow;
        }
        BitArray array = this.GetRows(this.current.lastColumn);
        for (int j = this.current.firstRow; j <= this.current.lastRow; j++)
        {
            array[j] = true;
        }
    }

    private void AddHorizontalEdge(int fromColumn, int toColumn)
    {
        this.current.xPoints.Add(fromColumn);
        this.current.yPoints.Add(this.current.firstRow);
        this.current.xPoints.Add(toColumn);
        this.current.yPoints.Add(this.current.firstRow);
    }

    private void AddVerticalEdge(int fromRow, int toRow)
    {
        this.current.xPoints.Add(this.current.firstColumn);
        this.current.yPoints.Add(fromRow);
        this.current.xPoints.Add(this.current.firstColumn);
        this.current.yPoints.Add(toRow);
    }

    /// <summary>
    /// Walks the item's columns right to left, cutting its top border at row firstRow into spans
    /// that skip columns whose top is the row directly above. Example: columns 0 to 3 where only
    /// column 3 is touched: end drops to 2, start runs down to -1, giving one edge from x 3 to x 0.
    /// Endpoints are cell boundaries, hence the plus one, and spans run right to left.
    /// </summary>
    private void TraceTopEdges()
    {
        int end = this.current.lastColumn;
        int start = end;
        for (int i = this.current.lastColumn; i >= this.current.firstColumn; i--)
        {
            if (this.columnTops[i] == (this.current.firstRow - 1))
            {
                if (start < end)
                {
                    this.AddHorizontalEdge(end + 1, start + 1);
                }
                end = i - 1;
                continue;
            }
            start = i - 1;
        }
        if (start < end)
        {
            this.AddHorizontalEdge(end + 1, start + 1);
        }
    }

    /// <summary>
    /// Same idea down the left border at column firstColumn: runs of rows not set in the left
    /// neighbour's row bits become vertical edges from start to end, both boundary rows.
    /// </summary>
    private void TraceLeftEdges()
    {
        int start = this.current.firstRow;
        int end = start;
        BitArray array = this.GetRows(this.current.firstColumn - 1);
        for (int i = this.current.firstRow; i <= this.current.lastRow; i++)
        {
            if (array[i])
            {
                if (end > start)
                {
                    this.AddVerticalEdge(start, end);
                }
                start = end = i + 1;
                continue;
            }
            end = i + 1;
        }
        if (end > start)
        {
            this.AddVerticalEdge(start, end);
        }
    }

    private void TraceEdges()
    {
        // Items on the top row or left column get no traced edges on that side, which also keeps
        // GetRows from being called with -1.
        if (this.current.firstRow > 0)
        {
            this.TraceTopEdges();
        }
        if (this.current.firstColumn > 0)
        {
            this.TraceLeftEdges();
        }
    }

    /// <summary>
    /// Each call starts a fresh grid, so items of one sheet never see marks left by another sheet.
    /// </summary>
    private void BuildProfile(int sheetIndex, double width, double height)
    {
        this.rowCount = (int) System.Math.Round((double) (height / this.gridStep));
        this.columnCount = (int) System.Math.Round((double) (width / this.gridStep));
        this.columnTops = new int[this.columnCount];
        this.columnRows = new BitArray[this.columnCount];
        this.FillColumnTops(-1);
        this.ClearRows();
        for (int i = 0; i < this.itemSource.GetCount(); i++)
        {
            // Only locked items on this sheet are traced and marked; all others keep no edges and
            // both gap flags at their initial true.
            if (((LabeledArc) this.itemSource[i]).IsLocked2())
            {
                this.current = this.segments[i];
                if (this.current.id == sheetIndex)
                {
                    // TraceEdges must run before MarkCurrent; marking first would make the item
                    // abut itself.
                    this.TraceEdges();
                    this.MarkCurrent();
                }
            }
        }
    }

    private void BuildSheetProfiles(SortableItemList sheets)
    {
        for (int i = 0; i < sheets.GetCount(); i++)
        {
            // The loop index is the sheet id compared with SegmentInfo.id, and SelectItem(i) is
            // called just before the width and height are read.
            if (sheets[i].IsMovable())
            {
                sheets.SelectItem(i);
                this.BuildProfile(i, sheets.GetWidth(), sheets.GetHeight());
            }
        }
    }

    public override void Configure(double x, double y, double width)
    {
        // Both coordinates are later shifted by minus half this width, not only X.
        this.offset = -width / 2.0;
        this.shiftX = x;
        this.shiftY = y;
    }

    public override string FormatValue(int index)
    {
        return this.segments[index].label;
    }

    public override int __n7f4cce105ccd5506cacfa4ce(int index)
    {
        return this.segments[index].id;
    }

    public override int Evaluate(int index)
    {
        // Number of lines: traced edges plus one for each gap flag still set.
        return this.segments[index].GetPointCount();
    }

    public override void Process(int index, int pointIndex, ref DoublePoint start, ref DoublePoint end)
    {
        this.segments[index].ComputeBounds(pointIndex, this.gridStep, this.offset, this.shiftX, this.shiftY, ref start, ref end);
    }

    private class SegmentInfo
    {
        public string label;
        public int id;
        public int firstColumn;
        public int firstRow;
        public int lastColumn;
        public int lastRow;
        public IndexCollection xPoints = new IndexCollection();
        public IndexCollection yPoints = new IndexCollection();
        public bool hasLeftGap = true;
        public bool hasRightGap = true;

        public SegmentInfo(double step, LabeledArc arc)
        {
            // Math.Round uses its default to-even midpoint rule. Example with step 10: X 10 and
            // width 30 give firstColumn 1 and lastColumn round(4) - 1 = 3; the last indices are
            // inclusive.
            this.firstColumn = (int) System.Math.Round((double) (arc.GetX() / step));
            this.firstRow = (int) System.Math.Round((double) (arc.GetY() / step));
            this.lastColumn = ((int) System.Math.Round((double) ((arc.GetX() + arc.GetWidth()) / step))) - 1;
            this.lastRow = ((int) System.Math.Round((double) ((arc.GetY() + arc.GetHeight()) / step))) - 1;
            this.id = arc.GetLabelIndex();
            this.label = arc.GetLabelText();
        }

        public int GetPointCount()
        {
            int count = this.xPoints.GetCount() / 2;
            if (this.hasLeftGap)
            {
                count++;
            }
            if (this.hasRightGap)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// pointIndex picks a line in fixed order: traced edges, then the bottom border if
        /// hasLeftGap, then the right border if hasRightGap. remaining is the count of traced
        /// entries left after this pair and is -2 at the first index past them. Example: 2 edges (4
        /// entries) with both flags give 4 lines; index 2 gives remaining -2 and the bottom border,
        /// index 3 gives -4 and the right border.
        /// </summary>
        public void ComputeBounds(int pointIndex, double step, double offset, double shiftX, double shiftY, ref DoublePoint start, ref DoublePoint end)
        {
            int position = pointIndex * 2;
            int remaining = this.xPoints.GetCount() - position - 2;
            if (remaining >= 0)
            {
                start.X = this.xPoints.Indices[position] * step;
                start.Y = this.yPoints.Indices[position] * step;
                end.X = this.xPoints.Indices[position + 1] * step;
                end.Y = this.yPoints.Indices[position + 1] * step;
            }
            else if (remaining < -2)
            {
                if (this.hasRightGap)
                {
                    start.X = (this.lastColumn + 1) * step;
                    start.Y = (this.lastRow + 1) * step;
                    end.X = (this.lastColumn + 1) * step;
                    end.Y = this.firstRow * step;
                }
                else
                {
                    throw new System.Exception(string.Format(StringResolver.Resolve(-605683913), pointIndex));
                }
            }
            else if (this.hasLeftGap)
            {
                start.X = this.firstColumn * step;
                start.Y = (this.lastRow + 1) * step;
                end.X = (this.lastColumn + 1) * step;
                end.Y = (this.lastRow + 1) * step;
            }
            else if (this.hasRightGap)
            {
                start.X = (this.lastColumn + 1) * step;
                start.Y = (this.lastRow + 1) * step;
                end.X = (this.lastColumn + 1) * step;
                end.Y = this.firstRow * step;
            }
            else
            {
                throw new System.Exception(string.Format(StringResolver.Resolve(-605683913), pointIndex));
            }
            // Grid values were scaled by step above; offset and shift are now added and negatives
            // clamped to 0. Example with step 10 and Configure(5, 5, 4): boundary 0 gives 0 - 2 +
            // 5 = 3.
            start.X += offset + shiftX;
            start.Y += offset + shiftY;
            end.X += offset + shiftX;
            end.Y += offset + shiftY;
            if (start.X < 0.0)
            {
                start.X = 0.0;
            }
            if (start.Y < 0.0)
            {
                start.Y = 0.0;
            }
            if (end.X < 0.0)
            {
                end.X = 0.0;
            }
            if (end.Y < 0.0)
            {
                end.Y = 0.0;
            }
        }
    }
}
