// Which rotations the solver may use; the chart document keeps it as its alignment
public enum ChartKind
{
  Linear = 0,
  lcFrameCutter1 = 1,
  lcFrameCutter2 = 2,
  lcFrameCutter1And2 = 3,
  /// <summary>
  /// Same value 3 as lcFrameCutter1And2, so the two compare equal.
  /// </summary>
  fdTopLeftToBottomRightOptimized = lcFrameCutter1And2,
}
