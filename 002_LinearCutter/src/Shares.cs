[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ChainSolver : SearchBase
{
    public ChainSolver()
    {
    }

    //Performing algorithm.
    protected override void Evaluate()
    {
        canContinue = false;
        int minVal, nowCol, nowRow;
        bool jumpX, jumpY;
        nowCol = State.rz();
        if (State.ud())
            nowCol = State.sh(0);
        nowRow = State.sp() - 1;
        while (nowCol != -1)
        {
            jumpY = false;
            jumpX = false;
            if (nowRow != -1)
            {
                minVal = State.rr(nowRow, nowCol, true, ref jumpY, ref jumpX);
            }
            else
            {
                nowRow = State.rc(State.so()[nowCol]);
                minVal = State.st()[nowRow] - State.so()[nowCol];
            }
            if (minVal == 0)
            {
                State.qr(nowCol, nowRow, jumpY, jumpX);
                nowRow = -1;
            }
            else if (minVal < 0)
            {
                nowRow = State.rc(State.so()[nowCol]);
                State.qr(nowCol, nowRow, jumpY, jumpX);
            }
            else
            {
                State.qr(nowCol, nowRow, jumpY, jumpX);
            }
            if (State.ud())
                nowCol = State.sh(State.rp(nowCol), nowCol, ref nowRow);
            else
                State.sd(ref nowRow, ref nowCol);
        }
    }
}

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class PathResolver : SearchBase
{
    public PathResolver()
    {
    }

    private bool FindBestPair(int nowCol, int minVal, out int bestRow, out int bestCol, out bool firstY, out bool secondY, out bool firstX, out bool secondX)
    {
        bestRow = -1;
        bestCol = -1;
        firstY = false;
        secondY = false;
        firstX = false;
        secondX = false;
        int val;
        int iRow = State.rz();
        int jRow = State.sa();
        while (iRow != -1 && iRow < jRow)
        {
            if (State.rs(nowCol, iRow, jRow))
            {
                bool iYax, jYax, iXax, jXax;
                val = State.rr(nowCol, iRow, jRow, out iYax, out jYax, out iXax, out jXax);
                if (val < 0 || !State.sw(val))
                {
                    iRow = State.sc(iRow);
                    continue;
                }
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
            jRow = State.sf(jRow);
        }
        return bestRow != -1 && bestCol != -1;
    }

    //Performing algorithm.
    protected override void Evaluate()
    {
        if (State.sa() == -1)
            return;
        canContinue = false;
        int nowRow, nowCol;
        bool found;
        int iCol;
        int bestRow = 0;
        int bestCol = 0;
        bool iYax = false, iXax = false;
        bool rYax = false, rXax = false, jYax = false, jXax = false;

        nowRow = State.rz();
        while (nowRow != -1)
        {
            found = false;
            if (State.ud())
                nowCol = State.ro(nowRow, out rYax, out rXax);
            else
                nowCol = State.ro(State.so()[nowRow]);
            if (nowCol != -1)
            {
                iCol = State.rr(nowCol, nowRow, true, ref iYax, ref iXax);
                if (iCol >= 0 && State.sw(iCol))
                {
                    found = FindBestPair(nowCol, iCol, out bestRow, out bestCol, out rYax, out jYax, out rXax, out jXax);
                    if (found)
                    {
                        State.qr(bestRow, nowCol, rYax, rXax);
                        State.qr(bestCol, nowCol, jYax, jXax);
                        if (nowRow == bestRow || nowRow == bestCol)
                            State.sd(ref nowCol, ref nowRow);
                    }
                }
                if (!found)
                {
                    found = true;
                    State.qr(nowRow, nowCol, iYax, iXax);
                    State.sd(ref nowCol, ref nowRow);
                }
            }
            if (!found)
            {
                nowCol = State.rc(State.so()[nowRow]);
                State.qr(nowRow, nowCol, false, false);
                State.sd(ref nowCol, ref nowRow);
            }
        }
    }
}
