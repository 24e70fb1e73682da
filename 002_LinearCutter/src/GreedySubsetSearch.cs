/*
 * Searches for a set of items whose total weight is as large as IsRemainderAcceptable allows,
 * using maxIterations randomized passes and keeping the best one. Each pass starts from a zero
 * total, fills greedily, tries weight-raising swaps, and then calls ExitItem for every item it
 * entered, so the next pass starts from the same base state. usedInPass stores, for each item, the
 * number of the pass that last took it, so marks from earlier passes count as free without the
 * array being cleared. The best pass is copied into Selection.
 */
using System.Windows.Forms;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class GreedySubsetSearch : SearchSolverBase
{
    int currentPass;
    int maxIterations = 50;
    IndexCollection chosen = new IndexCollection();
    IndexCollection usedInPass = new IndexCollection();
    SequenceGenerator random = new SequenceGenerator();
    IndexCollection order = new IndexCollection();

    public GreedySubsetSearch()
        : base()
    {
    }

    void SaveSelection()
    {
        Selection.SetAll(false);
        for (int i = 0; i < chosen.GetCount(); i++)
            Selection[chosen[i]] = true;
    }

    void FillGreedy()
    {
        int j;
        int sLen;

        for (int k = 0; k < GetItemCount(); k++)
        {
            // The random phase stops at the first drawn free item that fails a check. The
            // index-order scan that follows then fills whatever room is left.
            j = random.Next(GetItemCount() - 1);
            if (IsAllowed(j) && (usedInPass[j] < currentPass))
            {
                sLen = Weights[j];
                if (!IsRemainderAcceptable(BestValue + sLen))
                    break;
                if (!IsValidCandidate(chosen, j))
                    break;
                BestValue += sLen;
                chosen.Add(j);
                usedInPass[j] = currentPass;
                EnterItem(j);
            }
        }

        for (int i = 0; i < GetItemCount() ; i++)
        {
            if (IsAllowed(i) && (usedInPass[i] < currentPass))
            {
                sLen = Weights[i];
                if (IsRemainderAcceptable(BestValue + sLen) && (IsValidCandidate(chosen, i)))
                {
                    BestValue += sLen;
                    chosen.Add(i);
                    usedInPass[i] = currentPass;
                    EnterItem(i);
                }
            }
        }
    }

    int FindPreviousFree(int k)
    {
        for (int j = k; j >= 0; j--)
        {
            int i = order[j];

            if (IsAllowed(i) && (usedInPass[i] != currentPass))
            {
                return j;
            }
        }

        return -1;
    }

    int FindReplacement(int jx)
    {
        // minLen is the largest weight that can replace an item of weight jx. For example,
        // Capacity 100, BestValue 90 and jx 20 give 30.
        int minLen = Capacity - (BestValue - jx);
        int len;
        int v;
        int j = order[GetItemCount() - 1];

        if (minLen < Weights[j])
            return -1;

        int d = GetItemCount() / 2;
        v = d;

        // A halving search that moves right when a weight is above the target, so it relies on
        // order running from heavier to lighter items.
        while (d > 0)
        {
            len = Weights[order[v]];
            if (len == minLen)
                break;
            d /= 2;
            if (len > minLen)
                v += d;
            else
                v -= d;
        }

        v = FindPreviousFree(v);
        if (v == -1)
            return -1;

        len = Weights[order[v]];

        // If the nearest free item to the left is still too heavy, the next position is tried; the
        // checks below confirm that it qualifies.
        if (len > minLen)
            v++;

        int i = order[v];
        len = Weights[i];

        Depth--;
        bool iFree = IsAllowed(i);
        Depth++;

        // Requiring len > jx means that every accepted swap strictly raises BestValue.
        if ((len > jx) && (len <= minLen) &&
            iFree && (usedInPass[i] != currentPass) &&
            IsRemainderAcceptable(BestValue - jx + len) &&
            IsValidCandidate(chosen, i)
            )
            return i;
        return -1;
    }

    void ImproveSelection()
    {
        int i, v, ii;

        for (int k = 0; k < chosen.GetCount(); k++)
        {
            v = random.Next(chosen.GetCount() - 1);
            i = chosen[v];
            ii = FindReplacement(Weights[i]);
            if (ii != -1)
            {
                BestValue += Weights[ii] - Weights[i];
                chosen[v] = ii;
                // Setting -1 frees the replaced item, so later passes and later swaps in this pass
                // can choose it again.
                usedInPass[i] = -1;
                ExitItem(i);
                usedInPass[ii] = currentPass;
                EnterItem(ii);
            }

            if (BestValue == Capacity)
                break;
        }
    }

    void ReleasePass()
    {
        // Matches every EnterItem from this pass; items swapped out already had ExitItem called,
        // and their mark is -1, so they are skipped.
        for (int i = 0; i < usedInPass.GetCount(); i++)
        {
            if (usedInPass[i] == currentPass)
                ExitItem(i);
        }
    }

    protected override bool IsValidCandidate(IndexCollection solution, int startIndex)
    {
        if (Heuristic != null)
        {
            Heuristic.SetActive(solution);
            return Heuristic.Contains(startIndex);
        }
        return true;
    }

    protected override void RunInitialPass()
    {
        order.SetCount( GetItemCount() );
        usedInPass.SetCount( GetItemCount() );

        for (int i = 0; i < GetItemCount(); i++)
        {
            order[i] = i;
            usedInPass[i] = -1;
        }
        chosen.EnsureCapacity(GetItemCount());
        chosen.SetCount(0);

        Weights.SortIndirectSwap(order, false);

        int maxCount = 0;
        currentPass = 1;
        while (currentPass <= maxIterations)
        {
            BestValue = 0;
            chosen.SetCount(0);

            FillGreedy();
            ImproveSelection();
            ReleasePass();

            Depth = chosen.GetCount();
            // A higher total always wins. At full capacity, a pass with fewer items replaces an
            // earlier full one.
            if (BestValue > maxCount)
            {
                maxCount = BestValue;
                BestDepth = chosen.GetCount();
                this.SaveSelection();
            }
            else if ((BestValue == Capacity) && ( chosen.GetCount() < BestDepth ))
            {
                BestDepth = chosen.GetCount();
                this.SaveSelection();
            }
            currentPass++;
        }
        // BestValue ends as the best total found, not the total of the last pass.
        BestValue = maxCount;
    }

    public int GetMaxIterations()
    {
        return maxIterations;
    }

    public void SetMaxIterations(int AttemptCounter)
    {
        maxIterations = AttemptCounter;
    }
}
