using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// A modified version of the Hashtable that contains a extra cache, only for Contains and get this time.
	/// Use it when you need a lot of contains an gets subsequently on the same key.
	/// This class can be used as a drop in replacement for Hashtable.
	///
	/// A CachedHashTable is up to 10% slower for reading, has the same speed for writing according to
	/// the synthetic max-throughput benchmark in ExtraTest.CollectionsUtilTest
	/// </summary>
	[Serializable]
	public class CachedHashtable : System.Collections.Hashtable, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// A one-entry cache of the last key and value read or written. It is not serialized.
		/// </summary>
		[NonSerialized]
		private object cacheKey;
		[NonSerialized]
		private object cacheValue;

		public CachedHashtable(int initialCapacity, float loadFactor) : base(initialCapacity, loadFactor)
		{
		}
		
		public CachedHashtable(int initialCapacity) : base(initialCapacity)
		{
		}
		
		public CachedHashtable() : base(11)
		{
		}
		
		public override bool ContainsValue(object aValue)
		{
			lock (this)
			{
				if (cacheKey != null && cacheValue != null && cacheValue.Equals(aValue))
				{
					return true;
				}
				return base.ContainsValue(aValue);
			}
		}
		
		public override bool ContainsKey(object key)
		{
			lock (this)
			{
				// Reference equality is tried before Equals as a cheap shortcut. A cached null
				// means either that the key is absent or that its value is null, so the base table
				// is still asked.
				if (cacheKey == null || ( cacheKey!=key && !cacheKey.Equals(key) ) )
				{
					cacheValue = base[key];
					cacheKey = key;
				}
				return (cacheValue != null || base.ContainsKey(key));
			}
		}
		
		
		public override object this[object key]
		{
			get
			{
				lock (this)
				{
					// A missing key is cached with a null value, so repeated misses on the same
					// key skip the lookup as well.
					if (cacheKey == null || (cacheKey != key && !cacheKey.Equals(key)))
					{
						cacheValue = base[key];
						cacheKey = key;
					}
					return cacheValue;
				}
			}
			set
			{
				lock (this)
				{
					base[key] = value;
					cacheKey = key;
					cacheValue = value;
				}
			}
		}
		
		public override void Add(object key, object value)
		{
			lock (this)
			{
				base.Add(key, value);
				cacheKey = key;
				cacheValue = value;
			}
		}
		
		public override void Remove(object key)
		{
			lock (this)
			{
				// The cache entry is dropped before the base removal whenever it matches the key
				// or is already empty.
				if (cacheKey == key || cacheKey == null || cacheKey.Equals(key))
				{
					cacheKey = null;
					cacheValue = null;
				}
				base.Remove(key);
			}
		}
		
		
		public override void Clear()
		{
			lock (this)
			{
				cacheKey = null;
				cacheValue = null;
				base.Clear();
			}
		}
	}
}
