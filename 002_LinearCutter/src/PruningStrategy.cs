/*
 * Runs passes that fill a shared plan key by key, each pass starting from its own fill-ratio
 * threshold that is lowered step by step. PrepareTasks queues eight passes from 0.99 down to 0
 * when there is more than one key, or a single pass at 0. A pass renders by running the fill under
 * up to three key orders, saving the target's state when it is satisfied and restoring it at the
 * end. For each key, TryPlaceKey solves a subset, and CutBelowRatio then drops slots below the
 * current threshold before rows are copied to the target.
 */
using System;
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class PruningStrategy : BatchRunnerBase {
	public PruningStrategy() {
	}
#region init & done
	protected override void PrepareTasks() {
		tasks.Clear();
		if(Context.GetKeys().GetCount() > 1) {
			tasks.Add(new ThresholdPass(Context, 0.99, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.97, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.95, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.92, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.9, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.5, GetState()));
			tasks.Add(new ThresholdPass(Context, 0.2, GetState()));
			tasks.Add(new ThresholdPass(Context, 0, GetState()));
		} else {
			tasks.Add(new ThresholdPass(Context, 0, GetState()));
		}
	}// end protected override void PrepareTasks() 
#endregion
	
	private sealed class ThresholdPass : BackgroundRenderer {
		private double flow;
		
		// переменные которые используются при расчетах,
		// вынес в поля для оптимизации
		private SearchSolver solver = new SearchSolver();
		private IndexCollection order = new IndexCollection();
		private IndexCollection subset = new IndexCollection();
		
		public ThresholdPass(SortedPlan a, double flow, Options options) : base(a) {
			this.flow = flow;
			order.SetCount(GetTarget().GetKeys().GetCount());
			SetState(options);
		}
		
		private bool TryPlaceKey(int index) {
			int key = GetTarget().GetKeys()[index];
			// remaining is how many more of this key are still needed; a key already fully used is
			// skipped.
			int remaining = GetTarget().GetCounts2()[index] - GetTarget().GetUsed()[index];
			if (remaining == 0) {
				return false;
			}
			subset.SetCount(0);
			source = GetTarget().Subset(key, subset);
			if (source.GetFreeCount() == 0) {
				return false;
			}
			// The search state's permutation is swapped for the subset while the solver runs and
			// put back after it.
			IndexCollection saved = null;
			if (source.GetSearchState() != null) {
				saved = source.GetSearchState().GetPermutation();
				source.GetSearchState().SetPermutation(subset);
				source.GetSearchState().RightSlots = source.GetOwners();
				source.GetSearchState().ItemCount = key;
			}
			solver.State = source;
			solver.SetState(GetState());
			solver.Run();
			// When TryUpdate returns true the key is abandoned and false is returned, so no rows
			// are copied.
			if (TryUpdate()) {
				return false;
			}
			if (source.GetSearchState() != null) {
				source.GetSearchState().SetPermutation(saved);
				source.GetSearchState().RightSlots = null;
			}
			source.ReindexWith(null);
			// Slots beyond what is still needed are dropped from the end: 5 slots with 3 remaining
			// removes 2.
			if (source.GetSlotCount() > remaining) {
				source.RemoveLastSlots(source.GetSlotCount() - remaining);
			}
			return true;
		}
		
		private void CutBelowRatio(double threshold) {
			for (int i = 0; i < source.GetCounts().GetCount(); i++) {
				// The first slot under the threshold is cut together with every later slot: counts
				// 95, 90 and 40 with capacity 100 and threshold 0.5 keep the first two.
				double ratio = (double)source.GetCounts()[i] / (double)source.GetCapacity();
				if (ratio < threshold) {
					source.RemoveLastSlots(source.GetSlotCount() - i);
					return;
				}
			}
		}
		
		private void TryLins(double flow) {
			for (int i = 0; i < order.GetCount(); i++) {
				if (TryPlaceKey(order[i])) {
					CutBelowRatio(flow);
					if (source.GetSlotCount() > 0) {
						CopyRowsToTarget();
					}
				}
			}
		}
		
		private void RunOptimization() {
			double flow = this.flow;
			GetTarget().ClearAll();
			// The loop ends when the target has no free room or enough slots, when TryUpdate asks
			// to stop, or when the threshold decays below 0.1.
			while (GetTarget().GetFreeCount() > 0 && (GetTarget().GetSlotCount() < GetTarget().GetUsedCount())) {
				if(TryUpdate()) {
					return;
				}
				TryLins(flow);
				// Each round lowers the threshold by 3 percent: from 0.99 the loop runs at most 76
				// rounds, from 0.2 at most 23, and from 0 it stops after one.
				flow *= 0.97;
				if (flow < 0.1) {
					break;
				}
			}// while
			if (GetTarget().IsSatisfied()) {
				GetTarget().SaveState();
			}
		}
		
		protected override void Render() {
			
			// The same key list is tried under Sort(false), then Sort(true), then a random
			// shuffle; the second needs more than one key and the shuffle more than two.
			order.ResetToIdentity(order.GetCount());
			order.Sort(false);
			RunOptimization();
			
			if (GetTarget().GetKeys().GetCount()>1) {
				order.Sort(true);
				RunOptimization();
				
				if (order.GetCount()>2) {
					SequenceGenerator generator = new SequenceGenerator();
					for(int i=1;i<order.GetCount();i++) {
						order.Swap(0, generator.Next(1, order.GetCount()-1));
					}
					RunOptimization();
				}
			}
			
			// The state saved by SaveState during the runs is put back on the target once all
			// orders are done.
			GetTarget().RestoreState();
		}// Render
				
	}// private sealed class ThresholdPass : BackgroundRenderer
}
