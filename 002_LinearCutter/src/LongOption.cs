/*
 * A sorted multiset of long values that adds nothing of its own to SortedMultiSet.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class LongOption : SortedMultiSet<long> {
  public LongOption() {
  }
}
