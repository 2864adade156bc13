using System;
using System.Collections;
using System.Runtime.Serialization;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// General data structure to hold ordered collections of data.
    /// </summary>
    /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/class/*'/>
    [Serializable]
    public class OrderedCollection :
        IOrderedCollection, ISerializable
    {
        /// <summary>
        /// The underlying array list
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/variable/*'/>
        protected internal ArrayList collection;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/constructor[./@name="OrderedCollection()"]/*'/>
        public OrderedCollection()
        {
        }

        /// <summary>
        /// constructor for creating an initial size
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/constructor[contains(./@name, "OrderedCollection(Int32)" )]/*'/>
        public OrderedCollection(int size)
        {
            // A null collection means empty: every member tests for it or creates the list on
            // demand, and the default constructor leaves it null until something is added.
            collection = new ArrayList(size);
        }

        /// <summary>
        /// Deserializes a OrderedCollection instance.
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/constructor[contains(./@name, "OrderedCollection(SerializationInfo,StreamingContext)" )]/*'/>
        public OrderedCollection(SerializationInfo info, StreamingContext context)
        {
            // Locks on this, the same object SyncRoot returns and GetObjectData locks.
            lock (this)
            {
                int size = info.GetInt32("size");
                // A stored size of 0 means no collection entry was written, so the list stays
                // null, matching a never-filled instance.
                if (size > 0)
                {
                    collection = (ArrayList)info.GetValue("collection", typeof(ArrayList));
                    // The isOn check skips building the message when the event is off. ArrayList
                    // does not override ToString, so the message shows its type name rather than
                    // the elements.
                    if (LogEvent.internalEvent.isOn)
                        Log.LogInfo(LogEvent.internalEvent, "DeSerialized OrderedCollection: " + collection);
                }
                else
                {
                    collection = null;
                    if (LogEvent.internalEvent.isOn)
                        Log.LogInfo(LogEvent.internalEvent, "DeSerialized empty OrderedCollection");
                }
            }
        }

        #region Collection Members

        /// <summary>
        /// Returns the size of this ordered collection
        /// </summary>
        ///  <value>
        /// an integer representing the number of elements in this collection.
        /// </value>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "Count" )]/*'/>
        public virtual int Count
        {
            get
            {
                if (null == collection)
                {
                    return 0;
                }
                return collection.Count;
            }
        }

        /// <summary>
        /// Returns whether the collection is read-only (always returns false)
        /// </summary>
        /// <value>
        /// <code>false</code>
        /// </value>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "IsReadOnly" )]/*'/>
        public virtual bool IsReadOnly
        {
            // With no list these report false; once a list exists they reflect its settings.
            get { return collection != null && collection.IsReadOnly; }
        }

        /// <summary>
        /// Returns whether the collection is read-only (always returns false)
        /// </summary>
        /// <value>
        /// <code>false</code>
        /// </value>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[./@name="IsFixedSize"]/*'/>
        public virtual bool IsFixedSize
        {
            get { return collection != null && collection.IsFixedSize; }
        }

        /// <summary>
        /// Returns whether the underlying structure is synchronized
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[./@name="IsSynchronized"]/*'/>
        public virtual bool IsSynchronized
        {
            get { return collection != null && collection.IsSynchronized; }
        }

        /// <summary>
        /// returns the synchronization root of this collection
        /// </summary>
        ///  <value>
        /// anonymous object to be used for synchronization
        /// </value>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "SyncRoot" )]/*'/>
        public virtual object SyncRoot
        {
            // Returns this collection, not the ArrayList's SyncRoot, so it matches the locks taken
            // during serialization.
            get { return this; }
        }

        /// <summary>
        /// copies the underlying array to the given fixed size array
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "Item(Int32)" )]/*'/>
        public virtual void CopyTo(Array array, int index)
        {
            if (collection == null)
                return;
            collection.CopyTo(array, index);
        }

        /// <summary>
        /// returns a <c>IEnumerator</c> over this ordered collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "Item(Int32)" )]/*'/>
        public virtual IEnumerator GetEnumerator()
        {
            // Creates an empty list rather than special-casing the enumerator, so enumerating an
            // unused collection allocates one.
            if (collection == null)
                collection = new ArrayList(0);

            return collection.GetEnumerator();
        }
        #endregion

        #region IList Members

        /// <summary>
        /// Get or set an element <c>item</c> at position <c>index</c>
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/property[contains(./@name, "Item(Int32)" )]/*'/>
        public virtual object this[int index]
        {
            get { return collection[index]; }
            set { collection[index] = value; }
        }

        /// <summary>
        /// Checks whether <c>anObject</c> is stored in the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "Contains(Object)" )]/*'/>
        public virtual bool Contains(object anObject)
        {
            if (collection == null)
                return false;
            return collection.Contains(anObject);
        }

        /// <summary>
        /// Returns the index of <c>anObject</c> in the map
        /// returns -1 if not present
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "IndexOf(Object)" )]/*'/>
        public virtual int IndexOf(object anObject)
        {
            if (collection == null)
                return -1;
            return collection.IndexOf(anObject);
        }

        /// <summary>
        /// Returns the index of the last time <c>anObject</c>
        /// is stored in the map
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "LastIndexOf(Object)" )]/*'/>
        public virtual int LastIndexOf(object anObject)
        {
            if (collection == null) return -1;
            return collection.LastIndexOf(anObject);
        }

        /// <summary>
        /// Adds <c>addObject</c> to the collection at the end
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "Add(Object)" )]/*'/>
        public virtual int Add(object addObject)
        {
            if (collection == null)
                collection = new ArrayList(1);
            return collection.Add(addObject);
        }

        /// <summary>
        /// Adds <c>addObject</c> to the collection at the end if it is not yet in the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "AddUnique(Object)" )]/*'/>
        public virtual bool AddUnique(object addObject)
        {
            // Returns true only when the object was appended. Contains compares with Equals
            // element by element, so each call costs a linear scan.
            if (collection == null)
            {
                collection = new ArrayList(1);
                collection.Add(addObject);
                return true;
            }
            else
            {
                if (!collection.Contains(addObject))
                {
                    if (collection.Add(addObject) >= 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts <c>addObject</c> at position <c>index</c>
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "Insert(Int32,Object)" )]/*'/>
        public virtual void Insert(int index, object addObject)
        {
            if (collection == null)
                collection = new ArrayList(1);
            collection.Insert(index, addObject);
        }

        /// <summary>
        /// Adds the entries of <c>sourceCollection</c> to the collection at the end
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "AddAll(ICollection)" )]/*'/>
        public virtual bool AddAll(ICollection sourceCollection)
        {
            return AddAll(sourceCollection, false);
        }

        /// <summary>
        /// Adds the entries of <c>sourceCollection</c> to the collection
        /// if they are not yet in the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "AddAllUnique(ICollection)" )]/*'/>
        public virtual bool AddAllUnique(ICollection sourceCollection)
        {
            return AddAll(sourceCollection, true);
        }

        /// <summary>
        /// Adds the entries of <c>sourceCollection</c> to the collection.
        /// </summary>
        /// <param name="sourceCollection">
        /// Collection that will be added
        /// </param>
        /// <param name="unique">
        /// If <c>true</c>, entries of other that are already present will not be added, else duplicates will be added.
        /// </param>
        private bool AddAll(ICollection sourceCollection, bool unique)
        {
            // A null or empty source returns false and allocates nothing; a missing list is
            // created with the source count as capacity.
            if (sourceCollection == null)
                return false;

            int sourceColSize = sourceCollection.Count;
            if (sourceColSize > 0)
            {
                if (collection == null)
                    collection = new ArrayList(sourceColSize);

                if (unique)
                {
                    bool ret = false;
                    // The lock spans the whole batch, so each unique check and its append are not
                    // interleaved with other callers locking the same SyncRoot.
                    lock (collection.SyncRoot)
                    {
                        foreach (object element in sourceCollection)
                            ret |= AddUnique(element);
                    }
                    return ret;
                }
                else
                {
                    foreach (object element in sourceCollection)
                        Add(element);
                    // Every element is appended, so the result is true whenever the source had
                    // elements.
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Adds all entries from <c>addEnumeration</c> at the end of the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "AddAll(IEnumerator)" )]/*'/>
        public virtual bool AddAll(IEnumerator addEnumeration)
        {
            return AddAll(addEnumeration, false);
        }

        /// <summary>
        /// Adds all entries from <c>addEnumeration</c> at the end of the
        /// collection that are not already in the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "AddAllUnique(IEnumerator)" )]/*'/>
        public virtual bool AddAllUnique(IEnumerator addEnumeration)
        {
            return AddAll(addEnumeration, true);
        }

        /// <summary>
        /// Adds all entries from <c>addEnumeration</c> to the collection
        /// </summary>
        /// <param name="addEnumeration">
        /// Enumeration of entries that will be added.
        /// </param>
        /// <param name="unique">
        /// If <c>true</c>, entries of <c>addEnumeration</c> that are already present will not be added, else duplicates will be added.
        /// </param>
        private bool AddAll(IEnumerator addEnumeration, bool unique)
        {
            if (addEnumeration == null)
                return false;

            // This first MoveNext both detects an empty enumeration and positions on the first
            // element, which the do-while reads before advancing. The enumerator must start before
            // its first element; it is consumed and not reset.
            if (!addEnumeration.MoveNext())
                return false;

            if (collection == null)
                collection = new ArrayList(1);

            if (unique)
            {
                bool ret = false;
                object addObject = null;

                // Locks the enumerator object itself for the whole pass.
                lock (addEnumeration)
                {
                    do
                    {
                        addObject = addEnumeration.Current;

                        if (!collection.Contains(addObject))
                        {
                            collection.Add(addObject);
                            ret = true;
                        }
                    }
                    while (addEnumeration.MoveNext());
                }

                return ret;
            }
            else
            {
                lock (addEnumeration)
                {
                    do
                        collection.Add(addEnumeration.Current);
                    while (addEnumeration.MoveNext());
                }

                return true;
            }
        }

        /// <summary>
        /// Deletes all entries of the collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "Clear()" )]/*'/>
        public virtual void Clear()
        {
            // Drops the list instead of clearing it; references held by the old list are released
            // and the next add creates a new list.
            collection = null;
        }

        /// <summary>
        /// Deletes the first entry equal to <c>removeObject</c> from collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "Remove(Object)" )]/*'/>
        public virtual void Remove(object removeObject)
        {
            if (collection == null)
                return;

            collection.Remove(removeObject);
        }

        /// <summary>
        /// Deletes the entry with position <c>index</c> from collection
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "RemoveAt(Int32)" )]/*'/>
        public virtual void RemoveAt(int index)
        {
            // An unused collection has no list, so any index is out of range.
            if (collection == null)
                throw new System.IndexOutOfRangeException("removeAt " + index + "of empty collection");

            collection.RemoveAt(index);
        }

        /// <summary>
        /// Implementation of quicksort used by <c>QuickSort</c> method
        /// </summary>
        /// <param name="l">
        /// Lower border of index range
        /// </param>
        /// <param name="r">
        /// Upper border of index range
        /// </param>
        /// <param name="c">
        /// Comparator to compare entries
        /// </param>
        private void QuickSorter(int l, int r, ICompareSort c)
        {
            // Hoare-style partition around the middle element. split keeps the pivot value, so
            // swaps that move its slot do not change it. Elements equal to the pivot stop both
            // scans, so equal elements may change order.
            int wallUp = l;
            int wallDown = r;
            object split = collection[(l + r) / 2];

            while (wallUp <= wallDown)
            {
                while (c.Compare(collection[wallUp], split) ==
                    global::Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.CompareResult.Less)
                    wallUp++;

                while (c.Compare(collection[wallDown], split) ==
                    global::Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.CompareResult.Greater)
                    wallDown--;

                // When both walls meet on one element it is already in place, so both step past it
                // and it is left out of both recursive ranges.
                if (wallUp < wallDown)
                {
                    object tmp = collection[wallUp];
                    collection[wallUp] = collection[wallDown];
                    collection[wallDown] = tmp;
                    wallUp++; wallDown--;
                }
                else if (wallUp == wallDown)
                {
                    wallUp++; wallDown--;
                }
            }

            // Example: [3, 1, 2] pivots on 1; 3 and 1 swap, giving [1, 3, 2] with wallUp 1 and
            // wallDown 0, so only the range 1..2 is sorted again.
            if (l < wallDown) QuickSorter(l, wallDown, c);
            if (wallUp < r) QuickSorter(wallUp, r, c);
        }

        /// <summary>
        /// Sorts the entries of this collections by quick sort using <c>comparator</c>
        ///     for comparing entries.
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "QuickSort(ICompareSort)" )]/*'/>
        public virtual void QuickSort(ICompareSort comparator)
        {
            // Lists of 0 or 1 element are already sorted, and the check keeps QuickSorter from
            // indexing an empty range.
            if (collection != null && collection.Count > 1) QuickSorter(0, collection.Count - 1, comparator);
        }

        #endregion

        #region ISerializable Member

        /// <summary>
        /// Serializes the collection.
        /// </summary>
        /// <param name="info">
        /// Stores all the data that are needed to re-instantiate this object.
        /// </param>
        /// <param name="context">
        /// The context describes the client environment for the deserialization. This
        /// information may be used when constructing the target object, but is currently not used.
        /// </param>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "GetObjectData(SerializationInfo,StreamingContext)" )]/*'/>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // size is always written and the list only when it has elements, so the
            // deserialization constructor reads size first and skips the absent entry.
            lock (this)
            {
                int size = 0;
                if (collection != null)
                {
                    size = collection.Count;
                }
                info.AddValue("size", size);
                if (size > 0)
                {
                    if (LogEvent.internalEvent.isOn)
                        Log.LogInfo(LogEvent.internalEvent, "Serializing OrderedCollection: " + collection);
                    info.AddValue("collection", collection);
                }
                else
                {
                    if (LogEvent.internalEvent.isOn)
                        Log.LogInfo(LogEvent.internalEvent, "Serializing empty OrderedCollection");
                }
            }
        }

        #endregion

        /// <summary>
        /// Computes string representation
        /// </summary>
        /// <include file='./../Common/XML/UtilitiesCommonDoc.xml' path='//UtilitiesCommonDoc/OrderedCollection/method[contains(./@name, "ToString" )]/*'/>
        public override string ToString()
        {
            // Creates an empty list if none exists, so ToString on an unused collection allocates
            // one. The result is ArrayList's type name, since it does not override ToString.
            if (collection == null)
                collection = new ArrayList(0);

            return collection.ToString();
        }
    }
}
