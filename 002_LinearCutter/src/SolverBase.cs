/*
 * Chooses and arranges rectangular items into strips of linked TreeNode chains for a sheet of
 * MaxRows by MaxColumns. It keeps item sizes, signed item codes and per-item active flags for
 * derived solvers. Configure must run first: it sets the sheet size and calls Prepare, which sizes
 * the flag arrays, drops duplicate square entries and builds the size buckets. In BuildChain,
 * CollectCandidates filters the items, TryBuildStrip solves strips bucket by bucket, SelectStrips
 * and ReconcileStrips choose strips that do not share items, and SortChain orders them.
 * ChosenItems, CandidateItems, Costs, Weights and WeightTotals are scratch lists shared by these
 * steps in turn.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

/// <summary>
/// Derived classes must supply TryPlaceGroup and OnConfigured, and may override OnActiveChanged,
/// CanSelect and CanContinue to take part in item selection.
/// </summary>
[ComVisible(false)]
public abstract class SolverBase : ThrottledUpdater
{
    /// <summary>
    /// Maps an item index (a code after ToItemIndex) to its position in ItemCodes. It is filled for
    /// non-negative codes only, and Prepare rebuilds it after CompactItems shifts positions.
    /// </summary>
    protected IndexCollection ItemIndex;
    /// <summary>
    /// Largest item index found over all codes, positive and negative; the flag arrays and
    /// ItemIndex get MaxIndex + 1 slots.
    /// </summary>
    protected int MaxIndex;
    /// <summary>
    /// Number of set entries in ActiveFlags. SetActive and SetLeafActive keep it in step, and
    /// SaveActive and RestoreActive overwrite it.
    /// </summary>
    protected int ActiveCount;
    /// <summary>
    /// Smaller of the largest key in ColumnIndex and the largest key in RowIndex, set at the end of
    /// Prepare.
    /// </summary>
    protected int MinLevel;
    protected IndexCollection ChosenItems;
    protected IndexCollection Weights;
    protected IndexCollection CandidateItems;
    protected IndexCollection Costs;
    /// <summary>
    /// Per-entry value products that ConstrainedSearchBase.NormalizeWeights turns into the values
    /// held in CandidateItems before each partition solve.
    /// </summary>
    protected DoubleSortableList WeightTotals;
    protected IndexCollection Reserve;
    protected IndexCollection SavedActive;
    protected double TotalWeight;
    protected int GroupSize;
    /// <summary>
    /// Buckets ItemCodes positions by WidthValues; FindMatchingItem looks up items of a given size
    /// here.
    /// </summary>
    protected BucketIndex RowIndex;
    protected IndexCollection RowOrder;
    /// <summary>
    /// Buckets ItemCodes positions by HeightValues, filled in Prepare alongside RowIndex.
    /// </summary>
    protected BucketIndex ColumnIndex;
    protected IndexCollection ColumnOrder;
    protected BucketIndex SpareIndex;
    /// <summary>
    /// Groups ChosenItems positions by their cross-dimension cost inside BuildChain, so strips are
    /// built one size class at a time.
    /// </summary>
    private readonly BucketIndex candidateBuckets;
    /// <summary>
    /// Counts accepted candidates per packed (width, height) key during one CollectCandidates call.
    /// This caps how many same-sized items may be offered for a single bin.
    /// </summary>
    private readonly Dictionary<long, int> placementCounts;
    protected SearchSolverBase CurrentGraph;
    private readonly PartitionedSolver partitionSolver;
    /// <summary>
    /// Indexed by item index, not by position. A positive code and its negative twin therefore
    /// share one flag.
    /// </summary>
    protected BitArray ActiveFlags;
    /// <summary>
    /// Set in InitializeItems from IsLarge, and read only while IsRecursing is true.
    /// </summary>
    private BitArray largeItemFlags;
    /// <summary>
    /// When true, CollectCandidates keeps only large items if any qualify, and FindSplitChain may
    /// build a second chain in the space left over.
    /// </summary>
    protected bool IsRecursing;
    private bool splitEnabled;
    protected bool SplitAllowed;
    protected bool MergeAllowed;
    protected bool ReorderAllowed;
    /// <summary>
    /// Starts at 6. SetSearchDepth clamps it to 2..6, and AdjustSearchDepth can only lower it.
    /// </summary>
    private int searchDepth;
    protected ReachabilityGraph ConflictSet;
    protected TreeLayout Evaluator;
    protected int MaxRows;
    protected int MaxColumns;
    private bool flagEnabled;
    protected double PenaltyFactor;
    private readonly IndexCollection savedIndices;
    private readonly IndexCollection secondaryKeys;
    private readonly IndexCollection primaryKeys;
    /// <summary>
    /// Smallest non-zero leftover that IsWithinLimit accepts; zero disables the gap rules in the
    /// fit checks and in MeasureWithGap.
    /// </summary>
    public int Tolerance;
    public int MaxValue;
    public int Budget;
    public bool IsEnabled;
    public IndexCollection WidthValues;
    public IndexCollection HeightValues;
    public IndexCollection ItemCodes;
    /// <summary>
    /// Consulted only for negative codes, at the item index -1 - code.
    /// </summary>
    public BitArray ValidFlags;
    /// <summary>
    /// Indexed by item index. When present, pinned items are marked for the solvers and pass the
    /// filter in CollectWeights.
    /// </summary>
    public BitArray PinnedFlags;
    public bool IsAligned;
    public bool IsBounded;
    public ItemEvaluator Options;

    //***
    // Construction and initialization - everything that is needed before we can do anything with the library
    protected SolverBase()
    {
        // All collections start empty. ActiveFlags and largeItemFlags stay null until
        // InitializeItems sizes them, so any flag-reading method needs Configure or Prepare first.
        ItemIndex = new IndexCollection();

        ChosenItems = new IndexCollection();
        Weights = new IndexCollection();
        CandidateItems = new IndexCollection();
        Costs = new IndexCollection();
        WeightTotals = new DoubleSortableList();

        Reserve = new IndexCollection();
        SavedActive = new IndexCollection();

        RowIndex = new BucketIndex();
        RowOrder = new IndexCollection();
        ColumnIndex = new BucketIndex();
        ColumnOrder = new IndexCollection();
        SpareIndex = new BucketIndex();
        candidateBuckets = new BucketIndex();
        placementCounts = new Dictionary<long, int>();
        partitionSolver = new PartitionedSolver();

        ActiveFlags = null;
        largeItemFlags = null;
        IsRecursing = false;
        splitEnabled = false;
        SplitAllowed = true;
        MergeAllowed = true;
        ReorderAllowed = true;
        // The upper bound that SetSearchDepth allows; AdjustSearchDepth can only reduce it from
        // here.
        searchDepth = 6;
        ConflictSet = new ReachabilityGraph();
        Evaluator = new TreeLayout();
        PenaltyFactor = 1.1;

        savedIndices = new IndexCollection();
        secondaryKeys = new IndexCollection();
        primaryKeys = new IndexCollection();
        Tolerance = 0;
        MaxValue = int.MaxValue;
        Budget = 0;
        IsEnabled = true;
    }

    //***
    // General functions - general functions used throughout the library

    protected void SetActive(int index, bool active)
    {
        // index is a position in ItemCodes. Its code is turned into an item index because the
        // flags are stored per item.
        int code = ItemCodes[index];
        code = ToItemIndex(code);

        // The count and the notification change only when the flag actually flips. Repeated calls
        // with the same value therefore never count an item twice.
        if (active != ActiveFlags[code])
        {
            ActiveFlags[code] = active;
            if (active)
            {
                ActiveCount++;
            }
            else
            {
                ActiveCount--;
            }

            OnActiveChanged(index, active);
        }
    }

    /// <summary>
    /// Hook that runs after every flag flip made by SetActive or SetLeafActive. SetActive passes
    /// the ItemCodes position, while SetLeafActive passes the node magnitude.
    /// </summary>
    protected virtual void OnActiveChanged(int index, bool active)
    {
    }

    protected void SetActive(IndexCollection indices, bool active)
    {
        for (int i = 0; i < indices.GetCount(); i++)
        {
            SetActive(indices[i], active);
        }
    }

    protected void SetActive(List<IndexCollection> groups, bool active)
    {
        for (int i = 0; i < groups.Count; i++)
        {
            SetActive(groups[i], active);
        }
    }

    protected double ComputeCost(TreeNode node, bool includeTerminals)
    {
        return ComputeCost(node, true, true, includeTerminals);
    }

    protected double ComputeCost(TreeNode node)
    {
        return ComputeCost(node, true, true, false);
    }

    /// <summary>
    /// includeRight and includeLeft apply only at this top node. The recursive calls use the
    /// two-argument overload, which always follows both children. Example: a 4×5 item node with a
    /// terminal right child storing 2 and 3, with includeTerminals set, costs 20 + 6 = 26.
    /// </summary>
    protected double ComputeCost(TreeNode node, bool includeRight, bool includeLeft, bool includeTerminals)
    {
        if (node == null)
        {
            return 0.0;
        }

        double cost = 0.0;
        if (node.IsTerminal())
        {
            if (includeTerminals)
            {
                // Terminal nodes hold their own pair of values, which are multiplied as a width
                // and height.
                DualValueNode dual = (DualValueNode)node;
                cost += (double)dual.GetStoredValue() * (double)dual.GetValue2();
            }
        }
        else
        {
            // The magnitude is an item index; ItemIndex turns it into the position whose sizes
            // give the area.
            int item = ItemIndex[node.GetMagnitude()];
            cost = (double)WidthValues[item] * (double)HeightValues[item];
        }
        if (includeRight) cost += ComputeCost(node.GetRight(), includeTerminals);
        if (includeLeft) cost += ComputeCost(node.GetLeft(), includeTerminals);
        return cost;
    }

    /// <summary>
    /// Adds the tree cost of each root reached through both branch and next links, so a whole chain
    /// structure is covered.
    /// </summary>
    protected double ComputeSubtreeCost(NodeChain chain, bool includeTerminals)
    {
        if (chain != null)
        {
            return ComputeCost(chain.Root, includeTerminals) + ComputeSubtreeCost(chain.GetBranch(), includeTerminals) + ComputeSubtreeCost(chain.GetNext(), includeTerminals);
        }
        else
        {
            return 0.0;
        }
    }

    protected double ComputeSubtreeCost(NodeChain chain)
    {
        return ComputeSubtreeCost(chain, false);
    }

    /// <summary>
    /// Area of the strip's bounding band minus the area its root tree covers. Example: horizontal,
    /// MaxColumns 100 and a direct height sum of 30 give 3000; a root cost of 2500 leaves a slack
    /// of 500.
    /// </summary>
    protected double ComputeSlack(NodeChain chain)
    {
        double slack = 0.0;

        // width height
        if (chain.IsHorizontal)
        {
            slack = (double)MaxColumns * (double)SumHeights(chain, true);
        }
        else
        {
            slack = (double)SumWidths(chain, true) * (double)MaxRows;
        }

        // ComputeCost(chain.Root) follows both children of the root, so the whole root tree is
        // subtracted, not just the root item.
        slack -= ComputeCost(chain.Root);

        return slack;
    }

    protected int GetWidth(TreeNode node)
    {
        if (node == null) return 0;

        // For item nodes, a negative node reports its item's WidthValues entry and any other node
        // reports the HeightValues entry. GetHeight uses the reverse pair.
        if (!node.IsTerminal())
        {
            if (node.IsNegative())
            {
                return WidthValues[ItemIndex[node.GetMagnitude()]];
            }
            else
            {
                return HeightValues[ItemIndex[node.GetMagnitude()]];
            }
        }
        else
        {
            // Terminal nodes carry the size directly: the stored value is the width and GetValue2
            // is the height.
            return ((DualValueNode)node).GetStoredValue();
        }
    }

    protected int GetHeight(TreeNode node)
    {
        if (node == null) return 0;

        if (!node.IsTerminal())
        {
            if (node.IsNegative())
            {
                return HeightValues[ItemIndex[node.GetMagnitude()]];
            }
            else
            {
                return WidthValues[ItemIndex[node.GetMagnitude()]];
            }
        }
        else
        {
            return ((DualValueNode)node).GetValue2();
        }
    }

    /// <summary>
    /// With direct set, sums the heights of the root and of the nodes along one path instead of
    /// running a layout. A horizontal chain starts from the root's right child, a vertical one from
    /// its left child, and both then follow left links.
    /// </summary>
    protected int SumHeights(NodeChain chain, bool direct)
    {
        if (chain != null)
        {
            int total = 0;

            if (direct == true)
            {
                total = GetHeight(chain.Root);
                TreeNode current = chain.Root.GetRight();
                if (chain.IsHorizontal) { current = chain.Root.GetRight(); }
                else { current = chain.Root.GetLeft(); }

                while (current != null)
                {
                    total += GetHeight(current);
                    if (chain.IsHorizontal) { current = current.GetLeft(); }
                    else { current = current.GetLeft(); }
                }
            }
            else
            {
                // Without direct, the height is the left extent of an Evaluator layout of the
                // chain.
                LayoutNode layout = Evaluator.Layout(chain, direct, 0, 0, 0);
                total = Evaluator.GetLeftExtent(layout);
            }
            return total;
        }

        return 0;
    }

    protected int SumHeights(NodeChain chain) { return SumHeights(chain, false); }

    protected void ClearMarked(NodeChain chain)
    {
        // Clears only a non-null chain whose root value equals -27; other chains are left as they
        // are.
        if (chain != null && chain.Root.GetValue() == -27)
        {
            chain.Clear();
        }
    }

    /// <summary>
    /// Mirror of SumHeights. A vertical chain starts its walk at the root's right child, a
    /// horizontal one at the left child, and both then follow left links.
    /// </summary>
    protected int SumWidths(NodeChain chain, bool direct)
    {
        if (chain != null)
        {
            int total = 0;

            if (direct == true)
            {
                total = GetWidth(chain.Root);
                TreeNode current = chain.Root.GetRight();
                if (chain.IsHorizontal == false) { current = chain.Root.GetRight(); }
                else { current = chain.Root.GetLeft(); }

                while (current != null)
                {
                    total += GetWidth(current);
                    if (chain.IsHorizontal == false) { current = current.GetLeft(); }
                    else { current = current.GetLeft(); }
                }
            }
            else
            {
                LayoutNode layout = Evaluator.Layout(chain, direct, 0, 0, 0);
                total = Evaluator.GetRightExtent(layout);
            }
            return total;
        }

        return 0;
    }

    protected int SumWidths(NodeChain chain) { return SumWidths(chain, false); }

    /// <summary>
    /// Unlike SumWidths, the short overload defaults to direct = true; both this and the long form
    /// always run a layout.
    /// </summary>
    protected int MeasureWidth(NodeChain chain) { return MeasureWidth(chain, true); }

    protected int MeasureWidth(NodeChain chain, bool direct)
    {
        if (chain != null)
        {
            LayoutNode layout = Evaluator.Layout(chain, direct, 0, 0, 0);
            return Evaluator.GetRightExtent(layout);
        }
        return 0;
    }

    protected int MeasureHeight(NodeChain chain) { return MeasureHeight(chain, true); }

    protected int MeasureHeight(NodeChain chain, bool direct)
    {
        if (chain != null)
        {
            LayoutNode layout = Evaluator.Layout(chain, direct, 0, 0, 0);
            return Evaluator.GetLeftExtent(layout);
        }
        return 0;
    }

    /// <summary>
    /// Unlike GetExtentAcross, this does not test for null, so chain must be non-null.
    /// </summary>
    protected int GetExtentAlong(NodeChain chain, bool direct)
    {
        if (!chain.IsHorizontal) return SumWidths(chain, direct);
        return SumHeights(chain, direct);
    }

    protected int GetExtentAcross(NodeChain chain, bool direct)
    {
        if (chain != null)
        {
            if (chain.IsHorizontal == false) return SumHeights(chain, direct);
            return SumWidths(chain, direct);
        }
        return 0;
    }

    protected bool IsActiveLeaf(TreeNode node)
    {
        // Terminal nodes and null are never active leaves; otherwise the node's magnitude is
        // looked up as an item index.
        return (node != null && !node.IsTerminal() && ActiveFlags[node.GetMagnitude()]);
    }

    /// <summary>
    /// Same flip-and-count rule as SetActive, but keyed by the node magnitude rather than by an
    /// ItemCodes position.
    /// </summary>
    protected void SetLeafActive(TreeNode node, bool active)
    {
        if (node != null && !node.IsTerminal())
        {
            int code = node.GetMagnitude();
            if (active != ActiveFlags[code])
            {
                ActiveFlags[code] = active;
                if (active)
                {
                    ActiveCount++;
                }
                else
                {
                    ActiveCount--;
                }

                OnActiveChanged(code, active);
            }
        }
    }

    public void SetSubtreeActive(TreeNode node, bool active)
    {
        SetSubtreeActive(node, active, true, true);
    }

    /// <summary>
    /// The include flags restrict only the top node. The children are visited with the two-argument
    /// overload, which covers both of their subtrees, and terminal nodes end the recursion.
    /// </summary>
    public void SetSubtreeActive(TreeNode node, bool active, bool includeRight, bool includeLeft)
    {
        if (node != null && !node.IsTerminal())
        {
            SetLeafActive(node, active);
            if (includeRight)
            {
                SetSubtreeActive(node.GetRight(), active);
            }
            if (includeLeft)
            {
                SetSubtreeActive(node.GetLeft(), active);
            }
        }
    }

    /// <summary>
    /// Covers the root tree, then recurses into the branch and next chains. The whole linked
    /// structure changes state together.
    /// </summary>
    public void SetChainActive(NodeChain chain, bool active)
    {
        if (chain != null)
        {
            SetSubtreeActive(chain.Root, active);
            SetChainActive(chain.GetBranch(), active);
            SetChainActive(chain.GetNext(), active);
        }
    }

    public void SetChainListActive(CutSequence sequence, bool active)
    {
        for (int i = 0; i < sequence.GetCount(); i++)
        {
            SetChainActive(sequence[i], active);
        }
    }

    public void SetChainListActive(List<NodeChain> chains, bool active)
    {
        for (int i = 0; i < chains.Count; i++)
        {
            SetChainActive(chains[i], active);
        }
    }

    /// <summary>
    /// Non-negative codes are always valid. A negative code c is valid only if ValidFlags[-1 - c]
    /// is set; code -3, for example, checks ValidFlags[2].
    /// </summary>
    protected bool IsValidIndex(int code)
    {
        int index = code;
        if (code < 0) { index = (-1) - code; }

        return (code >= 0 || ValidFlags[index] == true);
    }

    /// <summary>
    /// An ItemCodes position is selectable when its code is valid, its item is active and the
    /// CanSelect hook agrees.
    /// </summary>
    protected bool IsSelectable(int index, bool strict)
    {
        int code = ItemCodes[index];
        if (IsValidIndex(code) == false) return false;
        code = ToItemIndex(code);

        if (ActiveFlags[code] == false) return false;
        return CanSelect(index, strict);
    }

    /// <summary>
    /// Outside recursion no item counts as large, so CollectCandidates then keeps every placeable
    /// candidate.
    /// </summary>
    private bool IsLargeItem(int index)
    {
        if (IsRecursing)
        {
            int code = ToItemIndex(ItemCodes[index]);
            return largeItemFlags[code];
        }
        return false;
    }

    protected bool IsSelectable(int index)
    {
        return IsSelectable(index, false);
    }

    protected virtual bool CanSelect(int index, bool strict)
    {
        return true;
    }

    /// <summary>
    /// Each key is filed with its own position i as the value. The three-argument form files the
    /// matching entry of values instead.
    /// </summary>
    private void FillBuckets(BucketIndex buckets, IndexCollection keys)
    {
        buckets.Clear();

        for (int i = 0; i < keys.GetCount(); i++)
        {
            buckets.Add(keys[i], i);
        }
    }

    private void FillBuckets(BucketIndex buckets, IndexCollection keys, IndexCollection values)
    {
        buckets.Clear();

        for (int i = 0; i < keys.GetCount(); i++)
        {
            buckets.Add(keys[i], values[i]);
        }
    }

    /// <summary>
    /// Walks the distinct keys in ascending order until Ceiling returns the sentinel, noting each
    /// bucket's size. The keys are then permuted by the order SortIndirectSwap produces from those
    /// sizes.
    /// </summary>
    private void CollectKeys(BucketIndex buckets, IndexCollection keys)
    {
        IndexCollection values;
        IndexCollection sizes = new IndexCollection();
        IndexCollection order = new IndexCollection();
        int key = buckets.Min();
        keys.SetCount(0);
        while (!SortedMultiSet<int>.IsSentinel(key))
        {
            keys.Add(key);
            values = buckets.GetValues(key);
            sizes.Add(values.GetCount());
            order.Add(order.GetCount());
            key = buckets.Ceiling(key + 1);
        }
        sizes.SortIndirectSwap(order, false);
        keys.Permute(order);
    }

    /// <summary>
    /// An item is large when its longer side exceeds half the sheet's shorter side. Example:
    /// MaxRows 100 and MaxColumns 60 give a threshold of 30, so a 35×10 item is large.
    /// </summary>
    private bool IsLarge(int width, int height)
    {
        int smallerSide = MaxRows > MaxColumns ? MaxColumns : MaxRows;
        int largerDimension = width > height ? width : height;

        return (largerDimension > (smallerSide >> 1));
    }

    private void InitializeItems()
    {
        // TotalWeight becomes the summed area of the entries with non-negative codes.
        MaxIndex = 0;
        TotalWeight = 0.0; // total area
        // The first pass covers negative codes too, so both flag arrays are big enough for every
        // item index that appears.
        for (int i = 0; i < ItemCodes.GetCount(); i++)
        {
            int code = ToItemIndex(ItemCodes[i]);
            if (code > MaxIndex) MaxIndex = code;
        }

        ActiveFlags = new BitArray(MaxIndex + 1, false);
        largeItemFlags = new BitArray(MaxIndex + 1, false);
        ItemIndex.SetCount(MaxIndex + 1);
        ActiveCount = 0;

        for (int i = 0; i < ItemCodes.GetCount(); i++)
        {
            int code = ItemCodes[i];
            // Only non-negative codes register an item's position, area, large flag and active
            // state. Negative entries reuse the same item index.
            if (code >= 0)
            {
                ItemIndex[code] = i;
                ActiveCount++;
                TotalWeight += (double)WidthValues[i] * (double)HeightValues[i];

                largeItemFlags[code] = IsLarge(WidthValues[i], HeightValues[i]);
                ActiveFlags[code] = true;
            }
        }
    }

    protected bool IsWithinLimit(int value)
    {
        return IsWithinLimit(value, false);
    }

    /// <summary>
    /// Accepts zero, any value of at least Tolerance, and, when allowNegative is set, a negative
    /// value whose size is at least Tolerance. Example with Tolerance 5: 0 and 7 pass, 3 fails, and
    /// -7 passes only with allowNegative. With Tolerance 0 every non-negative value passes.
    /// </summary>
    protected bool IsWithinLimit(int value, bool allowNegative)
    {
        return (
            value == 0 ||
            value >= Tolerance ||
            (allowNegative && ((-value) >= Tolerance))
        );
    }

    protected int GetFirstValue(int index)
    {
        return WidthValues[index];
    }

    protected int GetFirstValue(IndexCollection indices)
    {
        int total = 0;
        for (int i = 0; i < indices.GetCount(); i++)
        {
            total += GetFirstValue(indices[i]);
        }

        return total;
    }

    protected int GetSecondValue(int index)
    {
        return HeightValues[index];
    }

    protected int GetSecondValue(IndexCollection indices)
    {
        int total = 0;
        for (int i = 0; i < indices.GetCount(); i++)
        {
            total += GetSecondValue(indices[i]);
        }

        return total;
    }

    /// <summary>
    /// first selects WidthValues; otherwise HeightValues. GetOtherValue returns the opposite list
    /// for the same flag.
    /// </summary>
    protected int GetValue(int index, bool first)
    {
        if (first)
        {
            return GetFirstValue(index);
        }
        else
        {
            return GetSecondValue(index);
        }
    }

    protected int GetValue(IndexCollection indices, bool first)
    {
        int total = 0;

        for (int i = 0; i < indices.GetCount(); i++)
        {
            total += (GetValue(indices[i], first));
        }

        return total;
    }

    protected int GetOtherValue(int index, bool first)
    {
        if (first)
        {
            return GetSecondValue(index);
        }
        else
        {
            return GetFirstValue(index);
        }
    }

    protected int GetOtherValue(IndexCollection indices, bool first)
    {
        if (first)
        {
            return GetSecondValue(indices);
        }
        else
        {
            return GetFirstValue(indices);
        }
    }

    /// <summary>
    /// Negative codes map as -1 - code, so -1 becomes 0 and -3 becomes 2; non-negative codes map to
    /// themselves.
    /// </summary>
    protected int ToItemIndex(int code)
    {
        if (code < 0)
        {
            return ((-1) - code);
        }
        else
        {
            return code;
        }
    }

    /// <summary>
    /// The graph gets one node per entry of items. An edge is added wherever the same item index
    /// occurs once with a positive code and once with a negative code. Negative entries of items
    /// are skipped, and mapping, when given, turns each entry into an ItemCodes position first.
    /// </summary>
    protected void BuildConflicts(IndexCollection items, IndexCollection mapping)
    {
        ConflictSet.Initialize(items.GetCount());
        ConflictSet.UnmarkAll();

        IndexCollection positive = new IndexCollection();
        IndexCollection negative = new IndexCollection();

        // Lookup tables indexed by item index, holding the last items slot seen with a negative or
        // a positive code; -1 means none.
        positive.SetCount(ActiveFlags.Length);
        negative.SetCount(positive.GetCount());

        for (int i = 0; i < positive.GetCount(); i++)
        {
            positive[i] = -1;
            negative[i] = -1;
        }

        for (int i = 0; i < items.GetCount(); i++)
        {
            int item = items[i];
            if (item >= 0)
            {
                if (mapping != null) item = mapping[item];

                int code = ItemCodes[item];
                int index = ToItemIndex(code);

                if (code < 0)
                {
                    negative[index] = i;
                }
                else
                {
                    positive[index] = i;
                }
            }
        }

        for (int i = 0; i < items.GetCount(); i++)
        {
            int item = items[i];
            if (item >= 0)
            {
                if (mapping != null) item = mapping[item];

                int code = ItemCodes[item];
                int index = ToItemIndex(code);

                // Clearing the negative slot after linking means each item index adds its edge at
                // most once, even though both of its entries reach this test.
                if (negative[index] != -1 && positive[index] != -1)
                {
                    ConflictSet.AddUndirectedEdge(negative[index], positive[index]);
                    negative[index] = -1;
                }
            }
        }
    }

    /// <summary>
    /// Packs high into the upper 32 bits and adds low. Example: MakeKey(3, 7) = 3·4294967296 + 7 =
    /// 12884901895.
    /// </summary>
    protected long MakeKey(int high, int low)
    {
        long key = high;
        key <<= 32;
        key += low;

        return key;
    }

    /// <summary>
    /// Accepts one more copy of this size while the copies' total area stays within limit. Example:
    /// 10×20 items in a bin area of 1000 are accepted five times, and the sixth is refused because
    /// 6·200 = 1200.
    /// </summary>
    private bool TryCountPlacement(int width, int height, long limit)
    {
        long key = MakeKey(width, height);
        long area = width;
        area *= height;

        int count = 0;
        if (placementCounts.TryGetValue(key, out count) == false)
        {
            count = 0;
        }

        if (((count + 1) * area) > limit) return false;

        placementCounts[key] = (count + 1);
        return true;
    }

    /// <summary>
    /// In exact mode only the strip's fixed side is compared: width for vertical strips, height for
    /// horizontal ones. Otherwise the item must fit the bin and leave sheet leftovers that
    /// IsWithinLimit accepts. With Tolerance 5 and MaxColumns 100, a height of 97 leaves 3 and is
    /// refused.
    /// </summary>
    protected bool IsFeasible(int width, int height, int binWidth, int binHeight, bool horizontal, bool exact)
    {
        if (exact)
        {
            if (horizontal == false)
            {
                return (width == binWidth);
            }
            else
            {
                return (height == binHeight);
            }
        }
        else
        {
            return (
                binHeight >= height &&
                binWidth >= width &&
                IsWithinLimit(MaxColumns - height) &&
                IsWithinLimit(MaxRows - width)
            );
        }
    }

    protected bool IsFeasible(int index, int binWidth, int binHeight, bool horizontal)
    {
        int width = GetFirstValue(index);
        int height = GetSecondValue(index);

        return IsFeasible(width, height, binWidth, binHeight, horizontal, false);
    }

    private bool IsPlaceable(int width, int height, int binWidth, int binHeight, long limit, bool horizontal, bool exact)
    {
        bool placeable = IsFeasible(width, height, binWidth, binHeight, horizontal, exact);
        if (placeable) placeable = TryCountPlacement(width, height, limit);

        return placeable;
    }

    /// <summary>
    /// Result is left in ChosenItems. CandidateItems is used as scratch and emptied at the end, and
    /// placementCounts is cleared so the area cap applies per call.
    /// </summary>
    protected void CollectCandidates(int width, int height, bool horizontal, bool exact)
    {
        ChosenItems.SetCount(0);
        CandidateItems.SetCount(0);
        placementCounts.Clear();

        int i;
        int item;
        // The bin area, widened to long before multiplying so large bins cannot overflow int.
        long limit = width;
        limit *= height;

        bool hasLarge = false;

        for (i = 0; i < ItemCodes.GetCount(); i++)
        {
            item = i;
            if (IsSelectable(item))
            {
                int itemHeight = GetSecondValue(item);
                int itemWidth = GetFirstValue(item);
                bool placeable = IsPlaceable(itemWidth, itemHeight, width, height, limit, horizontal, exact);
                if (placeable)
                {
                    bool large = IsLargeItem(i);
                    if (large) hasLarge = true;
                    CandidateItems.Add(item);
                }
            }
        }

        // If any large placeable item was found, which can only happen while recursing, only large
        // items go on; otherwise every placeable candidate is kept.
        for (i = 0; i < CandidateItems.GetCount(); i++)
        {
            item = CandidateItems[i];
            if (hasLarge)
            {
                if (IsLargeItem(item))
                {
                    ChosenItems.Add(item);
                }
            }
            else
            {
                ChosenItems.Add(item);
            }
        }
        CandidateItems.SetCount(0);
    }

    protected void CopyValues(IndexCollection items, bool second, IndexCollection values)
    {
        values.SetCount(items.GetCount());

        for (int i = 0; i < items.GetCount(); i++)
        {
            int item = items[i];
            values[i] = (second == true ? GetSecondValue(item) : GetFirstValue(item));
        }
    }

    /// <summary>
    /// ActiveFlags serves here as a seen marker per item index. A square entry whose item index was
    /// already seen at an earlier position is removed from all three parallel lists. Example: codes
    /// 2 then -3 for a 4×4 item drop the second entry.
    /// </summary>
    protected void CompactItems()
    {
        ActiveFlags.SetAll(false);
        ChosenItems.SetCount(0);

        for (int i = 0; i < WidthValues.GetCount(); i++)
        {
            int code = ToItemIndex(ItemCodes[i]);
            if (ActiveFlags[code] == true && WidthValues[i] == HeightValues[i])
            {
                ChosenItems.Add(i);
            }
            ActiveFlags[code] = true;
        }

        WidthValues.RemoveIndices(ChosenItems);
        HeightValues.RemoveIndices(ChosenItems);
        ItemCodes.RemoveIndices(ChosenItems);

        // Every flag ends up set, whatever was active before; ItemIndex positions are stale after
        // the removals until Prepare rebuilds them.
        ActiveFlags.SetAll(true);
    }

    /// <summary>
    /// Reports an active pinned item only while splitting is enabled. Otherwise the selectors never
    /// skip a solve for lack of pinned items.
    /// </summary>
    private bool HasActivePinned()
    {
        if (PinnedFlags == null || !splitEnabled) return false;

        for (int i = 0; i < ActiveFlags.Length; i++)
        {
            if (ActiveFlags[i] == true && PinnedFlags[i] == true) return true;
        }

        return false;
    }

    protected bool HasPinned()
    {
        if (PinnedFlags == null) return false;
        for (int i = 0; i < PinnedFlags.Length; i++)
        {
            if (PinnedFlags[i] == true) return true;
        }
        return false;
    }

    /// <summary>
    /// Records the item indices of active entries with non-negative codes, then deactivates
    /// everything. RestoreActive brings back exactly that set.
    /// </summary>
    protected void SaveActive()
    {
        savedIndices.SetCount(0);

        for (int i = 0; i < ItemCodes.GetCount(); i++)
        {
            int code = ItemCodes[i];
            if (code >= 0 && ActiveFlags[code] == true)
            {
                savedIndices.Add(code);
            }
        }

        ActiveFlags.SetAll(false);
        ActiveCount = 0;
    }

    protected void RestoreActive()
    {
        ActiveFlags.SetAll(false);

        for (int i = 0; i < savedIndices.GetCount(); i++)
        {
            int code = savedIndices[i];
            ActiveFlags[code] = true;
        }

        // The count is the number of saved entries, which matches the flags only if no item index
        // was saved twice.
        ActiveCount = savedIndices.GetCount();
    }

    /// <summary>
    /// Expects Costs to hold one value per entry of items, as TryBuildStrip prepares. The conflict
    /// graph is passed to the ordering solver as its listener.
    /// </summary>
    private void SelectWithOrdering(IndexCollection items, int capacity, BitArray selected)
    {
        BuildConflicts(items, null);

        CurrentGraph = MatrixOrdering.CreateSolver(Costs, capacity, true);

        CurrentGraph.Listener = ConflictSet;
        CurrentGraph.Tolerance = Tolerance;

        BitArray pinned = null;
        if (PinnedFlags != null)
        {
            pinned = new BitArray(Costs.GetCount(), false);
            // If no item here is pinned while some active pinned item exists, selection is skipped
            // and selected stays all false, so TrySolve reports failure.
            if (MarkPinned(items, null, pinned) == 0 && HasActivePinned()) return;
        }

        MatrixOrdering.ReorderMatrix(CurrentGraph, pinned);

        for (int i = 0; i < items.GetCount(); i++)
        {
            selected[i] = CurrentGraph[i];
        }
    }

    /// <summary>
    /// Horizontal strips use height as the weight and width as the length; vertical strips swap
    /// them. In filtered mode only entries no longer than their weight, or pinned ones, are
    /// collected. Collected slots are appended to indices, Weights and WeightTotals.
    /// </summary>
    private bool CollectWeights(IndexCollection items, int capacity, bool horizontal, bool filtered, IndexCollection indices)
    {
        for (int i = 0; i < items.GetCount(); i++)
        {
            int item = items[i];
            int weight = horizontal ? GetSecondValue(item) : GetFirstValue(item);
            double length = horizontal ? GetFirstValue(item) : GetSecondValue(item);
            if (filtered == false || length <= weight || IsPinned(item))
            {
                indices.Add(i);
                Weights.Add(weight);
                WeightTotals.Add(length * weight);
            }
        }

        return indices.GetCount() > 0;
    }

    private int MarkPinned(IndexCollection items, IndexCollection indices, BitArray flags)
    {
        int item, i, code;
        int count = 0;

        if (indices != null)
        {
            for (i = 0; i < indices.GetCount(); i++)
            {
                item = items[indices[i]];
                code = ToItemIndex(ItemCodes[item]);
                flags[i] = PinnedFlags[code];

                if (flags[i])
                {
                    count++;
                }
            }
        }
        else
        {
            for (i = 0; i < items.GetCount(); i++)
            {
                item = items[i];
                code = ToItemIndex(ItemCodes[item]);
                flags[i] = PinnedFlags[code];
                if (flags[i])
                {
                    count++;
                }
            }
        }
        return count;
    }

    private bool IsPinned(int index)
    {
        return (PinnedFlags != null && PinnedFlags[ToItemIndex(ItemCodes[index])]);
    }

    private void SelectWithPartition(IndexCollection items, int capacity, bool horizontal, BitArray selected)
    {
        IndexCollection indices = new IndexCollection();

        Weights.SetCount(0);
        WeightTotals.SetCount(0);

        // The unfiltered pass runs only when the filtered pass collected nothing. The lists are
        // empty at that point, so no entry is added twice.
        if (!CollectWeights(items, capacity, horizontal, true, indices) && !CollectWeights(items, capacity, horizontal, false, indices))
        {
            return;
        }

        // indices are slots in items, mapped through items to ItemCodes positions. Conflict node
        // numbers therefore match slots in Weights.
        BuildConflicts(indices, items);

        ConstrainedSearchBase.NormalizeWeights(WeightTotals, CandidateItems);
        partitionSolver.SetValues(CandidateItems);
        partitionSolver.SetWeights(Weights);
        partitionSolver.SetCapacity(capacity);
        partitionSolver.Listener = ConflictSet;

        if (PinnedFlags != null)
        {
            partitionSolver.partitionMask = new BitArray(Weights.GetCount(), false);
            if (MarkPinned(items, indices, partitionSolver.partitionMask) == 0 && HasActivePinned())
            {
                partitionSolver.partitionMask = null;
                partitionSolver.Listener = null;
                return;
            }
        }
        else
        {
            partitionSolver.partitionMask = null;
        }

        partitionSolver.Solve();

        // When the leftover capacity fails the tolerance rule, the solve repeats with capacity
        // reduced by Tolerance. Example: capacity 100, Tolerance 5 and a selected weight of 97
        // leave 3, so it solves again with 95.
        if (!IsWithinLimit(capacity - partitionSolver.GetSelectedWeight()))
        {
            partitionSolver.SetCapacity((capacity - Tolerance));
            partitionSolver.Solve();
        }

        partitionSolver.Listener = null;

        selected.SetAll(false);
        for (int i = 0; i < indices.GetCount(); i++)
        {
            if (partitionSolver[i])
            {
                int position = indices[i];
                selected[position] = true;
            }
        }
    }

    /// <summary>
    /// Picks a subset of items with one of the two selectors, then measures it as a strip.
    /// Horizontal strips add heights and take the widest width; vertical strips add widths and take
    /// the tallest height. Example: horizontal 30×10 and 25×15 give height 25 and width 30.
    /// </summary>
    protected bool TrySolve(IndexCollection items, int capacity, bool horizontal, bool usePartition, out IndexCollection selection, out int width, out int height)
    {
        selection = null;
        height = 0;
        width = 0;

        if (items.GetCount() == 0) return false;

        int i;

        BitArray selected = new BitArray(items.GetCount(), false);
        if (usePartition == true)
        {
            SelectWithPartition(items, capacity, horizontal, selected);
        }
        else
        {
            SelectWithOrdering(items, capacity, selected);
        }

        int item;
        int count = 0;

        selection = new IndexCollection();

        for (i = 0; i < items.GetCount(); i++)
        {
            if (selected[i] == true)
            {
                item = items[i];
                selection.Add(item);
                count++;
                int itemHeight = GetSecondValue(item);
                int itemWidth = GetFirstValue(item);
                if (horizontal)
                {
                    height = height + itemHeight;
                    width = System.Math.Max(width, itemWidth);
                }
                else
                {
                    width = width + itemWidth;
                    height = System.Math.Max(height, itemHeight);
                }
            }
        }

        return selection.GetCount() > 0;
    }

    /// <summary>
    /// Builds at most one strip from the selectable entries of items. On success its items are
    /// deactivated, so the next call in BuildChain's loop draws only from what remains. Returns
    /// false when nothing is selectable or nothing is picked, which ends that loop.
    /// </summary>
    private bool TryBuildStrip(int capacity, IndexCollection items, bool horizontal, CutSequence strips, IndexCollection lengths)
    {
        ChosenItems.SetCount(0);

        int i;
        for (i = 0; i < items.GetCount(); i++)
        {
            int item = items[i];
            if (IsSelectable(item))
            {
                ChosenItems.Add(item);
            }
        }

        if (ChosenItems.GetCount() == 0) return false;
        Costs.SetCount(ChosenItems.GetCount());

        for (i = 0; i < ChosenItems.GetCount(); i++)
        {
            int item = ChosenItems[i];
            if (horizontal == true)
            {
                // The ordering solver weighs each item by its size along the strip's capacity:
                // height for horizontal strips, width for vertical.
                Costs[i] = GetSecondValue(item);
            }
            else
            {
                Costs[i] = GetFirstValue(item);
            }
        }

        IndexCollection selection;
        int width;
        int height;
        if (TrySolve(ChosenItems, capacity, horizontal, false, out selection, out width, out height))
        {
            NodeChain strip = BuildChainFromIndices(selection, horizontal);
            if (horizontal)
            {
                // lengths receives one entry per added strip, so lengths[i] pairs with strips[i].
                lengths.Add(height);
            }
            else
            {
                lengths.Add(width);
            }
            strips.AddItem(strip);
            SetChainActive(strip, false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the chosen strip with the largest WeightTotals and deactivates its items. For every
    /// other chosen strip, items already taken are replaced by a free item of equal size or cut
    /// out. Returns true only if no item was cut, and reactivates all strips at the end.
    /// </summary>
    private bool ReconcileStrips(BitArray selected, IndexCollection indices, CutSequence strips, bool horizontal)
    {
        TreeNode node;
        int i;
        double maxTotal;
        int j;
        TreeNode previous;

        int best = -1;
        maxTotal = 0.0;

        for (j = 0; j < indices.GetCount(); j++)
        {
            i = indices[j];

            if (WeightTotals[i] > maxTotal)
            {
                maxTotal = WeightTotals[i];
                best = i;
            }
        }

        SetChainActive(strips[best], false);

        int match;
        NodeChain strip;
        bool unchanged = true;
        match = 0;
        for (int k = 0; k < indices.GetCount(); k++)
        {
            i = indices[k];
            if (i != best)
            {
                strip = strips[i];
                double weight = Weights[i];
                node = strip.Root;
                previous = null;
                while (node != null)
                {
                    // An inactive item here was claimed by the kept strip or by an earlier strip
                    // in this pass, so a same-sized substitute is looked for.
                    if (IsActiveLeaf(node) == false)
                    {
                        match = FindMatchingItem(GetHeight(node), GetWidth(node), false);
                        if (match == -1)
                        {
                            // With no substitute the node is unlinked and the strip's total drops
                            // by weight times the item's length. The next solve in SelectStrips
                            // then values the strip lower.
                            double length = (horizontal == true ? GetWidth(node) : GetHeight(node));
                            WeightTotals[i] -= weight * (double)length;
                            unchanged = false;
                            if (previous != null)
                            {
                                previous.SetLeft(node.GetLeft());
                            }
                            else
                            {
                                strip.Root = (node.GetLeft());
                            }
                        }
                        else
                        {
                            // The substitute takes over this node's code and is deactivated at
                            // once, so it cannot be handed to another node.
                            node.SetValue(ItemCodes[match]);
                            previous = node;
                            SetLeafActive(node, false);
                        }
                    }
                    else
                    {
                        SetLeafActive(node, false);
                        previous = node;
                    }
                    node = node.GetLeft();
                }
            }
        }

        SetChainListActive(strips, true);

        return unchanged;
    }

    private NodeChain SelectStrips(int capacity, CutSequence strips, bool horizontal)
    {
        int i;
        for (i = 0; i < strips.GetCount(); i++)
        {
            // All strip items are made active before solving, so ReconcileStrips can spot items
            // that two chosen strips share.
            SetChainActive(strips[i], true);
        }

        partitionSolver.SetCapacity(capacity);
        partitionSolver.SetValues(CandidateItems);
        partitionSolver.SetWeights(Weights);

        IndexCollection chosen = new IndexCollection();
        NodeChain first;
        BitArray selected = new BitArray(strips.GetCount(), false);

        // Each round renormalizes WeightTotals into the solver's values, solves and reconciles. It
        // repeats until a round cuts nothing, or returns null if nothing is chosen. A capacity
        // reduced by Tolerance stays in force for later rounds.
        do
        {
            ConstrainedSearchBase.NormalizeWeights(WeightTotals, CandidateItems);
            partitionSolver.Solve();

            if (!IsWithinLimit(capacity - partitionSolver.GetSelectedWeight()))
            {
                partitionSolver.SetCapacity((capacity - Tolerance));
                partitionSolver.Solve();
            }

            chosen.SetCount(0);

            for (i = 0; i < strips.GetCount(); i++)
            {
                selected[i] = partitionSolver[i];
                if (selected[i])
                {
                    chosen.Add(i);
                }
            }

            if (chosen.GetCount() == 0)
            {
                return null;
            }
        }
        while (!ReconcileStrips(selected, chosen, strips, horizontal));


        first = null;
        NodeChain last = null;
        // Chosen strips left with a root are linked through SetNext in strip order. Strips emptied
        // by reconciliation are skipped.
        for (i = 0; i < strips.GetCount(); i++)
        {
            if (partitionSolver[i] == true && strips[i].Root != null)
            {
                if (last != null)
                {
                    last.SetNext(strips[i]);
                    last = last.GetNext();
                }
                else
                {
                    first = strips[i];
                    last = first;
                }
            }
        }

        // Only the returned chain's items are deactivated; items of unchosen strips stay active
        // for later searches.
        SetChainActive(first, false);

        return first;
    }

    /// <summary>
    /// Adds each linked chain's direct thickness and stops at the first running total whose
    /// difference from limit fails IsWithinLimit with negatives allowed. Example with Tolerance 5
    /// and limit 100: a total of 98 triggers it, while 90 or exactly 100 does not. With Tolerance 0
    /// it never triggers.
    /// </summary>
    private bool ExceedsLimit(NodeChain chain, bool horizontal, int limit)
    {
        int total;

        total = 0;
        while (chain != null)
        {
            total = total + (horizontal == true ? SumHeights(chain, true) : SumWidths(chain, true));
            if (!IsWithinLimit((total - limit), true))
            {
                return true;
            }
            chain = chain.GetNext();
        }

        return false;
    }

    private NodeChain BuildChain(int width, int height, bool horizontal, bool exact, int limit)
    {
        CollectCandidates(width, height, horizontal, exact);
        if (ChosenItems.GetCount() == 0)
        {
            return null;
        }

        // Horizontal strips bucket candidates by width and vertical strips by height, so each
        // strip is built from items of one cross size.
        CopyValues(ChosenItems, (!horizontal), Costs);

        FillBuckets(candidateBuckets, Costs, ChosenItems);

        int i;
        CutSequence strips;
        NodeChain result;
        int key, s;
        int processed = 0;
        IndexCollection bucket;
        int unused;

        key = candidateBuckets.Min(out unused);
        strips = new CutSequence();
        CandidateItems.SetCount(0);

        // Buckets are handled in ascending key order; Ceiling(key + 1) gives the next key, and the
        // sentinel ends the loop.
        while (!SortedMultiSet<int>.IsSentinel(key))
        {
            bucket = candidateBuckets.GetValues(key);

            if (horizontal == true)
            {
                while (TryBuildStrip(height, bucket, horizontal, strips, CandidateItems))
                    ;
            }
            else
            {
                while (TryBuildStrip(width, bucket, horizontal, strips, CandidateItems))
                    ;
            }

            // Items of the strips just built are reactivated. Strips from different buckets then
            // compete for them in SelectStrips, where overlap is reconciled.
            for (s = processed; s < strips.GetCount(); s++)
            {
                SetChainActive(strips[s], true);
            }

            processed = strips.GetCount();

            key = candidateBuckets.Ceiling(key + 1);
            // If TryUpdate returns true, the build is abandoned and null is returned.
            if (TryUpdate()) return null;
        }

        if (CandidateItems.GetCount() == 0)
        {
            return null;
        }

        Weights.SetCount(CandidateItems.GetCount());
        WeightTotals.SetCount(CandidateItems.GetCount());
        Costs.SetCount(CandidateItems.GetCount());

        // Weights holds each strip's thickness along the selection capacity and Costs its other
        // extent, both from layouts. WeightTotals multiplies the length TryBuildStrip recorded in
        // CandidateItems by that thickness.
        for (i = 0; i < CandidateItems.GetCount(); i++)
        {
            if (horizontal == true)
            {
                Weights[i] = SumHeights(strips[i]);
                Costs[i] = SumWidths(strips[i]);
            }
            else
            {
                Weights[i] = SumWidths(strips[i]);
                Costs[i] = SumHeights(strips[i]);
            }

            WeightTotals[i] = (double)CandidateItems[i] * (double)Weights[i];
        }

        result = SelectStrips((horizontal == true ? width : height), strips, horizontal);
        result = SortChain(result, horizontal);

        // A result whose thickness breaks the limit rule is reactivated and dropped, so its items
        // return to the pool.
        if (ExceedsLimit(result, horizontal, limit))
        {
            SetChainActive(result, true);
            result = null;
        }
        return result;
    }

    /// <summary>
    /// While recursing with split enabled, a second chain is built in the space the first leaves
    /// and appended to it. IsRecursing is cleared meanwhile so the second pass takes all
    /// candidates, not just large ones. Example: horizontal, width 100, first chain height 40,
    /// second build gets width 60.
    /// </summary>
    protected NodeChain FindSplitChain(int width, int height, bool horizontal, bool exact, int limit)
    {
        NodeChain result = BuildChain(width, height, horizontal, exact, limit);
        if (IsRecursing == false || splitEnabled == false) return result;

        IsRecursing = false;
        int usedHeight = SumHeights(result);
        int usedWidth = SumWidths(result);

        if (horizontal)
        {
            width = width - usedHeight;
        }
        else
        {
            height = height - usedWidth;
        }

        NodeChain rest = BuildChain(width, height, horizontal, exact, limit);
        if (result != null)
        {
            result.GetLast().SetNext(rest);
        }
        else
        {
            result = rest;
        }

        IsRecursing = true;
        return result;
    }

    /// <summary>
    /// Links the items' nodes along left links, root first, sorted by GetValue with !horizontal as
    /// the key (heights for horizontal strips). A single item becomes a lone root, and null or
    /// empty input gives null.
    /// </summary>
    protected NodeChain BuildChainFromIndices(IndexCollection items, bool horizontal)
    {
        if (items == null || items.GetCount() == 0)
        {
            return null;
        }

        int i;
        NodeChain chain = new NodeChain();
        chain.IsHorizontal = horizontal;

        if (items.GetCount() == 1)
        {
            chain.Root = new TreeNode(ItemCodes[items[0]]);
            return chain;
        }

        TreeNode last = null;
        IndexCollection order = new IndexCollection();
        order.SetCount(items.GetCount());

        int k;
        IndexCollection keys = new IndexCollection();
        keys.SetCount(items.GetCount());
        for (i = 0; i < items.GetCount(); i++)
        {
            keys[i] = GetValue(items[i], !horizontal);
            order[i] = i;
        }

        keys.SortIndirectSwap(order, false);

        for (k = 0; k < items.GetCount(); k++)
        {
            TreeNode node;

            int item = items[order[k]];
            node = new TreeNode(ItemCodes[item]);
            if (last != null)
            {
                last.SetLeft(node);
            }

            last = node;

            if (chain.Root == null)
            {
                chain.Root = last;
            }

        }

        return chain;
    }

    /// <summary>
    /// Appends each chain, in order, after the last chain reached from the previous one; order must
    /// hold at least one entry.
    /// </summary>
    private NodeChain LinkChains(NodeChain[] chains, IndexCollection order)
    {
        NodeChain first = chains[order[0]];
        NodeChain current = first;

        for (int i = 1; i < order.GetCount(); i++)
        {
            current.GetLast().SetNext(chains[order[i]]);
            current = chains[order[i]];
        }

        return first;
    }

    /// <summary>
    /// Cuts the linked chains into standalone parts, reading GetNext before clearing it. Each part
    /// is keyed by direct sums, width first for horizontal and height first for vertical. The parts
    /// are then relinked in sorted order.
    /// </summary>
    private NodeChain SortChain(NodeChain chain, bool horizontal)
    {
        if (chain == null) return null;

        NodeChain[] parts = new NodeChain[chain.GetLength()];

        secondaryKeys.SetCount(parts.Length);
        primaryKeys.SetCount(parts.Length);
        IndexCollection order = new IndexCollection();
        order.SetCount(parts.Length);

        int i = 0;
        NodeChain current = chain;
        while (current != null)
        {
            parts[i] = current;
            current = current.GetNext();
            parts[i].SetNext(null);

            if (horizontal == true)
            {
                primaryKeys[i] = SumWidths(parts[i], true);
                secondaryKeys[i] = SumHeights(parts[i], true);
            }
            else
            {
                primaryKeys[i] = SumHeights(parts[i], true);
                secondaryKeys[i] = SumWidths(parts[i], true);
            }

            order[i] = i;
            i++;
        }

        primaryKeys.SortIndirectWith(order, new IntCompareHandler(CompareKeys));

        return LinkChains(parts, order);
    }

    /// <summary>
    /// Running-sum version of the ExceedsLimit rule: fails at the first prefix whose difference
    /// from limit IsWithinLimit refuses with negatives allowed.
    /// </summary>
    private bool FitsWithinLimit(IndexCollection values, int limit)
    {
        int total = 0;

        for (int i = 0; i < values.GetCount(); i++)
        {
            total += values[i];
            if (!IsWithinLimit((total - limit), true))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns primary[right] - primary[left], with secondary keys as the tie-break. Keys 50 and 70
    /// give 20, which orders larger keys first under the usual comparer sign convention.
    /// </summary>
    private int CompareKeys(int left, int right)
    {
        int result = primaryKeys[right] - primaryKeys[left];

        if (result == 0)
        {
            result = secondaryKeys[right] - secondaryKeys[left];
        }

        return result;
    }

    /// <summary>
    /// Like SortChain, but keys come from layout extents. chain must be non-null, since its length
    /// is read before any check.
    /// </summary>
    protected void SortChainRef(ref NodeChain chain, bool horizontal, int limit)
    {
        NodeChain[] parts = new NodeChain[chain.GetLength()];
        primaryKeys.SetCount(parts.Length);
        secondaryKeys.SetCount(parts.Length);

        IndexCollection order = new IndexCollection();
        order.EnsureCapacity(primaryKeys.GetCount());

        int i = 0;
        NodeChain current = chain;
        while (current != null)
        {
            parts[i] = current;
            LayoutNode layout = Evaluator.Layout(current, true, 0, 0, 0);

            if (horizontal == true)
            {
                primaryKeys[i] = Evaluator.GetRightExtent(layout);
                secondaryKeys[i] = Evaluator.GetLeftExtent(layout);
            }
            else
            {
                primaryKeys[i] = Evaluator.GetLeftExtent(layout);
                secondaryKeys[i] = Evaluator.GetRightExtent(layout);
            }

            current = current.GetNext();
            parts[i].SetNext(null);
            order.Add(i);
            i++;
        }

        primaryKeys.SortIndirectWith(order, new IntCompareHandler(CompareKeys));

        // With a tolerance and a positive limit, the secondary keys are put in sorted order and
        // checked as running sums. On failure the caller's chain becomes null, and item flags are
        // left unchanged.
        if (Tolerance > 0 && limit > 0)
        {
            secondaryKeys.Permute(order);
            if (!FitsWithinLimit(secondaryKeys, limit))
            {
                chain = null;
                return;
            }
        }

        chain = LinkChains(parts, order);
    }

    protected void ApplyCollector(ref NodeChain chain, bool horizontal)
    {
        NodeChainBuilder builder = new NodeChainBuilder();
        // RebuildPath receives the chain by reference and may replace it.
        builder.RebuildPath(Evaluator, ref chain, horizontal);
    }




    /// <summary>
    /// Lays the chain out inside a width by height area with the current tolerance, then reads the
    /// right extent when alongWidth is set and the left extent otherwise.
    /// </summary>
    protected int MeasureExtent(NodeChain chain, bool alongWidth, int width, int height, bool flag)
    {
        LayoutNode layout = Evaluator.Layout(chain, false, width, height, Tolerance, flag);
        int extent = alongWidth == true ? Evaluator.GetRightExtent(layout) : Evaluator.GetLeftExtent(layout);
        return extent;
    }

    protected int MeasureExtent(NodeChain chain, bool alongWidth, int width, int height)
    {
        return MeasureExtent(chain, alongWidth, width, height, false);
    }

    /// <summary>
    /// With a tolerance, an extent whose layout has an edge within its last Tolerance units is
    /// pushed out by Tolerance. It is clamped to the bin side when one more Tolerance would pass
    /// it. Example: Tolerance 5, height 100, extent 92 becomes 97, and since 102 &gt; 100 it
    /// becomes 100.
    /// </summary>
    protected int MeasureWithGap(NodeChain chain, bool alongWidth, int width, int height)
    {
        if (Tolerance == 0)
        {
            return MeasureExtent(chain, alongWidth, width, height);
        }

        LayoutNode layout = Evaluator.Layout(chain, false, width, height, Tolerance);

        int extent;
        if (alongWidth == true)
        {
            extent = Evaluator.GetRightExtent(layout);
            if (layout.HasBottomEdgeIn(extent - Tolerance, extent) == true)
            {
                extent += Tolerance;
                if ((extent + Tolerance) > height)
                {
                    extent = height;
                }
            }
        }
        else
        {
            extent = Evaluator.GetLeftExtent(layout);
            if (layout.HasRightEdgeIn(extent - Tolerance, extent) == true)
            {
                extent += Tolerance;
                if ((extent + Tolerance) > width)
                {
                    extent = width;
                }
            }
        }

        return extent;
    }

    /// <summary>
    /// Callback installed on Evaluator in Prepare; vertical selects direct height sums, otherwise
    /// direct width sums.
    /// </summary>
    private int MeasureChain(NodeChain chain, bool vertical)
    {
        if (vertical == false)
        {
            return SumWidths(chain, true);
        }
        else
        {
            return SumHeights(chain, true);
        }
    }

    private int MeasureNode(TreeNode node, bool vertical)
    {
        if (vertical == false)
        {
            return GetWidth(node);
        }
        else
        {
            return GetHeight(node);
        }
    }

    //***
    // Output functions - functions that communicate the result of the computation
    protected bool TryPlaceAll(CutSequence sequence, int width, int height, List<GridOffset> offsets)
    {
        // Places each offset group in order and stops at the first group that fails. Only the last
        // group can be flagged light, and only when the sequence weight at its start is below
        // 0.75.
        for (int i = 0; i < offsets.Count; i++)
        {
            GridOffset offset = offsets[i];
            bool isLastLight = ((i == offsets.Count - 1) && sequence.GetWeights()[offset.Start] < 0.75);
            if (!TryPlaceGroup(sequence, (offset.Start), offset.Count, width, height, isLastLight)) return false;
        }

        return true;
    }

    protected abstract bool TryPlaceGroup(CutSequence sequence, int index, int offset, int width, int height, bool isLastLight);

    protected virtual bool CanContinue()
    {
        return false;
    }

    /// <summary>
    /// primary selects the RowIndex bucket of positions with that WidthValues entry. The first
    /// non-negative position whose HeightValues entry equals secondary and that is selectable under
    /// strict is returned; otherwise -1.
    /// </summary>
    private int FindMatchingItem(int primary, int secondary, bool strict)
    {
        IndexCollection candidates = RowIndex.GetValues(primary);

        int item;
        for (int i = 0; i < candidates.GetCount(); i++)
        {
            item = candidates[i];
            if (item >= 0 && HeightValues[item] == secondary && IsSelectable(item, strict) == true)
            {
                return item;
            }
        }

        return -1;
    }

    /// <summary>
    /// Terminal nodes are cloned as they are. Each item node is rebuilt on a free item of the same
    /// size, which is deactivated at once so later matches skip it. On a failed match, success
    /// turns false and that node becomes null, while copies already made stay attached.
    /// </summary>
    private TreeNode CloneTree(TreeNode node, ref bool success)
    {
        if (node == null)
        {
            return null;
        }

        if (node.IsTerminal())
        {
            return node.CloneNode();
        }

        int item = FindMatchingItem(GetHeight(node), GetWidth(node), true);
        if (item == -1)
        {
            success = false;
            return null;
        }

        TreeNode copy = new TreeNode(ItemCodes[item]);
        SetSubtreeActive(copy, false);
        copy.SetRight(CloneTree(node.GetRight(), ref success));
        // The left subtree is skipped once the right one has failed.
        if (success)
        {
            copy.SetLeft(CloneTree(node.GetLeft(), ref success));
        }

        return copy;
    }

    /// <summary>
    /// Because every node created before a failure stays attached to the partial copy,
    /// SetChainActive(copy, true) returns all items it claimed. Branch and next chains are copied
    /// the same way, and a failure anywhere gives null.
    /// </summary>
    public NodeChain CloneChain(NodeChain chain)
    {
        NodeChain copy = new NodeChain();
        copy.IsHorizontal = chain.IsHorizontal;

        bool success = true;
        copy.Root = CloneTree(chain.Root, ref success);

        if (!success)
        {
            SetChainActive(copy, true);
            return null;
        }

        if (chain.GetBranch() != null)
        {
            copy.SetBranch(CloneChain(chain.GetBranch()));
            if (copy.GetBranch() == null)
            {
                SetChainActive(copy, true);
                return null;
            }
        }

        if (chain.GetNext() != null)
        {
            copy.SetNext(CloneChain(chain.GetNext()));
            if (copy.GetNext() == null)
            {
                SetChainActive(copy, true);
                return null;
            }
        }

        return copy;
    }

    //***
    // Property functions - functions that customize the library's behaviour
    public void Prepare()
    {
        // Order matters: the flags must be sized before CompactItems uses them, and ItemIndex is
        // rebuilt because CompactItems shifts positions.
        InitializeItems();
        CompactItems();
        for (int k = 0; k < ItemCodes.GetCount(); k++)
        {
            if (ItemCodes[k] >= 0) ItemIndex[ItemCodes[k]] = k;
        }
        // Buckets hold positions in the compacted lists, which FindMatchingItem and CollectKeys
        // rely on.
        FillBuckets(RowIndex, WidthValues);
        FillBuckets(ColumnIndex, HeightValues);
        CollectKeys(RowIndex, RowOrder);
        CollectKeys(ColumnIndex, ColumnOrder);

        int i;
        MinLevel = System.Math.Min(ColumnIndex.Max(out i), RowIndex.Max(out i));

        // The layout engine measures parts and nodes through these callbacks, so its extents
        // follow GetWidth and GetHeight.
        Evaluator.ContourProvider = new PartFilterHandler(MeasureChain);
        Evaluator.LayoutOptions = new ItemFilterHandler(MeasureNode);
        Evaluator.SetState(GetState());
    }

    /// <summary>
    /// Lowers the depth for large inputs, based on the item count divided by GroupSize + 1. Above
    /// 300 the depth is 4, above 100 it is 5, otherwise 6, and it is never raised. Example: 900
    /// entries with GroupSize 2 give 300, so the depth becomes at most 5.
    /// </summary>
    protected void AdjustSearchDepth()
    {
        int j = WidthValues.GetCount() / (GroupSize + 1);
        int i = 6;
        if (j > 300) i = 4;
        else if (j > 100) i = 5;

        if (i > searchDepth) i = searchDepth;
        searchDepth = i;
    }

    public void Configure(int width, int height, bool merge, bool reorder, bool split, bool enableSplit)
    {
        SplitAllowed = split;
        MergeAllowed = merge;
        ReorderAllowed = reorder;

        SetSplitEnabled(enableSplit);

        // Prepare reads these through IsLarge, so they must be set before it runs.
        MaxRows = width;
        MaxColumns = height;

        Prepare();

        // Lower bound on the sheets needed, by area. Example: items totalling 25000 on a 100×100
        // sheet give ceil(2.5) = 3.
        GroupSize = (int)Math.Ceiling(TotalWeight / ((double)width * (double)height));
        AdjustSearchDepth();

        OnConfigured(width, height);
    }

    public int GetSearchDepth()
    {
        return searchDepth;
    }

    /// <summary>
    /// Clamps to 2..6: a request of 8 stores 6 and a request of 1 stores 2.
    /// </summary>
    public void SetSearchDepth(int depth)
    {
        if (depth > 6)
        {
            searchDepth = 6;
        }
        else
        {
            if (depth < 2)
            {
                searchDepth = 2;
            }
            else
            {
                searchDepth = depth;
            }
        }
    }

    protected abstract void OnConfigured(int width, int height);

    public bool IsSplitEnabled()
    {
        return splitEnabled;
    }

    public void SetSplitEnabled(bool enabled)
    {
        splitEnabled = enabled;
    }

    /// <summary>
    /// flagEnabled is only read and written through this pair of accessors.
    /// </summary>
    public bool IsFlagEnabled()
    {
        return flagEnabled;
    }

    public void SetFlagEnabled(bool enabled)
    {
        flagEnabled = enabled;
    }

    public double GetPenaltyFactor()
    {
        return PenaltyFactor;
    }

    public void SetPenaltyFactor(double factor)
    {
        PenaltyFactor = factor;
    }
}
