using System;
using System.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    /// <summary>
    /// ArrayList that keeps its elements in sorted order without duplicates.
    /// </summary>
    public class SortedArrayList : ArrayList
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SortedArrayList()
            : base()
        {
            // The comparer wraps this instance so that BinarySearch goes through the virtual
            // Compare. A subclass changes the ordering by overriding Compare alone.
            comparer = new SortedArrayListComparer(this);
        }

        /// <summary>
        /// Constructor with an existing collection.
        /// </summary>
        ///<param name="c">Collection to initialize the list with.</param>
        public SortedArrayList(ICollection c)
            : this()
        {
            // Each element goes through Add, so a duplicate in c throws part-way, and the elements
            // before it stay inserted.
            AddRange(c);
        }

        /// <summary>
        /// This is the read only access method for the underlying buffer.  To
        /// add or remove items from the list you must use the sorted list interface
        /// (Add() and Remove())
        /// </summary>
        ///<param name="index"></param>
        public override object this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// The first element in the collection.
        /// </summary>
        ///<returns></returns>
        public virtual object FirstElement()
        {
            // Throws ArgumentOutOfRangeException when the list is empty.
            return this[0];
        }

        /// <summary>
        /// The last element in the collection.
        /// </summary>
        ///<returns></returns>
        public virtual object LastElement()
        {
            // On an empty list Count - 1 is -1, which throws ArgumentOutOfRangeException.
            return this[Count - 1];
        }

        /// <summary>
        /// This method is called to add a new object to the sorted list.  It will return the
        /// location at which the item was inserted.
        /// </summary>
        ///<param name="val"></param>
        ///<returns></returns>
        public override int Add(object val)
        {
            // BinarySearch returns the index of an equal element, or the complement of the index
            // of the first larger one. For example, with [10, 20, 30], adding 25 gives -3, and
            // ~(-3) = 2 inserts it between 20 and 30.
            int index = BinarySearch(val, comparer);
            if (index >= 0)
            {
                // Any element that Compare finds equal is rejected, which keeps the list free of
                // duplicates.
                throw new ApplicationException("Attempt to insert a duplicate value [" + val + "]");
            }
            index = ~index;
            // base.Insert is used because this class's Insert always throws.
            base.Insert(index, val);
            return index;
        }

        /// <summary>
        /// Add a range of values to the sorted list.
        /// Values can be added in any order, but the will be maintained in sorted order.
        /// </summary>
        ///<param name="c">Collection to add all elements of.</param>
        public override void AddRange(ICollection c)
        {
            // Capacity is grown once up front so that the per-element inserts below do not
            // reallocate repeatedly.
            if (Capacity < Count + c.Count)
            {
                Capacity = Count + c.Count;
            }
            foreach (Object val in c)
            {
                Add(val);
            }
        }

        /// <summary>
        /// Efficient search alorithm to determine if the given collection contains the passed value
        /// </summary>
        ///<param name="item"></param>
        ///<returns></returns>
        public override bool Contains(Object item)
        {
            // The binary search is only correct while the list stays sorted by the same comparer
            // that Add used.
            int index = BinarySearch(item, comparer);
            return (index >= 0);
        }

        /// <summary>
        /// This method is unsupported.
        /// </summary>
        ///<param name="index"></param>
        ///<param name="val"></param>
        public override void Insert(int index, Object val)
        {
            const string msg = "Cannot insert a value at a specific location in a sorted list";
            throw (new NotSupportedException(msg));
        }

        /// <summary>
        /// This method is unsupported.
        /// </summary>
        ///<param name="index"></param>
        ///<param name="c"></param>
        public override void InsertRange(int index, ICollection c)
        {
            const string msg = "Cannot insert a collection at a specific location in a sorted list";
            throw (new NotSupportedException(msg));
        }

        /// <summary>
        /// This method is unsupported.
        /// </summary>
        public override void Reverse()
        {
            const string msg = "Cannot reverse a sorted list";
            throw (new NotSupportedException(msg));
        }

        /// <summary>
        /// This method is unsupported.
        /// </summary>
        ///<param name="index"></param>
        ///<param name="count"></param>
        public override void Reverse(int index, int count)
        {
            const string msg = "Cannot reverse a sorted list";
            throw (new NotSupportedException(msg));
        }

        /// <summary>
        /// This method is unsupported.
        /// </summary>
        ///<param name="index"></param>
        ///<param name="c"></param>
        public override void SetRange(int index, ICollection c)
        {
            const string msg = "Operation not allowed on a sorted list";
            throw (new NotSupportedException(msg));
        }

        ///<summary>
        /// Compares two elements of the list.
        ///</summary>
        ///<param name="obj1"></param>
        ///<param name="obj2"></param>
        ///<returns>An integer indicating the result of the comparison.</returns>
        protected virtual int Compare(object obj1, object obj2)
        {
            // Comparer.Default treats null as smaller than any value. It throws ArgumentException
            // for elements that do not implement IComparable or that cannot be compared with each
            // other.
            return Comparer.Default.Compare(obj1, obj2);
        }

        /// <summary>
        /// Helper class to sort the list.
        /// </summary>
        internal sealed class SortedArrayListComparer : IComparer
        {
            private readonly SortedArrayList list;

            internal SortedArrayListComparer(SortedArrayList list)
            {
                this.list = list;
            }

            public int Compare(Object x, Object y)
            {
                // Delegates to the owning list so that overrides of Compare take effect.
                return list.Compare(x, y);
            }
        }

        /// <summary>
        /// Immutable comparer instance.
        /// </summary>
        private readonly SortedArrayListComparer comparer;
    }
}
