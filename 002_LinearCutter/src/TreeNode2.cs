/*
 * A layout item used as a tree node that carries a weight, a depth, a label, a group id, a string
 * tag and a list of child nodes. The constructor places the item at 0,0 with the given size.
 * CreateInstance returns an empty node, and CopyFrom fills a node from another TreeNode2.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class TreeNode2 : LayoutItem
{
    private double weight;

    private int depth;

    public List<TreeNode2> Children;

    private string label = string.Empty;

    /// <summary>
    /// -1 until SetGroupId is called. CopyFrom does not copy it.
    /// </summary>
    private int groupId = -1;

    private string tag = string.Empty;

    public TreeNode2(double width, double height, int depthValue, string tagText) : base(0, 0, width, height)
    {
        SetDepth(depthValue);
        tag = tagText;
    }

    // new node

    public override LayoutItem CreateInstance()
    {
        return new TreeNode2(0, 0, 0, string.Empty);
    }

    // copies

    public override void CopyFrom(LayoutItem source)
    {
        // Reset clears size, depth and tag before the base copy. Label, weight, depth and tag are
        // set again below, while group id and Children keep their previous values.
        Reset();
        base.CopyFrom(source);
        SetMovable(source.IsMovable());
        // Source must be a TreeNode2, otherwise this cast throws InvalidCastException.
        TreeNode2 other = (TreeNode2)source;
        SetLabel(other.GetLabel());
        SetWeight(other.GetWeight());
        SetDepth(other.GetDepth());
        tag = other.GetTag2();
    }

    // clears size, depth and tag

    public void Reset()
    {
        // Label, weight, group id and Children are left unchanged.
        SetWidth(0);
        SetHeight(0);
        SetDepth(0);
        tag = string.Empty;
    }

    public void AddShape(double x, double y, double width, double height)
    {
        // Uses the five-argument overload with movable set to true.
        AddShape(x, y, width, height, true);
    }

    public void AddShape(double x, double y, double width, double height, bool movable)
    {
        LayoutItem item = new LayoutItem(x, y, width, height);
        item.SetMovable(movable);
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public double GetWeight()
    {
        return weight;
    }

    public void SetWeight(double value)
    {
        weight = value;
    }

    public int GetGroupId()
    {
        return groupId;
    }

    public void SetGroupId(int value)
    {
        groupId = value;
    }

    public int GetDepth()
    {
        return depth;
    }

    public void SetDepth(int value)
    {
        depth = value;
    }

    public string GetTag2()
    {
        return tag;
    }

    public void SetTag(string value)
    {
        tag = value;
    }
}
