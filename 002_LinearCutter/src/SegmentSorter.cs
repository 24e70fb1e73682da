/// <summary>
/// Partially orders positions of parallel keys and weights, quickselect style, to find where the
/// running sum of keys crosses limit. Initialize fills order with 0..n-1; Partition arranges it
/// under Compare, records ranges that fit under limit in pending and ranges past the crossing in
/// done, both as flat start,end pairs, and narrows down to the range holding the crossing.
/// Sort(start, end, total) reruns on a subrange, reusing order, pending and done from the last full
/// Sort.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SegmentSorter
{
	private IndexCollection keys;

	private IndexCollection weights;

	private int limit;

	private int rangeStart;

	private int rangeEnd;

	private int sum;

	private IndexCollection pending = new IndexCollection();

	private IndexCollection done = new IndexCollection();

	private IndexCollection order = new IndexCollection();

	public SegmentSorter()
	{
		
	}

	/// <summary>
	/// Ranks the entries at two order positions by the sign of MathTools.Determinant on their
	/// weight and key; a zero determinant falls back to the key difference, so the larger key ranks
	/// higher.
	/// </summary>
	private int Compare(int left, int right)
	{
		int first = this.order[left];
		int second = this.order[right];
		long determinant = MathTools.Determinant(this.weights[first], this.keys[first], this.weights[second], this.keys[second]);
		int result;
		if (determinant < 0L)
		{
			result = -1;
		}
		else
		{
			if (determinant > 0L)
			{
				result = 1;
			}
			else
			{
				result = this.keys[first] - this.keys[second];
			}
		}
		return result;
	}

	private int Compare(int index, int pivotWeight, int pivotKey)
	{
		int entry = this.order[index];
		long determinant = MathTools.Determinant(this.weights[entry], this.keys[entry], pivotWeight, pivotKey);
		int result;
		if (determinant < 0L)
		{
			result = -1;
		}
		else
		{
			if (determinant > 0L)
			{
				result = 1;
			}
			else
			{
				result = this.keys[entry] - pivotKey;
			}
		}
		return result;
	}

	private void AddPending(int start, int end)
	{
		this.pending.Add(start);
		this.pending.Add(end);
	}

	private void AddDone(int start, int end)
	{
		this.done.Add(start);
		this.done.Add(end);
	}

	private void Initialize()
	{
		this.pending.EnsureCapacity(this.keys.GetCount());
		this.pending.SetCount(0);
		this.done.EnsureCapacity(this.keys.GetCount());
		this.done.SetCount(0);
		this.order.SetCount(this.keys.GetCount());
		for (int i = 0; i < this.order.GetCount(); i++)
		{
			this.order[i] = i;
		}
	}

	private void SwapOrder(int first, int second)
	{
		this.order.Swap(first, second);
	}

	private void Partition(int start, int end, int total)
	{
		// + binds tighter than >>, so this is the midpoint: start 4 and end 9 give 6.
		int middle = start + end >> 1;
		if (this.Compare(start, end) < 0)
		{
			this.SwapOrder(start, end);
		}
		if (this.Compare(start, middle) < 0)
		{
			this.SwapOrder(start, middle);
		}
		if (this.Compare(middle, end) < 0)
		{
			this.SwapOrder(middle, end);
		}
		// The swaps leave start, middle and end in descending Compare order; ranges of at most
		// four entries stop here with total as the sum of keys before them.
		if (end - start < 3)
		{
			this.rangeStart = start;
			this.rangeEnd = end;
			this.sum = total;
			return;
		}
		int left;
		int right;
		int running = total;
		int pivotWeight = this.weights[this.order[middle]];
		int pivotKey = this.keys[this.order[middle]];
		left = start;
		right = end;
		while (true)
		{
			// running gains the key of every entry that left passes, so it ends as total plus the
			// keys of positions start to left-1.
			running += this.keys[this.order[left]];
			left++;
			if (this.Compare(left, pivotWeight, pivotKey) <= 0)
			{
				do
				{
					right--;
				}
				while (this.Compare(right, pivotWeight, pivotKey) < 0);
				if (left < right)
				{
					this.SwapOrder(left, right);
				}
				if (left > right)
				{
					break;
				}
			}
		}
		// Past limit, the crossing lies left of left: the tail goes to done and the search
		// continues left with total unchanged; otherwise the left part fits, goes to pending, and
		// running carries into the right part.
		if (running > this.limit)
		{
			this.AddDone(left, end);
			this.Partition(start, left - 1, total);
			return;
		}
		this.AddPending(start, left - 1);
		this.Partition(left, end, running);
	}

	public void Sort()
	{
		this.Initialize();
		this.sum = 0;
		this.rangeStart = 0;
		this.rangeEnd = 0;
		if (this.order.GetCount() > 1)
		{
			this.Partition(0, this.order.GetCount() - 1, 0);
			return;
		}
		// A single entry is not partitioned; its own key becomes the result.
		this.sum = this.keys[0];
	}

	public void Sort(int start, int end, int total)
	{
		this.sum = 0;
		this.Partition(start, end, total);
	}

	public IndexCollection GetKeys()
	{
		return this.keys;
	}

	public void SetKeys(IndexCollection value)
	{
		this.keys = value;
	}

	public IndexCollection GetWeights()
	{
		return this.weights;
	}

	public void SetWeights(IndexCollection value)
	{
		this.weights = value;
	}

	public int GetLimit()
	{
		return this.limit;
	}

	public void SetLimit(int value)
	{
		this.limit = value;
	}

	public int GetResult()
	{
		return this.sum;
	}

	public int GetRangeStart()
	{
		return this.rangeStart;
	}

	public int GetRangeEnd()
	{
		return this.rangeEnd;
	}

	public int PendingCount()
	{
		return this.pending.GetCount() / 2;
	}

	public void GetPending(int index, ref int start, ref int end)
	{
		index *= 2;
		start = this.pending[index];
		end = this.pending[index + 1];
	}

	/// <summary>
	/// The second RemoveAt uses the same index because the end value shifts into that place after
	/// the first removal.
	/// </summary>
	public void RemovePending(int index)
	{
		index *= 2;
		this.pending.RemoveAt(index);
		this.pending.RemoveAt(index);
	}

	public int DoneCount()
	{
		return this.done.GetCount() / 2;
	}

	public void GetDone(int index, ref int start, ref int end)
	{
		index *= 2;
		start = this.done[index];
		end = this.done[index + 1];
	}

	public void RemoveDone(int index)
	{
		index *= 2;
		this.done.RemoveAt(index);
		this.done.RemoveAt(index);
	}

	public IndexCollection GetOrder()
	{
		return this.order;
	}
}
