/*
 * Provides a list that raises events on every change and rejects duplicate items, and
 * per-element-type caches that hand out and take back arrays keyed by exact length. ActiveList
 * wraps a List<T>, checks membership before each insertion and raises Added or Removed per item,
 * then one Changed per operation. ArrayCacheExactSize<T> keeps one singleton per element type,
 * which registers with ArrayCacheCleanup when built; ArrayCacheCleanup registers with
 * GarbageCollector and sums the cleanup results of every registered cache.
 * ArrayCacheExactSizeCreator and the static wrappers reach those singletons by runtime type or by
 * name.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections {
    using System;
    using System.Runtime.CompilerServices;
    using Zentevik.EvvaVex.Private.Interfaces.Utilities;
    using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Items stay unique under the inner list's Contains check: every single-item insert or replace
    /// whose item is already present throws ArgumentException before anything changes. Subscribers
    /// see per-item Added or Removed events first, then one Changed.
    /// </summary>
    public class ActiveList<T> : IList<T>, IList, ICollectionEvents, ICloneable {
        private List<T> list;

        public ActiveList() {
            this.list = new List<T>();
        }

        #region ICollectionEvents

        public event CollectionEventHandler Added;

        public event CollectionEventHandler Removed;

        public event CollectionEventHandler Changed;
        #endregion

        #region ICloneable
        /// <summary>
        /// Items go into a fresh ActiveList through Set; the item references are shared, and the
        /// new instance starts with no event subscribers.
        /// </summary>
        public virtual object Clone() {
            ActiveList<T> toReturn = new ActiveList<T>();
            toReturn.Set(this);
            return toReturn;
        }
        #endregion

        #region IList<T>
        public T this[int index] {
            get { return this.list[index]; }
            set {
                // Assigning a value equal to the current one does nothing and raises no events. A
                // different value already stored elsewhere throws; otherwise the slot is replaced
                // and Removed(old), Added(new) and Changed fire in that order.
                if (this.list[index].Equals(value) == false) {
                    if (this.list.Contains(value) == true) {
                        throw (new ArgumentException("Object already present."));
                    }
                    T oldItem = this.list[index];
                    this.list[index] = value;
                    OnRemoved(new CollectionEventArgs(oldItem));
                    OnAdded(new CollectionEventArgs(value));
                    OnChanged(CollectionEventArgs.Empty);
                }
            }
        }

        public int IndexOf(T item) {
            return this.list.IndexOf(item);
        }

        public void Insert(int index, T item) {
            if (this.list.Contains(item) == true) {
                throw (new ArgumentException("Object already present."));
            }
            this.list.Insert(index, item);
            OnAdded(new CollectionEventArgs(item));
            OnChanged(CollectionEventArgs.Empty);
        }

        public void RemoveAt(int index) {
            // The item is read before removal so the Removed event can carry it.
            T item = this.list[index];
            this.list.RemoveAt(index);
            OnRemoved(new CollectionEventArgs(item));
            OnChanged(CollectionEventArgs.Empty);
        }
        #endregion

        #region ICollection<T>
        public int Count {
            get {
                return this.list.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return ((ICollection<T>)this.list).IsReadOnly;
            }
        }

        public void Add(T item) {
            if (this.list.Contains(item) == true) {
                throw (new ArgumentException("Object already present."));
            }
            this.list.Add(item);
            OnAdded(new CollectionEventArgs(item));
            OnChanged(CollectionEventArgs.Empty);
        }

        public void Clear() {
            // ClearInnerList raises Removed for each item, last to first; Changed then fires once.
            ClearInnerList();
            OnChanged(CollectionEventArgs.Empty);
        }

        public bool Contains(T item) {
            return this.list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            this.list.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item) {
            bool toReturn = this.list.Remove(item);
            // Events fire only when the item was found and removed; a missing item returns false
            // silently.
            if (toReturn) {
                OnRemoved(new CollectionEventArgs(item));
                OnChanged(CollectionEventArgs.Empty);
            }
            return toReturn;
        }
        #endregion

        #region IEnumerable<T>
        public IEnumerator<T> GetEnumerator() {
            return ((IEnumerable<T>)this.list).GetEnumerator();
        }
        #endregion

        #region IList
        bool IList.IsFixedSize {
            get {
                return ((IList)this.list).IsFixedSize;
            }
        }

        bool IList.IsReadOnly {
            get {
                return ((IList)this.list).IsReadOnly;
            }
        }

        object IList.this[int index] {
            get {
                return ((IList)this.list)[index];
            }
            set {
                // Follows the same rules as the typed indexer, but through the non-generic view of
                // the inner list.
                if (((IList)this.list)[index].Equals(value) == false) {
                    if (((IList)this.list).Contains(value) == true) {
                        throw (new ArgumentException("Object already present."));
                    }
                    object oldItem = ((IList)this.list)[index];
                    ((IList)this.list)[index] = value;
                    OnRemoved(new CollectionEventArgs(oldItem));
                    OnAdded(new CollectionEventArgs(value));
                    OnChanged(CollectionEventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns the index the inner list reports for the new item, which for List&lt;T&gt; is
        /// the end position.
        /// </summary>
        int IList.Add(object value) {
            if (((IList)this.list).Contains(value) == true) {
                throw (new ArgumentException("Object already present."));
            }
            int toReturn = ((IList)this.list).Add(value);
            OnAdded(new CollectionEventArgs(value));
            OnChanged(CollectionEventArgs.Empty);
            return toReturn;
        }

        void IList.Clear() {
            ClearInnerList();
            OnChanged(CollectionEventArgs.Empty);
        }

        bool IList.Contains(object value) {
            return ((IList)this.list).Contains(value);
        }

        int IList.IndexOf(object value) {
            return ((IList)this.list).IndexOf(value);
        }

        void IList.Insert(int index, object value) {
            if (((IList)this.list).Contains(value) == true) {
                throw (new ArgumentException("Object already present."));
            }
            ((IList)this.list).Insert(index, value);
            OnAdded(new CollectionEventArgs(value));
            OnChanged(CollectionEventArgs.Empty);
        }

        void IList.Remove(object value) {
            // The index is looked up first so removal and events happen only for a present value;
            // absent values are ignored.
            int index = ((IList)this.list).IndexOf(value);
            if (index >= 0) {
                ((IList)this.list).RemoveAt(index);
                OnRemoved(new CollectionEventArgs(value));
                OnChanged(CollectionEventArgs.Empty);
            }
        }

        void IList.RemoveAt(int index) {
            object item = ((IList)this.list)[index];
            ((IList)this.list).RemoveAt(index);
            OnRemoved(new CollectionEventArgs(item));
            OnChanged(CollectionEventArgs.Empty);
        }
        #endregion

        #region ICollection
        int ICollection.Count {
            get {
                return ((ICollection)this.list).Count;
            }
        }

        bool ICollection.IsSynchronized {
            get {
                return ((ICollection)this.list).IsSynchronized;
            }
        }

        object ICollection.SyncRoot {
            get {
                return ((ICollection)this.list).SyncRoot;
            }
        }

        public void CopyTo(Array array, int index) {
            ((ICollection)this.list).CopyTo(array, index);
        }
        #endregion

        #region IEnumerable
        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)this.list).GetEnumerator();
        }
        #endregion

        #region IActiveList
        public void Set(IList newList) {
            // Skips the rebuild, and every event, when newList already holds the same items in any
            // order, as decided by Equals below.
            if(Equals(newList) == true) {
                return;
            }
            Reset(newList);
        }
        public void Reset(IList newList) {
            // Clears first, raising Removed per old item, then adds newList's items one at a time
            // with Added and ends with one Changed; a null newList just empties the list. A
            // repeated item in newList throws after the clear and partial fill, so the list keeps
            // only the items added before the repeat and no Changed fires.
            ClearInnerList();
            if (newList != null) {
                foreach (T item in newList) {
                    if (this.list.Contains(item) == true) {
                        throw(new ArgumentException("Object already present."));
                    }
                    this.list.Add(item);
                    OnAdded(new CollectionEventArgs(item));
                }
            }
            OnChanged(CollectionEventArgs.Empty);
        }
        public void AddRange(ICollection c) {
            if (c == null) {
                return;
            }
            // test if another element is already present
            foreach(object item in c) {
                if ((item is T) == false || ((IList)this.list).Contains(item) == true) {
                    throw (new ArgumentException("Object already present or wrong type."));
                }
            }
            // Each item raises Added; Changed follows once after the batch, even when c is empty.
            foreach (T item in c) {
                ((IList)this.list).Add(item);
                OnAdded(new CollectionEventArgs(item));
            }
			OnChanged(CollectionEventArgs.Empty);
        }
        public void RemoveRange(ICollection c) {
            if (c == null) {
                return;
            }
            // Every element is type-checked before any removal. Afterwards, items not in the list
            // are skipped: with list [a,b] and c [b,x], only b is removed, giving Removed(b) and
            // then Changed.
            foreach (object item in c) {
                if ((item is T) == false) {
                    throw (new ArgumentException("Wrong type."));
                }
            }
            int index;
            foreach (T item in c) {
                index = ((IList)this.list).IndexOf(item);
                if (index >= 0) {
                    ((IList)this.list).RemoveAt(index);
                    OnRemoved(new CollectionEventArgs(item));
                }
            }
            OnChanged(CollectionEventArgs.Empty);
        }
        #endregion

        #region On...

        /// <summary>
        /// Derived classes can override these hooks to act before or instead of raising the events.
        /// </summary>
        protected virtual void OnAdded(CollectionEventArgs e) {
            if(Added != null) {
                Added(this, e);
            }
        }

        protected virtual void OnRemoved(CollectionEventArgs e) {
            if(Removed != null) {
                Removed(this, e);
            }
        }

        protected virtual void OnChanged(CollectionEventArgs e) {
            if(Changed != null) {
                Changed(this, e);
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Removes from the end so no element shifts: [a,b,c] raises Removed for c, b, then a. No
        /// Changed is raised here, so each caller adds exactly one at the end of its operation.
        /// </summary>
        private void ClearInnerList() {
            while (this.list.Count > 0) {
                T item = this.list[this.list.Count - 1];
                this.list.RemoveAt(this.list.Count - 1);
                OnRemoved(new CollectionEventArgs(item));
            }
        }
        /// <summary>
        /// This overload is the one Set calls, taking priority over object.Equals. It is true when
        /// counts match and every element of otherList is found here, so order is ignored and [a,b]
        /// equals [b,a]. A null otherList gives false, and an element that cannot be cast to T
        /// throws InvalidCastException.
        /// </summary>
        private bool Equals(IList otherList) {
            bool toReturn = false;
            if (otherList != null
                && this.list.Count == otherList.Count) {
                toReturn = true;
                for (int i = 0; (i < otherList.Count)  && toReturn != false; i++) {
                    if (this.list.Contains((T)otherList[i]) == false) {
                        toReturn = false;
                    }
                } 
            }
            return toReturn;
        }
        #endregion
    }

    public static class ArrayCacheExactSizeCreator {
        /// <summary>
        /// Closes ArrayCacheExactSize&lt;&gt; over the runtime type through reflection and reads
        /// its public static Cache property. Results are memoized under a lock, so each type is
        /// reflected once; typeof(int) yields the same object as Int32ArrayCacheExactSize.Cache.
        /// </summary>
        public static IArrayCache GetCacheForType(Type type) {
            IArrayCache cache;
            lock (caches) {
                if (caches.TryGetValue(type, out cache) == false) {
                    // The byte argument only supplies a closed type from which the open generic
                    // definition is taken.
                    Type t = typeof (ArrayCacheExactSize<byte>);
                    t = t.GetGenericTypeDefinition();
                    t = t.MakeGenericType(type);
                    cache = (IArrayCache) t.GetProperty("Cache", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).GetValue(null, null);
                    caches[type] = cache;
                }
            }
            return cache;
        }
        private static Dictionary<Type, IArrayCache> caches = new Dictionary<Type, IArrayCache>(11);
    }
    #region Cleanup
    /// <summary>
    /// Singleton that collects ICleanup participants and registers itself with GarbageCollector
    /// when its static instance is created.
    /// </summary>
    public sealed class ArrayCacheCleanup : Zentevik.EvvaVex.Private.Interfaces.Utilities.ICleanup {
        private static ArrayCacheCleanup instance = new ArrayCacheCleanup();
        private List<Zentevik.EvvaVex.Private.Interfaces.Utilities.ICleanup> cleanup = new List<Zentevik.EvvaVex.Private.Interfaces.Utilities.ICleanup>(11);
		private ArrayCacheCleanup() {
            GarbageCollector.AddCleanupClass(this);
        }
        /// <summary>
        /// Each ArrayCacheExactSize&lt;T&gt; constructor calls this, so each element type whose
        /// singleton has been built appears once.
        /// </summary>
        internal static void AddCleanupClass(Zentevik.EvvaVex.Private.Interfaces.Utilities.ICleanup cleanup) {
            lock (instance.cleanup) {
                instance.cleanup.Add(cleanup);
            }
        }
        public static void Cleanup() {
            // Runs a Gc-mode pass over all participants and passes the summed result to
            // GarbageCollector as a hint.
            int sum = instance.Cleanup(Zentevik.EvvaVex.Private.Interfaces.Utilities.CleanupMode.Gc);
            GarbageCollector.ActSoon();
            GarbageCollector.SuggestGC(sum);
        }
        public int Cleanup(Zentevik.EvvaVex.Private.Interfaces.Utilities.CleanupMode mode) {
            int sum = 0;
            lock (this.cleanup) {
                for (int c = 0; c < this.cleanup.Count; c++) {
                    // Each participant is guarded on its own, so a failure is logged, adds nothing
                    // to sum, and the remaining participants still run.
                    try {
                        sum += this.cleanup[c].Cleanup(mode);
                    }
                    catch (Exception e) {
                        Private.Base.Utilities.Logging.Log.LogInfoAlways(LogEvent.ArrayCache, "Exception during cleanup of ArrayCaches", e);
                    }
                }
            }
            return sum;
        }
    }
    #endregion

    #region ArrayCacheExactSize
    /// <summary>
    /// Per-element-type singleton that pools arrays by exact length: each length gets its own
    /// ArrayCacheInternal&lt;T&gt;, created on first use. Alloc, Free and Resize all go through
    /// GetCache with the length as key.
    /// </summary>
    public sealed class ArrayCacheExactSize<T> : IArrayCache, ICleanup {
        public static ArrayCacheExactSize<T> Cache { get { return cache; } }
        /// <summary>
        /// Static fields initialize in declaration order, so initialSize must precede cache; the
        /// cache's constructor runs the caches initializer, which reads initialSize, and would
        /// otherwise see 0.
        /// </summary>
        private static readonly int initialSize = 111;
        /// <summary>
        /// Scratch buffer for Cleanup's key snapshot, shared per element type and guarded by
        /// locking it; it grows to the entry count plus 16 when too small.
        /// </summary>
        private static UInt32[] keys = new uint[initialSize];
        private static readonly ArrayCacheExactSize<T> cache = new ArrayCacheExactSize<T>();
        /// <summary>
        /// Whether T is a reference type; passed along with every Free.
        /// </summary>
        private bool isClass;
        private UIntKeyArrayDictionary<ArrayCacheInternal<T>> caches = new UIntKeyArrayDictionary<ArrayCacheInternal<T>>(initialSize);
        private ArrayCacheExactSize() {
            this.isClass = typeof(T).IsClass;
            ArrayCacheCleanup.AddCleanupClass(this);
        }

        #region ICleanup
        public int Cleanup(CleanupMode mode) {
            int size, sum = 0;
            // Keys are copied under the caches lock, which is released before each length's cache
            // is cleaned, so creating a new length in GetCache waits only for the copy; the outer
            // lock keeps the shared keys buffer stable throughout.
            lock (keys) {
                lock (this.caches) {
                    size = this.caches.Count;
                    if (keys.Length < size) {
                        keys = new uint[size + 16];
                    }
                    size = this.caches.GetKeys(keys);
                }
                for (int c = 0; c < size; ++c) {
                    try {
                        ArrayCacheInternal<T> internalCache = this.caches[keys[c]];
                        sum += internalCache.cleanup(mode);
                    }
                    catch (Exception e) {
                        if (LogEvent.arrayCaches.isOn) {
                            Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.arrayCaches, "Exception in ArrayCacheExactSize.cleanup", e);
                        }
                    }
                }
            }
            // The summed result is scaled down by GarbageCollector.ArrayToGcHintRatio before being
            // returned.
            return sum / GarbageCollector.ArrayToGcHintRatio;
        }
        #endregion

        internal ArrayCacheInternal<T> GetCache(int size) {
            // Reads without a lock and locks only to create a missing entry, checking again inside
            // the lock so two threads asking for a new length share one ArrayCacheInternal<T>; a
            // missing key reads as null.
            ArrayCacheInternal<T> cache = this.caches[(uint)size];
            if (cache == null) {
                lock (this.caches) {
                    cache = this.caches[(uint)size];
                    if (cache == null) {
                        cache = new ArrayCacheInternal<T>(size);
                        this.caches[(uint)size] = cache;
                    }
                }
            }
            return cache;
        }
        public T[] Alloc(int size) {
            ArrayCacheInternal<T> cache = GetCache(size);
            return cache.Alloc(size);
        }
        public void Resize(ref T[] array, int size) {
            // The new length is allocated, the shorter of the two lengths is copied, and the old
            // array goes back to its own length's cache. From 4 to 10 copies 4 elements; from 10
            // to 4 copies the first 4. The caller's reference is replaced, so the old array must
            // not be used afterwards.
            T[] oldArray = array;
            array = Alloc(size);
            if (oldArray.Length < array.Length) {
                System.Array.Copy(oldArray, array, oldArray.Length);
            }
            else {
                System.Array.Copy(oldArray, array, array.Length);
            }
            Free(ref oldArray);
        }
        public void Free(ref T[] array) {
            // A null array is ignored; otherwise the array's own Length picks the cache it returns
            // to.
            if (array == null) {
                return;
            }
            int size = array.Length;
            ArrayCacheInternal<T> cache = GetCache(size);
            cache.Free(this.isClass, size, ref array);
        }

        #region IArrayCache<T>
        Array IArrayCache.Alloc(int size) {
            return Alloc(size);
        }
        void IArrayCache.Free(ref Array array) {
            // This non-generic view also clears the caller's reference after freeing.
            T[] corArray = (T[])array;
            Free(ref corArray);
            array = null;
        }
        void IArrayCache.Resize(ref Array array, int size) {
            // The newly allocated array is written back into the caller's reference.
            T[] corArray = (T[])array;
            Resize(ref corArray, size);
            array = corArray;
        }
        #endregion
    }

    #region ObjectArrayCacheExactSize
    /// <summary>
    /// Named shortcut to the shared object[] cache, the same singleton ArrayCacheExactSizeCreator
    /// returns for typeof(object).
    /// </summary>
    public static class ObjectArrayCacheExactSize {
        public static ArrayCacheExactSize<object> Cache {
            get {
                return ArrayCacheExactSize<object>.Cache;
            }
        }
    }
    #endregion
    #region StringArrayCacheExactSize
    public static class StringArrayCacheExactSize {
        public static ArrayCacheExactSize<string> Cache {
            get {
                return ArrayCacheExactSize<string>.Cache;
            }
        }
    }
    #endregion
    #region IntPtrArrayCacheExactSize
    public static class IntPtrArrayCacheExactSize {
        public static ArrayCacheExactSize<IntPtr> Cache {
            get {
                return ArrayCacheExactSize<IntPtr>.Cache;
            }
        }
    }
    #endregion

    #region Int32ArrayCacheExactSize
    public static class Int32ArrayCacheExactSize {
        public static ArrayCacheExactSize<Int32> Cache {
            get {
                return ArrayCacheExactSize<Int32>.Cache;
            }
        }
    }
    #endregion
    #region UInt32ArrayCacheExactSize
    public static class UInt32ArrayCacheExactSize {
        public static ArrayCacheExactSize<UInt32> Cache {
            get {
                return ArrayCacheExactSize<UInt32>.Cache;
            }
        }
    }
    #endregion
    #region Int16ArrayCacheExactSize
    public static class Int16ArrayCacheExactSize {
        public static ArrayCacheExactSize<Int16> Cache {
            get {
                return ArrayCacheExactSize<Int16>.Cache;
            }
        }
    }
    #endregion
    #region UInt16ArrayCacheExactSize
    public static class UInt16ArrayCacheExactSize {
        public static ArrayCacheExactSize<UInt16> Cache {
            get {
                return ArrayCacheExactSize<UInt16>.Cache;
            }
        }
    }
    #endregion
    #region ByteArrayCacheExactSize
    /// <summary>
    /// Like the other wrappers it holds no state; the underlying singleton, and its registration
    /// with ArrayCacheCleanup, exist no later than the first read of Cache.
    /// </summary>
    public static class ByteArrayCacheExactSize {
        public static ArrayCacheExactSize<byte> Cache {
            get {
                return ArrayCacheExactSize<byte>.Cache;
            }
        }
    }
    #endregion
    #region CharArrayCacheExactSize
    public static class CharArrayCacheExactSize {
        public static ArrayCacheExactSize<char> Cache {
            get {
                return ArrayCacheExactSize<char>.Cache;
            }
        }
    }
    #endregion
    #endregion
}
