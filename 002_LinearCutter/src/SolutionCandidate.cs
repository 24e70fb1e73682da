/*
 * SolutionCandidate pairs a CutSequence trail with a Scale factor and ranks candidates. Trail
 * weights are read against index 0 as the reference: pruning cuts the trail at the first weight
 * falling below a share of weights[0]. After pruning, Rebuild sets the trail's Cost to the number
 * of blocks a TreeFingerprinter produces. SelectBetter compares two candidates through an ordered
 * series of tie-breaks, several of which walk the node chains and trees of the trail's last entry.
 * RecomputeCosts fills CostTable from the internal nodes of every trail entry.
 */
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SolutionCandidate
{
	public int FromIndex;
	public int ToIndex;
	public CutSequence Trail;
	public double Scale;
	public CostTable CostTable = new CostTable();

	public SolutionCandidate(int latheId, int matId, CutSequence toolChain, double costPerMmCurtailed)
	{
		FromIndex = latheId;
		ToIndex = matId;
		Trail = toolChain;
		Scale = costPerMmCurtailed;
	}

	public SolutionCandidate Copy()
	{
		return new SolutionCandidate(FromIndex, ToIndex, Trail.Slice(), Scale);
	}

	/// <summary>
	/// With weights[0] 0.9 and mod_tol 0.1 the threshold is 0.81, and the trail is cut at the first
	/// weight below it.
	/// </summary>
	public void PruneWorst(double mod_tol)
	{
		double num = Trail.GetWeights()[0] * (1.0 - mod_tol);
		for (int cni = 0; cni < Trail.GetCount(); cni++)
		{
			if (Trail.GetWeights()[cni] < num)
			{
				Trail.Resize(cni);
				break;
			}
		}
	}

	/// <summary>
	/// The fingerprinter fills the list passed to SetBlocks during Prepare, and the resulting block
	/// count becomes the trail's Cost.
	/// </summary>
	public void Rebuild(ItemEvaluator p, CutSequence t)
	{
		TreeFingerprinter fingerprinter = new TreeFingerprinter();
		List<GridOffset> list = new List<GridOffset>();
		fingerprinter.SetOwner(p);
		fingerprinter.Items = t;
		fingerprinter.Nodes = p.GetEvaluator().Items;
		fingerprinter.SetBlocks(list);
		fingerprinter.minRun = p.GetEvaluator().GetDepthLimit();
		fingerprinter.Prepare(0, true);
		t.Cost = list.Count;
	}

	public void KeepFraction(ItemEvaluator p, double mod_tol)
	{
		// Keeps the first floor(count × mod_tol) entries, at least one. For example, 7 entries
		// with 0.5 keep 3.
		int num = (int)System.Math.Floor((double)Trail.GetCount() * mod_tol);
		if (num < 1)
		{
			num = 1;
		}

		Trail.Resize(num);
		Rebuild(p, Trail);
	}

	/// <summary>
	/// Same cut as PruneWorst but starts at index 1, and rebuilds the Cost only when a cut happens.
	/// </summary>
	public void RemoveWeakest(ItemEvaluator p, double mod_tol)
	{
		double num = Trail.GetWeights()[0] * (1.0 - mod_tol);
		for (int cni = 1; cni < Trail.GetCount(); cni++)
		{
			if (Trail.GetWeights()[cni] < num)
			{
				Trail.Resize(cni);
				Rebuild(p, Trail);
				break;
			}
		}
	}

	public double GetWeight()
	{
		return Scale * (double)Trail.GetCount();
	}

	public double GetScaledValue(int cni)
	{
		return Scale * Trail.GetWeights()[cni];
	}

	public double GetTotalValue()
	{
		double num = 0.0;
		for (int i = 0; i < Trail.GetWeights().GetCount(); i++)
		{
			num += GetScaledValue(i);
		}

		return num;
	}

	public double GetTrimmedMean(double percentageOfTool)
	{
		double num = 0.0;
		// Averages the first floor(n × percentageOfTool) weights, at least one. For example, 10
		// weights with 0.618 average the first 6. With no weights the result is 0.
		int num2 = (int)System.Math.Floor((double)Trail.GetWeights().GetCount() * percentageOfTool);
		if (num2 < 1)
		{
			num2 = 1;
		}

		for (int i = 0; i < num2 && i < Trail.GetWeights().GetCount(); i++)
		{
			num += Trail.GetWeights()[i];
		}

		return num / (double)num2;
	}

	public double GetTrimmedMean()
	{
		return GetTrimmedMean(0.618);
	}

	/// <summary>
	/// The part of the weight left over, one minus the trail weight, scaled. RecomputeCosts charges
	/// this to each internal node of that entry.
	/// </summary>
	public double GetRemainder(int cni)
	{
		return Scale * (1.0 - Trail.GetWeights()[cni]);
	}

	/// <summary>
	/// Only internal nodes get a cost, keyed by their end and start values. Terminal nodes stop the
	/// recursion.
	/// </summary>
	private void AddTreeCosts(TreeNode node, double toolCostPerMmCurtailed, ComponentTree tei)
	{
		if (node == null || node.IsTerminal())
		{
			return;
		}

		long key = CostTable.MakeKey(tei.ComputeEndValue(node), tei.ComputeStartValue(node));
		CostTable.Add(key, toolCostPerMmCurtailed);
		AddTreeCosts(node.GetRight(), toolCostPerMmCurtailed, tei);
		AddTreeCosts(node.GetLeft(), toolCostPerMmCurtailed, tei);
	}

	/// <summary>
	/// Walks the branch before the next region, covering the whole chain depth-first.
	/// </summary>
	private void AddChainCosts(NodeChain avtRegion, double toolCostPerMmCurtailed, ComponentTree tei)
	{
		if (avtRegion != null)
		{
			AddTreeCosts(avtRegion.Root, toolCostPerMmCurtailed, tei);
			AddChainCosts(avtRegion.GetBranch(), toolCostPerMmCurtailed, tei);
			AddChainCosts(avtRegion.GetNext(), toolCostPerMmCurtailed, tei);
		}
	}

	public void RecomputeCosts(ComponentTree tei)
	{
		CostTable.Reset();
		for (int cni = 0; cni < Trail.GetCount(); cni++)
		{
			AddChainCosts(Trail[cni], GetRemainder(cni), tei);
		}
	}

	private static double GetRatio(SolutionCandidate ptgi1, bool dtol)
	{
		double result = 0.0;
		if (dtol)
		{
			CutSequence sequence = ptgi1.Trail;
			result = sequence.GetWeights()[sequence.GetCount() - 1];
		}
		else
		{
			// Scale cancels out, so this is count divided by the sum of weights. Weights 0.8 and
			// 0.6 give 2 / 1.4 ≈ 1.43.
			result = ptgi1.GetWeight() / ptgi1.GetTotalValue();
		}

		return result;
	}

	private static void FindMinAspect(TreeNode node, ref double mini)
	{
		if (node == null)
		{
			return;
		}

		if (node.IsTerminal())
		{
			DualValueNode valueNode = (DualValueNode)node;
			// The smaller of the two values divided by the larger. For example, 200 and 800 give
			// 0.25, whose inverse is 4.
			double num = ((valueNode.GetValue2() > valueNode.GetStoredValue()) ? ((double)valueNode.GetStoredValue() / (double)valueNode.GetValue2()) : ((double)valueNode.GetValue2() / (double)valueNode.GetStoredValue()));
			if (num < mini)
			{
				mini = num;
			}
		}

		FindMinAspect(node.GetRight(), ref mini);
		FindMinAspect(node.GetLeft(), ref mini);
	}

	private static void FindMinAspectInChain(NodeChain avtRegion, ref double mini)
	{
		if (avtRegion != null)
		{
			FindMinAspect(avtRegion.Root, ref mini);
			FindMinAspectInChain(avtRegion.GetBranch(), ref mini);
			FindMinAspectInChain(avtRegion.GetNext(), ref mini);
		}
	}

	public static double GetMinAspectInverse(SolutionCandidate ptgi1)
	{
		// Starting high means a chain with no terminal nodes yields 1e-10.
		double mini = 10000000000.0;
		CutSequence sequence = ptgi1.Trail;
		FindMinAspectInChain(sequence[sequence.GetCount() - 1], ref mini);
		return 1.0 / mini;
	}

	private static void FindMaxExtent(TreeNode node, ref double maxi)
	{
		if (node == null)
		{
			return;
		}

		if (node.IsTerminal())
		{
			DualValueNode valueNode = (DualValueNode)node;
			// Only locked terminal nodes count toward the largest area. With none,
			// GetMaxExtentInverse returns 1e10.
			if (valueNode.IsLocked && valueNode.ComputeArea() > maxi)
			{
				maxi = valueNode.ComputeArea();
			}
		}

		FindMaxExtent(node.GetRight(), ref maxi);
		FindMaxExtent(node.GetLeft(), ref maxi);
	}

	private static void FindMaxExtentInChain(NodeChain avtRegion, ref double maxi)
	{
		if (avtRegion != null)
		{
			FindMaxExtent(avtRegion.Root, ref maxi);
			FindMaxExtentInChain(avtRegion.GetBranch(), ref maxi);
			FindMaxExtentInChain(avtRegion.GetNext(), ref maxi);
		}
	}

	public static double GetMaxExtentInverse(SolutionCandidate ptgi1)
	{
		double maxi = 0.0;
		CutSequence sequence = ptgi1.Trail;
		FindMaxExtentInChain(sequence[sequence.GetCount() - 1], ref maxi);
		if (maxi > 0.0)
		{
			return 1.0 / maxi;
		}

		return 10000000000.0;
	}

	private static void CountLeaves(TreeNode node, ref double noOfMatSegments)
	{
		if (node == null)
		{
			return;
		}

		if (node.IsTerminal())
		{
			noOfMatSegments += 1.0;
		}

		CountLeaves(node.GetRight(), ref noOfMatSegments);
		CountLeaves(node.GetLeft(), ref noOfMatSegments);
	}

	private static void CountLeavesInChain(NodeChain avtRegion, ref double noOfMatSegments)
	{
		if (avtRegion != null)
		{
			CountLeaves(avtRegion.Root, ref noOfMatSegments);
			CountLeavesInChain(avtRegion.GetBranch(), ref noOfMatSegments);
			CountLeavesInChain(avtRegion.GetNext(), ref noOfMatSegments);
		}
	}

	public static double GetNodeCount(SolutionCandidate ptgi1)
	{
		double noOfMatSegments = 0.0;
		CutSequence sequence = ptgi1.Trail;
		CountLeavesInChain(sequence[sequence.GetCount() - 1], ref noOfMatSegments);
		return noOfMatSegments;
	}

	/// <summary>
	/// Lower score wins, and a final tie returns bestPtgi. The order is: empty trails lose, then a
	/// flagged item wins, then the item-size rule, then Cost when minToolTypeNumOn is set. After
	/// that come the count-to-weight ratio, then the last weight, and then either the max extent
	/// and leaf count or the leaf count and min aspect.
	/// </summary>
	public static SolutionCandidate SelectBetter(SolutionCandidate ptgi1, SolutionCandidate bestPtgi, int noOfToolsUsedPreSelector, bool minToolUtilOn, bool minToolTypeNumOn, bool minMatUtilOn)
	{
		if (ptgi1 == null && bestPtgi == null)
		{
			return null;
		}

		if (ptgi1 == null || ptgi1.Trail.SumItemSizes() == 0)
		{
			return bestPtgi;
		}

		if (bestPtgi == null || bestPtgi.Trail.SumItemSizes() == 0)
		{
			return ptgi1;
		}

		if (ptgi1.Trail.HasFlaggedItem())
		{
			return ptgi1;
		}

		if (bestPtgi.Trail.HasFlaggedItem())
		{
			return bestPtgi;
		}

		if (minToolUtilOn)
		{
			// Under this rule a trail below the preselected size loses, and when both are below it
			// no candidate is returned.
			if (ptgi1.Trail.SumItemSizes() < noOfToolsUsedPreSelector && bestPtgi.Trail.SumItemSizes() < noOfToolsUsedPreSelector)
			{
				return null;
			}

			if (ptgi1.Trail.SumItemSizes() < noOfToolsUsedPreSelector)
			{
				return bestPtgi;
			}

			if (bestPtgi.Trail.SumItemSizes() < noOfToolsUsedPreSelector)
			{
				return ptgi1;
			}
		}
		else
		{
			// Without the rule, a trail exactly at the preselected size beats one below it. Other
			// combinations fall through to the later tests.
			if (ptgi1.Trail.SumItemSizes() == noOfToolsUsedPreSelector && bestPtgi.Trail.SumItemSizes() < noOfToolsUsedPreSelector)
			{
				return ptgi1;
			}

			if (ptgi1.Trail.SumItemSizes() < noOfToolsUsedPreSelector && bestPtgi.Trail.SumItemSizes() == noOfToolsUsedPreSelector)
			{
				return bestPtgi;
			}
		}

		if (minToolTypeNumOn)
		{
			if (ptgi1.Trail.Cost < bestPtgi.Trail.Cost)
			{
				return ptgi1;
			}

			if (ptgi1.Trail.Cost > bestPtgi.Trail.Cost)
			{
				return bestPtgi;
			}
		}

		double num = GetRatio(ptgi1, dtol: false);
		double num2 = GetRatio(bestPtgi, dtol: false);
		if (MathTools.AlmostEquals(num, num2))
		{
			num = GetRatio(ptgi1, dtol: true);
			num2 = GetRatio(bestPtgi, dtol: true);
			if (MathTools.AlmostEquals(num, num2))
			{
				if (minMatUtilOn)
				{
					num = GetMaxExtentInverse(ptgi1);
					num2 = GetMaxExtentInverse(bestPtgi);
					if (MathTools.AlmostEquals(num, num2))
					{
						num = GetNodeCount(ptgi1);
						num2 = GetNodeCount(bestPtgi);
					}
				}
				else
				{
					num = GetNodeCount(ptgi1);
					num2 = GetNodeCount(bestPtgi);
					if (MathTools.AlmostEquals(num, num2))
					{
						num = GetMinAspectInverse(ptgi1);
						num2 = GetMinAspectInverse(bestPtgi);
					}
				}
			}
		}

		if (num < num2)
		{
			return ptgi1;
		}

		return bestPtgi;
	}
}
