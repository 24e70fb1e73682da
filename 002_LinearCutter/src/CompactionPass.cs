/// <summary>
/// Goes through the free entries in the state from the first one onward. Each entry goes to a free
/// candidate slot found for its weight, or to a newly allocated slot when none is found.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class CompactionPass : SearchBase
{
	public CompactionPass()
	{
	}

	protected override void Evaluate()
	{
		this.canContinue = false;
		int num = this.State.GetFirstFree();
		// The loop ends only when num becomes -1, so Advance is what moves num to the next entry.
		while (num != -1)
		{
			int index = this.State.GetWeights()[num];
			bool flag;
			bool flag2;
			int num2 = this.State.FindFreeCandidateFlagged(index, out flag, out flag2);
			if (num2 != -1)
			{
				this.State.AssignWithFlags(num, num2, flag, flag2);
			}
			else
			{
				this.State.AssignWithFlags(num, this.State.Allocate(index), false, false);
			}
			this.State.Advance(ref num2, ref num);
		}
	}
}
