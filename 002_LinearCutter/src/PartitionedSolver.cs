/*
 * Chooses items under a capacity, either in one pass or, when partitionMask is mixed, one group at
 * a time. For a split, RunSearch swaps this.weights, this.values and the Listener graph for one
 * group's subset and solves it. It then lowers the capacity by the weight taken, solves the other
 * group, restores the full lists and merges both selections. SolveCurrent picks the solver and
 * leaves its results in the inherited selectedWeight, resultBound and selection fields.
 */
using System.Collections;
using System.Runtime.InteropServices;
[ComVisible(false)]
public sealed class PartitionedSolver : ConstrainedSearchBase
{
    private DoubleSortableList ratios = new DoubleSortableList();
    private double maxRatio;
    /// <summary>
    /// One flag per item whose ratio matches maxRatio.
    /// </summary>
    private BitArray maxRatioFlags = new BitArray(1);
    private int maxRatioCount;
    private bool allRatiosEqual;
    private SearchSolverBase uniformSolver;
    private ConstrainedSearchBase innerSolver;
    /// <summary>
    /// The group of each item, indexed by original item.
    /// </summary>
    public BitArray partitionMask;
    /// <summary>
    /// The ratio is values[i]/weights[i]; for example, value 6 and weight 4 give 1.5. A zero weight
    /// gets int.MaxValue so it ranks highest. maxRatio starts at 0, so it stays 0 when no ratio is
    /// positive.
    /// </summary>
    private void ComputeRatios()
    {
        this.maxRatio = 0.0;
        this.ratios.EnsureCapacity(this.GetItemCount());
        this.ratios.SetCount(0);
        for (int i = 0; i < this.GetItemCount(); i++)
        {
            double num;
            if (this.weights[i] != 0)
            {
                num = (double)this.values[i] / (double)this.weights[i];
            }
            else
            {
                num = 2147483647.0;
            }
            this.ratios[i] = num;
            if (num > this.maxRatio)
            {
                this.maxRatio = num;
            }
        }
    }
    private void MarkMaxRatios()
    {
        this.maxRatioCount = 0;
        this.maxRatioFlags.Length = this.GetItemCount();
        for (int i = 0; i < this.GetItemCount(); i++)
        {
            this.maxRatioFlags[i] = MathTools.AlmostEquals(this.ratios[i], this.maxRatio);
            if (this.maxRatioFlags[i])
            {
                this.maxRatioCount++;
            }
        }
        // With zero items this is 0 == 0, so an empty set counts as uniform.
        this.allRatiosEqual = (this.maxRatioCount == this.GetItemCount());
    }
    private void SolveCurrent()
    {
        this.ComputeRatios();
        this.MarkMaxRatios();
        // When all ratios match, values are about proportional to weights. The MatrixOrdering
        // solver then picks on weights alone, and resultBound is rebuilt by summing the values of
        // the items it chose.
        if (this.allRatiosEqual)
        {
            this.uniformSolver = MatrixOrdering.CreateSolver(this.weights, this.GetCapacity(), true);
            this.uniformSolver.Listener = this.Listener;
            this.uniformSolver.Solve();
            this.selectedWeight = this.uniformSolver.GetBestValue();
            this.resultBound = 0;
            for (int i = 0; i < this.GetItemCount(); i++)
            {
                this.selection[i] = this.uniformSolver[i];
                if (this.selection[i])
                {
                    this.resultBound += this.values[i];
                }
            }
            this.uniformSolver = null;
            return;
        }
        // With a graph in Listener, ReductionScanner runs and receives that graph; otherwise
        // BranchBoundSolver runs without one.
        if (this.Listener != null)
        {
            this.innerSolver = new ReductionScanner();
            this.innerSolver.Listener = this.Listener;
        }
        else
        {
            this.innerSolver = new BranchBoundSolver();
        }
        this.innerSolver.SetWeights(this.weights);
        this.innerSolver.SetValues(this.values);
        this.innerSolver.SetCapacity(this.capacity);
        this.innerSolver.Solve();
        this.selectedWeight = this.innerSolver.GetSelectedWeight();
        this.resultBound = this.innerSolver.GetResultBound();
        for (int i = 0; i < this.GetItemCount(); i++)
        {
            this.selection[i] = this.innerSolver[i];
        }
    }
    /// <summary>
    /// Loads this.weights, this.values and itemCount with the items whose mask bit equals side, and
    /// lists their original indices in indices. positions maps each original index to its place in
    /// the subset: mask [true,false,true] with side true gives indices [0,2], positions[0]=0 and
    /// positions[2]=1.
    /// </summary>
    private void ExtractPartition(bool side, IndexCollection indices, IndexCollection allWeights, IndexCollection allValues, ReachabilityGraph graph)
    {
        indices.SetCount(0);
        IndexCollection positions = new IndexCollection();
        positions.SetCount(allWeights.GetCount());
        for (int i = 0; i < allWeights.GetCount(); i++)
        {
            if (this.partitionMask[i] == side)
            {
                positions[i] = indices.GetCount();
                indices.Add(i);
            }
        }
        this.weights.SetCount(indices.GetCount());
        this.values.SetCount(indices.GetCount());
        this.itemCount = indices.GetCount();
        for (int i = 0; i < indices.GetCount(); i++)
        {
            int source = indices[i];
            this.weights[i] = allWeights[source];
            this.values[i] = allValues[source];
        }
        // The group's graph keeps a node's first target only if that target lies later (target >
        // i, so each pair is added once) and in the same group. Edges across groups are dropped.
        if (this.Listener != null)
        {
            this.Listener = new ReachabilityGraph();
            this.Listener.Initialize(indices.GetCount());
            for (int i = 0; i < graph.GetNodeCount(); i++)
            {
                if (this.partitionMask[i] == side)
                {
                    int target = graph.GetFirstTarget(i);
                    if (target != -1 && target > i && this.partitionMask[target] == side)
                    {
                        this.Listener.AddUndirectedEdge(positions[i], positions[target]);
                    }
                }
            }
        }
    }
    protected override void RunSearch()
    {
        // Splits only when the mask matches the item count and MathTools.AllBitsEqual reports
        // false; otherwise the whole set is solved at once.
        if (this.partitionMask != null && this.partitionMask.Length == this.GetWeights().GetCount() && !MathTools.AllBitsEqual(this.partitionMask))
        {
            int savedCapacity = this.GetCapacity();
            BitArray combinedSelection = new BitArray(this.weights.GetCount(), false);
            IndexCollection indices = new IndexCollection();
            indices.EnsureCapacity(this.weights.GetCount());
            // The full lists and graph are kept in locals and replaced by fresh lists for
            // ExtractPartition, then put back at the end.
            IndexCollection allWeights = this.weights;
            this.weights = new IndexCollection();
            this.weights.EnsureCapacity(allWeights.GetCount());
            IndexCollection allValues = this.values;
            this.values = new IndexCollection();
            this.values.EnsureCapacity(allWeights.GetCount());
            ReachabilityGraph graph = this.Listener;
            this.ExtractPartition(true, indices, allWeights, allValues, graph);
            this.SolveCurrent();
            int firstWeight = this.selectedWeight;
            int firstBound = this.resultBound;
            for (int i = 0; i < indices.GetCount(); i++)
            {
                combinedSelection[indices[i]] = this.selection[i];
            }
            // The false group gets the capacity the true group left; for example, 10 with 7 used
            // leaves 3. Its totals are then added to the first group's.
            this.SetCapacity(this.GetCapacity() - this.selectedWeight);
            this.ExtractPartition(false, indices, allWeights, allValues, graph);
            this.SolveCurrent();
            for (int i = 0; i < indices.GetCount(); i++)
            {
                combinedSelection[indices[i]] = this.selection[i];
            }
            this.selectedWeight += firstWeight;
            this.resultBound += firstBound;
            this.SetCapacity(savedCapacity);
            this.weights = allWeights;
            this.values = allValues;
            this.Listener = graph;
            // The merged array is indexed by original item, unlike selection as the last
            // SolveCurrent left it.
            this.selection = combinedSelection;
            return;
        }
        this.SolveCurrent();
    }
    public PartitionedSolver()
    {
    }
}
