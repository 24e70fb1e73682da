/*
 * Turns a tree of pieces placed on a rectangular sheet into an ordered list of cut lines. Arrange
 * orients every drawing's nodes, lays out each chain with treeWalker, places the pieces through
 * ArrangeLayout and PlaceNode, and attaches the resulting BranchNode chain to Network; Compute
 * does the same for an already built LayoutNode tree. Placement feeds rectangle edges or angled
 * cuts into rawSegments, which are deduplicated by a string key. BuildSegments then merges
 * collinear pieces and splits the sheet recursively guillotine-style, ranking each cut by its
 * nesting depth before sorting. Sheet width and height come from GetTertiaryIndex and
 * GetSecondaryIndex, and all placement works in integer grid units that are multiplied by scale
 * only for output.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using System.Runtime.InteropServices;




[ComVisible(false)]
public sealed class SegmentLayout : ComponentTree
{
    /// <summary>
    /// Index of the chain being processed in Arrange; together with offset it gives each placed arc
    /// its label index.
    /// </summary>
    private int currentIndex;
    /// <summary>
    /// Number of non-terminal nodes placed since the last Arrange call; read through
    /// GetPlacedCount.
    /// </summary>
    private int placedCount;
    private int totalCount;
    public GeometryCollection Network;
    /// <summary>
    /// Holds one LabeledArc per node magnitude, which PlaceNode reads and updates; an empty list
    /// makes Validate fail.
    /// </summary>
    public ItemList Items2;
    public ItemList Output;
    /// <summary>
    /// Multiplier from integer grid units to output coordinates; angleTolerance is also divided by
    /// it before sine offsets are computed.
    /// </summary>
    public double scale;
    /// <summary>
    /// Per-node flags, indexed by node magnitude, that arc angle swapping is matched to outside
    /// direct mode.
    /// </summary>
    public BitArray flipStates;
    /// <summary>
    /// Added to currentIndex both to pick the Network entry and to form label indices.
    /// </summary>
    public int offset;
    public int gridUnit;
    /// <summary>
    /// Tolerance in output units; a value of zero or less turns off the sine-based offsets.
    /// </summary>
    public double angleTolerance;
    /// <summary>
    /// When set, only vertical rectangle edges are recorded, raw segments are used without merging
    /// or splitting, and chains are laid out in a single row.
    /// </summary>
    public bool directMode;
    /// <summary>
    /// When set, placed nodes add angled cuts instead of rectangle outlines.
    /// </summary>
    public bool rotatedMode;

    /// <summary>
    /// Cut segments as recorded during placement, before merging; segmentKeys maps each key to its
    /// position here, so a repeated edge is stored only once.
    /// </summary>
    private List<Segment> rawSegments = new List<Segment>();
    private Dictionary<string, int> segmentKeys = new Dictionary<string, int>();
    /// <summary>
    /// Final segments after merging and splitting; BuildIndexes has to run again whenever this list
    /// grows, because the indexes hold positions into it.
    /// </summary>
    private List<Segment> segments = new List<Segment>();
    /// <summary>
    /// Maps a y coordinate to the horizontal segments on it; verticalIndex does the same for x
    /// coordinates and vertical segments.
    /// </summary>
    private BucketIndex horizontalIndex = new BucketIndex();
    private BucketIndex verticalIndex = new BucketIndex();
    /// <summary>
    /// Set by Validate or CheckUnassigned; a non-empty value stops Arrange.
    /// </summary>
    private string errorMessage = string.Empty;
    protected TreeLayout treeWalker = new TreeLayout();


    /// <summary>
    /// Start value of a node: 0 for null, the stored value for a terminal node, and otherwise the
    /// height of the Nodes rectangle picked by the node's magnitude; treeWalker reads it through
    /// GetValue.
    /// </summary>
    public override int ComputeStartValue(TreeNode node)
    {
        if (node == null)
        {
            return 0;
        }
        if (node.IsTerminal())
        {
            return ((DualValueNode)node).GetStoredValue();
        }
        RotatableRect rect = Nodes[node.GetMagnitude()];
        return rect.Height;
    }

    /// <summary>
    /// Counterpart of ComputeStartValue that gives GetValue2 for terminal nodes and the rectangle
    /// width for all others.
    /// </summary>
    public override int ComputeEndValue(TreeNode node)
    {
        if (node == null)
        {
            return 0;
        }
        if (node.IsTerminal())
        {
            return ((DualValueNode)node).GetValue2();
        }
        RotatableRect rect = Nodes[node.GetMagnitude()];
        return rect.Width;
    }

    /// <summary>
    /// The key puts the coordinates in the order x1, x2, y1, y2, so (1, 2, 3, 4) gives "1_3_2_4";
    /// the same four values always give the same key.
    /// </summary>
    private string BuildSegmentKey(int x1, int y1, int x2, int y2)
    {
        return string.Format("{0}_{1}_{2}_{3}", x1, x2, y1, y2);
    }

    /// <summary>
    /// Records a straight cut once and drops lines that lie entirely on the sheet border; for
    /// example, on a sheet 100 wide, a vertical line with x1 = x2 = 100 is skipped.
    /// </summary>
    private void AddSegment(int x1, int y1, int x2, int y2)
    {
        // outside not necessary
        if ((x1 == 0 && x2 == 0) || (y1 == 0 && y2 == 0))
        {
            return;
        }
        // on upper or right bound
        if ((x1 == GetTertiaryIndex() && x2 == GetTertiaryIndex())
            || (y1 == GetSecondaryIndex() && y2 == GetSecondaryIndex()))
        {
            return;
        }
        string key = BuildSegmentKey(x1, y1, x2, y2);
        if (!segmentKeys.ContainsKey(key))
        {
            int count = rawSegments.Count;
            rawSegments.Add(new Segment(x1, y1, x2, y2));
            segmentKeys.Add(key, count);
        }
    }

    /// <summary>
    /// Records an angled cut at a position along the sheet and skips square cuts at 0 or at the
    /// sheet width; the "H" prefix keeps these keys apart from the all-numeric straight-cut keys.
    /// </summary>
    private void AddAngleSegment(int position, double angle)
    {
        if (position == 0 && (angle == 0.0 || angle == 90.0))
        {
            return;
        }
        if (position == GetTertiaryIndex() && (angle == 0.0 || angle == 90.0))
        {
            return;
        }
        string key = string.Format("H{0}_{1}", position, angle);
        if (!segmentKeys.ContainsKey(key))
        {
            int count = rawSegments.Count;
            rawSegments.Add(new Segment(position, angle));
            segmentKeys.Add(key, count);
        }
    }

    /// <summary>
    /// Adds the outline of a placed rectangle; direct mode keeps only the two vertical edges, and
    /// AddSegment drops any edges on the border.
    /// </summary>
    private void AddRectangle(int x, int y, int width, int height)
    {
        if (!directMode)
        {
            AddSegment(x, y, x + width, y);
            AddSegment(x, y + height, x + width, y + height);
        }
        AddSegment(x, y, x, y + height);
        AddSegment(x + width, y, x + width, y + height);
    }

    /// <summary>
    /// Adds the two angled cuts that bound a rotated rectangle: the start cut uses ScaleX and the
    /// end cut, one Width further on, uses ScaleY. Mirroring flips the signs of the tangent shifts
    /// and replaces each angle a with 180 - a. The start position moves by half the sine offset
    /// less startOffset, negated when positive with startOffset 0, and a negative start shift moves
    /// it forward by that shift's size; the end cut moves back by a non-negative end shift.
    /// </summary>
    private void AddAngleSegments(int position, int startOffset, RotatableRect rect, bool mirrored)
    {
        int startShift = MathTools.TangentOffset(rect.ScaleX, (double)gridUnit);
        int endShift = MathTools.TangentOffset(rect.ScaleY, (double)gridUnit);
        if (mirrored)
        {
            startShift = -startShift;
            endShift = -endShift;
        }
        int halfOffset = ComputeHalfOffset(rect.ScaleX, angleTolerance) - startOffset;
        if (halfOffset > 0 && startOffset == 0)
            halfOffset = -halfOffset;
        if (startShift < 0)
        {
            AddAngleSegment(position - startShift + halfOffset, (!mirrored) ? rect.ScaleX : (180.0 - rect.ScaleX));
        }
        else
        {
            AddAngleSegment(position + halfOffset, (!mirrored) ? rect.ScaleX : (180.0 - rect.ScaleX));
        }
        halfOffset = ComputeHalfOffset(rect.ScaleY, angleTolerance);
        int endPosition = position + rect.Width + halfOffset;
        if (endShift < 0)
        {
            AddAngleSegment(endPosition, (!mirrored) ? rect.ScaleY : (180.0 - rect.ScaleY));
            return;
        }
        AddAngleSegment(endPosition - endShift, (!mirrored) ? rect.ScaleY : (180.0 - rect.ScaleY));
    }

    /// <summary>
    /// Orders vertical pairs by StartY and then StartX, and all other pairs by StartX and then
    /// StartY, so collinear segments within one index bucket come out in order along their line.
    /// </summary>
    private int CompareByPosition(Segment first, Segment second)
    {
        if (first.IsVertical && second.IsVertical)
        {
            if (first.StartY == second.StartY)
            {
                return Math.Sign(first.StartX - second.StartX);
            }
            return Math.Sign(first.StartY - second.StartY);
        }
        else
        {
            if (first.StartX == second.StartX)
            {
                return Math.Sign(first.StartY - second.StartY);
            }
            return Math.Sign(first.StartX - second.StartX);
        }
    }

    /// <summary>
    /// Sorts by Rank first; on equal ranks vertical segments come before horizontal ones, and after
    /// that position decides. Unclaimed segments keep rank -1 and so sort ahead of every ranked
    /// cut, which CheckUnassigned depends on.
    /// </summary>
    private int CompareByLevel(Segment first, Segment second)
    {
        int result = Math.Sign(first.Rank - second.Rank);
        if (result == 0)
        {
            if (first.IsVertical != second.IsVertical)
            {
                if (first.IsVertical)
                {
                    result = -1;
                }
                else
                {
                    result = 1;
                }
            }
            else
            {
                result = CompareByPosition(first, second);
            }
        }
        return result;
    }

    /// <summary>
    /// Rebuilds both indexes over the given list and stores positions in that list; vertical
    /// segments are keyed by StartX and all others by StartY.
    /// </summary>
    private void BuildIndexes(List<Segment> list)
    {
        horizontalIndex.Clear();
        verticalIndex.Clear();
        int index = 0;
        while (index < list.Count)
        {
            Segment segment = list[index];
            if (segment.IsVertical)
            {
                verticalIndex.Add(segment.StartX, index);
            }
            else
            {
                horizontalIndex.Add(segment.StartY, index);
            }
            index++;
        }
    }

    /// <summary>
    /// Walks the index keys in ascending order, with Ceiling(key + 1) giving the next key until the
    /// sentinel. Each bucket is sorted along its line, and each segment is folded into the one
    /// before it while Merge succeeds. One segment is added to segments for each unbroken run.
    /// </summary>
    private void MergeCollinear(BucketIndex bucketIndex)
    {
        int index;
        List<Segment> bucket = new List<Segment>();
        for (int key = bucketIndex.Min(); !SortedMultiSet<int>.IsSentinel(key); key = bucketIndex.Ceiling(key + 1))
        {
            IndexCollection indices = bucketIndex.GetValues(key);
            bucket.Clear();
            index = 0;
            while (index < indices.GetCount())
            {
                // The index holds positions into rawSegments, so BuildIndexes(rawSegments) has to
                // run before this merge.
                bucket.Add(rawSegments[indices[index]]);
                index++;
            }
            bucket.Sort(new Comparison<Segment>(CompareByPosition));
            Segment current = bucket[0];
            segments.Add(current);
            index = 1;
            while (index < bucket.Count)
            {
                Segment item = bucket[index];
                if (!current.Merge(item))
                {
                    current = item;
                    segments.Add(current);
                }
                index++;
            }
        }
    }

    /// <summary>
    /// Finds full-width horizontal cuts in the region from top to bottom and, for each strip
    /// between consecutive cuts, recurses into SplitVertical one level deeper. For example, with
    /// cuts at y = 20 and 35 in a region from 0 to 50, vertical splitting runs on the strips 0-20,
    /// 20-35 and 35-50. A region with no full cut is left unsplit.
    /// </summary>
    private void SplitHorizontal(int level, int left, int top, int right, int bottom)
    {
        int key = horizontalIndex.Ceiling(top);
        int start = -1;
        while (!SortedMultiSet<int>.IsSentinel(key) && key <= bottom)
        {
            IndexCollection indices = horizontalIndex.GetValues(key);
            int found = -1;
            for (int j = 0; j < indices.GetCount(); j++)
            {
                int segmentIndex = indices[j];
                Segment segment = segments[segmentIndex];
                // Only unranked segments that overlap the open span between left and right are
                // candidates.
                if (segment.EndX > left && segment.StartX < right && segment.Rank == -1)
                {
                    // Overhangs past left or right are split off and added both to segments and to
                    // this bucket, so later scans of narrower regions can still claim them.
                    if (segment.StartX < left)
                    {
                        Segment part = new Segment(segment.StartX, segment.StartY, left, segment.EndY);
                        segment.StartX = left;
                        segments.Add(part);
                        indices.Add(segments.Count - 1);
                    }
                    if (segment.EndX > right)
                    {
                        Segment part = new Segment(right, segment.StartY, segment.EndX, segment.EndY);
                        segment.EndX = right;
                        segments.Add(part);
                        indices.Add(segments.Count - 1);
                    }
                    // Only a segment that now spans exactly from left to right becomes a cut at
                    // this level; the first such segment ends the scan of this row.
                    if (segment.StartX == left && segment.EndX == right)
                    {
                        segment.Rank = level;
                        found = segmentIndex;
                        break;
                    }
                }
            }
            if (found != -1)
            {
                if (start == -1)
                {
                    start = top;
                }
                Segment segment = segments[found];
                SplitVertical(level + 1, left, start, right, segment.StartY);
                // This cut's y becomes the top of the next strip.
                start = segment.StartY;
            }
            key = horizontalIndex.Ceiling(key + 1);
        }
        // Covers the strip below the last cut; start stays -1 when no cut was found, so nothing
        // recurses.
        if (start != -1 && start < bottom)
            SplitVertical(level + 1, left, start, right, bottom);
    }

    /// <summary>
    /// Mirror of SplitHorizontal: it scans vertical cuts from left to right across the region and
    /// recurses into SplitHorizontal for each column between them.
    /// </summary>
    private void SplitVertical(int level, int left, int top, int right, int bottom)
    {
        int key = verticalIndex.Ceiling(left);
        int start = -1;
        while (!SortedMultiSet<int>.IsSentinel(key) && key <= right)
        {
            IndexCollection indices = verticalIndex.GetValues(key);
            int found = -1;
            for (int j = 0; j < indices.GetCount(); j++)
            {
                int segmentIndex = indices[j];
                Segment segment = segments[segmentIndex];
                if (segment.EndY > top && segment.StartY < bottom && segment.Rank == -1)
                {
                    if (segment.StartY < top)
                    {
                        Segment part = new Segment(segment.StartX, segment.StartY, segment.EndX, top);
                        segment.StartY = top;
                        segments.Add(part);
                        indices.Add(segments.Count - 1);
                    }
                    if (segment.EndY > bottom)
                    {
                        Segment part = new Segment(segment.StartX, bottom, segment.EndX, segment.EndY);
                        segment.EndY = bottom;
                        segments.Add(part);
                        indices.Add(segments.Count - 1);
                    }
                    if (segment.StartY == top && segment.EndY == bottom)
                    {
                        segment.Rank = level;
                        found = segmentIndex;
                        break;
                    }
                }
            }
            if (found != -1)
            {
                if (start == -1)
                {
                    start = left;
                }
                Segment segment = segments[found];
                SplitHorizontal(level + 1, start, top, segment.StartX, bottom);
                start = segment.StartX;
            }
            key = verticalIndex.Ceiling(key + 1);
        }
        if (start != -1 && start < right)
            SplitHorizontal(level + 1, start, top, right, bottom);
    }

    /// <summary>
    /// Chooses the first split direction from the first segment that CrossesSheet accepts for the
    /// full sheet size, and defaults to horizontal when no segment does.
    /// </summary>
    private bool StartsVertical()
    {
        foreach (Segment item in segments)
        {
            if (item.CrossesSheet(GetTertiaryIndex(), GetSecondaryIndex()))
                return item.IsVertical;
        }
        return false;
    }

    /// <summary>
    /// Because rank -1 sorts first, an unranked first segment means at least one segment was never
    /// claimed by a cut; the error text records the sheet width, the sheet height and the segment
    /// count.
    /// </summary>
    private void CheckUnassigned()
    {
        if (segments.Count > 0
            && segments[0].Rank == -1)
        {
            errorMessage = string.Format("Empty_{0}_{1}_{2}", GetTertiaryIndex(), GetSecondaryIndex(), segments.Count);
        }
    }

    /// <summary>
    /// Direct mode copies rawSegments unchanged. Otherwise collinear pieces are merged, the merged
    /// list is indexed again, the whole sheet is split starting at level 0, and the result is
    /// sorted by level. The second index build is needed because splitting looks up positions in
    /// segments, not in rawSegments.
    /// </summary>
    private void BuildSegments()
    {
        segments.Clear();
        if (rawSegments.Count == 0)
            return;
        if (directMode)
        {
            segments.AddRange(rawSegments);
        }
        else
        {
            BuildIndexes(rawSegments);
            MergeCollinear(horizontalIndex);
            MergeCollinear(verticalIndex);
            BuildIndexes(segments);
            if (StartsVertical())
            {
                SplitVertical(0, 0, 0, GetTertiaryIndex(), GetSecondaryIndex());
            }
            else
            {
                SplitHorizontal(0, 0, 0, GetTertiaryIndex(), GetSecondaryIndex());
            }
            segments.Sort(new Comparison<Segment>(CompareByLevel));

            CheckUnassigned();
        }
    }

    /// <summary>
    /// Turns the ordered segments into BranchNodes linked through SetPrevious and returns the first
    /// one, or null when there are no segments.
    /// </summary>
    private BranchNode CreateChain()
    {
        if (segments.Count == 0)
        {
            return null;
        }
        Segment item = segments[0];
        BranchNode head = CreateBranch(item);
        BranchNode current = head;
        int index = 1;
        while (index < segments.Count)
        {
            item = segments[index];
            current.SetPrevious(CreateBranch(item));
            current = current.GetPrevious();
            index++;
        }
        return head;
    }

    /// <summary>
    /// The right child continues past the node (at x + width when horizontal) with the orientation
    /// flipped, while the left child goes the other way (at y + height when horizontal) with the
    /// same orientation.
    /// </summary>
    private void ArrangeChildren(TreeNode node, int x, int y, int width, int height, bool horizontal, ref int counter)
    {
        if (node.GetRight() != null)
        {
            if (horizontal)
            {
                ArrangeBranch(node, node.GetRight(), x + width, y, !horizontal, ref counter);
            }
            else
            {
                ArrangeBranch(node, node.GetRight(), x, y + height, !horizontal, ref counter);
            }
        }
        if (node.GetLeft() != null)
        {
            if (horizontal)
            {
                ArrangeBranch(node, node.GetLeft(), x, y + height, horizontal, ref counter);
            }
            else
            {
                ArrangeBranch(node, node.GetLeft(), x + width, y, horizontal, ref counter);
            }
        }
    }

    /// <summary>
    /// Returns how far a node's start cut overlaps its parent's end cut. Both tangent shifts are
    /// computed; the parent's is negated when its rectangle is locked and the node's when mirrored,
    /// and only shifts with the same sign overlap. For example, shifts 5 and 3 give 3, and 5 and -3
    /// give 0; no parent or an angle below 1 gives 0.
    /// </summary>
    private int ComputeOverlap(TreeNode parent, double angle, bool mirrored)
    {
        if (parent == null || angle < 1.0)
            return 0;
        RotatableRect rect = Nodes[parent.GetMagnitude()];
        int parentShift = MathTools.TangentOffset(rect.ScaleY, (double)gridUnit);
        if (rect.IsLocked)
        {
            parentShift = -parentShift;
        }
        int nodeShift = MathTools.TangentOffset(angle, (double)gridUnit);
        if (mirrored)
        {
            nodeShift = -nodeShift;
        }
        int result = 0;
        if (Math.Sign(parentShift) == Math.Sign(nodeShift))
        {
            result = Math.Min(Math.Abs(parentShift), Math.Abs(nodeShift));
        }

        return result;
    }

    /// <summary>
    /// Folds both angles into the range 0 to 90, so 120 becomes 60. It uses the smaller angle when
    /// both are valid, the node's when only that one is valid, and the parent's when only that one
    /// is valid. It returns 0 when neither is valid or tolerance is not positive.
    /// </summary>
    private int ComputeAngleOffset(TreeNode parent, double angle, double tolerance)
    {
        if (parent == null || angle < 1.0)
        {
            return 0;
        }
        RotatableRect rect = Nodes[parent.GetMagnitude()];
        int result = 0;
        if (tolerance > 0.0)
        {
            double parentAngle = (rect.ScaleY <= 90.0) ? rect.ScaleY : (180.0 - rect.ScaleY);
            double nodeAngle = (angle <= 90.0) ? angle : (180.0 - angle);
            if (MathTools.IsValidAngle(parentAngle) && MathTools.IsValidAngle(nodeAngle))
            {
                parentAngle = Math.Min(parentAngle, nodeAngle);
            }
            else if (MathTools.IsValidAngle(nodeAngle))
            {
                parentAngle = nodeAngle;
            }
            else if (!MathTools.IsValidAngle(parentAngle))
            {
                return result;
            }
            result = MathTools.SineOffset(parentAngle, tolerance / scale);
        }
        return result;
    }

    /// <summary>
    /// Half of the sine offset for the folded angle, with integer division truncating, so an offset
    /// of 5 gives 2; returns 0 when tolerance is not positive or the angle is not valid.
    /// </summary>
    private int ComputeHalfOffset(double angle, double tolerance)
    {
        int result = 0;
        if (tolerance > 0.0 && MathTools.IsValidAngle(angle))
        {
            if (angle > 90.0)
            {
                angle = 180.0 - angle;
            }
            result = MathTools.SineOffset(angle, tolerance / scale) / 2;
        }
        return result;
    }

    /// <summary>
    /// Places one node at (x, y) in grid units and reports the size it takes up. A terminal node
    /// becomes an output part, and its children are placed right after it the same way AddParts
    /// does. A non-terminal node updates its arc and rectangle, records cut lines and reports its
    /// rectangle size narrowed by the overlap shift.
    /// </summary>
    private void PlaceNode(TreeNode parent, TreeNode node, int x, int y, bool horizontal, ref int counter, out int placedWidth, out int placedHeight)
    {
        placedWidth = 0;
        placedHeight = 0;
        if (node.IsTerminal())
        {
            DualValueNode part = (DualValueNode)node;
            AddPart(part, x, y);
            int childCounter = 0;
            int childWidth, childHeight;
            if (node.GetLeft() != null)
            {
                if (horizontal)
                {
                    PlaceNode(node, node.GetLeft(), x, y + part.GetStoredValue(), horizontal, ref childCounter, out childWidth, out childHeight);
                }
                else
                {
                    PlaceNode(node, node.GetLeft(), x + part.GetValue2(), y, horizontal, ref childCounter, out childWidth, out childHeight);
                }
            }
            if (node.GetRight() != null)
            {
                if (horizontal)
                {
                    PlaceNode(node, node.GetRight(), x + part.GetValue2(), y, !horizontal, ref childCounter, out childWidth, out childHeight);
                    // This return only skips the vertical case below.
                    return;
                }
                PlaceNode(node, node.GetRight(), x, y + part.GetStoredValue(), !horizontal, ref childCounter, out childWidth, out childHeight);
            }
        }
        else
        {
            int index = node.GetMagnitude();
            int shift = 0;
            RotatableRect rect = Nodes[index];
            LabeledArc arc = (LabeledArc)Items2[index];
            if (!directMode)
            {
                // Outside direct mode the arc's swap state is first brought into line with
                // flipStates, then swapped once more for negative nodes.
                if (flipStates[index] != arc.IsSwapped())
                {
                    arc.SwapAngles();
                }
                if (node.IsNegative())
                {
                    arc.SwapAngles();
                }
            }
            else
            {
                arc.isMirrored = node.IsNegative();
                arc.showLabel = node.IsMarked;
                // A marked node is reflected: each angle a becomes 180 - a and start and end trade
                // places, in both the arc and the rectangle's ScaleX and ScaleY.
                if (node.IsMarked)
                {
                    double angle = 180.0 - arc.startAngle;
                    arc.startAngle = 180.0 - arc.endAngle;
                    rect.ScaleX = 180.0 - arc.endAngle;
                    arc.endAngle = angle;
                    rect.ScaleY = angle;
                }
            }
            int angleOffset = ComputeAngleOffset(parent, arc.startAngle, angleTolerance);
            // The shift pulls the node back onto its parent by the overlap, less the tolerance
            // offset; arc coordinates are in output units and everything else is in grid units.
            shift = ComputeOverlap(parent, arc.startAngle, node.IsNegative()) - angleOffset;
            arc.SetX((x - shift) * scale);
            arc.SetY(y * scale);
            if (arc.GetX() < 0.0)
            {
                angleOffset = ComputeAngleOffset(parent, arc.startAngle, angleTolerance);
                shift = ComputeOverlap(parent, arc.startAngle, node.IsNegative()) - angleOffset;
                arc.SetX((x - shift) * scale);
            }
            arc.SetLabelIndex(currentIndex + offset);
            // The counter numbers the arcs within one path in the order they are placed.
            arc.precision = counter;
            counter++;
            rect.IsMarked = true;
            arc.SetLocked2(true);
            placedCount++;
            if (rotatedMode)
            {
                AddAngleSegments(x - shift, angleOffset, rect, node.IsNegative());
            }
            else
            {
                AddRectangle(x, y, rect.Width - shift, rect.Height);
            }
            // The reported width leaves out the shift, so ArrangeChildren starts the next node
            // where this one actually ends.
            placedWidth = rect.Width - shift;
            placedHeight = rect.Height;
        }
    }

    /// <summary>
    /// Places a node and then, for non-terminal nodes only, its children at the placed size; a
    /// terminal node places its own children inside PlaceNode.
    /// </summary>
    private void ArrangeBranch(TreeNode parent, TreeNode node, int x, int y, bool horizontal, ref int counter)
    {
        PlaceNode(parent, node, x, y, horizontal, ref counter, out int placedWidth, out int placedHeight);
        if (!node.IsTerminal())
        {
            ArrangeChildren(node, x, y, placedWidth, placedHeight, horizontal, ref counter);
        }
    }

    /// <summary>
    /// Direct-mode layout: follows left links and places each node right after the one before it at
    /// y = 0, with each node treating its predecessor as parent so overlaps are measured against
    /// its neighbour.
    /// </summary>
    private void ArrangeChain(TreeNode parent, TreeNode node, int x, int y, bool horizontal, ref int counter)
    {
        int placedWidth = 0;
        while (node != null)
        {
            x += placedWidth;
            PlaceNode(parent, node, x, 0, horizontal, ref counter, out placedWidth, out int placedHeight);
            parent = node;
            node = node.GetLeft();
        }
    }

    /// <summary>
    /// Pre-order walk of the layout tree; each subtree is arranged with the root of its parent's
    /// chain as parent, and that parent feeds ComputeOverlap and ComputeAngleOffset.
    /// </summary>
    private void ArrangeLayout(TreeNode parent, LayoutNode layoutNode, ref int counter)
    {
        if (layoutNode == null)
        {
            return;
        }
        if (directMode)
        {
            ArrangeChain(parent, layoutNode.Owner.Root, layoutNode.X, layoutNode.Y, layoutNode.Owner.IsHorizontal, ref counter);
        }
        else
        {
            ArrangeBranch(parent, layoutNode.Owner.Root, layoutNode.X, layoutNode.Y, layoutNode.Owner.IsHorizontal, ref counter);
        }
        ArrangeLayout(layoutNode.Owner.Root, layoutNode.LeftChild, ref counter);
        ArrangeLayout(layoutNode.Owner.Root, layoutNode.RightChild, ref counter);
    }

    /// <summary>
    /// Emits a scaled output arc for a terminal piece, sized GetValue2 by GetStoredValue, only when
    /// Output is set; Compute clears Output, so that path produces only cut lines.
    /// </summary>
    private void AddPart(DualValueNode part, int x, int y)
    {
        if (Output != null)
        {
            LabeledArc arc = new LabeledArc((double)part.GetValue2() * scale, (double)part.GetStoredValue() * scale);
            arc.SetX((double)x * scale);
            arc.SetY((double)y * scale);
            arc.SetLabelIndex(currentIndex + offset);
            arc.SetLocked2(true);
            arc.startAngle = part.Weight;
            arc.radius = (double)gridUnit * scale;
            if (rotatedMode)
            {
                // In rotated mode the part moves back by the tangent shift and forward by the
                // tolerance sine offset.
                arc.SetX(arc.GetX() - Math.Abs((double)MathTools.TangentOffset(arc.startAngle, (double)gridUnit)) * scale);
                arc.SetX(arc.GetX() + (double)MathTools.SineOffset(arc.startAngle, angleTolerance / scale) * scale);
            }
            Output.AddItem(arc);
            // The label text is the output count after adding, so labels run 1, 2, 3 and so on.
            arc.SetLabelText(Output.GetCount().ToString());
        }
        if (!directMode)
        {
            AddRectangle(x, y, part.GetValue2(), part.GetStoredValue());
        }
    }

    /// <summary>
    /// Angle segments store the scaled position in StartPoint.X and the raw angle in StartPoint.Y;
    /// straight segments are fully scaled and keep their rank as SourceIndex.
    /// </summary>
    private BranchNode CreateBranch(Segment segment)
    {
        BranchNode branch = new BranchNode();
        if (segment.IsAngle)
        {
            branch.StartPoint.X = (double)segment.StartX * scale;
            branch.StartPoint.Y = (double)segment.Angle;
            branch.EndPoint.X = 0.0;
            branch.EndPoint.Y = 0.0;
            branch.Kind = NodeKind.Angle;
        }
        else
        {
            branch.StartPoint.X = (double)segment.StartX * scale;
            branch.EndPoint.X = (double)segment.EndX * scale;
            branch.StartPoint.Y = (double)segment.StartY * scale;
            branch.EndPoint.Y = (double)segment.EndY * scale;
            branch.Kind = NodeKind.Line;
            branch.SourceIndex = segment.Rank;
        }
        return branch;
    }

    /// <summary>
    /// Walks non-terminal nodes, right before left, and stops descending at terminal nodes. Outside
    /// direct mode it rotates each rectangle until its rotation matches the node's sign; direct
    /// mode stores the sign in IsLocked for ComputeOverlap.
    /// </summary>
    private void ApplyOrientation(TreeNode node)
    {
        if (node == null)
        {
            return;
        }
        if (!node.IsTerminal())
        {
            RotatableRect rect = Nodes[node.GetMagnitude()];
            if (!directMode)
            {
                if (rect.IsRotated() != node.IsNegative())
                {
                    rect.Rotate();
                }
            }
            else
            {
                rect.IsLocked = node.IsNegative();
            }
            ApplyOrientation(node.GetRight());
            ApplyOrientation(node.GetLeft());
        }
    }

    /// <summary>
    /// Follows next links in a loop and branch links by recursion, orienting every chain root it
    /// reaches.
    /// </summary>
    private void ApplyOrientationChain(NodeChain chain)
    {
        while (chain != null)
        {
            ApplyOrientation(chain.Root);


            if (chain.GetBranch() != null)
            {
                ApplyOrientationChain(chain.GetBranch());
            }
            chain = chain.GetNext();
        }
    }

    private void ApplyOrientationAll()
    {
        for (int i = 0; i < Items.GetCount(); i++)
        {
            ApplyOrientationChain(Items[i]);
        }
    }

    private void CountItems()
    {
        totalCount = Items.GetCount();
    }

    /// <summary>
    /// Lays out one drawing chain and returns its cut chain; raw segments are reset first so each
    /// path holds only its own cuts.
    /// </summary>
    private BranchNode BuildPath(NodeChain chain)
    {
        rawSegments.Clear();
        segmentKeys.Clear();
        LayoutNode layoutNode = treeWalker.Layout(chain, false, 0, 0, 0);
        int counter = 0;
        ArrangeLayout(null, layoutNode, ref counter);

        BuildSegments();
        return CreateChain();
    }

    /// <summary>
    /// Returns an error message when Items2 holds no pieces or Items holds no drawings, and an
    /// empty string when both have entries.
    /// </summary>
    private string Validate()
    {
        if (Items2.GetCount() == 0)
        {
            return "Toolpath - Het aantal te produceren stukken is gelijk aan 0!";
        }
        if (Items.GetCount() == 0)
        {
            return "Toolpath - Er dient minstens 1 tekening geselecteerd te worden!";
        }
        return string.Empty;
    }

    /// <summary>
    /// Contour callback for treeWalker; end chooses GetEndTotal over GetStartTotal.
    /// </summary>
    private int GetTotal(NodeChain chain, bool end)
    {
        if (!end)
        {
            return GetStartTotal(chain);
        }
        return GetEndTotal(chain);
    }

    /// <summary>
    /// Per-node callback for treeWalker; end chooses ComputeEndValue over ComputeStartValue.
    /// </summary>
    private int GetValue(TreeNode node, bool end)
    {
        if (!end)
        {
            return ComputeStartValue(node);
        }
        return ComputeEndValue(node);
    }

    /// <summary>
    /// True only when the chain exists and its root is terminal, along with the roots of its
    /// immediate next and branch chains where those exist.
    /// </summary>
    private bool IsTerminalChain(NodeChain chain)
    {
        return chain != null && chain.Root.IsTerminal()
            && (chain.GetNext() == null || chain.GetNext().Root.IsTerminal())
            && (chain.GetBranch() == null || chain.GetBranch().Root.IsTerminal());
    }

    /// <summary>
    /// True when a piece at (x, y) reaches the sheet width and the sheet height together, that is,
    /// the far corner.
    /// </summary>
    private bool FillsCorner(int x, int y, int width, int height)
    {
        return x + width == GetTertiaryIndex() && y + height == GetSecondaryIndex();
    }

    /// <summary>
    /// Adds a terminal piece and its subtree; the right child sits beside it with the orientation
    /// flipped and the left child follows in the other direction, as in PlaceNode's terminal case.
    /// </summary>
    private void AddParts(DualValueNode part, int x, int y, bool horizontal)
    {
        if (part == null)
        {
            return;
        }
        AddPart(part, x, y);
        if (horizontal)
        {
            if (part.GetRight() != null)
            {
                AddParts((DualValueNode)part.GetRight(), x + part.GetValue2(), y, !horizontal);
            }
            if (part.GetLeft() != null)
            {
                AddParts((DualValueNode)part.GetLeft(), x, y + part.GetStoredValue(), horizontal);
                return;
            }
        }
        else
        {
            if (part.GetRight() != null)
            {
                AddParts((DualValueNode)part.GetRight(), x, y + part.GetStoredValue(), !horizontal);
            }
            if (part.GetLeft() != null)
            {
                AddParts((DualValueNode)part.GetLeft(), x + part.GetValue2(), y, horizontal);
            }
        }
    }

    /// <summary>
    /// Adds the outline of each layout node, places terminal pieces hanging off its branch and next
    /// chains, then recurses into both children. In horizontal chains the branch goes below the
    /// node and next goes to its right; vertical chains swap the two.
    /// </summary>
    private void AddLayoutNode(LayoutNode layoutNode, bool closeCorners)
    {
        if (layoutNode == null)
        {
            return;
        }
        AddRectangle(layoutNode.X, layoutNode.Y, layoutNode.Width, layoutNode.Height);
        NodeChain owner = layoutNode.Owner;
        if (IsTerminalChain(owner.GetBranch()))
        {
            DualValueNode part = (DualValueNode)owner.GetBranch().Root;
            if (owner.IsHorizontal)
            {
                AddParts(part, layoutNode.X, layoutNode.GetBottomEdge(), owner.IsHorizontal);
                // When the piece fills the sheet's far corner, closeCorners adds the cut from the
                // node's corner to the sheet edge, which would otherwise have no segment.
                if (closeCorners && FillsCorner(layoutNode.X, layoutNode.GetBottomEdge(), part.GetValue2(), part.GetStoredValue()))
                {
                    AddSegment(layoutNode.GetRightEdge(), layoutNode.GetBottomEdge(), layoutNode.GetRightEdge(), GetSecondaryIndex());
                }
            }
            else
            {
                AddParts(part, layoutNode.GetRightEdge(), layoutNode.Y, owner.IsHorizontal);
                if (closeCorners && FillsCorner(layoutNode.GetRightEdge(), layoutNode.Y, part.GetValue2(), part.GetStoredValue()))
                {
                    AddSegment(layoutNode.GetRightEdge(), layoutNode.GetBottomEdge(), GetTertiaryIndex(), layoutNode.GetBottomEdge());
                }
            }
        }
        if (IsTerminalChain(owner.GetNext()))
        {
            DualValueNode part = (DualValueNode)owner.GetNext().Root;
            if (owner.IsHorizontal)
            {
                AddParts(part, layoutNode.GetRightEdge(), layoutNode.Y, owner.IsHorizontal);
                if (closeCorners && FillsCorner(layoutNode.GetRightEdge(), layoutNode.Y, part.GetValue2(), part.GetStoredValue()))
                {
                    AddSegment(layoutNode.GetRightEdge(), layoutNode.GetBottomEdge(), GetTertiaryIndex(), layoutNode.GetBottomEdge());
                }
            }
            else
            {
                AddParts(part, layoutNode.X, layoutNode.GetBottomEdge(), owner.IsHorizontal);
                if (closeCorners && FillsCorner(layoutNode.X, layoutNode.GetBottomEdge(), part.GetValue2(), part.GetStoredValue()))
                {
                    AddSegment(layoutNode.GetRightEdge(), layoutNode.GetBottomEdge(), layoutNode.GetRightEdge(), GetSecondaryIndex());
                }
            }
        }
        AddLayoutNode(layoutNode.LeftChild, closeCorners);
        AddLayoutNode(layoutNode.RightChild, closeCorners);
    }

    /// <summary>
    /// Builds a cut path for each drawing. It validates the input, orients all nodes and installs
    /// the layout callbacks, then for each index attaches the built path through SetPrevious on the
    /// head of Network entry offset + index. It returns the first error, or an empty string.
    /// </summary>
    public string Arrange()
    {
        placedCount = 0;
        errorMessage = Validate();
        if (errorMessage != string.Empty)
        {
            return errorMessage;
        }
        // Marks Network as incomplete and sets its spacing to the grid scale before paths are
        // added.
        Network.SetComplete(false);
        Network.Spacing = scale;
        ApplyOrientationAll();
        CountItems();
        // Both callbacks have to be installed before BuildPath calls treeWalker.Layout.
        treeWalker.ContourProvider = GetTotal;
        treeWalker.LayoutOptions = GetValue;
        currentIndex = 0;
        while (currentIndex < totalCount)
        {
            BranchNode branch = Network[offset + currentIndex];
            int index = currentIndex;
            if (Items.GetCount() > index)
            {
                BranchNode path = BuildPath(Items[index]);
                branch.GetHead().SetPrevious(path);
                branch = path;
            }
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }

            currentIndex++;
        }
        return errorMessage;
    }

    /// <summary>
    /// Builds cut lines for an existing layout on a sheet of the given width and height without
    /// producing output arcs. The indexes are rebuilt at the end because splitting added segments
    /// after the last build, and GetHorizontalIndex and GetVerticalIndex expose them.
    /// </summary>
    public string Compute(LayoutNode layoutNode, int width, int height, bool closeCorners)
    {
        errorMessage = string.Empty;
        SetTertiaryIndex(width);
        SetSecondaryIndex(height);
        Output = null;
        rawSegments.Clear();
        segmentKeys.Clear();
        AddLayoutNode(layoutNode, closeCorners);
        BuildSegments();
        BuildIndexes(segments);
        return errorMessage;
    }

    public int GetPlacedCount()
    {
        return placedCount;
    }

    /// <summary>
    /// Returns the live list, which the next Arrange or Compute clears and refills.
    /// </summary>
    public List<Segment> GetSegments()
    {
        return segments;
    }

    public BucketIndex GetHorizontalIndex()
    {
        return horizontalIndex;
    }

    public BucketIndex GetVerticalIndex()
    {
        return verticalIndex;
    }
}
