using System.Runtime.InteropServices;

/// <summary>
/// The slots of every owner of a SlotTable, each kept as a list linked through the slots
/// in the order they were added
/// </summary>
[ComVisible(false)]
public sealed class LinkIndex
{
    /// <summary>
    /// firstSlots and lastSlots are indexed by owner, nextSlots and previousSlots by slot. -1 means
    /// no slot.
    /// </summary>
    private IndexCollection firstSlots = new IndexCollection();
    private IndexCollection lastSlots = new IndexCollection();
    private IndexCollection nextSlots = new IndexCollection();
    private IndexCollection previousSlots = new IndexCollection();

    public LinkIndex()
    {
    }

    public void AddSlots(int count)
    {
        for (; count > 0; --count)
        {
            this.AddSlots();
        }
    }

    public void AddSlots()
    {
        this.nextSlots.Add(-1);
        this.previousSlots.Add(-1);
    }

    public void AddOwner()
    {
        this.firstSlots.Add(-1);
        this.lastSlots.Add(-1);
    }

    /// <summary>
    /// The removed owner's slots keep their links, so they should be removed before the slots are
    /// reused.
    /// </summary>
    public void RemoveLastOwner()
    {
        this.firstSlots.SetCount(this.firstSlots.GetCount() - 1);
        this.lastSlots.SetCount(this.lastSlots.GetCount() - 1);
    }

    public int GetOwnerCount()
    {
        return this.firstSlots.GetCount();
    }

    public int GetLast(int owner)
    {
        return this.lastSlots[owner];
    }

    /// <summary>
    /// The slot must not be linked into any list yet. Appending a slot that is already linked
    /// leaves its old neighbours pointing at it.
    /// </summary>
    public void Append(int owner, int slot)
    {
        int last = this.lastSlots[owner];
        this.nextSlots[slot] = -1;
        this.previousSlots[slot] = last;
        if (last != -1)
        {
            this.nextSlots[last] = slot;
        }
        else
        {
            this.firstSlots[owner] = slot;
        }
        this.lastSlots[owner] = slot;
    }

    /// <summary>
    /// The slot must belong to this owner, or the owner's first and last entries are overwritten
    /// with another list's neighbours. The slot's links are reset to -1 so it can be appended
    /// again.
    /// </summary>
    public void Remove(int owner, int slot)
    {
        int previous = this.previousSlots[slot];
        int next = this.nextSlots[slot];
        if (previous != -1)
        {
            this.nextSlots[previous] = next;
        }
        else
        {
            this.firstSlots[owner] = next;
        }
        if (next != -1)
        {
            this.previousSlots[next] = previous;
        }
        else
        {
            this.lastSlots[owner] = previous;
        }
        this.nextSlots[slot] = -1;
        this.previousSlots[slot] = -1;
    }

    /// <summary>
    /// Fills slots with the slots of the owner, first added first
    /// </summary>
    public void GetSlots(int owner, IndexCollection slots)
    {
        slots.SetCount(0);
        for (int slot = this.firstSlots[owner]; slot != -1; slot = this.nextSlots[slot])
        {
            slots.Add(slot);
        }
    }

    /// <summary>
    /// Drops all owners, the slots stay
    /// </summary>
    public void Clear()
    {
        this.firstSlots.SetCount(0);
        this.lastSlots.SetCount(0);
        // Every slot link is reset so that each slot can be appended afresh.
        for (int slot = 0; slot < this.nextSlots.GetCount(); ++slot)
        {
            this.nextSlots[slot] = -1;
            this.previousSlots[slot] = -1;
        }
    }

    public void CopyFrom(LinkIndex other)
    {
        this.firstSlots.Assign((SortableArrayBase)other.firstSlots);
        this.lastSlots.Assign((SortableArrayBase)other.lastSlots);
        this.nextSlots.Assign((SortableArrayBase)other.nextSlots);
        this.previousSlots.Assign((SortableArrayBase)other.previousSlots);
    }

    /// <summary>
    /// Follows a renumbering of the slots: the slot now numbered k was numbered
    /// positions[k], the slot numbered v before is numbered order[v] now
    /// </summary>
    public void Renumber(IndexCollection positions, IndexCollection order)
    {
        // Entries are moved to their new positions first, then every stored slot number is mapped
        // through order. Example: positions [2,0,1] pairs with order [1,2,0].
        this.nextSlots.Permute(positions);
        this.previousSlots.Permute(positions);
        this.MapSlots(this.nextSlots, order);
        this.MapSlots(this.previousSlots, order);
        this.MapSlots(this.firstSlots, order);
        this.MapSlots(this.lastSlots, order);
    }

    private void MapSlots(IndexCollection slots, IndexCollection order)
    {
        for (int index = 0; index < slots.GetCount(); ++index)
        {
            if (slots[index] != -1)
            {
                slots[index] = order[slots[index]];
            }
        }
    }

    /// <summary>
    /// Follows a reordering of the owners: owner i was owner order[i]
    /// </summary>
    public void PermuteOwners(IndexCollection order)
    {
        // Only the owner tables move, because slot numbers do not change.
        this.firstSlots.Permute(order);
        this.lastSlots.Permute(order);
    }
}
