/*
 * Runs Execute once and records its wall-clock time in milliseconds, after setting ThreadCount to
 * the processor count.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class TimedAlgorithm : ThrottledUpdater
{
	protected TimedAlgorithm()
	{
	}

	private void UpdateThreadCount()
	{
		this.ThreadCount = Environment.ProcessorCount;
	}

	public void RunTimed()
	{
		this.UpdateThreadCount();
		this.elapsedMilliseconds = 0;
		this.startTicks = DateTime.Now.Ticks;
		this.Execute();
		this.startTicks = DateTime.Now.Ticks - this.startTicks;
		// Ticks are 100 ns units, so dividing by 10000 gives milliseconds: 25,000,000 ticks is
		// 2500 ms. startTicks is reused to hold the elapsed ticks.
		this.elapsedMilliseconds = (int)(this.startTicks / 10000);
	}

	public int GetElapsedMilliseconds()
	{
		return this.elapsedMilliseconds;
	}

	protected abstract void Execute();

	public SortedPlan Context;

	protected int ThreadCount = 1;

	private int elapsedMilliseconds;

	private long startTicks;
}
