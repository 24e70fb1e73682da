/*
 * Models a placement as a binary tree of integer rectangles, each node tied to a NodeChain owner,
 * and answers geometric questions about it. Most queries recurse through LeftChild and RightChild.
 * Following LeftChild links leads to a node's end right edge and following RightChild links to its
 * end bottom edge, so the extent, gap and crossing checks walk those chains, while the boundary
 * checks climb Parent links and search from the root. Left and top boundary answers are cached on
 * the nodes after their first query. Clone and CopyFrom duplicate trees, RegisterNodes indexes
 * them by owner and SaveAsPng draws one to an image file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[ComVisible(false)]
public sealed class LayoutNode
{
  /// <summary>
  /// Integer geometry; the right edge is X + Width and the bottom edge is Y + Height.
  /// </summary>
  public int Width;
  public int Height;
  public int X;
  public int Y;
  public bool AllowHorizontal = true;
  public bool AllowVertical = true;
  public LayoutNode Parent;
  public LayoutNode LeftChild;
  public LayoutNode RightChild;
  public NodeChain Owner;
  /// <summary>
  /// Cached answers of IsTopBoundary and IsLeftBoundary, with each Known flag telling whether its
  /// value has been computed yet; CopyFrom carries them over, so a clone keeps the cached answers.
  /// </summary>
  private bool isTopBoundary;
  private bool topBoundaryKnown;
  private bool isLeftBoundary;
  private bool leftBoundaryKnown;

  public LayoutNode(NodeChain owner, LayoutNode parent)
  {
    this.Owner = owner;
    this.Parent = parent;
  }

  public LayoutNode GetRoot()
  {
    if (this.Parent != null)
      return this.Parent.GetRoot();
    return this;
  }

  public int GetRightEdge()
  {
    return this.X + this.Width;
  }

  /// <summary>
  /// When both children exist only their subtrees are measured; this node's own right edge enters
  /// only in place of a missing child.
  /// </summary>
  public int GetMaxRight()
  {
    int rightMax = this.RightChild == null ? this.GetRightEdge() : this.RightChild.GetMaxRight();
    int leftMax = this.LeftChild == null ? this.GetRightEdge() : this.LeftChild.GetMaxRight();
    if (leftMax <= rightMax)
      return rightMax;
    return leftMax;
  }

  /// <summary>
  /// Same walk as GetMaxRight but returns the node; on equal right edges the RightChild side wins,
  /// e.g. both at 120 gives the node found under RightChild.
  /// </summary>
  public LayoutNode GetRightmostNode()
  {
    LayoutNode rightNode = this.RightChild == null ? this : this.RightChild.GetRightmostNode();
    LayoutNode leftNode = this.LeftChild == null ? this : this.LeftChild.GetRightmostNode();
    if (leftNode.GetRightEdge() <= rightNode.GetRightEdge())
      return rightNode;
    return leftNode;
  }

  /// <summary>
  /// Follows LeftChild links to the last node and returns its right edge, skipping every RightChild
  /// branch on the way.
  /// </summary>
  public int GetEndRight()
  {
    if (this.LeftChild != null)
      return this.LeftChild.GetEndRight();
    return this.GetRightEdge();
  }

  public LayoutNode GetEndNode()
  {
    if (this.LeftChild != null)
      return this.LeftChild.GetEndNode();
    return this;
  }

  public int GetBottomEdge()
  {
    return this.Y + this.Height;
  }

  public int GetMaxBottom()
  {
    int rightMax = this.RightChild == null ? this.GetBottomEdge() : this.RightChild.GetMaxBottom();
    int leftMax = this.LeftChild == null ? this.GetBottomEdge() : this.LeftChild.GetMaxBottom();
    if (leftMax <= rightMax)
      return rightMax;
    return leftMax;
  }

  public LayoutNode GetBottommostNode()
  {
    LayoutNode rightNode = this.RightChild == null ? this : this.RightChild.GetBottommostNode();
    LayoutNode leftNode = this.LeftChild == null ? this : this.LeftChild.GetBottommostNode();
    if (leftNode.GetBottomEdge() <= rightNode.GetBottomEdge())
      return rightNode;
    return leftNode;
  }

  /// <summary>
  /// Mirror of GetEndRight: follows RightChild links to the last node and returns its bottom edge.
  /// </summary>
  public int GetEndBottom()
  {
    if (this.RightChild != null)
      return this.RightChild.GetEndBottom();
    return this.GetBottomEdge();
  }

  public LayoutNode GetEndBottomNode()
  {
    if (this.RightChild != null)
      return this.RightChild.GetEndBottomNode();
    return this;
  }

  public int CountNodes()
  {
    int count = 1;
    if (this.RightChild != null)
      count += this.RightChild.CountNodes();
    if (this.LeftChild != null)
      count += this.LeftChild.CountNodes();
    return count;
  }

  /// <summary>
  /// Copies geometry, rotation flags and boundary caches only; Owner, Parent and child links stay
  /// as they are, which lets Clone wire the links itself.
  /// </summary>
  public void CopyFrom(LayoutNode source)
  {
    this.Width = source.Width;
    this.Height = source.Height;
    this.X = source.X;
    this.Y = source.Y;
    this.AllowHorizontal = source.AllowHorizontal;
    this.AllowVertical = source.AllowVertical;
    this.isTopBoundary = source.isTopBoundary;
    this.topBoundaryKnown = source.topBoundaryKnown;
    this.isLeftBoundary = source.isLeftBoundary;
    this.leftBoundaryKnown = source.leftBoundaryKnown;
  }

  /// <summary>
  /// Deep copy: children are cloned recursively and re-parented to the new node; the copy's own
  /// Parent is null and it shares Owner with the source.
  /// </summary>
  public LayoutNode Clone()
  {
    LayoutNode copy = new LayoutNode(this.Owner, (LayoutNode) null);
    copy.CopyFrom(this);
    if (this.LeftChild != null)
    {
      copy.LeftChild = this.LeftChild.Clone();
      copy.LeftChild.Parent = copy;
    }
    if (this.RightChild != null)
    {
      copy.RightChild = this.RightChild.Clone();
      copy.RightChild.Parent = copy;
    }
    return copy;
  }

  /// <summary>
  /// Returns the largest right edge reached from this node. With wholeChain it starts from the end
  /// of the LeftChild chain and also descends into LeftChild; without it only this node's edge
  /// counts. RightChild is entered only while its vertical offset is still inside range. Every
  /// value met is also appended to extents, so values can repeat there.
  /// </summary>
  private int CollectRightExtent(int range, bool wholeChain, IndexCollection extents)
  {
    int extent = wholeChain ? this.GetEndRight() : this.GetRightEdge();
    if (extents != null)
      extents.Add(extent);
    if (this.LeftChild != null && wholeChain)
    {
      int childExtent = this.LeftChild.CollectRightExtent(range, true, extents);
      if (extents != null)
        extents.Add(childExtent);
      if (childExtent > extent)
        extent = childExtent;
    }
    if (this.RightChild != null)
    {
      int offset = this.RightChild.Y - this.Y;
      // Example: range 100 and a RightChild 40 units lower leaves 60 for its subtree; a RightChild
      // 120 units lower is skipped.
      int remaining = range - offset;
      if (remaining > 0)
      {
        int childExtent = this.RightChild.CollectRightExtent(remaining, true, extents);
        if (extents != null)
          extents.Add(childExtent);
        if (childExtent > extent)
          extent = childExtent;
      }
    }
    return extent;
  }

  /// <summary>
  /// Starts from this node's right edge, then scans this node and each ancestor reached while
  /// climbing through LeftChild links. For each of them that has a RightChild, it takes the extent
  /// found below within range.
  /// </summary>
  public int GetRightExtent(int range, IndexCollection extents)
  {
    LayoutNode node = this;
    int extent = this.GetRightEdge();
    if (extents != null)
      extents.Add(extent);
    do
    {
      if (node.RightChild != null)
      {
        int childExtent = node.CollectRightExtent(range, false, extents);
        if (childExtent > extent)
          extent = childExtent;
      }
      // Stops at the root or as soon as the node is not its parent's LeftChild.
      if (node.Parent == null || node.Parent.LeftChild != node)
        break;
      node = node.Parent;
    }
    while (node != null);
    return extent;
  }

  public int GetRightExtent(int range)
  {
    return this.GetRightExtent(range, (IndexCollection) null);
  }

  /// <summary>
  /// Bounds are strict: an edge lying exactly on from or to does not count.
  /// </summary>
  public bool HasRightEdgeIn(int from, int to)
  {
    if (this.GetRightEdge() > from && this.GetRightEdge() < to)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasRightEdgeIn(from, to))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasRightEdgeIn(from, to);
    return false;
  }

  public bool HasBottomEdgeIn(int from, int to)
  {
    if (this.GetBottomEdge() > from && this.GetBottomEdge() < to)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasBottomEdgeIn(from, to))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasBottomEdgeIn(from, to);
    return false;
  }

  /// <summary>
  /// A distance of zero counts as clear because the edges coincide; otherwise the edges must be at
  /// least gap apart. With gap 5 and edge 100, right edges of 100 or 90 pass and 97 fails.
  /// </summary>
  private bool IsClearOfGap(int distance, int gap)
  {
    distance = Math.Abs(distance);
    if (distance != 0)
      return distance >= gap;
    return true;
  }

  /// <summary>
  /// Tests node and its whole subtree, each right edge shifted by offset, against edge.
  /// </summary>
  public bool HasRightGapConflict(LayoutNode node, int edge, int offset, int gap)
  {
    if (node == null)
      return false;
    if (!this.IsClearOfGap(edge - (node.GetRightEdge() + offset), gap))
      return true;
    if (this.HasRightGapConflict(node.RightChild, edge, offset, gap))
      return true;
    if (this.HasRightGapConflict(node.LeftChild, edge, offset, gap))
      return true;
    return false;
  }

  /// <summary>
  /// Compares every right edge in the subtree with the larger of edge and the subtree's own maximum
  /// right edge; a gap of zero or less never conflicts.
  /// </summary>
  public bool HasRightGapConflict(int edge, int gap)
  {
    if (gap > 0)
    {
      int limit = Math.Max(edge, this.GetMaxRight());
      return this.HasRightGapConflict(this, limit, 0, gap);
    }
    return false;
  }

  public bool HasBottomGapConflict(LayoutNode node, int edge, int offset, int gap)
  {
    if (node == null)
      return false;
    if (!this.IsClearOfGap(edge - (node.GetBottomEdge() + offset), gap))
      return true;
    if (this.HasBottomGapConflict(node.RightChild, edge, offset, gap))
      return true;
    if (this.HasBottomGapConflict(node.LeftChild, edge, offset, gap))
      return true;
    return false;
  }

  public bool HasBottomGapConflict(int edge, int gap)
  {
    if (gap > 0)
    {
      int limit = Math.Max(edge, this.GetMaxBottom());
      return this.HasBottomGapConflict(this, limit, 0, gap);
    }
    return false;
  }

  /// <summary>
  /// Mirror of CollectRightExtent on the other axis: wholeChain follows the RightChild chain, and
  /// LeftChild is entered only while its horizontal offset is inside range.
  /// </summary>
  private int CollectBottomExtent(int range, bool wholeChain, IndexCollection extents)
  {
    int extent = wholeChain ? this.GetEndBottom() : this.GetBottomEdge();
    if (extents != null)
      extents.Add(extent);
    if (this.RightChild != null && wholeChain)
    {
      int childExtent = this.RightChild.CollectBottomExtent(range, true, extents);
      if (extents != null)
        extents.Add(childExtent);
      if (childExtent > extent)
        extent = childExtent;
    }
    if (this.LeftChild != null)
    {
      int offset = this.LeftChild.X - this.X;
      int remaining = range - offset;
      if (remaining > 0)
      {
        int childExtent = this.LeftChild.CollectBottomExtent(remaining, true, extents);
        if (extents != null)
          extents.Add(childExtent);
        if (childExtent > extent)
          extent = childExtent;
      }
    }
    return extent;
  }

  /// <summary>
  /// Mirror of GetRightExtent: climbs through RightChild links and measures below each node that
  /// has a LeftChild.
  /// </summary>
  public int GetBottomExtent(int range, IndexCollection extents)
  {
    LayoutNode node = this;
    int extent = this.GetBottomEdge();
    if (extents != null)
      extents.Add(extent);
    do
    {
      if (node.LeftChild != null)
      {
        int childExtent = node.CollectBottomExtent(range, false, extents);
        if (childExtent > extent)
          extent = childExtent;
      }
      if (node.Parent == null || node.Parent.RightChild != node)
        break;
      node = node.Parent;
    }
    while (node != null);
    return extent;
  }

  public int GetBottomExtent(int range)
  {
    return this.GetBottomExtent(range, (IndexCollection) null);
  }

  /// <summary>
  /// True when some node starts at or right of x and its vertical span covers y (top included,
  /// bottom excluded).
  /// </summary>
  private bool HasNodeInColumn(int x, int y)
  {
    if (this.X >= x && this.Y <= y && this.GetBottomEdge() > y)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasNodeInColumn(x, y))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasNodeInColumn(x, y);
    return false;
  }

  /// <summary>
  /// Fails when the subtree's maximum right plus spacing passes limit, e.g. 80 + 5 &gt; 84.
  /// Otherwise the whole tree is searched from the root for a node that starts at or beyond that
  /// maximum right and spans this node's Y.
  /// </summary>
  public bool CanFitAt(int limit, int spacing)
  {
    int maxRight = this.GetMaxRight();
    if (maxRight + spacing > limit)
      return false;
    return !this.GetRoot().HasNodeInColumn(maxRight, this.Y);
  }

  /// <summary>
  /// Shifts the whole subtree, so relative positions between nodes are kept.
  /// </summary>
  public void MoveBy(int dx, int dy)
  {
    this.Y += dy;
    this.X += dx;
    if (this.LeftChild != null)
      this.LeftChild.MoveBy(dx, dy);
    if (this.RightChild != null)
      this.RightChild.MoveBy(dx, dy);
  }

  /// <summary>
  /// The span test is strict on both sides, so a node whose top or bottom lies exactly on y does
  /// not cross it; the three tests below use the same rule for the top, right and bottom edges.
  /// </summary>
  public bool HasLeftEdgeCrossing(int x, int y)
  {
    if (this.X == x && this.Y < y && this.GetBottomEdge() > y)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasLeftEdgeCrossing(x, y))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasLeftEdgeCrossing(x, y);
    return false;
  }

  public bool HasTopEdgeCrossing(int x, int y)
  {
    if (this.Y == y && this.X < x && this.GetRightEdge() > x)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasTopEdgeCrossing(x, y))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasTopEdgeCrossing(x, y);
    return false;
  }

  public bool HasRightEdgeCrossing(int x, int y)
  {
    if (this.GetRightEdge() == x && this.Y < y && this.GetBottomEdge() > y)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasRightEdgeCrossing(x, y))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasRightEdgeCrossing(x, y);
    return false;
  }

  public bool HasBottomEdgeCrossing(int x, int y)
  {
    if (this.GetBottomEdge() == y && this.X < x && this.GetRightEdge() > x)
      return true;
    if (this.LeftChild != null && this.LeftChild.HasBottomEdgeCrossing(x, y))
      return true;
    if (this.RightChild != null)
      return this.RightChild.HasBottomEdgeCrossing(x, y);
    return false;
  }

  /// <summary>
  /// position receives the X of the node at the top of the LeftChild chain, or this node's X when
  /// the check stops early.
  /// </summary>
  private bool CheckLeftBoundary(bool checkOther, out int position)
  {
    position = this.X;
    LayoutNode node = this;
    while (node.LeftChild != null)
      node = node.LeftChild;
    LayoutNode chainEnd = node;
    LayoutNode root = this.GetRoot();
    // A node whose left edge sits on the chain end's right edge and straddles the line just below
    // its top means the chain does not end on a clean edge.
    if (root.HasLeftEdgeCrossing(node.GetRightEdge(), node.Y + 1))
      return false;
    // Climbing through LeftChild links, every parent must share the bottom edge of the child below
    // it, e.g. bottoms 50 and 50 pass while 50 and 60 fail.
    for (LayoutNode parent = node.Parent; parent != null && parent.LeftChild == node; node = parent, parent = node.Parent)
    {
      if (parent.GetBottomEdge() != node.GetBottomEdge())
        return false;
    }
    position = node.X;
    if (root.HasRightEdgeCrossing(node.X, node.Y + 1))
      return false;
    int otherPosition;
    // When the chain end also passes the top check, the two positions decide. If both or neither
    // are zero, the answer is !Owner.IsHorizontal; CheckTopBoundary returns Owner.IsHorizontal in
    // the same case. Otherwise the left boundary holds only at position 0.
    if (checkOther && chainEnd.CheckTopBoundary(false, out otherPosition))
    {
      if (position == 0 && otherPosition == 0 || position != 0 && otherPosition != 0)
        return !this.Owner.IsHorizontal;
      if (position == 0)
        return true;
      return false;
    }
    return true;
  }

  /// <summary>
  /// After the first computation the answer is also written to nodes linked to this one through
  /// LeftChild links above and below it, so later calls on them return the cached value.
  /// </summary>
  public bool IsLeftBoundary()
  {
    if (this.leftBoundaryKnown)
      return this.isLeftBoundary;
    int position;
    this.isLeftBoundary = this.CheckLeftBoundary(true, out position);
    this.leftBoundaryKnown = true;
    LayoutNode node = this;
    while (node.LeftChild != null)
    {
      node.isLeftBoundary = this.isLeftBoundary;
      node.leftBoundaryKnown = true;
      node = node.LeftChild;
    }
    node = this;
    while (node.Parent != null && node.Parent.LeftChild == node)
    {
      node.isLeftBoundary = this.isLeftBoundary;
      node.leftBoundaryKnown = true;
      node = node.Parent;
    }
    return this.isLeftBoundary;
  }

  /// <summary>
  /// Mirror of CheckLeftBoundary on the other axis: it walks the RightChild chain, requires equal
  /// right edges while climbing, and settles ties with Owner.IsHorizontal.
  /// </summary>
  private bool CheckTopBoundary(bool checkOther, out int position)
  {
    position = this.Y;
    LayoutNode node = this;
    while (node.RightChild != null)
      node = node.RightChild;
    LayoutNode chainEnd = node;
    LayoutNode root = this.GetRoot();
    if (root.HasTopEdgeCrossing(node.X + 1, node.GetBottomEdge()))
      return false;
    for (LayoutNode parent = node.Parent; parent != null && parent.RightChild == node; node = parent, parent = node.Parent)
    {
      if (parent.GetRightEdge() != node.GetRightEdge())
        return false;
    }
    position = node.Y;
    if (root.HasBottomEdgeCrossing(node.X + 1, node.Y))
      return false;
    if (checkOther)
    {
      int otherPosition;
      if (chainEnd.CheckLeftBoundary(false, out otherPosition))
      {
        if (otherPosition == 0 && position == 0 || otherPosition != 0 && position != 0)
          return this.Owner.IsHorizontal;
        if (position == 0)
          return true;
        return false;
      }
    }
    return true;
  }

  public bool IsTopBoundary()
  {
    if (this.topBoundaryKnown)
      return this.isTopBoundary;
    int position;
    this.isTopBoundary = this.CheckTopBoundary(true, out position);
    this.topBoundaryKnown = true;
    LayoutNode node = this;
    while (node.RightChild != null)
    {
      node.isTopBoundary = this.isTopBoundary;
      node.topBoundaryKnown = true;
      node = node.RightChild;
    }
    node = this;
    while (node.Parent != null && node.Parent.RightChild == node)
    {
      node.isTopBoundary = this.isTopBoundary;
      node.topBoundaryKnown = true;
      node = node.Parent;
    }
    return this.isTopBoundary;
  }

  public bool IsRightChild()
  {
    if (this.Parent != null)
      return this.Parent.RightChild == this;
    return false;
  }

  public bool IsLeftChild()
  {
    if (this.Parent != null)
      return this.Parent.LeftChild == this;
    return false;
  }

  /// <summary>
  /// A LeftChild never has the outer boundary and a RightChild always does. At the root, a
  /// horizontal owner needs a branch and a vertical owner needs a next chain; with neither,
  /// Owner.ExtendsRight decides.
  /// </summary>
  public bool HasOuterBoundary()
  {
    if (this.Parent != null)
    {
      if (this.IsLeftChild())
        return false;
      if (this.IsRightChild())
        return true;
    }
    if (this.Owner.GetBranch() != null || this.Owner.GetNext() != null)
    {
      if (this.Owner.IsHorizontal)
        return this.Owner.GetBranch() != null;
      return this.Owner.GetNext() != null;
    }
    return this.Owner.ExtendsRight();
  }

  /// <summary>
  /// Preorder walk that also tracks the furthest right and bottom edges seen, starting from the
  /// values passed in.
  /// </summary>
  private void CollectNodes(LayoutNode node, List<LayoutNode> nodes, ref int maxRight, ref int maxBottom)
  {
    if (node == null)
      return;
    nodes.Add(node);
    maxRight = Math.Max(maxRight, node.GetRightEdge());
    maxBottom = Math.Max(maxBottom, node.GetBottomEdge());
    this.CollectNodes(node.LeftChild, nodes, ref maxRight, ref maxBottom);
    this.CollectNodes(node.RightChild, nodes, ref maxRight, ref maxBottom);
  }

  /// <summary>
  /// Draws the subtree to a PNG file whose longer side is imageSize pixels. It returns false only
  /// when an existing file cannot be deleted; drawing and saving errors are thrown.
  /// </summary>
  public bool SaveAsPng(string fileName, int areaWidth, int areaHeight, int imageSize)
  {
    LayerCollection layers = (LayerCollection) null;
    List<LayoutNode> nodes = new List<LayoutNode>();
    int maxRight = 0;
    int maxBottom = 0;
    this.CollectNodes(this, nodes, ref maxRight, ref maxBottom);
    if (imageSize < 50)
      imageSize = 50;
    if (File.Exists(fileName))
    {
      try
      {
        File.Delete(fileName);
      }
      catch
      {
        return false;
      }
    }
    double viewWidth = (double) areaWidth;
    double viewHeight = (double) areaHeight;
    double aspect = viewWidth / viewHeight;
    int pixelWidth;
    int pixelHeight;
    // Example: an area of 200 by 100 with imageSize 300 gives aspect 2 and an image of 300 by 150
    // pixels; a square area takes the else branch and gives 300 by 300.
    if (aspect > 1.0)
    {
      pixelWidth = imageSize;
      pixelHeight = (int) Math.Ceiling((double) imageSize / aspect);
    }
    else
    {
      pixelHeight = imageSize;
      pixelWidth = (int) Math.Ceiling((double) imageSize * aspect);
    }

    layers = new LayerCollection();
    ChartItem frameLayer = new ChartItem();
    TreeNode2 frame = new TreeNode2(viewWidth, viewHeight, 0, string.Empty);
    frameLayer.AddItem(frame);
    layers.Add(frameLayer);

    // The frame keeps the requested area size, but the view widens to cover any node that reaches
    // past it.
    viewWidth = Math.Max(viewWidth, (double) maxRight);
    viewHeight = Math.Max(viewHeight, (double) maxBottom);
    GridLabelRenderer labels = new GridLabelRenderer();
    labels.SetShowTopLabels(true);
    labels.SetUseGradient(false);
    layers.Add(labels);
    labels.SetGroupCount(1);
    for (int index = 0; index < nodes.Count; ++index)
    {
      LayoutNode node = nodes[index];
      LabeledArc arc = new LabeledArc(node.Width, node.Height);
      arc.SetX(node.X);
      arc.SetY(node.Y);
      arc.SetLabelText(string.Format(StringResolver.Resolve(-605691207), (object) node.Owner.Root.GetMagnitude(), (object) node.X, (object) node.Y));
      arc.SetLabelIndex(0);
      labels.AddItem(arc);
    }
    layers.RefreshExtent();
    // The viewport runs from 0 to pixelWidth - 1, and the bitmap below has one extra pixel on each
    // axis so the last row and column are kept.
    layers.GetView().SetViewport(new Rectangle(0, 0, pixelWidth - 1, pixelHeight - 1));
    layers.GetView().SetScale(viewWidth / (double) pixelWidth);
    layers.ApplyZoomAll();
    layers.ResizeAll();
    Bitmap bitmap = new Bitmap(pixelWidth + 1, pixelHeight + 1);
    try
    {
      Graphics graphics = Graphics.FromImage((Image) bitmap);
      try
      {
        // The device context is released before Graphics is disposed and before the bitmap is
        // saved.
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
      finally
      {
        if (graphics != null)
          graphics.Dispose();
      }
      bitmap.Save(fileName, ImageFormat.Png);
    }
    finally
    {
      if (bitmap != null)
        bitmap.Dispose();
    }
    return true;
  }

  /// <summary>
  /// Dictionary.Add throws on a duplicate key, so each NodeChain may own at most one node in the
  /// subtree.
  /// </summary>
  public void RegisterNodes(Dictionary<NodeChain, LayoutNode> nodes)
  {
    nodes.Add(this.Owner, this);
    if (this.LeftChild != null)
      this.LeftChild.RegisterNodes(nodes);
    if (this.RightChild != null)
      this.RightChild.RegisterNodes(nodes);
  }
}
