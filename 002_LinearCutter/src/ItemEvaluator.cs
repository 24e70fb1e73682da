/// <summary>
/// Every method acts on one shared SequenceBuilder: AddItem, AddItems and Truncate set or clear
/// marks on it, Process configures and runs it, and GetEvaluator returns that same instance.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ItemEvaluator : ThrottledUpdater
{
    private SequenceBuilder builder = new SequenceBuilder();

    public ItemEvaluator()
    {
    }

    /// <summary>
    /// Resets the builder, then applies the range, cost limit, flags and the GetState value;
    /// succeeds only if Run returns true and at least one section results.
    /// </summary>
    private bool Evaluate(int startIndex, int endIndex, int maxCost, bool skipCheck, bool dirty)
    {
        builder.Reset2();
        builder.Settings = this;
        builder.EndIndex = endIndex;
        builder.StartIndex = startIndex;
        builder.SetMaxCost(maxCost);
        builder.SetSkipCheck(skipCheck);
        builder.SetDirty(dirty);
        builder.SetState(GetState());
        return builder.Run() && builder.GetSections().GetCount() > 0;
    }

    public bool Process(int startIndex, int endIndex, int maxCost, bool skipCheck, bool dirty)
    {
        return Evaluate(startIndex, endIndex, maxCost, skipCheck, dirty);
    }

    public void AddItem(NodeChain chain, bool marked)
    {
        builder.MarkTrees(chain, marked);
    }

    public void AddItem(TreeNode node, bool marked)
    {
        builder.MarkNodes(node, marked);
    }

    public void AddItems(CutSequence sequence, bool marked)
    {
        for (int i = 0; i < sequence.GetCount(); i++)
        {
            builder.MarkTrees(sequence[i], marked);
        }
    }

    public void Truncate(CutSequence sequence, int count)
    {
        if (count >= sequence.GetCount())
        {
            return;
        }
        // Unmarks entries from count onward while they are still reachable; with 5 entries and
        // count 2, entries 2 to 4 are unmarked before Resize cuts them off.
        for (int i = count; i < sequence.GetCount(); i++)
        {
            builder.MarkTrees(sequence[i], false);
        }
        sequence.Resize(count);
    }

    public ProcessorBase GetEvaluator()
    {
        return builder;
    }
}
