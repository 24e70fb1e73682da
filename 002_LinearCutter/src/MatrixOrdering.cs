/*
 * Picks a subset solver by weight count and, when rows carry a true/false flag, solves the two
 * flag groups one after the other against one shared capacity. ApplyMask loads one group's weights
 * and renumbered graph into the solver. ReorderMatrix solves each group and merges the picks into
 * one selection indexed by original row. It then puts back the solver's full weights, capacity and
 * graph.
 */
using System.Collections;

/// <remarks>
/// Размещение
/// </remarks>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class MatrixOrdering
{
	public MatrixOrdering()
	{
	}
	
	public static SearchSolverBase CreateSolver(IndexCollection weights, int x, bool greedySearch)
	{
		SearchSolverBase result;
		// MeetInMiddleSolver is chosen only for at most 24 weights with greedySearch true; 25
		// weights, or greedySearch false, give GreedySubsetSearch.
		if((weights.GetCount()<=24 && greedySearch!=false)) {
			result = new MeetInMiddleSolver();
		} else {
			result = new GreedySubsetSearch();
		}
		result.SetWeights(weights);
		result.SetCapacity(x);
		return result;
	}
	
	/// <summary>
	/// types - битовое поле на каждую строку, собираются строки, флаг которых равен type
	/// </summary>
	private static void ApplyMask(SearchSolverBase solver, BitArray types, bool type, IndexCollection indexes, IndexCollection weights, ReachabilityGraph graph) {
		indexes.SetCount(0);
		// positions maps an original row index to its slot within the group, so graph edges can be
		// renumbered; only flagged rows get an entry.
		IndexCollection positions = new IndexCollection();
		positions.SetCount(weights.GetCount());
		
		int i;
		for(i=0;i<types.Length;i++) {
			if(types[i]==type) {
				positions[i] = indexes.GetCount();
				indexes.Add(i);
			}
		}
		
		solver.GetWeights().SetCount(indexes.GetCount());
		for(i=0;i<indexes.GetCount();i++) {
			int index = indexes[i];
			solver.GetWeights()[i] = weights[index];
		}
		
		if(solver.Listener != null) {
			solver.Listener = new ReachabilityGraph();
			solver.Listener.Initialize(indexes.GetCount());
			for(i=0;i<graph.GetNodeCount();i++) {
				if(types[i]==type) {
					int target = graph.GetFirstTarget(i);
					// Only each row's first target is used, and only when it points to a later row
					// of the same group, so a pair linked from both ends is added once.
					if(target != -1 && target > i && types[target]==type) {
						solver.Listener.AddUndirectedEdge(positions[i], positions[target]);
					}
				}
			}
		}
	}// ApplyMask
	
	// флаги указывают какие строки включенные или нет
	public static void ReorderMatrix(SearchSolverBase solver, BitArray types)
	{
		// The split runs only for a mask as long as the weight list that MathTools.AllBitsEqual
		// does not report as uniform; otherwise the whole set is solved once.
		if(types != null && types.Length == solver.GetWeights().GetCount() && !MathTools.AllBitsEqual(types)) {
			int i;
			int capacity = solver.GetCapacity();
			BitArray selection = new BitArray(solver.GetWeights().GetCount(), false);
			IndexCollection indexes = new IndexCollection();
			indexes.EnsureCapacity(solver.GetWeights().GetCount());
			IndexCollection weights = solver.GetWeights();
			solver.SetWeights(new IndexCollection());
			solver.GetWeights().EnsureCapacity(weights.GetCount());
			ReachabilityGraph graph = solver.Listener;
			
			ApplyMask(solver, types, true, indexes, weights, graph);
			solver.Solve();
			int firstBest = solver.GetBestValue();
			for(i=0;i<indexes.GetCount();i++) {
				selection[indexes[i]] = solver[i];
			}
			
			// The second group gets what the first left: capacity 100 and a first best of 60 leave
			// 40, and a second best of 35 is stored below as a combined 95.
			solver.SetCapacity(solver.GetCapacity() - solver.GetBestValue());
			ApplyMask(solver, types, false, indexes, weights, graph);
			solver.Solve();
			for(i=0;i<indexes.GetCount();i++) {
				selection[indexes[i]] = solver[i];
			}
			
			solver.SetBestValue(solver.GetBestValue() + firstBest);
			solver.SetCapacity(capacity);
			// Putting back weights, capacity and graph leaves the solver as before, except for the
			// merged selection and best value.
			solver.SetWeights(weights);
			solver.Listener = graph;
			solver.SetSelection(selection);
			return;
		}
		solver.Solve();
	}
	
}// end of class MatrixOrdering
