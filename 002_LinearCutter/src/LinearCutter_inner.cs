/*
 * Holds helper types for a program that cuts lengths into pieces and packs them into bins. One
 * type enumerates a short run of integers, one runs a callback on a timer check, and two create
 * and release GDI fonts. Two typed arrays of points and ints plug into SortableArrayBase through
 * its resize, copy, compare, move and permute overrides. SubtreeProcessor turns a SortedPlan into
 * chains of TreeNodes, then flattens, sorts and shifts them and counts the distinct layouts.
 * PartitionSolver2 groups the Host's free slots into bins of one to three slots.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using CollectionMode = Vectors.PointDRoundMode;

internal static class Sequences
{
/// <summary>
/// Enumerator that yields eight ints per run and then stops. Three of them are the captured source
/// value XORed with a constant. The field state is the position in the run, and -1 is the value
/// while a step is in progress.
/// </summary>
internal sealed class IntSequenceEnumerator : ITypedEnumerable<int>, IEnumerableBase, ITypedEnumerator<int>, IDisposableHandle, IEnumeratorBase
{
 private int state;
 private int current;
 private int initialThreadId;
 private int source;
 public int SourceValue;
  [System.Diagnostics.DebuggerHidden]
  public IntSequenceEnumerator(int initialState){state = initialState; initialThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;}
  [System.Diagnostics.DebuggerHidden]
  void IDisposableHandle.Dispose(){}
  /// <summary>
  /// Each case sets current and moves state on by one, so a run yields exactly eight values. State
  /// 8, or any unknown state, returns false.
  /// </summary>
  bool IEnumeratorBase.MoveNext(){switch(state){default: return false;case 0: state = -1; current = -725049605; state = 1; return true; case 1: state = -1; current = source^-1716481526; state = 2; return true; case 2: state = -1; current = 1281259076; state = 3; return true; case 3: state = -1; current = source^-1716481526; state = 4; return true; case 4: state = -1; current = 1163893779; state = 5; return true; case 5: state = -1; current = source^-707915751; state = 6; return true; case 6: state = -1; current = -372537383; state = 7; return true; case 7: state = -1; current = 670400759; state = 8; return true; case 8: state = -1; return false;}}
  [System.Diagnostics.DebuggerHidden]
  int ITypedEnumerator<int>.Current(){return current;}
  [System.Diagnostics.DebuggerHidden]
  void IEnumeratorBase.Reset(){throw new System.NotSupportedException();}
  [System.Diagnostics.DebuggerHidden]
  object IEnumeratorBase.Current(){return current;}
  [System.Diagnostics.DebuggerHidden]
  ITypedEnumerator<int> ITypedEnumerable<int>.GetEnumerator(){IntSequenceEnumerator enumerator;
  // The instance reuses itself only when it was built with state -2 and is still on the creating
  // thread. In every other case a new instance starting at state 0 is made, so two runs never
  // share state or current.
  if((state == -2)&&(initialThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)) {
   state = 0;enumerator = this;
  }
  else {
   enumerator = new IntSequenceEnumerator(0);
  }
  // The source value is captured when enumeration starts, so later writes to SourceValue do not
  // change a run already in progress.
  enumerator.source = SourceValue;
  return enumerator;
  }
  [System.Diagnostics.DebuggerHidden]
  IEnumeratorBase IEnumerableBase.OpenEnumerator(){return ((ITypedEnumerable<int>)this).GetEnumerator();}
}}

/// <summary>
/// Runs options.Callback only when options.IsDue approves the current time. It records LastTick
/// under a lock on the options object. TryUpdate reports whether the work has been aborted. The
/// options object is swapped in and out through GetState and SetState.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public class ThrottledUpdater
{

 private Options options;
 
 public ThrottledUpdater ()
	{
	}

 protected bool TryUpdate()
    {
        // Without options or a callback there is nothing to run, and the method reports not
        // aborted.
        if (options == null || options.Callback == null)
        {
            return false;
        }
        // Once Aborted is set, every later call returns true without running the callback.
        if (options.Aborted)
        {
            return true;
        }
        // The time is measured in local DateTime ticks of 100 ns. IsDue and LastTick both work in
        // these same units.
        long now = DateTime.Now.Ticks;
        if (options.IsDue(now))
        {
            Options locked;
            // The lock is taken on the instance held in locked, so Exit releases that same object
            // even if the callback calls SetState.
            Monitor.Enter(locked = options);
            try
            {
                // LastTick is stored before the callback runs, so the next IsDue check measures
                // from the start of this call.
                options.LastTick = now;
                // Aborted is passed by ref, so the callback can stop later updates by setting it.
                options.Callback.Invoke(ref options.Aborted);
            }
            finally
            {
                Monitor.Exit(locked);
            }
        }
        return options.Aborted;
    }
	 
    public Options GetState()
    {
        return options;
    }
	 
    public void SetState(Options value)
    {
        options = value;
    }
    
}

/// <summary>
/// Owns one GDI font handle made by FontFactory.CreateFont. Release deletes the handle and sets it
/// to zero. Both Dispose and the finalizer call Release, so the handle is freed whichever runs
/// first, and Dispose removes the finalizer cost.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class FontHandle : System.IDisposable
{

 private System.IntPtr handle;
	
 public FontHandle (System.IntPtr dc, string fontName, float size, int rotation)
	{
		handle = FontFactory.CreateFont(dc, fontName, size, rotation, false, false, false, false);
	}
	
 public FontHandle (System.IntPtr dc, string fontName, float size, int rotation, bool bold, bool italic, bool strikeOut, bool underline)
	{
		handle = FontFactory.CreateFont(dc, fontName, size, rotation, bold, italic, strikeOut, underline);
	}
	
 /// <summary>
 /// Passes a zero device context, so CreateFont uses size directly as the height instead of scaling
 /// it by the device resolution.
 /// </summary>
 public FontHandle (string fontName, float size, int rotation) : this (System.IntPtr.Zero, fontName, size, rotation) 
	{
	}

 [System.Security.SecuritySafeCritical]private void Release()
	{
		// The zero check makes Release safe to call twice. It also skips the delete when
		// CreateFont failed and returned zero.
		if (handle != System.IntPtr.Zero)
		{
			NativeGdi.DeleteObject(handle);
			handle = System.IntPtr.Zero;
		}
	}

 ~FontHandle()
    {
        Release();
    }

    public void Dispose()
    {
        Release();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns zero after Dispose, so a caller must not keep and reuse a handle value read earlier.
    /// </summary>
    public System.IntPtr GetHandle()
	{
		return handle;
	}
}

/// <summary>
/// Base for column objects that read from a shared ItemList. Subclasses supply Configure, Evaluate
/// and Process. The two virtual methods give defaults of the index as text and 0.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public abstract class ColumnBase
{
 protected ItemList itemSource;
 public abstract void Configure(double first, double second, double third);
 public abstract int Evaluate(int index);
 public abstract void Process(int from, int to, ref DoublePoint start, ref DoublePoint end);
	
 public ColumnBase (ItemList items)
	{
		itemSource = items;
	}

 public int GetItemCount()
	{
		return itemSource.GetCount();
	}

 public virtual string FormatValue(int index)
	{
		return index.ToString();
	}

 public virtual int __n7f4cce105ccd5506cacfa4ce(int index)
	{
		return 0;
	}
}

/// <summary>
/// Sortable array of DoublePoint values. Its sort key depends on the mode: X then Y, Y then X, the
/// product X·Y, or the distance from the origin. It starts in by_X mode.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class PointCollection : SortableArrayBase
{
 public DoublePoint[] Points;
 private CollectionMode mode = CollectionMode.by_X;
	
 public PointCollection ()
	{
	}

 /// <summary>
 /// On first allocation (oldCapacity 0) a new array is simply created. Otherwise the items are
 /// copied out, the array is reallocated and min(old length, newCapacity) items are copied back, so
 /// shrinking drops the tail.
 /// </summary>
 protected override void Resize(int oldCapacity, int newCapacity)
	{
		if (oldCapacity > 0)
		{
			int length = Points.Length;
			DoublePoint[] saved = new DoublePoint[length];
			for (int i = 0; i < length; i++)
			{
				saved[i].X = Points[i].X;
                saved[i].Y = Points[i].Y;
			}
			Points = new DoublePoint[newCapacity];
			if (length > newCapacity)
			{
				length = newCapacity;
			}
			for (int i = 0; i < length; i++)
			{
				Points[i].X = saved[i].X;
                Points[i].Y = saved[i].Y;
			}
		}
		else
		{
			Points = new DoublePoint[newCapacity];
		}
	}


 /// <summary>
 /// Int, float and double sources become points with X = Y = value. A point source copies both
 /// coordinates, and any other source type leaves Points unchanged. Points must already hold at
 /// least source.GetCount() items.
 /// </summary>
 protected override void CopyFrom(SortableArrayBase source)
	{
		if (source is IndexCollection)
		{
			IndexCollection indices = (IndexCollection) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = indices.Indices[i];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = floats.values[i];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is DoubleSortableList)
		{
			DoubleSortableList doubles = (DoubleSortableList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = doubles.Values[i];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is PointCollection)
        {
            PointCollection points = (PointCollection)source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = points.Points[i].X;
                Points[i].Y = points.Points[i].Y;
			}
		}
	}

 /// <summary>
 /// Same conversions as CopyFrom, except item i comes from source position order.Indices[i]. For
 /// example, order [2,0,1] puts source item 2 first.
 /// </summary>
 protected override void CopyPermuted(SortableArrayBase source, IndexCollection order)
	{
		if (source is IndexCollection)
		{
			IndexCollection indices = (IndexCollection) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = indices.Indices[order.Indices[i]];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = floats.values[order.Indices[i]];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is DoubleSortableList)
		{
			DoubleSortableList doubles = (DoubleSortableList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = doubles.Values[order.Indices[i]];
                Points[i].Y = Points[i].X;
			}
		}
		else if (source is PointCollection)
        {
            PointCollection points = (PointCollection)source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Points[i].X = points.Points[order.Indices[i]].X;
                Points[i].Y = points.Points[order.Indices[i]].Y;
			}
		}
	}

 /// <summary>
 /// Returns -1, 0 or 1. In by_X mode, (1,5) against (1,2) has equal X, so Y decides: Sign(3) = 1.
 /// The by_XY and by_Distance modes compare a single derived value with no tie-break, and an
 /// unknown mode treats all items as equal. Math.Sign throws ArithmeticException on a NaN
 /// difference.
 /// </summary>
 protected override int CompareItems(int first, int second)
    {
        int result = 0;
        DoublePoint a = this.Points[first];
        DoublePoint b = this.Points[second];
        if (this.GetMode() == CollectionMode.by_X)
        {
            result = Math.Sign(a.X - b.X);
            if (result == 0)
            {
                result = Math.Sign(a.Y - b.Y);
            }
        }
        else if (this.GetMode() == CollectionMode.by_Y)
        {
            result = Math.Sign(a.Y - b.Y);
            if (result == 0)
            {
                result = Math.Sign(a.X - b.X);
            }
        }
        else if (this.GetMode() == CollectionMode.by_XY)
        {
            result = Math.Sign(a.X * a.Y - b.X * b.Y);
        }
        else if (this.GetMode() == CollectionMode.by_Distance)
        {
            result = Math.Sign(this.GetValue(a) - this.GetValue(b));
        }
        return result;
    }

 /// <summary>
 /// Source and target ranges may overlap. Moving right copies from the end backwards, and moving
 /// left copies forwards, so no item is overwritten before it is read.
 /// </summary>
 protected override void MoveItems(int from, int to, int count)
	{
		if (from == to)
		{
			return;
		}
		if (from < to)
		{
            for (int i = count - 1; i >= 0; i--)
			{
				Points[to + i].X = Points[from + i].X;
                Points[to + i].Y = Points[from + i].Y;
			}
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				Points[to + i].X = Points[from + i].X;
                Points[to + i].Y = Points[from + i].Y;
			}
		}
	}

 /// <summary>
 /// The source must be a PointCollection, or the cast throws. Items whose bit is set are packed to
 /// the front in their original order, so the number of items written equals the number of set
 /// bits.
 /// </summary>
 protected override void CopySelected(SortableArrayBase source, System.Collections.BitArray selected)
	{
		int target;
        PointCollection points = (PointCollection)source;
		target = 0;
		for (int i = 0; i < points.GetCount(); i++)
		{
			if (selected[i])
			{
				Points[target].X = points.Points[i].X;
                Points[target].Y = points.Points[i].Y;
				target++;
			}
		}
	}

 public override void Swap(int first, int second)
	{
		DoublePoint saved = Points[second];
		Points[second].X = Points[first].X;
        Points[second].Y = Points[first].Y;
		Points[first].X = saved.X;
        Points[first].Y = saved.Y;
	}

 /// <summary>
 /// Grows the storage when full, writes at the old Count and returns that index. For example,
 /// adding to 3 items returns 2.
 /// </summary>
 public int Add(DoublePoint point)
	{
		if (Count == Capacity)
		{
			Grow();
		}
		Points[Count].X = point.X;
        Points[Count].Y = point.Y;
		int index = this.Count;
		this.Count++;
		return index;
	}

 /// <summary>
 /// Shifts every item after index down by one and then shrinks the count by one, keeping the order
 /// of the rest.
 /// </summary>
 public override void RemoveAt(int index)
	{
		for (int i = index + 1; i < GetCount(); i++)
		{
			Points[i - 1].X = Points[i].X;
            Points[i - 1].Y = Points[i].Y;
		}
		SetCount(GetCount() - 1);
	}

 /// <summary>
 /// Works on a snapshot, because writing in place would overwrite items that later positions still
 /// need to read. order must hold a valid index for every position.
 /// </summary>
 public override void Permute(IndexCollection order)
	{
		DoublePoint[] copy = new DoublePoint[GetCount()];
		for (int i = 0; i < GetCount(); i++)
		{
            copy[i] = this.Points[i];
		}
		for (int i = 0; i < GetCount(); i++)
		{
			this.Points[i].X = copy[order.Indices[i]].X;
            this.Points[i].Y = copy[order.Indices[i]].Y;
		}
	}

 /// <summary>
 /// The count is raised first. Items from index onward then move up one place, walking from the end
 /// so each is read before it is overwritten. Finally the new point fills index.
 /// </summary>
 public void Insert(int index, DoublePoint point)
	{
		SetCount(GetCount() + 1);
		for (int i = GetCount() - 1; i >= index + 1; i--)
		{
            Points[i].X = Points[i - 1].X;
            Points[i].Y = Points[i - 1].Y;
		}
		Points[index].X = point.X;
        Points[index].Y = point.Y;
	}

 /// <summary>
 /// The scalar key for the current mode. For example, (3,4) gives 3, 4, 12 or 5 for by_X, by_Y,
 /// by_XY and by_Distance. An unknown mode gives 0.
 /// </summary>
 public double GetValue(DoublePoint point)
	{
		if (GetMode() == CollectionMode.by_X)
		{
			return point.X;
		}
		if (GetMode() == CollectionMode.by_Y)
		{
            return point.Y;
		}
		if (GetMode() == CollectionMode.by_XY)
		{
            return point.X * point.Y;
		}
		if (GetMode() == CollectionMode.by_Distance)
		{
            return Math.Sqrt(point.X * point.X + point.Y * point.Y);
		}
		return 0.0;
	}

 [System.Runtime.CompilerServices.IndexerName("PointItem")]public DoublePoint this[int index]
    {
		get{
            return Points[index];
		}
		set{
            Points[index] = value;
		}
	}

 public CollectionMode GetMode()
	{
		return mode;
	}

 public void SetMode(CollectionMode value)
	{
		mode = value;
	}
}

/// <summary>
/// Sortable array of ints. It serves both as a sorted key list and as an index order for indirect
/// sorts and Permute.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class IndexCollection : SortableArrayBase
{
 public int[] Indices;
	
 public IndexCollection ()
	{
	}

 protected override void Resize(int oldCapacity, int newCapacity)
	{
		if (oldCapacity > 0)
		{
			int length = Indices.Length;
			int[] saved = new int[length];
			for (int i = 0; i < length; i++)
			{
				saved[i] = Indices[i];
			}
			Indices = new int[newCapacity];
			if (length > newCapacity)
			{
				length = newCapacity;
			}
			for (int i = 0; i < length; i++)
			{
				Indices[i] = saved[i];
			}
		}
		else
		{
			Indices = new int[newCapacity];
		}
	}


 /// <summary>
 /// Float and double values are cast to int, which truncates toward zero: 2.9 becomes 2 and -2.9
 /// becomes -2. Points are converted through that collection's mode key from GetValue.
 /// </summary>
 protected override void CopyFrom(SortableArrayBase source)
	{
		if (source is IndexCollection)
		{
			IndexCollection indices = (IndexCollection) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = indices.Indices[i];
			}
		}
		else if (source is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) floats.values[i]);
			}
		}
		else if (source is DoubleSortableList)
		{
			DoubleSortableList doubles = (DoubleSortableList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) doubles.Values[i]);
			}
		}
		else if (source is PointCollection)
        {
            PointCollection points = (PointCollection)source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) points.GetValue(points.Points[i]));
			}
		}
	}

 protected override void CopyPermuted(SortableArrayBase source, IndexCollection order)
	{
		if (source is IndexCollection)
		{
			IndexCollection indices = (IndexCollection) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = indices.Indices[order.Indices[i]];
			}
		}
		else if (source is FloatArrayList)
		{
			FloatArrayList floats = (FloatArrayList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) floats.values[order.Indices[i]]);
			}
		}
		else if (source is DoubleSortableList)
		{
			DoubleSortableList doubles = (DoubleSortableList) source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) doubles.Values[order.Indices[i]]);
			}
		}
		else if (source is PointCollection)
        {
            PointCollection points = (PointCollection)source;
			for (int i = 0; i < source.GetCount(); i++)
			{
				Indices[i] = ((int) points.GetValue(points.Points[order.Indices[i]]));
			}
		}
	}

 /// <summary>
 /// The sign of the difference gives the order: a negative result means first sorts before second.
 /// </summary>
 protected override int CompareItems(int first, int second)
	{
		return (Indices[first] - Indices[second]);
	}

 protected override void MoveItems(int from, int to, int count)
	{
		if (from == to)
		{
			return;
		}
		if (from < to)
		{
			for (int i = count - 1; i >= 0; i--)
			{
				Indices[to + i] = Indices[from + i];
			}
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				Indices[to + i] = Indices[from + i];
			}
		}
	}

 protected override void CopySelected(SortableArrayBase source, System.Collections.BitArray selected)
	{
		int target;
        IndexCollection indices = (IndexCollection)source;
		target = 0;
		for (int i = 0; i < indices.GetCount(); i++)
		{
			if (selected[i])
			{
				Indices[target] = indices.Indices[i];
				target++;
			}
		}
	}

 /// <summary>
 /// Sets the count to count and fills 0..count-1, the identity order used before an indirect sort.
 /// </summary>
 public void ResetToIdentity(int count)
	{
		SetCount(count);
		for (int i = 0; i < GetCount(); i++)
		{
			Indices[i] = i;
		}
	}

 public override void Swap(int first, int second)
	{
		int saved = Indices[second];
		Indices[second] = Indices[first];
		Indices[first] = saved;
	}

 public int Add(int value)
	{
		if (Count == Capacity)
		{
			Grow();
		}
		Indices[Count] = value;
		int index = this.Count;
		this.Count++;
		return index;
	}

 /// <summary>
 /// Makes sure of the capacity once for the combined size, then appends other's items after the
 /// current ones.
 /// </summary>
 public void AddRange(IndexCollection other)
	{
		EnsureCapacity(this.Count + other.GetCount());
		for (int i = 0; i < other.GetCount(); i++)
		{
			Indices[Count + i] = other[i];
		}
		this.Count += other.GetCount();
	}

 public override void RemoveAt(int index)
	{
		for (int i = index + 1; i < GetCount(); i++)
		{
			Indices[i - 1] = Indices[i];
		}
		SetCount(GetCount() - 1);
	}

 public override void Permute(IndexCollection order)
	{
		int[] copy = new int[GetCount()];
		for (int i = 0; i < GetCount(); i++)
		{
			copy[i] = Indices[i];
		}
		for (int i = 0; i < GetCount(); i++)
		{
			Indices[i] = copy[order.Indices[i]];
		}
	}

 public void Insert(int index, int value)
	{
		SetCount(GetCount() + 1);
		for (int i = GetCount() - 1; i >= index + 1; i--)
		{
			Indices[i] = Indices[i - 1];
		}
		Indices[index] = value;
	}

 /// <summary>
 /// Binary search for where value sits in a list sorted ascending or descending. It returns the
 /// index of an equal item if the probes hit one, and otherwise the insertion position. An empty
 /// list gives 0. For example, ascending [1,3,5,7] with 4: the probes narrow low to 2 and high to
 /// 1, so the result is 2.
 /// </summary>
 public int FindPosition(int value, bool ascending)
	{
		if (GetCount() == 0)
		{
			return 0;
		}
		// With one item, ascending order puts a value <= that item before it (0). Descending order
		// puts it after (1).
		if (GetCount() == 1)
		{
			if (ascending)
			{
				if (value <= Indices[0])
				{
					return 0;
				}
				return 1;
			}
			if (value <= Indices[0])
			{
				return 1;
			}
			return 0;
		}

        int low = 0;
        int high = GetCount() - 1;
        // Values at or beyond either end return 0 or Count at once. For example, ascending [1,3]
        // with 9 returns 2.
        if (ascending)
        {
            if (Indices[0] >= value)
            {
                return 0;
            }
            if (Indices[high] <= value)
            {
                return high + 1;
            }
        }
        else
        {
            if (Indices[0] <= value)
            {
                return 0;
            }
            if (Indices[high] >= value)
            {
                return high + 1;
            }
        }
        // With two items, any value that passed the end checks lies between them.
        if (GetCount() == 2)
        {
            return 1;
        }
		while (low <= high)
		{
			if (Indices[low] == value)
			{
				return low;
			}
			if (Indices[high] == value)
			{
				return high;
			}
			int middle = (low + high) / 2;
			if (Indices[middle] == value)
			{
				return middle;
			}
			if (ascending)
			{
				if (Indices[middle] > value)
				{
					high = middle - 1;
				}
				else
				{
					low = middle + 1;
				}
			}
			else if (Indices[middle] < value)
			{
				high = middle - 1;
			}
			else
			{
				low = middle + 1;
			}
		}
		return low;
	}

 [System.Runtime.CompilerServices.IndexerName("IndexItem")]public int this[int index]
	{
		get{
			return Indices[index];
		}
		set{
			Indices[index] = value;
		}
	}
}

/// <summary>
/// Builds and reshapes CutSequences of NodeChains. Left links form a chain's spine, right links
/// hold subtrees, and branch and next links join further chains.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class SubtreeProcessor : ComponentTree
{
 
 public SubtreeProcessor ()
	{
	}
 			
 /// <summary>
 /// Linear search for the first capacity equal to capacity. It returns -1 when none matches.
 /// </summary>
 private int FindCapacityIndex(SortedPlan plan, int capacity)
	{
		for (int i = 0; i < plan.GetCapacities().GetCount(); i++)
		{
			if (plan.GetCapacities()[i] == capacity)
			{
				return i;
			}
		}
		return -1;
	}

 /// <summary>
 /// Walks the left spine in a loop and recurses into each right subtree. Each non-terminal node
 /// appends its end value and two angles in the resolved format. Terminal nodes add nothing.
 /// </summary>
 private void AppendNodes(System.Text.StringBuilder builder, TreeNode node)
	{
		while (node != null)
		{
			if (!node.IsTerminal())
			{
                builder.Append(string.Format(StringResolver.Resolve(-605691343), ComputeEndValue(node), GetFirstAngle(node), GetSecondAngle(node)));
			}
			if (node.GetRight() != null)
			{
				AppendNodes(builder, node.GetRight());
			}
			node = node.GetLeft();
		}
	}

 /// <summary>
 /// Each chain's own nodes come first, then its branch chains, then the next chain.
 /// </summary>
 private void AppendChain(System.Text.StringBuilder builder, NodeChain chain)
	{
		while (chain != null)
		{
			AppendNodes(builder, chain.Root);
			if (chain.GetBranch() != null)
			{
				AppendChain(builder, chain.GetBranch());
			}
            chain = chain.GetNext();
		}
	}

 /// <summary>
 /// Turns each chain of the sequence into a text key and counts the unique keys. For example, three
 /// chains with two identical layouts give 2, and an empty sequence gives 0. Setting Length to 0
 /// clears the reused builder for each chain.
 /// </summary>
 private int CountDistinct(CutSequence sequence)
	{
        int i;
        System.Text.StringBuilder builder;
        int distinct;
        System.Collections.Generic.Dictionary<string, int> seen = new System.Collections.Generic.Dictionary<string, int>();
        builder = new System.Text.StringBuilder();
		distinct = 0;
		{
			for (i = 0; i < sequence.GetCount(); i++)
			{
				builder.Length = 0;
				AppendChain(builder, sequence[i]);
				string key = builder.ToString();
				if (!seen.ContainsKey(key))
				{
					seen[key] = i;
					distinct++;
				}
			}
		}
		return distinct;
	}
	
 /// <summary>
 /// Returns null when the plan has no key for length or that key has no uses. Otherwise it builds
 /// one chain per use from the plan's linked slots, marks each slot's item in used, attaches a
 /// leftover node where the pieces do not fill length, and sets Cost to the number of distinct
 /// layouts.
 /// </summary>
 public CutSequence BuildRecordSet(SortedPlan plan, int length, ItemList items, System.Collections.BitArray used, System.Collections.Generic.List<int> itemIds)
    {
        int step;
		
		int keyIndex = plan.LookupKeyIndex(length, true);
		
		if (keyIndex == -1 || plan.GetUsed()[keyIndex] == 0)
		{
			return null;
		}
		
		IndexCollection slots;
		
		// Maps each item id back to its slot. If an id appears twice, the later slot wins.
		System.Collections.Generic.Dictionary<int, int> positionById = new System.Collections.Generic.Dictionary<int, int>(itemIds.Count);
		for (int k = 0; k < itemIds.Count; k++)
		{
			positionById[itemIds[k]] = k;
		}
		
		CutSequence sequence = new CutSequence();
		sequence.Resize(plan.GetUsed()[keyIndex]);
		// Chain i reads plan entry firstSlot + i, so the plan's entries for this length must be
		// consecutive, starting at the first matching capacity.
		int firstSlot = FindCapacityIndex(plan, length);
		for (int i = 0; i < sequence.GetCount(); i++)
		{
            slots = plan.GetLinkedSlots(firstSlot + i);
			NodeChain chain = new NodeChain();
			chain.IsHorizontal = false;
			sequence[i] = chain;
			
			int slot = slots[0];
			int item = itemIds[slot];
			used[item] = true;
			// The first slot becomes the root. Each further slot is attached as the left child of
			// the previous node, so the pieces form a single left spine in slot order.
			chain.Root = new TreeNode(item, plan.GetLowerFlags()[slot]);
			TreeNode node = chain.Root;
            node.IsMarked = plan.GetUpperFlags()[slot];
            
			for (step = 1; step < slots.GetCount(); step++)
			{
				slot = slots[step];
				item = itemIds[slot];
				used[item] = true;
				node.SetLeft(new TreeNode(item, plan.GetLowerFlags()[slot]));
				node.GetLeft().IsMarked = plan.GetUpperFlags()[slot];
				node = node.GetLeft();
			}
			
		}

		for (int j = 0; j < sequence.GetCount(); j++)
		{
			NodeChain chain = sequence[j];
			// Leftover length. For example, length 1000 with counts 900 leaves 100. With no
			// penalty and a scale exponent of 3 it becomes 97, and the weight is 1 - 97/1000 =
			// 0.903.
			int remaining = length - plan.GetCounts()[firstSlot + j];
			if (remaining > 0)
			{
				int upper = positionById[chain.Root.GetRoot().GetMagnitude()];
				if (plan.GetLowerPenalty()[upper] != 0)
				{
					remaining -= plan.GetLowerPenalty()[upper] + plan.GetScaleExponent();
				}
				else
				{
					remaining -= plan.GetScaleExponent();
				}
				// Min caps the weight at 1.0 when the deductions push remaining below zero.
				sequence.GetWeights()[j] = System.Math.Min(1.0, 1.0 - (remaining / (double)length));
                remaining += Math.Abs(plan.GetUpperValue(upper));
				if (remaining > 0)
				{
					DualValueNode rest = new DualValueNode(remaining, GetSecondaryIndex());
					// With cross-links, the leftover's weight is an angle: 180 minus the start
					// angle when the upper flag is set, otherwise the end angle. A lower flag
					// mirrors it once more. For example, an end angle of 45 with a lower flag
					// gives 135.
					if (plan.HasCrossLinks())
					{
						if (plan.GetUpperFlags()[upper])
						{
							rest.Weight = 180.0 - ((LabeledArc)items[upper]).startAngle;
                        }
                        else
                        {
                            rest.Weight = ((LabeledArc)items[upper]).endAngle;
                        }
						if (plan.GetLowerFlags()[upper])
						{
                            rest.Weight = 180.0 - rest.Weight;
						}
					}
                    chain.Root.GetRoot().SetLeft(rest);
                }
			}
            else
            {
                // A chain whose counts fill length or exceed it gets full weight and no leftover
                // node.
                sequence.GetWeights()[j] = 1.0;
            }
		}
		
		sequence.Cost = CountDistinct(sequence);
		
		return sequence;
	}

 /// <summary>
 /// Pre-order walk that stores non-terminal nodes in visiting order and keeps the last terminal
 /// met. It clears each node's links after visiting, so the tree is taken apart as it is read.
 /// nodes must be large enough for every non-terminal node.
 /// </summary>
 private void CollectNodes(TreeNode[] nodes, TreeNode node, ref int count, ref TreeNode terminal)
	{
		if (node == null)
		{
			return;
		}
		if (node.IsTerminal())
		{
			terminal = node;
			return;
		}
		nodes[count] = node;
        count = count + 1;
        CollectNodes(nodes, node.GetRight(), ref count, ref terminal);
        CollectNodes(nodes, node.GetLeft(), ref count, ref terminal);
        node.SetRight(null);
        node.SetLeft(null);
    }

 /// <summary>
 /// Collects a chain's nodes, then its branch chains, then the next chains, unlinking branch and
 /// next along the way.
 /// </summary>
 private void CollectChain(TreeNode[] nodes, NodeChain chain, ref int count, ref TreeNode terminal)
	{
		if (chain == null)
		{
			return;
		}
		CollectNodes(nodes, chain.Root, ref count, ref terminal);
		CollectChain(nodes, chain.GetBranch(), ref count, ref terminal);
        CollectChain(nodes, chain.GetNext(), ref count, ref terminal);
        chain.SetBranch(null);
        chain.SetNext(null);
    }

 /// <summary>
 /// Flattens the chain together with all its branches and next chains, then sorts the nodes by end
 /// value using an indirect order. It relinks them as one left spine and puts the terminal last.
 /// </summary>
 private void SortChain(NodeChain chain, bool descending)
	{
		int i;
		IndexCollection keys;
		TreeNode[] nodes = new TreeNode[chain.GetCount()];
		IndexCollection order;
		TreeNode node, terminal;
        int count = 0;
        terminal = null;
        CollectChain(nodes, chain, ref count, ref terminal);
		keys = new IndexCollection();
		keys.SetCount(nodes.Length);
		i = 0;
		for (; i < keys.GetCount(); i++)
		{
			keys[i] = ComputeEndValue(nodes[i]);
		}
		order = new IndexCollection();
		order.ResetToIdentity(keys.GetCount());
		keys.SortIndirectSwap(order, descending);
        chain.IsHorizontal = false;
		chain.Root = nodes[order[0]];
		node = chain.Root;
		i = 1;
		for (; i < keys.GetCount(); i++)
		{
            node.SetLeft(nodes[order[i]]);
            node = node.GetLeft();
		}
		node.SetLeft(terminal);
	}

 /// <summary>
 /// Sorts every chain of every route's trail. Cost is recomputed afterwards because sorting can
 /// make chains identical.
 /// </summary>
 public void Normalize(RouteCollection routes, bool descending)
	{
		SolutionCandidate candidate;
		int j;
		for (int i = 0; i < routes.Routes.Count; i++)
		{
			candidate = routes[i];
			for (j = 0; j < candidate.Trail.GetCount(); j++)
			{
				SortChain(candidate.Trail[j], descending);
			}
			candidate.Trail.Cost = CountDistinct(candidate.Trail);
		}
	}

 /// <summary>
 /// Subtracts offset from the second value of every terminal node in the subtree. Terminals must be
 /// DualValueNode, or the cast throws.
 /// </summary>
 private void ShiftNodes(TreeNode node, int offset)
	{
		if (node == null)
		{
			return;
		}
		if (node.IsTerminal())
		{
			DualValueNode terminal = (DualValueNode) node;
            terminal.SetValue2(terminal.GetValue2() - offset);
		}
		ShiftNodes(node.GetLeft(), offset);
		ShiftNodes(node.GetRight(), offset);
	}

 private void ShiftChain(NodeChain chain, int offset)
	{
		if (chain != null)
		{
			ShiftNodes(chain.Root, offset);
			ShiftChain(chain.GetNext(), offset);
			ShiftChain(chain.GetBranch(), offset);
		}
	}

 /// <summary>
 /// Applies ShiftChain to every chain of every route, reaching the branch and next chains as well.
 /// </summary>
 public void ShiftForest(RouteCollection routes, int offset)
	{
		SolutionCandidate candidate;
		int j;
		for (int i = 0; i < routes.Routes.Count; i++)
		{
			candidate = routes[i];
			for (j = 0; j < candidate.Trail.GetCount(); j++)
			{
				ShiftChain(candidate.Trail[j], offset);
			}
		}
	}
}

/// <summary>
/// P/Invoke wrappers for the user32 calls that read and set the window with keyboard focus.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class FocusApi
{
 [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetFocus")]public static extern System.IntPtr GetFocus();

 [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetFocus")]public static extern System.IntPtr SetFocus(System.IntPtr hWnd);
	
 public FocusApi ()
	{
	}
}

[System.Runtime.InteropServices.ComVisible(false)]public sealed class FontFactory
{
 [System.Runtime.InteropServices.DllImport("gdi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "GetTextMetrics")]public static extern int GetTextMetrics(System.IntPtr dc, ref TextMetric metric);

 [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateFontIndirectA")]public static extern System.IntPtr CreateFontIndirectA(System.IntPtr logFont);

 public FontFactory ()
	{
	}

 public static System.IntPtr CreateFont(string fontName, float size, int rotation)
	{
        return CreateFont(System.IntPtr.Zero, fontName, size, rotation, false, false, false, false);
	}

    [System.Security.SecuritySafeCritical]
	public static System.IntPtr CreateFont(System.IntPtr dc, string fontName, float size, int escapement, bool bold, bool italic, bool strikeOut, bool underline)
	{
		int height;
		System.IntPtr buffer;
		System.IntPtr font = System.IntPtr.Zero;
		int structSize;
		float pixelsPerInch, scaled;
		
		// With a device context, size is scaled by the device value and rounded. For example, 12
		// at 96 gives 16. Without one, size is truncated and used as is.
		if (dc != System.IntPtr.Zero)
		{
			pixelsPerInch = NativeGdi.GetDeviceCaps(dc, 90);
			scaled = size * pixelsPerInch / 72f;
			height = ((int) (scaled + 0.5));
		}
		else
		{
			height = ((int) size);
		}
		// A negative LOGFONT height asks GDI to match the character height rather than the cell
		// height.
		height *= -1;
		LogFont logFont = new LogFont();
		logFont.Height = height;
		logFont.Width = 0;
		logFont.Escapement = escapement;
		logFont.Orientation = 0;
		if (bold)
		{
			// 700 and 400 are the standard GDI weights for bold and normal.
			logFont.Weight = 700;
		}
		else
		{
			logFont.Weight = 400;
		}
		if (italic)
		{
			logFont.Italic = 1;
		}
		else
		{
			logFont.Italic = 0;
		}
		if (underline)
		{
			logFont.Underline = 1;
		}
		else
		{
			logFont.Underline = 0;
		}
		if (strikeOut)
		{
			logFont.StrikeOut = 1;
		}
		else
		{
			logFont.StrikeOut = 0;
		}

		logFont.CharSet = 1;
        logFont.OutPrecision = 0;
        logFont.ClipPrecision = 0;
        logFont.Quality = 0;
        logFont.PitchAndFamily = 0;
        structSize = Marshal.SizeOf(logFont);
		// The face name's 32 bytes follow the fixed fields of LOGFONTA, so they are reserved
		// directly after the marshalled struct.
		int bufferSize = structSize + 32;
        buffer = NativeMemory.LocalAlloc(64, bufferSize);
		if (buffer == System.IntPtr.Zero)
		{
			return System.IntPtr.Zero;
		}
		try
		{
            Marshal.StructureToPtr(logFont, buffer, false);
			long faceAddress = buffer.ToInt64() + structSize;
			System.IntPtr faceName = new System.IntPtr(faceAddress);
			byte[] nameBytes = System.Text.Encoding.Default.GetBytes(fontName);
			int nameLength = nameBytes.Length;
			// Caps the name at 31 bytes, so the last of the 32 reserved bytes is left for its
			// terminator.
			if (nameLength > 31)
			{
				nameLength = 31;
			}
			Marshal.Copy(nameBytes, 0, faceName, nameLength);
			font = FontFactory.CreateFontIndirectA(buffer);
		}
		finally
		{
            // The buffer is freed whether or not font creation succeeds. The returned font does
            // not depend on it.
            NativeMemory.LocalFree(buffer);
		}
		return font;
	}

	/// <summary>
	/// Sequential layout matching the fixed fields of LOGFONTA. The face name is written after it
	/// by hand.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]public struct LogFont
	{
		public int Height;

        public int Width;

        public int Escapement;

        public int Orientation;

        public int Weight;

		public byte Italic;

		public byte Underline;

		public byte StrikeOut;

		public byte CharSet;

        public byte OutPrecision;

        public byte ClipPrecision;

        public byte Quality;

		public byte PitchAndFamily;
	}

	/// <summary>
	/// Sequential layout matching the ANSI TEXTMETRIC filled in by GetTextMetrics.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]public struct TextMetric
	{
		public int Height;

        public int Ascent;

        public int Descent;

        public int InternalLeading;

        public int ExternalLeading;

        public int AveCharWidth;

        public int MaxCharWidth;

        public int Weight;

        public int Overhang;

        public int DigitizedAspectX;

        public int DigitizedAspectY;

        public byte FirstChar;

		public byte LastChar;

		public byte DefaultChar;

        public byte BreakChar;

        public byte Italic;

        public byte Underlined;

        public byte StruckOut;

		public byte PitchAndFamily;

		public byte CharSet;
	}
}

/// <summary>
/// Greedy grouping of the Host's free slots into bins. Starting from each free slot in turn, it
/// picks zero to two partners whose weights fit the remaining capacity, allocates a bin and assigns
/// the group to it. resultCount counts the bins made.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]public sealed class PartitionSolver2 : SearchBase2
{
	
 private int resultCount;
 private IndexCollection group = new IndexCollection();
	
 public PartitionSolver2 ()
	{
	}

 /// <summary>
 /// Walks free slots from the last one backwards, skipping excluded and subtracting weights while
 /// capacity remains. For example, remaining 10 with weights 3, 4 and 5 counts 2, since 10-3=7 and
 /// 7-4=3 fit but 3-5 does not.
 /// </summary>
 private int CountFitting(int remaining, int excluded)
	{
		int fitting = 0;
		int slot = Host.GetLastFree();
		while (slot != -1 && remaining > 0)
		{
			if (slot != excluded)
			{
				remaining -= Host.GetWeights()[slot];
				if (remaining >= 0)
				{
					fitting++;
				}
			}
			slot = Host.FindPreviousSlot(slot);
		}
		return fitting;
	}

 /// <summary>
 /// Two-pointer search for the pair with the largest weight sum not above target, skipping
 /// excluded. An exact match returns at once. When no pair fits, low and high keep their input
 /// values.
 /// </summary>
 private void FindBestPair(int target, int excluded, ref int low, ref int high)
	{
        int sum;
        int best = 0;
        int lower = low;
        int upper = high;
		if (lower == excluded)
		{
			lower = Host.FindNextFree(lower);
		}
		if (upper == excluded)
		{
			upper = Host.FindPreviousSlot(upper);
		}
		while (lower < upper)
		{
            sum = Host.GetWeights()[lower] + Host.GetWeights()[upper];
			if (sum == target)
			{
				low = lower;
				high = upper;
				return;
			}
			// A sum that is too big moves lower forward. This only lowers the sum if weights
			// decrease along the free-slot order.
			if (sum > target)
			{
				lower = Host.FindNextFree(lower);
				if (lower == excluded)
				{
					lower = Host.FindNextFree(lower);
				}
			}
			else
			{
                if (sum > best)
				{
                    best = sum;
					low = lower;
					high = upper;
				}
				upper = Host.FindPreviousSlot(upper);
				if (upper == excluded)
				{
					upper = Host.FindPreviousSlot(upper);
				}
			}
		}
	}

 protected override void OnExecute()
	{
		// The group never holds more than three slots.
		group.EnsureCapacity(3);
		resultCount = 0;
		int first;
        int next = Host.GetFirstFree();
		Host.IncrementVersion();
		while (next != -1)
		{
			int partner, k, low, fitting, high, remaining, below, belowNext;
			bool advanced = false;
			group.SetCount(0);
			first = next;
			remaining = Host.GetCapacity() - Host.GetWeights()[first];
			fitting = CountFitting(remaining, first);
			// When nothing else fits beside first, it goes into a bin alone.
			if (fitting > 0)
			{
				partner = Host.FindUpperSlotAt(0, Host.GetTotalSlots(), (double) remaining);
				if (first == partner)
				{
					partner = Host.FindNextFree(first);
				}
				// Pairs first with partner when only one other slot fits or the pair exactly fills
				// capacity.
				if (fitting == 1 || Host.GetWeights()[first] + Host.GetWeights()[partner] == Host.GetCapacity())
				{
					group.Add(first);
					group.Add(partner);
				}
				else if (fitting == 2)
				{
					low = Host.GetFirstFree();
					high = Host.GetLastFree();
					FindBestPair(remaining, first, ref low, ref high);
					// When a better-filling pair exists, a three-slot group is taken only under
					// the extra weight test. Otherwise the group stays empty and first is left
					// unassigned on this pass. More than two fitting slots also leaves the group
					// empty.
					if (Host.GetWeights()[partner] < Host.GetWeights()[low] + Host.GetWeights()[high])
					{
						below = Host.FindPreviousSlot(high);
						belowNext = Host.FindPreviousSlot(below);
						if (Host.GetWeights()[partner] == Host.GetWeights()[low] && (belowNext <= low || Host.GetWeights()[first] + Host.GetWeights()[below] + Host.GetWeights()[belowNext] > Host.GetCapacity()))
						{
							group.Add(first);
							group.Add(low);
							group.Add(high);
						}
					}
					else
					{
						group.Add(first);
						group.Add(partner);
					}
				}
			}
			else
			{
				group.Add(first);
			}
			
			if (group.GetCount() > 0)
			{
				int bin = Host.Allocate(0);
                resultCount++;
				for (k = 0; k < group.GetCount(); k++)
				{
					// When the group contains the current scan slot, next moves on before
					// assignment, and advanced stops it from moving twice.
					if (group[k] == next)
					{
						next = Host.FindNextFree(next);
						advanced = true;
					}
                    Host.Assign(group[k], bin);
				}
			}
			if (!advanced)
			{
				next = Host.FindNextFree(next);
			}
            
		}
	}
	
 public int GetResultCount()
	{
		return resultCount;
	}

}
