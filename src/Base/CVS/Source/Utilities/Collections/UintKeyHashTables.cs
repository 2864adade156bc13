/*
 * Two array-backed maps keyed by uint: a generic one holding TValue and a non-generic one holding
 * object, each implementing the non-generic IDictionary over two parallel arrays of keys and
 * values. Up to sixteen entries are kept unsorted in insertion order and found by a linear scan.
 * The seventeenth new key, or a starting capacity above sixteen, puts a table into sorted mode,
 * where keys stay ascending, are found with Array.BinarySearch and are inserted by shifting the
 * tail. Every lookup first tries the slot of the previous hit, and sorted-mode reads also try the
 * slot after it, so repeated or ascending access skips the search. Enumerators work on copies
 * taken when they are created, and neither class takes any lock, so callers sharing one across
 * threads must synchronize themselves.
 */
using System;
using System.Collections;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Generic variant. Object-typed IDictionary calls convert keys through ConvertKeyType and
	/// values through ConvertValueType before reaching the uint-typed members, which do the actual
	/// work.
	/// </summary>
	[Serializable]
    public sealed class UIntKeyArrayDictionary<TValue> : IDictionary
	{
		/// <summary>
		/// Largest entry count kept in unsorted linear mode: the setter appends while fewer than
		/// this many entries exist and sorts on the next new key.
		/// </summary>
		private const int linearSearchCapacity = 16;
		/// <summary>
		/// True while keys are unsorted in insertion order. It is set from the starting capacity
		/// and cleared by the setter when the table outgrows linear mode; nothing in the class sets
		/// it back, so Clear keeps the current mode.
		/// </summary>
		private bool linearSearch;

		// instance variables
		private uint[] keys;
		/// <summary>
		/// Parallel to keys: values[i] belongs to keys[i] for every i below count. In sorted mode
		/// keys ascend; in linear mode they are in insertion order. Slots at count and beyond hold
		/// 0 and default(TValue).
		/// </summary>
		private TValue[] values;
		/// <summary>
		/// Index of the last key found or appended, tried first by every lookup. It stays below
		/// keys.Length because the arrays only grow and Remove and Clear reset it to 0. It can sit
		/// at or past count only on an empty table, which is why lookups also compare it with
		/// count.
		/// </summary>
		private int lastKeyIndex;
		/// <summary>
		/// Number of live entries: the length of the prefix of both arrays that searches, copies
		/// and enumerators use.
		/// </summary>
		private int count;
		/// <summary>
		/// Created lazily by SyncRoot.
		/// </summary>
		private object syncRoot;

        /// <summary>
        /// Checks that capacity is at least 0 and that load factor lies above 0 and at most 1, then
        /// allocates both arrays. A capacity of 0 is raised to 1 because the quick-hit test reads
        /// keys[lastKeyIndex] before comparing with count, so slot 0 must exist even when the table
        /// is empty.
        /// </summary>
        public UIntKeyArrayDictionary(int initialCapacity, float loadFactor)
		{
			if (initialCapacity < 0)
			{
				throw new ArgumentOutOfRangeException("Illegal initial capacity: " + initialCapacity);
			}
			if (loadFactor <= 0.0 || loadFactor > 1.0f) 
			{
				throw new ArgumentOutOfRangeException("Illegal load factor: " + loadFactor);
			}

			if (initialCapacity == 0) 
			{
				initialCapacity = 1;
			}

			keys = new uint[initialCapacity];
			values = new TValue[initialCapacity];
			keys[0] = 0;
			values[0] = default(TValue);

			// Capacities up to 16 start in linear mode; larger ones start sorted and never use the
			// linear scan. Example: capacity 16 is linear, while capacity 17 is sorted from the
			// first insert.
			linearSearch = (initialCapacity <= UIntKeyArrayDictionary<TValue>.linearSearchCapacity);
        }

        /// <summary>
        /// Delegates with load factor 1, the top of the accepted range.
        /// </summary>
        public UIntKeyArrayDictionary(int initialCapacity) : this(initialCapacity, 1f)
		{
		}

        /// <summary>
        /// Starts with one slot, so early inserts in linear mode grow the arrays one slot at a
        /// time. When the uintkey log event is on, the caller's stack trace is logged so that
        /// constructions without a size hint can be traced.
        /// </summary>
        public UIntKeyArrayDictionary() : this(1, 1f)
		{
            if (LogEvent.uintkey.isOn)
            {
                Log.LogInfo(LogEvent.uintkey, "UIntKeyArrayDictionary() constructor without initialCapacity: " + ExceptionHelper.GetStackTraceFromCurrentThread());
            }
		}

		public bool Empty
		{
			get
			{
				return (this.count == 0);
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}


		/// <summary>
		/// Copies the first count keys into keyReceiver from index 0 and returns count. The order
		/// is insertion order in linear mode and ascending order in sorted mode. Throws
		/// FailException when the receiver is shorter than count; extra slots in a longer receiver
		/// keep their old contents.
		/// </summary>
		public int GetKeys(uint[] keyReceiver)
		{
			if (keyReceiver.Length < this.count)
				throw new FailException("GetKeys(): more keys than return array");
			Array.Copy(this.keys, 0, keyReceiver, 0, count);

			return count;
		}

		/// <summary>
		/// Scans the live values in either mode, calling Equals on each stored value; null slots
		/// are skipped and a null argument throws. A hit moves lastKeyIndex to that slot, so a
		/// following key lookup for the same entry takes the quick path.
		/// </summary>
		public bool ContainsValue(object aValue)
		{
			int index;
			TValue[] v = this.values;

			if (aValue == null) 
			{
				throw new ArgumentNullException();
			}
			else 
			{
				for (index = 0 ; index < this.count ; index++) 
				{
					if (v[index] != null && v[index].Equals(aValue)) 
					{
						this.lastKeyIndex = index;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Works in stages: the quick test on the last-hit slot, then a full scan in linear mode or
		/// Array.BinarySearch over the live prefix in sorted mode. A miss leaves lastKeyIndex
		/// unchanged.
		/// </summary>
		public bool ContainsKey(uint key)
		{
			int lk = this.lastKeyIndex;
			uint[] k = this.keys;

			// The count check covers the empty table, where lastKeyIndex is 0 and slot 0 holds 0;
			// without it, a lookup of key 0 would report a hit on a dead slot.
			if (k[lk] == key && lk < this.count) 
			{
				return true;
			}

			// Linear mode cannot use a binary search because keys are in insertion order.
			if (this.linearSearch) 
			{
				for (int i = 0; i < this.count; i++) 
				{
					if (k[i] == key) 
					{
						this.lastKeyIndex = i;
						return true;
					}
				}
				return false;
			} 

			// BinarySearch returns the index when the key is found and the bitwise complement of
			// the insertion point otherwise, so any negative result is a miss.
			if ((this.count) > 0) 
			{
				// binary search: O(log n)
				lk = Array.BinarySearch(k, 0, this.count, key);
				// if not -1, -2, ...
				if (lk >= 0) 
				{
					this.lastKeyIndex = lk;
					return true;
				}
			}

			return false;
		}

        /// <summary>
        /// Same staged search as the indexer getter, but it reports presence separately, so a
        /// stored default(TValue) can be told apart from a missing key.
        /// </summary>
        public bool TryGetValue(uint key, out TValue value)
        {
            int lk = this.lastKeyIndex;
            uint[] k = this.keys;
            TValue[] v = this.values;

            // quick test
            if (k[lk] == key && lk < this.count)
            {
                value = v[lk];
                return true;
            }

            // linear search
            if (this.linearSearch)
            {
                for (int i = 0; i < this.count; i++)
                {
                    if (k[i] == key)
                    {
                        this.lastKeyIndex = i;
                        value = v[i];
                        return true;
                    }
                }
                // In linear mode a failed scan is final; there is no sorted order to search.
                value = default(TValue);
                return false;
            }

            // binary search
            lk++;
            // In sorted mode, checking the slot after the last hit makes ascending walks cheap.
            // Example: after a hit at index 4, asking for the key stored at index 5 succeeds here
            // without a binary search. The bound check keeps lk+1 inside the live entries.
            if (lk < this.count) // actually, linear search will search the probably most common case which is the same key
            {
                // not greater by design: the key[x+1] is tested here, so if this tests fail, BinarySearch must search from 0 to x [x+1;count]
                if (k[lk] == key)
                {
                    this.lastKeyIndex = lk;
                    value = v[lk];
                    return true;
                }
            }

            // The count guard skips BinarySearch on an empty table.
            if ((this.count) > 0)
            {
                // binary search: O(log n) (tests the half element)
                lk = Array.BinarySearch(k, 0, this.count, key);
                // if index is not negative, or else would be on -1, -2, ...
                if (lk >= 0)
                {
                    this.lastKeyIndex = lk;
                    value = v[lk];
                    return true;
                }
            }

            value = default(TValue);
            return false;
        }

        /// <summary>
        /// Reads return default(TValue) for a missing key, which cannot be told from a stored
        /// default; use TryGetValue or ContainsKey when that matters. Writes overwrite an existing
        /// key or insert a new one, and can switch the table from linear to sorted mode.
        /// </summary>
        public TValue this[uint key]
        {
            get
            {
                int lk = this.lastKeyIndex;
                uint[] k = this.keys;
                TValue[] v = this.values;

                // quick test
                if (k[lk] == key && lk < this.count)
                {
                    return v[lk];
                }

                // linear search
                if (this.linearSearch)
                {
                    for (int i = 0; i < this.count; i++)
                    {
                        if (k[i] == key)
                        {
                            this.lastKeyIndex = i;
                            return v[i];
                        }
                    }
                    // A linear-mode miss returns default without any further search.
                    return default(TValue);
                }

                // binary search
                lk++;
                if (lk < this.count) // actually, linear search will search the probably most common case which is the same key
                {
                    // not greater by design: the key[x+1] is tested here, so if this tests fail, BinarySearch must search from 0 to x [x+1;count]
                    if (k[lk] == key)
                    {
                        this.lastKeyIndex = lk;
                        return v[lk];
                    }
                }

                if ((this.count) > 0)
                {
                    // binary search: O(log n) (tests the half element)
                    lk = Array.BinarySearch(k, 0, this.count, key);
                    // if index is not negative, or else would be on -1, -2, ...
                    if (lk >= 0)
                    {
                        this.lastKeyIndex = lk;
                        return v[lk];
                    }
                }

                return default(TValue);
            }
            // Finds an existing key with the same stages as the getter and overwrites its value in
            // place; otherwise it inserts. Linear mode appends at the end, and sorted mode inserts
            // at the position that keeps keys ascending.
            set
            {
                uint[] k = this.keys;
                int lk;

                // quick test
                lk = this.lastKeyIndex;
                if (k[lk] == key && lk < this.count)
                {
                    this.values[lk] = value;
                    return;
                }

                // linear search
                if (this.linearSearch)
                {
                    int i;
                    for (i = 0; i < this.count; i++)
                    {
                        if (k[i] == key)
                        {
                            this.values[i] = value;
                            this.lastKeyIndex = i;
                            return;
                        }
                    }
                    // After a full scan i equals count, so this branch appends while fewer than 16
                    // entries exist. EnsureCapacity(count + 1) grows by exactly one slot when the
                    // arrays are full. Example: with the default constructor, the third new key
                    // finds count 2 and length 2, and the arrays are reallocated to length 3.
                    if (i < linearSearchCapacity)
                    {
                        this.EnsureCapacity(this.count + 1);

                        // keys is reloaded because EnsureCapacity may have replaced the array.
                        k = this.keys;
                        k[this.count] = key;
                        this.values[this.count] = value;
                        // The new entry becomes the quick-hit slot.
                        this.lastKeyIndex = count;
                        count++;
                        return;
                    }

                    // On the seventeenth new key the table switches to sorted mode for good. The
                    // 16 existing entries are sorted, each value moving with its key, and control
                    // falls through to the sorted insert below.
                    this.linearSearch = false;
                    Array.Sort(k, this.values, 0, this.count);
                }

                // binary search
                if ((this.count) > 0)
                {
                    // test the last element
                    if (k[this.count - 1] < key)
                    {
                        // The key is above the current maximum, so the insertion point count is
                        // stored as its complement, matching BinarySearch's miss result, and the
                        // search is skipped. Example: with keys [3,7,9], key 12 gives ~3, which is
                        // decoded below to slot 3.
                        lk = ~this.count;
                    }
                    else
                    {
                        // find the key to replace: O(log n)
                        lk = Array.BinarySearch(k, 0, this.count, key);
                        // Existing key found: its value is overwritten in place and the slot is
                        // remembered.
                        if (lk >= 0)
                        {
                            this.values[lk] = value;
                            lastKeyIndex = lk;
                            return;
                        }
                    }
                }
                else
                {
                    // Empty table: -1 is the complement of insertion point 0.
                    lk = -1;
                }

                // new key: need to insert it in ascending order
                if (this.count >= k.Length)
                {
                    // Full arrays roughly double: count 16 with length 16 grows to 33. keys is
                    // reloaded here; values is read through the field below, so it also sees the
                    // new array.
                    this.EnsureCapacity(count * 2 + 1);
                    k = this.keys;
                }

                // this is good for both conditions
                lk = ~lk;

                // Decodes the insertion point and shifts the tail right by one slot in both
                // arrays; Array.Copy handles overlapping ranges within one array. Example: for
                // keys [3,7,9] and new key 5, BinarySearch gave ~1, so lk becomes 1, len is 2, and
                // keys go to [3,7,7,9] and then [3,5,7,9]. Appending at the end gives len 0 and no
                // copy.
                int len = count - lk;
                if (len > 0)
                {
                    Array.Copy(k, lk, k, lk + 1, len);
                    Array.Copy(this.values, lk, this.values, lk + 1, len);
                }

                k[lk] = key;
                this.values[lk] = value;
                this.count++;

            }
        }

        /// <summary>
        /// Locates the key as ContainsKey does and returns its value boxed as object, or null when
        /// the key is absent; with a reference TValue, a stored null and a missing key both give
        /// null.
        /// </summary>
        public object Remove(uint key)
        {
            int lk = this.lastKeyIndex;
            uint[] k = this.keys;
            // The search is skipped only when the last-hit slot holds this key and is live.
            if (k[lk] != key || lk >= this.count) 
			{
				if (this.linearSearch) 
				{
					lk = -1;
					for (int i = 0; i < this.count; i++) 
					{
						if (k[i] == key) 
						{
							lk = i;
							break;
						}
					}
					if (lk < 0) 
					{
						return null;
					}
				} 
				else if ((this.count) > 0) 
				{
					// binary search
					lk = Array.BinarySearch(k, 0, this.count, key);
					if (lk < 0) 
					{
						return null;
					}
				} 
				else 
				{
					return null;
				}
			}
       
			// Clears the slot, then shifts the tail left so live entries stay contiguous and, in
			// sorted mode, ascending. The vacated last slot is cleared so slots at count and
			// beyond keep holding 0 and default. Example: for keys [3,5,7], removing 5 makes count
			// 2 and len 1, and keys go to [3,7,7] and then [3,7,0].
			object value = this.values[lk];
			k[lk] = 0;
			this.values[lk] = default(TValue);
			count--;
			// Indices after the removed slot have shifted, so the quick-hit slot is reset to 0
			// instead of being left on a different key.
			this.lastKeyIndex = 0;

			int len = count - lk;
			if (len > 0) 
			{
				Array.Copy(k, lk + 1, k, lk, len);
				Array.Copy(this.values, lk + 1, this.values, lk, len);
				k[count] = 0;
				this.values[count] = default(TValue);
			}
        
			return value;
		}

		/// <summary>
		/// Grows both arrays to exactly minCapacity when it exceeds the current length, copying
		/// only the live prefix; it never shrinks them. Being public, it lets callers presize a
		/// table before many inserts. Growth is logged when the uintkey event is on.
		/// </summary>
		public void EnsureCapacity(int minCapacity)
		{
			if (minCapacity > this.keys.Length) 
			{
                if (LogEvent.uintkey.isOn)
                {
                    Log.LogInfo(LogEvent.uintkey, "ensureCapacity:" + this.keys.Length + "->" + minCapacity);
                }
				uint[] tmpKeys = new uint[minCapacity];
				Array.Copy(this.keys, 0, tmpKeys, 0, this.count);
				TValue[] tmpValues = new TValue[minCapacity];
				Array.Copy(this.values, 0, tmpValues, 0, this.count);
				this.keys = tmpKeys;
				this.values = tmpValues;
			}
		}

        /// <summary>
        /// Formats the entries as {key=value, ...} in storage order, for example {3=a, 7=b}. max
        /// counts down so that no separator follows the last entry; an empty table gives {}.
        /// </summary>
        public override String ToString()
        {
            int max = Count;

            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < this.count; i++)
            {
                sb.Append(keys[i]);
                sb.Append("=");
                sb.Append(values[i]);
                max--;
                if (max > 0)
                {
                    sb.Append(", ");
                }
            }
            sb.Append("}");

            return sb.ToString();
        }

		/// <summary>
		/// A boxed uint is returned directly; other types go through Convert.ToUInt32, and an
		/// InvalidCastException from it is rethrown as ArgumentException. Other conversion
		/// exceptions, such as OverflowException for a negative number, pass through unchanged.
		/// </summary>
		private static uint ConvertKeyType(object key)
		{
			// some types can be cast to UInt32, but this cast will throw an exception (but why?)
			if (key is UInt32)
			{
				return (uint) key;
			}

            try
            {
                return System.Convert.ToUInt32(key);
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("The type of parameter <key> must be uint", e);
            }
        }

        /// <summary>
        /// Returns the value unchanged when it is already a TValue; otherwise it tries
        /// Convert.ChangeType to TValue and rethrows an InvalidCastException as an
        /// ArgumentException naming the expected type.
        /// </summary>
        private static TValue ConvertValueType(object value)
        {
            if (value is TValue)
            {
                return (TValue) value;
            }

            try
            {
                return (TValue)System.Convert.ChangeType(value, typeof(TValue));
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("The type of parameter <value> must be " + typeof(TValue).Name, e);
            }
        }

        #region IDictionary Members
        /// <summary>
        /// Copies only the values, in storage order, into array starting at index; keys are not
        /// included. The checks reject a null or multidimensional array, a negative index, an index
        /// at or past the end, and too little room. Example: for length 10, index 8 and count 3,
        /// only 2 slots remain, so it throws.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("<array> shouldn't be null");
            if (index < 0)
                throw new ArgumentOutOfRangeException("<index> should't be negative");
            if (array.Rank > 1)
                throw new ArgumentOutOfRangeException("<array> shouldn't be multidimensional");
            if (index >= array.Length)
                throw new ArgumentOutOfRangeException("<index> should be smaller than the length of <array>");
            if (Count > array.Length - index)
                throw new ArgumentOutOfRangeException("Not enough room in the destination array");

            int i = 0;
            // Values enumerates a snapshot, so the copy shows the table as it was at this call.
            foreach (object o in this.Values)
            {
                array.SetValue(o, index + i++);
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Created on first use. CompareExchange installs the new object only if the field is still
        /// null, so concurrent first callers all receive the same lock object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                if (this.syncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref this.syncRoot, new object(), null);
                }
                return this.syncRoot;
            }
        }

        /// <summary>
        /// Each call returns a new view whose enumerator copies the keys when it is created.
        /// </summary>
        public ICollection Keys
        {
            get
            {
                return new KeyCollection(this);
            }
        }

        public ICollection Values
        {
            get
            {
                return new ValueCollection(this);
            }
        }

        #region Collections
        /// <summary>
        /// Base view for Keys and Values. Count reads the dictionary's current count while
        /// enumeration uses a snapshot, so Count can differ from what an older enumerator yields.
        /// SyncRoot and CopyTo throw NotSupportedException.
        /// </summary>
        private abstract class Collection : ICollection
        {
            protected UIntKeyArrayDictionary<TValue> genericKeyArrayDictionary;
            public abstract IEnumerator GetEnumerator();

            public Collection(UIntKeyArrayDictionary<TValue> genericKeyArrayDictionary)
            {
                this.genericKeyArrayDictionary = genericKeyArrayDictionary;
            }

            #region ICollection Members
            public int Count
            {
                get { return this.genericKeyArrayDictionary.count; }
            }

            public bool IsSynchronized
            {
                get { return false; }
            }

            public object SyncRoot
            {
                get { throw new NotSupportedException(); }
            }

            public void CopyTo(Array array, int index)
            {
                throw new NotSupportedException();
            }
            #endregion
        }

        /// <summary>
        /// Enumerates the keys as boxed uint values.
        /// </summary>
        private class KeyCollection : UIntKeyArrayDictionary<TValue>.Collection
        {
            public KeyCollection(UIntKeyArrayDictionary<TValue> genericKeyArrayDictionary)
                : base(genericKeyArrayDictionary)
            {
            }

            public override IEnumerator GetEnumerator()
            {
                return new KeyOrValueEnumerator(genericKeyArrayDictionary, EnumeratorType.Keys);
            }
        }

        private class ValueCollection : UIntKeyArrayDictionary<TValue>.Collection
        {
            public ValueCollection(UIntKeyArrayDictionary<TValue> genericKeyArrayDictionary)
                : base(genericKeyArrayDictionary)
            {
            }

            public override IEnumerator GetEnumerator()
            {
                return new KeyOrValueEnumerator(genericKeyArrayDictionary, EnumeratorType.Values);
            }

        }
        #endregion

        #region Enumerators

        // enumerator over keys or values
        private sealed class KeyOrValueEnumerator : IEnumerator
        {
            /// <summary>
            /// Position of the next element to return.
            /// </summary>
            int index = 0;
            /// <summary>
            /// Count captured at creation; later inserts or removals do not change how many
            /// elements are returned.
            /// </summary>
            int elementsCount;
            /// <summary>
            /// Only the container that matches type is allocated; the other one stays null.
            /// </summary>
            uint[] keysContainer;
            TValue[] valuesContainer;
            // this value is a copy of the object placed in the container(i.e. the hash tables) at
            // the position (index). Setting its value won't modify the hash tables.
            object currentObj = null;

            private UIntKeyArrayDictionary<TValue> enclosingInstance;
            internal EnumeratorType type;

            /// <summary>
            /// Copies the live prefix of the chosen array, so the enumerator is independent of
            /// later changes to the table.
            /// </summary>
            internal KeyOrValueEnumerator(UIntKeyArrayDictionary<TValue> enclosingInstance, EnumeratorType type)
            {
                this.enclosingInstance = enclosingInstance;
                this.type = type;
                this.elementsCount = enclosingInstance.count;
                if (type == EnumeratorType.Keys)
                {
                    this.keysContainer = new uint[elementsCount];
                    Array.Copy(enclosingInstance.keys, this.keysContainer, elementsCount);
                }
                else if (type == EnumeratorType.Values)
                {
                    this.valuesContainer = new TValue[elementsCount];
                    Array.Copy(enclosingInstance.values, this.valuesContainer, elementsCount);
                }
            }

            /// <summary>
            /// Advances and stores the element in Current. At the end it returns false and leaves
            /// Current on the last element; Current is null before the first call.
            /// </summary>
            public bool MoveNext()
            {
                bool tmpBool;
                if (tmpBool = this.HasNext())
                {
                    this.currentObj = Next();
                }
                return tmpBool;
            }

            /// <summary>
            /// Restarts over the same snapshot; the table is not read again.
            /// </summary>
            public void Reset()
            {
                this.index = 0;
                this.currentObj = null;
            }

            public object Current
            {
                get { return currentObj; }
            }

            private bool HasNext()
            {
                return this.index < this.elementsCount;
            }

            /// <summary>
            /// MoveNext checks HasNext before calling here, so this exception is reached only by a
            /// direct call past the end.
            /// </summary>
            private object Next()
            {
                if (!HasNext())
                {
                    throw new ArgumentOutOfRangeException((this.type == EnumeratorType.Keys ? "KeyEnumerator" : "ValueEnumerator"));
                }
                else
                {
                    object tmpObject;
                    if (this.type == EnumeratorType.Keys)
                    {
                        tmpObject = this.keysContainer[this.index];
                        this.index = this.index + 1;
                        return tmpObject;
                    }
                    else
                    {
                        tmpObject = this.valuesContainer[this.index];
                        this.index = this.index + 1;
                        return tmpObject;
                    }
                }
            }
        }


        // enumerator over key-value pairs
        private sealed class EntryEnumerator : IDictionaryEnumerator
        {
            int index = 0;
            int entryCount;
            /// <summary>
            /// Snapshot of key/value pairs built at creation, with keys boxed as uint.
            /// </summary>
            System.Collections.DictionaryEntry[] entryContainer;

            // this value is a copy of the object placed in the container(i.e. the hash tables) at
            // the position (index). Setting its value won't modify the hash tables.
            object currentObj = null;

            private UIntKeyArrayDictionary<TValue> enclosingInstance;

            /// <summary>
            /// Builds every DictionaryEntry up front, which costs O(count) time and memory for each
            /// enumeration.
            /// </summary>
            internal EntryEnumerator(UIntKeyArrayDictionary<TValue> enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
                this.entryCount = enclosingInstance.count;
                this.entryContainer = new DictionaryEntry[entryCount];
                for (int i = 0; i < entryCount; i++)
                {
                    this.entryContainer[i] = new DictionaryEntry(enclosingInstance.keys[i], enclosingInstance.values[i]);
                }
            }

            /// <summary>
            /// Same contract as KeyOrValueEnumerator.MoveNext, applied to the pair snapshot.
            /// </summary>
            public bool MoveNext()
            {
                bool tmpBool;
                if (tmpBool = this.index < this.entryCount)
                {
                    this.currentObj = entryContainer[index];
                    this.index = this.index + 1;
                }
                return tmpBool;
            }

            public void Reset()
            {
                this.index = 0;
                this.currentObj = null;
            }

            public object Current
            {
                get { return currentObj; }
            }

            /// <summary>
            /// Entry, Key and Value unbox Current, so they need a successful MoveNext first;
            /// casting the initial null to DictionaryEntry throws.
            /// </summary>
            public DictionaryEntry Entry
            {
                get { return (DictionaryEntry)Current; }
            }

            public object Key
            {
                get { return ((DictionaryEntry)Current).Key; }
            }

            public object Value
            {
                get { return ((DictionaryEntry)Current).Value; }
            }
        }
        #endregion

        #region Ordinary Methods

        /// <summary>
        /// Replaces both arrays with fresh one-slot arrays, which drops the references to all
        /// stored values, and resets the cursor and count. The mode flag is left as it is; in
        /// sorted mode the next inserts grow the arrays through the doubling path.
        /// </summary>
        public void Clear()
        {
            this.keys = new uint[1];
            this.values = new TValue[1];
            this.keys[0] = 0;
            this.values[0] = default(TValue);
            this.lastKeyIndex = 0;
            this.count = 0;
        }

        /// <summary>
        /// The key is converted first, so a bad key fails before the value is examined. An existing
        /// key is rejected with ArgumentException, and the entry is then inserted through the uint
        /// indexer.
        /// </summary>
        public void Add(object key, object value)
        {
            uint key0 = ConvertKeyType(key);

            if (ContainsKey(key0))
            {
                throw new ArgumentException("UIntKeyArrayDictionary.Add: key already in use.");
            }
            TValue value0 = ConvertValueType(value);
            this[key0] = value0;
        }

        public bool Contains(object key)
        {
            uint key0 = ConvertKeyType(key);
            return ContainsKey(key0);
        }

        /// <summary>
        /// Entry enumerator used by foreach on the class itself; the IEnumerable implementation
        /// below yields values instead.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            return new EntryEnumerator(this);
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Discards the value returned by Remove(uint); a missing key is ignored silently.
        /// </summary>
        public void Remove(object key)
        {
            uint key0 = ConvertKeyType(key);
            this.Remove(key0);
        }

        /// <summary>
        /// The setter converts both key and value before writing, so a conversion failure leaves
        /// the table unchanged. The getter returns default(TValue), boxed, for a missing key.
        /// </summary>
        public object this[object key]
        {
            get
            {
                uint key0 = ConvertKeyType(key);
                return this[key0];
            }
            set
            {
                uint key0 = ConvertKeyType(key);
                TValue value0 = ConvertValueType(value);
                this[key0] = value0;
            }
        }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Explicit IEnumerable implementation that returns the values enumerator, so code
        /// enumerating through IEnumerable sees values and not DictionaryEntry pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        #endregion
    }

	/// <summary>
	/// Non-generic variant of the same structure, holding object values. Values are stored without
	/// conversion, a missing key reads as null, and SyncRoot throws instead of supplying a lock
	/// object.
	/// </summary>
	[Serializable]
    public sealed class UIntKeyArrayHashtable : IDictionary
	{
		private const int linearSearchCapacity = 16;
		private bool linearSearch;

		// instance variables
		private uint[] keys;
		/// <summary>
		/// Parallel to keys as in the generic class; slots at count and beyond hold null.
		/// </summary>
		private object[] values;
		private int lastKeyIndex;
		private int count;

		/// <summary>
		/// Same validation and one-slot minimum as the generic constructor, because the quick test
		/// reads keys[lastKeyIndex] even when the table is empty.
		/// </summary>
		public UIntKeyArrayHashtable(int initialCapacity, float loadFactor)
		{
			if (initialCapacity < 0)
			{
				throw new ArgumentOutOfRangeException("Illegal initial capacity: " + initialCapacity);
			}
			if (loadFactor <= 0.0 || loadFactor > 1.0f) 
			{
				throw new ArgumentOutOfRangeException("Illegal load factor: " + loadFactor);
			}

			if (initialCapacity == 0) 
			{
				initialCapacity = 1;
			}

			keys = new UInt32[initialCapacity];
			values = new Object[initialCapacity];
			keys[0] = 0;
			values[0] = null;

			// Linear mode is used only for capacities up to 16.
			linearSearch = (initialCapacity <= UIntKeyArrayHashtable.linearSearchCapacity);
		}

        public UIntKeyArrayHashtable(int initialCapacity)
            : this(initialCapacity, 1f)
		{
		}

        /// <summary>
        /// When the uintkey event is on, logs the caller's stack trace for constructions without a
        /// size hint.
        /// </summary>
        public UIntKeyArrayHashtable() : this(1, 1f)
		{
            if (LogEvent.uintkey.isOn)
            {
                Log.LogInfo(LogEvent.uintkey, "UIntKeyArrayHashtable() constructor without initialCapacity: " + ExceptionHelper.GetStackTraceFromCurrentThread() );
            }
		}


		public bool Empty
		{
			get
			{
				return (this.count == 0);
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}


		/// <summary>
		/// Copies count keys into the caller's array in storage order and returns count; throws
		/// FailException when the array is too short.
		/// </summary>
		public int GetKeys(uint[] keyReceiver)
		{
			if (keyReceiver.Length < this.count)
				throw new FailException("GetKeys(): more keys than return array");
			Array.Copy(this.keys, 0, keyReceiver, 0, count);

			return count;
		}

		/// <summary>
		/// Scans the live values with Equals, and a hit becomes the quick-hit slot. A null argument
		/// throws, so a search can never find a stored null.
		/// </summary>
		public bool ContainsValue(object aValue)
		{
			int index;
			object[] v = this.values;

			if (aValue == null) 
			{
				throw new ArgumentNullException();
			}
			else 
			{
				for (index = 0 ; index < this.count ; index++) 
				{
					if (v[index] != null && v[index].Equals(aValue)) 
					{
						this.lastKeyIndex = index;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Quick test first, then a scan in linear mode or a BinarySearch in sorted mode; only hits
		/// move lastKeyIndex.
		/// </summary>
		public bool ContainsKey(uint key)
		{
			int lk = this.lastKeyIndex;
			uint[] k = this.keys;

			if (k[lk] == key && lk < this.count) 
			{
				return true;
			}

			if (this.linearSearch) 
			{
				for (int i = 0; i < this.count; i++) 
				{
					if (k[i] == key) 
					{
						this.lastKeyIndex = i;
						return true;
					}
				}
				return false;
			} 

			if ((this.count) > 0) 
			{
				// binary search: O(log n)
				lk = Array.BinarySearch(k, 0, this.count, key);
				// if not -1, -2, ...
				if (lk >= 0) 
				{
					this.lastKeyIndex = lk;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The getter returns null for a missing key, which cannot be told from a stored null;
		/// ContainsKey separates the two cases.
		/// </summary>
		public object this[uint key]
		{
			get
			{
				int lk = this.lastKeyIndex;
				uint[] k = this.keys;
				object[] v = this.values;

				// quick test
				if (k[lk] == key && lk < this.count) 
				{
					return v[lk];
				}

				// linear search
				if (this.linearSearch) 
				{
					for (int i = 0; i < this.count; i++) 
					{
						if (k[i] == key) 
						{
							this.lastKeyIndex = i;
							return v[i];
						}
					}
					return null;
				}

				// binary search
				lk++;
                // In sorted mode the slot after the last hit is tried first, to speed up ascending
                // walks.
                if (lk < this.count) // actually, linear search will search the probably most common case which is the same key
				{
                    // not greater by design: the key[x+1] is tested here, so if this tests fail, BinarySearch must search from 0 to x [x+1;count]
                    if (k[lk] == key) 
					{
						this.lastKeyIndex = lk;
						return v[lk];
					}
				}

				if ((this.count) > 0) 
				{
                    // binary search: O(log n) (tests the half element)
					lk = Array.BinarySearch(k, 0, this.count, key);
                    // if index is not negative, or else would be on -1, -2, ...
                    if (lk >= 0)
					{
						lastKeyIndex = lk;
						return v[lk];
					}
				}
            
				return null;
			}
			// Overwrites the value if the key is present; otherwise it appends (linear mode, under
			// 16 entries) or inserts in ascending position (sorted mode). Storing null is allowed
			// and counts as an entry.
			set
			{
				uint[] k = this.keys;
				int lk;

				// quick test
				lk = this.lastKeyIndex;
				if (k[lk] == key && lk < this.count) 
				{
					this.values[lk] = value;
					return;
				}

				// linear search
				if (this.linearSearch) 
				{
					int i;
					for (i = 0; i < this.count; i++) 
					{
						if (k[i] == key) 
						{
							this.values[i] = value;
							this.lastKeyIndex = i;
							return;
						}
					}
					// i equals count here; the entry is appended with one-slot growth while fewer
					// than 16 entries exist.
					if (i < linearSearchCapacity) 
					{
						this.EnsureCapacity(this.count + 1);

						k = this.keys;
						k[this.count] = key;
						this.values[this.count] = value;
						this.lastKeyIndex = count;
						count++;
						return;
					}

					// On the seventeenth new key, keys and values are sorted together and the
					// write continues as a sorted insert.
					this.linearSearch = false;
					Array.Sort(k, this.values, 0, this.count);
				}

				// binary search
				if ((this.count) > 0) 
				{
					// test the last element
					if (k[this.count - 1] < key) 
					{
						// Larger than every key: the insertion point is count, written as its
						// complement like a BinarySearch miss.
						lk = ~this.count;
					} 
					else 
					{
						// find the key to replace: O(log n)
						lk = Array.BinarySearch(k, 0, this.count, key);
						if (lk >= 0) 
						{
							values[lk] = value;
							lastKeyIndex = lk;
							return;
						}
					}
				} 
				else 
				{
					// Empty table: complement of insertion point 0.
					lk = -1;
				}
        
				// new key: need to insert it in ascending order
				if (this.count >= k.Length) 
				{
					// Doubling growth: arrays of length n that are full at count n grow to 2n+1.
					this.EnsureCapacity(count * 2 + 1);
					k = this.keys;
				}

				// this is good for both conditions
				lk = ~lk;

				// Shifts the tail right to open the slot. Example: for keys [2,4] and new key 3,
				// BinarySearch gives ~1, lk becomes 1 and len 1, and keys go to [2,4,4] and then
				// [2,3,4].
				int len = count - lk;
				if (len > 0) 
				{
					Array.Copy(k, lk, k, lk + 1, len);
					Array.Copy(this.values, lk, this.values, lk + 1, len);
				}
        
				k[lk] = key;
				this.values[lk] = value;
				this.count++;
			}
		}

		/// <summary>
		/// Returns the stored value, or null when the key is absent; a stored null cannot be told
		/// apart from absence.
		/// </summary>
		public object Remove(uint key)
		{
			int lk = this.lastKeyIndex;
			uint[] k = this.keys;
			if (k[lk] != key || lk >= this.count) 
			{
				if (this.linearSearch) 
				{
					lk = -1;
					for (int i = 0; i < this.count; i++) 
					{
						if (k[i] == key) 
						{
							lk = i;
							break;
						}
					}
					if (lk < 0) 
					{
						return null;
					}
				} 
				else if ((this.count) > 0) 
				{
					// binary search
					lk = Array.BinarySearch(k, 0, this.count, key);
					if (lk < 0) 
					{
						return null;
					}
				} 
				else 
				{
					return null;
				}
			}
       
			// Clears the slot and closes the gap as in the generic Remove; the freed tail slot is
			// set to null so the array keeps no reference to it.
			object value = this.values[lk];
			k[lk] = 0;
			this.values[lk] = null;
			count--;
			// Indices may have shifted, so the cursor goes back to 0.
			this.lastKeyIndex = 0;

			int len = count - lk;
			if (len > 0) 
			{
				Array.Copy(k, lk + 1, k, lk, len);
				Array.Copy(this.values, lk + 1, this.values, lk, len);
				k[count] = 0;
				this.values[count] = null;
			}
        
			return value;
		}

		/// <summary>
		/// Grows to exactly minCapacity, copying only the live entries.
		/// </summary>
		public void EnsureCapacity(int minCapacity)
		{
			if (minCapacity > this.keys.Length) 
			{
                if (LogEvent.uintkey.isOn)
                {
                    Log.LogInfo(LogEvent.uintkey, "ensureCapacity:" + this.keys.Length + "->" + minCapacity);
                }
				uint[] tmpKeys = new uint[minCapacity];
				Array.Copy(this.keys, 0, tmpKeys, 0, this.count);
				object[] tmpValues = new object[minCapacity];
				Array.Copy(this.values, 0, tmpValues, 0, this.count);
				this.keys = tmpKeys;
				this.values = tmpValues;
			}
		}

		/// <summary>
		/// Same {key=value, ...} format; StringBuilder appends nothing for a null value, giving
		/// output such as {5=}.
		/// </summary>
		public override String ToString() 
		{
			int max = Count;

			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < this.count; i++) 
			{   
				sb.Append(keys[i]);
				sb.Append("=");
				sb.Append(values[i]);
				max--;
				if (max > 0) 
				{
					sb.Append(", ");
				}
			}
			sb.Append("}");
			
			return sb.ToString();
		}

		/// <summary>
		/// A boxed uint takes the fast path; other types go through Convert.ToUInt32, with an
		/// InvalidCastException rewrapped as ArgumentException.
		/// </summary>
		private static uint ConvertKeyType(object key)
		{
			// some types can be cast to UInt32, but this cast will throw an exception (but why?)
			if (key is UInt32)
			{
				return (uint) key;
			}

			try
			{
				return System.Convert.ToUInt32(key);
			}
			catch (InvalidCastException e)
			{
				throw new ArgumentException("The type of parameter <key> must be uint", e);
			}
		}

		#region IDictionary Members
		/// <summary>
		/// Copies only the values, after the same argument checks as the generic CopyTo.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("<array> shouldn't be null");
			if (index < 0)
				throw new ArgumentOutOfRangeException("<index> should't be negative");
			if (array.Rank > 1)
				throw new ArgumentOutOfRangeException("<array> shouldn't be multidimensional");
			if (index >= array.Length)
				throw new ArgumentOutOfRangeException("<index> should be smaller than the length of <array>");
			if (Count > array.Length - index) 
				throw new ArgumentOutOfRangeException("Not enough room in the destination array");

			int i = 0;
			foreach (object o in this.Values) 
			{
				array.SetValue(o, index + i++);
			}
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Throws NotSupportedException instead of providing a lock object.
		/// </summary>
		public object SyncRoot
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// New view on each call; its enumeration works on a snapshot of the keys.
		/// </summary>
		public ICollection Keys
		{
			get
			{
				return new KeyCollection(this);
			}
		}

		public ICollection Values
		{
			get
			{
				return new ValueCollection(this);
			}
		}

		#region Collections
		/// <summary>
		/// Shared base for the key and value views: Count is live, enumeration uses a snapshot, and
		/// CopyTo and SyncRoot throw.
		/// </summary>
		private abstract class Collection : ICollection
		{
			protected UIntKeyArrayHashtable uintKeyArrayHashtable;
			public abstract IEnumerator GetEnumerator();
   
			public Collection(UIntKeyArrayHashtable uintKeyArrayHashtable)
			{
				this.uintKeyArrayHashtable = uintKeyArrayHashtable;
			}

			#region ICollection Members
			public int Count
			{
				get { return this.uintKeyArrayHashtable.count; }
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { throw new NotSupportedException(); }
			}

			public void CopyTo(Array array, int index)
			{
				throw new NotSupportedException();
			}
			#endregion
		}

		private class KeyCollection: UIntKeyArrayHashtable.Collection
		{
			public KeyCollection(UIntKeyArrayHashtable uintKeyArrayHashtable) : base(uintKeyArrayHashtable)
			{
			}

			public override IEnumerator GetEnumerator()
			{
				return new KeyOrValueEnumerator(uintKeyArrayHashtable, EnumeratorType.Keys);
			}
		}

		private class ValueCollection: UIntKeyArrayHashtable.Collection
		{
			public ValueCollection(UIntKeyArrayHashtable uintKeyArrayHashtable) : base(uintKeyArrayHashtable)
			{
			}

			public override IEnumerator GetEnumerator()
			{
				return new KeyOrValueEnumerator(uintKeyArrayHashtable, EnumeratorType.Values);
			}

		}
		#endregion

		#region Enumerators

		// enumerator over keys or values
		private sealed class KeyOrValueEnumerator : IEnumerator
		{
			int index = 0;
			int elementsCount;
			UInt32[] keysContainer;
			Object[] valuesContainer;
			// this value is a copy of the object placed in the container(i.e. the hash tables) at
			// the position (index). Setting its value won't modify the hash tables.
			Object currentObj = null;

			private UIntKeyArrayHashtable enclosingInstance;
			internal EnumeratorType type;

			/// <summary>
			/// Takes a snapshot of the live prefix of the selected array.
			/// </summary>
			internal KeyOrValueEnumerator(UIntKeyArrayHashtable enclosingInstance, EnumeratorType type)
			{
				this.enclosingInstance = enclosingInstance;
				this.type = type;
				this.elementsCount = enclosingInstance.count;
				if (type == EnumeratorType.Keys)
				{
					this.keysContainer = new UInt32[elementsCount];
					Array.Copy(enclosingInstance.keys, this.keysContainer, elementsCount);
				}
				else if (type == EnumeratorType.Values)
				{
					this.valuesContainer = new Object[elementsCount];
					Array.Copy(enclosingInstance.values, this.valuesContainer, elementsCount);
				}
			}

			/// <summary>
			/// Current stays null until the first successful call and keeps the last element after
			/// the end.
			/// </summary>
			public bool MoveNext()
			{
				bool tmpBool;
				if (tmpBool = this.HasNext()) 
				{
					this.currentObj = Next();
				}
				return tmpBool;
			}

			/// <summary>
			/// Rewinds over the existing snapshot.
			/// </summary>
			public void Reset()
			{
				this.index = 0;
				this.currentObj = null;
			}

			public object Current
			{
				get { return currentObj; }
			}

			private bool HasNext()
			{
				return this.index < this.elementsCount;
			}

			private Object Next()
			{
				if (!HasNext())
				{
					throw new ArgumentOutOfRangeException((this.type == EnumeratorType.Keys? "KeyEnumerator" : "ValueEnumerator") );
				}
				else 
				{
					Object tmpObject;
					if (this.type == EnumeratorType.Keys)
					{
						tmpObject = this.keysContainer[this.index];
						this.index = this.index + 1;
						return tmpObject;
					}
					else 
					{
						tmpObject = this.valuesContainer[this.index];
						this.index = this.index + 1;
						return tmpObject;
					}
				}
			}
		}


		// enumerator over key-value pairs
		private sealed class EntryEnumerator : IDictionaryEnumerator
		{
			int index = 0;
			int entryCount;
			System.Collections.DictionaryEntry[] entryContainer;

			// this value is a copy of the object placed in the container(i.e. the hash tables) at
			// the position (index). Setting its value won't modify the hash tables.
			Object currentObj = null;

			private UIntKeyArrayHashtable enclosingInstance;

			/// <summary>
			/// Builds all pairs at creation, so later changes to the table are not seen.
			/// </summary>
			internal EntryEnumerator(UIntKeyArrayHashtable enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				this.entryCount = enclosingInstance.count;
				this.entryContainer = new DictionaryEntry[entryCount];
				for (int i = 0; i < entryCount; i++) 
				{
					this.entryContainer[i] = new DictionaryEntry(enclosingInstance.keys[i], enclosingInstance.values[i]);
				}
			}
			
			public bool MoveNext()
			{
				bool tmpBool;
				if (tmpBool = this.index < this.entryCount) 
				{
					this.currentObj = entryContainer[index];
					this.index = this.index + 1;
				}
				return tmpBool;
			}

			public void Reset()
			{
				this.index = 0;
				this.currentObj = null;
			}

			public object Current
			{
				get { return currentObj; }
			}

			/// <summary>
			/// Requires a successful MoveNext first; unboxing the initial null Current throws.
			/// </summary>
			public DictionaryEntry Entry
			{
				get { return (DictionaryEntry) Current; }
			}

			public object Key
			{
				get { return ((DictionaryEntry) Current).Key; }
			}

			public object Value
			{
				get { return ((DictionaryEntry) Current).Value; }
			}
		}
		#endregion

		#region Ordinary Methods

		/// <summary>
		/// Allocates fresh one-slot arrays; the linear-mode flag is left unchanged.
		/// </summary>
		public void Clear()
		{
			this.keys = new UInt32[1];
			this.values = new Object[1];
			this.keys[0] = 0;
			this.values[0] = null;
			this.lastKeyIndex = 0;
			this.count = 0;
		}

		/// <summary>
		/// A duplicate key throws ArgumentException; the value is stored as given, including null.
		/// </summary>
		public void Add(object key, object value)
		{
			uint key0 = ConvertKeyType(key);

			if (ContainsKey(key0))
			{
				throw new ArgumentException("UIntKeyArrayHashtable.Add: key already in use.");
			}
			this[key0] = value;
		}

		public bool Contains(object key)
		{
			uint key0 = ConvertKeyType(key);
			return ContainsKey(key0);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return new EntryEnumerator(this);
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion
		
		/// <summary>
		/// A missing key is ignored silently.
		/// </summary>
		public void Remove(object key)
		{
			uint key0 = ConvertKeyType(key);
			this.Remove(key0);
		}

		/// <summary>
		/// The key is converted; the value is stored without conversion.
		/// </summary>
		public object this[object key]
		{
			get
			{
				uint key0 = ConvertKeyType(key);
				return this[key0];
			}
			set
			{
				uint key0 = ConvertKeyType(key);
				this[key0] = value;
			}
		}



		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Yields values, while the public GetEnumerator yields entries.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		#endregion
	}
}
