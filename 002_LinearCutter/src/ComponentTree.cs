/// <summary>
/// Measures a placement tree of TreeNode objects, in which GetRight reaches a node's first child
/// and GetLeft the next sibling. Non-terminal nodes read their sizes and angles from Nodes at
/// GetMagnitude(), and a negative sign swaps which dimension counts as the start value and which as
/// the end value. Terminal nodes are DualValueNode objects that carry both values directly.
/// NodeChain objects link trees through GetNext and GetBranch, and IsHorizontal on each chain
/// selects whether the start or the end dimension is summed. Items holds the chains that
/// TotalWeight and GetCountTotal read.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class ComponentTree
{
    private int primaryIndex;
    private int secondaryIndex;
    private int tertiaryIndex;
    private ItemEvaluator owner;
    public CutSequence Items;
    public RotatableRect[] Nodes;
    private int minimumDepth = int.MaxValue;

    public ComponentTree()
    {
    }

    /// <summary>
    /// Terminal nodes give their stored value. Otherwise a negative node gives Width and a positive
    /// one Height, the reverse of ComputeEndValue.
    /// </summary>
    public virtual int ComputeStartValue(TreeNode node)
    {
        if (node == null)
            return 0;
        if (node.IsTerminal())
            return ((DualValueNode)node).GetStoredValue();
        if (node.IsNegative())
            return Nodes[node.GetMagnitude()].Width;
        return Nodes[node.GetMagnitude()].Height;
    }

    /// <summary>
    /// A marked node reads ScaleY and an unmarked one ScaleX. A negative node gets the supplement,
    /// so ScaleY 60 on a marked negative node gives 120. Values near zero and terminal nodes give
    /// 0.
    /// </summary>
    public double GetFirstAngle(TreeNode node)
    {
        if (node == null)
            return 0;
        if (node.IsTerminal())
            return 0;
        int index = node.GetMagnitude();
        if (node.IsMarked)
        {
            if (!MathTools.IsNearZero(Nodes[index].ScaleY))
            {
                if (!node.IsNegative())
                    return Nodes[index].ScaleY;
                return 180.0 - Nodes[index].ScaleY;
            }
            return 0;
        }
        if (!MathTools.IsNearZero(Nodes[index].ScaleX))
        {
            if (!node.IsNegative())
                return Nodes[index].ScaleX;
            return 180.0 - Nodes[index].ScaleX;
        }
        return 0;
    }

    /// <summary>
    /// Mirrors GetFirstAngle with the two axes swapped: a marked node reads ScaleX and an unmarked
    /// one ScaleY.
    /// </summary>
    public double GetSecondAngle(TreeNode node)
    {
        if (node == null)
            return 0;
        if (node.IsTerminal())
            return 0;
        int index = node.GetMagnitude();
        if (node.IsMarked)
        {
            if (!MathTools.IsNearZero(Nodes[index].ScaleX))
            {
                if (!node.IsNegative())
                    return Nodes[index].ScaleX;
                return 180.0 - Nodes[index].ScaleX;
            }
            return 0;
        }
        if (!MathTools.IsNearZero(Nodes[index].ScaleY))
        {
            if (!node.IsNegative())
                return Nodes[index].ScaleY;
            return 180.0 - Nodes[index].ScaleY;
        }
        return 0;
    }

    /// <summary>
    /// Recurses along the sibling chain, so the recursion depth equals the chain's length.
    /// </summary>
    public int SumStartValuesChain(TreeNode node)
    {
        if (node == null)
            return 0;
        return ComputeStartValue(node) + SumStartValuesChain(node.GetLeft());
    }

    public virtual int ComputeEndValue(TreeNode node)
    {
        if (node == null)
            return 0;
        if (node.IsTerminal())
            return ((DualValueNode)node).GetValue2();
        if (node.IsNegative())
            return Nodes[node.GetMagnitude()].Height;
        return Nodes[node.GetMagnitude()].Width;
    }

    public int SumEndValuesChain(TreeNode node)
    {
        if (node == null)
            return 0;
        return ComputeEndValue(node) + SumEndValuesChain(node.GetLeft());
    }

    /// <summary>
    /// node must not be null; the loop visits only the direct children, through the first child and
    /// its siblings, not deeper levels.
    /// </summary>
    public int SumStartValuesOf(TreeNode node, bool includeChildren)
    {
        int total = ComputeStartValue(node);
        if (includeChildren)
        {
            for (node = node.GetRight(); node != null; node = node.GetLeft())
                total += ComputeStartValue(node);
        }
        return total;
    }

    /// <summary>
    /// The flag has the opposite sense from SumStartValuesOf: true here leaves the children out.
    /// </summary>
    public int SumEndValuesOf(TreeNode node, bool excludeChildren)
    {
        int total = ComputeEndValue(node);
        if (!excludeChildren)
        {
            for (node = node.GetRight(); node != null; node = node.GetLeft())
                total += ComputeEndValue(node);
        }
        return total;
    }

    /// <summary>
    /// A horizontal chain sums the root's end value and its children's. Otherwise the end values of
    /// the root and every sibling after it are summed.
    /// </summary>
    public int GetEndTotal(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (chain.IsHorizontal)
            return ComputeEndValue(chain.Root) + SumEndValuesChain(chain.Root.GetRight());
        return SumEndValuesChain(chain.Root);
    }

    /// <summary>
    /// A horizontal chain with a branch counts only the branch, skipping itself and its next chain.
    /// Without a branch it adds its own total to that of the next chain. A vertical chain adds its
    /// own total to its branch.
    /// </summary>
    public int GetEndTotalRecursive(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (chain.IsHorizontal)
        {
            if (chain.GetBranch() != null)
                return GetEndTotalRecursive(chain.GetBranch());
            return GetEndTotal(chain) + GetEndTotalRecursive(chain.GetNext());
        }
        return GetEndTotal(chain) + GetEndTotalRecursive(chain.GetBranch());
    }

    /// <summary>
    /// The orientation tests are the reverse of GetEndTotal: here a vertical chain sums the root's
    /// children.
    /// </summary>
    public int GetStartTotal(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (!chain.IsHorizontal)
            return ComputeStartValue(chain.Root) + SumStartValuesChain(chain.Root.GetRight());
        return SumStartValuesChain(chain.Root);
    }

    public int GetStartTotalRecursive(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (!chain.IsHorizontal)
        {
            if (chain.GetBranch() != null)
                return GetStartTotalRecursive(chain.GetBranch());
            return GetStartTotal(chain) + GetStartTotalRecursive(chain.GetNext());
        }
        return GetStartTotal(chain) + GetStartTotalRecursive(chain.GetBranch());
    }

    /// <summary>
    /// node must not be null. The method returns true as soon as the node or any descendant is
    /// terminal, and false for a non-terminal node with no children.
    /// </summary>
    public bool HasFlaggedDescendant(TreeNode node)
    {
        if (node.IsTerminal())
            return true;
        for (node = node.GetRight(); node != null; node = node.GetLeft())
        {
            if (HasFlaggedDescendant(node))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each terminal node adds the product of its two values, and all descendants are included.
    /// </summary>
    public double SumProducts(TreeNode node)
    {
        double total = 0;
        if (node == null)
            return total;
        if (node.IsTerminal())
        {
            DualValueNode leaf = (DualValueNode)node;
            total = leaf.GetStoredValue() * leaf.GetValue2();
        }
        for (node = node.GetRight(); node != null; node = node.GetLeft())
            total += SumProducts(node);
        return total;
    }

    public int CountFlagged(TreeNode node)
    {
        int count = 0;
        if (node == null)
            return count;
        if (node.IsTerminal())
            count++;
        for (node = node.GetRight(); node != null; node = node.GetLeft())
            count += CountFlagged(node);
        return count;
    }

    public double SumAreas(TreeNode node)
    {
        double total = 0;
        for (; node != null; node = node.GetLeft())
            total += SumProducts(node);
        return total;
    }

    public int CountFlaggedChain(TreeNode node)
    {
        int count = 0;
        for (; node != null; node = node.GetLeft())
            count += CountFlagged(node);
        return count;
    }

    /// <summary>
    /// node must not be null; only non-terminal nodes add their Nodes area, so terminal nodes count
    /// 0.
    /// </summary>
    public double SumWeights(TreeNode node)
    {
        double total = 0;
        if (!node.IsTerminal())
            total = Nodes[node.GetMagnitude()].Area();
        for (node = node.GetRight(); node != null; node = node.GetLeft())
            total += SumWeights(node);
        return total;
    }

    public double SumWeightsChain(TreeNode node)
    {
        double total = 0;
        for (; node != null; node = node.GetLeft())
            total += SumWeights(node);
        return total;
    }

    public int SumStartValuesFrom(TreeNode node)
    {
        int total = ComputeStartValue(node);
        for (node = node.GetRight(); node != null; node = node.GetLeft())
            total += ComputeStartValue(node);
        return total;
    }

    public int SumEndValuesFrom(TreeNode node)
    {
        int total = ComputeEndValue(node);
        for (node = node.GetRight(); node != null; node = node.GetLeft())
            total += ComputeEndValue(node);
        return total;
    }

    /// <summary>
    /// Walks the next links in a loop and the branch links by recursion, so every chain reachable
    /// from the start is counted once for each path that reaches it.
    /// </summary>
    public double SumWeightedTotals(NodeChain chain)
    {
        double total = 0;
        for (; chain != null; chain = chain.GetNext())
        {
            if (chain.Root != null)
                total += SumWeightsChain(chain.Root);
            total += SumWeightedTotals(chain.GetBranch());
        }
        return total;
    }

    public double SumAreaTotals(NodeChain chain)
    {
        double total = 0;
        for (; chain != null; chain = chain.GetNext())
        {
            if (chain.Root != null)
                total += SumAreas(chain.Root);
            total += SumAreaTotals(chain.GetBranch());
        }
        return total;
    }

    public int CountFlaggedTotals(NodeChain chain)
    {
        int count = 0;
        for (; chain != null; chain = chain.GetNext())
        {
            if (chain.Root != null)
                count += CountFlaggedChain(chain.Root);
            count += CountFlaggedTotals(chain.GetBranch());
        }
        return count;
    }

    public double TotalWeight()
    {
        double total = 0;
        for (int i = 0; i < Items.GetCount(); i++)
            total += SumWeightedTotals(Items[i]);
        return total;
    }

    /// <summary>
    /// A horizontal chain sums end values and a vertical chain start values, in both cases over the
    /// root and its children.
    /// </summary>
    public int GetNodeTotal(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (chain.IsHorizontal)
            return ComputeEndValue(chain.Root) + SumEndValuesChain(chain.Root.GetRight());
        return ComputeStartValue(chain.Root) + SumStartValuesChain(chain.Root.GetRight());
    }

    public int SumNodeTotals(NodeChain chain)
    {
        int total = 0;
        for (; chain != null; chain = chain.GetNext())
            total += GetNodeTotal(chain);
        return total;
    }

    /// <summary>
    /// Uses the other dimension from GetNodeTotal: start values for horizontal chains and end
    /// values for vertical ones.
    /// </summary>
    public int GetAnchorTotal(NodeChain chain)
    {
        if (chain == null)
            return 0;
        if (chain.IsHorizontal)
            return GetStartTotal(chain);
        return GetEndTotal(chain);
    }

    /// <summary>
    /// chain must not be null because IsHorizontal is read without a check.
    /// </summary>
    public int GetCountTotal(NodeChain chain)
    {
        if (chain.IsHorizontal)
            return GetEndTotalRecursive(chain);
        return GetStartTotalRecursive(chain);
    }

    public int GetCountTotal(int index)
    {
        return GetCountTotal(Items[index]);
    }

    /// <summary>
    /// Flipping the sign swaps the node's start and end values. Terminal nodes always flip, and
    /// others flip only when their Nodes entry is active; the result reports whether a flip
    /// happened.
    /// </summary>
    public bool TryClearNode(TreeNode node)
    {
        if (node.IsTerminal())
        {
            node.FlipSign();
            return true;
        }
        if (Nodes[node.GetMagnitude()].IsActive())
        {
            node.FlipSign();
            return true;
        }
        return false;
    }

    public ItemEvaluator GetOwner()
    {
        return owner;
    }

    public void SetOwner(ItemEvaluator value)
    {
        owner = value;
    }

    public int GetPrimaryIndex()
    {
        return primaryIndex;
    }

    public void SetPrimaryIndex(int value)
    {
        primaryIndex = value;
    }

    public int GetSecondaryIndex()
    {
        return secondaryIndex;
    }

    public void SetSecondaryIndex(int value)
    {
        secondaryIndex = value;
    }

    public int GetTertiaryIndex()
    {
        return tertiaryIndex;
    }

    public void SetTertiaryIndex(int value)
    {
        tertiaryIndex = value;
    }

    public int GetMinimumDepth()
    {
        return minimumDepth;
    }

    public void SetMinimumDepth(int value)
    {
        minimumDepth = value;
    }
}
