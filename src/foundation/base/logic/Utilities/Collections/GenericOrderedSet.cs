using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// Set that keeps its elements in insertion order and allows access by index.
    /// A hash set is used for fast membership tests and a list for ordered, random access.
    /// <br/>It has the following characteristics:<br/>
    /// <li>Duplicates aren't accepted (since the implementation uses a hash set)</li>
    /// <li>Fast random access by index (since the elements are also kept in a list)</li>
    /// <li>Supports IEnumerable(Of T), IEnumerable and IList(Of T).</li>
    /// </summary>
    /// <typeparam name="TValue">a set base type</typeparam>
    [DebuggerDisplay("Count = {Count}")]
    public sealed class GenericOrderedSet<TValue> : IOrderedSet<TValue>, Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue>, IList<TValue>
    {
        /// <summary>
        /// Invariant: fastAccess and innerList hold the same elements under the comparer.
        /// fastAccess answers membership and innerList keeps the insertion order.
        /// </summary>
        private GenericSet<TValue> fastAccess;
        private List<TValue> innerList;
        private object syncRoot;

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that is empty and uses the default equality comparer for the set type.<br/>
        /// </summary>
        public GenericOrderedSet() : this(0, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that is empty, but has specific initial capacity.<br/>
        /// </summary>
        /// <param name="capacity">Initial capacity of the set. (Should be relatively as close as possible to the actual set size for faster initialization).</param>
        public GenericOrderedSet(int capacity) : this(capacity, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that is empty and uses the specified equality comparer for the set type.<br/>
        /// </summary>
        /// <param name="comparer">The System.Collections.Generic.IEqualityComparer`1 implementation to use when comparing values in the set, or null to use the default System.Collections.Generic.EqualityComparer`1 implementation for the set type.</param>
        public GenericOrderedSet(IEqualityComparer<TValue> comparer) : this(0, comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that is empty, has the specified initial capacity, and uses the specified equality comparer for the set type.<br/>
        /// </summary>
        /// <param name="capacity">Initial capacity of the set. (Should be relatively as close as possible to the actual set size for faster initialization).</param>
        /// <param name="comparer">The System.Collections.Generic.IEqualityComparer`1 implementation to use when comparing values in the set, or null to use the default System.Collections.Generic.EqualityComparer`1 implementation for the set type.</param>
        public GenericOrderedSet(int capacity, IEqualityComparer<TValue> comparer)
        {
            Initialize(capacity, comparer);
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the specified System.Collections.Generic.IEqualityComparer`1  generic interface, contains elements copied from the specified array, and has sufficient capacity to accommodate the number of elements copied. 
        /// </summary>
        /// <param name="array">Initializer collection of objects to </param>
        /// <param name="comparer">The System.Collections.Generic.IEqualityComparer`1 generic interface implementation to use when comparing values in the set, or null to use the default System.Collections.Generic.EqualityComparer`1 generic interface implementation for the set type.</param>
        public GenericOrderedSet(TValue[] array, IEqualityComparer<TValue> comparer) : this(array != null ? array.Length : 0,
                                                                                            comparer)
        {
            AddAll(array);
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the default System.Collections.Generic.IEqualityComparer` generic interface, and uses the specified array as initializer.
        /// </summary>
        /// <param name="array">Initializer collection of objects to </param>
        public GenericOrderedSet(TValue[] array) : this(array, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the specified System.Collections.Generic.IEqualityComparer`1 generic interface, contains elements copied from the specified collection of generic type, and has sufficient capacity to accommodate the number of elements copied. 
        /// </summary>
        /// <param name="collection">The collection of generic type whose elements are copied to the new set.</param>
        /// <param name="comparer">The System.Collections.Generic.IEqualityComparer`1 generic interface implementation to use when comparing values in the set, or null to use the default System.Collections.Generic.EqualityComparer`1 generic interface implementation for the set type.</param>
        public GenericOrderedSet(ICollection<TValue> collection, IEqualityComparer<TValue> comparer) : this(
            collection != null ? collection.Count : 0, comparer)
        {
            AddAll(collection);
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the default System.Collections.Generic.IEqualityComparer` generic interface, contains elements copied from the specified collection of type generic, and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        /// <param name="collection">The collection of generic type whose elements are copied to the new set.</param>
        public GenericOrderedSet(ICollection<TValue> collection) : this(collection, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the default System.Collections.Generic.IEqualityComparer` generic interface, contains elements copied from a pre-existing IOrderedSet.
        /// </summary>
        /// <param name="set">The other ordered set</param>
        public GenericOrderedSet(IOrderedSet<TValue> set) : this(set, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Zentevik.EvvaVex.Private.Base.Utilities.Collections.GenericOrderedSet`1 class that uses the specified System.Collections.Generic.IEqualityComparer`1 generic interface, contains elements copied from the specified collection of generic type, and has sufficient capacity to accommodate the number of elements copied. 
        /// </summary>
        /// <param name="set">Collection</param>
        /// <param name="comparer">The System.Collections.Generic.IEqualityComparer`1 generic interface implementation to use when comparing values in the set, or null to use the default System.Collections.Generic.EqualityComparer`1 generic interface implementation for the set type.</param>
        public GenericOrderedSet(IOrderedSet<TValue> set, IEqualityComparer<TValue> comparer) : this(
            set != null ? set.Count : 0, comparer)
        {
            // The chained constructor has already run, sizing the set to 0 for a null set, so this
            // check is what rejects null.
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }
            // Add applies this set's comparer, which may differ from the source's, so Count can
            // end up lower than set.Count.
            foreach (TValue value in set)
            {
                Add(value);
            }
        }

        /// <summary>
        /// Gets a class that can be used compare element equality.
        /// </summary>
        public IEqualityComparer<TValue> Comparer
        {
            get { return fastAccess.Comparer; }
        }

        /// <summary>
        /// Gets a value indicating whether the current ordered set is empty.
        /// </summary>
        public bool Empty
        {
            get { return this.fastAccess.Empty; }
        }

        /// <summary>
        /// Checks for content if all elements in the array are contained in this set.
        /// </summary>
        /// <param name="others">Array comparison collection</param>
        /// <returns>True if this set contains all elements in the array, false otherwise</returns>
        public bool ContainsAll(ICollection<TValue> others)
        {
            return fastAccess.ContainsAll(others);
        }

        /// <summary>
        /// Add the specified uniquely-identified instances to this set. Duplicates will be removed.
        /// </summary>
        /// <param name="others">Array of objects to add</param>
        /// <returns>True if at least one object was added, false otherwise</returns>
        public bool AddAll(ICollection<TValue> others)
        {
            bool addedSomething = false;
            // Elements are appended in the order the collection enumerates them. Elements already
            // present keep their current position.
            foreach (TValue other in others)
            {
                // |= rather than || so that every element is still attempted after the first
                // success.
                addedSomething |= InternalAdd(other);
            }
            return addedSomething;
        }

        /// <summary>
        /// Add the specified uniquely-identified instances to this set. Duplicates will be removed.
        /// </summary>
        /// <param name="others">Set of objects to add.</param>
        /// <returns>True if at least one object was added, false otherwise</returns>
        public bool AddAll(Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic.ISet<TValue> others)
        {
            bool addedSomething = false;
            foreach (TValue other in others)
            {
                addedSomething |= InternalAdd(other);
            }
            return addedSomething;
        }

        /// <summary>
        /// Add the specified uniquely-identified instance to this set. Duplicates will be removed.
        /// </summary>
        /// <param name="others">Array of objects to add</param>
        /// <returns>True if at least one object was added, false otherwise</returns>
        public bool AddAll(TValue[] others)
        {
            bool addedSomething = false;
            for (int i = 0; i < others.Length; i++)
            {
                addedSomething |= InternalAdd(others[i]);
            }
            return addedSomething;
        }

        /// <summary>
        /// Remove all objects in this collection that are not contained in the args collection.
        /// </summary>
        /// <param name="others">collection of objects to retain</param>
        /// <returns>True if this set was modified, false otherwise</returns>
        public bool RetainAll(ICollection<TValue> others)
        {
            bool changedSomething = false;
            // Iterates a snapshot because InternalRemove mutates the list. others.Contains uses
            // the other collection's own equality, not this set's comparer.
            foreach (TValue value in InnerList.ToArray())
            {
                if (!others.Contains(value))
                {
                    changedSomething |= InternalRemove(value);
                }
            }
            return changedSomething;
        }

        /// <summary>
        /// Remove all specified objects from this collection
        /// </summary>
        /// <param name="others">collection of specified objects to remove</param>
        /// <returns>True if this set was modified, false otherwise</returns>
        public bool RemoveAll(ICollection<TValue> others)
        {
            bool changedSomething = false;
            foreach (TValue other in others)
            {
                changedSomething |= InternalRemove(other);
            }
            return changedSomething;
        }

        /// <summary>
        /// Gets the number of objects contained in the ordered set, equal to the number of active indices.
        /// </summary>
        public int Count
        {
            get { return InnerList.Count; }
        }

        /// <summary>
        /// Copies the entire ordered set to a compatible one-dimensional Array, starting at the specified index of the target array.
        /// </summary>
        /// <param name="array">The one-dimensional Array that is the destination of the elements copied from ordered set. The Array must have zero-based indexing.</param><param name="index">The zero-based index in array at which copying begins</param>
        public void CopyTo(TValue[] array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // index == array.Length is accepted, which only works when the set is empty. Otherwise
            // List.CopyTo rejects an array that is too short.
            if (index < 0 || index > array.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            InnerList.CopyTo(array, index);
        }

        /// <summary>
        /// Copies the entire set to a compatible List class, starting at the specified index of the target List collections.
        /// </summary>
        /// <param name="array">The List collection that is the destination of the elements copied from ordered set. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(List<TValue> array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // Overwrites existing slots from index onward and appends whatever doesn't fit. With
            // Count 2, index 1 and 3 elements: slot 1 is overwritten and two are appended, giving
            // Count 4. If index is at or beyond array.Count, everything is appended at the end
            // rather than at index. Capacity is raised first so the appends don't regrow the list.
            if (array.Capacity < (index + this.Count))
            {
                array.Capacity = index + this.Count;
            }
            int count = Count;
            int i = 0;

            while (i < count && index < array.Count)
            {
                array[index++] = InnerList[i];
                i++;
            }
            while (i < count)
            {
                array.Add(InnerList[i]);
                i++;
            }
        }

        /// <summary>
        /// Copies the entire set to a compatible System.Collections.ArrayList, starting at the specified index of the target ArrayList collections.
        /// </summary>
        /// <param name="array">The ArrayList instance that is the destination of the elements copied from ordered set. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins.</param>
        public void CopyTo(ArrayList array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (array.Capacity < (index + this.Count))
            {
                array.Capacity = index + this.Count;
            }
            int count = Count;
            int i = 0;

            while (i < count && index < array.Count)
            {
                array[index++] = InnerList[i];
                i++;
            }
            while (i < count)
            {
                array.Add(InnerList[i]);
                i++;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ordered set is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the ordered set is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the ordered set. 
        /// </summary>
        public object SyncRoot
        {
            get
            {
                if (this.syncRoot == null)
                {
                    // CompareExchange makes every concurrent first caller get the same object. A
                    // losing new object is discarded.
                    Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }
                return syncRoot;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a ordered set.
        /// </summary>
        /// <returns>A System.Collections.Generic.IEnumerator`1 generic interface that can be used to iterate through the ordered set.</returns>
        public IEnumerator<TValue> GetEnumerator()
        {
            // This is the list's enumerator, so changing the set while enumerating throws
            // InvalidOperationException.
            return InnerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return InnerList.GetEnumerator();
        }

        /// <summary>
        /// Adds an object to the end of the collection.
        /// </summary>
        /// <param name="instance">The object to be added to the end of the collection.</param>
        public void Add(TValue instance)
        {
            InternalAdd(instance);
        }

        /// <summary>
        /// Removes the first occurrence of the specified element.
        /// </summary>
        /// <param name="instance">The object to remove from the collection.</param>
        /// <returns>true if instance is successfully found and removed; otherwise, false. This method returns false if instance is not found in the collection.</returns>
        public bool Remove(TValue instance)
        {
            return InternalRemove(instance);
        }

        /// <summary>
        /// Removes all elements from collection.
        /// </summary>
        public void Clear()
        {
            InternalClear();
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="instance">Instance of Tvalue type to locate in the collection.</param>
        /// <returns>true if instance is found in the collection; otherwise, false.</returns>
        public bool Contains(TValue instance)
        {
            return InternalContains(instance);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <returns>value of the element at the specified index.</returns>
        public TValue this[int index]
        {
            get { return InternalGet(index); }
            set { InternalReplace(index, value); }
        }

        /// <summary>
        /// Determines the index of a specific item in the collection.
        /// </summary>
        /// <param name="instance">The specified Tvalue instance to locate in the collection.</param>
        /// <returns>The index of instance if found in the collection; otherwise, -1. </returns>
        public int IndexOf(TValue instance)
        {
            return InternalIndexOf(instance);
        }

        /// <summary>
        /// Inserts an element at the specified location into the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which instance should be inserted.</param>
        /// <param name="instance">The TValue instance to insert.</param>
        public void Insert(int index, TValue instance)
        {
            InternalInsert(index, instance);
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void RemoveAt(int index)
        {
            InternalRemoveAt(index);
        }

        /// <summary>
        /// Releases all resources of this collection.
        /// </summary>
        public void Dispose()
        {
            // Only empties the set, which stays usable afterwards.
            InternalClear();
        }

        private void Initialize(int capacity, IEqualityComparer<TValue> comparer)
        {
            this.fastAccess = new GenericSet<TValue>(capacity, comparer);
            this.innerList = new List<TValue>(capacity);
        }

        /// <summary>
        /// Initialize always sets innerList. The lazy branch only matters if the field is ever
        /// null.
        /// </summary>
        private List<TValue> InnerList
        {
            get
            {
                if (this.innerList == null)
                {
                    this.innerList = new List<TValue>();
                }
                return this.innerList;
            }
        }

        private bool InternalContains(TValue value)
        {
            return fastAccess.Contains(value);
        }

        private bool InternalAdd(TValue value)
        {
            // A duplicate leaves both stores untouched, so the element keeps its first position.
            if (!fastAccess.Contains(value))
            {
                fastAccess.Add(value);
                InnerList.Add(value);
                return true;
            }
            return false;
        }

        private TValue InternalGet(int index)
        {
            return InnerList[index];
        }

        private void InternalReplace(int index, TValue value)
        {
            // Assigning an equal element is a no-op. If value already sits elsewhere, that
            // occurrence is removed, so the set shrinks by one and value lands at the adjusted
            // slot. With [a,b,c] and this[2] = a: a is removed from 0, index becomes 1, and the
            // result is [b,a].
            if (!fastAccess.Comparer.Equals(this.InnerList[index], value))
            {
                if (fastAccess.Contains(value))
                {
                    int existing = IndexByComparer(value);
                    if (existing < index) index--;
                    InnerList.RemoveAt(existing);
                }
                else
                {
                    // Only a new value is added to fastAccess. An existing value is already there
                    // and stays.
                    fastAccess.Add(value);
                }

                TValue earlierInstance = InnerList[index];
                // Safe to remove, because the check above guarantees earlierInstance differs from
                // value.
                this.fastAccess.Remove(earlierInstance);
                InnerList[index] = value;
            }
        }

        private int InternalIndexOf(TValue item)
        {
            return IndexByComparer(item);
        }

        /// <summary>
        /// Linear scan under the set's comparer. It makes IndexOf, Remove, Insert and the indexer
        /// setter O(n).
        /// </summary>
        private int IndexByComparer(TValue value)
        {
            IEqualityComparer<TValue> comparer = fastAccess.Comparer;
            for (int i = 0; i < InnerList.Count; i++)
            {
                if (comparer.Equals(InnerList[i], value)) return i;
            }
            return -1;
        }

        private void InternalInsert(int index, TValue value)
        {
            // index == Count appends. Inserting an element that already exists moves it, leaving
            // Count unchanged. With [a,b,c] and Insert(3, a): a is removed from 0, index becomes
            // 2, and the result is [b,c,a].
            if (index >= this.InnerList.Count || !fastAccess.Comparer.Equals(this.InnerList[index], value))
            {
                if (fastAccess.Contains(value))
                {
                    int existing = IndexByComparer(value);
                    // Removing an earlier occurrence shifts later slots down by one, so the target
                    // index moves with them.
                    if (existing < index) index--;
                    InnerList.RemoveAt(existing);
                }
                else
                {
                    fastAccess.Add(value);
                }
                InnerList.Insert(index, value);
            }
        }

        private bool InternalRemove(TValue value)
        {
            bool returnVal = false;
            // The hash lookup first makes misses cheap. The linear scan runs only for present
            // elements.
            if (fastAccess.Contains(value))
            {
                fastAccess.Remove(value);
                int position = IndexByComparer(value);
                returnVal = position >= 0;
                if (returnVal) InnerList.RemoveAt(position);
            }
            return returnVal;
        }

        private void InternalRemoveAt(int index)
        {
            // Read the value before RemoveAt shifts the slot, so the matching entry leaves
            // fastAccess.
            TValue value = InnerList[index];
            fastAccess.Remove(value);
            InnerList.RemoveAt(index);
        }

        private void InternalClear()
        {
            InnerList.Clear();
            fastAccess.Clear();
        }
    }
}
