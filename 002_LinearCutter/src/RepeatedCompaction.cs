/*
 * Alternates Compactor and Expander on the shared Host while free entries remain. It gives up
 * after 10 consecutive Compactor runs that produce no results. peak records the best sum of
 * cumulative Compactor results and the Expander's margin over the slot count. At the end it runs
 * the path resolver once and keeps its outcome only if the slot count did not grow.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class RepeatedCompaction : SearchBase2
{
	public RepeatedCompaction()
	{
	}

	public int GetPeak()
	{
		return this.peak;
	}

	public bool IsFinished()
	{
		return this.finished;
	}

	/// <summary>
	/// Saves the version before running the resolver. If the slot count increases, Host is rolled
	/// back to that version and finished stays false.
	/// </summary>
	private void TryResolve()
	{
		if (this.Host.GetFreeCount() == 0)
		{
			return;
		}
		int num = this.Host.GetVersionNumber();
		this.Host.IncrementVersion();
		int num2 = this.Host.GetSlotCount();
		this.resolver.State = this.Host;
		this.resolver.SetState(this.GetState());
		this.resolver.Run();
		if (num2 < this.Host.GetSlotCount())
		{
			this.Host.RollbackTo(num);
			return;
		}
		this.finished = true;
	}

	protected override void OnExecute()
	{
		this.Compactor.Host = this.Host;
		this.Compactor.SetState(this.GetState());
		this.Expander.Host = this.Host;
		this.peak = 0;
		this.finished = false;
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		// num3 counts consecutive Compactor runs without results, and any result resets it to
		// zero.
		while (this.Host.GetFreeCount() > 0 && num3 < 10)
		{
			this.Compactor.Execute();
			num2 += this.Compactor.GetResultCount();
			if (this.Compactor.GetResultCount() == 0)
			{
				num3++;
			}
			else
			{
				num3 = 0;
			}
			if (this.Host.GetFreeCount() > 0)
			{
				this.Expander.Execute();
				// num is how far the Expander's result exceeds the current slot count. It is 0
				// when nothing is left free.
				num = this.Expander.GetResult() - this.Host.GetSlotCount();
				this.Host.BlockSlot(this.Host.GetLastFree());
			}
			else
			{
				num = 0;
			}
			this.peak = Math.Max(this.peak, num2 + num);
		}
		this.Host.RefreshFreeList();
		this.TryResolve();
	}

	private int peak;

	private bool finished;

	public PartitionSolver2 Compactor;

	public BoundCalculator Expander;

	private PathResolver resolver = new PathResolver();
}
