using System.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Utilities for collections with non-Unique elements but still a reliable concept of "LastIndexOf" in a sequential collection
	/// </summary>
	public static class CollectionsUtil
	{
		/// <summary>
		/// Methods with Collections.Find(comparator, object) gives you back the first
		/// element that matched, with this method you can fetch the last matching element
		/// </summary>
		/// <param name="li"></param>
		/// <param name="anObject"></param>
		/// <returns></returns>
		public static int LastIndexOf(IList li, object anObject)
		{
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			// IOrderedCollection lists answer through their own implementation.
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).LastIndexOf(anObject);
			}
			// The index counts enumerated elements, so it equals the list index only when the
			// enumerator walks in index order. object.Equals lets null match null. The result is
			// -1 when nothing matches.
			int lastIndex = -1;
			int index = -1;
			IEnumerator scan = li.GetEnumerator();
			while (scan.MoveNext())
			{
				index++;
				if (object.Equals(scan.Current, anObject)) lastIndex = index;
			}
			return lastIndex;
		}


		/// <summary>
		/// This method Adds the object only if it is not yet present in one of the possibly many copes of itself
		/// in the collection.
		/// 
		/// Note that at present this method only returns whether or not an element has been added.
		/// The possible further consequences of only a "partial" add do not get bounced to callers...
		/// </summary>
		/// <param name="li"></param>
		/// <param name="anObject"></param>
		/// <returns>Whether this was an Add or an Ignore</returns>
		public static bool AddUnique(IList li, object anObject)
		{
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).AddUnique(anObject);
			}
			// Contains is a linear scan, so uniqueness costs one pass per element added.
			if (!li.Contains(anObject))
			{
				li.Add(anObject);
			return true;
			}
			return false;
		}

		
		/// <summary>
		/// Adds all objects in the collection that the enumerator refers to.
		/// 
		/// Note that at present this method only returns whether or not something has been added.
		/// The possible further consequences of only a "partial" add do not get bounced to callers...
		/// </summary>
		/// <param name="li"></param>
		/// <param name="addEnumeration"></param>
		/// <returns>Whether there was an Add</returns>
		public static bool AddAll(IList li, IEnumerator addEnumeration)
		{
			bool wasAdd = false;
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).AddAll(addEnumeration);
			}
			// The enumerator is read from its current position and never reset. The result is true
			// when it yields at least one element.
			if (addEnumeration.MoveNext())
			{
				do
				{
					li.Add(addEnumeration.Current);
				} while (addEnumeration.MoveNext());
				wasAdd = true;
			}
			return wasAdd;
		}
		
		
		public static bool AddAllUnique(IList li, IEnumerator addEnumeration)
		{
			bool wasAdd = false;
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).AddAllUnique(addEnumeration);
			}
			// Each AddUnique sees the elements added before it, so duplicates within the source
			// are added once.
			while (addEnumeration.MoveNext())
			{
				if (AddUnique(li, addEnumeration.Current))
				{
					wasAdd = true;
				}
			}

			return wasAdd;
		}


		/// <summary>
		/// Adds all objects in the source collection.
		/// 
		/// Note that at present this method only returns whether or not something has been added.
		/// The possible further consequences of only a "partial" add do not get bounced to callers...
		/// </summary>
		/// <param name="li"></param>
		/// <param name="sourceCollection"></param>
		/// <returns>Whether there was an Add</returns>
		public static bool AddAll(IList li, ICollection sourceCollection)
		{
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).AddAll(sourceCollection);
			}
			foreach (object anObject in sourceCollection)
			{
				li.Add(anObject);
			}
			// The result reflects the source count, not how many Add calls took effect; an empty
			// source returns false.
			return (sourceCollection.Count>0);
		}
		
		
		/// <summary>
		/// Performs a unique add of all objects in the source collection.
		/// 
		/// Note that at present this method only returns whether or not something has been added.
		/// The possible further consequences of only a "partial" add do not get bounced to callers...
		/// </summary>
		/// <param name="li"></param>
		/// <param name="sourceCollection"></param>
		/// <returns>Whether there was an Add</returns>
		public static bool AddAllUnique(IList li, ICollection sourceCollection)
		{
			if (li == null)
			{
				throw new System.ArgumentNullException();
			}
			if (li is IOrderedCollection)
			{
				return ((IOrderedCollection)li).AddAllUnique(sourceCollection);
			}
			bool wasAdd = false;
			// Earlier additions are visible to Contains, so duplicates within the source are added
			// once.
			foreach (object anObject in sourceCollection)
			{
				if (!li.Contains(anObject))
				{
					li.Add(anObject);
					wasAdd = true;
				}
			}
			return wasAdd;
		}


		/// <summary>
		/// Sorts the list while keeping the order of equal elements
		/// </summary>
		public static void StableSort (IList arrayList, IComparer comparer)
		{
			// This is a bubble sort that swaps only on a strictly positive comparison, so equal
			// elements never pass each other. That keeps their order. The cost is quadratic in
			// comparisons. Empty and single element lists finish after one pass.
			bool sortComplete = false;
			while (!sortComplete)
			{
				sortComplete = true;
				for(int i=0; i<arrayList.Count-1; i++)
				{
					if (comparer.Compare(arrayList[i], arrayList[i+1]) > 0)
					{
						object temp = arrayList[i];
						arrayList[i] = arrayList[i+1];
						arrayList[i+1] = temp;

						sortComplete = false;
					}
				}
			}
		}
	}
}
