/*
 * Repairs a tree of rectangular layout nodes on a sheet of given width and height so that no node
 * leaves the sheet, overlaps another, or leaves a non-zero gap smaller than the tolerance. Route
 * first walks the tree in collect mode, which records the layout's extent and gathers a bounded
 * list of candidate nodes involved in conflicts. A depth-first Search then tries a few shifts for
 * each candidate, checks the whole tree at each leaf in fail-fast mode, and clones the cheapest
 * conflict-free arrangement. Each shift is reversed by an opposite MoveBy after its branch. Up to
 * three rounds run, and a true result from TryUpdate ends the work early.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SegmentRouter : ThrottledUpdater
{
    private int mWidth;                         // width of the sheet
    private int mHeight;                        // height of the sheet
    private int mMaxRight;                      // largest right edge of the layout
    private int mMaxBottom;                     // largest bottom edge of the layout
    private int mTolerance;                     // minimum gap between parts
    private LayoutNode mBestLayout;
    private LayoutNode mRoot;
    /// <summary>
    /// Cap on mCandidates: 8 with a tolerance and 12 without. Each candidate branches into at most
    /// five moves with a tolerance and three without, so a full search reaches at most 5^8 =
    /// 390,625 or 3^12 = 531,441 leaves.
    /// </summary>
    private int mMaxCandidates;
    /// <summary>
    /// This flag also switches HasConflicts between recording extents and checking the sheet
    /// bounds.
    /// </summary>
    private bool mCollectAll;                   // collect all conflicts instead of stopping at the first
    /// <summary>
    /// When set, a gap conflict between separated nodes also adds the upper or left node as a
    /// candidate.
    /// </summary>
    private bool mExtended;
    /// <summary>
    /// Leaves evaluated since TryUpdate was last polled.
    /// </summary>
    private int mUpdateCounter;
    private bool mSaveImages;
    /// <summary>
    /// Lowest total step cost recorded; 0 means no layout has been recorded yet.
    /// </summary>
    private int mBestCost;
    private int mCheckCount;
    private List<LayoutNode> mCandidates = new List<LayoutNode>();
    /// <summary>
    /// Scratch list of edge positions shared by FindBottomSlot and FindRightSlot, cleared at the
    /// start of each.
    /// </summary>
    private IndexCollection mEdges = new IndexCollection();

    public SegmentRouter()
    {
    }

    private bool IsHeightFit(int value)
    {
        return IsClear(mHeight - value);
    }

    private bool IsWidthFit(int value)
    {
        return IsClear(mWidth - value);
    }

    /// <summary>
    /// A gap is acceptable when it is zero or at least mTolerance in size. With tolerance 5, gaps
    /// of 0, 5 and -7 pass, but 3 and -2 fail. IsHeightFit and IsWidthFit apply this test to the
    /// space left at the sheet's bottom or right.
    /// </summary>
    private bool IsClear(int gap)
    {
        return gap == 0 || !(Math.Abs(gap) < mTolerance);
    }

    private bool IsWithinTolerance(int gap)
    {
        return Math.Abs(gap) <= mTolerance;
    }

    /// <summary>
    /// Returning at target skips its whole subtree. A match ends only its own branch, so when
    /// several nodes overlap [left, right) and start within tolerance of target's max bottom, the
    /// last one in traversal order is reported.
    /// </summary>
    private void FindBelow(LayoutNode node, LayoutNode target, int left, int right, ref LayoutNode found)
    {
        if ((object)node == (object)target)
            return;

        if (node.X < right && node.GetRightEdge() > left && Math.Abs(target.GetMaxBottom() - node.Y) <= mTolerance)
        {
            found = node;
            return;
        }
        if (node.LeftChild != null)
            FindBelow(node.LeftChild, target, left, right, ref found);
        if (node.RightChild != null)
            FindBelow(node.RightChild, target, left, right, ref found);
    }

    /// <summary>
    /// Mirror of FindBelow for nodes that overlap [top, bottom) and start within tolerance of
    /// target's max right.
    /// </summary>
    private void FindRightOf(LayoutNode node, LayoutNode target, int top, int bottom, ref LayoutNode found)
    {
        if ((object)node == (object)target)
            return;

        if (node.Y < bottom && node.GetBottomEdge() > top && Math.Abs(target.GetMaxRight() - node.X) <= mTolerance)
        {
            found = node;
            return;
        }
        if (node.LeftChild != null)
            FindRightOf(node.LeftChild, target, top, bottom, ref found);
        if (node.RightChild != null)
            FindRightOf(node.RightChild, target, top, bottom, ref found);
    }

    /// <summary>
    /// Counts parent steps from node until its parent is ancestor: 1 for a direct child, 2 for a
    /// grandchild, and 0 when ancestor is never reached.
    /// </summary>
    private int GetDistance(LayoutNode ancestor, LayoutNode node)
    {
        int distance = 1;
        for (; node != null && (object)node.Parent != (object)ancestor; node = node.Parent)
            distance++;

        if (node != null)
            return distance;
        return 0;
    }

    /// <summary>
    /// Evicts the candidate lying deepest below node. When no candidate descends from node, every
    /// distance is 0 and the first entry in the list is removed.
    /// </summary>
    private void RemoveFarthest(LayoutNode node)
    {
        int index = 0;
        int distance;
        int maxDistance = 0;
        for (int i = 0; i < mCandidates.Count; i++)
        {
            distance = GetDistance(node, mCandidates[i]);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                index = i;
            }
        }
        mCandidates.RemoveAt(index);
    }

    /// <summary>
    /// With followChain, the node found directly below (vertical) or to the right (horizontal) is
    /// added first, recursively, so a touching chain is collected together. node is then raised to
    /// the nearest ancestor-or-self that is a right child (vertical) or a left child (horizontal),
    /// or to the root. Search then shifts that node down or right.
    /// </summary>
    private void AddCandidate(LayoutNode node, bool followChain, bool vertical)
    {
        if (followChain)
        {
            LayoutNode neighbour = null;
            if (vertical)
            {
                FindBelow(mRoot, node, node.X, node.GetMaxRight(), ref neighbour);
                if (neighbour != null && !mCandidates.Contains(neighbour))
                    AddCandidate(neighbour, followChain, vertical);

                while (node.Parent != null && !node.IsRightChild())
                    node = node.Parent;
            }
            else
            {
                FindRightOf(mRoot, node, node.Y, node.GetMaxBottom(), ref neighbour);
                if (neighbour != null && !mCandidates.Contains(neighbour))
                    AddCandidate(neighbour, followChain, vertical);

                while (node.Parent != null && !node.IsLeftChild())
                    node = node.Parent;
            }
        }

        // At capacity, the candidate farthest below the new node is evicted first.
        if (!mCandidates.Contains(node))
        {
            if (mCandidates.Count >= mMaxCandidates)
                RemoveFarthest(node);
            mCandidates.Add(node);
        }
    }

    /// <summary>
    /// A node qualifies unless it is the root or other lies left of it; a right child qualifies
    /// only when it is wider than its parent. IsVerticalCandidate mirrors this using Y, left
    /// children and height.
    /// </summary>
    private bool IsHorizontalCandidate(LayoutNode node, LayoutNode other)
    {
        if (node.Parent == null)
            return false;
        if (other.X < node.X)
            return false;

        bool result = true;
        if (node.IsRightChild())
            result = node.Width > node.Parent.Width;
        return result;
    }

    private bool IsVerticalCandidate(LayoutNode node, LayoutNode other)
    {
        if (node.Parent == null)
            return false;
        if (other.Y < node.Y)
            return false;

        bool result = true;
        if (node.IsLeftChild())
            result = node.Height > node.Parent.Height;
        return result;
    }

    /// <summary>
    /// Walks up through right-child links, checking node and each ancestor reached that way (but
    /// not the root) for membership in mCandidates.
    /// </summary>
    private bool HasCandidateInRightChain(LayoutNode node)
    {
        for (; node != null && node.Parent != null; node = node.Parent)
        {
            if (mCandidates.Contains(node))
                return true;
            if (!node.IsRightChild())
                return false;
        }
        return false;
    }

    /// <summary>
    /// A horizontal gap that is not clear is a conflict. Otherwise, unless left reaches clearly
    /// below right, the code scans the right-child chain where each child starts at its parent's
    /// bottom edge. It reports a conflict when an end node's top is not level with right's end
    /// bottom, is not at least mTolerance below it, and its right edge leaves an unclear gap to
    /// right.X. The scan stops at the first end node whose right edge passes right.X.
    /// </summary>
    private bool ConflictsHorizontally(LayoutNode left, LayoutNode right)
    {
        if (!IsClear(right.X - left.GetRightEdge()))
            return true;

        if (left.GetBottomEdge() >= right.GetBottomEdge() && IsClear(left.GetBottomEdge() - right.GetBottomEdge()))
            return false;

        bool result = false;
        for (LayoutNode child = left.RightChild; child != null && child.Y == child.Parent.GetBottomEdge(); child = child.RightChild)
        {
            LayoutNode end = child.GetEndNode();
            if (end.GetRightEdge() > right.X)
                break;

            if (right.GetEndBottom() != end.Y && right.GetEndBottom() > end.Y - mTolerance && !IsClear(right.X - end.GetRightEdge()))
                return true;
        }
        return result;
    }

    private bool HasCandidateInLeftChain(LayoutNode node)
    {
        for (; node != null && node.Parent != null; node = node.Parent)
        {
            if (mCandidates.Contains(node))
                return true;
            if (!node.IsLeftChild())
                return false;
        }
        return false;
    }

    /// <summary>
    /// Mirror of ConflictsHorizontally along the left-child chain. A match whose end node is
    /// already a candidate does not end the scan, but the result is still true once any match has
    /// been seen.
    /// </summary>
    private bool ConflictsVertically(LayoutNode upper, LayoutNode lower)
    {
        if (!IsClear(lower.Y - upper.GetBottomEdge()))
            return true;

        if (upper.GetRightEdge() >= lower.GetRightEdge() && IsClear(upper.GetRightEdge() - lower.GetRightEdge()))
            return false;

        bool result = false;
        for (LayoutNode child = upper.LeftChild; child != null && child.X == child.Parent.GetRightEdge(); child = child.LeftChild)
        {
            LayoutNode end = child.GetEndBottomNode();
            if (end.GetBottomEdge() > lower.Y)
                break;

            if (lower.GetEndRight() != end.X && lower.GetEndRight() > end.X - mTolerance && !IsClear(lower.Y - end.GetBottomEdge()))
            {
                result = true;
                if (!mCandidates.Contains(end))
                    return true;
            }
        }
        return result;
    }

    /// <summary>
    /// Checks node against other and all of other's subtree, children before other itself.
    /// Rectangles sharing only an edge count as separated. With a tolerance, separated nodes whose
    /// spans overlap on one axis are tested for too-small gaps, and the lower or right node joins
    /// the candidates. Overlapping nodes are always a conflict and are added as candidates in each
    /// direction their rule allows.
    /// </summary>
    private bool CheckOverlaps(LayoutNode node, LayoutNode other)
    {
        mCheckCount++;
        bool found = false;
        if (other.LeftChild != null && CheckOverlaps(node, other.LeftChild))
        {
            found = true;
            if (!mCollectAll)
                return found;
        }
        if (other.RightChild != null && CheckOverlaps(node, other.RightChild))
        {
            found = true;
            if (!mCollectAll)
                return found;
        }

        if ((object)node != (object)other)
        {
            LayoutNode upper, left, lower, right;
            bool separated = node.Y >= other.GetBottomEdge() || node.X >= other.GetRightEdge() ||
                node.GetBottomEdge() <= other.Y || !(node.GetRightEdge() > other.X);
            if (separated)
            {
                if (mTolerance > 0)
                {
                    if (node.X < other.GetRightEdge() && node.GetRightEdge() > other.X)
                    {
                        upper = node.Y > other.Y ? other : node;
                        lower = node.Y > other.Y ? node : other;
                        if (ConflictsVertically(upper, lower))
                        {
                            if (mExtended && !HasCandidateInLeftChain(upper))
                                AddCandidate(upper, false, true);
                            AddCandidate(lower, true, true);
                            found = true;
                        }
                    }
                    if (node.Y < other.GetBottomEdge() && node.GetBottomEdge() > other.Y)
                    {
                        left = node.X > other.X ? other : node;
                        right = node.X > other.X ? node : other;
                        if (ConflictsHorizontally(left, right))
                        {
                            if (mExtended && !HasCandidateInRightChain(left))
                                AddCandidate(left, false, false);
                            AddCandidate(right, true, false);
                            found = true;
                        }
                    }
                }
            }
            else
            {
                found = true;
                if (IsHorizontalCandidate(node, other))
                    AddCandidate(node, true, true);
                if (IsVerticalCandidate(node, other))
                    AddCandidate(node, true, false);
                if (IsHorizontalCandidate(other, node))
                    AddCandidate(other, true, true);
                if (IsVerticalCandidate(other, node))
                    AddCandidate(other, true, false);
            }
        }
        return found;
    }

    /// <summary>
    /// In collect mode every node is visited, extents are tracked and bounds are not checked;
    /// otherwise the first conflict returns at once. Each node is compared with the whole tree, so
    /// every pair is examined from both sides. Owner.RightFirst chooses which child subtree is
    /// walked first.
    /// </summary>
    private bool HasConflicts(LayoutNode node)
    {
        if (mCollectAll)
        {
            mMaxRight = Math.Max(mMaxRight, node.GetRightEdge());
            mMaxBottom = Math.Max(mMaxBottom, node.GetBottomEdge());
        }
        else
        {
            if (node.X < 0 || node.Y < 0 || node.GetRightEdge() > mWidth || node.GetBottomEdge() > mHeight)
                return true;

            // A leftover strip at the sheet's right or bottom is also a conflict when it is
            // non-zero and narrower than the tolerance, for example a width of 1000, tolerance 5
            // and a right edge of 997.
            if (mTolerance > 0)
            {
                if (!IsClear(node.GetRightEdge() - mWidth) || !IsClear(node.GetBottomEdge() - mHeight))
                    return true;
            }
        }

        bool found = false;
        if (node.Owner.RightFirst)
        {
            if (node.RightChild != null && HasConflicts(node.RightChild))
            {
                found = true;
                if (!mCollectAll)
                    return found;
            }
            if (node.LeftChild != null && HasConflicts(node.LeftChild))
            {
                found = true;
                if (!mCollectAll)
                    return found;
            }
        }
        else
        {
            if (node.LeftChild != null && HasConflicts(node.LeftChild))
            {
                found = true;
                if (!mCollectAll)
                    return found;
            }
            if (node.RightChild != null && HasConflicts(node.RightChild))
            {
                found = true;
                if (!mCollectAll)
                    return found;
            }
        }

        if (mCollectAll)
        {
            if (CheckOverlaps(node, mRoot))
                return true;
        }
        else
        {
            found = found || CheckOverlaps(node, mRoot);
        }
        return found;
    }

    /// <summary>
    /// Returns false when a node outside target's subtree spans target.X and has its top in [limit,
    /// target.Y), meaning target moved down from limit across it. IsPathClearX does the same for
    /// rightward moves.
    /// </summary>
    private bool IsPathClearY(LayoutNode node, LayoutNode target, int limit)
    {
        if (node == null || (object)node == (object)target)
            return true;

        if (node.Y >= limit && node.X < target.X && node.GetRightEdge() > target.X && node.Y < target.Y)
            return false;

        return IsPathClearY(node.LeftChild, target, limit) && IsPathClearY(node.RightChild, target, limit);
    }

    private bool IsPathClearX(LayoutNode node, LayoutNode target, int limit)
    {
        if (node == null || (object)node == (object)target)
            return true;

        if (node.X >= limit && node.Y < target.Y && node.GetBottomEdge() > target.Y && node.X < target.X)
            return false;

        return IsPathClearX(node.LeftChild, target, limit) && IsPathClearX(node.RightChild, target, limit);
    }

    /// <summary>
    /// Applies the shift and checks a positive move against the sheet's remaining space and the
    /// path it crossed. If that passes, it recurses into the next candidate with the step cost
    /// added, then calls MoveBy with the opposite shift so sibling branches start from the
    /// unshifted node. A zero shift skips the checks.
    /// </summary>
    private void TryMove(int index, int cost, int dx, int dy, int stepCost)
    {
        LayoutNode node = mCandidates[index];
        node.MoveBy(dx, dy);

        bool ok = true;
        if (dx > 0)
            ok = IsWidthFit(node.GetMaxRight()) && IsPathClearX(mRoot, node, node.X - dx);
        else if (dy > 0)
            ok = IsHeightFit(node.GetMaxBottom()) && IsPathClearY(mRoot, node, node.Y - dy);

        if (ok)
            Search(index + 1, cost + stepCost);

        node.MoveBy(-dx, -dy);
    }

    /// <summary>
    /// Finds the largest bottom edge not beyond limit among nodes that overlap [left, right),
    /// outside target's subtree. FindMaxRight mirrors this on the other axis.
    /// </summary>
    private void FindMaxBottom(LayoutNode node, LayoutNode target, int left, int right, int limit, ref int maxBottom)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetRightEdge() > left && node.X < right && node.GetBottomEdge() <= limit && node.GetBottomEdge() > maxBottom)
            maxBottom = node.GetBottomEdge();

        if (node.LeftChild != null)
            FindMaxBottom(node.LeftChild, target, left, right, limit, ref maxBottom);
        if (node.RightChild != null)
            FindMaxBottom(node.RightChild, target, left, right, limit, ref maxBottom);
    }

    /// <summary>
    /// Gathers the bottom edges of nodes overlapping target's horizontal extent that lie below
    /// target's top or within tolerance of it.
    /// </summary>
    private void CollectBottomEdges(LayoutNode node, LayoutNode target)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetRightEdge() > target.X && node.X < target.GetMaxRight())
        {
            if (node.GetBottomEdge() > target.Y || IsWithinTolerance(node.GetBottomEdge() - target.Y))
                mEdges.Add(node.GetBottomEdge());
        }

        if (node.LeftChild != null)
            CollectBottomEdges(node.LeftChild, target);
        if (node.RightChild != null)
            CollectBottomEdges(node.RightChild, target);
    }

    /// <summary>
    /// Fails when any two neighbouring collected edges are too close to be clear of each other.
    /// Otherwise it takes the first edge after sorting as target's new top, and succeeds only if
    /// target's extent still fits within the sheet height. With no edges, found is left as passed
    /// in.
    /// </summary>
    private void FindBottomSlot(LayoutNode node, ref int position, ref bool found)
    {
        mEdges.SetCount(0);
        CollectBottomEdges(mRoot, node);
        if (mEdges.GetCount() == 0)
            return;

        mEdges.Sort(false);
        for (int i = 0; i < mEdges.GetCount() - 1; i++)
        {
            found = IsClear(mEdges[i] - mEdges[i + 1]);
            if (!found)
                return;
        }

        position = mEdges[0];
        int size = node.GetMaxBottom() - node.Y;
        found = position + size <= mHeight;
    }

    /// <summary>
    /// Looks for a node overlapping target's horizontal extent whose top lies below position. The
    /// free space above that node, measured from the nearest bottom edge above it (or 0 when there
    /// is none), must exceed target's extent. Each hit raises position to that node's top, so later
    /// hits must lie farther down.
    /// </summary>
    private void FindGapBelow(LayoutNode node, LayoutNode target, ref int position, ref bool found)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetRightEdge() > target.X && node.X < target.GetMaxRight() && node.Y > position)
        {
            int size = target.GetMaxBottom() - target.Y;
            int bottom = 0;
            FindMaxBottom(mRoot, target, target.X, target.GetMaxRight(), node.Y, ref bottom);
            if (node.Y - bottom > size)
            {
                position = node.Y;
                found = true;
            }
        }

        if (node.LeftChild != null)
            FindGapBelow(node.LeftChild, target, ref position, ref found);
        if (node.RightChild != null)
            FindGapBelow(node.RightChild, target, ref position, ref found);
    }

    private void FindMaxRight(LayoutNode node, LayoutNode target, int top, int bottom, int limit, ref int maxRight)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetBottomEdge() > top && node.Y < bottom && node.GetRightEdge() <= limit && node.GetRightEdge() > maxRight)
            maxRight = node.GetRightEdge();

        if (node.LeftChild != null)
            FindMaxRight(node.LeftChild, target, top, bottom, limit, ref maxRight);
        if (node.RightChild != null)
            FindMaxRight(node.RightChild, target, top, bottom, limit, ref maxRight);
    }

    private void FindGapRight(LayoutNode node, LayoutNode target, ref int position, ref bool found)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetBottomEdge() > target.Y && node.Y < target.GetMaxBottom() && node.X > position)
        {
            int size = target.GetMaxRight() - target.X;
            int right = 0;
            FindMaxRight(mRoot, target, target.Y, target.GetMaxBottom(), node.X, ref right);
            if (node.X - right > size)
            {
                position = node.X;
                found = true;
            }
        }

        if (node.LeftChild != null)
            FindGapRight(node.LeftChild, target, ref position, ref found);
        if (node.RightChild != null)
            FindGapRight(node.RightChild, target, ref position, ref found);
    }

    private void CollectRightEdges(LayoutNode node, LayoutNode target)
    {
        if ((object)node == (object)target)
            return;

        if (node.GetBottomEdge() > target.Y && node.Y < target.GetMaxBottom())
        {
            if (node.GetRightEdge() > target.X || IsWithinTolerance(node.GetRightEdge() - target.X))
                mEdges.Add(node.GetRightEdge());
        }

        if (node.LeftChild != null)
            CollectRightEdges(node.LeftChild, target);
        if (node.RightChild != null)
            CollectRightEdges(node.RightChild, target);
    }

    private void FindRightSlot(LayoutNode node, ref int position, ref bool found)
    {
        mEdges.SetCount(0);
        CollectRightEdges(mRoot, node);
        if (mEdges.GetCount() == 0)
            return;

        mEdges.Sort(false);
        for (int i = 0; i < mEdges.GetCount() - 1; i++)
        {
            found = IsClear(mEdges[i] - mEdges[i + 1]);
            if (!found)
                return;
        }

        position = mEdges[0];
        int size = node.GetMaxRight() - node.X;
        found = position + size <= mWidth;
    }

    private void Search(int index, int cost)
    {
        // At a leaf, the whole tree is checked in fail-fast mode. A conflict-free layout is cloned
        // when it is the first one found or cheaper than the best so far.
        if (index >= mCandidates.Count)
        {
            // TryUpdate is polled once every 1000 leaves. After it returns true the counter is not
            // reset, so each later leaf polls again and returns.
            if (mUpdateCounter >= 1000)
            {
                if (TryUpdate())
                    return;
                mUpdateCounter = 0;
            }
            mUpdateCounter++;

            if (!HasConflicts(mRoot))
            {
                if (mBestCost == 0 || cost < mBestCost)
                {
                    mBestLayout = mRoot.Clone();
                    mBestCost = cost;
                }
            }
            return;
        }

        LayoutNode node;
        int dx, dy;
        int position = 0;
        dx = 0;
        dy = 0;
        int stepCost = 0;

        // The unmoved position is always tried first, at no extra cost.
        TryMove(index, cost, dx, dy, stepCost);

        node = mCandidates[index];
        bool found = false;
        // Right children are moved down; all other nodes are moved right.
        if (node.IsRightChild())
        {
            // Tries, in order: a gap whose lower node will receive node's max bottom, then a slot
            // at the collected bottom edges, then flush with the sheet bottom. Example: height
            // 1000, node.Y 200 and max bottom 350 give an extent of 150, a flush position of 850
            // and dy 650.
            position = node.GetMaxBottom();
            FindGapBelow(mRoot, node, ref position, ref found);
            if (!found)
            {
                position = node.Y;
                FindBottomSlot(node, ref position, ref found);
                if (!found)
                    position = mHeight - (node.GetMaxBottom() - node.Y);
            }
            else
            {
                // position held the top of the node to sit on; subtracting the extent turns it
                // into node's new Y.
                position -= node.GetMaxBottom() - node.Y;
            }

            dy = position - node.Y;
            // With a tolerance, a move whose new Y is within the sheet height costs only
            // mTolerance - 1 (4 for tolerance 5) instead of its distance. That is cheaper than the
            // plain tolerance shift below.
            stepCost = mTolerance > 0 && position <= mHeight ? mTolerance - 1 : dy;
            TryMove(index, cost, dx, dy, stepCost);

            // A found gap or slot also gets the flush-to-bottom alternative.
            if (found)
            {
                position = mHeight - (node.GetMaxBottom() - node.Y);
                dy = position - node.Y;
                stepCost = mTolerance > 0 ? mTolerance - 1 : dy;
                TryMove(index, cost, dx, dy, stepCost);
            }

            // Two more tries: the last move shortened by mTolerance (645 in the example above),
            // and a plain shift by mTolerance, each costing its distance.
            if (mTolerance > 0)
            {
                dy -= mTolerance;
                if (dy > 0)
                    TryMove(index, cost, dx, dy, dy);

                dy = mTolerance;
                TryMove(index, cost, dx, dy, dy);
            }
        }
        else
        {
            // Same sequence along the X axis, using the sheet width.
            position = node.GetMaxRight();
            FindGapRight(mRoot, node, ref position, ref found);
            if (!found)
            {
                position = node.X;
                FindRightSlot(node, ref position, ref found);
                if (!found)
                    position = mWidth - (node.GetMaxRight() - node.X);
            }
            else
            {
                position -= node.GetMaxRight() - node.X;
            }

            dx = position - node.X;
            stepCost = mTolerance > 0 && position <= mWidth ? mTolerance - 1 : dx;
            TryMove(index, cost, dx, dy, stepCost);

            if (found)
            {
                position = mWidth - (node.GetMaxRight() - node.X);
                dx = position - node.X;
                stepCost = mTolerance > 0 ? mTolerance - 1 : dx;
                TryMove(index, cost, dx, dy, stepCost);
            }

            if (mTolerance > 0)
            {
                dx -= mTolerance;
                if (dx > 0)
                    TryMove(index, cost, dx, dy, dx);

                dx = mTolerance;
                TryMove(index, cost, dx, dy, dx);
            }
        }
    }

    private bool SaveImage(LayoutNode node, string fileName, int size)
    {
        return node.SaveAsPng(fileName, mWidth, mHeight, size);
    }

    /// <summary>
    /// Returns root itself when there is no conflict or TryUpdate returns true; otherwise it
    /// returns the cheapest repaired clone. Throws when the layout's extent exceeds the sheet or no
    /// round finds a layout. The numbers passed to SaveImage are forwarded as size to SaveAsPng.
    /// </summary>
    public LayoutNode Route(LayoutNode root, int width, int height, int tolerance, bool saveImages)
    {
        mCheckCount = 0;
        mMaxRight = 0;
        mMaxBottom = 0;
        mWidth = width;
        mHeight = height;
        mTolerance = tolerance;
        mMaxCandidates = mTolerance > 0 ? 8 : 12;
        mBestLayout = null;
        mRoot = root;
        mCandidates.Clear();
        mCollectAll = true;
        mExtended = false;
        mSaveImages = saveImages;

        if (saveImages)
            SaveImage(root, StringResolver.Resolve(-605690720), 1700);

        // Collect mode gathers the candidates and the extents checked just below.
        if (HasConflicts(mRoot))
        {
            if (TryUpdate())
                return root;

            if (mMaxRight > mWidth)
                throw new Exception(StringResolver.Resolve(-605690810));
            if (mMaxBottom > mHeight)
                throw new Exception(StringResolver.Resolve(-605690810));

            mCollectAll = false;
            mBestCost = 0;
            Search(0, 0);

            // Second round: candidates are recollected with extended rules, but the search itself
            // runs with mExtended off.
            if (mBestLayout == null)
            {
                mExtended = true;
                mCandidates.Clear();
                mCollectAll = true;
                if (HasConflicts(mRoot))
                {
                    mExtended = false;
                    if (TryUpdate())
                        return root;

                    mCollectAll = false;
                    mBestCost = 0;
                    Search(0, 0);

                    // The third round keeps mExtended on during the search as well.
                    if (mBestLayout == null)
                    {
                        mExtended = true;
                        mCandidates.Clear();
                        mCollectAll = true;
                        if (HasConflicts(mRoot))
                        {
                            if (TryUpdate())
                                return root;

                            mCollectAll = false;
                            mBestCost = 0;
                            Search(0, 0);
                        }
                    }
                }
            }

            if (mBestLayout == null)
                throw new Exception(StringResolver.Resolve(-605690810));

            if (saveImages)
                SaveImage(mBestLayout, StringResolver.Resolve(-605690776), 2000);

            return mBestLayout;
        }
        return root;
    }
}
