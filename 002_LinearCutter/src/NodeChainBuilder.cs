/*
 * Reorders a chain of NodeChain elements according to the layout TreeLayout computes for it.
 * RebuildPath lays the chain out, then walks one edge of the resulting LayoutNode tree while each
 * node matches the root's extent. It sorts the collected nodes by their other extent, largest
 * first, and relinks them into a new chain. The new head comes back through the ref parameter, and
 * if the walk fails or finds only one node, the chain is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class NodeChainBuilder {
  /// <summary>
  /// Follows right children from the root while each node's Width equals columnIndex and it has no
  /// left child, recording its Height as priority. It returns false at the first node that breaks
  /// this rule, leaving earlier entries in the list.
  /// </summary>
  private bool CollectLeftPath(LayoutNode thisElem,
                         int columnIndex,
                         List<PathEntry> columnInfo) {
    if (thisElem.Width != columnIndex || thisElem.LeftChild != null) {
      return false;
    }
    columnInfo.Add(new PathEntry(thisElem.Height, columnInfo.Count, thisElem.Owner));

    if (thisElem.RightChild == null) {
      return true;
    }
    return CollectLeftPath(thisElem.RightChild, columnIndex, columnInfo);
  }

  /// <summary>
  /// Mirror of CollectLeftPath: it follows left children, requires a matching Height and no right
  /// child, and records Width as priority.
  /// </summary>
  private bool CollectRightPath(LayoutNode thisElem,
                             int columnIndex,
                             List<PathEntry> columnInfo) {
    if (thisElem.Height != columnIndex || thisElem.RightChild != null) {
      return false;
    }
    columnInfo.Add(new PathEntry(thisElem.Width, columnInfo.Count, thisElem.Owner));

    if (thisElem.LeftChild == null) {
      return true;
    }
    return CollectRightPath(thisElem.LeftChild, columnIndex, columnInfo);
  }

  /// <summary>
  /// Orders entries by Priority, largest first. For example, priorities 5 and 3 give Sign(3-5) =
  /// -1, so 5 sorts first.
  /// </summary>
  private int ComparePriority(PathEntry first, PathEntry second) {
    return Math.Sign(second.Priority - first.Priority);
  }

  /// <summary>
  /// Needs at least two entries, which RebuildPath ensures. The head is rotated so its IsHorizontal
  /// equals the flag. The second node hangs off the head by next or by branch as placedNext says,
  /// and each later node is rotated to match the second's orientation and becomes the branch of the
  /// node before it.
  /// </summary>
  private NodeChain BuildChain(List<PathEntry> lInfo, bool placedNext, bool sortDescendingForAscending) {
    NodeChain prev;
    NodeChain nE;
    NodeChain curr = lInfo[0].Node;

    curr.SetNext(null);
    curr.SetBranch(null);

    if (curr.IsHorizontal != sortDescendingForAscending) {
      curr.Rotate();
    }
    curr.IsHorizontal = sortDescendingForAscending;

    nE = lInfo[1].Node;

    nE.SetBranch(null);
    nE.SetNext(null);

    if (placedNext) {
      curr.SetNext(nE);
    } else {
      curr.SetBranch(nE);
    }

    for (int i = 2; i < lInfo.Count; i++) {
      prev = lInfo[i].Node;
      prev.SetBranch(null);
      prev.SetNext(null);

      if (prev.IsHorizontal != nE.IsHorizontal) {
        prev.Rotate();
      }

      nE.SetBranch(prev);
      nE = prev;
    }

    return curr;
  }

  public void RebuildPath(TreeLayout layout, ref NodeChain thisElem, bool placedNext) {
    LayoutNode prec = layout.Layout(thisElem, false, 0, 0, 0);

    List<PathEntry> columnInfo = new List<PathEntry>();
    // With placedNext only the left walk is tried; otherwise only the right walk is tried.
    if (!placedNext || !CollectLeftPath(prec, prec.Width, columnInfo)) {
      if (placedNext || !CollectRightPath(prec, prec.Height, columnInfo)) {
        return;
      }
    }

    if (columnInfo.Count == 1) {
      return;
    }

    // The orientation is saved before the old head may be rotated, and BuildChain applies it to
    // the new head.
    bool descending = thisElem.IsHorizontal;
    bool hasPlacedNext = thisElem.GetNext() != null;
    if (hasPlacedNext) {
      thisElem.Rotate();
    }
    columnInfo.Sort(ComparePriority);
    thisElem = BuildChain(columnInfo, hasPlacedNext, descending);
  }

  private sealed class PathEntry {
    public int Priority;
    public NodeChain Node;
    public int Position;

    public PathEntry(int priority, int newPos, NodeChain forElement) {
      Priority = priority;
      Position = newPos;
      Node = forElement;
    }
  }
}
