/*
 * Holds a plain rectangle value and an abstract base for solvers that work over an array of
 * rotatable items. Run first scans the items into runs of consecutive unmarked items of equal
 * width and height, recording each run in parallel index lists, then hands over to the subclass's
 * BuildResult. A per-item mark array records which items the current pass has taken: an entry
 * equal to the positive current mark means taken, zero or a negative value means free. Reset sizes
 * that array to the item count, so it has to run before SetMark, ClearMarks or IsFree.
 */
#pragma warning disable 1591
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public struct LayoutBox
{
    public int X;
    public int Y;
    public int Width;
    public int Height;

    // Constructor
    public LayoutBox(int x, int y, int width, int height)
    {
        this.X = x;
        this.Y = y;
        this.Width = width;
        this.Height = height;
    }

    public int Right()
    {
        return X + Width;
    }
    public int Bottom()
    {
        return Y + Height;
    }
}

/// <summary>
/// Base for solvers that split the items into groups, items of equal
/// size are collected together before solving
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public abstract class PartitionSolver : ThrottledUpdater
{
    // Data
    protected bool changed;
    public RotatableRect[] Items;

    public int StartIndex;
    public int EndIndex;
    public int SpanCount;

    /// <summary>
    /// Positive stamp written by SetMark; Reset starts it at 1, and its negation is what
    /// SetMark(false) and ClearMarks store to release an entry.
    /// </summary>
    protected int currentMark;

    public bool ReverseOrder;

    public ItemEvaluator Settings;

    protected List<IndexCollection> groups;

    protected abstract bool BuildResult();

    // marks
    protected IndexCollection marks = new IndexCollection();
    protected IndexCollection rowKeys = new IndexCollection();
    protected IndexCollection colKeys = new IndexCollection();
    protected IndexCollection groupIndexes = new IndexCollection();
    protected IndexCollection groupSizes = new IndexCollection();
    protected IndexCollection groupCounts = new IndexCollection();

    protected void ResetList(IndexCollection list)
    {
        list.EnsureCapacity(Items.Length);
        list.SetCount(0);
    }

    /// <summary>
    /// Collects runs of unmarked items of equal width and height
    /// </summary>
    protected virtual void BuildGroups()
    {
        ResetList(rowKeys);
        ResetList(colKeys);
        ResetList(groupIndexes);
        ResetList(groupSizes);
        ResetList(groupCounts);

        int count = 0;
        int activeCount = 0;
        int width = 0;
        int height = 0;
        int last;

        for (int i = 0; i < Items.Length; i++)
        {
            RotatableRect item = Items[i];
            if (!item.IsMarked)
            {
                // A new run starts whenever the size differs from the previous unmarked item, so
                // equal items separated by a different size end up in separate runs.
                if (item.Width != width || item.Height != height)
                {
                    if (width > 0)
                    {
                        groupSizes.Add(count);
                        groupCounts.Add(count);
                        // A run with active items gets a second entry: its start is stored as
                        // -(start+1), so start 4 becomes -5 and start 0 becomes -1, and its keys
                        // are the run's width and height swapped. last is taken before the
                        // appends, and Add only appends, so rowKeys[last] still holds the original
                        // width when it is copied. groupSizes receives both the full and the
                        // active count, while groupCounts receives only the full count.
                        if (activeCount > 0)
                        {
                            groupSizes.Add(activeCount);
                            last = groupIndexes.GetCount() - 1;
                            groupIndexes.Add(-groupIndexes[last] - 1);
                            rowKeys.Add(colKeys[last]);
                            colKeys.Add(rowKeys[last]);
                        }
                    }
                    activeCount = 0;
                    count = 0;
                    width = item.Width;
                    height = item.Height;
                    groupIndexes.Add(i);
                    rowKeys.Add(width);
                    colKeys.Add(height);
                }
                count++;
                if (item.IsActive())
                {
                    activeCount++;
                }
            }
        }

        // The last run is closed after the loop in the same way; this also runs when no unmarked
        // item was seen, which leaves a lone 0 in groupSizes and groupCounts.
        groupSizes.Add(count);
        groupCounts.Add(count);
        if (activeCount > 0)
        {
            groupSizes.Add(activeCount);
            last = groupIndexes.GetCount() - 1;
            groupIndexes.Add(-groupIndexes[last] - 1);
            rowKeys.Add(colKeys[last]);
            colKeys.Add(rowKeys[last]);
        }
    }

    private int CountFree()
    {
        int count = 0;
        for (int i = 0; i < Items.Length; i++)
        {
            if (IsFree(i))
            {
                count++;
            }
        }
        return count;
    }

    public void SetMark(int index, bool on)
    {
        if (on)
        {
            marks[index] = currentMark;
            return;
        }
        marks[index] = -currentMark;
    }

    protected void ClearMarks(int mark)
    {
        for (int i = 0; i < marks.GetCount(); i++)
        {
            if (marks[i] == mark)
            {
                marks[i] = -mark;
            }
        }
    }

    protected void ClearMarks()
    {
        ClearMarks(currentMark);
    }

    public void Reset()
    {
        marks.SetCount(Items.Length);
        for (int i = 0; i < marks.GetCount(); i++)
        {
            marks[i] = 0;
        }
        currentMark = 1;
    }

    /// <summary>
    /// An item flagged as marked on the item itself is never free, whatever the mark array holds.
    /// </summary>
    public bool IsFree(int index)
    {
        if (Items[index].IsMarked)
        {
            return false;
        }
        return marks[index] <= 0;
    }

    public bool Run()
    {
        BuildGroups();
        return BuildResult();
    }

    public List<IndexCollection> GetGroups()
    {
        return groups;
    }

    public int GetFreeCount()
    {
        return CountFree();
    }
}
