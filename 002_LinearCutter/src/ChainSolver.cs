/// <summary>
/// Two greedy placement passes over the shared State, which assign free items, each with two flags,
/// into slots that have capacities, and open a new slot with Allocate when nothing fits.
/// ChainSolver fills one current slot item after item. It closes the slot on an exact fit and moves
/// to a fresh slot when an item overflows. PathResolver looks for a candidate slot for each item,
/// then searches for a pair of free items that leave less room in that slot than the item alone,
/// and places the pair if one exists. Both use the cross-link queries of State when HasCrossLinks
/// is true and its plain ordering otherwise.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ChainSolver : SearchBase
{
    public ChainSolver()
    {
    }

    //Performing algorithm.
    protected override void Evaluate()
    {
        // Cleared before the search starts; nothing in this loop sets it back.
        canContinue = false;
        int minVal, nowCol, nowRow;
        bool jumpX, jumpY;
        // nowCol is the item being placed and nowRow the open slot; with cross links the first
        // item comes from FindBestSlot(0) instead of the first free one.
        nowCol = State.GetFirstFree();
        if (State.HasCrossLinks())
            nowCol = State.FindBestSlot(0);
        // The search starts by trying to fit into the last existing slot; if there are none this
        // is -1 and the first pass allocates one.
        nowRow = State.GetSlotCount() - 1;
        while (nowCol != -1)
        {
            jumpY = false;
            jumpX = false;
            // nowRow is -1 after an exact fit closed the previous slot, or when no slot exists
            // yet.
            if (nowRow != -1)
            {
                minVal = State.ComputeSlack(nowRow, nowCol, true, ref jumpY, ref jumpX);
            }
            else
            {
                // A fresh slot sized for this item, so the slack is its capacity minus the item's
                // weight, e.g. capacity 100 and weight 60 give 40.
                nowRow = State.Allocate(State.GetWeights()[nowCol]);
                minVal = State.GetCapacities()[nowRow] - State.GetWeights()[nowCol];
            }
            // Zero slack is an exact fit: the item is assigned and the slot is closed so that the
            // next item gets a new one.
            if (minVal == 0)
            {
                State.AssignWithFlags(nowCol, nowRow, jumpY, jumpX);
                nowRow = -1;
            }
            else if (minVal < 0)
            {
                // Negative slack means the item does not fit the open slot, so it goes into a new
                // slot, which stays open for the following items.
                nowRow = State.Allocate(State.GetWeights()[nowCol]);
                State.AssignWithFlags(nowCol, nowRow, jumpY, jumpX);
            }
            else
            {
                // Positive slack: the item fits with room to spare and the slot stays open.
                State.AssignWithFlags(nowCol, nowRow, jumpY, jumpX);
            }
            // The next item comes from the cross-link search, which can also change nowRow, or
            // from Advance; the loop ends when the item index becomes -1.
            if (State.HasCrossLinks())
                nowCol = State.FindBestSlotFor(State.GetUpperValue(nowCol), nowCol, ref nowRow);
            else
                State.Advance(ref nowRow, ref nowCol);
        }
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class PathResolver : SearchBase
{
    public PathResolver()
    {
    }

    /// <summary>
    /// Two-pointer scan over the free items: iRow moves up from the first free item and jRow moves
    /// down from the last while iRow stays below jRow. It returns true only if some accepted pair
    /// leaves a slack that is non-negative, within the gap and strictly below the minVal passed in.
    /// For example, a single-item slack of 5 is beaten by a pair slack of 2. The best pair and its
    /// four flags come back through the out parameters.
    /// </summary>
    private bool FindBestPair(int nowCol, int minVal, out int bestRow, out int bestCol, out bool firstY, out bool secondY, out bool firstX, out bool secondX)
    {
        bestRow = -1;
        bestCol = -1;
        firstY = false;
        secondY = false;
        firstX = false;
        secondX = false;
        int val;
        int iRow = State.GetFirstFree();
        int jRow = State.GetLastFree();
        while (iRow != -1 && iRow < jRow)
        {
            // When TryAccept rejects the pair, only jRow moves; iRow stays put.
            if (State.TryAccept(nowCol, iRow, jRow))
            {
                bool iYax, jYax, iXax, jXax;
                val = State.ComputeSlackFlagged(nowCol, iRow, jRow, out iYax, out jYax, out iXax, out jXax);
                // An unusable pair moves iRow up and keeps jRow, so the next pair tried uses a
                // lighter partner for the same jRow.
                if (val < 0 || !State.IsWithinGap(val))
                {
                    iRow = State.FindNextFree(iRow);
                    continue;
                }
                // A strict comparison, so the first pair found keeps its place on equal slack, and
                // minVal shrinks so that later pairs must do better still.
                if (val < minVal)
                {
                    bestRow = iRow;
                    bestCol = jRow;
                    firstY = iYax;
                    secondY = jYax;
                    firstX = iXax;
                    secondX = jXax;
                    minVal = val;
                }
            }
            jRow = State.FindPreviousSlot(jRow);
        }
        // Both indices are set together, so either test alone would give the same answer.
        return bestRow != -1 && bestCol != -1;
    }

    //Performing algorithm.
    protected override void Evaluate()
    {
        // With no free items the method returns before canContinue is cleared, so the flag keeps
        // its earlier value.
        if (State.GetLastFree() == -1)
            return;
        canContinue = false;
        int nowRow, nowCol;
        bool found;
        int iCol;
        int bestRow = 0;
        int bestCol = 0;
        bool iYax = false, iXax = false;
        bool rYax = false, rXax = false, jYax = false, jXax = false;

        // Here nowRow is the item and nowCol the slot, the reverse of ChainSolver.
        nowRow = State.GetFirstFree();
        while (nowRow != -1)
        {
            found = false;
            // The cross-link search also returns the item's two flags through rYax and rXax.
            if (State.HasCrossLinks())
                nowCol = State.FindFreeCandidateFlagged(nowRow, out rYax, out rXax);
            else
                nowCol = State.FindFreeCandidate(State.GetWeights()[nowRow]);
            if (nowCol != -1)
            {
                iCol = State.ComputeSlack(nowCol, nowRow, true, ref iYax, ref iXax);
                // The pair search runs only when the item alone fits the candidate slot within the
                // gap; its slack iCol is the bound a pair must beat.
                if (iCol >= 0 && State.IsWithinGap(iCol))
                {
                    // On success the flags for both members of the pair replace rYax and rXax.
                    found = FindBestPair(nowCol, iCol, out bestRow, out bestCol, out rYax, out jYax, out rXax, out jXax);
                    if (found)
                    {
                        State.AssignWithFlags(bestRow, nowCol, rYax, rXax);
                        State.AssignWithFlags(bestCol, nowCol, jYax, jXax);
                        // The loop advances only when the current item was one of the pair;
                        // otherwise the same item is tried again on the next pass.
                        if (nowRow == bestRow || nowRow == bestCol)
                            State.Advance(ref nowCol, ref nowRow);
                    }
                }
                if (!found)
                {
                    // Marking found here keeps the allocation block below from placing the item a
                    // second time.
                    found = true;
                    State.AssignWithFlags(nowRow, nowCol, iYax, iXax);
                    State.Advance(ref nowCol, ref nowRow);
                }
            }
            if (!found)
            {
                // No candidate slot exists, so a new one is allocated from this item's weight and
                // the item goes in with both flags false.
                nowCol = State.Allocate(State.GetWeights()[nowRow]);
                State.AssignWithFlags(nowRow, nowCol, false, false);
                State.Advance(ref nowCol, ref nowRow);
            }
        }
    }
}
