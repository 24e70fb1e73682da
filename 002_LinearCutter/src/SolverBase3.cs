/*
 * Turns a placed group of cut chains into a complete board layout by filling every uncovered area
 * with waste pieces, then merging waste pieces that line up. TryPlaceGroup is the entry point: it
 * lays out the group's first chain, lets the constraint solver build its blocker segments, and
 * then either fills the gaps repeatedly (FillAllGaps), optimises and validates, or, for bounded
 * boards, fills only the strip at the right edge. After that it checks that the covered area
 * equals the target area, stores fixed positions, locks leaves for the fill mode and copies the
 * waste to the group's repeated chains. The filling steps share the visited-position set and the
 * changed flag. The merging steps share the gap list, its two bucket indexes and the segment
 * layout, which supplies the boundary ranks that each merge is checked against.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Layout solver that fills the free space of a placed group with waste pieces
/// and merges neighbouring waste segments
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SolverBase3 : SolverBase
{
    /// <summary>
    /// Target board size for the current TryPlaceGroup call; CreateLeaf uses targetHeight in its
    /// limit check, and CompareArea uses both.
    /// </summary>
    private int targetWidth;
    private int targetHeight;
    /// <summary>
    /// Applied to the constraint solver when the mode must be kept or reordering or merging is not
    /// allowed; it also chooses which leaves get locked at the end.
    /// </summary>
    protected ConstraintMode FillMode;
    /// <summary>
    /// The collected gap whose far ends reach both MaxColumns and MaxRows; it is reset before each
    /// collection and is the only gap that AdjustNeighbor is called on.
    /// </summary>
    private Gap cornerGap;
    /// <summary>
    /// When false, FillGaps skips layout nodes whose chain root is a terminal leaf, so the first
    /// half of each fill round treats only real parts.
    /// </summary>
    private bool includeTerminals;
    /// <summary>
    /// Set by CreateChain whenever a waste chain is built; the fill rounds in FillAllGaps end once
    /// a round creates nothing.
    /// </summary>
    private bool changed;
    /// <summary>
    /// The bucket being sorted, stored here because the comparison delegate only receives positions
    /// within it.
    /// </summary>
    private IndexCollection currentIndices;
    /// <summary>
    /// Set by MergeRun after any successful merge; MergeGaps keeps sweeping both indexes while it
    /// stays true.
    /// </summary>
    private bool merged;
    /// <summary>
    /// Packed (x &lt;&lt; 32) + y positions where a waste piece or layout node already starts, so
    /// the same span is never filled twice.
    /// </summary>
    private LongOption visitedPositions = new LongOption();
    private LayoutConstraintSolver constraints = new LayoutConstraintSolver();
    private SegmentLayout segmentLayout = new SegmentLayout();
    /// <summary>
    /// Merged gaps are set to null in this list instead of being removed, so the list positions
    /// stored in both bucket indexes stay valid.
    /// </summary>
    private List<Gap> gaps = new List<Gap>();
    private BucketIndex gapsByLevel = new BucketIndex();
    private BucketIndex gapsByOffset = new BucketIndex();

    protected SolverBase3()
    {
    }

    /// <summary>
    /// Create a waste leaf, checked against the structural limits
    /// </summary>
    private TreeNode CreateLeaf(int width, int height)
    {
        // A non-positive size gives null, which callers store as an empty child.
        if ((width <= 0) || (height <= 0))
        {
            return null;
        }

        // With a tolerance set, the width must pass IsWithinLimit; the height is checked only when
        // it is smaller than targetHeight, so a piece as tall as the target is accepted either
        // way.
        if (Tolerance > 0)
        {
            if (!IsWithinLimit(width) || (targetHeight > height && !IsWithinLimit(height)))
            {
                throw new Exception(StringResolver.Resolve(-605691426));
            }
        }

        DualValueNode leaf = new DualValueNode(width, height);
        return leaf;
    }

    /// <summary>
    /// Create a chain holding a single waste leaf
    /// </summary>
    private NodeChain CreateChain(int width, int height, bool horizontal)
    {
        if ((width <= 0) || (height <= 0))
        {
            return null;
        }
        // Set only after the size check, so a zero-sized request does not keep FillAllGaps running
        // another round.
        changed = true;

        NodeChain chain = new NodeChain();
        chain.IsHorizontal = horizontal;
        chain.Root = CreateLeaf(width, height);
        return chain;
    }

    /// <summary>
    /// Travel the tree and fill the space not covered by its nodes
    /// </summary>
    private void FillTree(TreeNode node, bool horizontal, int width, int height)
    {
        // The tree packs nodes along a strip: the right child takes the space left beside a node,
        // with the orientation flipped, and the left child continues the strip in the same
        // orientation. For example, with horizontal true, width 100, a node height of 60, a node
        // width of 30 and no right child, a 40 by 30 waste leaf is attached as the right child.
        int nodeHeight = GetHeight(node);
        int nodeWidth = GetWidth(node);

        if (horizontal)
        {
            if (nodeHeight < width)
            {
                if (node.GetRight() != null)
                {
                    FillTree(node.GetRight(), !horizontal, width - nodeHeight, nodeWidth);
                }
                else
                {
                    node.SetRight(CreateLeaf(width - nodeHeight, nodeWidth));
                }
            }

            if (node.GetLeft() != null)
            {
                FillTree(node.GetLeft(), horizontal, width, GetWidth(node.GetLeft()));
            }
        }
        else
        {
            if (nodeWidth < height)
            {
                if (node.GetRight() != null)
                {
                    FillTree(node.GetRight(), !horizontal, nodeHeight, height - nodeWidth);
                }
                else
                {
                    node.SetRight(CreateLeaf(nodeHeight, height - nodeWidth));
                }
            }

            if (node.GetLeft() != null)
            {
                FillTree(node.GetLeft(), horizontal, GetHeight(node.GetLeft()), height);
            }
        }
    }

    private void FillNode(LayoutNode node)
    {
        // Starts at the chain root, using the layout node's full size as the space to fill.
        FillTree(node.Owner.Root, node.Owner.IsHorizontal, node.Width, node.Height);
    }

    /// <summary>
    /// Remember a position, false when it was already visited
    /// </summary>
    private bool MarkVisited(int x, int y)
    {
        // Example: MarkVisited(3, 5) stores 3 * 4294967296 + 5; a second call with the same pair
        // returns false.
        long key = x;
        key <<= 32;
        key += y;
        if (visitedPositions.Contains(key))
        {
            return false;
        }
        visitedPositions.Add(key);
        return true;
    }

    /// <summary>
    /// Split a waste leaf along the nodes of the layout and stretch the last part
    /// </summary>
    private void ExtendSegment(DualValueNode node, LayoutNode layout, bool vertical, int x, int y)
    {
        // Walks the waste pieces in step with the source chain nodes of the layout. Each piece is
        // shrunk to the matching source node's size, its length is subtracted from the remaining
        // length, and the position moves on. Pieces that are missing are created from the previous
        // piece's sizes: the first is hung on the right when the chain orientation differs from
        // the direction, and later ones on the left. Any length left when the source runs out is
        // added to the last piece.
        DualValueNode current;
        int remaining, size;
        TreeNode source;
        bool attachRight = layout.Owner.IsHorizontal != vertical;

        current = node;
        // A vertical walk spends the stored value; a horizontal walk spends value2.
        remaining = vertical ? node.GetStoredValue() : node.GetValue2();
        source = layout.Owner.Root;

        while (source != null && remaining > 0)
        {
            MarkVisited(x, y);
            if (current == null)
            {
                current = new DualValueNode(node.GetValue2(), node.GetStoredValue());
                if (attachRight)
                {
                    node.SetRight(current);
                    attachRight = false;
                }
                else
                {
                    node.SetLeft(current);
                }
            }

            if (vertical)
            {
                size = GetWidth(source);
                if (size < current.GetStoredValue())
                {
                    current.SetStoredValue(size);
                }
                remaining -= current.GetStoredValue();
                y += size;
            }
            else
            {
                size = GetHeight(source);
                if (size < current.GetValue2())
                {
                    current.SetValue2(size);
                }
                remaining -= current.GetValue2();
                x += size;
            }

            node = current;
            // Moves on to the next existing piece, preferring the right child; null makes the next
            // step create a new piece.
            current = current.GetRight() != null ? (DualValueNode)current.GetRight() : (DualValueNode)current.GetLeft();
            if (attachRight)
            {
                source = source.GetRight();
            }
            else
            {
                source = source.GetLeft();
            }
        }

        // Example: vertical, length 100 and source widths 40 and 30 give pieces of 40 and 30, and
        // the last piece then grows by the remaining 30 to 60.
        if (remaining > 0)
        {
            if (vertical)
            {
                node.SetStoredValue(node.GetStoredValue() + remaining);
            }
            else
            {
                node.SetValue2(node.GetValue2() + remaining);
            }
        }
    }

    private bool CanExtendHorizontally(LayoutNode node)
    {
        // Refused when the node is a left boundary, or when its right edge touches MaxRows and it
        // has no outer boundary.
        if (node.AllowHorizontal && !node.IsLeftBoundary())
        {
            if (node.GetRightEdge() == MaxRows && !node.HasOuterBoundary())
            {
                return false;
            }
            return true;
        }
        return false;
    }

    private bool CanExtendVertically(LayoutNode node)
    {
        // This test mirrors CanExtendHorizontally but refuses when the bottom edge touches
        // MaxColumns and the node does have an outer boundary.
        if (node.AllowVertical && !node.IsTopBoundary())
        {
            if (node.GetBottomEdge() == MaxColumns && node.HasOuterBoundary())
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fill the free strip right of the rightmost node
    /// </summary>
    private void FillRightmost(LayoutNode node)
    {
        // Used for bounded boards: the whole strip between the rightmost node's edge and MaxRows
        // becomes one horizontal waste chain as tall as MaxColumns, and is linked as that node's
        // next chain.
        LayoutNode rightmost = node.GetRightmostNode();
        int gap = MaxRows - rightmost.GetRightEdge();
        if (gap > 0 && IsWithinLimit(gap))
        {
            NodeChain chain = CreateChain(gap, MaxColumns, true);
            rightmost.Owner.SetNext(chain);
        }
    }

    private void InsertLeft(LayoutNode node, NodeChain chain)
    {
        // Puts the new layout node between node and its old left child, placed at node's right
        // edge. It is registered with the constraint solver so that later blocker searches stop at
        // it.
        LayoutNode previous = node.LeftChild;
        LayoutNode inserted = new LayoutNode(chain, node);
        node.LeftChild = inserted;
        inserted.LeftChild = previous;
        if (previous != null)
        {
            previous.Parent = inserted;
        }
        inserted.Y = node.Y;
        inserted.X = node.GetRightEdge();
        inserted.Width = SumHeights(chain, true);
        inserted.Height = SumWidths(chain, true);
        constraints.AddNodeConstraints(inserted);
    }

    private void InsertRight(LayoutNode node, NodeChain chain)
    {
        // Same splice on the right side: the new node sits directly below node at the same X.
        LayoutNode previous = node.RightChild;
        LayoutNode inserted = new LayoutNode(chain, node);
        node.RightChild = inserted;
        inserted.RightChild = previous;
        if (previous != null)
        {
            previous.Parent = inserted;
        }
        inserted.Y = node.GetBottomEdge();
        inserted.X = node.X;
        inserted.Width = SumHeights(chain, true);
        inserted.Height = SumWidths(chain, true);
        constraints.AddNodeConstraints(inserted);
    }

    private int FitHorizontalSpan(bool horizontal, SpanRange span, ref int length)
    {
        // Takes the depth from the constraint solver. When the span is shorter than the requested
        // length, the piece is thin (depth/length below 0.1, for example 15/200 = 0.075) and no
        // further horizontal segment starts at its end, the length is cut back to the span so no
        // sliver is left past it.
        int depth = constraints.ClampSpacing(span, length);
        if (span.GetLength() < length)
        {
            if (horizontal || span.Start + length < MaxRows || span.Stop + depth < MaxColumns)
            {
                double ratio = (double)depth / (double)length;
                if (ratio < 0.1)
                {
                    SpanRange next = constraints.FindHorizontalSegmentAt(span.Start + length, span.Stop, false, true, true);
                    if (next == null)
                    {
                        length = span.GetLength();
                    }
                }
            }
        }
        return depth;
    }

    private int FitVerticalSpan(bool horizontal, SpanRange span, ref int length)
    {
        // Vertical counterpart of FitHorizontalSpan; the position tests swap which of depth and
        // length is added to Start and Stop.
        int depth = constraints.ClampSpacing(span, length);
        if (span.GetLength() < length)
        {
            if (!horizontal || span.Start + depth < MaxRows || span.Stop + length < MaxColumns)
            {
                double ratio = (double)depth / (double)length;
                if (ratio < 0.1)
                {
                    SpanRange next = constraints.FindVerticalSegmentAt(span.Start, span.Stop + length, false, true, true);
                    if (next == null)
                    {
                        length = span.GetLength();
                    }
                }
            }
        }
        return depth;
    }

    private void MarkAllVisited(LayoutNode node)
    {
        // Seeds the visited set with every node origin, so no waste piece is started where a node
        // already begins.
        MarkVisited(node.X, node.Y);
        if (node.LeftChild != null)
        {
            MarkAllVisited(node.LeftChild);
        }
        if (node.RightChild != null)
        {
            MarkAllVisited(node.RightChild);
        }
    }

    /// <summary>
    /// Add a waste piece below the node up to the next blocker
    /// </summary>
    private void FillBelow(LayoutNode node)
    {
        NodeChain chain = null;
        int length;
        // The solver returns the span up to the next blocker below the node and its length through
        // the out parameter; null means there is nothing to fill.
        SpanRange span = constraints.FindHorizontalBlocker(node, out length);
        if (span == null)
        {
            return;
        }

        if (IsWithinLimit(length))
        {
            int depth = FitHorizontalSpan(node.Owner.IsHorizontal, span, ref length);
            // MarkVisited is checked last, so a position is recorded only once the sizes have
            // passed.
            if (depth > 0 && IsWithinLimit(depth) && MarkVisited(span.Start, span.Stop))
            {
                chain = CreateChain(length, depth, node.Owner.IsHorizontal);
                if (chain != null)
                {
                    // An optional step that stretches the new piece along the layout, when its
                    // corner meets the clamp corner in Horizontal mode or the node may extend
                    // horizontally. Vertical extension is then switched off for the node so
                    // FillBeside does not do the same for it.
                    if (IsFlagEnabled() && span.Stop < constraints.GetClampMin())
                    {
                        if ((constraints.Mode == ConstraintMode.Horizontal
                            && span.Start + length == constraints.GetClampMax()
                            && span.Stop + depth == constraints.GetClampMin())
                            || CanExtendHorizontally(node))
                        {
                            ExtendSegment((DualValueNode)chain.Root, node, false, span.Start, span.Stop);
                            node.AllowVertical = false;
                        }
                    }

                    // For a vertical owner the piece becomes the owner's next chain. When the node
                    // already has a right child, the old next chain is kept behind the piece;
                    // otherwise it is replaced. For a horizontal owner the piece goes in front of
                    // the existing branch chain.
                    if (!node.Owner.IsHorizontal)
                    {
                        if (node.RightChild != null)
                        {
                            chain.SetNext(node.Owner.GetNext());
                        }
                        node.Owner.SetNext(chain);
                    }
                    else
                    {
                        if (node.Owner.GetBranch() != null)
                        {
                            chain.SetBranch(node.Owner.GetBranch());
                        }
                        node.Owner.SetBranch(chain);
                    }
                    // The layout tree must get the piece as well, or later steps would neither see
                    // it nor visit it.
                    InsertRight(node, chain);
                }
            }
        }
    }

    /// <summary>
    /// Add a waste piece beside the node up to the next blocker
    /// </summary>
    private void FillBeside(LayoutNode node)
    {
        NodeChain chain = null;
        int length, depth;
        SpanRange span = constraints.FindVerticalBlocker(node, out length);
        if (span == null)
        {
            return;
        }

        if (IsWithinLimit(length))
        {
            depth = FitVerticalSpan(node.Owner.IsHorizontal, span, ref length);
            if (depth > 0 && IsWithinLimit(depth) && MarkVisited(span.Start, span.Stop))
            {
                chain = CreateChain(depth, length, node.Owner.IsHorizontal);
                if (chain != null)
                {
                    // Mirrors FillBelow with axes swapped: the chain is depth wide and length
                    // long, it is linked as next for horizontal owners and as branch otherwise,
                    // and it is inserted on the left.
                    if (IsFlagEnabled() && span.Start < constraints.GetClampMax())
                    {
                        if ((constraints.Mode == ConstraintMode.Vertical
                            && span.Stop + length == constraints.GetClampMin()
                            && span.Start + depth == constraints.GetClampMax())
                            || CanExtendVertically(node))
                        {
                            ExtendSegment((DualValueNode)chain.Root, node, true, span.Start, span.Stop);
                            node.AllowHorizontal = false;
                        }
                    }

                    if (node.Owner.IsHorizontal)
                    {
                        if (node.LeftChild != null)
                        {
                            chain.SetNext(node.Owner.GetNext());
                        }
                        node.Owner.SetNext(chain);
                    }
                    else
                    {
                        if (node.Owner.GetBranch() != null)
                        {
                            chain.SetBranch(node.Owner.GetBranch());
                        }
                        node.Owner.SetBranch(chain);
                    }
                    InsertLeft(node, chain);
                }
            }
        }
    }

    private void FillGaps(LayoutNode node, bool single)
    {
        if (node == null)
        {
            return;
        }
        // Nodes whose chain is itself a waste leaf are skipped unless includeTerminals is set.
        if (node.Owner.Root.IsTerminal() && !includeTerminals)
        {
            return;
        }

        FillNode(node);
        // The side across the chain orientation is filled first, so the second fill sees the piece
        // the first one inserted.
        if (node.Owner.IsHorizontal)
        {
            FillBeside(node);
            FillBelow(node);
        }
        else
        {
            FillBelow(node);
            FillBeside(node);
        }

        // Full recursion also enters the waste nodes just inserted by this call.
        if (!single)
        {
            if (node.Owner.IsHorizontal)
            {
                FillGaps(node.LeftChild, single);
                FillGaps(node.RightChild, single);
            }
            else
            {
                FillGaps(node.RightChild, single);
                FillGaps(node.LeftChild, single);
            }
        }
    }

    /// <summary>
    /// Fill gaps node by node, following only the children known before filling
    /// </summary>
    private void FillGapsOfChildren(LayoutNode node)
    {
        if (node == null)
        {
            return;
        }

        // Children are read before filling, so waste nodes inserted by FillGaps(node, true) are
        // not visited in this pass.
        LayoutNode left = node.LeftChild;
        LayoutNode right = node.RightChild;
        FillGaps(node, true);
        if (node.Owner.IsHorizontal)
        {
            FillGapsOfChildren(left);
            FillGapsOfChildren(right);
        }
        else
        {
            FillGapsOfChildren(right);
            FillGapsOfChildren(left);
        }
    }

    private void FillAllGaps(LayoutNode root, bool debug)
    {
        if (debug)
        {
            SaveSnapshot(root, StringResolver.Resolve(-605691482), 2000);
        }

        // changed starts true only so the loop is entered.
        MarkAllVisited(root);
        changed = true;
        // Each loop round is two passes, so pass goes up by two per round and the loop ends after
        // at most about 50 rounds. The first pass skips waste-rooted nodes and recurses fully; the
        // second includes them but follows only children known beforehand. The method returns as
        // soon as a second pass creates nothing, even if the first pass did.
        for (int pass = 1; changed && pass < 100; pass++)
        {
            changed = false;
            includeTerminals = false;
            FillGaps(root, false);
            if (debug)
            {
                SaveSnapshot(root, string.Format(StringResolver.Resolve(-605691581), pass), 3000);
            }

            pass++;
            includeTerminals = true;
            changed = false;
            FillGapsOfChildren(root);
            if (!changed)
            {
                return;
            }
            if (debug)
            {
                SaveSnapshot(root, string.Format(StringResolver.Resolve(-605691581), pass), 3000);
            }
        }
    }

    /// <summary>
    /// Remove terminal nodes standing in between the tree
    /// </summary>
    private void PruneTerminals(TreeNode node)
    {
        if (node == null)
        {
            return;
        }

        // A terminal child is replaced by its own left child, or by its right child when it has no
        // left one, or by null when it has neither. Recursion then continues into whatever took
        // its place.
        if (node.GetLeft() != null && node.GetLeft().IsTerminal())
        {
            node.SetLeft(node.GetLeft().GetLeft() != null ? node.GetLeft().GetLeft() : node.GetLeft().GetRight());
        }
        if (node.GetRight() != null && node.GetRight().IsTerminal())
        {
            node.SetRight(node.GetRight().GetLeft() != null ? node.GetRight().GetLeft() : node.GetRight().GetRight());
        }

        PruneTerminals(node.GetRight());
        PruneTerminals(node.GetLeft());
    }

    private void PruneChains(NodeChain chain)
    {
        if (chain == null)
        {
            return;
        }

        PruneTerminals(chain.Root);

        // A waste branch with no followers is dropped. When its next or branch chain is also
        // waste-rooted, that chain takes its place; otherwise it stays as it is. The same rules
        // apply to the next chain below.
        if (chain.GetBranch() != null && chain.GetBranch().Root.IsTerminal())
        {
            if (chain.GetBranch().GetNext() == null && chain.GetBranch().GetBranch() == null)
            {
                chain.SetBranch(null);
            }
            else if (chain.GetBranch().GetNext() != null && chain.GetBranch().GetNext().Root.IsTerminal())
            {
                chain.SetBranch(chain.GetBranch().GetNext());
            }
            else if (chain.GetBranch().GetBranch() != null && chain.GetBranch().GetBranch().Root.IsTerminal())
            {
                chain.SetBranch(chain.GetBranch().GetBranch());
            }
        }

        if (chain.GetNext() != null && chain.GetNext().Root.IsTerminal())
        {
            if (chain.GetNext().GetNext() == null && chain.GetNext().GetBranch() == null)
            {
                chain.SetNext(null);
            }
            else if (chain.GetNext().GetNext() != null && chain.GetNext().GetNext().Root.IsTerminal())
            {
                chain.SetNext(chain.GetNext().GetNext());
            }
            else if (chain.GetNext().GetBranch() != null && chain.GetNext().GetBranch().Root.IsTerminal())
            {
                chain.SetNext(chain.GetNext().GetBranch());
            }
        }

        PruneChains(chain.GetBranch());
        PruneChains(chain.GetNext());
    }

    private bool HasTerminalRoot(NodeChain chain)
    {
        return chain != null && chain.Root.IsTerminal();
    }

    /// <summary>
    /// Collect all waste segments with their level and offset
    /// </summary>
    private void CollectGaps(LayoutNode node)
    {
        if (node == null)
        {
            return;
        }

        // A waste branch chain gives a forward gap and a waste next chain gives a backward one.
        // Level and Offset are the segment's start on the two axes and depend on the chain
        // orientation. Both indexes store the gap's position in the gaps list.
        NodeChain chain = node.Owner;
        Gap gap = null;
        if (HasTerminalRoot(chain.GetBranch()))
        {
            gap = new Gap(node, true);
            if (chain.IsHorizontal)
            {
                gap.Level = node.GetBottomEdge();
                gap.Offset = node.X;
            }
            else
            {
                gap.Level = node.Y;
                gap.Offset = node.GetRightEdge();
            }
            gaps.Add(gap);
            gapsByLevel.Add(gap.Level, gaps.Count - 1);
            gapsByOffset.Add(gap.Offset, gaps.Count - 1);
            // A gap whose ends reach MaxColumns and MaxRows lies in the board corner; if several
            // do, the last one collected is kept.
            if (gap.LevelEnd() == MaxColumns && gap.OffsetEnd() == MaxRows)
            {
                cornerGap = gap;
            }
        }

        if (HasTerminalRoot(chain.GetNext()))
        {
            gap = new Gap(node, false);
            if (chain.IsHorizontal)
            {
                gap.Level = node.Y;
                gap.Offset = node.GetRightEdge();
            }
            else
            {
                gap.Level = node.GetBottomEdge();
                gap.Offset = node.X;
            }
            gaps.Add(gap);
            gapsByLevel.Add(gap.Level, gaps.Count - 1);
            gapsByOffset.Add(gap.Offset, gaps.Count - 1);
            if (gap.LevelEnd() == MaxColumns && gap.OffsetEnd() == MaxRows)
            {
                cornerGap = gap;
            }
        }

        CollectGaps(node.LeftChild);
        CollectGaps(node.RightChild);
    }

    private int CompareGaps(int first, int second)
    {
        Gap a = gaps[currentIndices[first]];
        Gap b = gaps[currentIndices[second]];
        // Orders by Level, then by Offset; for example, (10, 5) comes before (10, 40), which comes
        // before (20, 0).
        int result = Math.Sign(a.Level - b.Level);
        if (result == 0)
        {
            result = Math.Sign(a.Offset - b.Offset);
        }
        return result;
    }

    private void SortBuckets(BucketIndex index)
    {
        // Visits each key in ascending order: Ceiling(key + 1) finds the next key, and the
        // sentinel ends the loop.
        for (int key = index.Min(); !SortedMultiSet<int>.IsSentinel(key); key = index.Ceiling(key + 1))
        {
            currentIndices = index.GetValues(key);
            currentIndices.SortWith(new IntCompareHandler(CompareGaps));
        }
    }

    /// <summary>
    /// Merge a run of sorted gaps into the first one
    /// </summary>
    private void MergeRun(IndexCollection indices)
    {
        // Each non-null gap starts a run that absorbs the following gaps in the sorted order,
        // until one fails TryMerge; null entries inside the run are stepped over.
        for (int i = 0; i < indices.GetCount(); i++)
        {
            int firstIndex = indices[i];
            int nextIndex;
            Gap first = gaps[firstIndex];
            if (first != null)
            {
                i++;
                Gap next;
                bool consumed = false;
                while (i < indices.GetCount())
                {
                    nextIndex = indices[i];
                    next = gaps[nextIndex];
                    if (next != null)
                    {
                        if (!first.TryMerge(segmentLayout, next))
                        {
                            break;
                        }
                        merged = true;
                    }
                    gaps[nextIndex] = null;
                    i++;
                    consumed = true;
                }
                // When the run consumed anything, the first gap is also cleared from the list, so
                // neither index merges it again in later sweeps.
                if (consumed)
                {
                    gaps[firstIndex] = null;
                }
            }
        }
    }

    private void MergeBuckets(BucketIndex index)
    {
        for (int key = index.Min(); !SortedMultiSet<int>.IsSentinel(key); key = index.Ceiling(key + 1))
        {
            IndexCollection indices = index.GetValues(key);
            if (indices.GetCount() > 1)
            {
                MergeRun(indices);
            }
        }
    }

    private void MergeGaps(LayoutNode root, bool adjustCorner)
    {
        // All gap state is rebuilt, because merges in an earlier call detached segments and
        // changed sizes.
        gaps.Clear();
        gapsByLevel.Clear();
        gapsByOffset.Clear();
        cornerGap = null;
        CollectGaps(root);
        // The segment layout supplies the boundary ranks that TryMerge and AdjustNeighbor check,
        // so it must be computed before either is used.
        segmentLayout.Compute(root, MaxRows, MaxColumns, adjustCorner);
        if (adjustCorner && cornerGap != null)
        {
            cornerGap.AdjustNeighbor(segmentLayout);
        }
        SortBuckets(gapsByLevel);
        SortBuckets(gapsByOffset);

        // Starting with true enters the loop; sweeps repeat until neither index merges anything.
        merged = true;
        while (merged)
        {
            merged = false;
            MergeBuckets(gapsByLevel);
            MergeBuckets(gapsByOffset);
        }
    }

    private bool IsLayoutValid(LayoutNode root, bool adjustCorner)
    {
        // Compute returns an empty or null string when the layout is valid.
        return string.IsNullOrEmpty(segmentLayout.Compute(root, MaxRows, MaxColumns, adjustCorner));
    }

    /// <summary>
    /// Merge waste segments and rebuild the layout while it is not valid
    /// </summary>
    private LayoutNode Optimize(LayoutNode root, int width, int height, bool debug)
    {
        if (debug)
        {
            SaveSnapshot(root, StringResolver.Resolve(-605691540), 5000);
        }
        MergeGaps(root, false);
        if (debug)
        {
            SaveSnapshot(root, StringResolver.Resolve(-605691641), 5000);
        }

        // When merging leaves the layout invalid, the waste nodes are pruned, the chain is laid
        // out again and refilled with a fresh visited set, and then merged again with the corner
        // adjustment. If it is still invalid, a second prune, layout and refill follows without
        // another merge; TryPlaceGroup validates the result.
        if (!IsLayoutValid(root, false))
        {
            PruneChains(root.Owner);
            root = Evaluator.Layout(root.Owner, false, width, height, Tolerance, debug);
            if (debug)
            {
                SaveSnapshot(root, StringResolver.Resolve(-605691598), 2000);
            }
            visitedPositions.Clear();
            FillAllGaps(root, false);
            if (debug)
            {
                SaveSnapshot(root, StringResolver.Resolve(-605691603), 2000);
            }
            MergeGaps(root, true);
            if (debug)
            {
                SaveSnapshot(root, StringResolver.Resolve(-605691176), 2000);
            }

            if (!IsLayoutValid(root, true))
            {
                PruneChains(root.Owner);
                root = Evaluator.Layout(root.Owner, false, width, height, Tolerance, debug);
                if (debug)
                {
                    SaveSnapshot(root, StringResolver.Resolve(-605691149), 2000);
                }
                visitedPositions.Clear();
                FillAllGaps(root, false);
                if (debug)
                {
                    SaveSnapshot(root, StringResolver.Resolve(-605691154), 2000);
                }
            }
        }
        return root;
    }

    private bool Validate(LayoutNode root, bool debug)
    {
        // The gap state is rebuilt before validation, clearing whatever an earlier merge left.
        gaps.Clear();
        gapsByLevel.Clear();
        gapsByOffset.Clear();
        cornerGap = null;
        CollectGaps(root);
        if (debug)
        {
            SaveSnapshot(root, StringResolver.Resolve(-605691239), 5000);
        }
        return string.IsNullOrEmpty(segmentLayout.Compute(root, MaxRows, MaxColumns, false));
    }

    /// <summary>
    /// Compare the target area with the covered area: 0 equal, -1 over, 1 under
    /// </summary>
    private int CompareArea(NodeChain chain)
    {
        // Example: a 100 by 50 target is 5000; a covered cost of 5000 gives 0, 5200 gives -1 and
        // 4800 gives 1, with small differences treated as zero.
        double remaining = (double)targetWidth * (double)targetHeight;
        remaining -= ComputeSubtreeCost(chain, true);
        if (MathTools.IsNearZero(remaining))
        {
            return 0;
        }
        if (remaining < 0d)
        {
            return -1;
        }
        return 1;
    }

    private void CopyTerminals(TreeNode source, TreeNode target)
    {
        // Walks source and target in step. Terminal children are cloned into the target, while
        // non-terminal children are descended into, so the target needs a non-terminal child
        // wherever the source has one.
        if (source.GetRight() != null)
        {
            if (source.GetRight().IsTerminal())
            {
                target.SetRight(source.GetRight().CloneNode());
            }
            else
            {
                CopyTerminals(source.GetRight(), target.GetRight());
            }
        }

        if (source.GetLeft() != null)
        {
            if (source.GetLeft().IsTerminal())
            {
                target.SetLeft(source.GetLeft().CloneNode());
            }
            else
            {
                CopyTerminals(source.GetLeft(), target.GetLeft());
            }
        }
    }

    /// <summary>
    /// Copy positions and waste pieces of a chain to a repeated chain
    /// </summary>
    private void CopyChain(NodeChain source, NodeChain target)
    {
        if (target == null || source == null)
        {
            return;
        }

        target.FixedX = source.FixedX;
        target.FixedY = source.FixedY;
        CopyTerminals(source.Root, target.Root);

        NodeChain copy;
        // A waste branch is cloned and put in front of the target's current branch: it becomes the
        // copy's next chain when the source waste had a next, and its branch otherwise. Recursion
        // then runs from the source branch into the copy.
        if (source.GetBranch() != null)
        {
            if (source.GetBranch().Root.IsTerminal())
            {
                copy = source.GetBranch().Clone();
                if (source.GetBranch().GetNext() != null)
                {
                    copy.SetNext(target.GetBranch());
                }
                else
                {
                    copy.SetBranch(target.GetBranch());
                }
                target.SetBranch(copy);
            }
            CopyChain(source.GetBranch(), target.GetBranch());
        }

        if (source.GetNext() != null)
        {
            if (source.GetNext().Root.IsTerminal())
            {
                copy = source.GetNext().Clone();
                if (source.GetNext().GetNext() != null)
                {
                    copy.SetNext(target.GetNext());
                }
                else
                {
                    copy.SetBranch(target.GetNext());
                }
                target.SetNext(copy);
            }
            CopyChain(source.GetNext(), target.GetNext());
        }
    }

    private void StorePositions(LayoutNode node)
    {
        if (node == null)
        {
            return;
        }

        // Layout coordinates are written into the chains, so repeated chains can take them over
        // through CopyChain.
        node.Owner.FixedX = node.X;
        node.Owner.FixedY = node.Y;
        StorePositions(node.LeftChild);
        StorePositions(node.RightChild);
    }

    private void MarkLocked(TreeNode node, int value2, int storedValue)
    {
        if (node == null)
        {
            return;
        }

        if (node.IsTerminal())
        {
            DualValueNode leaf = (DualValueNode)node;
            // A leaf is locked when either of its sizes equals the given value; TryPlaceGroup
            // passes 0 for the axis it does not lock.
            leaf.IsLocked = leaf.GetValue2() == value2 || leaf.GetStoredValue() == storedValue;
        }
        MarkLocked(node.GetLeft(), value2, storedValue);
        MarkLocked(node.GetRight(), value2, storedValue);
    }

    private void MarkLockedChains(NodeChain chain, int value2, int storedValue)
    {
        if (chain != null)
        {
            MarkLocked(chain.Root, value2, storedValue);
            MarkLockedChains(chain.GetBranch(), value2, storedValue);
            MarkLockedChains(chain.GetNext(), value2, storedValue);
        }
    }

    private void CollectLabels(bool horizontal, TreeNode node, List<LabeledArc> inner, List<LabeledArc> leaves,
                               int x, int y, ref int maxX, ref int maxY)
    {
        if (node == null)
        {
            return;
        }

        int height = GetHeight(node);
        int width = GetWidth(node);
        // One rectangle per tree node at its computed position. Inner nodes are labelled with
        // their magnitude and waste leaves with an empty value, and the child offsets follow the
        // same packing rules as FillTree.
        LabeledArc label = new LabeledArc(height, width);
        label.SetX(x);
        label.SetY(y);
        label.SetLabelText(string.Format(StringResolver.Resolve(-605691207),
                                         node.IsTerminal() ? string.Empty : node.GetMagnitude().ToString(), x, y));
        label.SetLabelIndex(0);
        if (node.IsTerminal())
        {
            leaves.Add(label);
        }
        else
        {
            inner.Add(label);
        }
        // The largest right and bottom edges are kept so the drawing can grow past the board when
        // pieces overhang it.
        maxX = Math.Max(maxX, (int)label.GetRight());
        maxY = Math.Max(maxY, (int)label.GetBottom());

        if (horizontal)
        {
            CollectLabels(horizontal, node.GetLeft(), inner, leaves, x, y + width, ref maxX, ref maxY);
            CollectLabels(!horizontal, node.GetRight(), inner, leaves, x + height, y, ref maxX, ref maxY);
        }
        else
        {
            CollectLabels(horizontal, node.GetLeft(), inner, leaves, x + height, y, ref maxX, ref maxY);
            CollectLabels(!horizontal, node.GetRight(), inner, leaves, x, y + width, ref maxX, ref maxY);
        }
    }

    private void CollectChainLabels(NodeChain chain, List<LabeledArc> inner, List<LabeledArc> leaves,
                                    Dictionary<NodeChain, LayoutNode> placed, int x, int y, ref int maxX, ref int maxY)
    {
        if (chain == null)
        {
            return;
        }

        CollectLabels(chain.IsHorizontal, chain.Root, inner, leaves, x, y, ref maxX, ref maxY);
        // Linked chains are drawn shifted by this chain's total size. Chains that have their own
        // layout node are skipped here, because CollectNodeLabels draws them at their own
        // position.
        int width = SumHeights(chain, true);
        int height = SumWidths(chain, true);
        if (chain.IsHorizontal)
        {
            if (chain.GetNext() != null && !placed.ContainsKey(chain.GetNext()))
            {
                CollectChainLabels(chain.GetNext(), inner, leaves, placed, x + width, y, ref maxX, ref maxY);
            }
            if (chain.GetBranch() != null && !placed.ContainsKey(chain.GetBranch()))
            {
                CollectChainLabels(chain.GetBranch(), inner, leaves, placed, x, y + height, ref maxX, ref maxY);
            }
        }
        else
        {
            if (chain.GetNext() != null && !placed.ContainsKey(chain.GetNext()))
            {
                CollectChainLabels(chain.GetNext(), inner, leaves, placed, x, y + height, ref maxX, ref maxY);
            }
            if (chain.GetBranch() != null && !placed.ContainsKey(chain.GetBranch()))
            {
                CollectChainLabels(chain.GetBranch(), inner, leaves, placed, x + width, y, ref maxX, ref maxY);
            }
        }
    }

    private void CollectNodeLabels(LayoutNode node, List<LabeledArc> inner, List<LabeledArc> leaves,
                                   Dictionary<NodeChain, LayoutNode> placed, ref int maxX, ref int maxY)
    {
        if (node == null)
        {
            return;
        }

        CollectChainLabels(node.Owner, inner, leaves, placed, node.X, node.Y, ref maxX, ref maxY);
        CollectNodeLabels(node.LeftChild, inner, leaves, placed, ref maxX, ref maxY);
        CollectNodeLabels(node.RightChild, inner, leaves, placed, ref maxX, ref maxY);
    }

    /// <summary>
    /// Draw the current layout to a PNG image
    /// </summary>
    private bool SaveSnapshot(LayoutNode root, string path, int size)
    {
        LayerCollection layers;
        double width;
        GridLabelRenderer innerLayer;
        HighlightStyle leafLayer;
        double height;
        int imageWidth, i, j;
        List<LabeledArc> inner, leaves;
        double ratio;
        int imageHeight;
        Dictionary<NodeChain, LayoutNode> placed;
        ChartItem frameLayer;
        int maxX = 0;
        int maxY = 0;

        inner = new List<LabeledArc>();
        leaves = new List<LabeledArc>();
        placed = new Dictionary<NodeChain, LayoutNode>();
        // Records which chains have their own layout node, so each one is drawn once.
        root.RegisterNodes(placed);
        CollectNodeLabels(root, inner, leaves, placed, ref maxX, ref maxY);

        if (size < 50)
        {
            size = 50;
        }

        // A file that cannot be deleted ends the snapshot with false instead of an exception.
        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
                return false;
            }
        }

        width = MaxRows;
        height = MaxColumns;
        // The longer side gets size pixels. For example, a board of 3000 by 1500 with size 2000
        // gives a ratio of 2 and a 2000 by 1000 image.
        ratio = width / height;
        if (ratio > 1d)
        {
            imageWidth = size;
            imageHeight = (int)Math.Ceiling(size / ratio);
        }
        else
        {
            imageHeight = size;
            imageWidth = (int)Math.Ceiling(size * ratio);
        }

        layers = new LayerCollection();
        frameLayer = new ChartItem();
        // A frame as large as the board itself is drawn before the overhang extent is applied
        // below.
        TreeNode2 frame = new TreeNode2(width, height, 0, string.Empty);
        frameLayer.AddItem(frame);
        layers.Add(frameLayer);

        width = Math.Max(width, (double)maxX);
        height = Math.Max(height, (double)maxY);

        innerLayer = new GridLabelRenderer();
        innerLayer.SetShowTopLabels(true);
        innerLayer.SetUseGradient(false);
        layers.Add(innerLayer);
        innerLayer.SetGroupCount(1);
        for (i = 0; i < inner.Count; i++)
        {
            innerLayer.AddItem(inner[i]);
        }

        leafLayer = new HighlightStyle();
        leafLayer.SetShowTopLabels(true);
        leafLayer.SetUseGradient(false);
        layers.Add(leafLayer);
        leafLayer.SetGroupCount(1);
        for (j = 0; j < leaves.Count; j++)
        {
            leafLayer.AddItem(leaves[j]);
        }

        layers.RefreshExtent();
        layers.GetView().SetViewport(new Rectangle(0, 0, imageWidth - 1, imageHeight - 1));
        // Maps board units to pixels; the bitmap is one pixel larger than the viewport on each
        // axis.
        layers.GetView().SetScale(width / imageWidth);
        layers.ApplyZoomAll();
        layers.ResizeAll();

        using (Bitmap bitmap = new Bitmap(imageWidth + 1, imageHeight + 1))
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The device context is released in finally so the Graphics object can still be
                // used and disposed if drawing throws.
                IntPtr hdc = graphics.GetHdc();
                try
                {
                    layers.DrawAll(hdc);
                }
                finally
                {
                    graphics.ReleaseHdc(hdc);
                }
            }
            bitmap.Save(path, ImageFormat.Png);
        }
        return true;
    }

    /// <summary>
    /// Place a group, fill its waste and copy the result to the repeated boards
    /// </summary>
    protected override bool TryPlaceGroup(CutSequence sequence, int start, int count, int width, int height, bool keepMode)
    {
        LayoutNode root;
        NodeChain chain = sequence[start];
        targetWidth = width;
        targetHeight = height;
        bool debug = false;
        visitedPositions.Clear();

        root = Evaluator.Layout(chain, false, width, height, Tolerance, debug);
        // Snapping is on when the flag is set or the search depth is below 6; with snapping on,
        // the optimisation step is skipped.
        constraints.SnapEnabled = IsFlagEnabled() || GetSearchDepth() < 6;
        if (keepMode || !ReorderAllowed || !MergeAllowed)
        {
            constraints.Mode = FillMode;
        }
        else
        {
            constraints.Mode = ConstraintMode.None;
        }
        constraints.SkipAdjustments = IsBounded;
        constraints.BuildLayout(root, width, height, Tolerance, GetSearchDepth(), debug);

        // Unbounded boards are filled, optionally optimised and validated, and an invalid layout
        // makes the placement fail. Bounded boards only get the strip at the right edge filled.
        if (!IsBounded)
        {
            FillAllGaps(root, debug);
            if (!constraints.SnapEnabled && !IsAligned)
            {
                root = Optimize(root, width, height, debug);
            }
            if (!Validate(root, debug))
            {
                return false;
            }
        }
        else
        {
            FillRightmost(root);
        }

        int i;
        // A covered area that differs from the target is treated as an error rather than a failed
        // placement.
        int areaCheck = CompareArea(chain);
        if (areaCheck != 0)
        {
            throw new Exception(string.Format(StringResolver.Resolve(-605691305),
                areaCheck > 0 ? StringResolver.Resolve(-605691380) : StringResolver.Resolve(-605691385)));
        }

        StorePositions(root);
        // Horizontal mode locks leaves whose stored value equals the height, and Vertical mode
        // locks leaves whose value2 equals the width; other modes lock nothing.
        switch (FillMode)
        {
            case ConstraintMode.Horizontal:
                MarkLockedChains(chain, 0, height);
                break;
            case ConstraintMode.Vertical:
                MarkLockedChains(chain, width, 0);
                break;
        }

        // The first chain is the model for the group; with count 1 nothing is copied.
        for (i = 1; i < count; i++)
        {
            CopyChain(chain, sequence[start + i]);
        }
        return true;
    }

    /// <summary>
    /// A waste segment attached to a layout node
    /// </summary>
    private sealed class Gap
    {
        /// <summary>
        /// The waste leaf at the root of the branch or next chain; IsForward chooses which of the
        /// two, and Level and Offset give its start on the two axes.
        /// </summary>
        public DualValueNode Segment;
        public NodeChain Node;
        public LayoutNode Owner;
        public bool IsForward;
        public int Offset;
        public int Level;

        public Gap(LayoutNode owner, bool isForward)
        {
            Owner = owner;
            Node = owner.Owner;
            IsForward = isForward;
            // The segment is null when that chain's root is not a DualValueNode.
            NodeChain chain = IsForward ? Node.GetBranch() : Node.GetNext();
            Segment = chain.Root as DualValueNode;
        }

        public int OffsetEnd()
        {
            return Offset + Segment.GetValue2();
        }

        public int LevelEnd()
        {
            return Level + Segment.GetStoredValue();
        }

        private int FindVerticalRank(SegmentLayout layout, int x, int y)
        {
            // The outer borders at 0 and at the layout's tertiary index count as rank 0. Elsewhere
            // the rank comes from the vertical segment at x that covers y, and -1 means no such
            // segment was found.
            if (x == 0 || x == layout.GetTertiaryIndex())
            {
                return 0;
            }

            IndexCollection indices = layout.GetVerticalIndex().GetValues(x);
            for (int i = 0; i < indices.GetCount(); i++)
            {
                Segment segment = layout.GetSegments()[indices[i]];
                if (segment.StartY <= y && segment.EndY >= y)
                {
                    return segment.Rank;
                }
            }
            return -1;
        }

        private int FindHorizontalRank(SegmentLayout layout, int x, int y)
        {
            if (y == 0 || y == layout.GetSecondaryIndex())
            {
                return 0;
            }

            IndexCollection indices = layout.GetHorizontalIndex().GetValues(y);
            for (int i = 0; i < indices.GetCount(); i++)
            {
                Segment segment = layout.GetSegments()[indices[i]];
                if (segment.StartX <= x && segment.EndX >= x)
                {
                    return segment.Rank;
                }
            }
            return -1;
        }

        private bool IsOrderedAlongOffset(SegmentLayout layout, int first, int second, int third)
        {
            int firstRank = FindVerticalRank(layout, first, Level + 1);
            int secondRank = FindVerticalRank(layout, second, Level + 1);
            int thirdRank = FindVerticalRank(layout, third, Level + 1);
            // True when all three boundaries are found and the middle one has a rank at least as
            // high as both outer ones.
            return firstRank != -1 && secondRank != -1 && thirdRank != -1
                && firstRank <= secondRank && secondRank >= thirdRank;
        }

        private bool IsOrderedAlongLevel(SegmentLayout layout, int first, int second, int third)
        {
            int firstRank = FindHorizontalRank(layout, Offset + 1, first);
            int secondRank = FindHorizontalRank(layout, Offset + 1, second);
            int thirdRank = FindHorizontalRank(layout, Offset + 1, third);
            return firstRank != -1 && secondRank != -1 && thirdRank != -1
                && firstRank <= secondRank && secondRank >= thirdRank;
        }

        private bool IsIsolated()
        {
            if (IsForward)
            {
                // The other waste chain must have no next or branch chain, so detaching it drops
                // nothing else.
                return Node.GetBranch().GetNext() == null && Node.GetBranch().GetBranch() == null;
            }
            return Node.GetNext().GetNext() == null && Node.GetNext().GetBranch() == null;
        }

        private void Detach()
        {
            if (IsForward)
            {
                Node.SetBranch(null);
            }
            else
            {
                Node.SetNext(null);
            }

            // The layout node holding this segment is bypassed by its own child on the same side;
            // only the first match, checking right before left, is removed.
            if (Owner.RightChild != null && ReferenceEquals(Owner.RightChild.Owner.Root, Segment))
            {
                Owner.RightChild = Owner.RightChild.RightChild;
                return;
            }
            if (Owner.LeftChild != null && ReferenceEquals(Owner.LeftChild.Owner.Root, Segment))
            {
                Owner.LeftChild = Owner.LeftChild.LeftChild;
            }
        }

        /// <summary>
        /// Join a following segment of the same size into this one
        /// </summary>
        public bool TryMerge(SegmentLayout layout, Gap other)
        {
            // Example: at the same Level, a segment at Offset 0 with value2 40 and one at Offset
            // 40 with value2 30 and the same stored value merge into value2 70, and the second is
            // detached. Gaps at different Levels merge along the level axis instead.
            if (Level == other.Level)
            {
                if (Segment.GetStoredValue() == other.Segment.GetStoredValue()
                    && Offset + Segment.GetValue2() == other.Offset
                    && other.IsIsolated()
                    && IsOrderedAlongOffset(layout, Offset, other.Offset, other.OffsetEnd()))
                {
                    Segment.SetValue2(Segment.GetValue2() + other.Segment.GetValue2());
                    other.Detach();
                    return true;
                }
            }
            else if (Offset == other.Offset
                && Segment.GetValue2() == other.Segment.GetValue2()
                && Level + Segment.GetStoredValue() == other.Level
                && other.IsIsolated()
                && IsOrderedAlongLevel(layout, Level, other.Level, other.LevelEnd()))
            {
                Segment.SetStoredValue(Segment.GetStoredValue() + other.Segment.GetStoredValue());
                other.Detach();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Move the corner part of this segment to its neighbour waste piece
        /// </summary>
        public void AdjustNeighbor(SegmentLayout layout)
        {
            // Only a node with both a next and a branch chain has a neighbour piece to take over
            // the corner.
            if (Node.GetNext() == null || Node.GetBranch() == null)
            {
                return;
            }

            // Acts only when this segment reaches past both the owner's bottom and right edges,
            // meaning it covers the corner diagonal to the owner.
            if (LevelEnd() > Owner.GetBottomEdge() && OffsetEnd() > Owner.GetRightEdge())
            {
                TreeNode neighbor = IsForward ? Node.GetNext().Root : Node.GetBranch().Root;
                if (!neighbor.IsTerminal())
                {
                    return;
                }

                DualValueNode leaf = (DualValueNode)neighbor;
                if (Level == Owner.Y)
                {
                    // The sizes must fit together before the corner can move: along the owner's
                    // top either the combined widths or the combined heights must match, and along
                    // its left side the same holds with the axes swapped.
                    if (Owner.Width + Segment.GetValue2() != leaf.GetValue2()
                        && Owner.Height + leaf.GetStoredValue() != Segment.GetStoredValue())
                    {
                        return;
                    }
                }
                else if (Offset == Owner.X
                    && Owner.Height + Segment.GetStoredValue() != leaf.GetStoredValue()
                    && Owner.Width + leaf.GetValue2() != Segment.GetValue2())
                {
                    return;
                }

                int horizontalRank = FindHorizontalRank(layout, Owner.GetRightEdge() + 1, Owner.GetBottomEdge());
                int verticalRank = FindVerticalRank(layout, Owner.GetRightEdge(), Owner.GetBottomEdge() + 1);
                // The corner goes to whichever boundary through it has the lower rank, and -1
                // means that boundary is missing: a lower horizontal rank widens the neighbour and
                // cuts this segment to the owner's height. Equal ranks leave both pieces
                // unchanged.
                if (horizontalRank != -1 && horizontalRank < verticalRank)
                {
                    if (Level == Owner.Y)
                    {
                        leaf.SetValue2(leaf.GetValue2() + Segment.GetValue2());
                        Segment.SetStoredValue(Owner.Height);
                    }
                }
                else if (verticalRank != -1 && verticalRank < horizontalRank && Offset == Owner.X)
                {
                    leaf.SetStoredValue(leaf.GetStoredValue() + Segment.GetStoredValue());
                    Segment.SetValue2(Owner.Width);
                }
            }
        }
    }
}
