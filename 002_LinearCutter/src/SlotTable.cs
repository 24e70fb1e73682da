/*
 * Assigns numbered slots, each with a weight, start and end offsets and start and end penalties,
 * to owners that each have a capacity, and tracks how much of each owner is used. Ownership lives
 * in owners, a doubly linked free list threads the unowned slots in ascending order,
 * remainingIndex keys each owner by capacity minus usage, and links keeps each owner's slots in
 * assignment order. Once any slot has a non-zero offset or penalty, usage is no longer a plain sum
 * of weights: it depends on the overlap and join penalty between consecutive slots, which the
 * ComputeCost family evaluates. Version stamps on slots and owners drive RollbackTo, and SaveState
 * and RestoreState snapshot a whole assignment. Most queries first call RebuildFreeList when
 * freeListDirty is set, so the free list is rebuilt lazily after ClearAll or the capacity-only
 * constructor.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Slots are indexes into the per-slot collections (weights, offsets, penalties, owners,
/// slotVersions, free links, flags), and owners are indexes into the per-owner collections (counts,
/// capacities, entryVersions). Each group is read with one shared index, so the collections in a
/// group have to keep the same length.
/// </summary>
[ComVisible(false)]
public class SlotTable
{
    /// <summary>
    /// Usage of each owner: the plain sum of its slot weights, or with cross links the
    /// overlap-adjusted length set by AssignWithFlags or RecalculateSlack.
    /// </summary>
    private IndexCollection counts;
    private IndexCollection weights;
    private IndexCollection startOffsets;
    /// <summary>
    /// Per-slot mirrored bits. EnsureFlags recreates them all-false whenever their length no longer
    /// matches the slot count, so adding slots discards them at the next rebuild.
    /// </summary>
    private BitArray mirroredFlags;
    private IndexCollection endOffsets;
    /// <summary>
    /// Per-slot swapped bits; GetLowerValue and GetUpperValue read them together with
    /// mirroredFlags.
    /// </summary>
    private BitArray swappedFlags;
    private IndexCollection startPenalties;
    private IndexCollection endPenalties;
    /// <summary>
    /// Smallest non-zero leftover that IsWithinGap accepts.
    /// </summary>
    private int maxGap;
    /// <summary>
    /// Owner of each slot: -1 means free, -2 means blocked by BlockSlot, and any other value is an
    /// owner index into counts and capacities.
    /// </summary>
    private IndexCollection owners;
    /// <summary>
    /// Permutation made by PrepareIndexes. Its length also works as a flag: PrepareIndexes returns
    /// early while it equals the slot count, and CommitIndexes does nothing while it is empty.
    /// </summary>
    private IndexCollection sortOrder;
    private IndexCollection capacities;
    /// <summary>
    /// Slots of each owner in assignment order. Cross-link costs depend on this order, because each
    /// slot is compared with the one before it.
    /// </summary>
    private LinkIndex links;
    /// <summary>
    /// Shared scratch collection filled by links.GetSlots in several methods. Any call that refills
    /// it changes what a caller may still be iterating, and GetLinkedSlots hands it out directly.
    /// </summary>
    private IndexCollection buffer;
    private bool strictMatch;
    private bool mirrorMode;
    private bool allowBothSides;
    private int scaleBase;
    private int scaleExponent;
    /// <summary>
    /// A positive value makes EnsureSearchState create searchState, which then limits which slots
    /// an owner may take.
    /// </summary>
    private int blockSize;
    private double threshold;
    /// <summary>
    /// Optional filter; while it is null every compatibility and feasibility check passes.
    /// </summary>
    private CountingCache searchState;
    /// <summary>
    /// Free-list links indexed by slot, with -1 ending the chain in either direction. Only the
    /// entries of slots currently free are meaningful.
    /// </summary>
    private IndexCollection nextFree;
    private IndexCollection previousFree;
    /// <summary>
    /// Head of the free list, or -1 when no slot is free. NextFreeAfter and PreviousFreeBefore
    /// bound their scans with firstFree and lastFree.
    /// </summary>
    private int firstFree;
    private int lastFree;
    /// <summary>
    /// Version stamp of each slot's last assignment, or -1 while the slot is free. RollbackTo
    /// unassigns slots stamped after its target.
    /// </summary>
    private IndexCollection slotVersions;
    /// <summary>
    /// Version current when each owner was allocated. CountNewerEntries scans these from the end
    /// and stops at the first stamp that is not newer than its target.
    /// </summary>
    private IndexCollection entryVersions;
    private int version;
    /// <summary>
    /// Snapshot written by SaveState: every owner's slot chain in order, each chain followed by -1.
    /// </summary>
    private IndexCollection savedLinks;
    private IndexCollection savedCapacities;
    private BitArray savedMirroredFlags;
    private BitArray savedSwappedFlags;
    private int savedCount;
    private int savedFreeCount;
    private double savedAverage;
    private double savedMinimum;
    protected int capacity;
    /// <summary>
    /// Number of slots with owner -1. Assign, Unassign, BlockSlot and RemoveLastSlots keep it in
    /// step, and RebuildFreeList recounts it.
    /// </summary>
    private int freeCount;
    /// <summary>
    /// Set when the free list may no longer match owners; most public queries call RebuildFreeList
    /// first while it is set.
    /// </summary>
    private bool freeListDirty;
    /// <summary>
    /// Owners keyed by remaining capacity (capacity minus usage). An owner's entry has to be
    /// removed under its old key before usage or capacity changes, then added again under the new
    /// key.
    /// </summary>
    private BucketIndex remainingIndex;
    private bool frozen;
    /// <summary>
    /// Set by AddEntryExact once any slot has a non-zero offset or penalty, and never cleared
    /// there. It switches costs from plain weights to the overlap model and turns off sorting in
    /// PrepareIndexes and rebalancing in TryRebalance.
    /// </summary>
    private bool hasCrossLinks;

    /// <summary>
    /// Sizes every per-slot collection to slotCount up front and registers that many slots with
    /// links; the per-owner collections start empty. ResetOwners then marks every slot free and
    /// builds the free list. blockSize is still 0 at this point, so no search state is created yet.
    /// </summary>
    public SlotTable(int capacity, int slotCount)
    {
        this.counts = new IndexCollection();
        this.weights = new IndexCollection();
        this.startOffsets = new IndexCollection();
        this.endOffsets = new IndexCollection();
        this.startPenalties = new IndexCollection();
        this.endPenalties = new IndexCollection();
        this.owners = new IndexCollection();
        this.sortOrder = new IndexCollection();
        this.capacities = new IndexCollection();
        this.links = new LinkIndex();
        this.buffer = new IndexCollection();
        this.strictMatch = true;
        this.mirrorMode = false;
        this.allowBothSides = false;
        this.threshold = 0.5;
        this.nextFree = new IndexCollection();
        this.previousFree = new IndexCollection();
        this.slotVersions = new IndexCollection();
        this.entryVersions = new IndexCollection();
        this.savedLinks = new IndexCollection();
        this.savedCapacities = new IndexCollection();
        this.remainingIndex = new BucketIndex();
        this.frozen = false;
        this.hasCrossLinks = false;
        this.capacity = capacity;
        this.counts.SetCount(0);
        this.capacities.SetCount(0);
        this.entryVersions.SetCount(0);
        this.weights.SetCount(slotCount);
        this.startOffsets.SetCount(slotCount);
        this.endOffsets.SetCount(slotCount);
        this.startPenalties.SetCount(slotCount);
        this.endPenalties.SetCount(slotCount);
        this.owners.SetCount(slotCount);
        this.slotVersions.SetCount(slotCount);
        this.nextFree.SetCount(slotCount);
        this.previousFree.SetCount(slotCount);
        this.firstFree = 0;
        this.lastFree = slotCount - 1;
        this.version = 0;
        this.links.AddSlots(slotCount);
        this.ResetOwners();
    }

    /// <summary>
    /// Builds a table with no slots; they come later from AddEntry or AddEntryExact. freeListDirty
    /// is left true, so the first query that needs the free list builds it over whatever slots
    /// exist by then.
    /// </summary>
    public SlotTable(int capacity)
    {
        this.counts = new IndexCollection();
        this.weights = new IndexCollection();
        this.startOffsets = new IndexCollection();
        this.endOffsets = new IndexCollection();
        this.startPenalties = new IndexCollection();
        this.endPenalties = new IndexCollection();
        this.owners = new IndexCollection();
        this.sortOrder = new IndexCollection();
        this.capacities = new IndexCollection();
        this.links = new LinkIndex();
        this.buffer = new IndexCollection();
        this.strictMatch = true;
        this.mirrorMode = false;
        this.allowBothSides = false;
        this.threshold = 0.5;
        this.nextFree = new IndexCollection();
        this.previousFree = new IndexCollection();
        this.slotVersions = new IndexCollection();
        this.entryVersions = new IndexCollection();
        this.savedLinks = new IndexCollection();
        this.savedCapacities = new IndexCollection();
        this.remainingIndex = new BucketIndex();
        this.frozen = false;
        this.hasCrossLinks = false;
        this.capacity = capacity;
        this.counts.SetCount(0);
        this.capacities.SetCount(0);
        this.entryVersions.SetCount(0);
        this.version = 0;
        this.freeListDirty = true;
    }

    /// <summary>
    /// Removes slot from the free list by joining its neighbours, and moves the head or tail if
    /// slot was one of them. The slot has to be in the list, and its own next and previous links
    /// are left unchanged.
    /// </summary>
    private void UnlinkFree(int slot)
    {
        int previous = this.previousFree[slot];
        int next = this.nextFree[slot];
        if (this.firstFree == slot)
        {
            this.firstFree = next;
        }
        if (this.lastFree == slot)
        {
            this.lastFree = previous;
        }
        if (previous != -1)
        {
            this.nextFree[previous] = this.nextFree[slot];
        }
        if (next != -1)
        {
            this.previousFree[next] = this.previousFree[slot];
        }
    }

    /// <summary>
    /// Reports whether candidate may go with the owner of slot, according to searchState. The
    /// answer uses whichever owner was last activated, so callers activate the owner of slot first.
    /// It returns true when there is no search state, when either argument is -1, or when slot is
    /// free.
    /// </summary>
    private bool IsCompatible(int slot, int candidate)
    {
        if (this.searchState == null)
        {
            return true;
        }
        if (slot == -1 || candidate == -1)
        {
            return true;
        }
        int owner = this.owners[slot];
        return owner == -1 || this.searchState.Contains(candidate);
    }

    /// <summary>
    /// Checks slot against owner's active set. With activate false, the caller must already have
    /// activated owner. Owner -1 or a missing search state passes.
    /// </summary>
    public bool CanAssign(int owner, int slot, bool activate)
    {
        if (this.searchState == null)
        {
            return true;
        }
        if (owner != -1)
        {
            if (activate)
            {
                this.ActivateEntry(owner);
            }
            return this.searchState.Contains(slot);
        }
        return true;
    }

    /// <summary>
    /// Asks the search state whether owner's current slots can take length more; owner -1 or a
    /// missing search state passes.
    /// </summary>
    private bool IsFeasibleFor(int owner, int length)
    {
        if (this.searchState == null)
        {
            return true;
        }
        if (owner != -1)
        {
            this.ActivateEntry(owner);
            return this.searchState.IsFeasible(length);
        }
        return true;
    }

    /// <summary>
    /// Creates the search state once, only while blockSize is positive, and gives it the capacity,
    /// block size, threshold and the table's owner, weight and offset collections. SetBlockSize
    /// alone does not create it; it appears at the next RebuildFreeList.
    /// </summary>
    protected void EnsureSearchState()
    {
        if (this.GetBlockSize() > 0 && this.searchState == null)
        {
            this.searchState = new CountingCache();
            this.searchState.ItemCount = this.capacity;
            this.searchState.MaxEntries = this.blockSize;
            this.searchState.MaxFillRatio = this.threshold;
            this.searchState.LeftSlots = this.owners;
            this.searchState.SetWeights(this.weights);
            this.searchState.SecondaryKeys = this.startOffsets;
            this.searchState.TertiaryKeys = this.endOffsets;
        }
    }

    /// <summary>
    /// Activates the owner of slot. A free slot clears the active set through ActivateEntry(-1).
    /// </summary>
    private void ActivateOwnerOf(int slot)
    {
        if (this.searchState == null)
        {
            return;
        }
        int owner = this.owners[slot];
        this.ActivateEntry(owner);
    }

    /// <summary>
    /// Loads owner's current slots into the search state as its active set. It uses a fresh
    /// collection rather than buffer, so callers iterating buffer are not disturbed. Owner -1
    /// clears the active set.
    /// </summary>
    private void ActivateEntry(int owner)
    {
        if (owner != -1)
        {
            IndexCollection members = new IndexCollection();
            this.links.GetSlots(owner, members);
            this.searchState.SetActive(members);
        }
        else
        {
            this.searchState.SetActive(null);
        }
    }

    /// <summary>
    /// Finds the lowest free slot above slot by scanning owners up to lastFree instead of following
    /// nextFree, so it works even when slot itself is not in the free list. With checkCompatible,
    /// each hit must also pass IsCompatible against the owner of slot. Returns -1 when nothing
    /// qualifies.
    /// </summary>
    private int NextFreeAfter(int slot, bool checkCompatible, bool activate)
    {
        if (checkCompatible && this.searchState != null && activate)
        {
            this.ActivateOwnerOf(slot);
        }
        for (int next = slot + 1; next <= this.lastFree; ++next)
        {
            if (this.owners[next] == -1 && (!checkCompatible || this.IsCompatible(slot, next)))
            {
                return next;
            }
        }
        return -1;
    }

    /// <summary>
    /// Downward counterpart of NextFreeAfter, bounded by firstFree. It always activates the owner
    /// of slot when checking compatibility.
    /// </summary>
    private int PreviousFreeBefore(int slot, bool checkCompatible)
    {
        if (checkCompatible && this.searchState != null)
        {
            this.ActivateOwnerOf(slot);
        }
        for (int previous = slot - 1; previous >= this.firstFree; --previous)
        {
            if (this.owners[previous] == -1 && (!checkCompatible || this.IsCompatible(slot, previous)))
            {
                return previous;
            }
        }
        return -1;
    }

    /// <summary>
    /// Inserts slot into the free list in ascending slot order. An empty list makes slot both head
    /// and tail, and a slot below the head or above the tail is prepended or appended. Strictly
    /// between them, NextFreeAfter finds the next free slot above, and that slot's previous link
    /// gives the splice point; it exists because lastFree lies above. A slot equal to the current
    /// head or tail matches no branch and leaves the list unchanged.
    /// </summary>
    private void LinkFree(int slot)
    {
        if (this.firstFree == -1 || this.lastFree == -1)
        {
            this.firstFree = slot;
            this.lastFree = slot;
            this.nextFree[slot] = -1;
            this.previousFree[slot] = -1;
        }
        else if (this.firstFree > slot)
        {
            this.nextFree[slot] = this.firstFree;
            this.previousFree[this.firstFree] = slot;
            this.previousFree[slot] = -1;
            this.firstFree = slot;
        }
        else if (this.lastFree < slot)
        {
            this.nextFree[this.lastFree] = slot;
            this.previousFree[slot] = this.lastFree;
            this.nextFree[slot] = -1;
            this.lastFree = slot;
        }
        else if (this.firstFree < slot && this.lastFree > slot)
        {
            int next = this.NextFreeAfter(slot, false, true);
            int previous = this.previousFree[next];
            this.nextFree[previous] = slot;
            this.previousFree[next] = slot;
            this.nextFree[slot] = next;
            this.previousFree[slot] = previous;
        }
    }

    /// <summary>
    /// Frees every slot, blocked ones included, then rebuilds the free list.
    /// </summary>
    private void ResetOwners()
    {
        for (int slot = 0; slot < this.owners.GetCount(); ++slot)
        {
            this.owners[slot] = -1;
        }
        this.RebuildFreeList(false);
    }

    /// <summary>
    /// Recomputes the whole free list, its head, tail and count from owners in one ascending pass,
    /// turning blocked slots free first when releaseBlocked is set. Example: owners [-1, 3, -1, -2,
    /// -1] give the chain 0, 2, 4 and freeCount 3, or 0, 2, 3, 4 and 4 with releaseBlocked. It ends
    /// by resizing the flag arrays and creating the search state if a block size is now set.
    /// </summary>
    private void RebuildFreeList(bool releaseBlocked)
    {
        int previous = -1;
        this.lastFree = -1;
        this.firstFree = -1;
        this.freeCount = 0;
        for (int slot = 0; slot < this.owners.GetCount(); ++slot)
        {
            if (releaseBlocked && this.owners[slot] == -2)
            {
                this.owners[slot] = -1;
            }
            if (this.owners[slot] == -1)
            {
                if (previous == -1)
                {
                    this.firstFree = slot;
                    this.previousFree[slot] = -1;
                }
                else
                {
                    this.nextFree[previous] = slot;
                    this.previousFree[slot] = previous;
                }
                previous = slot;
                ++this.freeCount;
            }
        }
        if (previous != -1)
        {
            this.nextFree[previous] = -1;
            this.lastFree = previous;
        }
        this.freeListDirty = false;
        this.EnsureFlags();
        this.EnsureSearchState();
    }

    /// <summary>
    /// Searches from slot 0; see FindLowerSlotAt.
    /// </summary>
    public int FindLowerSlot(int end, double value)
    {
        return this.FindLowerSlotAt(0, end, value);
    }

    /// <summary>
    /// Takes the index that SearchBase2.FindUpperIndexInRange finds in weights for value within
    /// start..end. If that slot is owned or blocked, it walks down to the nearest free slot,
    /// returning -1 when there is none. Indexes the helper gives outside the table are returned
    /// unchanged.
    /// </summary>
    public int FindLowerSlotAt(int start, int end, double value)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        int slot = SearchBase2.FindUpperIndexInRange(start, end, this.weights, value);
        if (slot >= this.owners.GetCount() || slot <= -1)
        {
            return slot;
        }
        if (this.owners[slot] != -1)
        {
            do
            {
                --slot;
            }
            while (slot >= 0 && this.owners[slot] != -1);
        }
        return slot;
    }

    public int FindUpperSlot(int end, double value)
    {
        return this.FindUpperSlotAt(0, end, value);
    }

    /// <summary>
    /// Same as FindLowerSlotAt, but starts from SearchBase2.FindLowerIndexInRange and walks upward;
    /// running past the last slot without finding a free one gives -1.
    /// </summary>
    public int FindUpperSlotAt(int start, int end, double value)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        int slot = SearchBase2.FindLowerIndexInRange(start, end, this.weights, value);
        if (slot >= this.owners.GetCount() || slot <= -1)
        {
            return slot;
        }
        if (this.owners[slot] != -1)
        {
            do
            {
                ++slot;
                if (slot >= this.owners.GetCount())
                {
                    return -1;
                }
            }
            while (this.owners[slot] != -1);
        }
        return slot;
    }

    /// <summary>
    /// Assigns with both orientation flags false. With cross links these flags feed the cost,
    /// except for an owner's first slot, where AssignWithFlags chooses them itself.
    /// </summary>
    public void Assign(int slot, int owner)
    {
        this.AssignWithFlags(slot, owner, false, false);
    }

    /// <summary>
    /// Gives slot to owner and updates the usage, the remaining-capacity key, the version stamp,
    /// the free list and the owner's chain. The key is removed under its old value before usage
    /// changes. Without cross links usage grows by the weight: capacity 100, usage 30 and weight 20
    /// move the key from 70 to 50. With cross links, ComputeSlack gives the cost of appending after
    /// the owner's last slot with the given flags, and usage becomes capacity minus that slack.
    /// </summary>
    public void AssignWithFlags(int slot, int owner, bool mirrored, bool swapped)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        int remaining = this.capacities[owner] - this.counts[owner];
        this.remainingIndex.Remove(remaining, owner);
        if (this.hasCrossLinks)
        {
            // Non-search mode: the caller's flags are used as given rather than chosen.
            remaining = this.ComputeSlack(owner, slot, false, ref mirrored, ref swapped);
            this.counts[owner] = this.capacities[owner] - remaining;
            // GetLast is read before links.Append, so -1 means slot is the owner's first. A first
            // slot is never mirrored, and is swapped only when both sides are allowed and its
            // start offset is larger in magnitude than its end offset.
            int last = this.links.GetLast(owner);
            if (last == -1)
            {
                mirrored = false;
                swapped = this.allowBothSides && Math.Abs(this.startOffsets[slot]) > Math.Abs(this.endOffsets[slot]);
            }
            this.mirroredFlags[slot] = mirrored;
            this.swappedFlags[slot] = swapped;
        }
        else
        {
            this.counts[owner] += this.weights[slot];
            remaining = this.capacities[owner] - this.counts[owner];
        }
        this.owners[slot] = owner;
        this.slotVersions[slot] = this.version;
        // The slot must still be in the free list here; it is unlinked before it joins the owner's
        // chain.
        this.UnlinkFree(slot);
        this.links.Append(owner, slot);
        this.remainingIndex.Add(remaining, owner);
        --this.freeCount;
    }

    /// <summary>
    /// Assigns each slot in the order given; with cross links that order decides every overlap and
    /// penalty.
    /// </summary>
    public void AssignRange(IndexCollection slots, int owner)
    {
        for (int index = 0; index < slots.GetCount(); ++index)
        {
            this.AssignWithFlags(slots[index], owner, false, false);
        }
    }

    /// <summary>
    /// Recomputes an owner's usage from its chain in order. Each slot adds its weight minus its
    /// overlap with the previous slot's upper value (the stored mirrored flag is used), and from
    /// the second slot on also the join penalty with the previous slot. The first slot is compared
    /// against 0. Example with strictMatch and mirrorMode off and zero penalties: weight 50 (upper
    /// 5), then weight 40 (lower 3) give 50 + 40 - min(5, 3) = 87. Refills buffer.
    /// </summary>
    public void RecalculateSlack(int owner)
    {
        this.links.GetSlots(owner, this.buffer);
        int slot;
        int total = 0;
        int index;
        int previousEnd = 0;
        for (index = 0; index < this.buffer.GetCount(); ++index)
        {
            slot = this.buffer[index];
            bool swapped;
            bool mirrored = this.mirroredFlags[slot];
            swapped = this.swappedFlags[slot];
            total += this.weights[slot] - this.OverlapLength(previousEnd, this.GetLowerValue(slot), false, ref mirrored);
            previousEnd = this.GetUpperValue(slot);
            if (index > 0)
            {
                total += this.JoinPenalty(this.buffer[index - 1], slot, swapped);
            }
        }
        this.counts[owner] = total;
    }

    /// <summary>
    /// Sums the distances along an owner's chain: the first slot's lower value measured from 0,
    /// then for each later slot the gap between the previous upper value and its lower value, plus
    /// their join penalty. An owner with no slots costs 0. Example with zero penalties: lower 2 and
    /// upper 4, then lower 6 give 2 + |4 - 6| = 4.
    /// </summary>
    public int ComputeRouteCost(int owner)
    {
        this.links.GetSlots(owner, this.buffer);
        if (this.buffer.GetCount() == 0)
        {
            return 0;
        }
        int slot;
        int previous = this.buffer[0];
        int cost = Math.Abs(this.GetLowerValue(previous));
        for (int index = 1; index < this.buffer.GetCount(); ++index)
        {
            slot = this.buffer[index];
            cost += Math.Abs(this.GetUpperValue(previous) - this.GetLowerValue(slot));
            cost += this.JoinPenalty(previous, slot, this.swappedFlags[slot]);
            previous = slot;
        }
        return cost;
    }

    /// <summary>
    /// Returns slot to the free list if owner holds it; for any other owner, a free slot or a
    /// blocked slot the call does nothing. Without cross links usage just loses the weight. With
    /// cross links RecalculateSlack rebuilds usage, because removing a slot changes the overlap
    /// between the slots that become neighbours; that call refills buffer.
    /// </summary>
    public void Unassign(int slot, int owner)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        if (this.owners[slot] != owner)
        {
            return;
        }
        int remaining = this.capacities[owner] - this.counts[owner];
        this.remainingIndex.Remove(remaining, owner);
        this.links.Remove(owner, slot);
        if (this.hasCrossLinks)
        {
            this.RecalculateSlack(owner);
            remaining = this.capacities[owner] - this.counts[owner];
        }
        else
        {
            this.counts[owner] -= this.weights[slot];
            remaining += this.weights[slot];
        }
        this.owners[slot] = -1;
        this.slotVersions[slot] = -1;
        this.LinkFree(slot);
        this.remainingIndex.Add(remaining, owner);
        ++this.freeCount;
    }

    /// <summary>
    /// Removes the count highest-numbered owners one at a time. Each owner's slots are first linked
    /// back into the free list and marked free. Then OnSlotMoved reports its capacity with -1, its
    /// key is dropped, and every per-owner collection and links shrink by one. LinkFree only scans
    /// above the slot, so it does not matter that owners still names the owner when LinkFree runs.
    /// </summary>
    public void RemoveLastSlots(int count)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        while (count > 0)
        {
            int owner = this.counts.GetCount() - 1;
            this.links.GetSlots(owner, this.buffer);
            for (int index = 0; index < this.buffer.GetCount(); ++index)
            {
                int slot = this.buffer[index];
                this.LinkFree(slot);
                this.owners[slot] = -1;
                this.slotVersions[slot] = -1;
                ++this.freeCount;
            }
            this.OnSlotMoved(this.capacities[owner], -1);
            int remaining = this.capacities[owner] - this.counts[owner];
            this.remainingIndex.Remove(remaining, owner);
            this.counts.SetCount(this.counts.GetCount() - 1);
            this.capacities.SetCount(this.capacities.GetCount() - 1);
            this.entryVersions.SetCount(this.entryVersions.GetCount() - 1);
            this.links.RemoveLastOwner();
            --count;
        }
    }

    /// <summary>
    /// Hook called with an owner's capacity and +1 when AllocateSlots adds the owner, or -1 when
    /// RemoveLastSlots drops it; the base does nothing.
    /// </summary>
    protected virtual void OnSlotMoved(int length, int delta)
    {
    }

    /// <summary>
    /// Marks a free slot as blocked (-2). The slot leaves the free list and the free count, and no
    /// owner can take it until RefreshFreeList or ClearAll frees it again.
    /// </summary>
    public void BlockSlot(int slot)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        this.owners[slot] = -2;
        this.UnlinkFree(slot);
        --this.freeCount;
    }

    /// <summary>
    /// Rebuilds the free list and turns every blocked slot back into a free one.
    /// </summary>
    public void RefreshFreeList()
    {
        this.RebuildFreeList(true);
    }

    /// <summary>
    /// Recreates a flag array together with its saved copy, all-false, whenever its length differs
    /// from the slot count; any existing bits are lost.
    /// </summary>
    private void EnsureFlags()
    {
        if (this.mirroredFlags == null || this.mirroredFlags.Count != this.owners.GetCount())
        {
            this.mirroredFlags = new BitArray(this.owners.GetCount(), false);
            this.savedMirroredFlags = new BitArray(this.owners.GetCount(), false);
        }
        if (this.swappedFlags == null || this.swappedFlags.Count != this.owners.GetCount())
        {
            this.swappedFlags = new BitArray(this.owners.GetCount(), false);
            this.savedSwappedFlags = new BitArray(this.owners.GetCount(), false);
        }
    }

    /// <summary>
    /// Without cross links, fills sortOrder with 0..n-1, sorts it by weights through
    /// SortIndirectSwap, and permutes weights, offsets and penalties into that order. Owners, links
    /// and flags are not permuted here. CommitIndexes later applies the inverse order to all
    /// per-slot data. With cross links nothing is reordered and sortOrder stays empty. A sortOrder
    /// already as long as the slot count means the slots are already prepared.
    /// </summary>
    public void PrepareIndexes()
    {
        if (this.sortOrder.GetCount() == this.owners.GetCount())
        {
            return;
        }
        if (!this.hasCrossLinks)
        {
            this.sortOrder.SetCount(this.owners.GetCount());
            for (int index = 0; index < this.sortOrder.GetCount(); ++index)
            {
                this.sortOrder[index] = index;
            }
            this.weights.SortIndirectSwap(this.sortOrder, false);
            this.weights.Permute(this.sortOrder);
            this.startOffsets.Permute(this.sortOrder);
            this.endOffsets.Permute(this.sortOrder);
            this.endPenalties.Permute(this.sortOrder);
            this.startPenalties.Permute(this.sortOrder);
        }
        this.EnsureFlags();
    }

    /// <summary>
    /// Builds the inverse of sortOrder in buffer (buffer[sortOrder[i]] = i) and applies it to
    /// weights, offsets and penalties, and also to owners, links and both flag arrays, which
    /// PrepareIndexes left untouched. Example: sortOrder [2, 0, 1] gives buffer [1, 2, 0]. Emptying
    /// sortOrder at the end lets PrepareIndexes run again.
    /// </summary>
    public void CommitIndexes()
    {
        if (this.sortOrder.GetCount() == 0)
        {
            return;
        }
        this.buffer.SetCount(this.sortOrder.GetCount());
        int sorted;
        int index = 0;
        for (; index < this.sortOrder.GetCount(); ++index)
        {
            sorted = this.sortOrder[index];
            this.buffer[sorted] = index;
        }
        this.weights.Permute(this.buffer);
        this.owners.Permute(this.buffer);
        this.startOffsets.Permute(this.buffer);
        this.endOffsets.Permute(this.buffer);
        this.endPenalties.Permute(this.buffer);
        this.startPenalties.Permute(this.buffer);
        this.links.Renumber(this.buffer, this.sortOrder);
        SortableArrayBase.PermuteBits(this.mirroredFlags, this.buffer);
        SortableArrayBase.PermuteBits(this.swappedFlags, this.buffer);
        this.sortOrder.SetCount(0);
    }

    /// <summary>
    /// Reorders owners by usage with the default sort of counts.
    /// </summary>
    public void Reindex()
    {
        this.ReindexWith(null);
    }

    /// <summary>
    /// Renumbers owners by sorting an identity order by counts (or with comparer when given), then
    /// permuting counts, capacities and the owner chains with it. remainingIndex is rebuilt from
    /// scratch, because any owner number may change. The inverse, newPositions[order[i]] = i, then
    /// renames owners[slot] for every owned slot. Example: order [2, 0, 1] makes old owner 2 into
    /// 0, 0 into 1 and 1 into 2. Free and blocked entries fail the oldOwner &gt;= 0 test and are
    /// left as they are.
    /// </summary>
    public void ReindexWith(IntCompareHandler comparer)
    {
        IndexCollection order = new IndexCollection();
        order.ResetToIdentity(this.counts.GetCount());
        if (comparer == null)
        {
            this.counts.SortIndirectSwap(order, false);
        }
        else
        {
            this.counts.SortIndirectWith(order, comparer);
        }
        this.counts.Permute(order);
        this.capacities.Permute(order);
        this.links.PermuteOwners(order);
        this.remainingIndex.Clear();
        for (int owner = 0; owner < this.counts.GetCount(); ++owner)
        {
            this.remainingIndex.Add(this.capacities[owner] - this.counts[owner], owner);
        }
        int slot;
        IndexCollection newPositions = new IndexCollection();
        newPositions.SetCount(order.GetCount());
        for (int owner = 0; owner < order.GetCount(); ++owner)
        {
            newPositions[order[owner]] = owner;
        }
        slot = 0;
        while (slot < this.owners.GetCount())
        {
            int oldOwner = this.owners[slot];
            if (oldOwner >= 0)
            {
                int newOwner = newPositions[oldOwner];
                this.owners[slot] = newOwner;
            }
            ++slot;
        }
    }

    /// <summary>
    /// Hook mapping a requested length to the capacity Allocate gives a new owner; the base ignores
    /// length and returns the table's default capacity.
    /// </summary>
    protected virtual int AdjustCapacity(int length)
    {
        return this.capacity;
    }

    /// <summary>
    /// Creates an owner with the capacity AdjustCapacity picks for length.
    /// </summary>
    public int Allocate(int length)
    {
        return this.AllocateSlots(this.AdjustCapacity(length));
    }

    /// <summary>
    /// Creates an owner whose capacity is exactly length.
    /// </summary>
    public int AllocateExact(int length)
    {
        return this.AllocateSlots(length);
    }

    /// <summary>
    /// Appends one owner with usage 0 and capacity length. The index counts.Add returns becomes the
    /// owner number; capacities, entryVersions and links grow in step, and the owner enters
    /// remainingIndex with its whole capacity as key. Length 0 creates nothing and returns -1, so
    /// no owner made here has capacity 0, the divisor ComputeStatistics uses.
    /// </summary>
    protected int AllocateSlots(int length)
    {
        if (length == 0)
        {
            return -1;
        }
        int owner = this.counts.Add(0);
        this.capacities.Add(length);
        this.entryVersions.Add(this.version);
        this.links.AddOwner();
        this.remainingIndex.Add(length, owner);
        this.OnSlotMoved(length, 1);
        return owner;
    }

    /// <summary>
    /// Deletes every owner whose usage is 0, walking from the highest index down so that
    /// renumbering later owners never touches an owner still to be checked. For each one: its chain
    /// is moved last with an order listing every other owner and then itself (removing owner 1 of
    /// 0..3 uses [0, 2, 3, 1]) and dropped; its per-owner entries go; its key is removed under its
    /// capacity, which equals remaining at usage 0; each later owner's key moves from i+1 to i; and
    /// owners entries at or above it drop by one.
    /// </summary>
    public void RemoveEmptyEntries(out bool removed)
    {
        removed = false;
        for (int owner = this.counts.GetCount() - 1; owner >= 0; --owner)
        {
            if (this.counts[owner] == 0)
            {
                removed = true;
                IndexCollection order = new IndexCollection();
                order.ResetToIdentity(this.counts.GetCount());
                order.RemoveAt(owner);
                order.Add(owner);
                this.links.PermuteOwners(order);
                this.links.RemoveLastOwner();
                this.counts.RemoveAt(owner);
                int length = this.capacities[owner];
                this.remainingIndex.Remove(length, owner);
                this.capacities.RemoveAt(owner);
                this.entryVersions.RemoveAt(owner);
                for (int later = owner; later < this.counts.GetCount(); ++later)
                {
                    int laterRemaining = this.capacities[later] - this.counts[later];
                    this.remainingIndex.Remove(laterRemaining, later + 1);
                    this.remainingIndex.Add(laterRemaining, later);
                }
                for (int slot = 0; slot < this.owners.GetCount(); ++slot)
                {
                    int current = this.owners[slot];
                    if (current >= owner)
                    {
                        this.owners[slot] = current - 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns how much of nextStart can be shared with previousEnd. In mirrorMode, when the signs
    /// differ and reset or mirrored is set, nextStart is negated and mirrored is set. In
    /// strictMatch, unequal values return the sentinel -100000000. Otherwise values of equal sign
    /// overlap by the smaller magnitude, and values of differing sign give 0. Example: 5 and -3
    /// with mirrorMode and reset become 5 and 3 with mirrored true, giving 3 when not strict and
    /// -100000000 when strict.
    /// </summary>
    private int OverlapLength(int previousEnd, int nextStart, bool reset, ref bool mirrored)
    {
        if (reset)
        {
            mirrored = false;
        }
        bool signsDiffer = Math.Sign(previousEnd) != Math.Sign(nextStart);
        if (signsDiffer && ((reset && this.mirrorMode) || (this.mirrorMode && mirrored)))
        {
            nextStart = -nextStart;
            mirrored = true;
        }
        int overlap = 0;
        if (this.strictMatch)
        {
            if (previousEnd != nextStart)
            {
                return -100000000;
            }
            overlap = Math.Abs(previousEnd);
        }
        if (Math.Sign(previousEnd) == Math.Sign(nextStart))
        {
            overlap = Math.Min(Math.Abs(previousEnd), Math.Abs(nextStart));
        }
        return overlap;
    }

    /// <summary>
    /// Returns the smaller of |previousEnd - nextStart| and |previousEnd + nextStart|, setting
    /// mirrored only when the second, the distance after negating nextStart, is strictly smaller.
    /// Example: 5 and -4 give 9 and 1, so the result is 1 with mirrored true.
    /// </summary>
    private int MinimumDistance(int previousEnd, int nextStart, ref bool mirrored)
    {
        int direct = Math.Abs(previousEnd - nextStart);
        int opposite = Math.Abs(previousEnd + nextStart);
        if (direct > opposite)
        {
            mirrored = true;
            return opposite;
        }
        mirrored = false;
        return direct;
    }

    /// <summary>
    /// Penalty for joining next after previous: the larger of previous's end penalty and next's
    /// entry penalty, which is its end penalty when swapped and its start penalty otherwise.
    /// </summary>
    private int JoinPenalty(int previous, int next, bool swapped)
    {
        return Math.Max(this.endPenalties[previous], swapped ? this.endPenalties[next] : this.startPenalties[next]);
    }

    /// <summary>
    /// Converts both angles into offsets with MathTools.TangentOffset at scaleBase, and into
    /// penalties with MathTools.SineOffset at scaleExponent. Both settings therefore affect only
    /// entries added after they are set.
    /// </summary>
    public void AddEntry(int weight, double startAngle, double endAngle)
    {
        this.AddEntryExact(weight, MathTools.TangentOffset(startAngle, (double)this.scaleBase), MathTools.TangentOffset(endAngle, (double)this.scaleBase), MathTools.SineOffset(startAngle, this.scaleExponent), MathTools.SineOffset(endAngle, this.scaleExponent));
    }

    /// <summary>
    /// Appends a free slot to every per-slot collection and to links. The slot is not linked into
    /// the free list and freeCount is not raised here; RebuildFreeList adds it, and the
    /// capacity-only constructor leaves freeListDirty set for that purpose. A single non-zero
    /// offset or penalty switches the whole table to cross-link costing.
    /// </summary>
    public void AddEntryExact(int weight, int startOffset, int endOffset, int startPenalty, int endPenalty)
    {
        this.weights.Add(weight);
        this.links.AddSlots();
        this.owners.Add(-1);
        this.slotVersions.Add(-1);
        this.startOffsets.Add(startOffset);
        this.endOffsets.Add(endOffset);
        this.startPenalties.Add(startPenalty);
        this.endPenalties.Add(endPenalty);
        this.nextFree.SetCount(this.nextFree.GetCount() + 1);
        this.previousFree.SetCount(this.previousFree.GetCount() + 1);
        if (startOffset != 0 || endOffset != 0 || startPenalty != 0 || endPenalty != 0)
        {
            this.hasCrossLinks = true;
        }
    }

    /// <summary>
    /// Adds a slot of the given weight with both angles 0.0.
    /// </summary>
    public void AddEmpty(int weight)
    {
        this.AddEntry(weight, 0.0, 0.0);
    }

    /// <summary>
    /// Calls EnsureCapacity with count on each per-slot collection and on buffer; per-owner
    /// collections, links and the flag arrays are not touched.
    /// </summary>
    public void TruncateTo(int count)
    {
        this.weights.EnsureCapacity(count);
        this.buffer.EnsureCapacity(count);
        this.startOffsets.EnsureCapacity(count);
        this.endOffsets.EnsureCapacity(count);
        this.startPenalties.EnsureCapacity(count);
        this.endPenalties.EnsureCapacity(count);
        this.owners.EnsureCapacity(count);
        this.slotVersions.EnsureCapacity(count);
        this.nextFree.EnsureCapacity(count);
        this.previousFree.EnsureCapacity(count);
    }

    /// <summary>
    /// Releases every slot, blocked ones included, deletes all owners, their chains and the
    /// remaining-capacity index, and resets the version to 0. Slot weights, offsets, penalties and
    /// flags stay. The free list is only marked dirty, and the next query rebuilds it.
    /// </summary>
    public virtual void ClearAll()
    {
        for (int slot = 0; slot < this.owners.GetCount(); ++slot)
        {
            this.owners[slot] = -1;
            this.slotVersions[slot] = -1;
        }
        this.counts.SetCount(0);
        this.capacities.SetCount(0);
        this.entryVersions.SetCount(0);
        this.freeListDirty = true;
        this.remainingIndex.Clear();
        this.links.Clear();
        this.version = 0;
    }

    /// <summary>
    /// Discards version stamps and the saved snapshot; with savedCount at 0, RestoreState does
    /// nothing until SaveState runs again.
    /// </summary>
    public void ResetSaved()
    {
        this.slotVersions.SetCount(0);
        this.entryVersions.SetCount(0);
        this.version = 0;
        this.savedLinks.SetCount(0);
        this.savedCapacities.SetCount(0);
        this.savedMirroredFlags = null;
        this.savedSwappedFlags = null;
        this.savedCount = 0;
        this.savedFreeCount = 0;
        this.savedAverage = 0.0;
        this.savedMinimum = 0.0;
    }

    /// <summary>
    /// Tries to empty the highest-numbered owner by moving each of its slots elsewhere. It runs
    /// only with at least two owners, no cross links and no block size. For each slot it walks the
    /// remainingIndex keys upward from the first key not below the slot's weight, takes the first
    /// key whose leftover after the move passes IsWithinGap, and takes the first owner under that
    /// key other than the last. Example with maxGap 5: weight 30 and keys 25, 40 and 60 (the last
    /// owner's) pick the owner at 40, leaving 10. An owner left with no usage is removed.
    /// </summary>
    public void TryRebalance()
    {
        if (this.GetSlotCount() <= 1 || this.hasCrossLinks || this.blockSize > 0)
        {
            return;
        }
        int lastOwner = this.GetSlotCount() - 1;
        this.links.GetSlots(lastOwner, this.buffer);
        int target, remaining, candidateIndex, slot;
        IndexCollection candidates;
        int index = 0;
        // buffer stays intact across Unassign and Assign here because the cross-link case, where
        // Unassign refills buffer through RecalculateSlack, has already returned.
        while (index < this.buffer.GetCount())
        {
            slot = this.buffer[index];
            remaining = this.GetRangeIndex().Ceiling(this.GetWeights()[slot]);
            target = -1;
            while (target == -1 && !SortedMultiSet<int>.IsSentinel(remaining))
            {
                if (this.IsWithinGap(remaining - this.GetWeights()[slot]))
                {
                    candidates = this.GetRangeIndex().GetValues(remaining);
                    for (candidateIndex = 0; candidateIndex < candidates.GetCount(); ++candidateIndex)
                    {
                        if (candidates[candidateIndex] != lastOwner)
                        {
                            target = candidates[candidateIndex];
                            break;
                        }
                    }
                }
                remaining = this.GetRangeIndex().Ceiling(remaining + 1);
            }
            if (target != -1)
            {
                this.Unassign(slot, lastOwner);
                this.Assign(slot, target);
            }
            ++index;
        }
        if (this.counts[lastOwner] == 0)
        {
            this.RemoveLastSlots(1);
        }
    }

    /// <summary>
    /// Counts owners from the end whose allocation stamp is newer than targetVersion, stopping at
    /// the first one that is not.
    /// </summary>
    private int CountNewerEntries(int targetVersion)
    {
        int index = this.entryVersions.GetCount() - 1;
        int count = 0;
        while (index >= 0)
        {
            if (this.entryVersions[index] <= targetVersion)
            {
                break;
            }
            ++count;
            --index;
        }
        return count;
    }

    /// <summary>
    /// Walks remaining-capacity keys upward from the smallest key not below length and returns the
    /// first owner that IsFeasibleFor accepts. Without a search state, that is an owner with the
    /// least remaining capacity that still fits length. Returns -1 when nothing qualifies.
    /// </summary>
    public int FindFreeCandidate(int length)
    {
        int owner;
        for (int remaining = this.remainingIndex.Ceiling(length, out owner); !SortedMultiSet<int>.IsSentinel(remaining); remaining = this.remainingIndex.Ceiling(remaining + 1, out owner))
        {
            IndexCollection candidates = this.remainingIndex.GetValues(remaining);
            for (int index = 0; index < candidates.GetCount(); ++index)
            {
                owner = candidates[index];
                if (this.IsFeasibleFor(owner, length))
                {
                    return owner;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Upper value of slot under its stored flags.
    /// </summary>
    public int GetUpperValue(int slot)
    {
        return this.GetUpperValue(slot, this.mirroredFlags[slot], this.swappedFlags[slot]);
    }

    /// <summary>
    /// Upper value by orientation, for start s and end e: plain e, mirrored -e, swapped -s, swapped
    /// and mirrored s. Example: s 3 and e 7 swapped give -3.
    /// </summary>
    private int GetUpperValue(int slot, bool mirrored, bool swapped)
    {
        if (swapped)
        {
            if (!mirrored)
            {
                return -this.startOffsets[slot];
            }
            return this.startOffsets[slot];
        }
        if (!mirrored)
        {
            return this.endOffsets[slot];
        }
        return -this.endOffsets[slot];
    }

    private int GetLowerValue(int slot)
    {
        return this.GetLowerValue(slot, this.mirroredFlags[slot], this.swappedFlags[slot]);
    }

    /// <summary>
    /// Lower value by orientation: plain s, mirrored -s, swapped -e, swapped and mirrored e.
    /// Swapping makes the end offset the lower value and the start offset the upper one, each
    /// negated unless mirrored.
    /// </summary>
    private int GetLowerValue(int slot, bool mirrored, bool swapped)
    {
        if (swapped)
        {
            if (!mirrored)
            {
                return -this.endOffsets[slot];
            }
            return this.endOffsets[slot];
        }
        if (!mirrored)
        {
            return this.startOffsets[slot];
        }
        return -this.startOffsets[slot];
    }

    /// <summary>
    /// Remaining capacity owner would keep after slot is appended: capacity minus usage minus the
    /// append cost. Example: capacity 100, usage 60 and cost 25 give 15. A negative result means
    /// the slot does not fit. The -100000000 sentinel from a failed strict match is passed through
    /// unchanged.
    /// </summary>
    public int ComputeSlack(int owner, int slot, bool search, ref bool mirrored, ref bool swapped)
    {
        int cost = this.ComputeCostCore(owner, slot, search, ref mirrored, ref swapped);
        if (cost >= 0)
        {
            return this.capacities[owner] - this.counts[owner] - cost;
        }
        return cost;
    }

    /// <summary>
    /// Same as ComputeSlack for appending first and then second; the chosen flags for both slots
    /// are returned.
    /// </summary>
    public int ComputeSlackFlagged(int owner, int first, int second, out bool firstMirrored, out bool secondMirrored, out bool firstSwapped, out bool secondSwapped)
    {
        int cost = this.ComputeCostDetailed(owner, first, second, out firstMirrored, out secondMirrored, out firstSwapped, out secondSwapped);
        if (cost >= 0)
        {
            return this.capacities[owner] - this.counts[owner] - cost;
        }
        return cost;
    }

    /// <summary>
    /// Activates owner, then asks the search state whether first and second may be exchanged;
    /// without a search state the answer is true.
    /// </summary>
    public bool TryAccept(int owner, int first, int second)
    {
        if (this.searchState != null)
        {
            this.ActivateEntry(owner);
            return this.searchState.CanSwap(first, second);
        }
        return true;
    }

    /// <summary>
    /// Cost of appending slot to owner with the orientation chosen freely; the chosen flags come
    /// back in mirrored and swapped.
    /// </summary>
    public int ComputeCost(int owner, int slot, out bool mirrored, out bool swapped)
    {
        mirrored = false;
        swapped = false;
        return this.ComputeCostCore(owner, slot, true, ref mirrored, ref swapped);
    }

    /// <summary>
    /// Length that appending slot adds to owner's usage. Without cross links, or for an owner with
    /// no slots, it is the weight. Otherwise it is the weight minus the overlap with the owner's
    /// last slot plus their join penalty, or -100000000 when strict matching fails. In search mode,
    /// with allowBothSides both sides are tried: the larger overlap wins, and a tie goes to
    /// MinimumDistance, which also decides mirroring. Example, not strict and no mirror mode: last
    /// upper 5, slot start 3 and end 8, plain lower 3 overlaps 3 and swapped lower -8 overlaps 0,
    /// so the plain side is used.
    /// </summary>
    public int ComputeCostCore(int owner, int slot, bool search, ref bool mirrored, ref bool swapped)
    {
        if (this.hasCrossLinks)
        {
            int last = this.links.GetLast(owner);
            if (last == -1)
            {
                return this.weights[slot];
            }
            int overlap = -100000000;
            int swappedOverlap = -100000000;
            bool plainMirrored = false;
            bool swappedMirrored = false;
            if (search)
            {
                swapped = false;
                overlap = this.OverlapLength(this.GetUpperValue(last), this.GetLowerValue(slot, false, false), true, ref plainMirrored);
                if (this.allowBothSides)
                {
                    swappedOverlap = this.OverlapLength(this.GetUpperValue(last), this.GetLowerValue(slot, false, true), true, ref swappedMirrored);
                }
                // Without allowBothSides the swapped values keep their defaults. A tie then
                // happens only when the plain overlap is the sentinel too, and the plain side wins
                // on distance.
                if (swappedOverlap == overlap)
                {
                    int swappedDistance = 100000000;
                    int plainDistance = this.MinimumDistance(this.GetUpperValue(last), this.GetLowerValue(slot, false, false), ref plainMirrored);
                    if (this.allowBothSides)
                    {
                        swappedDistance = this.MinimumDistance(this.GetUpperValue(last), this.GetLowerValue(slot, false, true), ref swappedMirrored);
                    }
                    if (swappedDistance < plainDistance)
                    {
                        swapped = true;
                        mirrored = swappedMirrored;
                    }
                    else
                    {
                        mirrored = plainMirrored;
                    }
                }
                else if (swappedOverlap > overlap)
                {
                    overlap = swappedOverlap;
                    swapped = true;
                    mirrored = swappedMirrored;
                }
                else
                {
                    mirrored = plainMirrored;
                }
            }
            else
            {
                // Non-search mode: the caller's mirrored flag is applied through GetLowerValue.
                // OverlapLength negates nothing, because its own flag is false and reset is off,
                // and the caller's flags are not changed.
                overlap = this.OverlapLength(this.GetUpperValue(last), this.GetLowerValue(slot, mirrored, swapped), false, ref plainMirrored);
            }
            if (overlap < 0)
            {
                return overlap;
            }
            return this.weights[slot] - overlap + this.JoinPenalty(last, slot, swapped);
        }
        return this.weights[slot];
    }

    /// <summary>
    /// Cost of appending first and then second with fixed swap choices: both weights, minus the
    /// overlap of first with the owner's last slot (when there is one) and of second with first,
    /// plus both join penalties. OverlapLength with reset chooses each slot's mirroring, and
    /// first's choice shapes the upper value second is compared with.
    /// </summary>
    private int ComputePairCost(int owner, int first, int second, bool firstSwapped, bool secondSwapped, out bool firstMirrored, out bool secondMirrored)
    {
        firstMirrored = false;
        secondMirrored = false;
        int overlap = 0;
        int penalty = 0;
        int last = this.links.GetLast(owner);
        if (last != -1)
        {
            overlap = this.OverlapLength(this.GetUpperValue(last), this.GetLowerValue(first, false, firstSwapped), true, ref firstMirrored);
            penalty = this.JoinPenalty(last, first, firstSwapped);
        }
        overlap += this.OverlapLength(this.GetUpperValue(first, firstMirrored, firstSwapped), this.GetLowerValue(second, false, secondSwapped), true, ref secondMirrored);
        penalty += this.JoinPenalty(first, second, secondSwapped);
        return this.weights[first] + this.weights[second] - overlap + penalty;
    }

    /// <summary>
    /// Evaluates the four swap pairs (none, second only, first only, both), or only the first pair
    /// without allowBothSides, and returns the smallest positive cost with its flags. Pairs not
    /// evaluated keep -100000000, non-positive costs are skipped, and when nothing falls below
    /// 100000000 the sentinel -100000000 is returned. Without cross links the cost is the two
    /// weights, with all flags false.
    /// </summary>
    public int ComputeCostDetailed(int owner, int first, int second, out bool firstMirrored, out bool secondMirrored, out bool firstSwapped, out bool secondSwapped)
    {
        firstMirrored = false;
        secondMirrored = false;
        firstSwapped = false;
        secondSwapped = false;
        if (this.hasCrossLinks)
        {
            // mirrored holds two outputs per pair, at 2k and 2k+1, lining up with
            // swapCombinations.
            bool[] mirrored = new bool[8];
            bool[] swapCombinations = new bool[8] {
                false
                , false
                , false
                , true
                , true
                , false
                , true
                , true
            };
            int[] costs = new int[4] {
                -100000000,
                -100000000,
                -100000000,
                -100000000
            };
            if (this.allowBothSides)
            {
                for (int combination = 0; combination < 4; ++combination)
                {
                    costs[combination] = this.ComputePairCost(owner, first, second, swapCombinations[combination * 2], swapCombinations[combination * 2 + 1], out mirrored[combination * 2], out mirrored[combination * 2 + 1]);
                }
            }
            else
            {
                costs[0] = this.ComputePairCost(owner, first, second, swapCombinations[0], swapCombinations[1], out mirrored[0], out mirrored[1]);
            }
            int bestCombination = -1;
            int bestCost = 100000000;
            for (int combination = 0; combination < 4; ++combination)
            {
                if (costs[combination] > 0 && bestCost > costs[combination])
                {
                    bestCombination = combination;
                    bestCost = costs[combination];
                }
            }
            if (bestCombination != -1)
            {
                firstMirrored = mirrored[bestCombination * 2];
                secondMirrored = mirrored[bestCombination * 2 + 1];
                firstSwapped = swapCombinations[bestCombination * 2];
                secondSwapped = swapCombinations[bestCombination * 2 + 1];
                return bestCost;
            }
            return -100000000;
        }
        return this.weights[first] + this.weights[second];
    }

    /// <summary>
    /// Finds an owner able to take slot, trying remainingIndex keys upward from the slot's weight
    /// minus its larger offset magnitude, the most any overlap can save. Each owner under a key is
    /// tried with ComputeSlack in search mode. The first with non-negative slack that passes
    /// IsWithinGap and CanAssign is returned, and the flags then hold its chosen orientation. When
    /// -1 is returned, the flags hold the last attempt's values.
    /// </summary>
    public int FindFreeCandidateFlagged(int slot, out bool mirrored, out bool swapped)
    {
        mirrored = false;
        swapped = false;
        int owner;
        int remaining = this.remainingIndex.Ceiling(this.weights[slot] - Math.Max(Math.Abs(this.startOffsets[slot]), Math.Abs(this.endOffsets[slot])), out owner);
        while (!SortedMultiSet<int>.IsSentinel(remaining))
        {
            IndexCollection candidates = this.remainingIndex.GetValues(remaining);
            for (int index = 0; index < candidates.GetCount(); ++index)
            {
                owner = candidates[index];
                int slack = this.ComputeSlack(owner, slot, true, ref mirrored, ref swapped);
                if (slack >= 0 && this.IsWithinGap(slack) && this.CanAssign(owner, slot, true))
                {
                    return owner;
                }
            }
            remaining = this.remainingIndex.Ceiling(remaining + 1, out owner);
        }
        return -1;
    }

    /// <summary>
    /// Looks only at the owner with the largest remaining capacity and returns it when that value
    /// is negative or at least minimum; otherwise, or with no owners, returns -1.
    /// </summary>
    public int FindLastBefore(int minimum)
    {
        int owner;
        int remaining = this.remainingIndex.Max(out owner);
        if (!SortedMultiSet<int>.IsSentinel(owner))
        {
            if (remaining < 0 || remaining >= minimum)
            {
                return owner;
            }
            return -1;
        }
        return -1;
    }

    /// <summary>
    /// With minimum -1 every remaining value passes, so this returns the owner with the most
    /// remaining capacity whenever one exists.
    /// </summary>
    public int FindLast()
    {
        return this.FindLastBefore(-1);
    }

    /// <summary>
    /// Considers only owners that share the largest remaining-capacity key and returns the one with
    /// the largest acceptable slack for slot (non-negative, within the gap rule, allowed by
    /// CanAssign), keeping the first on ties, together with its flags. It returns -1 with both
    /// flags false when none qualifies.
    /// </summary>
    public int FindLastFlagged(int slot, out bool mirrored, out bool swapped)
    {
        mirrored = false;
        swapped = false;
        int slack;
        int owner;
        int best = -1;
        int remaining = this.remainingIndex.Max(out owner);
        if (!SortedMultiSet<int>.IsSentinel(remaining))
        {
            IndexCollection candidates = this.remainingIndex.GetValues(remaining);
            int bestSlack = -1;
            bool bestMirrored = false;
            bool bestSwapped = false;
            for (int index = 0; index < candidates.GetCount(); ++index)
            {
                owner = candidates[index];
                slack = this.ComputeSlack(owner, slot, true, ref mirrored, ref swapped);
                if (slack >= 0 && this.IsWithinGap(slack) && this.CanAssign(owner, slot, true) && slack > bestSlack)
                {
                    best = owner;
                    bestSlack = slack;
                    bestMirrored = mirrored;
                    bestSwapped = swapped;
                }
            }
            mirrored = bestMirrored;
            swapped = bestSwapped;
        }
        return best;
    }

    /// <summary>
    /// Owner with the smallest remaining capacity, or -1 when there are no owners.
    /// </summary>
    public int FindFirst()
    {
        int owner;
        this.remainingIndex.Min(out owner);
        if (!SortedMultiSet<int>.IsSentinel(owner))
        {
            return owner;
        }
        return -1;
    }

    /// <summary>
    /// Copies the option values and fresh copies of both flag arrays from other. The search state
    /// itself is not copied; a copied block size creates one only through a later RebuildFreeList
    /// here.
    /// </summary>
    public void CopySettings(SlotTable other)
    {
        this.SetScaleBase(other.GetScaleBase());
        this.SetScaleExponent(other.GetScaleExponent());
        this.SetStrictMatch(other.GetStrictMatch());
        this.SetMirrorMode(other.GetMirrorMode());
        this.SetAllowBothSides(other.GetAllowBothSides());
        if (other.GetLowerFlags() != null)
        {
            this.mirroredFlags = new BitArray(other.GetLowerFlags());
        }
        this.SetBlockSize(other.GetBlockSize());
        this.SetThreshold(other.GetThreshold());
        if (other.GetUpperFlags() != null)
        {
            this.swappedFlags = new BitArray(other.GetUpperFlags());
        }
        this.hasCrossLinks = other.hasCrossLinks;
    }

    /// <summary>
    /// Copies all per-slot and per-owner data, the free list, versions, the snapshot and the
    /// counters from other, then its settings and flags through CopySettings. searchState, frozen,
    /// buffer and the saved flag arrays keep this table's values.
    /// </summary>
    public void CopyFrom(SlotTable other)
    {
        this.counts.Assign((SortableArrayBase)other.counts);
        this.weights.Assign((SortableArrayBase)other.weights);
        this.startOffsets.Assign((SortableArrayBase)other.startOffsets);
        this.endOffsets.Assign((SortableArrayBase)other.endOffsets);
        this.startPenalties.Assign((SortableArrayBase)other.startPenalties);
        this.endPenalties.Assign((SortableArrayBase)other.endPenalties);
        this.owners.Assign((SortableArrayBase)other.owners);
        this.sortOrder.Assign((SortableArrayBase)other.sortOrder);
        this.capacities.Assign((SortableArrayBase)other.capacities);
        this.maxGap = other.maxGap;
        this.nextFree.Assign((SortableArrayBase)other.nextFree);
        this.previousFree.Assign((SortableArrayBase)other.previousFree);
        this.firstFree = other.firstFree;
        this.lastFree = other.lastFree;
        this.slotVersions.Assign((SortableArrayBase)other.slotVersions);
        this.entryVersions.Assign((SortableArrayBase)other.entryVersions);
        this.version = other.version;
        this.savedLinks.Assign((SortableArrayBase)other.savedLinks);
        this.savedCapacities.Assign((SortableArrayBase)other.savedCapacities);
        this.savedCount = other.savedCount;
        this.savedFreeCount = other.savedFreeCount;
        this.savedAverage = other.savedAverage;
        this.savedMinimum = other.savedMinimum;
        this.capacity = other.capacity;
        this.freeCount = other.freeCount;
        this.freeListDirty = other.freeListDirty;
        this.remainingIndex.CopyFrom(other.remainingIndex);
        this.links.CopyFrom(other.links);
        this.hasCrossLinks = other.hasCrossLinks;
        this.CopySettings(other);
    }

    /// <summary>
    /// Builds an empty table with the capacity-only constructor and overwrites it with CopyFrom;
    /// the copy's search state starts null.
    /// </summary>
    public virtual SlotTable Clone()
    {
        SlotTable copy = new SlotTable(this.capacity);
        copy.CopyFrom(this);
        return copy;
    }

    /// <summary>
    /// Head of the free list after any pending rebuild; -1 when no slot is free.
    /// </summary>
    public int GetFirstFree()
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        return this.firstFree;
    }

    public int GetLastFree()
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        return this.lastFree;
    }

    public int GetFreeCount()
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        return this.freeCount;
    }

    /// <summary>
    /// Next free slot above slot that the owner of slot may take under the search state; that owner
    /// is activated first only when activate is set.
    /// </summary>
    public int FindNextFreeFrom(int slot, bool activate)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        return this.NextFreeAfter(slot, true, activate);
    }

    public int FindNextFree(int slot)
    {
        return this.FindNextFreeFrom(slot, true);
    }

    public void Advance(ref int owner, ref int slot)
    {
        this.AdvanceCore(true, ref owner, ref slot);
    }

    /// <summary>
    /// Moves slot to the next compatible free slot. When none is left and a search state exists, it
    /// wraps to the first free slot and resets owner to -1. Without a search state, slot becomes -1
    /// and owner is kept.
    /// </summary>
    public void AdvanceCore(bool activate, ref int owner, ref int slot)
    {
        slot = this.FindNextFreeFrom(slot, activate);
        if (slot == -1 && this.GetSearchState() != null)
        {
            slot = this.GetFirstFree();
            owner = -1;
        }
    }

    /// <summary>
    /// Like AdvanceCore, but tests candidates with CanAssign against the given owner instead of the
    /// owner of slot, does no free-list rebuild, and activates owner only when asked, so callers
    /// such as FindBestSlotFor activate beforehand.
    /// </summary>
    private void AdvanceFrom(bool activate, ref int owner, ref int slot)
    {
        if (this.searchState != null && activate)
        {
            this.ActivateEntry(owner);
        }
        for (int next = slot + 1; next <= this.lastFree; ++next)
        {
            if (this.owners[next] == -1 && this.CanAssign(owner, next, false))
            {
                slot = next;
                return;
            }
        }
        slot = -1;
        if (slot == -1 && this.GetSearchState() != null)
        {
            slot = this.GetFirstFree();
            owner = -1;
        }
    }

    /// <summary>
    /// Nearest free slot below slot that is compatible with the owner of slot, or -1.
    /// </summary>
    public int FindPreviousSlot(int slot)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        return this.PreviousFreeBefore(slot, true);
    }

    /// <summary>
    /// Mismatch between value and the slot's start offset (useStart) or end offset, compared by
    /// magnitude in mirror mode and directly otherwise. In strict mode any non-zero mismatch
    /// becomes the table capacity. Example: offset -4 and value 4 give 0 in mirror mode, 8
    /// otherwise, and the capacity in strict mode without mirroring.
    /// </summary>
    private int SlackDifference(int slot, int value, bool useStart)
    {
        int difference;
        if (this.GetMirrorMode())
        {
            difference = useStart ? (Math.Abs(this.startOffsets[slot]) - Math.Abs(value)) : (Math.Abs(this.endOffsets[slot]) - Math.Abs(value));
        }
        else
        {
            difference = useStart ? (this.startOffsets[slot] - value) : (this.endOffsets[slot] - value);
        }
        if (this.GetStrictMatch() && difference != 0)
        {
            return this.GetCapacity();
        }
        return Math.Abs(difference);
    }

    /// <summary>
    /// Closest start-offset match for value among all free slots, with no owner restriction and
    /// nothing excluded.
    /// </summary>
    public int FindBestSlot(int value)
    {
        int owner = -1;
        return this.FindBestSlotFor(value, -1, ref owner);
    }

    /// <summary>
    /// Searches free slots for the start offset closest to value, skipping excluded. With owner -1,
    /// FindNextFreeFrom visits every free slot; otherwise AdvanceFrom visits the free slots owner
    /// may take, and its wrap-around, which sets owner to -1, ends the loop. An exact match
    /// compatible with excluded returns at once, and an incompatible exact match cannot replace the
    /// current best. On return owner holds the owner recorded with the best slot.
    /// </summary>
    public int FindBestSlotFor(int value, int excluded, ref int owner)
    {
        if (this.freeListDirty)
        {
            this.RebuildFreeList(false);
        }
        int best = this.firstFree;
        if (best == -1)
        {
            return best;
        }
        int candidate;
        int bestOwner = owner;
        bool unrestricted = owner == -1;
        if (this.searchState != null)
        {
            // CanAssign below runs without activation, so owner's set is loaded here.
            this.ActivateEntry(owner);
        }
        if (best == excluded || !this.CanAssign(owner, best, false))
        {
            this.AdvanceFrom(false, ref bestOwner, ref best);
        }
        if (best == -1)
        {
            return best;
        }
        int bestDifference = this.SlackDifference(best, value, true);
        candidate = best;
        // The owner test ends a restricted search once AdvanceFrom has wrapped around.
        while (candidate != -1 && (unrestricted || owner != -1))
        {
            int difference = this.SlackDifference(candidate, value, true);
            if (difference == 0)
            {
                if (this.IsCompatible(excluded, candidate))
                {
                    owner = bestOwner;
                    return candidate;
                }
                difference = int.MaxValue;
            }
            if (difference < bestDifference)
            {
                bestOwner = owner;
                best = candidate;
                bestDifference = difference;
            }
            if (unrestricted)
            {
                candidate = this.FindNextFreeFrom(candidate, false);
            }
            else
            {
                this.AdvanceFrom(false, ref owner, ref candidate);
            }
            if (candidate != -1 && candidate == excluded)
            {
                if (unrestricted)
                {
                    candidate = this.FindNextFreeFrom(candidate, false);
                }
                else
                {
                    this.AdvanceFrom(false, ref owner, ref candidate);
                }
            }
        }
        owner = bestOwner;
        return best;
    }

    /// <summary>
    /// Starts a new version: later allocations and assignments carry the new stamp, which
    /// RollbackTo compares against.
    /// </summary>
    public void IncrementVersion()
    {
        ++this.version;
    }

    /// <summary>
    /// Undoes everything after targetVersion. First the trailing owners allocated later are
    /// removed, which frees their slots and stamps them -1. Then every slot still stamped later is
    /// unassigned from its owner, highest slot first. Example: owners stamped 0, 0, 2 with target 1
    /// lose the third owner, then the slots assigned in version 2 to the first two are released.
    /// </summary>
    public void RollbackTo(int targetVersion)
    {
        this.RemoveLastSlots(this.CountNewerEntries(targetVersion));
        for (int slot = this.slotVersions.GetCount() - 1; slot >= 0; --slot)
        {
            if (this.slotVersions[slot] > targetVersion)
            {
                this.Unassign(slot, this.owners[slot]);
            }
        }
        this.version = targetVersion;
    }

    /// <summary>
    /// Compares the current assignment with the snapshot taken by SaveState.
    /// </summary>
    public bool IsSatisfied()
    {
        return this.IsSatisfiedWith(this.savedCount, this.savedFreeCount, this.savedAverage, this.savedMinimum);
    }

    /// <summary>
    /// Reports whether the current state beats the given one, and a count of 0 always does. When
    /// both have no free slots, a higher average spare ratio wins, and with nearly equal averages a
    /// lower minimum ratio wins. Otherwise fewer free slots than before wins. Example: 3 free slots
    /// saved and 1 now give true.
    /// </summary>
    public bool IsSatisfiedWith(int count, int freeSlots, double average, double minimum)
    {
        if (count == 0)
        {
            return true;
        }
        double currentAverage;
        double currentMinimum;
        this.ComputeStatistics(out currentAverage, out currentMinimum);
        if (freeSlots == 0 && this.GetFreeCount() == 0)
        {
            if (MathTools.AlmostEquals(currentAverage, average))
            {
                return currentMinimum < minimum;
            }
            return currentAverage > average;
        }
        return freeSlots > this.GetFreeCount();
    }

    /// <summary>
    /// Snapshots the owner count, the free count, each owner's chain in order followed by -1, the
    /// capacities, the spare-ratio statistics and copies of both flag arrays. Example: owner 0
    /// holding 4 and 7 and owner 1 holding 2 give 4, 7, -1, 2, -1. The chains are read before
    /// ComputeStatistics, which refills buffer.
    /// </summary>
    public void SaveState()
    {
        this.savedCount = this.GetSlotCount();
        this.savedFreeCount = this.GetFreeCount();
        this.savedLinks.SetCount(0);
        int index;
        int owner = 0;
        for (; owner < this.links.GetOwnerCount(); ++owner)
        {
            this.links.GetSlots(owner, this.buffer);
            for (index = 0; index < this.buffer.GetCount(); ++index)
            {
                this.savedLinks.Add(this.buffer[index]);
            }
            this.savedLinks.Add(-1);
        }
        this.savedCapacities.SetCount(this.capacities.GetCount());
        for (int position = 0; position < this.capacities.GetCount(); ++position)
        {
            this.savedCapacities[position] = this.capacities[position];
        }
        this.ComputeStatistics(out this.savedAverage, out this.savedMinimum);
        this.savedMirroredFlags = new BitArray(this.mirroredFlags);
        this.savedSwappedFlags = new BitArray(this.swappedFlags);
    }

    /// <summary>
    /// Rebuilds the snapshot. It runs ClearAll, calls AllocateSlots for each saved capacity so
    /// owner numbers match, restores the flag bits, then replays each chain in order, moving to the
    /// next owner at every -1. AssignWithFlags recomputes usage and keys during the replay. With
    /// cross links, each owner's first slot gets flags chosen by AssignWithFlags rather than the
    /// saved ones. Does nothing when savedCount is 0.
    /// </summary>
    public void RestoreState()
    {
        if (this.savedCount == 0)
        {
            return;
        }
        this.ClearAll();
        for (int index = 0; index < this.savedCapacities.GetCount(); ++index)
        {
            this.AllocateSlots(this.savedCapacities[index]);
        }
        // SetAll(true) followed by And copies the saved bits into the existing arrays;
        // BitArray.And requires both arrays to have the same length.
        this.mirroredFlags.SetAll(true);
        this.mirroredFlags.And(this.savedMirroredFlags);
        this.swappedFlags.SetAll(true);
        this.swappedFlags.And(this.savedSwappedFlags);
        int owner = 0;
        int slot;
        int position = 0;
        while (position < this.savedLinks.GetCount())
        {
            slot = this.savedLinks[position];
            if (slot != -1)
            {
                this.AssignWithFlags(slot, owner, this.mirroredFlags[slot], this.swappedFlags[slot]);
            }
            else
            {
                ++owner;
            }
            ++position;
        }
    }

    /// <summary>
    /// Counts free slots below slot by stepping down one free slot at a time; a dirty free list is
    /// not rebuilt first.
    /// </summary>
    public int CountFreeBefore(int slot)
    {
        int count;
        int previous = this.PreviousFreeBefore(slot, false);
        for (count = 0; previous != -1; previous = this.PreviousFreeBefore(previous, false))
        {
            count++;
        }
        return count;
    }

    public IndexCollection GetWeights()
    {
        return this.weights;
    }

    public int GetSlotCount()
    {
        return this.counts.GetCount();
    }

    public int GetCapacity()
    {
        return this.capacity;
    }

    public void SetCapacity(int value)
    {
        this.capacity = value;
    }

    public IndexCollection GetCounts()
    {
        return this.counts;
    }

    public IndexCollection GetCapacities()
    {
        return this.capacities;
    }

    /// <summary>
    /// For each owner, spare is usage minus 1.1 times its route cost. averageRatio is total spare
    /// over total capacity, and minimumRatio is the smallest per-owner spare over capacity,
    /// starting from 100.0. Example: usage 80, route cost 20 and capacity 100 give spare 58 and
    /// ratio 0.58. With no owners the results are 0.0 and 100.0. ComputeRouteCost refills buffer.
    /// </summary>
    public void ComputeStatistics(out double averageRatio, out double minimumRatio)
    {
        double totalSpare = 0.0;
        double totalCapacity = 0.0;
        minimumRatio = 100.0;
        averageRatio = 0.0;
        for (int owner = 0; owner < this.capacities.GetCount(); ++owner)
        {
            double routeCost = this.ComputeRouteCost(owner);
            routeCost *= 1.1;
            double spare = this.counts[owner] - routeCost;
            totalSpare += spare;
            totalCapacity += this.capacities[owner];
            spare /= this.capacities[owner];
            if (spare < minimumRatio)
            {
                minimumRatio = spare;
            }
        }
        if (totalCapacity > 0.0)
        {
            averageRatio = totalSpare / totalCapacity;
        }
    }

    /// <summary>
    /// Only -1 counts as free; blocked slots (-2) do not.
    /// </summary>
    public bool IsFree(int slot)
    {
        return this.GetOwners()[slot] == -1;
    }

    /// <summary>
    /// Accepts a leftover of 0 or one whose magnitude reaches maxGap, and rejects small non-zero
    /// leftovers. Example with maxGap 5: 0, 7 and -7 pass, 3 fails.
    /// </summary>
    public bool IsWithinGap(int slack)
    {
        if (slack < 0)
        {
            slack = -slack;
        }
        return slack == 0 || slack >= this.maxGap;
    }

    public IndexCollection GetOwners()
    {
        return this.owners;
    }

    /// <summary>
    /// Returns the shared buffer, so the result is overwritten by the next call that fills buffer,
    /// including another GetLinkedSlots.
    /// </summary>
    public IndexCollection GetLinkedSlots(int owner)
    {
        this.links.GetSlots(owner, this.buffer);
        return this.buffer;
    }

    public int this[int slot] => this.owners[slot];

    public int GetTotalSlots()
    {
        return this.owners.GetCount();
    }

    public BucketIndex GetRangeIndex()
    {
        return this.remainingIndex;
    }

    public int GetVersionNumber()
    {
        return this.version;
    }

    /// <summary>
    /// Returns the start offsets.
    /// </summary>
    public IndexCollection GetUpperSlack()
    {
        return this.startOffsets;
    }

    /// <summary>
    /// Returns the end offsets.
    /// </summary>
    public IndexCollection GetLowerSlack()
    {
        return this.endOffsets;
    }

    /// <summary>
    /// Returns the start penalties.
    /// </summary>
    public IndexCollection GetUpperPenalty()
    {
        return this.startPenalties;
    }

    /// <summary>
    /// Returns the end penalties.
    /// </summary>
    public IndexCollection GetLowerPenalty()
    {
        return this.endPenalties;
    }

    public int GetMaxGap()
    {
        return this.maxGap;
    }

    public void SetMaxGap(int value)
    {
        this.maxGap = value;
    }

    /// <summary>
    /// Owner count; subclasses may override it.
    /// </summary>
    public virtual int GetUsedCount()
    {
        return this.GetSlotCount();
    }

    public int GetScaleBase()
    {
        return this.scaleBase;
    }

    public void SetScaleBase(int value)
    {
        this.scaleBase = value;
    }

    public int GetScaleExponent()
    {
        return this.scaleExponent;
    }

    public void SetScaleExponent(int value)
    {
        this.scaleExponent = value;
    }

    public bool GetStrictMatch()
    {
        return this.strictMatch;
    }

    public void SetStrictMatch(bool value)
    {
        this.strictMatch = value;
    }

    public bool GetMirrorMode()
    {
        return this.mirrorMode;
    }

    public void SetMirrorMode(bool value)
    {
        this.mirrorMode = value;
    }

    public bool GetAllowBothSides()
    {
        return this.allowBothSides;
    }

    public void SetAllowBothSides(bool value)
    {
        this.allowBothSides = value;
    }

    /// <summary>
    /// Returns the mirrored flags.
    /// </summary>
    public BitArray GetLowerFlags()
    {
        return this.mirroredFlags;
    }

    /// <summary>
    /// Returns the swapped flags.
    /// </summary>
    public BitArray GetUpperFlags()
    {
        return this.swappedFlags;
    }

    public int GetBlockSize()
    {
        return this.blockSize;
    }

    /// <summary>
    /// Only stored here; when no search state exists, one is created from this value at the next
    /// RebuildFreeList.
    /// </summary>
    public void SetBlockSize(int value)
    {
        this.blockSize = value;
    }

    public double GetThreshold()
    {
        return this.threshold;
    }

    public void SetThreshold(double value)
    {
        this.threshold = value;
    }

    public CountingCache GetSearchState()
    {
        return this.searchState;
    }

    /// <summary>
    /// Replaces the search state; a non-null value stops EnsureSearchState from creating its own.
    /// </summary>
    public void SetSearchState(CountingCache value)
    {
        this.searchState = value;
    }

    /// <summary>
    /// frozen is only stored and returned in this class.
    /// </summary>
    public bool IsFrozen()
    {
        return this.frozen;
    }

    public void SetFrozen(bool value)
    {
        this.frozen = value;
    }

    public bool HasCrossLinks()
    {
        return this.hasCrossLinks;
    }
}
