/*
 * Growable typed numeric arrays that share one base class for count and capacity bookkeeping, bulk
 * copy with type conversion, in-place quicksort and index-based reordering. The base class keeps
 * FCount and FCapacity and calls abstract hooks that each subclass implements on its own public
 * Data array. Callers may read Data directly, but only the first Count slots are meaningful.
 * Sorting can reorder the values themselves, or reorder them while swapping a parallel
 * IntegerVector in step, or leave the values alone and sort an IntegerVector of positions by the
 * values those positions point to. A typical chain is FillOrder on an IntegerVector, then
 * SortIndices with it, then Order or Assign with that vector on other vectors to apply the same
 * permutation.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Vectors
{
    /// <summary>
    /// Base for the typed vectors. It never touches element storage itself and drives it only
    /// through the abstract hooks, so every element operation here is only as correct as the
    /// subclass overrides of SetCapacityInternal, MoveItems, CompareItems and ExchangeItems.
    /// </summary>
    [ComVisible(false)]
    public abstract class NumericVector
    {
        /// <summary>
        /// Sort direction multiplier, +1 or -1, that the non-custom quicksorts multiply into each
        /// CompareItems result. Only the sort entry points set it, and it stays 0 until one of them
        /// runs with Count &gt; 1.
        /// </summary>
        private sbyte FAscending;
        /// <summary>
        /// IntegerVector lent by the caller for an index-based sort. It is not cleared afterwards,
        /// so it keeps referencing the caller's vector.
        /// </summary>
        private IntegerVector ExtIndices;
        /// <summary>
        /// Number of used slots in the subclass's Data array. It stays at or below FCapacity
        /// because SetCount grows capacity first, Add calls Grow when full, and SetCapacity clamps
        /// it.
        /// </summary>
        protected int FCount;
        /// <summary>
        /// Length the subclass allocated for Data. SetCapacity updates it only after
        /// SetCapacityInternal has reallocated, so the hook still sees the old value.
        /// </summary>
        protected int FCapacity;
        /// <summary>
        /// Delegate used in place of CompareItems by the custom sorts. It is called with two
        /// positions, not two values, so it must look the values up itself.
        /// </summary>
        protected CompareFunc CustomCompare;

        protected abstract void SetCapacityInternal(int OldCount, int NewCount);
        protected abstract void CopyArray(NumericVector ASource);
        protected abstract void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder);
        protected abstract int CompareItems(int Index1, int Index2);
        protected abstract void MoveItems(int IndexFrom, int IndexTo, int ACount);
        protected abstract void AssignActiveItems(NumericVector ASource, BitArray AActive);
        public abstract void ExchangeItems(int Index1, int Index2);

        /// <summary>
        /// Raising Count grows capacity to exactly the new count, with no Grow headroom. Lowering
        /// it leaves capacity and the stale slots beyond Count untouched.
        /// </summary>
        private void SetCount(int Value)
        {
            if (Value > FCapacity)
            {
                SetCapacity(Value);
            }
            FCount = Value;
        }

        /// <summary>
        /// Reallocation happens only on an actual change, and the old capacity reaches the hook
        /// before FCapacity is overwritten. Shrinking below Count truncates Count: capacity 10 with
        /// Count 8, set to 5, leaves Count 5.
        /// </summary>
        private void SetCapacity(int Value)
        {
            if (FCapacity != Value)
            {
                SetCapacityInternal(FCapacity, Value);
                FCapacity = Value;
                if (FCount > FCapacity)
                {
                    FCount = FCapacity;
                }
            }
        }

        /// <summary>
        /// Hoare-style quicksort over positions L..R. The pivot is kept as a position rather than a
        /// copied value, so when a swap moves the pivot element the pivot position follows it (i to
        /// j or j to i). Without that, the scans would compare against whatever value landed in the
        /// old slot.
        /// </summary>
        private void QuickSort(int L, int R)
        {
            int i;
            do
            {
                i = L;
                int j = R;
                int pivot = (L + R) >> 1;
                do
                {
                    // Multiplying by FAscending flips the sign of every comparison, so the same
                    // scans produce descending order when it is -1.
                    while (CompareItems(i, pivot) * FAscending < 0)
                    {
                        i++;
                    }
                    while (CompareItems(j, pivot) * FAscending > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        ExchangeItems(i, j);
                        if (pivot == i)
                        {
                            pivot = j;
                        }
                        else if (pivot == j)
                        {
                            pivot = i;
                        }
                        i++;
                        j--;
                    }
                } while (i <= j);
                // Recurse into the left part L..j, then reuse this frame for i..R by moving L.
                // Recursion therefore happens on one side only, and the loop ends once i reaches
                // R.
                if (L < j)
                {
                    QuickSort(L, j);
                }
                L = i;
            } while (i < R);
        }

        /// <summary>
        /// Same partitioning as QuickSort, but ordered solely by CustomCompare, which receives
        /// positions in this vector. The delegate alone decides the direction, and FAscending is
        /// ignored.
        /// </summary>
        private void QuickSortCustom(int L, int R)
        {
            int i;
            do
            {
                i = L;
                int j = R;
                int pivot = (L + R) >> 1;
                do
                {
                    while (CustomCompare(i, pivot) < 0)
                    {
                        i++;
                    }
                    while (CustomCompare(j, pivot) > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        ExchangeItems(i, j);
                        if (pivot == i)
                        {
                            pivot = j;
                        }
                        else if (pivot == j)
                        {
                            pivot = i;
                        }
                        i++;
                        j--;
                    }
                } while (i <= j);
                if (L < j)
                {
                    QuickSortCustom(L, j);
                }
                L = i;
            } while (i < R);
        }

        /// <summary>
        /// Same as QuickSort, but every swap of two values also swaps the same two entries of
        /// ExtIndices. ExtIndices thus ends up permuted exactly as the values were, so it must have
        /// at least R + 1 entries.
        /// </summary>
        private void QuickSortIndices(int L, int R)
        {
            int i;
            do
            {
                i = L;
                int j = R;
                int pivot = (L + R) >> 1;
                do
                {
                    while (CompareItems(i, pivot) * FAscending < 0)
                    {
                        i++;
                    }
                    while (CompareItems(j, pivot) * FAscending > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        ExchangeItems(i, j);
                        // Keeping this swap paired with the one above is what lets the caller
                        // replay the permutation on other vectors through Order.
                        ExtIndices.ExchangeItems(i, j);
                        if (pivot == i)
                        {
                            pivot = j;
                        }
                        else if (pivot == j)
                        {
                            pivot = i;
                        }
                        i++;
                        j--;
                    }
                } while (i <= j);
                if (L < j)
                {
                    QuickSortIndices(L, j);
                }
                L = i;
            } while (i < R);
        }

        /// <summary>
        /// Sorts only ExtIndices, whose entries are positions into this vector compared through the
        /// values they point to; this vector's Data is left unchanged. The pivot is a position in
        /// ExtIndices, tracked across swaps as in QuickSort. Example: values [30, 10, 20] with
        /// indices [0, 1, 2], sorted ascending, give indices [1, 2, 0].
        /// </summary>
        private void QuickSortExternal(int L, int R)
        {
            int i;
            do
            {
                i = L;
                int j = R;
                int pivot = (L + R) >> 1;
                do
                {
                    while (CompareItems(ExtIndices.Data[i], ExtIndices.Data[pivot]) * FAscending < 0)
                    {
                        i++;
                    }
                    while (CompareItems(ExtIndices.Data[j], ExtIndices.Data[pivot]) * FAscending > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        ExtIndices.ExchangeItems(i, j);
                        if (pivot == i)
                        {
                            pivot = j;
                        }
                        else if (pivot == j)
                        {
                            pivot = i;
                        }
                        i++;
                        j--;
                    }
                } while (i <= j);
                if (L < j)
                {
                    QuickSortExternal(L, j);
                }
                L = i;
            } while (i < R);
        }

        /// <summary>
        /// Custom-compare form of QuickSortExternal. CustomCompare receives the two positions
        /// stored in ExtIndices, read through its indexer, which returns the same entries as
        /// ExtIndices.Data.
        /// </summary>
        private void QuickSortExternalCustom(int L, int R)
        {
            int i;
            do
            {
                i = L;
                int j = R;
                int pivot = (L + R) >> 1;
                do
                {
                    while (CustomCompare(ExtIndices[i], ExtIndices[pivot]) < 0)
                    {
                        i++;
                    }
                    while (CustomCompare(ExtIndices[j], ExtIndices[pivot]) > 0)
                    {
                        j--;
                    }
                    if (i <= j)
                    {
                        ExtIndices.ExchangeItems(i, j);
                        if (pivot == i)
                        {
                            pivot = j;
                        }
                        else if (pivot == j)
                        {
                            pivot = i;
                        }
                        i++;
                        j--;
                    }
                } while (i <= j);
                if (L < j)
                {
                    QuickSortExternalCustom(L, j);
                }
                L = i;
            } while (i < R);
        }

        /// <summary>
        /// Growth step for Add: 4 slots while capacity is at most 8, 16 while it is 9..64, then a
        /// quarter of the capacity by integer division. Starting from 0, the capacities run 4, 8,
        /// 12, 28, 44, 60, 76, 95.
        /// </summary>
        protected void Grow()
        {
            int delta;
            if (FCapacity > 64)
            {
                delta = FCapacity / 4;
            }
            else if (FCapacity > 8)
            {
                delta = 16;
            }
            else
            {
                delta = 4;
            }
            SetCapacity(FCapacity + delta);
        }

        /// <summary>
        /// Single-element form of the abstract MoveItems.
        /// </summary>
        protected void MoveItems(int IndexFrom, int IndexTo)
        {
            MoveItems(IndexFrom, IndexTo, 1);
        }

        /// <summary>
        /// Goes through the Count setter, so a positive ACount allocates exactly ACount slots. With
        /// 0, no allocation happens and the subclass's Data stays null until the first growth.
        /// </summary>
        public NumericVector(int ACount)
        {
            Count = ACount;
        }

        public NumericVector() : this(0)
        {
        }

        /// <summary>
        /// Resizes this vector to the source's Count before CopyArray writes, because CopyArray
        /// indexes Data up to ASource.Count - 1 without checking capacity. The resize grows
        /// capacity as needed but never shrinks it.
        /// </summary>
        public void Assign(NumericVector ASource)
        {
            Count = ASource.Count;
            CopyArray(ASource);
        }

        /// <summary>
        /// Like Assign(ASource), but gathers through AOrder: element i becomes source element
        /// AOrder.Data[i]. AOrder therefore needs at least ASource.Count valid positions.
        /// </summary>
        public void Assign(NumericVector ASource, IntegerVector AOrder)
        {
            Count = ASource.Count;
            CopyOrderedArray(ASource, AOrder);
        }

        /// <summary>
        /// Copies only the source elements whose bit is set, packed to the front in source order.
        /// ActCount -1 means count the set bits here; otherwise the caller's figure sizes the
        /// vector and must equal the number of slots AssignActiveItems will write. An empty source
        /// clears this vector entirely, capacity included. Example: source [5, 6, 7] with bits 1,
        /// 0, 1 gives [5, 7] and Count 2.
        /// </summary>
        public void Assign(NumericVector ASource, BitArray AActive, int ActCount)
        {
            if (ASource.Count == 0)
            {
                Clear();
                return;
            }
            int activeCount;
            if (ActCount == -1)
            {
                activeCount = 0;
                // The count spans every bit of AActive, not just the first ASource.Count.
                for (int i = 0; i < AActive.Count; i++)
                {
                    if (AActive[i])
                    {
                        activeCount++;
                    }
                }
            }
            else
            {
                activeCount = ActCount;
            }
            Count = activeCount;
            AssignActiveItems(ASource, AActive);
        }

        public void Assign(NumericVector ASource, BitArray AActive)
        {
            Assign(ASource, AActive, -1);
        }

        /// <summary>
        /// Drops both count and storage. After a nonzero capacity the subclass hooks replace Data
        /// with a zero-length array, while a vector that never allocated skips the hook and keeps
        /// Data null.
        /// </summary>
        public void Clear()
        {
            SetCount(0);
            SetCapacity(0);
        }

        /// <summary>
        /// No-op in the base class; the subclasses override it to permute their values by AOrder.
        /// </summary>
        public virtual void Order(IntegerVector AOrder)
        {
        }

        /// <summary>
        /// Permutes the bits so that new bit i is old bit AOrder.Data[i], the same gather rule
        /// Order uses. The copy is needed because reading from the array being overwritten would
        /// pick up bits already moved. Null or single-bit arrays are left alone. Example: bits 1,
        /// 0, 0 with order [2, 0, 1] become 0, 1, 0.
        /// </summary>
        public static void OrderBitArray(BitArray aValues, IntegerVector AOrder)
        {
            if (aValues != null && aValues.Length > 1)
            {
                BitArray copy = new BitArray(aValues);
                for (int i = 0; i < copy.Length; i++)
                {
                    aValues[i] = copy[AOrder.Data[i]];
                }
            }
        }

        /// <summary>
        /// Ascending in-place sort of the values.
        /// </summary>
        public void Sort()
        {
            Sort(true);
        }

        /// <summary>
        /// CustomCompare is stored on the instance because the recursive sort reads it from there.
        /// It is reset to null only when the sort actually runs, that is when Count &gt; 1.
        /// </summary>
        public void SortCustom(CompareFunc ACustomCompare)
        {
            CustomCompare = ACustomCompare;
            if (Count > 1)
            {
                QuickSortCustom(0, Count - 1);
                CustomCompare = null;
            }
        }

        /// <summary>
        /// Vectors with 0 or 1 elements return at once and leave FAscending unchanged.
        /// </summary>
        public void Sort(bool Ascending)
        {
            if (Count > 1)
            {
                if (Ascending)
                {
                    FAscending = 1;
                }
                else
                {
                    FAscending = -1;
                }
                QuickSort(0, Count - 1);
            }
        }

        public void SortIndices(IntegerVector AIndices)
        {
            SortIndices(AIndices, true);
        }

        /// <summary>
        /// Sorts the values in place and swaps AIndices in step, so AIndices needs at least Count
        /// entries. If it is first filled with FillOrder(Count), it ends up holding, for each
        /// sorted position, the original position of its value. Example: [30, 10, 20] becomes [10,
        /// 20, 30] with indices [1, 2, 0].
        /// </summary>
        public void SortIndices(IntegerVector AIndices, bool Ascending)
        {
            if (Count > 1)
            {
                ExtIndices = AIndices;
                if (Ascending)
                {
                    FAscending = 1;
                }
                else
                {
                    FAscending = -1;
                }
                QuickSortIndices(0, Count - 1);
            }
        }

        /// <summary>
        /// Leaves the values in place and sorts every entry of AIndices instead. Each entry must be
        /// a position below Count. The Count &gt; 1 check is made on this vector, not on AIndices.
        /// </summary>
        public void SortExternalIndices(IntegerVector AIndices, bool Ascending)
        {
            if (Count > 1)
            {
                ExtIndices = AIndices;
                if (Ascending)
                {
                    FAscending = 1;
                }
                else
                {
                    FAscending = -1;
                }
                QuickSortExternal(0, ExtIndices.Count - 1);
            }
        }

        /// <summary>
        /// Custom-compare form of SortExternalIndices. It has no direction flag, since the delegate
        /// alone decides the order, and CustomCompare stays set afterwards.
        /// </summary>
        public void SortExternalIndicesCustom(IntegerVector AIndices, CompareFunc ACustomCompare)
        {
            if (Count > 1)
            {
                ExtIndices = AIndices;
                CustomCompare = ACustomCompare;
                QuickSortExternalCustom(0, ExtIndices.Count - 1);
            }
        }

        /// <summary>
        /// Opens gaps at the positions in Indices, which must be ascending positions in the
        /// enlarged vector. Working from the last gap backwards, each block of old elements moves
        /// right by the number of gaps at or before it. The gap slots keep leftover values for the
        /// caller to overwrite. Example: [a, b, c, d] with Indices [1, 3] becomes Count 6, with a,
        /// b, c, d at positions 0, 2, 4, 5.
        /// </summary>
        public void InsertIndices(IntegerVector Indices)
        {
            Count += Indices.Count;
            int end = Count;
            for (int i = Indices.Count - 1; i >= 0; i--)
            {
                int index = Indices.Data[i];
                int target = index + 1;
                // Elements from old position index - i up to the start of the next gap (end) shift
                // to index + 1. MoveItems copies backward when moving right, so the overlapping
                // ranges are read before they are overwritten.
                MoveItems(index - i, target, end - target);
                end = index;
            }
        }

        /// <summary>
        /// Removes the elements at the positions in Indices, which must be ascending, distinct and
        /// below Count. The survivors are compacted in one left-to-right pass rather than one shift
        /// per deletion. Example: [a, b, c, d, e] with Indices [1, 3] becomes [a, c, e].
        /// </summary>
        public void DeleteIndices(IntegerVector Indices)
        {
            if (Indices.Count == 0 || Count == 0)
            {
                return;
            }
            int target = 0;
            int source;
            for (int i = 0; i < Indices.Count; i++)
            {
                // source is where the run of survivors before this deletion starts in the old
                // layout, one past the previous deleted position. target is where that run belongs
                // now, so a run of length index - source moves left by i.
                int index = Indices.Data[i];
                source = target + i;
                MoveItems(source, target, index - source);
                target = index - i;
            }
            // The tail after the last deleted position moves left by Indices.Count.
            source = target + Indices.Count;
            MoveItems(source, target, Count - source);
            Count -= Indices.Count;
        }

        /// <summary>
        /// Shifts the tail left by one. Capacity is kept, and the last old slot keeps a stale copy.
        /// </summary>
        public virtual void Delete(int AIndex)
        {
            MoveItems(AIndex + 1, AIndex, Count - AIndex - 1);
            Count -= 1;
        }

        /// <summary>
        /// Returns the first position of the smallest value, since only a strictly smaller value
        /// replaces the current pick. An empty vector still returns 0, which is not a valid
        /// element.
        /// </summary>
        public int IndexOfMin()
        {
            int result = 0;
            for (int i = 1; i < Count; i++)
            {
                if (CompareItems(result, i) > 0)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of IndexOfMin: the first position of the largest value, and 0 for an empty
        /// vector.
        /// </summary>
        public int IndexOfMax()
        {
            int result = 0;
            for (int i = 1; i < Count; i++)
            {
                if (CompareItems(result, i) < 0)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Setting it reallocates Data and may truncate Count.
        /// </summary>
        public int Capacity
        {
            get { return FCapacity; }
            set { SetCapacity(value); }
        }

        /// <summary>
        /// Setting it grows storage only, to exactly the new count; lowering it keeps capacity.
        /// </summary>
        public int Count
        {
            get { return FCount; }
            set { SetCount(value); }
        }
    }

    /// <summary>
    /// Vector of bytes stored in Data. Only the first Count entries are meaningful, and the indexer
    /// is bounded by Data.Length, not Count.
    /// </summary>
    [ComVisible(false)]
    public class ByteVector : NumericVector
    {
        public byte[] Data;

        /// <summary>
        /// The parameters are the old and new capacities. With existing storage, it copies the
        /// whole old array aside, allocates NewCount slots and copies back the smaller of the two
        /// lengths, so shrinking drops the tail. With no old capacity it just allocates zeroed
        /// storage.
        /// </summary>
        protected override void SetCapacityInternal(int OldCount, int NewCount)
        {
            if (OldCount > 0)
            {
                int length = Data.Length;
                byte[] old = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    old[i] = Data[i];
                }
                Data = new byte[NewCount];
                if (length > NewCount)
                {
                    length = NewCount;
                }
                for (int i = 0; i < length; i++)
                {
                    Data[i] = old[i];
                }
                return;
            }
            Data = new byte[NewCount];
        }

        /// <summary>
        /// Converts each source element by explicit cast. Integer sources wrap modulo 256 in an
        /// unchecked context (300 becomes 44), floating sources drop the fraction (3.9 becomes 3),
        /// and PointD sources go through source.PointDToDouble first. A source of any other type
        /// copies nothing and leaves the resized Data as it was.
        /// </summary>
        protected override void CopyArray(NumericVector ASource)
        {
            if (ASource is ByteVector)
            {
                ByteVector source = (ByteVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[i];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[i];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[i];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.PointDToDouble(source.Data[i]);
                }
            }
        }

        /// <summary>
        /// Same conversions as CopyArray, but slot i takes source element AOrder.Data[i].
        /// </summary>
        protected override void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder)
        {
            if (ASource is ByteVector)
            {
                ByteVector source = (ByteVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (byte)source.PointDToDouble(source.Data[AOrder.Data[i]]);
                }
            }
        }

        /// <summary>
        /// Bytes widen to int, so the difference stays within -255..255 and its sign gives the
        /// order.
        /// </summary>
        protected override int CompareItems(int Index1, int Index2)
        {
            return Data[Index1] - Data[Index2];
        }

        /// <summary>
        /// Copies ACount elements, backward when moving right and forward when moving left, so
        /// overlapping ranges are read before they are overwritten. Example: moving 3 elements from
        /// 1 to 2 copies positions 3, 2, 1 into 4, 3, 2.
        /// </summary>
        protected override void MoveItems(int IndexFrom, int IndexTo, int ACount)
        {
            if (IndexFrom == IndexTo)
            {
                return;
            }
            if (IndexFrom < IndexTo)
            {
                for (int i = ACount - 1; i >= 0; i--)
                {
                    Data[IndexTo + i] = Data[IndexFrom + i];
                }
                return;
            }
            for (int i = 0; i < ACount; i++)
            {
                Data[IndexTo + i] = Data[IndexFrom + i];
            }
        }

        /// <summary>
        /// The cast requires a ByteVector source and throws InvalidCastException otherwise. AActive
        /// must have at least source.Count bits, and Data must already hold one slot per set bit,
        /// which the base Assign arranges.
        /// </summary>
        protected override void AssignActiveItems(NumericVector ASource, BitArray AActive)
        {
            ByteVector source = (ByteVector)ASource;
            int target = 0;
            for (int i = 0; i < source.Count; i++)
            {
                if (AActive[i])
                {
                    Data[target] = source.Data[i];
                    target++;
                }
            }
        }

        /// <summary>
        /// Writes 0, 1, 2, ... into the first aCount slots. The values wrap past 255, so the result
        /// is an identity order only for aCount up to 256.
        /// </summary>
        public void FillOrder(int aCount)
        {
            Count = aCount;
            for (int i = 0; i < Count; i++)
            {
                Data[i] = (byte)i;
            }
        }

        /// <summary>
        /// Swaps two slots; the base quicksorts call it for every exchange.
        /// </summary>
        public override void ExchangeItems(int Index1, int Index2)
        {
            byte temp = Data[Index2];
            Data[Index2] = Data[Index1];
            Data[Index1] = temp;
        }

        /// <summary>
        /// Calls Grow only when full, then writes directly at FCount, bypassing the Count setter.
        /// It returns the new element's position.
        /// </summary>
        public int Add(byte AValue)
        {
            if (FCount == FCapacity)
            {
                Grow();
            }
            Data[FCount] = AValue;
            int index = FCount;
            FCount++;
            return index;
        }

        /// <summary>
        /// Same effect as the base Delete, done with an explicit loop.
        /// </summary>
        public override void Delete(int Index)
        {
            for (int i = Index + 1; i < Count; i++)
            {
                Data[i - 1] = Data[i];
            }
            Count -= 1;
        }

        /// <summary>
        /// Gathers through a snapshot so that reads are not affected by earlier writes: slot i
        /// becomes old slot AOrder.Data[i]. Example: [x, y, z] with [2, 0, 1] gives [z, x, y].
        /// AOrder must hold at least Count valid positions.
        /// </summary>
        public override void Order(IntegerVector AOrder)
        {
            byte[] copy = new byte[Count];
            for (int i = 0; i < Count; i++)
            {
                copy[i] = Data[i];
            }
            for (int i = 0; i < Count; i++)
            {
                Data[i] = copy[AOrder.Data[i]];
            }
        }

        /// <summary>
        /// Raising Count through the setter grows capacity to exactly Count + 1 when full, so
        /// repeated inserts reallocate each time, unlike Add. The tail then shifts right one slot
        /// to free Index. Index may equal the old Count, which appends.
        /// </summary>
        public void Insert(int Index, byte AValue)
        {
            Count += 1;
            for (int i = Count - 1; i >= Index + 1; i--)
            {
                Data[i] = Data[i - 1];
            }
            Data[Index] = AValue;
        }

        public byte this[int Index]
        {
            get { return Data[Index]; }
            set { Data[Index] = value; }
        }

        public ByteVector()
        {
        }
    }

    /// <summary>
    /// Vector of ints. It also serves as the index and permutation type for the other vectors'
    /// sorts, Order and Assign.
    /// </summary>
    [ComVisible(false)]
    public class IntegerVector : NumericVector
    {
        public int[] Data;

        /// <summary>
        /// Same reallocation scheme as in ByteVector.
        /// </summary>
        protected override void SetCapacityInternal(int OldCount, int NewCount)
        {
            if (OldCount > 0)
            {
                int length = Data.Length;
                int[] old = new int[length];
                for (int i = 0; i < length; i++)
                {
                    old[i] = Data[i];
                }
                Data = new int[NewCount];
                if (length > NewCount)
                {
                    length = NewCount;
                }
                for (int i = 0; i < length; i++)
                {
                    Data[i] = old[i];
                }
                return;
            }
            Data = new int[NewCount];
        }

        /// <summary>
        /// The cast truncates float and double sources toward zero, and PointD sources convert
        /// through PointDToDouble first. Other source types copy nothing.
        /// </summary>
        protected override void CopyArray(NumericVector ASource)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.Data[i];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.Data[i];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.PointDToDouble(source.Data[i]);
                }
            }
        }

        /// <summary>
        /// Ordered gather with the same conversions as CopyArray.
        /// </summary>
        protected override void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (int)source.PointDToDouble(source.Data[AOrder.Data[i]]);
                }
            }
        }

        /// <summary>
        /// Returns the raw difference of the two values, whose sign the quicksorts use.
        /// </summary>
        protected override int CompareItems(int Index1, int Index2)
        {
            return Data[Index1] - Data[Index2];
        }

        protected override void MoveItems(int IndexFrom, int IndexTo, int ACount)
        {
            if (IndexFrom == IndexTo)
            {
                return;
            }
            if (IndexFrom < IndexTo)
            {
                for (int i = ACount - 1; i >= 0; i--)
                {
                    Data[IndexTo + i] = Data[IndexFrom + i];
                }
                return;
            }
            for (int i = 0; i < ACount; i++)
            {
                Data[IndexTo + i] = Data[IndexFrom + i];
            }
        }

        /// <summary>
        /// Requires an IntegerVector source; packing and preconditions match
        /// ByteVector.AssignActiveItems.
        /// </summary>
        protected override void AssignActiveItems(NumericVector ASource, BitArray AActive)
        {
            IntegerVector source = (IntegerVector)ASource;
            int target = 0;
            for (int i = 0; i < source.Count; i++)
            {
                if (AActive[i])
                {
                    Data[target] = source.Data[i];
                    target++;
                }
            }
        }

        /// <summary>
        /// Fills 0..aCount-1. This is the identity permutation SortIndices needs as a start when
        /// its result is to map sorted positions back to original ones.
        /// </summary>
        public void FillOrder(int aCount)
        {
            Count = aCount;
            for (int i = 0; i < Count; i++)
            {
                Data[i] = i;
            }
        }

        public override void ExchangeItems(int Index1, int Index2)
        {
            int temp = Data[Index2];
            Data[Index2] = Data[Index1];
            Data[Index1] = temp;
        }

        /// <summary>
        /// Appends with Grow headroom and returns the new position.
        /// </summary>
        public int Add(int AValue)
        {
            if (FCount == FCapacity)
            {
                Grow();
            }
            Data[FCount] = AValue;
            int index = FCount;
            FCount++;
            return index;
        }

        /// <summary>
        /// Sets capacity to exactly the combined length, which can also release spare room. It then
        /// copies aValues after the current elements and raises FCount directly.
        /// </summary>
        public void Add(IntegerVector aValues)
        {
            Capacity = FCount + aValues.Count;
            for (int i = 0; i < aValues.Count; i++)
            {
                Data[FCount + i] = aValues[i];
            }
            FCount += aValues.Count;
        }

        public override void Delete(int Index)
        {
            for (int i = Index + 1; i < Count; i++)
            {
                Data[i - 1] = Data[i];
            }
            Count -= 1;
        }

        /// <summary>
        /// Same snapshot gather as ByteVector.Order.
        /// </summary>
        public override void Order(IntegerVector AOrder)
        {
            int[] copy = new int[Count];
            for (int i = 0; i < Count; i++)
            {
                copy[i] = Data[i];
            }
            for (int i = 0; i < Count; i++)
            {
                Data[i] = copy[AOrder.Data[i]];
            }
        }

        /// <summary>
        /// Inserts at Index by widening Count and shifting the tail right.
        /// </summary>
        public void Insert(int Index, int AValue)
        {
            Count += 1;
            for (int i = Count - 1; i >= Index + 1; i--)
            {
                Data[i] = Data[i - 1];
            }
            Data[Index] = AValue;
        }

        public int this[int Index]
        {
            get { return Data[Index]; }
            set { Data[Index] = value; }
        }

        public IntegerVector()
        {
        }
    }

    /// <summary>
    /// Vector of floats; its comparisons go through Math.Sign.
    /// </summary>
    [ComVisible(false)]
    public class FloatVector : NumericVector
    {
        public float[] Data;

        /// <summary>
        /// Same reallocation scheme as the other vectors.
        /// </summary>
        protected override void SetCapacityInternal(int OldCount, int NewCount)
        {
            if (OldCount > 0)
            {
                int length = Data.Length;
                float[] old = new float[length];
                for (int i = 0; i < length; i++)
                {
                    old[i] = Data[i];
                }
                Data = new float[NewCount];
                if (length > NewCount)
                {
                    length = NewCount;
                }
                for (int i = 0; i < length; i++)
                {
                    Data[i] = old[i];
                }
                return;
            }
            Data = new float[NewCount];
        }

        /// <summary>
        /// Int sources convert implicitly and can round above 2^24 (16777217 becomes 16777216).
        /// Double sources are narrowed by cast, so values outside the float range become infinity.
        /// </summary>
        protected override void CopyArray(NumericVector ASource)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (float)source.Data[i];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (float)source.PointDToDouble(source.Data[i]);
                }
            }
        }

        /// <summary>
        /// Same conversions as CopyArray, gathered through AOrder.
        /// </summary>
        protected override void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (float)source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = (float)source.PointDToDouble(source.Data[AOrder.Data[i]]);
                }
            }
        }

        /// <summary>
        /// Math.Sign reduces the float difference to -1, 0 or 1. Casting the difference to int
        /// would instead turn 1.2 - 1.0 into 0 and treat the values as equal. A NaN value makes
        /// Math.Sign throw ArithmeticException.
        /// </summary>
        protected override int CompareItems(int Index1, int Index2)
        {
            return Math.Sign(Data[Index1] - Data[Index2]);
        }

        /// <summary>
        /// Overlap-safe block copy, using the same direction rule as ByteVector.MoveItems.
        /// </summary>
        protected override void MoveItems(int IndexFrom, int IndexTo, int ACount)
        {
            if (IndexFrom == IndexTo)
            {
                return;
            }
            if (IndexFrom < IndexTo)
            {
                for (int i = ACount - 1; i >= 0; i--)
                {
                    Data[IndexTo + i] = Data[IndexFrom + i];
                }
                return;
            }
            for (int i = 0; i < ACount; i++)
            {
                Data[IndexTo + i] = Data[IndexFrom + i];
            }
        }

        /// <summary>
        /// Requires a FloatVector source.
        /// </summary>
        protected override void AssignActiveItems(NumericVector ASource, BitArray AActive)
        {
            FloatVector source = (FloatVector)ASource;
            int target = 0;
            for (int i = 0; i < source.Count; i++)
            {
                if (AActive[i])
                {
                    Data[target] = source.Data[i];
                    target++;
                }
            }
        }

        public override void ExchangeItems(int Index1, int Index2)
        {
            float temp = Data[Index2];
            Data[Index2] = Data[Index1];
            Data[Index1] = temp;
        }

        /// <summary>
        /// Appends with Grow headroom.
        /// </summary>
        public int Add(float AValue)
        {
            if (FCount == FCapacity)
            {
                Grow();
            }
            Data[FCount] = AValue;
            int index = FCount;
            FCount++;
            return index;
        }

        public override void Delete(int Index)
        {
            for (int i = Index + 1; i < Count; i++)
            {
                Data[i - 1] = Data[i];
            }
            Count -= 1;
        }

        /// <summary>
        /// Snapshot gather by AOrder.
        /// </summary>
        public override void Order(IntegerVector AOrder)
        {
            float[] copy = new float[Count];
            for (int i = 0; i < Count; i++)
            {
                copy[i] = Data[i];
            }
            for (int i = 0; i < Count; i++)
            {
                Data[i] = copy[AOrder.Data[i]];
            }
        }

        /// <summary>
        /// The Count setter grows capacity by exactly one slot when full; the tail then shifts
        /// right.
        /// </summary>
        public void Insert(int Index, float AValue)
        {
            Count += 1;
            for (int i = Count - 1; i >= Index + 1; i--)
            {
                Data[i] = Data[i - 1];
            }
            Data[Index] = AValue;
        }

        public float this[int Index]
        {
            get { return Data[Index]; }
            set { Data[Index] = value; }
        }

        public FloatVector()
        {
        }
    }

    /// <summary>
    /// Vector of doubles; it can also append another DoubleVector in bulk.
    /// </summary>
    [ComVisible(false)]
    public class DoubleVector : NumericVector
    {
        public double[] Data;

        protected override void SetCapacityInternal(int OldCount, int NewCount)
        {
            if (OldCount > 0)
            {
                int length = Data.Length;
                double[] old = new double[length];
                for (int i = 0; i < length; i++)
                {
                    old[i] = Data[i];
                }
                Data = new double[NewCount];
                if (length > NewCount)
                {
                    length = NewCount;
                }
                for (int i = 0; i < length; i++)
                {
                    Data[i] = old[i];
                }
                return;
            }
            Data = new double[NewCount];
        }

        /// <summary>
        /// Int and float sources widen exactly, and PointD sources convert through PointDToDouble.
        /// </summary>
        protected override void CopyArray(NumericVector ASource)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[i];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.PointDToDouble(source.Data[i]);
                }
            }
        }

        protected override void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector source = (IntegerVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is FloatVector)
            {
                FloatVector source = (FloatVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is DoubleVector)
            {
                DoubleVector source = (DoubleVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.Data[AOrder.Data[i]];
                }
                return;
            }
            if (ASource is PointDVector)
            {
                PointDVector source = (PointDVector)ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    Data[i] = source.PointDToDouble(source.Data[AOrder.Data[i]]);
                }
            }
        }

        /// <summary>
        /// Math.Sign of the double difference, for the same reason as in FloatVector; a NaN value
        /// throws ArithmeticException.
        /// </summary>
        protected override int CompareItems(int Index1, int Index2)
        {
            return Math.Sign(Data[Index1] - Data[Index2]);
        }

        protected override void MoveItems(int IndexFrom, int IndexTo, int ACount)
        {
            if (IndexFrom == IndexTo)
            {
                return;
            }
            if (IndexFrom < IndexTo)
            {
                for (int i = ACount - 1; i >= 0; i--)
                {
                    Data[IndexTo + i] = Data[IndexFrom + i];
                }
                return;
            }
            for (int i = 0; i < ACount; i++)
            {
                Data[IndexTo + i] = Data[IndexFrom + i];
            }
        }

        /// <summary>
        /// Requires a DoubleVector source.
        /// </summary>
        protected override void AssignActiveItems(NumericVector ASource, BitArray AActive)
        {
            DoubleVector source = (DoubleVector)ASource;
            int target = 0;
            for (int i = 0; i < source.Count; i++)
            {
                if (AActive[i])
                {
                    Data[target] = source.Data[i];
                    target++;
                }
            }
        }

        public override void ExchangeItems(int Index1, int Index2)
        {
            double temp = Data[Index2];
            Data[Index2] = Data[Index1];
            Data[Index1] = temp;
        }

        public int Add(double AValue)
        {
            if (FCount == FCapacity)
            {
                Grow();
            }
            Data[FCount] = AValue;
            int index = FCount;
            FCount++;
            return index;
        }

        /// <summary>
        /// Capacity is set to exactly FCount + aValues.Count before copying, so the copy fits
        /// without Grow, and any spare capacity beyond that is released.
        /// </summary>
        public void Add(DoubleVector aValues)
        {
            Capacity = FCount + aValues.Count;
            for (int i = 0; i < aValues.Count; i++)
            {
                Data[FCount + i] = aValues[i];
            }
            FCount += aValues.Count;
        }

        public override void Delete(int Index)
        {
            for (int i = Index + 1; i < Count; i++)
            {
                Data[i - 1] = Data[i];
            }
            Count -= 1;
        }

        /// <summary>
        /// Snapshot gather: slot i becomes old slot AOrder.Data[i].
        /// </summary>
        public override void Order(IntegerVector AOrder)
        {
            double[] copy = new double[Count];
            for (int i = 0; i < Count; i++)
            {
                copy[i] = Data[i];
            }
            for (int i = 0; i < Count; i++)
            {
                Data[i] = copy[AOrder.Data[i]];
            }
        }

        /// <summary>
        /// Inserts at Index, which must be at most the old Count.
        /// </summary>
        public void Insert(int Index, double AValue)
        {
            Count += 1;
            for (int i = Count - 1; i >= Index + 1; i--)
            {
                Data[i] = Data[i - 1];
            }
            Data[Index] = AValue;
        }

        public double this[int Index]
        {
            get { return Data[Index]; }
            set { Data[Index] = value; }
        }

        public DoubleVector()
        {
        }
    }
}
