using System;

/// <summary>
/// State shared by a ThrottledUpdater and every solver it hands it to (GetState/SetState):
/// the progress callback, the abort flag the solver loops poll and the time of the last callback.
/// It is also the lock under which the callback is invoked, since several solver threads share it.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class Options
{
	// Shortest time between two callbacks, in ticks (100 ms)
	private const long Interval = 100L * TimeSpan.TicksPerMillisecond;

	public CommonLib.OnCalcState Callback;

	public bool Aborted;

	public long LastTick;

	public Options()
	{
	}

	/// <summary>
	/// Whether the callback is due again at the given time
	/// </summary>
	public bool IsDue(long now)
	{
		// The callback is due from exactly 100 ms on. With LastTick 5,000,000, a call at 5,999,999
		// is not due and one at 6,000,000 is.
		return now - LastTick >= Interval;
	}
}
