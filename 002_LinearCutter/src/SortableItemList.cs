/*
 * A layout item that holds a list of TreeNode items and grows its own width and height to the
 * largest coordinates added. It tracks one selected index and copies the selected item's values
 * into itself when one is chosen. Several comparers order the list by depth, area, width or weight
 * per area, and totals and counts are taken either over all items or only over movable ones.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 矩形元素
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SortableItemList : LayoutItem
{
    private int limitedRow = -1;
    private ItemList items = new ItemList();

    /// <summary>
    /// Both arguments are ignored; the base always starts at zero.
    /// </summary>
    public SortableItemList(double d1, double d2)
        : base(0, 0, 0, 0)
    {
    }
    public override LayoutItem CreateInstance()
    {
        return new SortableItemList(0, 0);
    }
    public void AppendAll(SortableItemList other)
    {
        // Existing items are cleared first, so this replaces the contents. The copies are added at
        // 0,0, so this item's own width and height stay 0.
        ClearAll();
        for (int i = 0; i < other.GetCount(); i++)
        {
            var item = other[i];
            AddItem(0, 0).CopyFrom(item);
        }
    }
    public void ResetItems()
    {
        for (int i = 0; i < items.GetCount(); i++)
        {
            TreeNode2 item = this[i];
            item.SetMovable(false);
            item.SetLabel(string.Empty);
            item.SetWeight(0);
        }
    }
    public void ClearItems()
    {
        items.RemoveNulls();
    }
    public bool SelectFirstSelected()
    {
        for (int i = 0; i < items.GetCount(); i++)
        {
            if (this[i].IsMovable())
            {
                SelectItem(i);
                return true;
            }
        }
        return false;
    }
    public bool SelectNextSelected()
    {
        // With no selection the index is -1, so the search starts at the first item.
        for (int i = GetSelectedIndex() + 1; i < items.GetCount(); i++)
        {
            if (this[i].IsMovable())
            {
                SelectItem(i);
                return true;
            }
        }
        return false;
    }
    public void ClearAll()
    {
        // Selection and size return to their empty state along with the list.
        limitedRow = -1;
        items.ClearItems();
        SetWidth(0);
        SetHeight(0);
    }
    public TreeNode2 AddItem(double x, double y)
    {
        // The default label is the count before insertion, so the first item is labelled "0"; it
        // is not movable and its direction is 0.
        return AddItem(x, y, false, 0, items.GetCount().ToString());
    }
    public TreeNode2 AddItem(double x, double y, bool isFixed_v, int cutterDir, string flowName)
    {
        TreeNode2 line = new TreeNode2(x, y, cutterDir, flowName);
        // isFixed_v sets the movable flag, which the selection and total methods test.
        line.SetMovable(isFixed_v);
        items.AddItem(line);
        if (GetWidth() < x)
            SetWidth(x);
        if (GetHeight() < y)
            SetHeight(y);
        return line;
    }
    public void SetSortOrder(bool desc)
    {
        items.SortByWidth(desc);
    }
    public void SortByArea(bool desc)
    {
        items.SortWith(new AreaComparer(desc));
    }
    public void SortByMagnitude(bool desc)
    {
        items.SortWith(new MagnitudeComparer(desc));
    }
    public void SortByWeight()
    {
        items.SortWith(new WeightComparer());
    }
    /// <summary>
    /// The container turns first, then each item in turn.
    /// </summary>
    public override void Rotate()
    {
        base.Rotate();
        for (int i = 0; i < items.GetCount(); i++)
        {
            items[i].Rotate();
        }
    }
    /// <summary>
    /// 获取宽度最大项的序号
    /// </summary>
    /// <param name="onlyFixed_v">仅搜索选中项</param>
    public int FindLargestIndex(bool onlyFixed_v)
    {
        TreeNode2 line;
        double maxWid = 0;
        int maxRow = -1;
        for (int i = 0; i < items.GetCount(); i++)
        {
            line = this[i];
            // Width is compared with >, so ties keep the first item, items of width 0 or less
            // never win, and -1 means no match.
            if (line.IsMovable() || !onlyFixed_v)
            {
                if (line.GetWidth() > maxWid)
                {
                    maxWid = line.GetWidth();
                    maxRow = i;
                }
            }
        }
        return maxRow;
    }
    public int GetSelectedIndex()
    {
        return limitedRow;
    }
    public void SelectItem(int aK)
    {
        // There is no range check here, and the item's values are copied into this container.
        limitedRow = aK;
        CopyFrom(items[limitedRow]);
    }
    public TreeNode2 this[int indexOpr]
    {
        get
        {
            return (TreeNode2)items[indexOpr];
        }
        set
        {
            items[indexOpr] = value;
        }
    }
    /// <summary>
    /// 总面积
    /// </summary>
    public double TotalExtent()
    {
        double total = 0;
        for (int i = 0; i < items.GetCount(); i++)
        {
            total += items[i].GetArea();
        }
        return total;
    }
    /// <summary>
    /// 选中项的总权重
    /// </summary>
    public double TotalSelectedWeight()
    {
        double total = 0;
        for (int i = 0; i < GetCount(); i++)
        {
            TreeNode2 item = (TreeNode2)items[i];
            if (item.IsMovable())
                total += item.GetWeight();
        }
        return total;
    }
    /// <summary>
    /// 总数量
    /// </summary>
    public int GetCount()
    {
        return items.GetCount();
    }
    /// <summary>
    /// 选中项的数量
    /// </summary>
    public int CountSelected()
    {
        int count = 0;
        for (int i = 0; i < GetCount(); i++)
        {
            if (items[i].IsMovable())
                count++;
        }
        return count;
    }

    private sealed class AreaComparer : IComparer<LayoutItem>
    {
        public bool descending;

        public AreaComparer(bool descending)
        {
            this.descending = descending;
        }

        public int Compare(LayoutItem x, LayoutItem y)
        {
            TreeNode2 a = (TreeNode2)x;
            TreeNode2 b = (TreeNode2)y;
            // Deeper items sort first, then larger area, then larger width. A true flag reverses
            // all three keys together.
            int result = b.GetDepth() - a.GetDepth();
            if (result == 0)
            {
                double areaA = a.GetWidth() * a.GetHeight();
                double areaB = b.GetWidth() * b.GetHeight();
                result = Math.Sign(areaB - areaA);
                if (result == 0)
                    result = Math.Sign(b.GetWidth() - a.GetWidth());
            }
            if (descending)
                result = -result;
            return result;
        }
    }

    private sealed class WeightComparer : IComparer<LayoutItem>
    {
        public WeightComparer()
        {
        }

        public int Compare(LayoutItem x, LayoutItem y)
        {
            TreeNode2 a = (TreeNode2)x;
            TreeNode2 b = (TreeNode2)y;
            int result = b.GetDepth() - a.GetDepth();
            if (result == 0)
            {
                // After depth, items sort by weight per unit area, highest first, with labels
                // compared in reverse as the last tie-break.
                double ratioA = a.GetWeight() / a.GetArea();
                double ratioB = b.GetWeight() / b.GetArea();
                result = Math.Sign(ratioB - ratioA);
                if (result == 0)
                    result = b.GetLabel().CompareTo(a.GetLabel());
            }
            return result;
        }
    }

    private sealed class MagnitudeComparer : IComparer<LayoutItem>
    {
        public bool descending;

        public MagnitudeComparer(bool descending)
        {
            this.descending = descending;
        }

        public int Compare(LayoutItem x, LayoutItem y)
        {
            int result;
            TreeNode2 a = (TreeNode2)x;
            TreeNode2 b = (TreeNode2)y;
            // Area is the first key here and depth only the last, the reverse of AreaComparer.
            double areaA = a.GetWidth() * a.GetHeight();
            double areaB = b.GetWidth() * b.GetHeight();
            result = Math.Sign(areaB - areaA);
            if (result == 0)
            {
                result = Math.Sign(b.GetWidth() - a.GetWidth());
                if (result == 0)
                    result = b.GetDepth() - a.GetDepth();
            }
            if (descending)
                result = -result;
            return result;
        }
    }
}
