/*
 * SortedMultiSet<int> under its own name; Optimizer fills one with selectable items by first
 * value.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class BucketIndex : SortedMultiSet<int> {
  public BucketIndex() {
  }
}
