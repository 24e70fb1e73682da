/*
 * Holds a list of solution candidates, each identified by its ToIndex, and merges, trims, reorders
 * and scores them. AddOrUpdate appends to the trail of the first route with a matching ToIndex or
 * adds a new route; the AddAll overloads and Clone pass routes through it. RerouteAll drops trail
 * items that another route could take more cheaply, using the recursive costs from SubtreeCost and
 * ChainCost. ChooseBetter compares two whole collections through a cascade of tie-breakers.
 * SelectBest folds one collection's routes through SolutionCandidate.SelectBetter.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class RouteCollection
{
    public bool changed;

    public List<SolutionCandidate> Routes = new List<SolutionCandidate>();

    public RouteCollection()
    {
    }

    /// <summary>
    /// Copies each route through its own Copy method. Unlike Clone, this skips AddOrUpdate, so
    /// routes sharing a ToIndex stay separate.
    /// </summary>
    public RouteCollection(RouteCollection other)
    {
        for (int index = 0; index < other.Routes.Count; index++)
        {
            Routes.Add(other.Routes[index].Copy());
        }
    }

    /// <summary>
    /// If a route with toIndex exists, the sequence is appended to its trail and fromIndex and
    /// scale are ignored. Otherwise a new candidate is built from all four values.
    /// </summary>
    public void AddOrUpdate(int fromIndex, int toIndex, CutSequence sequence, bool copy, double scale)
    {
        int index = 0;
        for (SolutionCandidate route; index < Routes.Count; index++)
        {
            route = Routes[index];
            if (route.ToIndex == toIndex)
            {
                route.Trail.Append(sequence, copy);
                return;
            }
        }
        Routes.Add(new SolutionCandidate(fromIndex, toIndex, sequence, scale));
    }

    public void AddAll(RouteCollection other, bool copy)
    {
        for (int index = 0; index < other.Routes.Count; index++)
        {
            AddAll(other[index], copy);
        }
    }

    /// <summary>
    /// A null route is skipped. With copy true, the trail is sliced before it is appended.
    /// </summary>
    public void AddAll(SolutionCandidate route, bool copy)
    {
        if (route != null)
        {
            AddOrUpdate(route.FromIndex, route.ToIndex, (!copy) ? route.Trail : route.Trail.Slice(), copy, route.Scale);
        }
    }

    /// <summary>
    /// Shortens the trail of the first route with toIndex by count items and removes the route once
    /// the trail is empty. A trail of 5 with count 2 keeps 3 items; with count 5 the route is
    /// removed.
    /// </summary>
    public void RemoveWeight(int toIndex, int count)
    {
        int index = 0;
        SolutionCandidate route;
        CutSequence trail;
        for (; index < Routes.Count; index++)
        {
            route = Routes[index];
            if (route.ToIndex == toIndex)
            {
                trail = route.Trail;
                trail.Resize(trail.GetCount() - count);
                if (route.Trail.GetCount() != 0)
                {
                    break;
                }
                Routes.RemoveAt(index);
                break;
            }
        }
    }

    /// <summary>
    /// Sorts each trail by its weights; no trail changes length.
    /// </summary>
    public void ClearWeights()
    {
        for (int index = 0; index < Routes.Count; index++)
        {
            Routes[index].Trail.SortByWeights();
        }
    }

    /// <summary>
    /// order[i] names the old position that moves into slot i. The snapshot keeps reads from seeing
    /// slots already overwritten: order [2,0,1] puts old route 2 first.
    /// </summary>
    public void Reorder(IndexCollection order)
    {
        SolutionCandidate[] previous = new SolutionCandidate[Routes.Count];
        int index = 0;
        for (; index < Routes.Count; index++)
        {
            previous[index] = Routes[index];
        }
        index = 0;
        for (; index < Routes.Count; index++)
        {
            int source = order[index];
            Routes[index] = previous[source];
        }
    }

    /// <summary>
    /// Sorts an identity index list by each route's trimmed mean, passing false to the sort, and
    /// then permutes the routes to match.
    /// </summary>
    public void ApplyOrder()
    {
        DoubleSortableList values = new DoubleSortableList();
        values.SetCount(Routes.Count);
        int index;
        for (index = 0; index < Routes.Count; index++)
        {
            values[index] = Routes[index].GetTrimmedMean();
        }
        IndexCollection order = new IndexCollection();
        order.ResetToIdentity(Routes.Count);
        values.SortIndirectSwap(order, false);
        Reorder(order);
    }

    public RouteCollection Clone()
    {
        RouteCollection clone = new RouteCollection();
        clone.AddAll(this, copy: true);
        return clone;
    }

    /// <summary>
    /// TotalLength sums each route's GetWeight, and TotalWeight sums GetTotalValue; GetEfficiency
    /// divides the first by the second.
    /// </summary>
    public double TotalLength()
    {
        double total = 0.0;
        for (int index = 0; index < Routes.Count; index++)
        {
            total += Routes[index].GetWeight();
        }
        return total;
    }

    public double TotalWeight()
    {
        double total = 0.0;
        for (int index = 0; index < Routes.Count; index++)
        {
            total += Routes[index].GetTotalValue();
        }
        return total;
    }

    public int GetWeight(int toIndex)
    {
        SolutionCandidate route = FindRoute(toIndex);
        if (route != null)
        {
            return route.Trail.GetCount();
        }
        return 0;
    }

    public SolutionCandidate FindRoute(int toIndex)
    {
        int index = 0;
        SolutionCandidate route;
        for (; index < Routes.Count; index++)
        {
            route = Routes[index];
            if (route.ToIndex == toIndex)
            {
                return route;
            }
        }
        return null;
    }

    /// <summary>
    /// TotalCount sums item sizes over all trails, TotalFlow sums trail item counts, and
    /// TotalSegments sums the trail Cost values that AssignRoute sets.
    /// </summary>
    public int TotalCount()
    {
        int total = 0;
        for (int index = 0; index < Routes.Count; index++)
        {
            total += Routes[index].Trail.SumItemSizes();
        }
        return total;
    }

    public int TotalFlow()
    {
        int total = 0;
        for (int index = 0; index < Routes.Count; index++)
        {
            total += Routes[index].Trail.GetCount();
        }
        return total;
    }

    public int TotalSegments()
    {
        int total = 0;
        for (int index = 0; index < Routes.Count; index++)
        {
            total += Routes[index].Trail.Cost;
        }
        return total;
    }

    private void RecomputeAllCosts(ComponentTree tree)
    {
        for (int index = 0; index < Routes.Count; index++)
        {
            Routes[index].RecomputeCosts(tree);
        }
    }

    /// <summary>
    /// Adds the route's average cost for each non-terminal node, keyed by the node's end and start
    /// values, then recurses into the right and left children. A negative average means no usable
    /// value for that key. The method then clears valid and returns -1, and callers discard the
    /// whole sum through the flag.
    /// </summary>
    private double SubtreeCost(SolutionCandidate route, TreeNode node, ComponentTree tree, ref bool valid)
    {
        if (node == null || node.IsTerminal())
        {
            return 0.0;
        }
        long key = CostTable.MakeKey(tree.ComputeEndValue(node), tree.ComputeStartValue(node));
        double cost = route.CostTable.GetAverage(key);
        if (cost < 0.0)
        {
            valid = false;
            return -1.0;
        }
        cost += SubtreeCost(route, node.GetRight(), tree, ref valid) + SubtreeCost(route, node.GetLeft(), tree, ref valid);
        return cost;
    }

    /// <summary>
    /// The cost is the root's subtree plus the branch chain and the next chain, computed
    /// recursively; a null chain adds zero.
    /// </summary>
    private double ChainCost(SolutionCandidate route, NodeChain chain, ComponentTree tree, ref bool valid)
    {
        if (chain == null)
        {
            return 0.0;
        }
        return SubtreeCost(route, chain.Root, tree, ref valid) + ChainCost(route, chain.GetBranch(), tree, ref valid) + ChainCost(route, chain.GetNext(), tree, ref valid);
    }

    /// <summary>
    /// Returns the lowest valid chain cost among routes with a different ToIndex. It returns -1
    /// when no route gives a valid cost, and 0 for a null chain.
    /// </summary>
    private double FindCheapestAlternative(int toIndex, NodeChain chain, ComponentTree tree)
    {
        if (chain == null)
        {
            return 0.0;
        }
        double cost;
        double cheapest = -1.0;
        for (int index = 0; index < Routes.Count; index++)
        {
            if (Routes[index].ToIndex == toIndex)
            {
                continue;
            }
            bool valid = true;
            cost = ChainCost(Routes[index], chain, tree, ref valid);
            if (valid)
            {
                if (cheapest < 0.0)
                {
                    cheapest = cost;
                }
                else
                {
                    cheapest = System.Math.Min(cheapest, cost);
                }
            }
        }
        return cheapest;
    }

    /// <summary>
    /// Runs a fingerprinter over the route's trail with the evaluator's nodes and depth limit. The
    /// number of blocks collected in the list becomes the trail's Cost.
    /// </summary>
    public void AssignRoute(ItemEvaluator evaluator, SolutionCandidate route)
    {
        TreeFingerprinter fingerprinter = new TreeFingerprinter();
        List<GridOffset> blocks = new List<GridOffset>();
        fingerprinter.SetOwner(evaluator);
        fingerprinter.Items = route.Trail;
        fingerprinter.Nodes = evaluator.GetEvaluator().Items;
        fingerprinter.SetBlocks(blocks);
        fingerprinter.minRun = evaluator.GetEvaluator().GetDepthLimit();
        fingerprinter.Prepare(route.FromIndex, true);
        route.Trail.Cost = blocks.Count;
    }

    /// <summary>
    /// Recomputes every route's costs first, so FindCheapestAlternative reads current averages. A
    /// trail item is dropped when its cheapest valid alternative is below this route's remainder
    /// for it: 4.0 against 5.5 gives -1.5, so the item goes. Items with no alternative (-1) stay,
    /// and Cost is recomputed at the end.
    /// </summary>
    public void RerouteAll(SolutionCandidate route, ItemEvaluator evaluator)
    {
        RecomputeAllCosts(evaluator.GetEvaluator().GetNodeStore());
        DoubleSortableList costs = new DoubleSortableList();
        costs.SetCount(route.Trail.GetCount());
        for (int index = 0; index < route.Trail.GetCount(); index++)
        {
            costs[index] = FindCheapestAlternative(route.ToIndex, route.Trail[index], evaluator.GetEvaluator().GetNodeStore());
            if (costs[index] >= 0.0)
            {
                costs[index] -= route.GetRemainder(index);
                if (costs[index] < 0.0)
                {
                    // Items are nulled inside the loop and removed after it, so the indexes used
                    // for costs and remainders stay aligned with the trail.
                    route.Trail[index] = null;
                }
            }
        }
        route.Trail.RemoveNulls();
        AssignRoute(evaluator, route);
    }

    /// <summary>
    /// With byWeights, returns the smallest last weight among the trails, starting from 1.0 so the
    /// result never exceeds 1. Otherwise it returns TotalLength divided by TotalWeight.
    /// </summary>
    private static double GetEfficiency(RouteCollection routes, bool byWeights)
    {
        double weight;
        double result = 0.0;
        if (byWeights)
        {
            result = 1.0;
            CutSequence trail;
            foreach (SolutionCandidate route in routes.Routes)
            {
                trail = route.Trail;
                weight = trail.GetWeights()[trail.GetCount() - 1];
                if (weight < result)
                {
                    result = weight;
                }
            }
        }
        else
        {
            result = routes.TotalLength() / routes.TotalWeight();
        }
        return result;
    }

    private static bool HasFlaggedRoute(RouteCollection routes)
    {
        foreach (SolutionCandidate route in routes.Routes)
        {
            if (route.Trail.HasFlaggedItem())
            {
                return true;
            }
        }
        return false;
    }

    private static double SumMaxExtentInverse(RouteCollection routes)
    {
        double total = 0.0;
        foreach (SolutionCandidate route in routes.Routes)
        {
            total += SolutionCandidate.GetMaxExtentInverse(route);
        }
        return total;
    }

    private static double SumNodeCount(RouteCollection routes)
    {
        double total = 0.0;
        foreach (SolutionCandidate route in routes.Routes)
        {
            total += SolutionCandidate.GetNodeCount(route);
        }
        return total;
    }

    /// <summary>
    /// Rejects null or empty collections, and also those below minimum when requireMinimum is set.
    /// </summary>
    private static bool IsAcceptable(RouteCollection routes, int minimum, bool requireMinimum)
    {
        if (routes == null || routes.TotalCount() == 0)
        {
            return false;
        }
        if (requireMinimum && routes.TotalCount() < minimum)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the acceptable collection when only one is acceptable, and null when neither is.
    /// Between two acceptable ones, a flagged route wins, with first checked before second. Then,
    /// without requireMinimum, the larger TotalCount wins, so counts 10 and 12 return second. Then,
    /// with preferFewerSegments, the smaller TotalSegments wins. Otherwise the lower score wins,
    /// moving to the next tier only while scores are almost equal: length-to-weight ratio, smallest
    /// last weight, summed inverse maximum extent, summed node count, and total segments. A final
    /// exact tie returns second.
    /// </summary>
    public static RouteCollection ChooseBetter(RouteCollection first, RouteCollection second, int minimum, bool requireMinimum, bool preferFewerSegments, bool option)
    {
        if (first == null && second == null)
        {
            return null;
        }
        if (!IsAcceptable(first, minimum, requireMinimum))
        {
            if (!IsAcceptable(second, minimum, requireMinimum))
            {
                return null;
            }
            return second;
        }
        if (!IsAcceptable(second, minimum, requireMinimum))
        {
            if (!IsAcceptable(first, minimum, requireMinimum))
            {
                return null;
            }
            return first;
        }
        if (HasFlaggedRoute(first))
        {
            return first;
        }
        if (HasFlaggedRoute(second))
        {
            return second;
        }
        if (requireMinimum)
        {
            if (first.TotalCount() < minimum && second.TotalCount() < minimum)
            {
                return null;
            }
            if (first.TotalCount() < minimum)
            {
                return second;
            }
            if (second.TotalCount() < minimum)
            {
                return first;
            }
        }
        else if (first.TotalCount() != second.TotalCount())
        {
            if (first.TotalCount() <= second.TotalCount())
            {
                return second;
            }
            return first;
        }
        if (preferFewerSegments)
        {
            if (first.TotalSegments() < second.TotalSegments())
            {
                return first;
            }
            if (first.TotalSegments() > second.TotalSegments())
            {
                return second;
            }
        }
        double firstScore = GetEfficiency(first, byWeights: false);
        double secondScore = GetEfficiency(second, byWeights: false);
        if (MathTools.AlmostEquals(firstScore, secondScore))
        {
            firstScore = GetEfficiency(first, byWeights: true);
            secondScore = GetEfficiency(second, byWeights: true);
            if (MathTools.AlmostEquals(firstScore, secondScore))
            {
                firstScore = SumMaxExtentInverse(first);
                secondScore = SumMaxExtentInverse(second);
                if (MathTools.AlmostEquals(firstScore, secondScore))
                {
                    firstScore = SumNodeCount(first);
                    secondScore = SumNodeCount(second);
                    if (MathTools.AlmostEquals(firstScore, secondScore))
                    {
                        firstScore = first.TotalSegments();
                        secondScore = second.TotalSegments();
                    }
                }
            }
        }
        if (firstScore < secondScore)
        {
            return first;
        }
        return second;
    }

    /// <summary>
    /// Folds the routes pairwise starting from null, so an empty collection returns null.
    /// </summary>
    public SolutionCandidate SelectBest(int minimum, bool requireMinimum, bool preferFewerSegments, bool option)
    {
        SolutionCandidate best = null;
        foreach (SolutionCandidate route in Routes)
        {
            best = SolutionCandidate.SelectBetter(best, route, minimum, requireMinimum, preferFewerSegments, option);
        }
        return best;
    }

    public void Clear()
    {
        Routes.Clear();
    }

    public SolutionCandidate this[int index]
    {
        get
        {
            return Routes[index];
        }
    }
}
