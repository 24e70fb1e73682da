/*
 * Tries successively deeper greedy prefills of the shared State and hands each to PathResolver,
 * saving the state whenever the result is satisfied. FillSlots always restarts from the version
 * recorded in Evaluate, so each depth from 1 to MaxDepth is a separate attempt, and RestoreState
 * runs once at the end.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class DepthLimitedSearch : SearchBase
{
    int baseVersion;
    private PathResolver pathResolver = new PathResolver();
    public int MaxDepth = 10;

    /// <summary>
    /// Each round opens or reuses one slot for the first free item, then sweeps every later free
    /// item into it when the slack and assignment checks pass. Returns true only if items remain
    /// free, so the resolver runs only then.
    /// </summary>
    private bool FillSlots(int rounds)
    {
        State.RollbackTo(baseVersion);
        for (; rounds > 0; rounds--)
        {
            int slot;
            bool atStart;
            bool atEnd;
            int item = State.GetFirstFree();
            if (item == -1)
            {
                return false;
            }
            slot = State.FindFreeCandidateFlagged(item, out atStart, out atEnd);
            if (slot == -1)
            {
                slot = State.Allocate(State.GetWeights()[item]);
            }
            while (item != -1)
            {
                int slack = State.ComputeSlack(slot, item, true, ref atStart, ref atEnd);
                if (((slack >= 0) && State.IsWithinGap(slack)) && State.CanAssign(slot, item, true))
                {
                    State.AssignWithFlags(item, slot, atStart, atEnd);
                }
                item = State.FindNextFree(item);
            }
        }
        return (State.GetFirstFree() != -1);
    }

    protected override void Evaluate()
    {
        canContinue = false;
        baseVersion = State.GetVersionNumber();
        pathResolver.State = State;
        pathResolver.SetState(GetState());
        for (int i = 1; i <= MaxDepth; i++)
        {
            if (FillSlots(i))
            {
                pathResolver.Run();
                if (State.IsSatisfied())
                {
                    State.SaveState();
                }
            }
        }
        State.RestoreState();
    }
}
