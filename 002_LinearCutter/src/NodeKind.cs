// What a BranchNode holds: a cut line between its two points, or an angled cut
// (a point: the position and the angle in its start point)
public enum NodeKind
{
	Standard = 0,
	/// <summary>
	/// Aliases share a value, so a switch can name only one per value.
	/// </summary>
	Line = Standard,
	Fixed = 1,
	Angle = Fixed,
	Point = Fixed,
}
