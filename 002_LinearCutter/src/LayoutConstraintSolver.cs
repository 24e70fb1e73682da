/*
 * Builds and queries a set of horizontal and vertical line segments that trace the edges of a
 * binary tree of layout nodes inside a width-by-height area. BuildLayout resets state and inserts
 * each node's edges, splitting overlaps on a shared line. It then derives clamp limits, fills the
 * outer border and, unless SkipAdjustments is set, sets node snap flags and merges end-to-end
 * segments. Segment lists are reached through bucket maps keyed by their fixed coordinate, while a
 * separate extent table keeps every span until Reset. After any insert, CompactSegments and then
 * SortBuckets must run before lookups.
 */
using System;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class LayoutConstraintSolver
{
	/// <summary>
	/// Minimum spacing: IsAllowedGap rejects any nonzero distance smaller than this, and 0 turns
	/// the check off.
	/// </summary>
	private int gap;

	private int width;

	private int height;

	/// <summary>
	/// Nodes whose owner id equals this skip the gap-based blocker checks and report the full
	/// segment length.
	/// </summary>
	private int excludedOwnerId;

	private bool horizontal;

	private bool constrained;

	/// <summary>
	/// True only during the first AssignOrientation walk; it enables level counting and suppresses
	/// snap flag changes.
	/// </summary>
	private bool firstPass;

	/// <summary>
	/// Shared with CompareSegments, which receives positions inside sortIndices rather than
	/// segments; SortBuckets sets both before each sort.
	/// </summary>
	private List<SpanRange> sortSegments;

	private IndexCollection sortIndices;

	public ConstraintMode Mode;

	public bool SnapEnabled;

	public bool SkipAdjustments;

	/// <summary>
	/// X limit from ComputeRightLimit in horizontal mode, otherwise the layout width; clampMin is
	/// the matching y limit. Both are -1 until BuildLayout runs.
	/// </summary>
	private int clampMax = -1;

	private int clampMin = -1;

	/// <summary>
	/// Segments for which IsDegenerate is false; entries become null when shrunk to zero length or
	/// merged, and stay as holes until CompactSegments.
	/// </summary>
	private List<SpanRange> horizontalSegments = new List<SpanRange>();

	private List<SpanRange> verticalSegments = new List<SpanRange>();

	/// <summary>
	/// Maps a y coordinate to positions in horizontalSegments; verticalIndex maps an x coordinate
	/// to positions in verticalSegments.
	/// </summary>
	private BucketIndex horizontalIndex = new BucketIndex();

	private BucketIndex verticalIndex = new BucketIndex();

	/// <summary>
	/// Parallel lists shared by both extent maps, one entry per distinct span, holding its start
	/// and end along the line.
	/// </summary>
	private IndexCollection segmentStarts = new IndexCollection();

	private IndexCollection segmentEnds = new IndexCollection();

	/// <summary>
	/// Maps y to entries in segmentStarts/segmentEnds; unlike the indices, it keeps the spans of
	/// segments later trimmed, nulled or merged, until Reset.
	/// </summary>
	private BucketIndex horizontalExtents = new BucketIndex();

	private BucketIndex verticalExtents = new BucketIndex();

	public LayoutConstraintSolver()
	{
	}

	/// <summary>
	/// Segments built in this class use Start and Stop as the first point's x and y, GetLimit as
	/// the second x and Bound as the second y, so the extent is keyed on the y line. The caller
	/// must add the returned position to horizontalIndex itself.
	/// </summary>
	private int AddHorizontalSegment(SpanRange segment)
	{
		RegisterHorizontalExtent(segment.Stop, segment.Start, segment.GetLimit());
		horizontalSegments.Add(segment);
		return horizontalSegments.Count - 1;
	}

	private int AddVerticalSegment(SpanRange segment)
	{
		RegisterVerticalExtent(segment.Start, segment.Stop, segment.Bound);
		verticalSegments.Add(segment);
		return verticalSegments.Count - 1;
	}

	/// <summary>
	/// Records the span start..end on line key unless an identical span is already there, so a
	/// shared edge of adjacent nodes adds only one extent.
	/// </summary>
	private void RegisterHorizontalExtent(int key, int start, int end)
	{
		IndexCollection entries = horizontalExtents.GetValues(key);
		int index;
		if (entries != null)
		{
			for (index = 0; index < entries.GetCount(); index++)
			{
				if (segmentStarts[entries[index]] == start && segmentEnds[entries[index]] == end)
				{
					return;
				}
			}
		}
		int num = segmentStarts.Add(start);
		segmentEnds.Add(end);
		horizontalExtents.Add(key, num);
	}

	private void RegisterVerticalExtent(int key, int start, int end)
	{
		IndexCollection entries = verticalExtents.GetValues(key);
		int index;
		if (entries != null)
		{
			for (index = 0; index < entries.GetCount(); index++)
			{
				if (segmentStarts[entries[index]] == start && segmentEnds[entries[index]] == end)
				{
					return;
				}
			}
		}
		int num = segmentStarts.Add(start);
		segmentEnds.Add(end);
		verticalExtents.Add(key, num);
	}

	/// <summary>
	/// Removes the shared stretch of two collinear vertical segments; after the swap, first has the
	/// smaller top. If second reaches at least as low, both give up the overlap: for 0–10 and 5–15
	/// (lengths 10), end is 15 and overlap is 10+10−15 = 5, leaving 0–5 and 10–15. If second lies
	/// inside first, as 5–10 inside 0–20, the remainder 10–20 becomes a new segment, first becomes
	/// 0–5 and second 5–5. Zero-length results are nulled, not removed.
	/// </summary>
	private void ResolveVerticalOverlap(int first, int second)
	{
		SpanRange line = verticalSegments[first];
		SpanRange line2 = verticalSegments[second];
		if (line == null || line2 == null)
		{
			return;
		}
		if (!line.Overlaps(line2))
		{
			return;
		}
		int overlap;
		SpanRange line3;
		int swap;
		if (line.Stop > line2.Stop)
		{
			swap = second;
			second = first;
			first = swap;
			line = verticalSegments[first];
			line2 = verticalSegments[second];
		}
		int end = Math.Max(line.Bound, line2.Bound);
		overlap = line.GetLength() + line2.GetLength() - (end - line.Stop);
		if (line2.Bound >= line.Bound)
		{
			line2.Stop = line2.Stop + overlap;
			line.Bound = line.Bound - overlap;
		}
		else
		{
			// The lower remainder of first below second is indexed under the same x as a new
			// segment.
			line3 = new SpanRange(line.Start, line2.Bound, line.Start, line.Bound);
			verticalIndex.Add(line3.GetLimit(), AddVerticalSegment(line3));
			line2.Bound = line2.Stop;
			line.Bound = line2.Stop;
		}
		if (line.GetLength() == 0)
		{
			verticalSegments[first] = null;
		}
		if (line2.GetLength() == 0)
		{
			verticalSegments[second] = null;
		}
	}

	/// <summary>
	/// Mirror of ResolveVerticalOverlap along x: first is made the segment with the smaller Start,
	/// and the right-hand remainder becomes a new segment when second lies inside first.
	/// </summary>
	private void ResolveHorizontalOverlap(int first, int second)
	{
		SpanRange line = horizontalSegments[first];
		SpanRange line2 = horizontalSegments[second];
		if (line == null || line2 == null)
		{
			return;
		}
		if (!line.Overlaps(line2))
		{
			return;
		}
		int overlap;
		SpanRange line3;
		int swap;
		if (line.Start > line2.Start)
		{
			swap = second;
			second = first;
			first = swap;
			line = horizontalSegments[first];
			line2 = horizontalSegments[second];
		}
		int end = Math.Max(line.GetLimit(), line2.GetLimit());
		overlap = line.GetLength() + line2.GetLength() - (end - line.Start);
		if (line2.GetLimit() >= line.GetLimit())
		{
			line2.Start = line2.Start + overlap;
			line.SetLimit(line.GetLimit() - overlap);
		}
		else
		{
			line3 = new SpanRange(line2.GetLimit(), line.Stop, line.GetLimit(), line.Stop);
			horizontalIndex.Add(line3.Bound, AddHorizontalSegment(line3));
			line2.SetLimit(line2.Start);
			line.SetLimit(line2.Start);
		}
		if (line.GetLength() == 0)
		{
			horizontalSegments[first] = null;
		}
		if (line2.GetLength() == 0)
		{
			horizontalSegments[second] = null;
		}
	}

	/// <summary>
	/// Chooses the vertical or horizontal set by IsDegenerate. When the line already has segments,
	/// the new one joins that bucket and every pair in the bucket is resolved, so no two segments
	/// on one line keep overlapping; the resolvers skip pairs holding a nulled segment. The first
	/// segment on a line just starts a new bucket.
	/// </summary>
	private void InsertSegment(SpanRange segment)
	{
		int num;
		int index;
		int index2;
		IndexCollection bucket;
		if (segment.IsDegenerate())
		{
			num = AddVerticalSegment(segment);
			bucket = verticalIndex.GetValues(segment.Start);
			if (bucket != null)
			{
				bucket.Add(num);
				for (index = 0; index < bucket.GetCount(); index++)
				{
					for (index2 = index + 1; index2 < bucket.GetCount(); index2++)
					{
						ResolveVerticalOverlap(bucket[index], bucket[index2]);
					}
				}
				return;
			}
			verticalIndex.Add(segment.Start, num);
			return;
		}
		num = AddHorizontalSegment(segment);
		bucket = horizontalIndex.GetValues(segment.Stop);
		if (bucket != null)
		{
			bucket.Add(num);
			for (index = 0; index < bucket.GetCount(); index++)
			{
				for (index2 = index + 1; index2 < bucket.GetCount(); index2++)
				{
					ResolveHorizontalOverlap(bucket[index], bucket[index2]);
				}
			}
			return;
		}
		horizontalIndex.Add(segment.Stop, num);
	}

	/// <summary>
	/// Inserts the node's four edges, adding the top and bottom ones only when SkipAdjustments is
	/// false. It then compacts and re-sorts after every node, so lookups always see dense, ordered
	/// buckets.
	/// </summary>
	public void AddNodeConstraints(LayoutNode node)
	{
		SpanRange segment;
		if (!SkipAdjustments)
		{
			segment = new SpanRange(node.X, node.Y, node.GetRightEdge(), node.Y);
			InsertSegment(segment);
			segment = new SpanRange(node.X, node.GetBottomEdge(), node.GetRightEdge(), node.GetBottomEdge());
			InsertSegment(segment);
		}
		segment = new SpanRange(node.X, node.Y, node.X, node.GetBottomEdge());
		InsertSegment(segment);
		segment = new SpanRange(node.GetRightEdge(), node.Y, node.GetRightEdge(), node.GetBottomEdge());
		InsertSegment(segment);
		CompactSegments();
		SortBuckets(horizontalIndex, horizontalSegments);
		SortBuckets(verticalIndex, verticalSegments);
	}

	/// <summary>
	/// Walks the LeftChild chain and the RightChild chain of node, recursing into the opposite-side
	/// child at each step, so every node reachable through these links gets its edges added once.
	/// </summary>
	private void AddTreeConstraints(LayoutNode node)
	{
		if (node == null)
		{
			return;
		}
		AddNodeConstraints(node);
		LayoutNode child = node.LeftChild;
		for (; child != null; child = child.LeftChild)
		{
			AddNodeConstraints(child);
			if (child.RightChild != null)
			{
				AddTreeConstraints(child.RightChild);
			}
		}
		child = node.RightChild;
		for (; child != null; child = child.RightChild)
		{
			AddNodeConstraints(child);
			if (child.LeftChild != null)
			{
				AddTreeConstraints(child.LeftChild);
			}
		}
	}

	/// <summary>
	/// Drops null entries from both lists and rebuilds both indices from scratch. Positions change,
	/// so any segment index held elsewhere is stale afterwards, and buckets come out in list order,
	/// which is why callers follow with SortBuckets.
	/// </summary>
	private void CompactSegments()
	{
		horizontalIndex.Clear();
		verticalIndex.Clear();
		List<SpanRange> list = new List<SpanRange>(verticalSegments.Count);
		foreach (SpanRange segment in verticalSegments)
		{
			if (segment != null)
			{
				list.Add(segment);
				verticalIndex.Add(segment.Start, list.Count - 1);
			}
		}
		verticalSegments = list;
		list = new List<SpanRange>(horizontalSegments.Count);
		foreach (SpanRange segment2 in horizontalSegments)
		{
			if (segment2 != null)
			{
				list.Add(segment2);
				horizontalIndex.Add(segment2.Stop, list.Count - 1);
			}
		}
		horizontalSegments = list;
	}

	/// <summary>
	/// A distance passes when gap is 0, the distance is 0, or its absolute value is at least gap.
	/// With gap 5, the values 0, 5 and −7 pass, while 3 and −3 fail. Negative inputs come from
	/// ascending-sorted differences and from the -1 not-found result.
	/// </summary>
	private bool IsAllowedGap(int distance)
	{
		return gap == 0 || distance == 0 || distance >= gap || !(-distance < gap);
	}

	/// <summary>
	/// Searches the bucket at x and returns the first segment whose top equals y (matchStart) or
	/// whose bottom equals y (matchEnd), or, when exactOnly is false, one strictly spanning y.
	/// Bucket order decides which match wins, and null means none.
	/// </summary>
	public SpanRange FindVerticalSegmentAt(int x, int y, bool matchStart, bool matchEnd, bool exactOnly)
	{
		IndexCollection bucket = verticalIndex.GetValues(x);
		if (bucket != null)
		{
			SpanRange segment;
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = verticalSegments[bucket[i]];
				if (segment != null)
				{
					if ((matchStart && segment.Stop == y) || (matchEnd && segment.Bound == y))
					{
						return segment;
					}
					if (!exactOnly && segment.Stop < y && segment.Bound > y)
					{
						return segment;
					}
				}
			}
		}
		return null;
	}

	private SpanRange FindVerticalSegment(int x, int top, int bottom)
	{
		IndexCollection bucket = verticalIndex.GetValues(x);
		if (bucket != null)
		{
			SpanRange segment;
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = verticalSegments[bucket[i]];
				if (segment != null && segment.Stop == top && segment.Bound == bottom)
				{
					return segment;
				}
			}
		}
		return null;
	}

	public SpanRange FindHorizontalSegmentAt(int x, int y, bool matchStart, bool matchEnd, bool exactOnly)
	{
		IndexCollection bucket = horizontalIndex.GetValues(y);
		if (bucket != null)
		{
			SpanRange segment;
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = horizontalSegments[bucket[i]];
				if (segment != null)
				{
					if ((matchStart && segment.Start == x) || (matchEnd && segment.GetLimit() == x))
					{
						return segment;
					}
					if (!exactOnly && segment.Start < x && segment.GetLimit() > x)
					{
						return segment;
					}
				}
			}
		}
		return null;
	}

	private SpanRange FindHorizontalSegment(int left, int right, int y)
	{
		IndexCollection bucket = horizontalIndex.GetValues(y);
		if (bucket != null)
		{
			SpanRange segment;
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = horizontalSegments[bucket[i]];
				if (segment != null && segment.Start == left && segment.GetLimit() == right)
				{
					return segment;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Scans extent lines strictly beyond position (ascending keys when forward, descending
	/// otherwise) and returns the distance to the first line holding a span that overlaps
	/// start..end, or -1 at the sentinel. Example: from position 10, with a line at 12 holding span
	/// 0–5 and a line at 20 holding span 30–40, the range 30–31 gives 10.
	/// </summary>
	private int FindHorizontalDistance(int start, int end, int position, bool forward)
	{
		int key;
		if (forward)
		{
			key = horizontalExtents.Ceiling(position + 1);
		}
		else
		{
			key = horizontalExtents.Floor(position - 1);
		}
		while (!SortedMultiSet<int>.IsSentinel(key))
		{
			IndexCollection entries = horizontalExtents.GetValues(key);
			for (int i = 0; i < entries.GetCount(); i++)
			{
				int entryStart = segmentStarts[entries[i]];
				int entryEnd = segmentEnds[entries[i]];
				if (SpanRange.Overlaps(entryStart, entryEnd, start, end))
				{
					return Math.Abs(key - position);
				}
			}
			if (forward)
			{
				key = horizontalExtents.Ceiling(key + 1);
			}
			else
			{
				key = horizontalExtents.Floor(key - 1);
			}
		}
		return -1;
	}

	/// <summary>
	/// Same scan over verticalExtents, whose keys are x lines and whose spans run along y.
	/// </summary>
	private int FindVerticalDistance(int start, int end, int position, bool forward)
	{
		int key;
		if (forward)
		{
			key = verticalExtents.Ceiling(position + 1);
		}
		else
		{
			key = verticalExtents.Floor(position - 1);
		}
		while (!SortedMultiSet<int>.IsSentinel(key))
		{
			IndexCollection entries = verticalExtents.GetValues(key);
			for (int i = 0; i < entries.GetCount(); i++)
			{
				int entryStart = segmentStarts[entries[i]];
				int entryEnd = segmentEnds[entries[i]];
				if (SpanRange.Overlaps(entryStart, entryEnd, start, end))
				{
					return Math.Abs(key - position);
				}
			}
			if (forward)
			{
				key = verticalExtents.Ceiling(key + 1);
			}
			else
			{
				key = verticalExtents.Floor(key - 1);
			}
		}
		return -1;
	}

	/// <summary>
	/// True when a horizontal and a vertical segment meet at (x,y) from one side and none continues
	/// out the other. With both flags true, a horizontal segment must end at x and a vertical one
	/// end at y, and neither may start there.
	/// </summary>
	private bool IsFreeCorner(int x, int y, bool verticalEnd, bool horizontalEnd)
	{
		SpanRange line = FindHorizontalSegmentAt(x, y, !horizontalEnd, horizontalEnd, true);
		SpanRange line2 = FindHorizontalSegmentAt(x, y, horizontalEnd, !horizontalEnd, true);
		SpanRange line3 = FindVerticalSegmentAt(x, y, !verticalEnd, verticalEnd, true);
		SpanRange line4 = FindVerticalSegmentAt(x, y, verticalEnd, !verticalEnd, true);
		return line != null && line3 != null && line2 == null && line4 == null;
	}

	/// <summary>
	/// Visits children before the node, picking which child goes first from their geometry and, as
	/// a tiebreak, from the level counts, which rise only in the first pass when a child's Owner
	/// equals the node owner's GetBranch. In the second pass, with SnapEnabled set, a node whose
	/// bottom-right corner is inside both clamp limits and is a free corner gets exactly one of
	/// AllowHorizontal and AllowVertical.
	/// </summary>
	private void AssignOrientation(LayoutNode node, bool isRight, int availableWidth, int availableHeight, int level)
	{
		int leftLevel = level;
		int rightLevel = level;
		if (firstPass)
		{
			if (node.RightChild != null && node.RightChild.Owner == node.Owner.GetBranch())
			{
				rightLevel++;
			}
			if (node.LeftChild != null && node.LeftChild.Owner == node.Owner.GetBranch())
			{
				leftLevel++;
			}
		}
		if (node.RightChild != null && node.LeftChild != null)
		{
			int offsetX = node.LeftChild.X - node.X;
			int offsetY = node.RightChild.Y - node.Y;
			if (node.LeftChild.X < node.RightChild.GetMaxRight())
			{
				AssignOrientation(node.RightChild, true, availableWidth, availableHeight - offsetY, rightLevel);
				AssignOrientation(node.LeftChild, false, availableWidth - offsetX, offsetY, leftLevel);
			}
			else if (node.RightChild.Y < node.LeftChild.GetMaxBottom())
			{
				AssignOrientation(node.LeftChild, false, availableWidth - offsetX, availableHeight, leftLevel);
				AssignOrientation(node.RightChild, true, offsetX, availableHeight - offsetY, rightLevel);
			}
			else if (rightLevel < leftLevel)
			{
				AssignOrientation(node.RightChild, true, availableWidth, availableHeight - offsetY, rightLevel);
				AssignOrientation(node.LeftChild, false, availableWidth - offsetX, offsetY, leftLevel);
			}
			else
			{
				AssignOrientation(node.LeftChild, false, availableWidth - offsetX, availableHeight, leftLevel);
				AssignOrientation(node.RightChild, true, offsetX, availableHeight - offsetY, rightLevel);
			}
		}
		else if (node.RightChild != null)
		{
			AssignOrientation(node.RightChild, true, availableWidth, availableHeight - node.Height, rightLevel);
		}
		else if (node.LeftChild != null)
		{
			AssignOrientation(node.LeftChild, false, availableWidth - node.Width, availableHeight, leftLevel);
		}
		if (!firstPass && node.GetRightEdge() < clampMax && node.GetBottomEdge() < clampMin && IsFreeCorner(node.GetRightEdge(), node.GetBottomEdge(), true, true) && SnapEnabled)
		{
			// A top boundary forces horizontal; otherwise a left boundary forces vertical;
			// otherwise horizontal is chosen only for nodes without an outer boundary.
			bool option = !node.HasOuterBoundary();
			if (node.IsTopBoundary())
			{
				option = true;
			}
			else if (node.IsLeftBoundary())
			{
				option = false;
			}
			node.AllowHorizontal = option;
			node.AllowVertical = !option;
		}
	}

	/// <summary>
	/// Joins second onto first when they are end to end: a vertical first's bottom must equal
	/// second's top, and a horizontal first's right end must equal second's Start. The join is
	/// refused when a segment of the other orientation starts, ends or passes at the join point, so
	/// crossings survive. The caller must null second.
	/// </summary>
	public bool TryMergeSegments(SpanRange first, SpanRange second)
	{
		SpanRange blocker;
		if (first.IsDegenerate())
		{
			if (first.Bound == second.Stop)
			{
				blocker = FindHorizontalSegmentAt(first.GetLimit(), first.Bound, true, true, false);
				if (blocker == null)
				{
					first.Bound = second.Bound;
					return true;
				}
			}
		}
		else if (first.GetLimit() == second.Start)
		{
			blocker = FindVerticalSegmentAt(first.GetLimit(), first.Bound, true, true, false);
			if (blocker == null)
			{
				first.SetLimit(second.GetLimit());
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// In key order, tries to fold each bucket's following segments into each surviving one; a
	/// failed merge ends the run for that segment. Because the surviving segment grows, the chain
	/// 0–5, 5–8, 8–12 becomes 0–12. Buckets must be sorted first, and the nulls left behind need a
	/// later CompactSegments.
	/// </summary>
	private void MergeSegments(BucketIndex index, List<SpanRange> segments)
	{
		int i;
		int key = index.Min();
		for (; !SortedMultiSet<int>.IsSentinel(key); key = index.Ceiling(key + 1))
		{
			IndexCollection bucket = index.GetValues(key);
			for (i = 0; i < bucket.GetCount(); i++)
			{
				int j;
				SpanRange current, next;
				int nextIndex;
				int currentIndex = bucket[i];
				current = segments[currentIndex];
				if (current != null)
				{
					for (j = i + 1; j < bucket.GetCount(); j++)
					{
						nextIndex = bucket[j];
						next = segments[nextIndex];
						if (next != null)
						{
							if (!TryMergeSegments(current, next))
							{
								break;
							}
							segments[nextIndex] = null;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Orders bucket positions by Stop and then Start, which means by top y in vertical buckets and
	/// by left x in horizontal ones, since those share one y.
	/// </summary>
	private int CompareSegments(int first, int second)
	{
		SpanRange line = sortSegments[sortIndices[first]];
		SpanRange line2 = sortSegments[sortIndices[second]];
		int result = Math.Sign(line.Stop - line2.Stop);
		if (result == 0)
		{
			result = Math.Sign(line.Start - line2.Start);
		}
		return result;
	}

	private void SortBuckets(BucketIndex index, List<SpanRange> segments)
	{
		int key = index.Min();
		sortSegments = segments;
		for (; !SortedMultiSet<int>.IsSentinel(key); key = index.Ceiling(key + 1))
		{
			sortIndices = index.GetValues(key);
			sortIndices.SortWith(new IntCompareHandler(CompareSegments));
		}
	}

	/// <summary>
	/// Covers the line y from 0 to width with filler segments before each existing segment that
	/// starts past the covered position, plus one at the end; the bucket must be sorted. After an
	/// Insert at i, the next pass meets the same original segment, which adds nothing. Example:
	/// with width 100, segments 20–40 and 60–70 gain the fillers 0–20, 40–60 and 70–100.
	/// </summary>
	private void FillHorizontalGaps(int y)
	{
		IndexCollection bucket = horizontalIndex.GetValues(y);
		SpanRange segment;
		int position = 0;
		if (bucket != null)
		{
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = horizontalSegments[bucket[i]];
				if (segment.Start > position)
				{
					bucket.Insert(i, AddHorizontalSegment(new SpanRange(position, y, segment.Start, y)));
				}
				position = segment.GetLimit();
			}
		}
		if (position < width)
		{
			int num = AddHorizontalSegment(new SpanRange(position, y, width, y));
			if (bucket == null)
			{
				horizontalIndex.Add(y, num);
				return;
			}
			bucket.Add(num);
		}
	}

	/// <summary>
	/// Same fill along x for the vertical line, up to height.
	/// </summary>
	private void FillVerticalGaps(int x)
	{
		IndexCollection bucket = verticalIndex.GetValues(x);
		SpanRange segment;
		int position = 0;
		if (bucket != null)
		{
			for (int i = 0; i < bucket.GetCount(); i++)
			{
				segment = verticalSegments[bucket[i]];
				if (segment.Stop > position)
				{
					bucket.Insert(i, AddVerticalSegment(new SpanRange(x, position, x, segment.Stop)));
				}
				position = segment.Bound;
			}
		}
		if (position < height)
		{
			int num = AddVerticalSegment(new SpanRange(x, position, x, height));
			if (bucket == null)
			{
				verticalIndex.Add(x, num);
				return;
			}
			bucket.Add(num);
		}
	}

	/// <summary>
	/// Fills all four outer edges, then compacts and sorts, because the fillers were appended after
	/// the buckets were ordered.
	/// </summary>
	private void AddBorders()
	{
		FillHorizontalGaps(0);
		FillHorizontalGaps(height);
		FillVerticalGaps(0);
		FillVerticalGaps(width);
		CompactSegments();
		SortBuckets(horizontalIndex, horizontalSegments);
		SortBuckets(verticalIndex, verticalSegments);
	}

	/// <summary>
	/// Starts from the tree's maximum bottom. When gap is positive and HasBottomGapConflict reports
	/// a conflict, it adds gap and takes the full height if the strip left below is narrower than
	/// gap. Example: height 500, bottom 470, gap 20 gives 490, which leaves 10, so the result is
	/// 500.
	/// </summary>
	private int ComputeBottomLimit(LayoutNode node)
	{
		int num = node.GetMaxBottom();
		if (gap > 0 && node.HasBottomGapConflict(node, num, 0, gap))
		{
			num += gap;
			if (!IsAllowedGap(height - num))
			{
				num = height;
			}
		}
		return num;
	}

	/// <summary>
	/// Like ComputeBottomLimit, but the narrow-strip check runs whenever gap is positive, even
	/// without a conflict: width 1000, maximum right 990 and gap 20 give 1000.
	/// </summary>
	private int ComputeRightLimit(LayoutNode node)
	{
		int num = node.GetMaxRight();
		if (gap > 0)
		{
			if (node.HasRightGapConflict(node, num, 0, gap))
			{
				num += gap;
			}
			if (!IsAllowedGap(width - num))
			{
				num = width;
			}
		}
		return num;
	}

	/// <summary>
	/// Empties every list and map, including the extents, and reserves two slots per node; the
	/// horizontal list is presized only when its edges will be added.
	/// </summary>
	private void Reset(LayoutNode node)
	{
		horizontalSegments.Clear();
		verticalSegments.Clear();
		horizontalIndex.Clear();
		verticalIndex.Clear();
		horizontalExtents.Clear();
		verticalExtents.Clear();
		segmentStarts.Clear();
		segmentEnds.Clear();
		int num = node.CountNodes() * 2;
		verticalSegments.Capacity = num;
		if (!SkipAdjustments)
		{
			horizontalSegments.Capacity = num;
		}
	}

	/// <summary>
	/// Order matters here. Clamp limits come from the tree before the border is added, and snap
	/// flags are set only once the border exists, so IsFreeCorner sees it. With Mode None, both
	/// clamps are the full width and height; Horizontal computes only the right clamp, and any
	/// other mode only the bottom clamp. Merging nulls segments, so a second compaction and sort
	/// end the pass.
	/// </summary>
	public void BuildLayout(LayoutNode root, int layoutWidth, int layoutHeight, int layoutGap, int ownerId, bool option)
	{
		firstPass = false;
		horizontal = Mode == ConstraintMode.Horizontal;
		constrained = !(Mode == ConstraintMode.None);
		height = layoutHeight;
		width = layoutWidth;
		gap = layoutGap;
		excludedOwnerId = ownerId;
		Reset(root);
		AddTreeConstraints(root);
		CompactSegments();
		SortBuckets(horizontalIndex, horizontalSegments);
		SortBuckets(verticalIndex, verticalSegments);
		clampMin = (constrained && !horizontal) ? ComputeBottomLimit(root) : layoutHeight;
		clampMax = (constrained && horizontal) ? ComputeRightLimit(root) : layoutWidth;
		AddBorders();
		if (!SkipAdjustments)
		{
			firstPass = true;
			AssignOrientation(root, horizontal, width, height, 2);
			firstPass = false;
			AssignOrientation(root, horizontal, width, height, 0);
			CompactSegments();
			SortBuckets(horizontalIndex, horizontalSegments);
			SortBuckets(verticalIndex, verticalSegments);
			MergeSegments(horizontalIndex, horizontalSegments);
			MergeSegments(verticalIndex, verticalSegments);
			CompactSegments();
			SortBuckets(horizontalIndex, horizontalSegments);
			SortBuckets(verticalIndex, verticalSegments);
		}
	}

	/// <summary>
	/// Sorts positions in place and returns true when any two neighbours differ by a nonzero amount
	/// smaller than gap; duplicates pass. With gap 10, the positions 0, 4, 30 fail on the pair 0
	/// and 4.
	/// </summary>
	private bool HasConflictingGaps(List<int> positions)
	{
		positions.Sort();
		for (int num = 1; num < positions.Count; num++)
		{
			if (!IsAllowedGap(positions[num - 1] - positions[num]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects the x positions of vertical lines met when sweeping the y range start..end
	/// leftwards from position. At the nearest extent line at or left of position, each overlapped
	/// stretch records that x and is replaced by its uncovered parts from ComputeGaps. The parts
	/// left over recurse from x − 1, and the sweep stops at x 0, at the sentinel or on an empty
	/// range.
	/// </summary>
	private void CollectVerticalBlockers(int start, int end, int position, List<int> positions)
	{
		if (start >= end)
		{
			return;
		}
		IndexCollection ranges;
		int index;
		int key = verticalExtents.Floor(position);
		if (key == 0 || SortedMultiSet<int>.IsSentinel(key))
		{
			return;
		}
		int num;
		IndexCollection entries = verticalExtents.GetValues(key);
		if (entries != null)
		{
			// Flat list of start/end pairs in which a consumed pair is set to -1. Pairs appended
			// while one span is handled are tested only against later spans, because count is read
			// before the inner loop.
			ranges = new IndexCollection();
			ranges.Add(start);
			ranges.Add(end);
			for (num = 0; num < entries.GetCount(); num++)
			{
				int entryStart = segmentStarts[entries[num]];
				int entryEnd = segmentEnds[entries[num]];
				int beforeStart, afterStart;
				int count = ranges.GetCount();
				index = 0;
				for (; index < count; index += 2)
				{
					start = ranges[index];
					end = ranges[index + 1];
					if (start != -1 && SpanRange.Overlaps(start, end, entryStart, entryEnd))
					{
						if (!positions.Contains(key))
						{
							positions.Add(key);
						}
						int beforeEnd, afterEnd;
						SpanRange.ComputeGaps(start, end, entryStart, entryEnd, out beforeStart, out beforeEnd, out afterStart, out afterEnd);
						if (beforeStart != -1 && beforeStart < beforeEnd)
						{
							ranges.Add(beforeStart);
							ranges.Add(beforeEnd);
						}
						if (afterStart != -1 && afterStart < afterEnd)
						{
							ranges.Add(afterStart);
							ranges.Add(afterEnd);
						}
						ranges[index] = -1;
						ranges[index + 1] = -1;
					}
				}
			}
			index = 0;
			for (; index < ranges.GetCount(); index += 2)
			{
				if (ranges[index] != -1)
				{
					CollectVerticalBlockers(ranges[index], ranges[index + 1], key - 1, positions);
				}
			}
		}
	}

	/// <summary>
	/// Takes the vertical segment starting at the node's top-right corner and measures down from
	/// its top to the nearest horizontal extent overlapping x..x+1. With no such line, or when the
	/// owner id is excludedOwnerId, the distance is the segment length. When the reach is longer
	/// and gap is positive, vertical lines to the left across the reach are checked, and a
	/// too-close pair cuts the distance back to the length. Returns null with distance 0 when no
	/// segment starts there.
	/// </summary>
	public SpanRange FindVerticalBlocker(LayoutNode node, out int distance)
	{
		distance = 0;
		SpanRange segment = FindVerticalSegmentAt(node.GetRightEdge(), node.Y, true, false, true);
		if (segment != null)
		{
			distance = FindHorizontalDistance(segment.Start, segment.Start + 1, segment.Stop, true);
			if (distance < 0 || node.Owner.GetId() == excludedOwnerId)
			{
				distance = segment.GetLength();
				return segment;
			}
			if (distance > segment.GetLength() && gap > 0)
			{
				List<int> positions = new List<int>();
				CollectVerticalBlockers(segment.Stop, segment.Stop + distance, segment.Start, positions);
				if (HasConflictingGaps(positions))
				{
					distance = segment.GetLength();
				}
			}
		}
		return segment;
	}

	/// <summary>
	/// Horizontal counterpart of CollectVerticalBlockers: it sweeps the x range start..end towards
	/// smaller y from line position, collecting the y positions of horizontal extents.
	/// </summary>
	private void CollectHorizontalBlockers(int start, int end, int position, List<int> positions)
	{
		if (start >= end)
		{
			return;
		}
		int index;
		IndexCollection ranges;
		int key = horizontalExtents.Floor(position);
		if (key == 0 || SortedMultiSet<int>.IsSentinel(key))
		{
			return;
		}
		index = 0;
		int num;
		IndexCollection entries = horizontalExtents.GetValues(key);
		if (entries != null)
		{
			ranges = new IndexCollection();
			ranges.Add(start);
			ranges.Add(end);
			for (num = 0; num < entries.GetCount(); num++)
			{
				int entryStart = segmentStarts[entries[num]];
				int entryEnd = segmentEnds[entries[num]];
				int beforeStart, afterStart;
				int count = ranges.GetCount();
				index = 0;
				for (; index < count; index += 2)
				{
					start = ranges[index];
					end = ranges[index + 1];
					if (SpanRange.Overlaps(start, end, entryStart, entryEnd))
					{
						if (positions.IndexOf(key) == -1)
						{
							positions.Add(key);
						}
						int beforeEnd, afterEnd;
						SpanRange.ComputeGaps(start, end, entryStart, entryEnd, out beforeStart, out beforeEnd, out afterStart, out afterEnd);
						if (beforeStart != -1 && beforeStart < beforeEnd)
						{
							ranges.Add(beforeStart);
							ranges.Add(beforeEnd);
						}
						if (afterStart != -1 && afterStart < afterEnd)
						{
							ranges.Add(afterStart);
							ranges.Add(afterEnd);
						}
						ranges[index] = -1;
						ranges[index + 1] = -1;
					}
				}
			}
			index = 0;
			for (; index < ranges.GetCount(); index += 2)
			{
				if (ranges[index] != -1)
				{
					CollectHorizontalBlockers(ranges[index], ranges[index + 1], key - 1, positions);
				}
			}
		}
	}

	/// <summary>
	/// Counterpart of FindVerticalBlocker for the horizontal segment starting at the node's
	/// bottom-left corner, measuring rightwards from its left end to the nearest vertical extent.
	/// </summary>
	public SpanRange FindHorizontalBlocker(LayoutNode node, out int distance)
	{
		distance = 0;
		SpanRange segment = FindHorizontalSegmentAt(node.X, node.GetBottomEdge(), true, false, true);
		if (segment != null)
		{
			distance = FindVerticalDistance(segment.Stop, segment.Stop + 1, segment.Start, true);
			if (distance < 0 || node.Owner.GetId() == excludedOwnerId)
			{
				distance = segment.GetLength();
				return segment;
			}
			if (distance > segment.GetLength() && gap > 0)
			{
				List<int> positions = new List<int>();
				CollectHorizontalBlockers(segment.Start, segment.Start + distance, segment.Stop, positions);
				if (HasConflictingGaps(positions))
				{
					distance = segment.GetLength();
				}
			}
		}
		return segment;
	}

	/// <summary>
	/// For a vertical segment, takes the distance to the next vertical extent to its right
	/// overlapping top..top+spacing; for a horizontal one, to the next horizontal extent below
	/// overlapping left..left+spacing. A distance the gap rule rejects becomes 0, so a -1 not-found
	/// result turns into 0 once gap exceeds 1, while with gap 0 the -1 is returned. A positive
	/// result is also zeroed when the nearest line of the other orientation behind the segment,
	/// across the result's range, is too close.
	/// </summary>
	public int ClampSpacing(SpanRange segment, int spacing)
	{
		int num;
		if (segment.IsDegenerate())
		{
			num = FindVerticalDistance(segment.Stop, segment.Stop + spacing, segment.Start, true);
		}
		else
		{
			num = FindHorizontalDistance(segment.Start, segment.Start + spacing, segment.Stop, true);
		}
		if (!IsAllowedGap(num))
		{
			num = 0;
		}
		if (num > 0 && gap > 0)
		{
			if (segment.IsDegenerate())
			{
				int before = FindHorizontalDistance(segment.Start, segment.Start + num, segment.Stop, false);
				if (before != -1 && !IsAllowedGap(before))
				{
					num = 0;
				}
			}
			else
			{
				int before2 = FindVerticalDistance(segment.Stop, segment.Stop + num, segment.Start, false);
				if (before2 != -1 && !IsAllowedGap(before2))
				{
					num = 0;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Adds the bottom and right edges of the rectangle as segments, trimmed to the parts not
	/// already covered; rectangles wholly at or past clampMin in y or clampMax in x are ignored.
	/// For the bottom edge, a segment starting at or covering the left end pushes left to its end,
	/// and only then does one ending at or covering the right end pull right to its start. Example:
	/// a bottom edge 0–100 over an existing 0–30 becomes 30–100.
	/// </summary>
	public void AddGapConstraints(int x, int y, int gapWidth, int gapHeight)
	{
		SpanRange segment;
		int right, bottom, left, top;
		bool added = false;
		left = x;
		right = x + gapWidth;
		top = y;
		bottom = y + gapHeight;
		if ((top >= GetClampMin() && bottom >= GetClampMin()) || (left >= GetClampMax() && right >= GetClampMax()))
		{
			return;
		}
		segment = FindHorizontalSegmentAt(left, bottom, true, false, false);
		if (segment != null)
		{
			left = segment.GetLimit();
			segment = FindHorizontalSegmentAt(right, bottom, false, true, false);
			if (segment != null)
			{
				right = segment.Start;
			}
		}
		if (left < right && FindHorizontalSegment(left, right, bottom) == null)
		{
			segment = new SpanRange(left, bottom, right, bottom);
			InsertSegment(segment);
			added = true;
		}
		left = x;
		right = x + gapWidth;
		segment = FindVerticalSegmentAt(right, top, true, false, false);
		if (segment != null)
		{
			top = segment.Bound;
			segment = FindVerticalSegmentAt(right, bottom, false, true, false);
			if (segment != null)
			{
				bottom = segment.Stop;
			}
		}
		if (top < bottom && FindVerticalSegment(right, top, bottom) == null)
		{
			segment = new SpanRange(right, top, right, bottom);
			InsertSegment(segment);
			added = true;
		}
		// InsertSegment can leave nulls and unsorted buckets, so lookup order is restored only
		// when an edge was actually added.
		if (added)
		{
			CompactSegments();
			SortBuckets(horizontalIndex, horizontalSegments);
			SortBuckets(verticalIndex, verticalSegments);
		}
	}

	public int GetClampMax()
	{
		return clampMax;
	}

	public int GetClampMin()
	{
		return clampMin;
	}
}
