/*
 * Base for search steps run against a shared SlotTable: Execute hands off to the subclass's
 * OnExecute, and the static binary searches find where a limit falls in index lists ordered from
 * largest to smallest.
 */
using System.Windows.Forms;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class SearchBase2 : ThrottledUpdater
{
	public SlotTable Host;
	protected abstract void OnExecute();
	public static int FindUpperIndex(int count, IndexCollection values, double limit)
	{
		return FindUpperIndexInRange(0, count, values, limit);
	}
	/// <summary>
	/// Returns the last index whose value exceeds limit, or first - 1 when none does. count is an
	/// exclusive end index, and at least one element must lie in range because values[middle] is
	/// read after the loop. Example: [9,7,5,3] with limit 6 gives 1.
	/// </summary>
	public static int FindUpperIndexInRange(int first, int count, IndexCollection values, double limit)
	{
		int middle = 0;
		int low = first;
		int high = count - 1;
		while (low <= high)
		{
			middle = (low + high) >> 1;
			if (values[middle] > limit)
				low = middle + 1;
			else
				high = middle - 1;

		};
		return values[middle] > limit ? middle : middle - 1;
	}
	public static int FindLowerIndex(int count, IndexCollection values, double limit)
	{
		return FindLowerIndexInRange(0, count, values, limit);
	}
	/// <summary>
	/// The same search, but it returns the first index whose value is at most limit; [9,7,5,3] with
	/// limit 6 gives 2.
	/// </summary>
	public static int FindLowerIndexInRange(int first, int count, IndexCollection values, double limit)
	{
		int middle = 0;
		int low = first;
		int high = count - 1;
		while (low <= high)
		{
			middle = (low + high) >> 1;
			if (values[middle] > limit)
				low = middle + 1;
			else
				high = middle - 1;

		};
		return values[middle] > limit ? middle + 1 : middle;
	}
	public static void ResetIndices(IndexCollection indices)
	{
		for (int index = 0; index < indices.GetCount(); index++)
			indices[index] = -1;
	}
	/// <summary>
	/// Copies the weights of entries whose owner is -1, keeping table order.
	/// </summary>
	protected void CollectUnlinked(IndexCollection result)
	{
		result.EnsureCapacity(this.Host.GetWeights().GetCapacity());
		result.SetCount(0);
		for (int index = 0; index < this.Host.GetWeights().GetCount(); index++)
		{
			if (this.IsUnlinked(index))
			{
				result.Add(this.Host.GetWeights()[index]);
			}
		}
	}
	protected bool IsUnlinked(int index)
	{
		return this.Host.GetOwners()[index] == -1;
	}
	public void Execute()
	{
		this.OnExecute();
	}
}
