/*
 * Keeps keys in sorted order in a 2-3 tree whose keys live only in the leaves. An internal node
 * holds two or three children plus MiddleMin and RightMin, the smallest key under its middle and
 * right child, and every descent is routed by these. A leaf may carry a sorted list of integer
 * indexes, so one key can be stored under several indexes, and Remove takes them off one at a time
 * before the leaf itself goes. Insert and Remove recurse from the root and report back through out
 * values: a split sibling with its smallest key, a changed subtree minimum, or an underflow that
 * the parent repairs by merging or borrowing. Lookups that find nothing return a sentinel key or
 * NoIndex.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;

/// <summary>
/// Sorted multiset kept as a 2-3 tree, each key may carry a list of indexes
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class SortedMultiSet<T> where T : IComparable<T>
{
    /// <summary>
    /// Index value meaning none: passed to Add and Remove when no index is given, and returned when
    /// nothing was removed or found.
    /// </summary>
    private const int NoIndex = Int32.MinValue + 1;

    /// <summary>
    /// A node is a leaf when Left is null, and then Key and the index list are its content; as an
    /// internal node its children fill Left, Middle and Right in ascending key order and its Key is
    /// not consulted.
    /// </summary>
    private sealed class Node
    {
        // Data
        private IndexCollection indexes;

        public Node Left;

        public Node Middle;

        public Node Right;

        /// <summary>
        /// These initializers call GetUndefinedValue, so creating the first node for a key type
        /// other than int or long throws.
        /// </summary>
        public T Key = GetUndefinedValue();

        public T MiddleMin = GetUndefinedValue();

        public T RightMin = GetUndefinedValue();

        public Node(T key)
        {
            this.Key = key;
        }

        /// <summary>
        /// With NoIndex the leaf gets no index list at all; such a key counts once in AddKeysTo and
        /// is removed outright by RemoveCount.
        /// </summary>
        public Node(T key, int index)
        {
            this.Key = key;
            if (index != NoIndex)
            {
                this.indexes = new IndexCollection();
                AddIndex(index);
            }
        }

        /// <summary>
        /// Inserts the index at its sorted position
        /// </summary>
        private void AddIndex(int index)
        {
            // Inserting at the position FindPosition reports keeps the list in order; indexes[0]
            // is the entry that Floor, Ceiling, Min, Max and RemoveCount with NoIndex report.
            int position = indexes.FindPosition(index, true);
            indexes.Insert(position, index);
        }

        /// <summary>
        /// Takes one index off this leaf, the given one if present or the first one when NoIndex is
        /// passed, and returns it, or NoIndex if nothing went. empty tells the caller to unlink the
        /// leaf. It is also true for a leaf with no index list, so a key added without an index is
        /// dropped on its first Remove, while a request for an index the leaf lacks leaves the leaf
        /// in place.
        /// </summary>
        public int RemoveCount(int index, out bool empty)
        {
            int result = NoIndex;
            if (indexes != null && indexes.GetCount() > 0)
            {
                if (index != NoIndex)
                {
                    result = NoIndex;
                    for (int i = 0; i < indexes.GetCount(); i++)
                    {
                        if (indexes[i] == index)
                        {
                            result = index;
                            indexes.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    result = indexes[0];
                    indexes.RemoveAt(0);
                }
                empty = indexes.GetCount() == 0;
            }
            else
            {
                empty = true;
            }
            return result;
        }

        public bool IsLeaf()
        {
            return Left == null;
        }

        public bool HasRight()
        {
            return Right != null;
        }

        /// <summary>
        /// Keys below MiddleMin go left, keys in [MiddleMin, RightMin) go to the middle and the
        /// rest go right; only the leaf compares for equality.
        /// </summary>
        private bool Search(T key)
        {
            if (IsLeaf())
            {
                return Key.Equals(key);
            }
            if (key.CompareTo(MiddleMin) < 0)
            {
                return Left.Search(key);
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    return Middle.Search(key);
                }
                return Right.Search(key);
            }
            return Middle.Search(key);
        }

        /// <summary>
        /// Adds a new leaf beside at most two existing leaf children, keeping them ordered, and
        /// recomputes both separators from the children's keys. low is set to the key only when the
        /// new leaf becomes Left, signalling a new subtree minimum; for children 20 and 30 and key
        /// 10 the result is Left 10, Middle 20, Right 30, MiddleMin 20, RightMin 30 and low 10.
        /// </summary>
        private void InsertChild(T key, int index, out T low, out T high)
        {
            low = GetUndefinedValue();
            high = GetUndefinedValue();
            Node leaf = new Node(key, index);
            if (Left == null)
            {
                Left = leaf;
                low = key;
                return;
            }
            if (Left.Key.CompareTo(key) > 0)
            {
                Right = Middle;
                Middle = Left;
                Left = leaf;
                low = key;
            }
            else if (Middle != null)
            {
                if (Middle.Key.CompareTo(key) > 0)
                {
                    Right = Middle;
                    Middle = leaf;
                }
                else
                {
                    Right = leaf;
                }
            }
            else
            {
                Middle = leaf;
            }

            if (Middle != null)
            {
                MiddleMin = Middle.Key;
            }
            else
            {
                MiddleMin = GetUndefinedValue();
            }

            if (Right != null)
            {
                RightMin = Right.Key;
            }
            else
            {
                RightMin = GetUndefinedValue();
            }
        }

        /// <summary>
        /// Called with three leaf children, so the new leaf makes four: the lowest two stay here
        /// and the highest two move to a fresh sibling, each ending with two children. For leaves
        /// 10, 20, 30 and key 25 this node keeps 10 and 20 and the sibling takes 25 and 30; low
        /// returns 10 and high returns 25, the sibling's smallest key, which the parent uses as its
        /// separator.
        /// </summary>
        private Node Split(T key, int index, out T low, out T high)
        {
            Node sibling = new Node(GetUndefinedValue());
            Node leaf = new Node(key, index);
            if (key.CompareTo(Left.Key) < 0)
            {
                sibling.Left = Middle;
                sibling.Middle = Right;
                Middle = Left;
                Left = leaf;
            }
            else if (key.CompareTo(Left.Key) > 0 && key.CompareTo(Middle.Key) < 0)
            {
                sibling.Left = Middle;
                sibling.Middle = Right;
                Middle = leaf;
            }
            else if (key.CompareTo(Middle.Key) > 0 && key.CompareTo(Right.Key) < 0)
            {
                sibling.Left = leaf;
                sibling.Middle = Right;
            }
            else
            {
                sibling.Left = Right;
                sibling.Middle = leaf;
            }
            Right = null;
            RightMin = GetUndefinedValue();
            MiddleMin = Middle.Key;
            sibling.MiddleMin = sibling.Middle.Key;
            low = Left.Key;
            high = sibling.Left.Key;
            return sibling;
        }

        /// <summary>
        /// Runs on a node whose children are leaves, where MiddleMin and RightMin equal the middle
        /// and right keys. A key already present only gains the index and null is returned;
        /// otherwise a node with three children splits and one with fewer takes the new leaf
        /// directly.
        /// </summary>
        private Node InsertLeaf(T key, int index, out T low, out T high)
        {
            low = GetUndefinedValue();
            high = GetUndefinedValue();
            if (Left != null && Left.Key.Equals(key))
            {
                if (index != NoIndex)
                {
                    Left.AddIndex(index);
                }
                return null;
            }
            if (MiddleMin.Equals(key))
            {
                if (index != NoIndex)
                {
                    Middle.AddIndex(index);
                }
                return null;
            }
            if (RightMin.Equals(key))
            {
                if (index != NoIndex)
                {
                    Right.AddIndex(index);
                }
                return null;
            }
            if (HasRight())
            {
                return Split(key, index, out low, out high);
            }
            InsertChild(key, index, out low, out high);
            return null;
        }

        public Node CloneShallow()
        {
            Node copy = new Node(Key);
            if (indexes != null)
            {
                copy.indexes = new IndexCollection();
                copy.indexes.Assign((SortableArrayBase)indexes);
            }
            return copy;
        }

        /// <summary>
        /// Inserts the key, returns the new sibling when this node had to be split
        /// </summary>
        public Node Insert(T key, int index, out T low, out T high)
        {
            // Only a root that is a single leaf reaches here, because internal nodes with leaf
            // children use InsertLeaf. A different key turns it into an internal node by moving a
            // copy of itself down as Left and adding the new leaf beside it; the same key only
            // gains the index.
            if (IsLeaf())
            {
                if (!Key.Equals(key))
                {
                    Left = CloneShallow();
                    InsertLeaf(key, index, out low, out high);
                }
                else
                {
                    if (index != NoIndex)
                    {
                        AddIndex(index);
                    }
                    low = Key;
                    high = Key;
                }
                return null;
            }

            if (Left.IsLeaf())
            {
                return InsertLeaf(key, index, out low, out high);
            }

            // From slot 1, low passes upward unchanged because a new minimum of Left is also this
            // node's minimum; from slots 2 and 3, a changed minimum only moves the separator here,
            // so low is cleared.
            Node split = null;
            int slot = ChildSlot(key);
            if (slot == 1)
            {
                split = Left.Insert(key, index, out low, out high);
            }
            else if (slot == 2)
            {
                split = Middle.Insert(key, index, out low, out high);
                if (!IsSentinel(low))
                {
                    MiddleMin = low;
                    low = GetUndefinedValue();
                }
            }
            else
            {
                split = Right.Insert(key, index, out low, out high);
                if (!IsSentinel(low))
                {
                    RightMin = low;
                    low = GetUndefinedValue();
                }
            }

            if (split == null)
            {
                return null;
            }

            // With two children the split sibling is absorbed: if MiddleMin exceeds high the split
            // came from Left and slides in before Middle, otherwise it came from Middle and
            // becomes Right.
            if (Right == null)
            {
                if (MiddleMin.CompareTo(high) > 0)
                {
                    Right = Middle;
                    RightMin = MiddleMin;
                    Middle = split;
                    MiddleMin = high;
                }
                else
                {
                    Right = split;
                    RightMin = high;
                }
                return null;
            }

            // With three children, the four subtrees are shared two and two with a new sibling,
            // and high is rewritten to the smallest key under that sibling so the parent can place
            // it. For separators 20 and 30 and a split from Right with high 40, this node keeps
            // Left and Middle, the sibling takes the old Right and the split with MiddleMin 40,
            // and high becomes 30.
            Node sibling = new Node(GetUndefinedValue());
            low = GetUndefinedValue();
            if (MiddleMin.CompareTo(high) > 0)
            {
                sibling.Left = Middle;
                sibling.Middle = Right;
                sibling.MiddleMin = RightMin;
                Middle = split;
                T tmp = MiddleMin;
                MiddleMin = high;
                high = tmp;
            }
            else if (RightMin.CompareTo(high) > 0)
            {
                sibling.Left = split;
                sibling.Middle = Right;
                sibling.MiddleMin = RightMin;
            }
            else
            {
                sibling.Left = Right;
                sibling.Middle = split;
                sibling.MiddleMin = high;
                high = RightMin;
            }
            Right = null;
            RightMin = GetUndefinedValue();
            return sibling;
        }

        /// <summary>
        /// For three leaf children: removes from the matching leaf and, if it emptied, shifts the
        /// later leaves left and drops the last slot, leaving two children so no underflow is
        /// possible. low always comes back as the current leftmost key.
        /// </summary>
        private int RemoveFromFull(T key, int index, out T low)
        {
            low = Left.Key;
            bool emptied = false;
            int result = NoIndex;
            if (Left.Key.Equals(key))
            {
                result = Left.RemoveCount(index, out emptied);
                if (emptied)
                {
                    Left = Middle;
                    Middle = Right;
                }
            }
            else if (Middle.Key.Equals(key))
            {
                result = Middle.RemoveCount(index, out emptied);
                if (emptied)
                {
                    Middle = Right;
                }
            }
            else if (Right.Key.Equals(key))
            {
                result = Right.RemoveCount(index, out emptied);
            }

            if (emptied)
            {
                Right = null;
                RightMin = GetUndefinedValue();
                MiddleMin = Middle.Key;
                low = Left.Key;
            }
            return result;
        }

        /// <summary>
        /// For two leaf children: returns true when a leaf emptied and only one child remains,
        /// which the caller treats as underflow; the removed index goes out through result.
        /// </summary>
        private bool RemoveFromPair(T key, int index, out T low, out int result)
        {
            low = Left.Key;
            bool emptied = false;
            result = NoIndex;
            if (Left.Key.Equals(key))
            {
                result = Left.RemoveCount(index, out emptied);
                if (emptied)
                {
                    Left = Middle;
                }
            }
            else if (Middle.Key.Equals(key))
            {
                result = Middle.RemoveCount(index, out emptied);
            }

            if (emptied)
            {
                Middle = null;
                MiddleMin = GetUndefinedValue();
                low = Left.Key;
            }
            return emptied;
        }

        private int RemoveLeaf(T key, int index, out T low, out bool underflow)
        {
            low = GetUndefinedValue();
            underflow = false;
            int result = NoIndex;
            if (!HasRight())
            {
                if (RemoveFromPair(key, index, out low, out result))
                {
                    underflow = true;
                }
            }
            else
            {
                result = RemoveFromFull(key, index, out low);
            }
            return result;
        }

        /// <summary>
        /// Merges two neighbouring children or moves a child between them
        /// </summary>
        private void Merge(Node left, Node right, ref T separator, out bool merged)
        {
            // Repairs two adjacent children where one is down to a single child; separator is the
            // parent's key between them and is updated in place when a child moves across. A null
            // left.Middle marks left as the short one, otherwise right is. If the other node has
            // two children both merge into one node of three and merged tells the parent to drop
            // right; if it has three, its nearest child is lent and separator becomes the new
            // smallest key under right.
            merged = false;
            if (left.Middle == null)
            {
                if (right.Right == null)
                {
                    merged = true;
                    left.Middle = right.Left;
                    left.MiddleMin = separator;
                    left.Right = right.Middle;
                    left.RightMin = right.MiddleMin;
                    return;
                }
                left.Middle = right.Left;
                left.MiddleMin = separator;
                right.Left = right.Middle;
                separator = right.MiddleMin;
                right.Middle = right.Right;
                right.MiddleMin = right.RightMin;
                right.Right = null;
                right.RightMin = GetUndefinedValue();
                return;
            }

            if (left.Right == null)
            {
                merged = true;
                left.Right = right.Left;
                left.RightMin = separator;
                return;
            }

            right.Middle = right.Left;
            right.MiddleMin = separator;
            right.Left = left.Right;
            separator = left.RightMin;
            left.Right = null;
            left.RightMin = GetUndefinedValue();
        }

        /// <summary>
        /// Returns 1 for Left, 2 for Middle and 3 for Right, using the same ranges as Search; with
        /// MiddleMin 20 and RightMin 30, key 19 gives 1, 25 gives 2 and 30 gives 3.
        /// </summary>
        private int ChildSlot(T key)
        {
            int slot = 1;
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0 && Middle != null)
                {
                    slot = 2;
                }
                else if (key.CompareTo(RightMin) >= 0)
                {
                    slot = 3;
                }
            }
            else if (Middle != null && key.CompareTo(MiddleMin) >= 0)
            {
                slot = 2;
            }
            return slot;
        }

        /// <summary>
        /// An underflowing child is repaired with its left neighbour, or with Middle when Left
        /// itself underflowed. After a merge this node loses a child, moving Right into Middle
        /// where needed, and underflow is reported upward when only Left remains. low carries a new
        /// minimum upward only from slot 1.
        /// </summary>
        public int Remove(T key, int index, out T low, out bool underflow)
        {
            low = GetUndefinedValue();
            underflow = false;
            if (Left.IsLeaf())
            {
                return RemoveLeaf(key, index, out low, out underflow);
            }

            bool merged = false;
            int result = NoIndex;
            int slot = ChildSlot(key);
            if (slot == 1)
            {
                result = Left.Remove(key, index, out low, out underflow);
                if (underflow)
                {
                    Merge(Left, Middle, ref MiddleMin, out merged);
                    if (merged)
                    {
                        Middle = Right;
                        MiddleMin = RightMin;
                    }
                }
            }
            else if (slot == 2)
            {
                result = Middle.Remove(key, index, out low, out underflow);
                if (!IsSentinel(low))
                {
                    MiddleMin = low;
                }
                if (underflow)
                {
                    Merge(Left, Middle, ref MiddleMin, out merged);
                    if (merged)
                    {
                        Middle = Right;
                        MiddleMin = RightMin;
                    }
                }
                low = GetUndefinedValue();
            }
            else
            {
                result = Right.Remove(key, index, out low, out underflow);
                if (!IsSentinel(low))
                {
                    RightMin = low;
                }
                if (underflow)
                {
                    Merge(Middle, Right, ref RightMin, out merged);
                }
                low = GetUndefinedValue();
            }

            if (merged)
            {
                Right = null;
                RightMin = GetUndefinedValue();
            }
            underflow = Middle == null;
            return result;
        }

        public bool Contains(T key)
        {
            return Search(key);
        }

        /// <summary>
        /// Largest stored key not above key, or the sentinel. One descent suffices: Middle and
        /// Right are entered only when their smallest key is at most key, and a miss in Left means
        /// nothing smaller exists.
        /// </summary>
        public T Floor(T key)
        {
            if (IsLeaf())
            {
                if (key.CompareTo(Key) >= 0)
                {
                    return Key;
                }
                return GetUndefinedValue();
            }
            if (key.CompareTo(MiddleMin) < 0)
            {
                return Left.Floor(key);
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    return Middle.Floor(key);
                }
                return Right.Floor(key);
            }
            return Middle.Floor(key);
        }

        public T Floor(T key, out int index)
        {
            if (IsLeaf())
            {
                index = NoIndex;
                if (key.CompareTo(Key) >= 0)
                {
                    if (indexes != null && indexes.GetCount() > 0)
                    {
                        index = indexes[0];
                    }
                    return Key;
                }
                return GetUndefinedValue();
            }
            if (key.CompareTo(MiddleMin) < 0)
            {
                return Left.Floor(key, out index);
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    return Middle.Floor(key, out index);
                }
                return Right.Floor(key, out index);
            }
            return Middle.Floor(key, out index);
        }

        /// <summary>
        /// Smallest stored key not below key, or the sentinel. The routed child may hold only
        /// smaller keys, so a miss falls through to the next child, whose minimum then answers:
        /// with leaves 10, 20, 30, Ceiling(15) misses at leaf 10 and returns 20 from Middle.
        /// </summary>
        public T Ceiling(T key)
        {
            if (IsLeaf())
            {
                if (Key.CompareTo(key) >= 0)
                {
                    return Key;
                }
                return GetUndefinedValue();
            }
            T found;
            if (key.CompareTo(MiddleMin) < 0)
            {
                found = Left.Ceiling(key);
                if (IsSentinel(found))
                {
                    return Middle.Ceiling(key);
                }
                return found;
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    found = Middle.Ceiling(key);
                    if (IsSentinel(found))
                    {
                        return Right.Ceiling(key);
                    }
                    return found;
                }
                return Right.Ceiling(key);
            }
            return Middle.Ceiling(key);
        }

        public T Ceiling(T key, out int index)
        {
            if (IsLeaf())
            {
                index = NoIndex;
                if (Key.CompareTo(key) >= 0)
                {
                    if (indexes != null && indexes.GetCount() > 0)
                    {
                        index = indexes[0];
                    }
                    return Key;
                }
                return GetUndefinedValue();
            }
            T found;
            if (key.CompareTo(MiddleMin) < 0)
            {
                found = Left.Ceiling(key, out index);
                if (IsSentinel(found))
                {
                    return Middle.Ceiling(key, out index);
                }
                return found;
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    found = Middle.Ceiling(key, out index);
                    if (IsSentinel(found))
                    {
                        return Right.Ceiling(key, out index);
                    }
                    return found;
                }
                return Right.Ceiling(key, out index);
            }
            return Middle.Ceiling(key, out index);
        }

        /// <summary>
        /// Follows Right when present, else Middle, down to the last leaf; the out index is that
        /// leaf's first index or NoIndex.
        /// </summary>
        public T Max(out int index)
        {
            if (IsLeaf())
            {
                if (indexes != null && indexes.GetCount() > 0)
                {
                    index = indexes[0];
                }
                else
                {
                    index = NoIndex;
                }
                return Key;
            }
            if (Right != null)
            {
                return Right.Max(out index);
            }
            return Middle.Max(out index);
        }

        public T Max()
        {
            int index;
            return Max(out index);
        }

        public T Min(out int index)
        {
            if (IsLeaf())
            {
                if (indexes != null && indexes.GetCount() > 0)
                {
                    index = indexes[0];
                }
                else
                {
                    index = NoIndex;
                }
                return Key;
            }
            return Left.Min(out index);
        }

        public T Min()
        {
            int index;
            return Min(out index);
        }

        /// <summary>
        /// Adds the key once for every index it carries
        /// </summary>
        public void AddKeysTo(List<T> keys)
        {
            if (indexes != null)
            {
                for (int i = 0; i < indexes.GetCount(); i++)
                {
                    keys.Add(Key);
                }
                return;
            }
            keys.Add(Key);
        }

        /// <summary>
        /// Returns the leaf's own index list rather than a new one, so changes to it change the
        /// tree; null when the key is absent or was stored without indexes.
        /// </summary>
        public IndexCollection FindCounts(T key)
        {
            if (IsLeaf())
            {
                if (Key.Equals(key))
                {
                    return indexes;
                }
                return null;
            }
            if (key.CompareTo(MiddleMin) < 0)
            {
                return Left.FindCounts(key);
            }
            if (Right != null)
            {
                if (key.CompareTo(MiddleMin) >= 0 && key.CompareTo(RightMin) < 0)
                {
                    return Middle.FindCounts(key);
                }
                return Right.FindCounts(key);
            }
            return Middle.FindCounts(key);
        }
    }

    private Node rootNode;

    #region Generics Setup
    /// <summary>
    /// Static per closed type, so SortedMultiSet&lt;int&gt; and SortedMultiSet&lt;long&gt; each
    /// resolve their own sentinel on first use.
    /// </summary>
    private static bool init = false;

    private static T UndefinedValue = default(T);

    /// <summary>
    /// The sentinel is one above the type's minimum, Int32.MinValue + 1 for int and Int64.MinValue
    /// + 1 for long; any other T throws.
    /// </summary>
    private static T GetUndefinedValue()
    {
        if (!init)
        {
            init = true;

            if (typeof(T) == typeof(int))
            {
                UndefinedValue = (T)(object)(Int32.MinValue + 1);
            }
            else if (typeof(T) == typeof(long))
            {
                UndefinedValue = (T)(object)(Int64.MinValue + 1);
            }
            else
            {
                throw new Exception("Unsupported type passed to generic KDTree " + typeof(T).ToString());
            }
        }
        return UndefinedValue;
    }

    public static bool IsSentinel(T element)
    {
        return element.Equals(GetUndefinedValue());
    }

    public static bool IsSentinel(int element)
    {
        return element == NoIndex;
    }
    #endregion

    #region Tree Implementation

    /// <summary>
    /// An empty tree starts as a single leaf root. When the root splits, a new root is placed over
    /// the old root and the sibling with highSplit as separator, so the tree gains height only at
    /// the top and all leaves stay at equal depth.
    /// </summary>
    public void Add(T e, int index)
    {
        T lowSplit = SortedMultiSet<T>.GetUndefinedValue();
        T highSplit = SortedMultiSet<T>.GetUndefinedValue();

        if (this.rootNode != null)
        {
            Node split = rootNode.Insert(e, index, out lowSplit, out highSplit);

            if (split != null)
            {
                Node tmp = this.rootNode;
                this.rootNode = new Node(GetUndefinedValue());
                this.rootNode.Left = tmp;
                this.rootNode.Middle = split;
                this.rootNode.MiddleMin = highSplit;
            }
        }
        else
        {
            this.rootNode = new Node(e, index);
        }
    }

    public void Add(T e)
    {
        Add(e, NoIndex);
    }

    public int Remove(T e)
    {
        return Remove(e, NoIndex);
    }

    /// <summary>
    /// Returns the index taken off, or NoIndex when nothing was removed or the key had no index
    /// list. A single-leaf root is handled here because Node.Remove expects children; when the root
    /// is left with one child, that child becomes the root.
    /// </summary>
    public int Remove(T e, int index)
    {
        int tmp = NoIndex;

        if (this.rootNode == null)
        {
            return tmp;
        }

        if (this.rootNode.IsLeaf())
        {
            if (this.rootNode.Key.Equals(e))
            {
                bool emptied;
                tmp = this.rootNode.RemoveCount(index, out emptied);
                if (emptied)
                {
                    this.rootNode = null;
                }
            }
        }
        else
        {
            T low;
            bool underflow;
            tmp = this.rootNode.Remove(e, index, out low, out underflow);
            if (underflow)
            {
                this.rootNode = this.rootNode.Left;
            }
        }

        return tmp;
    }

    public bool Contains(T e)
    {
        return this.rootNode != null && rootNode.Contains(e);
    }

    public void Clear()
    {
        this.rootNode = null;
    }

    public void CopyItems(List<T> items)
    {
        CopyItems(items, true);
    }

    private void FlattenLowToHigh(Node node, List<T> items)
    {
        if (!node.IsLeaf())
        {
            FlattenLowToHigh(node.Left, items);
            if (node.Middle != null)
            {
                FlattenLowToHigh(node.Middle, items);
            }
            if (node.Right != null)
            {
                FlattenLowToHigh(node.Right, items);
            }
        }
        else
        {
            node.AddKeysTo(items);
        }
    }

    private void FlattenHighToLow(Node node, List<T> items)
    {
        if (!node.IsLeaf())
        {
            if (node.Right != null)
            {
                FlattenHighToLow(node.Right, items);
            }
            if (node.Middle != null)
            {
                FlattenHighToLow(node.Middle, items);
            }
            FlattenHighToLow(node.Left, items);
        }
        else
        {
            node.AddKeysTo(items);
        }
    }

    /// <summary>
    /// Clears items first, then lists keys ascending when low is true and descending otherwise,
    /// repeating each key once per index it carries.
    /// </summary>
    public void CopyItems(List<T> items, bool low)
    {
        items.Clear();
        if (this.rootNode == null)
        {
            return;
        }
        if (low)
        {
            FlattenLowToHigh(this.rootNode, items);
        }
        else
        {
            FlattenHighToLow(this.rootNode, items);
        }
    }

    /// <summary>
    /// Writes one line per node, indented one tab per level: internal nodes show their separators,
    /// leaves their key.
    /// </summary>
    private void FlattenHelper(string pad, Node node, List<string> strTree)
    {
        if (node == null)
        {
            return;
        }

        string nodeStr;

        if (!node.IsLeaf())
        {
            nodeStr = string.Format("[ {0} ]", node.MiddleMin);
            if (node.Right != null)
            {
                nodeStr += string.Format(" + [{0}]", node.RightMin);
            }
            strTree.Add(pad + nodeStr);
            FlattenHelper(pad + "\t", node.Left, strTree);
            FlattenHelper(pad + "\t", node.Middle, strTree);
            FlattenHelper(pad + "\t", node.Right, strTree);
        }
        else
        {
            nodeStr = string.Format("[ {0} ]", node.Key);
            strTree.Add(pad + nodeStr);
        }
    }

    public void Dump(List<string> str)
    {
        FlattenHelper(string.Empty, rootNode, str);
    }

    public T Floor(T key)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Floor(key);
        }
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public T Floor(T key, out int index)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Floor(key, out index);
        }
        index = NoIndex;
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public T Ceiling(T key)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Ceiling(key);
        }
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public T Ceiling(T key, out int index)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Ceiling(key, out index);
        }
        index = NoIndex;
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public IndexCollection GetValues(T key)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.FindCounts(key);
        }
        return null;
    }

    public T Max(out int index)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Max(out index);
        }
        index = NoIndex;
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public T Max()
    {
        int a;
        return Max(out a);
    }

    public T Min(out int index)
    {
        if (this.rootNode != null)
        {
            return this.rootNode.Min(out index);
        }
        index = NoIndex;
        return SortedMultiSet<T>.GetUndefinedValue();
    }

    public T Min()
    {
        int a;
        return Min(out a);
    }

    /// <summary>
    /// Each node gets its key, separators and a new index list filled through Assign, and its
    /// children are copied recursively, so the copy shares no nodes with the source.
    /// </summary>
    private Node CopyHelper(Node node)
    {
        if (node == null)
        {
            return null;
        }

        Node newNode = node.CloneShallow();

        newNode.MiddleMin = node.MiddleMin;
        newNode.RightMin = node.RightMin;
        newNode.Left = CopyHelper(node.Left);
        newNode.Middle = CopyHelper(node.Middle);
        newNode.Right = CopyHelper(node.Right);

        return newNode;
    }

    public void CopyFrom(SortedMultiSet<T> tree)
    {
        this.rootNode = CopyHelper(tree.rootNode);
    }

    public bool IsEmpty()
    {
        return this.rootNode == null;
    }

    #endregion
}
