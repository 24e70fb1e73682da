/*
 * BranchNode is a line segment with a start and end point, linked both ways through private
 * previous and next references. AdjustForBounds shifts a segment by half the cut width plus tool
 * offsets, clamps it to the sheet, and switches it off when it falls in a margin or is too short.
 * AdjustChain applies that to a node, everything reachable through previous, and every next branch
 * hanging off them. SwapCoordinates transposes X and Y the same way. The two overflow lists are
 * filled during adjustment and emptied by FlushPending.
 */
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class BranchNode
{
	private BranchNode previous;
	private BranchNode next;
	public int Level;
	/// <summary>
	/// Holds this node when, after adjustment, an active horizontal segment starts beyond the
	/// height; xOverflow is the same for vertical segments beyond the width.
	/// </summary>
	private List<BranchNode> yOverflow = new List<BranchNode>();
	private List<BranchNode> xOverflow = new List<BranchNode>();
	public bool Active = true;
	public DoublePoint StartPoint = new DoublePoint(0.0, 0.0);
	public DoublePoint EndPoint = new DoublePoint(0.0, 0.0);
	public NodeKind Kind = NodeKind.Standard;
	public int SourceIndex = -1;

	public BranchNode(double ssx, double ssy, double sex, double sey, NodeKind jt)
	{
		StartPoint.X = ssx;
		StartPoint.Y = ssy;
		EndPoint.X = sex;
		EndPoint.Y = sey;
		Kind = jt;
		Level = 0;
	}

	public BranchNode()
		: this(0.0, 0.0, 0.0, 0.0, NodeKind.Standard)
	{
	}

	/// <summary>
	/// CopyFrom first copies the neighbour references, then each neighbour is replaced by its own
	/// recursive Clone.
	/// </summary>
	public BranchNode Clone()
	{
		BranchNode hiTreeNode = new BranchNode();
		hiTreeNode.CopyFrom(this);
		if (next != null)
		{
			hiTreeNode.next = next.Clone();
		}
		else
		{
			hiTreeNode.next = null;
		}

		if (previous != null)
		{
			hiTreeNode.previous = previous.Clone();
		}
		else
		{
			hiTreeNode.previous = null;
		}

		return hiTreeNode;
	}

	public void Reset()
	{
		previous = null;
		next = null;
		StartPoint.X = 0.0;
		StartPoint.Y = 0.0;
		EndPoint.X = 0.0;
		EndPoint.Y = 0.0;
		Kind = NodeKind.Standard;
		Level = 0;
	}

	/// <summary>
	/// Every coordinate moves by num = -cutWidth/2 plus a tool term. With cutWidth 4 and toolDiamIk
	/// 1, X moves by -1. Inactive nodes are left untouched, and Fixed nodes move only StartPoint.X.
	/// </summary>
	internal void AdjustForBounds(double toolDiamIk, double toolRadiusIk, double marginX, double marginY, double cutWidth, double width, double height)
	{
		if (!Active)
		{
			return;
		}

		double num = (0.0 - cutWidth) * 0.5;
		ref DoublePoint reference = ref StartPoint;
		reference.X += num + toolDiamIk;
		if (Kind == NodeKind.Fixed)
		{
			return;
		}

		ref DoublePoint reference2 = ref EndPoint;
		reference2.X += num + toolDiamIk;
		ref DoublePoint reference3 = ref StartPoint;
		reference3.Y += num + toolRadiusIk;
		ref DoublePoint reference4 = ref EndPoint;
		reference4.Y += num + toolRadiusIk;
		// Equal X at both ends means a vertical segment. That branch clamps Y to [0, height] and
		// tests the Y margin. The other branch does the same along X.
		bool flag = MathTools.AlmostEquals(StartPoint.X, EndPoint.X);
		if (flag)
		{
			if (StartPoint.Y < 0.0)
			{
				StartPoint.Y = 0.0;
			}

			if (EndPoint.Y < 0.0)
			{
				EndPoint.Y = 0.0;
			}

			if (EndPoint.Y > height)
			{
				EndPoint.Y = height;
			}

			if (StartPoint.Y > height)
			{
				StartPoint.Y = height;
			}

			if (marginY > 0.0)
			{
				// The limit includes the same half-cut shift. With height 1000, marginY 20 and
				// cutWidth 4, any start at or past 978 disables the node.
				double num2 = height - marginY + num;
				if (MathTools.AlmostEquals(StartPoint.Y, num2) || StartPoint.Y > num2)
				{
					Active = false;
				}
			}

			if (Active && MathTools.AlmostEquals(StartPoint.X + num, width, 1E-08))
			{
				Active = false;
			}

			double num3 = EndPoint.Y - StartPoint.Y;
			// Drops segments no longer than half a cut, but only while the cut is narrower than
			// half the height.
			if (Active && num3 <= cutWidth * 0.5 && cutWidth < height * 0.5)
			{
				Active = false;
			}

			if (Active && StartPoint.X > width)
			{
				xOverflow.Add(this);
			}

			return;
		}

		if (StartPoint.X < 0.0)
		{
			StartPoint.X = 0.0;
		}

		if (EndPoint.X < 0.0)
		{
			EndPoint.X = 0.0;
		}

		if (EndPoint.X > width)
		{
			EndPoint.X = width;
		}

		if (StartPoint.X > width)
		{
			StartPoint.X = width;
		}

		if (marginX > 0.0)
		{
			double num4 = width - marginX + num;
			if (MathTools.AlmostEquals(StartPoint.X, num4) || StartPoint.X > num4)
			{
				Active = false;
			}
		}

		if (MathTools.AlmostEquals(StartPoint.Y + num, height, 1E-08))
		{
			Active = false;
		}

		double num5 = EndPoint.X - StartPoint.X;
		if (Active && num5 <= cutWidth * 0.5 && cutWidth < width * 0.5)
		{
			Active = false;
		}

		if (Active && StartPoint.Y > height)
		{
			yOverflow.Add(this);
		}
	}

	/// <summary>
	/// Walks backwards from this node through previous. For each node it adjusts that node and then
	/// recurses into the chain starting at its next.
	/// </summary>
	public void AdjustChain(double toolDiamIk, double toolRadiusIk, double marginX, double marginY, double cutWidth, double width, double height)
	{
		BranchNode hiTreeNode;
		BranchNode hiTreeNode2 = (hiTreeNode = this);
		while (hiTreeNode2 != null)
		{
			hiTreeNode.AdjustForBounds(toolDiamIk, toolRadiusIk, marginX, marginY, cutWidth, width, height);
			if (hiTreeNode.next != null)
			{
				hiTreeNode.next.AdjustChain(toolDiamIk, toolRadiusIk, marginX, marginY, cutWidth, width, height);
			}

			hiTreeNode2 = (hiTreeNode = hiTreeNode.previous);
		}
	}

	/// <summary>
	/// Both overflow lists end up empty whatever their sort order.
	/// </summary>
	public void FlushPending()
	{
		if (yOverflow.Count >= 1)
		{
			yOverflow.Sort(new CoordinateComparer(compareX: false));
		}

		yOverflow.Clear();
		if (xOverflow.Count >= 1)
		{
			xOverflow.Sort(new CoordinateComparer(compareX: true));
		}

		xOverflow.Clear();
	}

	public void CopyFrom(BranchNode tnSrc)
	{
		StartPoint.X = tnSrc.StartPoint.X;
		StartPoint.Y = tnSrc.StartPoint.Y;
		EndPoint.X = tnSrc.EndPoint.X;
		EndPoint.Y = tnSrc.EndPoint.Y;
		previous = tnSrc.GetPrevious();
		next = tnSrc.GetNext();
		Kind = tnSrc.Kind;
		Level = tnSrc.Level;
		SourceIndex = tnSrc.SourceIndex;
	}

	/// <summary>
	/// Nodes whose StartPoint.X is negative keep their coordinates, but the swap still continues
	/// into both neighbours.
	/// </summary>
	public void SwapCoordinates()
	{
		double x = StartPoint.X;
		if (x >= 0.0)
		{
			StartPoint.X = StartPoint.Y;
			StartPoint.Y = x;
			x = EndPoint.X;
			EndPoint.X = EndPoint.Y;
			EndPoint.Y = x;
		}

		if (previous != null)
		{
			previous.SwapCoordinates();
		}

		if (next != null)
		{
			next.SwapCoordinates();
		}
	}

	public bool IsLeaf()
	{
		if (previous == null)
		{
			return next == null;
		}

		return false;
	}

	public BranchNode GetPrevious()
	{
		return previous;
	}

	public void SetPrevious(BranchNode tn)
	{
		previous = tn;
	}

	public BranchNode GetHead()
	{
		if (previous == null)
		{
			return this;
		}

		return previous.GetHead();
	}

	public BranchNode GetNext()
	{
		return next;
	}

	public void SetNext(BranchNode tn)
	{
		next = tn;
	}

	public BranchNode GetTail()
	{
		if (next == null)
		{
			return this;
		}

		return next.GetTail();
	}

	private sealed class CoordinateComparer : IComparer<BranchNode>
	{
		private bool compareX;

		public CoordinateComparer(bool compareX)
		{
			this.compareX = compareX;
		}

		/// <summary>
		/// Rounds the coordinate difference to an int, so starts less than 0.5 apart compare as
		/// equal.
		/// </summary>
		public int Compare(BranchNode first, BranchNode second)
		{
			if (compareX)
			{
				return (int)System.Math.Round(first.StartPoint.X - second.StartPoint.X);
			}

			return (int)System.Math.Round(first.StartPoint.Y - second.StartPoint.Y);
		}
	}
}
