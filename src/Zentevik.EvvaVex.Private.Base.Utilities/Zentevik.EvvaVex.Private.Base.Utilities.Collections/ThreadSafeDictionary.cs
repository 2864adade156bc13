/*
 * Wraps an IDictionary and runs each read and write under one lock object. That lock is the inner
 * dictionary's ICollection.SyncRoot when it offers one, so code that locks that SyncRoot directly
 * coordinates with this wrapper; otherwise the private object created with the field is used.
 * Single calls are atomic, but a sequence such as ContainsKey followed by Add is not unless the
 * caller holds SyncRoot around both.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    public sealed class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private IDictionary<TKey, TValue> dictionary;
        /// <summary>
        /// The constructors reassign this field, which readonly allows.
        /// </summary>
        private readonly Object syncRoot = new Object();

        public ThreadSafeDictionary()
        {
            this.dictionary = new Dictionary<TKey, TValue>();

            ICollection collection = this.dictionary as ICollection;
            if (collection != null)
            {
                this.syncRoot = collection.SyncRoot;
            }
        }

        /// <summary>
        /// The given dictionary is wrapped, not copied. Writes made through another reference to it
        /// do not take this lock unless they lock the same SyncRoot.
        /// </summary>
        public ThreadSafeDictionary(IDictionary<TKey, TValue> theDictionary)
        {
            this.dictionary = theDictionary;

            ICollection collection = this.dictionary as ICollection;
            if (collection != null)
            {
                this.syncRoot = collection.SyncRoot;
            }
        }

        public ThreadSafeDictionary(IEqualityComparer<TKey> comparer)
        {
            this.dictionary = new Dictionary<TKey, TValue>(comparer);

            ICollection collection = this.dictionary as ICollection;
            if (collection != null)
            {
                this.syncRoot = collection.SyncRoot;
            }
        }

        public ThreadSafeDictionary(int capacity)
        {
            this.dictionary = new Dictionary<TKey, TValue>(capacity);

            ICollection collection = this.dictionary as ICollection;
            if (collection != null)
            {
                this.syncRoot = collection.SyncRoot;
            }
        }

        #region IDictionary<TKey,TValue> Members

        public void Add(TKey key, TValue value)
        {
            lock (this.syncRoot)
            {
                this.dictionary.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// The lock covers only fetching the collection. The collection returned is used afterwards
        /// outside the lock and, for a Dictionary, is a live view of it.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get 
            { 
                lock (this.syncRoot)
                {
                    return this.dictionary.Keys; 
                }
            }
        }

        public bool Remove(TKey key)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.Remove(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.TryGetValue(key, out value);
            }
        }

        public ICollection<TValue> Values
        {
            get 
            {
                lock (this.syncRoot)
                {
                    return this.dictionary.Values;
                }
            }
        }

        /// <summary>
        /// With the default Dictionary, reading a missing key throws KeyNotFoundException;
        /// TryGetValue avoids that.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.dictionary[key];
                }
            }
            set
            {
                lock (this.syncRoot)
                {
                    this.dictionary[key] = value;
                }
            }
        }

        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (this.syncRoot)
            {
                this.dictionary.Add(item);
            }
        }

        public void Clear()
        {
            lock (this.syncRoot)
            {
                this.dictionary.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (this.syncRoot)
            {
                this.dictionary.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Read without taking the lock.
        /// </summary>
        public int Count
        {
            get { return this.dictionary.Count; }
        }

        /// <summary>
        /// Always reports the dictionary as writable, whatever the wrapped dictionary reports.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.Remove(item);
            }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        /// <summary>
        /// Enumeration runs unlocked. To enumerate while other threads may write, hold SyncRoot for
        /// the whole loop, because a Dictionary enumerator throws InvalidOperationException after a
        /// modification.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.dictionary).GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Exposed so that callers can guard multi-step operations and enumeration with the same
        /// lock that the members use.
        /// </summary>
        public object SyncRoot
        {
            get { return syncRoot; }
        }
    }
}
