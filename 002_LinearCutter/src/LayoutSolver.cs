/*
 * Redistributes cut chains among size candidates. Solve loads items and the primary index from
 * options, wires the layout callbacks, and builds one candidate per entry, reusing a route from
 * network when FindRoute returns one. Working from the last candidate back, it moves chains out of
 * each candidate into earlier candidates whose bin is smaller in one dimension and not larger in
 * the other. Leaf values are trimmed so each moved chain fits. remaining tracks how many more
 * chains each candidate may take. Finally network is rebuilt from the candidates that still hold
 * chains, and every route is reassigned.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class LayoutSolver : ComponentTree
{
    /// <summary>
    /// weights[i] and scales[i] serve as the width and height of candidate i's bin, and sizes[i] is
    /// how many chains it should hold.
    /// </summary>
    public RouteCollection network;
    public IndexCollection indexes;
    public IndexCollection sizes;
    public IndexCollection weights;
    public IndexCollection scales;
    public ItemEvaluator options;
    /// <summary>
    /// Starts as sizes[i] minus the chains already in candidate i's trail; each move decrements the
    /// target and increments the source.
    /// </summary>
    private IndexCollection remaining = new IndexCollection();
    private List<SolutionCandidate> candidates = new List<SolutionCandidate>();
    private TreeLayout layout = new TreeLayout();

    public LayoutSolver()
    {
    }

    private void PrepareCandidates()
    {
        remaining.SetCount(sizes.GetCount());
        candidates.Clear();
        for (int i = 0; i < sizes.GetCount(); i++)
        {
            SolutionCandidate candidate;
            int index = indexes[i];
            candidate = network.FindRoute(i);
            if (candidate == null)
            {
                // A fresh candidate is weighted by its bin area, so a 200 by 100 bin gives 20000.
                double weight = (double)weights[i] * (double)scales[i];
                candidate = new SolutionCandidate(index, i, new CutSequence(), weight);
            }
            candidates.Add(candidate);
            remaining[i] = sizes[i] - candidate.Trail.GetCount();
        }
    }

    private bool AllTerminal(TreeNode node)
    {
        if (node == null)
        {
            return true;
        }
        return node.IsTerminal() && AllTerminal(node.GetLeft()) && AllTerminal(node.GetRight());
    }

    private bool ChainAllTerminal(NodeChain chain)
    {
        if (chain == null)
        {
            return true;
        }
        return AllTerminal(chain.Root) && ChainAllTerminal(chain.GetNext()) && ChainAllTerminal(chain.GetBranch());
    }

    /// <summary>
    /// Copies the chain tree but drops any next or branch sub-chain made only of terminal nodes,
    /// keeping the parts trimming cannot change. Returns null when nothing is left.
    /// </summary>
    private NodeChain CopyNonTerminal(NodeChain chain)
    {
        if (ChainAllTerminal(chain))
        {
            return null;
        }
        NodeChain copy = new NodeChain();
        copy.IsHorizontal = chain.IsHorizontal;
        copy.FixedX = chain.FixedX;
        copy.FixedY = chain.FixedY;
        copy.RightFirst = chain.RightFirst;
        copy.SetNext(CopyNonTerminal(chain.GetNext()));
        copy.SetBranch(CopyNonTerminal(chain.GetBranch()));
        copy.Root = chain.Root.CloneNode();
        return copy;
    }

    /// <summary>
    /// Lays out the fixed part at the origin, reading the right extent as height and the left
    /// extent as width.
    /// </summary>
    private void MeasureFixed(NodeChain chain, out int width, out int height)
    {
        NodeChain fixedPart = CopyNonTerminal(chain);
        LayoutNode root = layout.Layout(fixedPart, false, 0, 0, 0);
        height = layout.GetRightExtent(root);
        width = layout.GetLeftExtent(root);
    }

    /// <summary>
    /// Accepts 0 or any value at least the primary index: with a primary index of 10, 0 and 12 pass
    /// and 5 fails.
    /// </summary>
    private bool IsAllowedValue(int value)
    {
        return value == 0 || value >= GetPrimaryIndex();
    }

    /// <summary>
    /// Follows left links while nodes are terminal, giving each one the same value.
    /// </summary>
    private void SetValue2Chain(TreeNode node, int value)
    {
        if (node != null && node.IsTerminal())
        {
            ((DualValueNode)node).SetValue2(value);
            SetValue2Chain(node.GetLeft(), value);
        }
    }

    private void SetStoredChain(TreeNode node, int value)
    {
        if (node != null && node.IsTerminal())
        {
            ((DualValueNode)node).SetStoredValue(value);
            SetStoredChain(node.GetLeft(), value);
        }
    }

    /// <summary>
    /// Walks the laid-out tree and checks each terminal node against the bin edges. Width overflow
    /// shrinks the node's value2 and height overflow shrinks its stored value. The new value is
    /// copied down its left chain and onto its right node's chain. A right edge of 120 in a
    /// 100-wide bin cuts value2 50 to 30, which fails if the primary index is 40. The nodes are
    /// edited in place, so callers pass a copy.
    /// </summary>
    private bool FitsWithin(LayoutNode node, int width, int height)
    {
        if (node == null)
        {
            return true;
        }
        if (node.Owner.Root.IsTerminal())
        {
            int overHeight = node.GetBottomEdge() - height;
            int overWidth = node.GetRightEdge() - width;
            DualValueNode leaf = (DualValueNode)node.Owner.Root;
            if (overWidth > 0)
            {
                if (!IsAllowedValue(leaf.GetValue2() - overWidth))
                {
                    return false;
                }
                SetValue2Chain(leaf, leaf.GetValue2() - overWidth);
                SetValue2Chain(leaf.GetRight(), leaf.GetValue2());
            }
            if (overHeight > 0)
            {
                if (!IsAllowedValue(leaf.GetStoredValue() - overHeight))
                {
                    return false;
                }
                SetStoredChain(leaf, leaf.GetStoredValue() - overHeight);
                SetStoredChain(leaf.GetRight(), leaf.GetStoredValue());
            }
        }
        return FitsWithin(node.RightChild, width, height) && FitsWithin(node.LeftChild, width, height);
    }

    /// <summary>
    /// On success the trimmed copy replaces chain, and ratio is the weighted totals over the bin
    /// area (6000 in 100 by 80 gives 0.75). On failure chain is left as passed.
    /// </summary>
    private bool TryFit(ref NodeChain chain, int width, int height, out double ratio)
    {
        ratio = 0;
        NodeChain copy = chain.Clone();
        LayoutNode root = layout.Layout(copy, false, 0, 0, 0);
        if (FitsWithin(root, width, height))
        {
            chain = copy;
            ratio = (double)width * (double)height;
            ratio = SumWeightedTotals(chain) / ratio;
            return true;
        }
        return false;
    }

    private void ReassignRoutes()
    {
        network.ClearWeights();
        foreach (SolutionCandidate candidate in network.Routes)
        {
            network.AssignRoute(options, candidate);
        }
    }

    /// <summary>
    /// Rejects chains whose fixed part already exceeds the bin before trying the trimming fit. Then
    /// it adds the fitted chain to target and removes the original from source.
    /// </summary>
    private bool TryMove(CutSequence source, CutSequence target, int index, int width, int height)
    {
        NodeChain chain = source[index];
        int neededWidth, neededHeight;
        MeasureFixed(chain, out neededWidth, out neededHeight);
        if (neededWidth > width || neededHeight > height)
        {
            return false;
        }
        double ratio;
        if (!TryFit(ref chain, width, height, out ratio))
        {
            return false;
        }
        target.AddItem(chain, ratio);
        source.RemoveItemAt(index);
        return true;
    }

    private void MoveItems(CutSequence source, CutSequence target, int sourceIndex, int targetIndex)
    {
        // Walking from the end keeps unvisited indexes valid after RemoveItemAt.
        for (int i = source.GetCount() - 1; i >= 0; i--)
        {
            if (remaining[targetIndex] == 0)
            {
                return;
            }
            if (TryMove(source, target, i, weights[targetIndex], scales[targetIndex]))
            {
                remaining[targetIndex] = remaining[targetIndex] - 1;
                remaining[sourceIndex] = remaining[sourceIndex] + 1;
            }
        }
    }

    private int GetChainTotal(NodeChain chain, bool end)
    {
        if (!end)
        {
            return GetStartTotal(chain);
        }
        return GetEndTotal(chain);
    }

    private int GetNodeValue(TreeNode node, bool end)
    {
        if (!end)
        {
            return ComputeStartValue(node);
        }
        return ComputeEndValue(node);
    }

    private void Redistribute(SolutionCandidate candidate, int index)
    {
        int width = weights[index];
        int height = scales[index];
        for (int i = 0; i < index; i++)
        {
            SolutionCandidate smaller = candidates[i];
            // Example: a 200 by 100 bin moves chains into a 150 by 100 candidate, but not into
            // another 200 by 100 one.
            if (width > weights[i] && height >= scales[i] || width >= weights[i] && height > scales[i])
            {
                MoveItems(candidate.Trail, smaller.Trail, index, i);
            }
        }
    }

    public void Solve()
    {
        Nodes = options.GetEvaluator().Items;
        SetPrimaryIndex(options.GetEvaluator().SpanCount);
        // GetChainTotal and GetNodeValue choose the start or end computation from the flag the
        // layout passes.
        layout.ContourProvider = new PartFilterHandler(GetChainTotal);
        layout.LayoutOptions = new ItemFilterHandler(GetNodeValue);
        PrepareCandidates();
        SolutionCandidate candidate;
        for (int i = sizes.GetCount() - 1; i >= 0; i--)
        {
            candidate = candidates[i];
            Redistribute(candidate, i);
        }
        network.Clear();
        for (int i = sizes.GetCount() - 1; i >= 0; i--)
        {
            candidate = candidates[i];
            if (candidate.Trail.GetCount() > 0)
            {
                network.AddAll(candidate, false);
            }
        }
        ReassignRoutes();
    }
}
