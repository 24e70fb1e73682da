using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The concrete layout optimizer behind SequenceBuilder: fills one board after the other
/// (at most MaxValue boards of MaxRows x MaxColumns) with strips of the selectable items,
/// repeats a layout while the items allow it, then fills the waste of every group of equal boards.
/// PartitionBalancer narrows the selectable items so that a layout can be repeated.
/// </summary>
[ComVisible(false)]
public class Optimizer : SolverBase3
{
    // area of one board
    protected double scale;

    private CutSequence result = new CutSequence();

    public Optimizer()
    {
    }

    /// <summary>
    /// The selectable items by their first value; a subclass may narrow the selection first
    /// </summary>
    protected virtual BucketIndex GetGraph()
    {
        SpareIndex.Clear();
        for (int i = 0; i < ItemCodes.GetCount(); i++)
        {
            if (IsSelectable(i))
            {
                SpareIndex.Add(GetFirstValue(i), i);
            }
        }
        return SpareIndex;
    }

    /// <summary>
    /// Called once the items are prepared, before the first board is filled
    /// </summary>
    protected virtual void OnPrepared()
    {
    }

    public CutSequence GetResult()
    {
        return result;
    }

    /// <summary>
    /// The fullest layout of one board: strips along its width, stacked across it,
    /// the rest of the board filled by a second chain when splitting is allowed
    /// </summary>
    private NodeChain FillBoard(int width, int height)
    {
        IsRecursing = SplitAllowed;
        NodeChain chain = FindSplitChain(width, height, false, false, 0);
        IsRecursing = false;
        return chain;
    }

    protected override void OnConfigured(int width, int height)
    {
        scale = (double)width * (double)height;
        FillMode = ConstraintMode.Vertical;
        result = new CutSequence();
        OnPrepared();
        List<GridOffset> groups = new List<GridOffset>();
        while (result.GetCount() < MaxValue && !TryUpdate())
        {
            if (GetGraph().IsEmpty())
            {
                break;
            }
            NodeChain chain = FillBoard(width, height);
            if (chain == null)
            {
                break;
            }
            int start = result.GetCount();
            // Weight is the layout's cost as a share of one board's area, e.g. a cost of 3,000,000
            // on a 2000 x 2500 board gives 0.6; every copy gets the same weight.
            double weight = ComputeSubtreeCost(chain) / scale;
            result.AddItem(chain, weight);
            // Repeats the layout until MaxValue boards are reached or CanContinue refuses.
            while (result.GetCount() < MaxValue && CanContinue())
            {
                NodeChain copy = CloneChain(chain);
                if (copy == null)
                {
                    break;
                }
                result.AddItem(copy, weight);
            }
            // Each group holds the start index and count of equal boards, e.g. (3, 4) for boards 3
            // to 6.
            groups.Add(new GridOffset(start, result.GetCount() - start));
        }
        // On abort, or when the waste of the groups cannot be placed, no partial result is kept:
        // the chains go through SetChainListActive and are then removed.
        if (TryUpdate() || !TryPlaceAll(result, width, height, groups))
        {
            SetChainListActive(result, true);
            result.ClearItems();
        }
    }
}
