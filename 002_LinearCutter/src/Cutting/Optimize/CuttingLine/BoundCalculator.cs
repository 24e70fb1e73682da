using System;
using System.Windows.Forms;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class BoundCalculator : SearchBase2
{

    int result;
    int baseCount;
    int smallCount;
    int largeSum;
    int smallSum;
    int groupSum;


    public BoundCalculator()
        : base()
    {
    }

    void ComputeAverageBound()
    {
        double Sum = 0.0;

        int a = Host.rz();

        while (a != -1)
        {
            Sum += Host.so()[a];
            a = Host.sc(a);
        }
        Sum /= (double)Host.sq();
        this.result = (int)Math.Ceiling(Sum) + Host.sp();
    }

    void ComputeCountBound()
    {
        this.result = Host.sb() + Host.sp();
    }

    int SumRange(int Index, int LastIndex, ref int ItemNum)
    {
        int r = 0;
        ItemNum = 0;
        while (Index != -1 && (Index <= LastIndex))
        {
            r += Host.so()[Index];
            Index = Host.sc(Index);
            ItemNum++;
        }
        return r;
    }

    int SumEqualRun(ref int ix)
    {
        int r = 0;
        int m = Host.so()[ix];
        int v = ix;

        while (v != -1)
        {
            if (Host.so()[v] != m)
                break;
            r += m;
            ix = v;
            v = Host.sc(v);
        }
        return r;
    }

    int EstimateCount(int ToSubtract)
    {
        double tmp = (double)(ToSubtract + smallSum) / (double)Host.sq() - smallCount;

        tmp = Math.Ceiling(tmp);

        return (int)tmp + baseCount;
    }

    int FindFirstFitting(int index, int k)
    {
        int rIndex = index;

        while ((index != -1) && (Host.so()[index] >= k))
        {
            rIndex = index;
            index = Host.sf(index);
        }
        return rIndex;
    }

    void ComputeSplitBound()
    {
        int k;
        int v;
        int r;
        int cnt = 0;

        k = Host.qq(Host.ta(), (double)(Host.sq() / 2));

        if (k == -1)
        {
            k = Host.qq(Host.ta(), (double)(Host.sq() / 2));
        }

        baseCount = Host.sn(k);
        largeSum = this.SumRange(k, Host.ta() - 1, ref cnt);

        v = this.FindFirstFitting(k, Host.sq() - Host.so()[k]);

        smallSum = this.SumRange(v, k - 1, ref this.smallCount);


        r = k;
        this.groupSum = this.SumEqualRun(ref r);

        int maxValue = baseCount;

        v = Host.sf(v);
        while (r != -1)
        {
            maxValue = Math.Max(maxValue, (int)this.EstimateCount(this.groupSum));
            r = Host.sc(r);
            if (r == -1)
                break;
            this.groupSum = this.groupSum + this.SumEqualRun(ref r);
            while ((v >= 0) && (Host.so()[v] <= (Host.sq() - Host.so()[r])))
            {
                this.smallCount++;
                smallSum = smallSum + Host.so()[v];
                v = Host.sf(v);
            }
            if (this.EstimateCount(largeSum) <= maxValue)
                break;
        }
        this.result = maxValue + Host.sp();
    }

    protected override void OnExecute()
    {
        this.result = 0;
        if (Host.sb() == 0)
            return;

        if (Host.so()[Host.rz()] <= Host.sq() / 2)
        {
            this.ComputeAverageBound();
            return;
        }
        if (Host.so()[Host.sa()] > Host.sq() / 2)
        {
            this.ComputeCountBound();
            return;
        }
        this.ComputeSplitBound();
    }

    public int GetResult()
    {
        return this.result;
    }
}
