using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Common base for set implementations.
	/// </summary>
	[Serializable]
	public abstract class SetBase : ISet {

		protected SetBase() {
		}

		/// <summary>
		/// Return the number of values in this set.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Return true if the specified value is in this set,similar to
        /// Java's java.util.Set.contains() method. This method returns true 
        /// if <code>val</code> is present in the underlying collection.  Both
        /// <code>val</code> and the elements of the underlying data structure 
        /// are considered equal if <code>val.equals( val2 )</code> or if
        /// either or both are null, <code>val == val2</code>.
		/// </summary>
		public abstract bool Contains( Object val );

		/// <summary>
		/// Add the specified value to this set if it is not already present.
        /// Similar to Java's java.util.Set.add() method, This method 
        /// adds <code>val</code> to the underlying collection if it is not
        /// already present.  Both <code>val</code> and the elements of the 
        /// underlying data structure are considered equal if 
        /// <code>val.equals( val2 )</code> or if either or both are null, 
        /// <code>val == val2</code>. If <code>val</code> is already present in 
        /// the underlying data structure, a value of false is returned.
		/// </summary>
		public abstract bool Add( Object val );

		/// <summary>
		/// Remove the specified value from this set. The value is removed
        /// from the underlying collection if it is present.  Similar to 
        /// Java's java.util.Set.remove() method.  Both <code>val</code> and the
        /// elements of the underlying data structure are considered equal if 
        /// <code>val.equals( val2 )</code> or if either or both are null, 
        /// <code>val == val2</code>
		/// </summary>
		public abstract bool Remove( Object val );

		/// <summary>
		/// Removes all entries in this set.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Return a enumeration of all the values in this set.
		/// </summary>
		public abstract IEnumerator GetEnumerator();

		/// <summary>
		/// Return true if this set is empty.
		/// </summary>
		public virtual bool Empty {
			get {
				return (Count == 0);
			}
		}

		/// <summary>
		/// Return true if this set contains all of the entries in c.
		/// </summary>
		public virtual bool ContainsAll(ICollection c) {
			bool contains = true;
			// MoveNext runs before the flag is checked, and Contains runs after each step. The
			// loop stops at the first missing element. An empty c returns true.
			for (IEnumerator it = c.GetEnumerator(); it.MoveNext() && contains != false; contains = this.Contains(it.Current))
			{
			}
			return contains;
		}

		/// <summary>
		/// Add all values in c to this set.
		/// </summary>
		public bool AddAll(ICollection c) {
			bool changed = false;
			foreach (object obj in c) 
			{
				// |= is used instead of || so that Add runs for every element.
				changed |= Add(obj);
			}
			return changed;
		}

		/// <summary>
		/// Remove all values from this set that are not contained
		/// in the specified collection.
		/// </summary>
		/// <param name="c"></param>
		public virtual bool RetainAll(ICollection c) {
			bool changed = false;
			// When c is a Set, its own Contains is used. Otherwise each element of this set scans
			// c linearly, which takes time proportional to both counts multiplied together.
			Set s = c as Set;
			IEnumerator it = this.GetEnumerator();
			// Removals are collected first because removing while enumerating this set would
			// invalidate the enumerator.
			ArrayList removals = new ArrayList(c.Count);

			if (s == null) {
				IEnumerator collectionEnumerator = c.GetEnumerator();
				while (it.MoveNext()) {
					bool found = false;
					Object current = it.Current;
					while (!found && collectionEnumerator.MoveNext())
					{
						// The static object.Equals accepts null on either side.
						if (Equals(collectionEnumerator.Current, current))
						{
							found = true;
						}
					}
					if (!found) {
						removals.Add(current);
						changed = true;
					}
					// c's enumerator must support Reset. Enumerators produced by iterator methods
					// throw NotSupportedException here.
					collectionEnumerator.Reset();
				}
			} else {
				while (it.MoveNext()) {
					if (!s.Contains(it.Current)) {
						removals.Add(it.Current);
						changed = true;
					}
				}
			}
			if (changed) {
				RemoveAll(removals);
			}
			return changed;
		}

		/// <summary>
		/// Remove all values from this set that are contained in
		/// the specified collection.
		/// </summary>
		/// <param name="c"></param>
		public virtual bool RemoveAll(ICollection c) {
			bool changed = false;
			IEnumerator it = c.GetEnumerator();
			while (it.MoveNext()) {
				// |= makes every element of c be attempted.
				changed |= this.Remove(it.Current);
			}
			return changed;
		}

		/// <summary>
		/// Checks if the object is equal to this object.
        /// Object equals another if it contains the same values and
        /// is the same size.
		/// </summary>
		/// <param name="anObject"></param>
		/// <returns></returns>
		public override bool Equals(Object anObject) {

			bool bRet = true;
			// Any SetBase compares by content, whatever its concrete type. Equal counts plus
			// containment are enough only because a set holds no duplicates.
			SetBase set = anObject as SetBase;

			if (set == null)
			{
				bRet = false;
			}
			else
			{
				bRet = (Count == set.Count);

				if (bRet)
				{
					IEnumerator it = set.GetEnumerator();
					while (bRet && it.MoveNext())
					{
						if (!Contains(it.Current))
						{
							// Sets are not alike
							bRet = false;
						}
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Compute the hash code value for this object.
        /// Implemented as the sum of all the hashcodes of all the elements
        /// in the underlying collection.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode() {
			int h = 0;
			foreach ( object val in this as IEnumerable ) 
			{
				// A sum does not depend on order, so equal sets hash the same whatever their
				// enumeration order. Overflow wraps in the default unchecked context.
				h += val.GetHashCode();
			}
			return h;
		}

		/// <summary>
		/// Copies all elements from this set to the specified 
        /// array. 
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public virtual void CopyTo(Array array, int index) 
        {
            if (array == null) 
                throw new ArgumentNullException();
            if (index < 0) 
                throw new ArgumentOutOfRangeException();
            if (array.Rank > 1) 
                throw new ArgumentException();                
            // index must point inside the array even when the set is empty, so copying into a
            // zero-length array always throws.
            if (index >= array.Length) 
                throw new ArgumentException();                   
            // For example, with Length 10 and index 7 there is room for 3 elements, so a set of 4
            // throws.
            int arrayCount = array.Length - index;
            if (arrayCount < this.Count) 
                throw new ArgumentException();
		
            int pos = index;
            for (IEnumerator it = GetEnumerator(); it.MoveNext() && pos <= array.GetUpperBound(0); pos++ ) 
            {		  		
                array.SetValue(it.Current, pos);							
            }		   
        }
		/// <summary>
		/// Returns false to indicate that the access to a set
        /// does not need to be sychronzied.
		/// </summary>
		public virtual bool IsSynchronized { get {return false;} }

        /// <summary>
        /// Returns null since the access to a set does
        /// not need to be synchronized.
        /// </summary>
        public virtual Object SyncRoot { get { return null; } }
	}

	/// <summary>
	/// Set based on an ArrayList.
	/// This is a useful collection if the primary requirement is uniqueness of entries.
	/// This implementation is not synchronized.
	/// </summary>
	/// <remarks>
	/// This collection is not as fast as StringHashSet for storage and retrieval of large data sets. 
	/// </remarks>
	[Serializable]
	public sealed class Set : SetBase {
		private ArrayList list;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public Set() : base() {
			list = new ArrayList();
		}

		/// <summary>
		/// Constructor with an initial capacity.
		/// </summary>
		public Set(int initialCapacity) : base() {
			list = new ArrayList(initialCapacity);
		}

		/// <summary>
		/// Copy constructor. Creates a set containing all of the elements of
        /// the specified collection.
		/// </summary>
		public Set(ICollection c) : base() {
			list = new ArrayList(c.Count);
			AddAll(c);
		}

		#region Method overrides
		/// <summary>
		/// Get the number of entries in this set.
		/// </summary>
		public override int Count {
			get {
				return list.Count;
			}
		}

		/// <summary>
		/// Check if the value passed is contained by this set.
		/// </summary>
		public override bool Contains( Object val ) {
			// ArrayList.Contains compares with Equals in a linear scan, so Add and Contains cost
			// time proportional to Count. Null is allowed as an element.
			return list.Contains(val);
		}

		/// <summary>
		/// Place the val in this set if it is not already there.
		/// </summary>
		public override bool Add( Object val ) {
			bool res = !Contains(val);
			if (res) list.Add(val);
			return res;
		}

		/// <summary>
		/// Takes the passed value out of this set, if present.
		/// Returns true if the element was present, false otherwise.
		/// </summary>
		public override bool Remove( Object val ) {
			int index = list.IndexOf(val);
			// Only the first match is removed. At most one can exist because Add rejects
			// duplicates.
			if (index > -1 ) list.RemoveAt(index);
			return index > -1;
		}

		/// <summary>
		/// Remove all values from this set.
		/// </summary>
		public override void Clear() {
			list.Clear();
		}

		/// <summary>
		/// Return an enumeration of all the values in this set.
		/// </summary>
		public override IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}
		#endregion
	}

    /// <summary>
    /// This class implements the ISet interface and is built on a dictionary.
    /// The keys of the dictionary hold the values of the set; every key is
    /// associated with the same shared dummy value.
    /// </summary>
    /// <remarks>
    /// This is a useful collection if the primary requirement is for speed of
    /// storage and retrieval of large data sets. This implementation is not 
    /// synchronized.
    /// </remarks>	
	[Serializable]
	public sealed class StringHashSet : SetBase, ICloneable {
		/// <summary>
		/// The keys are the elements of the set. Every value is the shared present object.
		/// </summary>
		private Dictionary<object, object> table;

		// Dummy value to associate with an Object in the backing Map
		private static readonly Object present = new Object();

		/// <summary>
		/// Default constructor.
		/// </summary>
		public StringHashSet() : base() {
			table = new Dictionary<object, object>();
		}

		/// <summary>
		/// Constructor with an existing collection.
		/// </summary>
		public StringHashSet(ICollection c) : base()	{
			// The capacity is twice the count with a minimum of 11. For example, 3 elements give
			// 11 and 20 elements give 40.
			table = new Dictionary<object, object>(Math.Max(2 * c.Count, 11));
			AddAll(c);
		}

		/// <summary>
		/// Constructor with a specified initial capacity and load factor.
		/// </summary>
		public StringHashSet(int initialCapacity, float loadFactor) : base() {
			// Dictionary has no load factor, so only the product is used as the capacity. For
			// example, 100 and 0.75 give 75. A negative product throws
			// ArgumentOutOfRangeException.
			table = new Dictionary<object, object>((int)(initialCapacity * loadFactor));
		}

		/// <summary>
		/// Constructor with a specified initial capacity.
		/// </summary>
		public StringHashSet(int initialCapacity) : base() {
			table = new Dictionary<object, object>(initialCapacity);
		}

		/// <summary>
		/// Returns the number of elements stored in this set.
		/// </summary>
		public override int Count {
			get {
				return table.Count;
			}
		}

		public override bool Empty {
			get {
				return (table.Count == 0);
			}
		}

        /// <summary>
        /// Returns enumeration of all the values stored in this set.
        /// </summary>
        /// <returns>Enumeration of all values in this set.</returns>
		public override IEnumerator GetEnumerator() {
			return table.Keys.GetEnumerator();
		}

        /// <summary>
        /// Returns true of the passed value is in this set.
        /// </summary>
        /// <param name="element">Value to check the set for.</param>
        /// <returns></returns>
		public override bool Contains(Object element) {
			// Dictionary keys cannot be null, so a null element throws ArgumentNullException here
			// and in Add and Remove.
			return table.ContainsKey(element);
		}

        /// <summary>
        /// Adds an element of the set.  If the element is not already in the set it
        /// is added, otherwise nothing happens.
        /// </summary>
        /// <param name="element">Element to be added.</param>
        /// <returns>True if the element was successfully added, false otherwise.</returns>
		public override bool Add(Object element) {
			bool bNotContained = !table.ContainsKey(element);
			if (bNotContained) 
			{
				table[element] = present;
			}
			return bNotContained;
		}

        /// <summary>
        /// Removes the given element from the set.
        /// </summary>
        /// <param name="element">Element to be removed.</param>
        /// <returns>True if the element was successfully removed, false otherwise.</returns>
		public override bool Remove(Object element) {
			bool bRemoved = table.ContainsKey(element);
			if (bRemoved) 
			{
				table.Remove(element);
			}
			return bRemoved;
		}

        /// <summary>
        /// Clears all elements from the set.
        /// </summary>
		public override void Clear() {
			table.Clear();
		}

        /// <summary>
        /// Returns a shallow copy of this StringHashSet instance 
        /// </summary>
        /// <returns>A clone of the StringHashset object, with same elements in it.</returns>
		public Object Clone() {
			StringHashSet newSet;
			try 
			{
				// MemberwiseClone would share the table. A fresh dictionary gives the clone its
				// own storage, while the elements themselves are shared.
				newSet = (StringHashSet)MemberwiseClone();
				newSet.table = new Dictionary<object, object>();
				foreach(KeyValuePair<object, object> elemt in table)
				{
					newSet.table.Add(elemt.Key,elemt.Value);
				}
			}
			catch (Exception e) 
			{
				// Any failure during copying is reported as NotSupportedException, with the cause
				// as the inner exception.
				throw new NotSupportedException("Operation StringHashSet.Clone is not supported", e);
			}
			return newSet;
		}
	}
}
