/// <summary>
/// Holds no data; its only member is an empty constructor.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class EmptyState
{
	public EmptyState()
	{
	}
}
