/*
 * Fills the remaining capacity in rounds. Each round collects the selectable items that fit and
 * hands their weights and values to the branch-and-bound solver with that capacity. The items it
 * picks are added to the selection unless a chosen partner outvalues them. The loop stops when a
 * round leaves the capacity unchanged or it reaches zero.
 */
using System.Collections;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ReductionScanner : ConstrainedSearchBase
{
	public ReductionScanner()
	{
	}

	/// <summary>
	/// Fills three parallel lists, so solver item i maps back to candidateIndices[i]. Each
	/// candidate is marked in Listener until ReduceStep unmarks it after solving.
	/// </summary>
	private void CollectCandidates(int i_expected)
	{
		this.candidateWeights.SetCount(0);
		this.candidateValues.SetCount(0);
		this.candidateIndices.SetCount(0);
		for (int i = 0; i < this.GetItemCount(); i++)
		{
			if (this.CanSelect(i) && this.weights[i] <= i_expected)
			{
				this.candidateWeights.Add(this.weights[i]);
				this.candidateValues.Add(this.values[i]);
				this.candidateIndices.Add(i);
				this.Listener.Mark(i);
			}
		}
	}

	/// <summary>
	/// Accepts n when it has no first target, when that target was not chosen this round, or when
	/// n's value is at least the target's.
	/// </summary>
	private bool IsBetterThanPartner(int n)
	{
		int num = this.Listener.GetFirstTarget(n);
		return num == -1 || !this.chosen[num] || this.values[n] >= this.values[num];
	}

	private void SelectItems(IndexCollection items)
	{
		for (int i = 0; i < items.GetCount(); i++)
		{
			int num = items[i];
			if (this.IsBetterThanPartner(num) && this.CanSelect(num))
			{
				this.selectedWeight += this.weights[num];
				this.resultBound += this.values[num];
				this.selection[num] = true;
				this.Listener.Mark(num);
			}
		}
	}

	private int ReduceStep(int i_expected)
	{
		this.CollectCandidates(i_expected);
		if (this.candidateWeights.GetCount() == 0)
		{
			// Returning the capacity unchanged ends the loop in RunSearch.
			return i_expected;
		}
		this.solver.SetWeights(this.candidateWeights);
		this.solver.SetValues(this.candidateValues);
		this.solver.SetCapacity(i_expected);
		this.solver.Solve();
		this.picked.SetCount(0);
		// Cleared every round, so the partner check only compares against this round's picks.
		this.chosen.SetAll(false);
		for (int i = 0; i < this.solver.GetItemCount(); i++)
		{
			int num = this.candidateIndices[i];
			this.Listener.Unmark(num);
			if (this.solver[i])
			{
				this.picked.Add(num);
				this.chosen[num] = true;
			}
		}
		int weightBefore = this.selectedWeight;
		this.SelectItems(this.picked);
		// Only weight actually added by SelectItems is subtracted. With capacity 10 and accepted
		// weights 3 and 4, the result is 3.
		return i_expected - (this.selectedWeight - weightBefore);
	}

	protected override void RunSearch()
	{
		this.chosen = new BitArray(this.GetItemCount(), false);
		int j = 0;
		// j holds the previous capacity, so the loop exits on no progress or when the capacity
		// reaches 0.
		for (int i = this.GetCapacity(); i != j && i > 0; )
		{
			j = i;
			i = this.ReduceStep(i);
		}
	}

	private BitArray chosen;

	private BranchBoundSolver solver = new BranchBoundSolver();

	private IndexCollection candidateWeights = new IndexCollection();

	private IndexCollection candidateValues = new IndexCollection();

	private IndexCollection candidateIndices = new IndexCollection();

	private IndexCollection picked = new IndexCollection();
}
