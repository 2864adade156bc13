/*
 * Keeps a set of non-null values in a hash table built from two arrays: buckets holds, for each
 * bucket, the index of the first entry in its chain, and entries holds each value with its cached
 * hash and the index of the next entry. Insert, FindEntry and Remove each mask the comparer's
 * hash, pick a bucket by modulo and walk that chain with the comparer. Removed slots are linked
 * into a free list and reused before the arrays grow through Resize. The untyped ISet members pass
 * their arguments through ConvertToValue and then take the same typed paths. Serialization writes
 * the comparer and the live values, and the table is rebuilt only in OnDeserialization, after the
 * deserialization constructor has cached the info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// Represents a set of values.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    [Serializable]
    public sealed class GenericSet<TValue> : Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue>, ISet, IDeserializationCallback, ISerializable
    {
        /// <summary>
        /// Keys under which GetObjectData writes and OnDeserialization reads back; both sides use
        /// these constants, so renaming one changes the stored format.
        /// </summary>
        private const string BucketsLengthName = "buckets.Length";
        private const string ContentName = "entries[]";
        private const string ComparerName = "comparer";

        // See HashSet<T>.Slot
        struct Entry
        {
            /// <summary>
            /// CopyTo, Any, RetainAll and the Enumerator all skip free slots by testing hashCode
            /// &gt;= 0, which works because live hashes are masked to be non-negative.
            /// </summary>
            internal int hashCode; // Lower 31 bits of hash code, -1 if unused
            internal int next; // Index of next entry, -1 if last
            internal TValue value; // Value of entry
        }

        // See HashSet<T>.fields
        private int[] buckets;
        /// <summary>
        /// Slots 0 to count - 1 are either live or on the free list; slots at count and above have
        /// never been used.
        /// </summary>
        private Entry[] entries;
        /// <summary>
        /// High-water mark of used slots, which does not drop on Remove; with count 5 and freeCount
        /// 2, Count is 3.
        /// </summary>
        private int count;
        /// <summary>
        /// Head of the chain of free slots, linked through Entry.next, or -1 when there are none;
        /// slots are taken back in last-freed-first order.
        /// </summary>
        private int freeList;
        private int freeCount;
        private object syncRoot;
        /// <summary>
        /// Set only between the deserialization constructor and OnDeserialization, and cleared
        /// again once the table is rebuilt.
        /// </summary>
        private SerializationInfo serializationInfo;

        private IEqualityComparer<TValue> comparer;

        public GenericSet()
            : this(0, null)
        {
        }

        public GenericSet(int capacity)
            : this(capacity, null)
        {
        }

        public GenericSet(IEqualityComparer<TValue> comparer)
            : this(0, comparer)
        {
        }

        /// <summary>
        /// Allocates the arrays first; a null comparer is replaced with the one
        /// ComparerFactory.Create returns, so comparer is never null after construction.
        /// </summary>
        public GenericSet(int capacity, IEqualityComparer<TValue> comparer)
        {
            Initialize(capacity);
            if (comparer == null)
            {
                comparer = ComparerFactory.Create<TValue>();
            }
            this.comparer = comparer;
        }

        /// <summary>
        /// Sizes the table from the array length up front, so that the following AddAll has less
        /// reason to call Resize.
        /// </summary>
        public GenericSet(TValue[] array, IEqualityComparer<TValue> comparer)
            : this(array != null ? array.Length : 0, comparer)
        {
            AddAll(array);
        }

        public GenericSet(TValue[] array)
            : this(array, null)
        {
        }

        public GenericSet(ICollection<TValue> collection, IEqualityComparer<TValue> comparer)
            : this(collection != null ? collection.Count : 0, comparer)
        {
            AddAll(collection);
        }

        public GenericSet(ICollection<TValue> collection)
            : this(collection, null)
        {
        }

        public GenericSet(Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue> set)
            : this(set, null)
        {
        }

        public GenericSet(Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue> set, IEqualityComparer<TValue> comparer)
            : this(set != null ? set.Count : 0, comparer)
        {
            // This check runs only after the chained constructor has already built an empty table
            // with capacity 0.
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }
            foreach (TValue value in set)
            {
                Add(value);
            }
        }

        public IEqualityComparer<TValue> Comparer
        {
            get { return comparer; }
        }

        public void CopyTo(List<TValue> array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Raising the capacity up front means the appends in the second loop do not make the
            // list regrow.
            if (array.Capacity < index + Count)
            {
                array.Capacity = index + Count;
            }

            int count = this.count;
            Entry[] entries = this.entries;
            int i = 0;
            // Overwrites items already in the list from index on, and stops once index reaches
            // array.Count; with a list of 3 items, index 1 and 4 live values, positions 1 and 2
            // are overwritten and the remaining 2 values go to the second loop.
            for (; (i < count) && (index < array.Count); i++)
            {
                if (entries[i].hashCode >= 0)
                {
                    array[index++] = entries[i].value;
                }
            }

            // Appends whatever the first loop could not place. If index started at or beyond
            // array.Count, every value is appended after the list's last item.
            for (; i < count; i++)
            {
                if (entries[i].hashCode >= 0)
                    array.Add(entries[i].value);
            }
        }

        public void CopyTo(ArrayList array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Capacity < index + Count)
            {
                array.Capacity = index + Count;
            }

            int count = this.count;
            Entry[] entries = this.entries;
            int i = 0;
            // Same two-phase copy as the List overload: overwrite existing slots, then append the
            // rest.
            for (; (i < count) && (index < array.Count); i++)
            {
                if (entries[i].hashCode >= 0)
                {
                    array[index++] = entries[i].value;
                }
            }

            // add more entries if necessary, up to Count
            for (; i < count; i++)
            {
                if (entries[i].hashCode >= 0)
                    array.Add(entries[i].value);
            }
        }

        private GenericSet(SerializationInfo info, StreamingContext context)
        {
            // We can't do anything with the keys and values until the entire graph has been
            // deserialized and we have a resonable estimate that GetHashCode is not going to
            // fail.  For the time being, we'll just cache this.  The graph is not valid until
            // OnDeserialization has been called.
            serializationInfo = info;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The comparer is stored with the data because OnDeserialization needs it before it
            // can rehash any value.
            info.AddValue(ComparerName, comparer, typeof(IEqualityComparer<TValue>));

            // The bucket-array length is stored rather than Count; OnDeserialization uses it to
            // size both new arrays.
            info.AddValue(BucketsLengthName, buckets == null ? 0 : buckets.Length);
            if (buckets != null)
            {
                // Sized to Count, so CopyTo fills it with exactly the live values and no free
                // slots.
                TValue[] array = new TValue[Count];
                CopyTo(array, 0);
                info.AddValue(ContentName, array, typeof(TValue[]));
            }
        }

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // Returns early when the set was not built by the deserialization constructor, or when
            // the callback has already run once.
            if (serializationInfo == null)
            {
                return;
            }

            int bucketsLength = serializationInfo.GetInt32(BucketsLengthName);
            // Read before any Insert call, because Insert hashes and compares through this
            // comparer.
            comparer = (IEqualityComparer<TValue>)serializationInfo.GetValue(ComparerName, typeof(IEqualityComparer<TValue>));

            if (bucketsLength != 0)
            {
                // Every bucket must start at -1, since -1 is what ends a chain walk.
                buckets = new int[bucketsLength];
                for (int i = 0; i < buckets.Length; i++)
                {
                    buckets[i] = -1;
                }
                // count and freeCount are still 0 here because the deserialization constructor
                // only cached the info, so the inserts start filling slots from 0.
                entries = new Entry[bucketsLength];
                freeList = -1;

                TValue[] array = (TValue[])serializationInfo.GetValue(ContentName, typeof(TValue[]));
                if (array == null)
                {
                    throw new SerializationException("Failed to deserialize content");
                }

                // Values are rehashed with the restored comparer rather than placed in their old
                // slots. Insert resizes if there are more values than bucketsLength.
                for (int i = 0; i < array.Length; i++)
                {
                    Insert(array[i]);
                }
            }
            else
            {
                buckets = null;
            }

            // Clearing the cached info lets it be collected and makes a repeated callback do
            // nothing.
            serializationInfo = null;
        }

        public bool Empty
        {
            // True when every used slot is on the free list, which is the same as Count being 0.
            get { return count == freeCount; }
        }

        public bool ContainsAll(ICollection<TValue> others)
        {
            // A set of distinct values that is larger than this one cannot be fully contained, so
            // the element-by-element check is skipped. This shortcut is taken only for the ISet
            // interface, because another collection may hold duplicates.
            if (others.Count > Count && others is Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue>)
            {
                return false;
            }
            foreach (TValue value in others)
            {
                if (!Contains(value))
                {
                    return false;
                }
            }

            return true;
        }

        public bool AddAll(ICollection<TValue> others)
        {
            bool result = false;
            foreach (TValue value in others)
            {
                // The |= keeps a true result once any value was actually added; values that were
                // already present return false from Insert.
                result |= Insert(value);
            }
            return result;
        }

        public bool AddAll(Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue> others)
        {
            bool result = false;
            foreach (TValue value in others)
            {
                result |= Insert(value);
            }
            return result;
        }

        public bool AddAll(TValue[] others)
        {
            bool result = false;
            for (int i = 0; i != others.Length; i++)
            {
                result |= Insert(others[i]);
            }
            return result;
        }

        public bool RetainAll(ICollection<TValue> others)
        {
            bool result = false;
            // Walking slots by index is stable while removing, because Remove only marks a slot
            // free and never moves other entries or changes count.
            int count = this.count;
            Entry[] entries = this.entries;
            for (int i = 0; i < count; i++)
            {
                if (entries[i].hashCode >= 0)
                {
                    TValue value = entries[i].value;
                    // Each membership test goes through the other collection's Contains, so its
                    // cost depends on that collection's type.
                    if (!others.Contains(value))
                    {
                        result |= Remove(value);
                    }
                }
            }
            return result;
        }

        public bool RemoveAll(ICollection<TValue> others)
        {
            bool result = false;
            foreach (TValue value in others)
            {
                result |= Remove(value);
            }
            return result;
        }

        // called in ISet<TValue>, configured to have the semantic of 'Add'-call
        public void Add(TValue value)
        {
            Insert(value);
        }

        public void Clear()
        {
            if (this.count > 0)
            {
                // Only runs when a slot was ever used; after Clear, count is 0 again and new
                // inserts start from slot 0.
                for (int i = 0; i < buckets.Length; i++)
                {
                    buckets[i] = -1;
                }
                // Clears only the used part of entries so that removed values are no longer
                // referenced.
                Array.Clear(entries, 0, count);
                freeList = -1;
                this.count = 0;
                freeCount = 0;
            }
        }

        public bool Contains(TValue value)
        {
            return FindEntry(value) >= 0;
        }

        public bool TryGetContained(TValue key, out TValue value)
        {
            int index = FindEntry(key);
            if (index >= 0)
            {
                // Returns the stored instance, which can differ from key when the comparer treats
                // distinct objects as equal.
                value = entries[index].value;
                return true;
            }
            value = default(TValue);
            return false;
        }

        public void CopyTo(TValue[] array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Only index itself is checked here; the array must also have room for Count values
            // from index on.
            if (index < 0 || index > array.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            int count = this.count;
            Entry[] entries = this.entries;
            for (int i = 0; i < count; i++)
            {
                // index advances only for live slots, so the values are packed without gaps.
                if (entries[i].hashCode >= 0) array[index++] = entries[i].value;
            }
        }

        public int Count
        {
            get { return this.count - this.freeCount; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public TValue Any
        {
            get
            {
                // Returns the value in the lowest-numbered live slot. On an empty set it returns
                // default(TValue), which cannot be told apart from a stored default value.
                for (int i = 0; i < this.count; i++)
                {
                    if (entries[i].hashCode >= 0)
                    {
                        return entries[i].value;
                    }
                }
                return default(TValue);
            }
        }


        public bool Remove(TValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (buckets != null)
            {
                // The mask clears the sign bit, so the modulo gives a valid bucket; a hash of -5
                // becomes 2147483643, and with 7 buckets that value lands in bucket 4.
                int hashCode = comparer.GetHashCode(value) & 0x7FFFFFFF;
                int bucket = hashCode % buckets.Length;
                int last = -1;
                // last trails one step behind i, so the matched entry can be unlinked from its
                // predecessor.
                for (int i = buckets[bucket]; i >= 0; last = i, i = entries[i].next)
                {
                    if (entries[i].hashCode == hashCode && comparer.Equals(entries[i].value, value))
                    {
                        // A match at the head of the chain is unlinked by pointing the bucket past
                        // it.
                        if (last < 0)
                        {
                            buckets[bucket] = entries[i].next;
                        }
                        else
                        {
                            entries[last].next = entries[i].next;
                        }
                        // The -1 hash marks the slot as free for the scans, and default clears the
                        // stale reference before the slot is pushed onto the free list.
                        entries[i].hashCode = -1;
                        entries[i].next = freeList;
                        entries[i].value = default(TValue);
                        freeList = i;
                        // count is left unchanged, so Count falls by one through freeCount.
                        freeCount++;
                        return true;
                    }
                }
            }

            return false;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        bool ISet.Add(object value)
        {
            return Insert(ConvertToValue(value));
        }

        // in that special case convert to ICollection<TValue> since simple conversion is not possible
        bool ISet.AddAll(ICollection others)
        {
            // Typed collections skip the per-item conversion and go straight to the generic
            // overload.
            ICollection<TValue> typedSet = others as ICollection<TValue>;
            if (typedSet != null)
            {
                return AddAll(typedSet);
            }

            bool result = false;
            foreach (object value in others)
            {
                result |= Insert(ConvertToValue(value));
            }

            return result;
        }

        bool ISet.Contains(object value)
        {
            return Contains(ConvertToValue(value));
        }

        bool ISet.ContainsAll(ICollection others)
        {
            // Same size shortcut as the generic ContainsAll, applied when the other side is an
            // untyped ISet.
            if (others.Count > Count && others is ISet)
            {
                return false;
            }

            ICollection<TValue> typedSet = others as ICollection<TValue>;
            if (typedSet != null)
            {
                return ContainsAll(typedSet);
            }

            foreach (object value in others)
            {
                if (!Contains(ConvertToValue(value)))
                {
                    return false;
                }
            }

            return true;
        }

        bool ISet.Remove(object value)
        {
            return Remove(ConvertToValue(value));
        }

        bool ISet.RemoveAll(ICollection others)
        {
            ICollection<TValue> typedSet = others as ICollection<TValue>;
            if (typedSet != null)
            {
                return RemoveAll(typedSet);
            }

            bool result = false;
            foreach (object value in others)
            {
                result |= Remove(ConvertToValue(value));
            }

            return result;
        }

        bool ISet.RetainAll(ICollection others)
        {
            ICollection<TValue> typedCollection = others as ICollection<TValue>;

            if (typedCollection != null)
            {
                return RetainAll(typedCollection);
            }

            bool result = false;
            ISet set = others as ISet;
            if (set == null)
            {
                // create set on the fly if only a collection is given (or if any other criteria was found, make it faster)
                set = new GenericSet<Object>(others.Count);
                set.AddAll(others);
            }

            int count = this.count;
            Entry[] entries = this.entries;
            for (int i = 0; i < count; i++)
            {
                if (entries[i].hashCode >= 0)
                {
                    TValue value = entries[i].value;
                    // Each value is boxed to object for the lookup; when a temporary
                    // GenericSet<Object> was built above, this is a hash lookup instead of a scan
                    // of the collection.
                    if (!set.Contains(value))
                    {
                        result |= Remove(value);
                    }
                }
            }

            return result;
        }

        public void CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Rank != 1)
            {
                throw new ArgumentException("array must be of rank 1");
            }

            // Test for correct type, before writing anything
            TValue[] typedArray = array as TValue[];
            // If this is not possible and it is not just a simple copy, fall back to a for-each loop
            if (typedArray != null)
            {
                // The typed CopyTo also does the index range check, which the SetValue path below
                // leaves to Array.SetValue.
                CopyTo(typedArray, index);
                return;
            }

            try
            {
                int count = this.count;
                Entry[] entries = this.entries;
                for (int i = 0; i < count; i++)
                {
                    // SetValue checks each element's type against the array's element type and
                    // throws on a mismatch, which the catch below rewraps.
                    if (entries[i].hashCode >= 0) array.SetValue(entries[i].value, index++);
                }
            }
            catch (ArrayTypeMismatchException ex)
            {
                // The exception is rewrapped as an ArgumentException, in line with the other
                // argument errors here, while the original is kept as the inner exception.
                throw new ArgumentException("InvalidArrayType", ex);
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get
            {
                if (syncRoot == null)
                {
                    // CompareExchange installs the new object only if the field is still null, so
                    // concurrent first callers all get the same lock object.
                    System.Threading.Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }
                return syncRoot;
            }
        }

        private void Initialize(int capacity)
        {
            // Both arrays get the same length from Primes.GetNextBucketsSize, so the number of
            // entry slots always matches the number of buckets.
            int size = Primes.GetNextBucketsSize(capacity);
            buckets = new int[size];
            for (int i = 0; i < buckets.Length; i++)
            {
                buckets[i] = -1;
            }
            entries = new Entry[size];
            freeList = -1;
        }

        private bool Insert(TValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Same masking as in Remove and FindEntry; a stored hash is therefore never negative,
            // which keeps it distinct from the -1 free marker.
            int hashCode = comparer.GetHashCode(value) & 0x7FFFFFFF;
            int bucket = hashCode % buckets.Length;
            // A duplicate is rejected before any slot is taken, so a failed add leaves count and
            // the free list unchanged.
            for (int i = buckets[bucket]; i >= 0; i = entries[i].next)
            {
                if (entries[i].hashCode == hashCode && comparer.Equals(entries[i].value, value))
                {
                    return false;
                }
            }

            int index;
            // Freed slots are reused before the arrays grow, which keeps count from rising after
            // removals.
            if (freeCount > 0)
            {
                index = freeList;
                freeList = entries[index].next;
                freeCount--;
            }
            else
            {
                // Resize is reached only when there are no free slots, so every slot below count
                // is live at that point.
                if (count == entries.Length)
                {
                    Resize();
                    // The bucket must be recomputed because the modulo base changed along with the
                    // bucket-array length.
                    bucket = hashCode % buckets.Length;
                }
                index = this.count;
                this.count++;
            }

            // The new entry goes to the head of its bucket's chain, so lookups visit the most
            // recent entry in that bucket first.
            entries[index].hashCode = hashCode;
            entries[index].next = buckets[bucket];
            entries[index].value = value;
            buckets[bucket] = index;

            return true;
        }

        private void Resize()
        {
            // Sizes the new table from twice the current count. Rehashing every slot is safe
            // because Insert calls this only when freeCount is 0, so no slot holds the -1 marker.
            int size = Primes.GetNextBucketsSize(count * 2);
            int[] newBuckets = new int[size];
            for (int i = 0; i < newBuckets.Length; i++)
            {
                newBuckets[i] = -1;
            }
            Entry[] newEntries = new Entry[size];
            // Slot indexes are kept, so the free list and index-based scans stay valid; only the
            // chains are rebuilt.
            Array.Copy(entries, 0, newEntries, 0, count);
            for (int i = 0; i < count; i++)
            {
                // The cached hash is reused, so the comparer is not called again while resizing.
                int bucket = newEntries[i].hashCode % size;
                newEntries[i].next = newBuckets[bucket];
                newBuckets[bucket] = i;
            }
            buckets = newBuckets;
            entries = newEntries;
        }

        private int FindEntry(TValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (buckets != null)
            {
                int hashCode = comparer.GetHashCode(value) & 0x7FFFFFFF;
                // The loop walks one chain and stops at -1; when no stored hash and comparer both
                // match, it returns -1.
                for (int i = buckets[hashCode % buckets.Length]; i >= 0; i = entries[i].next)
                {
                    if (entries[i].hashCode == hashCode && comparer.Equals(entries[i].value, value))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private static TValue ConvertToValue(object value)
        {

            // A value that already has type TValue is returned without conversion, which covers
            // every reference-type match as well as boxed value types.
            if (value is TValue)
            {
                return (TValue)value;
            }

            try
            {
                // Convert.ChangeType handles IConvertible values, for example a boxed int 5 when
                // TValue is long.
                return (TValue)System.Convert.ChangeType(value, typeof(TValue));
            }
            catch (InvalidCastException exception)
            {
                // Only InvalidCastException is rewrapped here; any other exception from ChangeType
                // passes up unchanged.
                throw new ArgumentException(
                    "The type of parameter <value> must be " + typeof(TValue).Name,
                    exception);
            }
        }

        /// <summary>
        /// Walks the owner's entries in slot order, skipping free slots; after removals and reuse
        /// that order can differ from insertion order.
        /// </summary>
        [Serializable]
        public struct Enumerator : IEnumerator<TValue>, System.Collections.IEnumerator
        {
            // See HashSet.Enumerator
            private int index;
            private TValue current;
            private GenericSet<TValue> set;

            /// <summary>
            /// Constructor for the enumerator
            /// </summary>
            /// <param name="set">the set to enumerate.</param>
            internal Enumerator(GenericSet<TValue> set)
            {
                this.set = set;
                this.index = 0;
                this.current = default(TValue);
            }

            public TValue Current
            {
                get { return current; }
            }

            public void Dispose()
            {
                this.set = null;
                current = default(TValue);
                this.index = -1;
            }

            object IEnumerator.Current
            {
                get { return current; }
            }

            public bool MoveNext()
            {
                // An index of -1 means the walk has ended or Dispose was called, and MoveNext then
                // keeps returning false.
                if (this.index >= 0)
                {
                    while (this.index < set.count)
                    {
                        // Free slots carry the -1 hash and are stepped over without being
                        // returned.
                        if (set.entries[this.index].hashCode >= 0)
                        {
                            this.current = set.entries[this.index].value;
                            this.index++;
                            return true;
                        }
                        this.index++;
                    }
                    // Reaching count ends the walk for good until Reset is called, and Current
                    // falls back to default.
                    this.index = -1;
                    this.current = default(TValue);
                }
                return false;
            }

            public void Reset()
            {
                // Moves the walk back to slot 0; after Dispose the set field is null, so a later
                // MoveNext would fail.
                index = 0;
                current = default(TValue);
            }
        }
    }
}
