using System;
using System.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Ordered collection holding at most one member per Match-equal value. Subclasses can wrap
	/// incoming values through CreateMember and react through the Added and Removed hooks.
	/// </summary>
	internal class SetBase : ICollection, ICloneable
	{
		public SetBase()
		{
			Set(null);
		}
		
		public SetBase(ICollection newset)
		{
			Set(newset);
		}

		/// <summary>
		/// Null counts as empty. Removals run before additions, so Removed fires for dropped
		/// members before Added fires for new ones. Members present in both sets are kept as they
		/// are and fire neither hook.
		/// </summary>
		public void Set(ICollection newset)
		{
			// 0. Create a list of objects that no longer appear in newset
			ArrayList u = new ArrayList();
			if (newset == null)
			{
				newset = empty;
			}
			// Stale members are collected into u first, because removing from inner while
			// enumerating it would invalidate the enumerator.
			foreach(object o in inner)
			{
				if(!Contains(o,newset))
					u.Add(o);
			}
			
			// 1. Remove all objects that appear in the list.

			foreach(object o in u)
			{
				Remove(o);
			}

			// 2. Add all objects in sequence except those already in the collection
	
			foreach(object o in newset)
			{
				// Add skips values that already match a member, so survivors of step 1 are
				// untouched and duplicates in newset are added once.
				Add(o);
			}
		}
	
		public virtual void Clear()
		{
			Set(null);
		}
	
		public virtual void Add(object o)
		{
			// 0. Bail if an equal object is already in the list
			
			foreach(object p in inner)
			{
				if(Match(p,o))
					return;
			}

			// 1. Create new member object if initial one isn't 'ours'
			
			object q = CreateMember(o);
			
			// A null from CreateMember drops the value without adding it or calling Added.
			if(q == null)
				return;
			
			// 2. Add the new member

			inner.Add(q);
			Added(q);
		}

		public virtual void AddRange(ICollection range)
		{
			foreach(object o in range)
				Add(o);			
		}

		public virtual void Remove(object o)
		{
			object p = GetMember(o);
			
			if(p == null)
				return;
		
			inner.Remove(p);
			
			Removed(p);
		}
		
		public virtual void RemoveRange(ICollection range)
		{
			foreach(object o in range)
				Remove(o);
		}

		/// <summary>
		/// Returns the stored member, which can differ from o when CreateMember wrapped it.
		/// </summary>
		public object GetMember(object o)
		{
			foreach(object p in inner)
				if(p == o || Match(p,o))
					return p;
					
			return null;
		}

		public bool Contains(object o)
		{
			return GetMember(o) != null;
		}
		
		protected virtual bool Contains(object member, ICollection newset)
		{
			foreach(object o in newset)
				if(member == o || Match(member,o))
					return true;
					
			return false;
		}

		protected virtual bool Match(object member, object newone)
		{
			return member == newone;
		}

		protected virtual object CreateMember(object newone)
		{
			return newone;
		}
		
		protected virtual void Added(object o)
		{
			/* NOOP */
		}
		
		protected virtual void Removed(object o)
		{
			// NOOP
		}
		
		public virtual object Clone()
		{
			// The list is copied but the member objects are shared, and no Added hook fires for
			// them.
			return new SetBase() { inner = (ArrayList) inner.Clone() };
		}
		
		public virtual void CopyTo(Array array, int index)
		{
			inner.CopyTo(array, index);
		}

		public virtual bool IsSynchronized
		{
			get
			{
				return inner.IsSynchronized;
			}
		}

		public virtual int Count
		{
			get
			{
				return inner.Count;
			}
		}

		public virtual object SyncRoot
		{
			get
			{
				return inner.SyncRoot;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			return inner.GetEnumerator();
		}
		
		private static readonly Array empty = Array.CreateInstance(typeof(object), 0);

		private ArrayList inner = new ArrayList();
	}
}
