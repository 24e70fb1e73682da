/*
 * Assigns objects to parts greedily in one pass. Each object goes to a free part that can take it,
 * or else to a part newly allocated with its weight. The pass starts from the first free object,
 * or from FindBestSlot(0) when cross links exist. The next object comes from FindBestSlotFor or
 * Advance, and the pass ends when -1 is returned.
 */
using System.Runtime.InteropServices;


[ComVisible(false)]
public sealed class SweepRunner : SearchBase
{

    public SweepRunner()
    {
    }

    protected override void Evaluate()
    {
        canContinue = false;
        int part_id;
        int objec_id = State.GetFirstFree();

        if (State.HasCrossLinks())
        {
            objec_id = State.FindBestSlot(0);
        }
        bool NExs = false, NCon = false;
        while (objec_id != -1)
        {
            if (State.HasCrossLinks())
            {
                part_id = State.FindFreeCandidateFlagged(objec_id, out NExs, out NCon);
            }
            else
            {
                part_id = State.FindFreeCandidate(State.GetWeights()[objec_id]);
            }

            if (part_id != -1)
            {
                State.AssignWithFlags(objec_id, part_id, NExs, NCon);
            }
            else
            {
                part_id = State.Allocate(State.GetWeights()[objec_id]);
                State.AssignWithFlags(objec_id, part_id, false, false);
            }

            if (State.HasCrossLinks())
            {
                objec_id = State.FindBestSlotFor(State.GetUpperValue(objec_id), objec_id, ref part_id);
            }
            else
            {
                State.Advance(ref part_id, ref objec_id);
            }
        }
    }
}
