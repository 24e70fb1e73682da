/*
 * Keeps an undirected graph as edge lists in parallel IndexCollections: each node's first edge,
 * each edge's next edge, and each edge's target. It marks every node reachable from a start node
 * by depth-first recursion. Initialize must run first to size the node set, clear all edges and
 * marks, and flag every node as available.
 */
using System.Linq;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class ReachabilityGraph {
  private System.Collections.BitArray marked;
  private System.Collections.BitArray available;
  private IndexCollection firstEdge = new IndexCollection();
  private IndexCollection nextEdge = new IndexCollection();
  private IndexCollection edgeTarget = new IndexCollection();

  public ReachabilityGraph() {
  }

  public bool IsAvailable(int thisElem) {
    return available[thisElem] && !marked[thisElem];
  }

  /// <summary>
  /// Appends the edge at the end of fromElem's list by walking to its last entry, so each insert
  /// costs the node's current degree.
  /// </summary>
  private void AddEdge(int fromElem, int toElem) {
    int ment = firstEdge[fromElem];
    int newm = nextEdge.GetCount();

    // has 'fromElem' no edge yet? -> the new one becomes its first edge
    if (ment != -1) {
      // look for the last edge of 'fromElem'
      for (; nextEdge[ment] != -1; ment = nextEdge[ment]) { }
      nextEdge[ment] = newm;
    } else {
      firstEdge[fromElem] = newm;
    }

    nextEdge.SetCount(nextEdge.GetCount() + 1);
    nextEdge[newm] = -1;
    edgeTarget.SetCount(edgeTarget.GetCount() + 1);
    edgeTarget[newm] = toElem;
  }

  /// <summary>
  /// Maps a negative index n to -1 - n, so -1 becomes 0 and -3 becomes 2. Non-negative values pass
  /// through unchanged.
  /// </summary>
  private int NormalizeIndex(int eg) {
    return (eg >= 0) ? eg : -1 - eg;
  }

  /// <summary>
  /// Marks the node and recurses into each unmarked neighbour. Recursion depth can grow to the size
  /// of the connected part.
  /// </summary>
  private void MarkReachable(int eqp) {
    marked[eqp] = true;

    int eg;
    int ment = firstEdge[eqp];
    while (ment != -1) {
      eg = edgeTarget[ment];
      if (!marked[eg]) {
        MarkReachable(eg);
      }
      ment = nextEdge[ment];
    }
  }


  public void Mark(int t) {
    MarkReachable(t);
  }

  /// <summary>
  /// Clears marks across the connected part, stopping at nodes that are already unmarked.
  /// </summary>
  private void UnmarkReachable(int eqp) {
    marked[eqp] = false;

    int eg;
    int ment = firstEdge[eqp];

    while (ment != -1) {
      eg = edgeTarget[ment];
      if (marked[eg]) {
        UnmarkReachable(eg);
      }
      ment = nextEdge[ment];
    }
  }

  public void Unmark(int tt) {
    UnmarkReachable(tt);
  }

  /// <summary>
  /// Stores the edge in both directions, so a self-loop appears twice in that node's list.
  /// </summary>
  public void AddUndirectedEdge(int from, int to) {
    from = NormalizeIndex(from);
    to = NormalizeIndex(to);
    AddEdge(from, to);
    AddEdge(to, from);
  }

  public int GetNodeCount() {
    return firstEdge.GetCount();
  }

  public void Initialize(int n2) {
    marked = new System.Collections.BitArray(n2, false);
    available = new System.Collections.BitArray(n2, true);

    firstEdge.SetCount(n2);
    edgeTarget.EnsureCapacity(n2);
    edgeTarget.SetCount(0);

    nextEdge.EnsureCapacity(n2);
    nextEdge.SetCount(0);

    for (int i = 0; i < firstEdge.GetCount(); i++) {
      firstEdge[i] = -1;
    }
  }

  /// <summary>
  /// Returns the target of the first edge added for u, or -1 when u has none.
  /// </summary>
  public int GetFirstTarget(int u) {
    int ment = firstEdge[u];
    if (ment != -1) {
      return edgeTarget[ment];
    }
    return -1;
  }

  public void MarkAll() {
    marked.SetAll(true);
  }

  public void UnmarkAll() {
    marked.SetAll(false);
  }

  /// <summary>
  /// Returns the live BitArray, so a caller's changes alter what IsAvailable reports.
  /// </summary>
  public System.Collections.BitArray GetAvailableFlags() {
    return available;
  }

}
