/*
 * Keeps a resizable array of PointD values and supplies the element-level work that the
 * NumericVector base class leaves to its subclasses: copying, reordering, comparing, shifting and
 * resizing. The count and capacity fields come from the base class, and only the first FCount
 * slots of Data hold items. RoundMode chooses how two points compare and how one point becomes a
 * single number. When values are copied in from integer, float or double vectors, each value
 * becomes a point whose X and Y are equal.
 */
namespace Vectors
{
    using GeometryObject;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class PointDVector : NumericVector
    {
        /// <summary>
        /// Backing store whose length is the capacity; slots at or past the count are spare room
        /// and may still hold stale points.
        /// </summary>
        public PointD[] Data;
        /// <summary>
        /// Defaults to by_X, so sorting and PointDToDouble use the X coordinate first until the
        /// mode is changed.
        /// </summary>
        private PointDRoundMode fRoundMode = PointDRoundMode.by_X;

        /// <summary>
        /// Appends at the end and returns the new item's index, which is the count before the
        /// append (an empty vector returns 0). Grow runs only when the count has reached capacity,
        /// so the write at FCount has a slot.
        /// </summary>
        public int Add(PointD AValue)
        {
            if (this.FCount == this.FCapacity)
            {
                this.Grow();
            }
            this.Data[this.FCount].X = AValue.X;
            this.Data[this.FCount].Y = AValue.Y;
            int count = this.FCount;
            this.FCount++;
            return count;
        }

        /// <summary>
        /// Packs the source items whose AActive bit is set to the front of this vector, keeping
        /// their order. For example, flags [true,false,true] give Data[0]=source[0] and
        /// Data[1]=source[2]. AActive must have at least source.Count bits.
        /// </summary>
        protected override void AssignActiveItems(NumericVector ASource, BitArray AActive)
        {
            PointDVector vector = (PointDVector) ASource;
            int index = 0;
            for (int i = 0; i < vector.Count; i++)
            {
                if (AActive[i])
                {
                    this.Data[index].X = vector.Data[i].X;
                    this.Data[index].Y = vector.Data[i].Y;
                    index++;
                }
            }
        }

        /// <summary>
        /// Returns -1, 0 or 1. With by_X, (1,5) against (1,3) ties on X and is decided by Y, giving
        /// 1. With by_XY, (2,3) against (1,5) compares 6 with 5, giving 1. With by_Distance, (3,4)
        /// has length 5. Any other mode returns 0, so those points count as equal.
        /// </summary>
        protected override int CompareItems(int Index1, int Index2)
        {
            int num = 0;
            PointD gd = this.Data[Index1];
            PointD gd2 = this.Data[Index2];
            if (this.RoundMode == PointDRoundMode.by_X)
            {
                num = Math.Sign(gd.X - gd2.X);
                if (num == 0)
                {
                    num = Math.Sign(gd.Y - gd2.Y);
                }
                return num;
            }
            if (this.RoundMode == PointDRoundMode.by_Y)
            {
                num = Math.Sign(gd.Y - gd2.Y);
                if (num == 0)
                {
                    num = Math.Sign(gd.X - gd2.X);
                }
                return num;
            }
            if (this.RoundMode == PointDRoundMode.by_XY)
            {
                return Math.Sign((double) ((gd.X * gd.Y) - (gd2.X * gd2.Y)));
            }
            if (this.RoundMode == PointDRoundMode.by_Distance)
            {
                return Math.Sign(this.PointDToDouble(gd) - this.PointDToDouble(gd2));
            }
            return num;
        }

        /// <summary>
        /// Assumes Data already has at least ASource.Count slots. A scalar source value of 7
        /// becomes the point (7,7). A source of any other type leaves Data unchanged.
        /// </summary>
        protected override void CopyArray(NumericVector ASource)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector vector = (IntegerVector) ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    this.Data[i].X = vector.Data[i];
                    this.Data[i].Y = this.Data[i].X;
                }
            }
            else if (ASource is FloatVector)
            {
                FloatVector vector2 = (FloatVector) ASource;
                for (int j = 0; j < ASource.Count; j++)
                {
                    this.Data[j].X = vector2.Data[j];
                    this.Data[j].Y = this.Data[j].X;
                }
            }
            else if (ASource is DoubleVector)
            {
                DoubleVector vector3 = (DoubleVector) ASource;
                for (int k = 0; k < ASource.Count; k++)
                {
                    this.Data[k].X = vector3.Data[k];
                    this.Data[k].Y = this.Data[k].X;
                }
            }
            else if (ASource is PointDVector)
            {
                PointDVector vector4 = (PointDVector) ASource;
                for (int m = 0; m < ASource.Count; m++)
                {
                    this.Data[m].X = vector4.Data[m].X;
                    this.Data[m].Y = vector4.Data[m].Y;
                }
            }
        }

        /// <summary>
        /// Works like CopyArray, except that item i is read from source position AOrder.Data[i].
        /// AOrder must hold a valid source index for each of the first ASource.Count positions.
        /// </summary>
        protected override void CopyOrderedArray(NumericVector ASource, IntegerVector AOrder)
        {
            if (ASource is IntegerVector)
            {
                IntegerVector vector = (IntegerVector) ASource;
                for (int i = 0; i < ASource.Count; i++)
                {
                    this.Data[i].X = vector.Data[AOrder.Data[i]];
                    this.Data[i].Y = this.Data[i].X;
                }
            }
            else if (ASource is FloatVector)
            {
                FloatVector vector2 = (FloatVector) ASource;
                for (int j = 0; j < ASource.Count; j++)
                {
                    this.Data[j].X = vector2.Data[AOrder.Data[j]];
                    this.Data[j].Y = this.Data[j].X;
                }
            }
            else if (ASource is DoubleVector)
            {
                DoubleVector vector3 = (DoubleVector) ASource;
                for (int k = 0; k < ASource.Count; k++)
                {
                    this.Data[k].X = vector3.Data[AOrder.Data[k]];
                    this.Data[k].Y = this.Data[k].X;
                }
            }
            else if (ASource is PointDVector)
            {
                PointDVector vector4 = (PointDVector) ASource;
                for (int m = 0; m < ASource.Count; m++)
                {
                    this.Data[m].X = vector4.Data[AOrder.Data[m]].X;
                    this.Data[m].Y = vector4.Data[AOrder.Data[m]].Y;
                }
            }
        }

        /// <summary>
        /// Moves every later item one place to the left and then lowers the count. For example,
        /// deleting index 0 from [A,B,C] leaves [B,C].
        /// </summary>
        public override void Delete(int Index)
        {
            for (int i = Index + 1; i < this.Count; i++)
            {
                this.Data[i - 1].X = this.Data[i].X;
                this.Data[i - 1].Y = this.Data[i].Y;
            }
            this.Count--;
        }

        /// <summary>
        /// Swaps the X and Y values of the two slots.
        /// </summary>
        public override void ExchangeItems(int Index1, int Index2)
        {
            PointD gd = this.Data[Index2];
            this.Data[Index2].X = this.Data[Index1].X;
            this.Data[Index2].Y = this.Data[Index1].Y;
            this.Data[Index1].X = gd.X;
            this.Data[Index1].Y = gd.Y;
        }

        /// <summary>
        /// Returns the live backing array, not a copy, so it includes spare slots past Count, and
        /// writes to it change this vector.
        /// </summary>
        public PointD[] GetArray()
        {
            return this.Data;
        }

        /// <summary>
        /// Raises Count first so that the shift loop reaches the new last slot. The loop runs from
        /// the end down to Index+1 so that no item is overwritten before it is moved. For example,
        /// inserting P at index 1 into [A,B] sets Data[2]=B and then Data[1]=P, giving [A,P,B].
        /// </summary>
        public void Insert(int Index, PointD AValue)
        {
            this.Count++;
            for (int i = this.Count - 1; i >= (Index + 1); i--)
            {
                this.Data[i].X = this.Data[i - 1].X;
                this.Data[i].Y = this.Data[i - 1].Y;
            }
            this.Data[Index].X = AValue.X;
            this.Data[Index].Y = AValue.Y;
        }

        /// <summary>
        /// Copies ACount items between ranges that may overlap. A move to a higher index copies
        /// from the back and a move to a lower index copies from the front, so each source item is
        /// read before it is overwritten. For example, moving 2 items from 0 to 1 copies
        /// Data[2]=Data[1] first and then Data[1]=Data[0].
        /// </summary>
        protected override void MoveItems(int IndexFrom, int IndexTo, int ACount)
        {
            if (IndexFrom != IndexTo)
            {
                if (IndexFrom < IndexTo)
                {
                    for (int i = ACount - 1; i >= 0; i--)
                    {
                        this.Data[IndexTo + i].X = this.Data[IndexFrom + i].X;
                        this.Data[IndexTo + i].Y = this.Data[IndexFrom + i].Y;
                    }
                }
                else
                {
                    for (int j = 0; j < ACount; j++)
                    {
                        this.Data[IndexTo + j].X = this.Data[IndexFrom + j].X;
                        this.Data[IndexTo + j].Y = this.Data[IndexFrom + j].Y;
                    }
                }
            }
        }

        /// <summary>
        /// Makes a snapshot first so that every read sees the original positions. After this runs,
        /// Data[j] is the old item at AOrder.Data[j], so AOrder must cover at least Count entries.
        /// </summary>
        public override void Order(IntegerVector AOrder)
        {
            int count = AOrder.Count;
            PointD[] gdArray = new PointD[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                gdArray[i] = this.Data[i];
            }
            for (int j = 0; j < this.Count; j++)
            {
                this.Data[j].X = gdArray[AOrder.Data[j]].X;
                this.Data[j].Y = gdArray[AOrder.Data[j]].Y;
            }
        }

        /// <summary>
        /// Turns a point into one number using the current RoundMode. For example, by_XY turns
        /// (2,3) into 6, and by_Distance turns (3,4) into 5. An unknown mode returns 0.0.
        /// </summary>
        public double PointDToDouble(PointD aPoint)
        {
            if (this.RoundMode == PointDRoundMode.by_X)
            {
                return aPoint.X;
            }
            if (this.RoundMode == PointDRoundMode.by_Y)
            {
                return aPoint.Y;
            }
            if (this.RoundMode == PointDRoundMode.by_XY)
            {
                return (aPoint.X * aPoint.Y);
            }
            if (this.RoundMode == PointDRoundMode.by_Distance)
            {
                return Math.Sqrt((double) ((aPoint.X * aPoint.X) + (aPoint.Y * aPoint.Y)));
            }
            return 0.0;
        }

        /// <summary>
        /// When old items exist, they are copied out and the prefix that fits is copied back into a
        /// new array of NewCount slots. Going from 8 slots to 4 keeps the first 4 items. The copy
        /// covers the whole old array, not just the first OldCount items.
        /// </summary>
        protected override void SetCapacityInternal(int OldCount, int NewCount)
        {
            if (OldCount > 0)
            {
                int length = this.Data.Length;
                PointD[] gdArray = new PointD[length];
                for (int j = 0; j < length; j++)
                {
                    gdArray[j].X = this.Data[j].X;
                    gdArray[j].Y = this.Data[j].Y;
                }
                this.Data = new PointD[NewCount];
                if (length > NewCount)
                {
                    length = NewCount;
                }
                for (int k = 0; k < length; k++)
                {
                    this.Data[k].X = gdArray[k].X;
                    this.Data[k].Y = gdArray[k].Y;
                }
            }
            else
            {
                this.Data = new PointD[NewCount];
            }
        }

        /// <summary>
        /// Bounds come from the array length, not from Count.
        /// </summary>
        public PointD this[int Index]
        {
            get
            {
                return this.Data[Index];
            }
            set
            {
                this.Data[Index] = value;
            }
        }

        /// <summary>
        /// Changing this affects later calls to CompareItems and PointDToDouble, but it does not
        /// re-sort items that are already stored.
        /// </summary>
        public PointDRoundMode RoundMode
        {
            get
            {
                return this.fRoundMode;
            }
            set
            {
                this.fRoundMode = value;
            }
        }
    }
}
