// Which direction the layout constraints fill waste pieces in
public enum ConstraintMode
{
	/// <summary>
	/// None is 0, the value of an unset field.
	/// </summary>
	None,
	Horizontal,
	Vertical,
}
