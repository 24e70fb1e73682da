// How the remnant length bounds a pattern. The solver, the chart document and the
// exporters name the same values: 1 = no minimum remnant, 2 = a minimum remnant is set
public enum BoundMode
{
  lcAllowNoContour = 0,
  Linear = 1,
  /// <summary>
  /// These aliases share the value 1, so every caller's name maps to the same number.
  /// </summary>
  FO = Linear,
  SingleEnd = Linear,
  Free = Linear,
  RowToRow = 2,
  BothEnds = RowToRow,
  Fixed = RowToRow,
  lcNoContourShorterThanMinStripWidth = 3,
}
