/*
 * The tests use only public calls, and each one builds its own data. BuildPattern's fixed shape
 * supplies the part counts and layout offsets that three of the tests assert, and the last three
 * check BucketIndex and SlotTable on small hand-made inputs.
 */
using Xunit;

// The collections the optimisation engine keeps its patterns and lookups in:
// NodeChain links in a CutSequence, the BucketIndex lookups, and the slot links of a SlotTable.
public class EngineTypesTests
{
    // A horizontal link with parts 1 and 2 and a waste piece, a branch with part 3
    // and a next link with parts 4 and 5 stacked across.
    private static NodeChain BuildPattern()
    {
        NodeChain chain = new NodeChain();
        chain.IsHorizontal = true;
        chain.Root = new TreeNode(1);
        chain.Root.SetLeft(new TreeNode(2));
        chain.Root.GetLeft().SetLeft(new DualValueNode(30, 4));
        NodeChain branch = new NodeChain();
        branch.Root = new TreeNode(3);
        chain.SetBranch(branch);
        NodeChain next = new NodeChain();
        next.Root = new TreeNode(4);
        next.Root.SetRight(new TreeNode(5));
        chain.SetNext(next);
        return chain;
    }

    [Fact]
    public void ItemSizesCountThePartsOfAllLinksButNotTheWaste()
    {
        CutSequence sequence = new CutSequence();
        sequence.AddItem(BuildPattern(), 1.0);
        NodeChain single = new NodeChain();
        single.Root = new TreeNode(6);
        sequence.AddItem(single, 0.5);

        // The pattern's five parts plus the single-part link make 6; the 1.0 and 0.5 passed with
        // the items play no part in the count.
        Assert.Equal(6, sequence.SumItemSizes());
        // The chain's count includes parts in its branch and next links: 1, 2, 3, 4 and 5.
        Assert.Equal(5, sequence[0].GetCount());
    }

    [Fact]
    public void SlicedPatternsAreCopiesOfTheirOwn()
    {
        CutSequence sequence = new CutSequence();
        sequence.AddItem(BuildPattern(), 1.0);

        CutSequence copy = sequence.Slice();
        NodeChain copied = copy[0];
        // The copy's next link is changed and its branch dropped; the original must not see either
        // change.
        copied.GetNext().Root.SetValue(9);
        copied.SetBranch(null);

        NodeChain original = sequence[0];
        Assert.NotSame(original, copied);
        Assert.True(copied.IsHorizontal);
        Assert.Equal(4, original.GetNext().Root.GetValue());
        Assert.Equal(3, original.GetBranch().Root.GetValue());
        Assert.True(copied.Root.GetLeft().GetLeft().IsTerminal());
        // Without branch part 3 the copy has 4 parts, while the original keeps 5.
        Assert.Equal(4, copy.SumItemSizes());
        Assert.Equal(5, sequence.SumItemSizes());
    }

    [Fact]
    public void LayoutPutsTheNextLinkBelowAHorizontalLinkAndTheBranchBesideIt()
    {
        TreeLayout layout = new TreeLayout();
        // The provider returns 10 when asked for a width and 5 otherwise, so offsets of 10 below
        // are widths and offsets of 5 are heights.
        layout.ContourProvider = (chain, width) => width ? 10 : 5;
        NodeChain pattern = BuildPattern();

        LayoutNode root = layout.Layout(pattern, false, 0, 0, 0);

        // For a horizontal link, the next link is the right child one height down, and the branch
        // is the left child one width across.
        Assert.Same(pattern.GetNext(), root.RightChild.Owner);
        Assert.Equal(0, root.RightChild.X);
        Assert.Equal(5, root.RightChild.Y);
        Assert.Same(pattern.GetBranch(), root.LeftChild.Owner);
        Assert.Equal(10, root.LeftChild.X);
        Assert.Equal(0, root.LeftChild.Y);

        // For a vertical link the roles swap: next becomes the left child offset by the width, and
        // the branch the right child offset by the height.
        pattern.IsHorizontal = false;
        root = layout.Layout(pattern, false, 0, 0, 0);
        Assert.Same(pattern.GetNext(), root.LeftChild.Owner);
        Assert.Equal(10, root.LeftChild.X);
        Assert.Same(pattern.GetBranch(), root.RightChild.Owner);
        Assert.Equal(5, root.RightChild.Y);
    }

    [Fact]
    public void BucketIndexFindsKeysAroundAValueWithDuplicates()
    {
        BucketIndex index = new BucketIndex();
        index.Add(5, 1);
        index.Add(9, 4);
        index.Add(3, 0);
        index.Add(5, 2);

        int item;
        // Floor returns the largest key not above 6, and item is the first value added under 5.
        Assert.Equal(5, index.Floor(6, out item));
        Assert.Equal(1, item);
        Assert.Equal(5, index.Floor(5));
        Assert.Equal(9, index.Ceiling(6));
        // No key lies at or above 10, or at or below 2, so a sentinel is returned.
        Assert.True(SortedMultiSet<int>.IsSentinel(index.Ceiling(10)));
        Assert.True(SortedMultiSet<int>.IsSentinel(index.Floor(2)));
        // the walks go Min() .. Ceiling(key + 1) and Max() .. Floor(key - 1)
        Assert.Equal(3, index.Min(out item));
        Assert.Equal(0, item);
        Assert.Equal(9, index.Max());

        // The values of a duplicate key come back in insertion order. IndexOfMax and IndexOfMin
        // return positions in that collection.
        IndexCollection items = index.GetValues(5);
        Assert.Equal(2, items.GetCount());
        Assert.Equal(1, items[0]);
        Assert.Equal(2, items[1]);
        Assert.Equal(1, items.IndexOfMax());
        Assert.Equal(0, items.IndexOfMin());

        // Removing one key-value pair returns 1 and leaves the other value findable under 5.
        Assert.Equal(1, index.Remove(5, 1));
        index.Floor(5, out item);
        Assert.Equal(2, item);
        index.Remove(5, 2);
        // With both entries for 5 gone, Floor(8) falls back to 3.
        Assert.Equal(3, index.Floor(8));
        Assert.False(index.Contains(5));
    }

    [Fact]
    public void SlotLinksFollowTheSortedNumberingBackToTheParts()
    {
        SlotTable table = new SlotTable(20);
        table.AddEmpty(5);
        table.AddEmpty(9);
        table.AddEmpty(7);
        table.PrepareIndexes();
        // sorted by length: slot 0 is part 1 (9), slot 2 is part 0 (5)
        int owner = table.Allocate(20);
        table.Assign(0, owner);
        table.Assign(2, owner);
        // GetLinkedSlots returns part numbers in assignment order: sorted slots 0 and 2 come back
        // as parts 1 and 0.
        table.CommitIndexes();

        IndexCollection slots = table.GetLinkedSlots(owner);
        Assert.Equal(2, slots.GetCount());
        Assert.Equal(1, slots[0]);
        Assert.Equal(0, slots[1]);
        // GetOwners is indexed by part; part 2, length 7, was never assigned and so holds -1.
        Assert.Equal(owner, table.GetOwners()[0]);
        Assert.Equal(owner, table.GetOwners()[1]);
        Assert.Equal(-1, table.GetOwners()[2]);
    }

    [Fact]
    public void UnassignedSlotsLeaveTheOwnersListAndAClonedTableKeepsItsOwn()
    {
        SlotTable table = new SlotTable(30);
        table.AddEmpty(4);
        table.AddEmpty(5);
        table.AddEmpty(6);
        int owner = table.Allocate(30);
        table.Assign(0, owner);
        table.Assign(1, owner);
        table.Assign(2, owner);
        // The clone is taken before the unassign below, so it keeps the original link order.
        SlotTable clone = table.Clone();

        // Unassigning slot 1 and assigning it again moves it to the end of the owner's list.
        table.Unassign(1, owner);
        table.Assign(1, owner);

        IndexCollection slots = table.GetLinkedSlots(owner);
        Assert.Equal(new[] { 0, 2, 1 }, new[] { slots[0], slots[1], slots[2] });
        slots = clone.GetLinkedSlots(owner);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { slots[0], slots[1], slots[2] });
    }
}
