/*
 * Turns a linked structure of cut chains into a tree of sized and positioned layout nodes. Layout
 * builds one node per chain, taking width and height from ContourProvider, then places each node's
 * LeftChild at its right edge on the same row and its RightChild at its bottom edge in the same
 * column, starting from the origin. When no chain holds a terminal node, the placed tree goes
 * either to a SegmentRouter, if both sheet dimensions are positive, or through a step-by-step
 * shifting pass. ThreadContours separately folds runs of equally sized neighbouring nodes into one
 * chain.
 */
#pragma warning disable 1591
using System;

/// <summary>
/// Builds the layout nodes for a chain of cuts and places them
/// inside the given sheet limits
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class TreeLayout : ThrottledUpdater
{
    private int sheetWidth;
    private int sheetHeight;
    private int minRemainder;
    /// <summary>
    /// Reset by each Layout call and set by ScanTerminals while nodes are built.
    /// </summary>
    private bool hasTerminal;

    public PartFilterHandler ContourProvider;

    public ItemFilterHandler LayoutOptions;

    #region Helpers

    private void ScanTerminals(TreeNode node)
    {
        if (node == null)
        {
            return;
        }

        if (node.IsTerminal())
        {
            this.hasTerminal = true;
        }

        ScanTerminals(node.GetRight());
        ScanTerminals(node.GetLeft());
    }

    /// <summary>
    /// For a horizontal chain the next chain becomes RightChild and the branch LeftChild; a
    /// vertical chain swaps them. Recursive calls pass false, so singleBranch only drops the root's
    /// branch.
    /// </summary>
    private LayoutNode BuildNodes(NodeChain chain, LayoutNode parent, bool singleBranch)
    {
        if (chain == null)
        {
            return null;
        }

        ScanTerminals(chain.Root);

        LayoutNode node = new LayoutNode(chain, parent);

        node.Width = ContourProvider(chain, true);
        node.Height = ContourProvider(chain, false);

        if (chain.IsHorizontal)
        {
            node.RightChild = BuildNodes(chain.GetNext(), node, false);
            if (!singleBranch)
            {
                node.LeftChild = BuildNodes(chain.GetBranch(), node, false);
            }
        }
        else
        {
            node.LeftChild = BuildNodes(chain.GetNext(), node, false);
            if (!singleBranch)
            {
                node.RightChild = BuildNodes(chain.GetBranch(), node, false);
            }
        }

        return node;
    }

    private void Place(LayoutNode node, int y, int x)
    {
        if (node == null)
        {
            return;
        }

        // A FixedY or FixedX of -1 means unset; any other value overrides the passed position, and
        // the children are then placed from the fixed one.
        node.Y = node.Owner.FixedY != -1 ? node.Owner.FixedY : y;
        node.X = node.Owner.FixedX != -1 ? node.Owner.FixedX : x;

        if (node.LeftChild != null && node.RightChild != null)
        {
            if (node.Owner.IsHorizontal)
            {
                Place(node.RightChild, node.GetBottomEdge(), node.X);
                Place(node.LeftChild, node.Y, node.GetRightEdge());
                return;
            }
            Place(node.LeftChild, node.Y, node.GetRightEdge());
            Place(node.RightChild, node.GetBottomEdge(), node.X);
            return;
        }

        Place(node.LeftChild, node.Y, node.GetRightEdge());
        Place(node.RightChild, node.GetBottomEdge(), node.X);
    }

    /// <summary>
    /// A height of zero or less means unbounded. Otherwise the leftover below bottom must be zero
    /// or at least minRemainder: with height 1000 and remainder 20, bottoms 1000 and 980 fit but
    /// 990 does not, and a bottom past the sheet fails for any non-negative remainder.
    /// </summary>
    private bool FitsHeight(int bottom)
    {
        if (sheetHeight > 0)
        {
            int rest = sheetHeight - bottom;
            return rest == 0 || rest >= minRemainder;
        }
        return true;
    }

    private bool FitsWidth(int right)
    {
        if (sheetWidth > 0)
        {
            int rest = sheetWidth - right;
            return rest == 0 || rest >= minRemainder;
        }
        return true;
    }

    /// <summary>
    /// Each CompactStep call restarts from the root, so every check sees the extents left by the
    /// previous move.
    /// </summary>
    private void Compact(LayoutNode node)
    {
        do
        {
        } while (CompactStep(node));
    }

    /// <summary>
    /// Moves the first node that can be shifted, returns whether one was moved
    /// </summary>
    private bool CompactStep(LayoutNode node)
    {
        if (node == null)
        {
            return false;
        }

        // A RightChild lies below its parent and can only move down, a LeftChild lies to its right
        // and can only move right. The shift is how far the parent's extent over the child's span
        // reaches past the child's top or left edge, and it is applied only if positive and the
        // moved subtree still meets the remainder rule.
        if (node.Parent != null)
        {
            int dx = 0;
            int dy = 0;
            if (node.Parent.RightChild == node)
            {
                dy = node.Parent.GetBottomExtent(node.GetEndRight() - node.X) - node.Y;
                if (dy > 0 && FitsHeight(node.GetMaxBottom() + dy))
                {
                    node.MoveBy(0, dy);
                    return true;
                }
            }
            else
            {
                dx = node.Parent.GetRightExtent(node.GetEndBottom() - node.Y) - node.X;
                if (dx > 0 && node.CanFitAt(sheetWidth, dx) && FitsWidth(node.GetMaxRight() + dx))
                {
                    node.MoveBy(dx, 0);
                    return true;
                }
            }
        }

        // Pre-order: the node itself is tried before its LeftChild subtree, then its RightChild
        // subtree, and the first move ends the step.
        if (CompactStep(node.LeftChild))
        {
            return true;
        }
        return CompactStep(node.RightChild);
    }

    private void MaxRight(LayoutNode node, ref int max)
    {
        if (max < node.GetRightEdge())
        {
            max = node.GetRightEdge();
        }
        if (node.LeftChild != null)
        {
            MaxRight(node.LeftChild, ref max);
        }
        if (node.RightChild != null)
        {
            MaxRight(node.RightChild, ref max);
        }
    }

    private void MaxBottom(LayoutNode node, ref int max)
    {
        if (max < node.GetBottomEdge())
        {
            max = node.GetBottomEdge();
        }
        if (node.LeftChild != null)
        {
            MaxBottom(node.LeftChild, ref max);
        }
        if (node.RightChild != null)
        {
            MaxBottom(node.RightChild, ref max);
        }
    }
    #endregion

    /// <summary>
    /// Distance from node.X to the farthest right edge in the subtree; GetRightExtent gives the
    /// same for the bottom edge measured from node.Y.
    /// </summary>
    public int GetLeftExtent(LayoutNode node)
    {
        int max = 0;
        MaxRight(node, ref max);
        return max - node.X;
    }

    public int GetRightExtent(LayoutNode node)
    {
        int max = 0;
        MaxBottom(node, ref max);
        return max - node.Y;
    }

    /// <summary>
    /// The router shares this updater's state and may return a different root, which replaces the
    /// caller's through ref.
    /// </summary>
    private void RouteNodes(ref LayoutNode root, bool route)
    {
        SegmentRouter router = new SegmentRouter();
        router.SetState(GetState());
        root = router.Route(root, sheetWidth, sheetHeight, minRemainder, route);
    }

    public LayoutNode Layout(NodeChain chain, bool singleBranch, int width, int height, int remainder)
    {
        return Layout(chain, singleBranch, width, height, remainder, false);
    }

    /// <summary>
    /// Builds the layout nodes for the chain and places them within the
    /// given width and height
    /// </summary>
    public LayoutNode Layout(NodeChain chain, bool singleBranch, int width, int height, int remainder, bool route)
    {
        // Chains whose GetCount exceeds 2000 are rejected with a resolved message that includes
        // the count.
        if (chain.GetCount() > 2000)
        {
            throw new Exception(string.Format(StringResolver.Resolve(-605690631), chain.GetCount()));
        }

        sheetWidth = width;
        sheetHeight = height;
        minRemainder = remainder;
        hasTerminal = false;

        LayoutNode root = BuildNodes(chain, null, singleBranch);
        Place(root, 0, 0);

        // Any terminal leaves the placement as built.
        if (!hasTerminal)
        {
            if (sheetWidth > 0 && sheetHeight > 0)
            {
                RouteNodes(ref root, route);
            }
            else
            {
                Compact(root);
            }
        }

        return root;
    }

    /// <summary>
    /// Folds the chain of each following RightChild into this node's chain while that node has no
    /// LeftChild, has the same width, and is not a horizontal chain with a next link. Each merged
    /// chain is made horizontal, its root is hung under the previous root through SetLeft, its
    /// branch becomes this chain's branch, and node.RightChild skips past it. A horizontal chain
    /// whose root has a right child, or a vertical one whose root has a left child, merges nothing.
    /// </summary>
    private bool MergeRight(LayoutNode node)
    {
        if (node.RightChild == null)
        {
            return false;
        }

        NodeChain next;
        NodeChain chain = node.Owner;
        if (chain.IsHorizontal)
        {
            if (chain.Root.GetRight() != null)
            {
                return false;
            }
        }
        else if (chain.Root.GetLeft() != null)
        {
            return false;
        }

        LayoutNode current = node;
        if (!chain.IsHorizontal)
        {
            chain.Rotate();
        }

        bool merged = false;
        TreeNode last = chain.Root.GetRoot();
        current = current.RightChild;
        while (current != null && current.LeftChild == null)
        {
            if (current.Width != node.Width)
            {
                break;
            }
            next = current.Owner;
            if (next.IsHorizontal && next.GetNext() != null)
            {
                break;
            }
            chain.SetBranch(next.GetBranch());
            if (!next.IsHorizontal)
            {
                next.Rotate();
            }
            last.SetLeft(next.Root);
            last = next.Root.GetRoot();
            current = current.RightChild;
            node.RightChild = current;
            merged = true;
        }
        return merged;
    }

    /// <summary>
    /// Mirror of MergeRight along LeftChild links: it compares heights, makes chains vertical and
    /// stops at a vertical chain with a next link.
    /// </summary>
    private bool MergeLeft(LayoutNode node)
    {
        if (node.LeftChild == null)
        {
            return false;
        }

        NodeChain next;
        NodeChain chain = node.Owner;
        if (chain.IsHorizontal)
        {
            if (chain.Root.GetLeft() != null)
            {
                return false;
            }
        }
        else if (chain.Root.GetRight() != null)
        {
            return false;
        }

        LayoutNode current = node;
        if (chain.IsHorizontal)
        {
            chain.Rotate();
        }

        bool merged = false;
        TreeNode last = chain.Root.GetRoot();
        current = current.LeftChild;
        while (current != null && current.RightChild == null)
        {
            if (current.Height != node.Height)
            {
                break;
            }
            next = current.Owner;
            if (!next.IsHorizontal && next.GetNext() != null)
            {
                break;
            }
            chain.SetBranch(next.GetBranch());
            if (next.IsHorizontal)
            {
                next.Rotate();
            }
            last.SetLeft(next.Root);
            last = next.Root.GetRoot();
            current = current.LeftChild;
            node.LeftChild = current;
            merged = true;
        }
        return merged;
    }

    /// <summary>
    /// Joins runs of equally sized nodes into one chain, walking the whole tree
    /// </summary>
    public void ThreadContours(LayoutNode node)
    {
        // MergeLeft runs only when MergeRight merged nothing; the children are visited after the
        // merge, so the shortened links are the ones followed.
        if (node != null)
        {
            if (!MergeRight(node))
            {
                MergeLeft(node);
            }
            ThreadContours(node.RightChild);
            ThreadContours(node.LeftChild);
        }
    }
}
