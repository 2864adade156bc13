namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections {

using System;
using System.Text;
using System.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Exceptions;

/// <summary>
/// This class gives the C# client the possibility to use uint as Key of a Hash Table.
/// Actually, the the hashing function is very simple and could be improved (see rehash function).
/// The only index type supported is uint; other key types are converted to uint when possible.
/// </summary>

[Serializable]
public sealed class UIntKeyHashtable : IDictionary
{
	private UIntKeyHashtableEntry[] table;
	/// <summary>
	/// The cache is not serialized, so it is null after deserialization. Every cache check accepts
	/// null.
	/// </summary>
	[NonSerialized]
	private UIntKeyHashtableEntry cacheEntry;
	private int count;
	private int threshold;
	private float loadFactor;

	public UIntKeyHashtable(int initialCapacity, float loadFactor) 
	{
		if (initialCapacity < 0)
		{
			throw new System.ArgumentOutOfRangeException("Illegal initial capacity: " + initialCapacity);
		}
		
		if (loadFactor <= 0 || loadFactor > 1.0)
		{
			throw new System.ArgumentOutOfRangeException("Illegal load factor: " + loadFactor);
		}
		
		this.loadFactor = loadFactor;
		// The threshold comes from the requested capacity, before 0 is raised to 1. A capacity of
		// 0 therefore gives threshold 0, and the first insert grows the table. The default 11 *
		// 0.75 = 8.25 truncates to 8, so the ninth new key triggers a rehash.
		threshold = (int) (initialCapacity * loadFactor);
		if (initialCapacity == 0)
			initialCapacity = 1;
		table = new UIntKeyHashtableEntry[initialCapacity];
	}
	
	public UIntKeyHashtable(int initialCapacity)
		: this(initialCapacity, 0.75f)
	{
	}
	
	public UIntKeyHashtable()
		: this(11, 0.75f)
	{
		// The caller's stack trace is logged only when uintkey is on and uintkeyLessLog is off.
		if (LogEvent.uintkey.isOn && ! LogEvent.uintkeyLessLog.isOn)
		{
			Log.LogInfo(LogEvent.uintkey, "UIntKeyHashtable() constructor called without initialCapacity: " + ExceptionHelper.GetStackTraceFromCurrentThread());
		}
	}
	
	/// <returns> true if the hashtable is empty; otherwise, false</returns>
	public bool Empty
	{		
		get { return count == 0; }
	}
	
	/// <returns> The number of entries in a hash table.</returns>
	public int Count
	{
		get { return count; }
	}
	
	///<summary>
	/// Not currently implemented.
	///</summary>
	///<param name="minCapacity">the minimum number of elements that the UIntKeyHashtable can contain.</param>
	public void EnsureCapacity(int minCapacity)
	{
	}
	
	///<summary>Copies all keys of the hashtable to another array.</summary>
	///<param name="keyReceiver">The array to receive the keys. The array size 
	///must be as least as big as UIntKeyHashtable.Count.</param> 
	///<returns>The number of key being copied.</returns>
	public int GetKeys(uint[] keyReceiver)
	{
		// The receiver must hold at least count keys. A shorter array would otherwise fail partway
		// through the copy.
		if (keyReceiver.Length < count)
		{
			throw new FailException("GetKeys: more keys than return array");
		}
		int returnResult = 0;
		UIntKeyHashtableEntry e;
		int i = 0;
		while (i < table.Length)
		{
			for (e = table[i]; e != null; e = e.next)
				keyReceiver[returnResult++] = e.hash;

			++i;
		}
		return returnResult;
	}
	
	/// <summary>
	/// <para>
	/// This function determines whether the Hashtable contains a specific value.
	/// </para>
	/// </summary>
	///<param name="aValue">The value to locate in the Hashtable. 
	/// The value must not be a null reference.</param>
	///<returns>true if the Hashtable contains an element with the 
	/// specified value; otherwise, false.</returns>
	public bool ContainsValue(object aValue)
	{
		// null is rejected here. Stored values may still be null, because Equals is called on
		// aValue, not on e.val.
		if (aValue == null)
			throw new System.ArgumentNullException();
		// use local variable for speed
		UIntKeyHashtableEntry cache = cacheEntry;
		if ((cache != null) && aValue.Equals(cache.val))
			return true;
		UIntKeyHashtableEntry[] tab = table;	// use local variable for speed
		// This is a full scan of every bucket and chain. The cost grows with capacity plus count,
		// not just count.
		for (int i = tab.Length ; i-- > 0 ;)
		{
			for (UIntKeyHashtableEntry e = tab[i] ; e != null ; e = e.next)
			{
				if (aValue.Equals(e.val))
				{
					// The matching entry becomes the cache, so a following lookup of its key skips
					// the bucket walk.
					cacheEntry = e;
					return true;
				}
			}
		}
		return false;
	}
	
	///<summary>
	/// Determines whether the UIntKeyHashtable contains a specific key.
	///</summary>
	/// <param name="key">The key to locate in the UIntKeyHashtable.</param>
	/// <returns>true if the UIntKeyHashtable contains an element with the specified key; otherwise, false.</returns>
	public bool ContainsKey(uint key)
	{
		// The cache check compares only the key. A hit answers without hashing.
		UIntKeyHashtableEntry tmpCachedEntry = cacheEntry;
		if ((tmpCachedEntry != null) && tmpCachedEntry.hash == key)
			return true;
		UIntKeyHashtableEntry[] table = this.table;		// Makes a local copy
		int index = GetIndex(key, table.Length);
		for (UIntKeyHashtableEntry entry = table[index]; entry != null; entry = entry.next)
		{	
			if (entry.hash == key)
			{	
				cacheEntry = entry;
				return true;
			}
		}
		return false;
	}
	
	///<summary>Gets or sets the value associated with the specified key.</summary>
	///<param name="key">The key of the value to get or set.</param>
	///<returns>The value associated with the specified key. If the specified key is not found, attempting to get it returns a null reference (Nothing in Visual Basic), and attempting to set it creates a new element using the specified key.</returns>
	public object this[uint key]
	{
		get 
		{
			UIntKeyHashtableEntry tmpCachedEntry = cacheEntry;
			if ((tmpCachedEntry != null) && tmpCachedEntry.hash == key)
				return tmpCachedEntry.val;

			// Makes a local copy to get off the inline GetIndex method
			UIntKeyHashtableEntry[] table = this.table;
			int index = GetIndex(key, table.Length);

			for (UIntKeyHashtableEntry entry = table[index] ; entry != null ; entry = entry.next)
			{
				if (entry.hash == key)
				{
					cacheEntry = entry;
					return entry.val; 
				}
			}
			
			return null;
		}
		set
		{
			UIntKeyHashtableEntry tmpCachedEntry = cacheEntry;
			// A cache hit means the key already exists. The value is replaced in place and count
			// is unchanged.
			if ((tmpCachedEntry != null) && tmpCachedEntry.hash == key)
			{
				// update the cached entry directly
				tmpCachedEntry.val = value;
				return;
			}
			// Does key exist? 
			UIntKeyHashtableEntry[] table = this.table;	// makes a local copy
			int index = GetIndex(key, table.Length);
			UIntKeyHashtableEntry entry;
			for (entry = table[index] ; entry != null ; entry = entry.next)
			{
				if (entry.hash == key)
				{	// Yes, key exists.
					entry.val = value;
					cacheEntry = entry;
					return;
				}
			}
			
			// Does the hashtable need to be rehashed?
			if (count >= threshold)
			{
				Rehash ();
				// Rehash replaced this.table, so the local copy must be reloaded. Otherwise the
				// new entry would be linked into the old array.
				table = this.table;
				// The bucket index depends on the capacity, so it is recomputed for the larger
				// table.
				index = GetIndex(key, table.Length);
			}
			
			UIntKeyHashtableEntry newEntry = new UIntKeyHashtableEntry();
			newEntry.hash = key;
			newEntry.val = value;
			// A new key is pushed at the head of its bucket chain.
			newEntry.next = table[index];
			table[index] = newEntry;
			cacheEntry = newEntry;
			// count grows only here, so overwriting an existing key never changes it.
			count++;
		}
	}
	
	/// <summary>
	/// Grows the table to twice its capacity plus one and redistributes all entries.
	/// </summary>
	private void Rehash()
	{	
		int oldCapacity = table.Length;
		UIntKeyHashtableEntry[] oldTable = table;

		// Capacity grows as 2n + 1: 11 -> 23 -> 47. The new threshold is 23 * 0.75 = 17.25,
		// truncated to 17.
		int newCapacity = oldCapacity * 2 + 1;

		if (LogEvent.uintkey.isOn)
		{
			Log.LogInfo(LogEvent.uintkey, "Rehashing UIntKeyHashtable:" + oldCapacity + "->" + newCapacity);
		}
		UIntKeyHashtableEntry[] newTable = new UIntKeyHashtableEntry[newCapacity];
		threshold = (int) (newCapacity * loadFactor);
		table = newTable;
		
		int i = oldCapacity;
		while (i-- > 0)
		{
			for (UIntKeyHashtableEntry e = oldTable[i] ; e != null ; )
			{
				UIntKeyHashtableEntry dest = e;
				e = e.next;
				// Existing entries are relinked, not copied. Each one is pushed at the head of its
				// new bucket, which reverses the chain order.
				int index = GetIndex(dest.hash, newCapacity); 
				dest.next = newTable[index];
				newTable[index] = dest;
			}
		}

		cacheEntry = null;
	}
	
	/// <summary>
	/// Removes the element with the specified key from the UIntKeyHashtable.
	/// </summary>
	/// <param name="key">The key of the element to remove.</param>
	public object Remove(uint key)
	{
		// The cache is cleared before the search. This way a removed entry can never be returned
		// by the cache checks in ContainsKey or the indexer.
		cacheEntry = null;
		UIntKeyHashtableEntry[] table = this.table;
		int index = GetIndex(key, table.Length);
		UIntKeyHashtableEntry entry = table[index];
		UIntKeyHashtableEntry previousEntry = null;
		while (entry != null)
		{
			if (entry.hash == key)
			{
				if (previousEntry != null)
				{
					previousEntry.next = entry.next;
				}
				else
				{
					table[index] = entry.next;
				}
				count--;
				// The removed value is returned. A missing key also gives null, so a stored null
				// value cannot be told apart from an absent key.
				return entry.val;
			}
			previousEntry = entry;
			entry = entry.next;
		}
		return null;
	}
	
	///<summary>
	/// Returns a String that represents the current Object (UIntKeyHashtable).
	///</summary>
	///<returns>A String that represents the current UIntKeyHashtable.</returns>
	public override string ToString()
	{
		int size = Count;
		StringBuilder tmpResult;
		UIntKeyHashtableEntry entry;
		
		tmpResult = new StringBuilder();
		
		tmpResult.Append("{");
		// Buckets are written from last to first. size counts down so that no separator follows
		// the final pair.
		for (int index = table.Length - 1; index >= 0; index--)
		{
			entry = table[index];
			while (entry != null)
			{
				tmpResult.Append(entry.hash);
				tmpResult.Append("=");
				tmpResult.Append(entry.val);
				size--; 
				if (size > 0)
				{
					tmpResult.Append(", ");
				}
				entry = entry.next;	
			}
		}
		tmpResult.Append("}");

		return tmpResult.ToString();
	}
	
	private static int GetIndex(uint key, int size)
	{
		// The mask clears the top bit so the cast to int is never negative, and the modulo then
		// always falls in 0..size-1. For example, keys 5 and 0x80000005 with size 11 both land in
		// bucket 5. They stay distinct because the chain compares full keys.
		return (int)(key & 0x7FFFFFFF) % size;
	}
	
	//**************** IDictionnary implementation ******************

	private static uint ConvertKeyType(object key)
	{
		if (key is uint)
		{
			return (uint)key;
		}
		else
		{
			try 
			{
				// Convert.ToUInt32 returns 0 for a null key. Negative or too-large numbers throw
				// OverflowException and unparsable strings throw FormatException, and both pass
				// through unwrapped. Only InvalidCastException becomes an ArgumentException.
				return System.Convert.ToUInt32(key);
			}
			catch (System.InvalidCastException e)
			{
				throw new System.ArgumentException("The type of parameter <key> must be uint", e);
			}
		}
	}

	//*************** ICollection implementation ***********************
	
	///<summary>Copies the UIntKeyHashtable values to a one-dimensional Array instance at the specified index.</summary>
	///<param name="array">The one-dimensional Array that is the destination of the specified UIntKeyHashtable object. The Array must have zero-based indexing.</param>
	///<param name="index">The zero-based index in array at which copying begins.</param>
	///<exception cref="System.ArgumentNullException"> is array is null</exception>
	///<exception cref="System.ArgumentOutOfRangeException"> is index is negative or array is a multidimensional Array instance</exception>
	public void CopyTo(Array array, int index)
	{
		if (array == null)
		{
			throw new System.ArgumentNullException("<array> shouldn't be null");
		}
		
		if (index < 0)
		{
			throw new System.ArgumentOutOfRangeException("<index> should't be negative");
		}
		
		if (array.Rank > 1)
		{
			throw new System.ArgumentOutOfRangeException("<array> shouldn't be multidimensional");
		}

		// This throws whenever index is not inside the array, even when there is nothing to copy.
		if (index >= array.Length)
		{
			throw new System.ArgumentOutOfRangeException("<index> should be smaller than the length of <array>");
		}
		
		if (Count > array.Length - index)
		{
			throw new System.ArgumentOutOfRangeException("Not enough room in the destination array");
		}

		int i = 0;
		// Only values are copied, in the order the Values enumerator yields them.
		foreach(object value in Values)
		{
			array.SetValue(value, index + i++);
		}
	}

	public bool IsSynchronized 
	{
		get { return false; }
	}
	
	public object SyncRoot 
	{
		// SyncRoot is not supported, so callers cannot lock on it.
		get { throw new NotSupportedException(); }
	}

	//*************** IDictionnary implementation ***********************
	
	///<summary>Gets an ICollection containing the keys in the UIntKeyHashtable.</summary> 
	///<returns>An ICollection containing the keys in the IDictionary.</returns>
	public ICollection Keys
	{
		// The collection keeps the bucket array current at this call. Its Count still reads the
		// live count of the hashtable.
		get { return new KeyCollection(this, table); }
	}
	
	///<summary>Gets an ICollection containing the values in the UIntKeyHashtable.</summary> 
	///<returns>An ICollection containing the values in the UIntKeyHashtable.</returns>
	public ICollection Values 
	{
		get { return new ValueCollection(this, table); }
	}
	
	///<summary>
	///Removes all elements from the UIntKeyHashtable.
	///</summary>
	public void Clear()
	{
		UIntKeyHashtableEntry[] tab = table;
		int index = tab.Length;

		// Every bucket is emptied, but capacity and threshold stay as they were.
		while (--index >= 0)
			tab[index] = null;
		count = 0;

		cacheEntry = null;
	}

	///<summary>Adds an element with the specified key and value to the IDictionary.</summary>
	///<param name="key">The key of the element to add.</param>
	/// <param name="value">The System.Object to use as the value of the element to add.</param>
	///<exception cref="System.ArgumentException">
	///Thrown if key already exists.<br/>
	///Thrown if the type of the parameter key is not uint.<br/>
	///</exception>
	public void Add(object key, object value)
	{
		uint keyInUint =  ConvertKeyType(key);
		
		// The indexer setter silently overwrites, so Add checks first to reject duplicate keys.
		if (ContainsKey(keyInUint))
		{
			throw new System.ArgumentException("UIntKeyHashtable.Add: key already in use.");
		}
		
		this[keyInUint] = value;
	}

	///<summary>Determines whether the IDictionary contains an element with the specified key.</summary>
	///<param name="key">The key to locate in the IDictionary.</param>
	///<returns>true if the IDictionary contains an element with the specified key; otherwise, false.</returns>
	///<exception cref="System.ArgumentException">Thrown if the type of the parameter key is not uint</exception>
	public bool Contains(object key)
	{
		uint keyInUint =  ConvertKeyType(key);
		return ContainsKey(keyInUint);
	}

	///<summary>Returns an IDictionaryEnumerator for the IDictionary.</summary>
	///<returns>An IDictionaryEnumerator for the IDictionary.</returns>
	public IDictionaryEnumerator GetEnumerator()
	{
		return new EntryEnumerator(this, table);
	}

	///<summary>Gets a value indicating whether the IDictionary has a fixed size.</summary> 
	///<returns>true if the IDictionary has a fixed size; otherwise, false.</returns>
	public bool IsFixedSize 
	{
		get { return false; }
	}

	///<summary>Gets a value indicating whether the IDictionary is read-only.</summary> 
	///<returns>true if the IDictionary is read-only; otherwise, false.</returns>
	public bool IsReadOnly 
	{
		get { return false; }
	}
	
	///<summary>Removes the element with the specified key from the IDictionary.</summary>
	///<param name="key">The key of the element to remove.</param>
	///<exception cref="System.ArgumentException">Thrown if the type of the parameter key is not uint</exception>
	public void Remove(object key)
	{
		uint keyInUint =  ConvertKeyType(key);
		Remove (keyInUint);
	}
	
	///<summary>Gets or sets the value associated with the specified key.</summary> 
	///<param name="key">The key of the value to get or set.</param>
	///<returns>The value associated with the specified key. If the specified key is not found, attempting to get it returns a null reference (Nothing in Visual Basic), and attempting to set it creates a new element using the specified key.</returns>
	///<exception cref="System.ArgumentException">Thrown if the type of the parameter key is not uint</exception>
	public Object this[object key] 
	{
		get 
		{
			uint keyInUint =  ConvertKeyType(key);
			return this[keyInUint];
		}
		set 
		{
			uint keyInUint =  ConvertKeyType(key);
			this[keyInUint] = value;
		}
	}

	///<summary>Returns an enumerator over the values of the UIntKeyHashtable.</summary>
	IEnumerator IEnumerable.GetEnumerator()
	{
		// Non-generic enumeration yields values only. The public GetEnumerator yields
		// DictionaryEntry items instead.
		return Values.GetEnumerator();
	}
	
	/// <summary>
	/// Global UIntKeyHashtableEntry class.
	/// This class is used with the class UIntKeyHashtable. It defines the structure of an entry
	/// of the hash table's hash buckets.
	/// </summary>
	[Serializable]
	internal class UIntKeyHashtableEntry
	{
		///<summary>
		/// Holds the key of the hash table entry and can be accessed through the UIntKeyHashtable public API.
		///</summary>
		internal uint hash;

		///<summary>
		/// Holds the value of the hash table entry and can be accessed through the UIntKeyHashtable public API.
		///</summary>
		internal object val;

		///<summary>
		/// The next entry in the same hash bucket
		///</summary>
		internal UIntKeyHashtableEntry next;
	}	
	
	//************** Collection implementation ********************

	///<summary>
	///<para>
	///This class is used with the C# class UIntKeyHashtable. For the 
	///definition of this element, see: 
	///<see cref="UIntKeyHashtable.UIntKeyHashtableEntry"/>
	///</para>
	///</summary>
	private abstract class Collection : ICollection
	{
		///<summary>
		///This attribute holds the C# UIntKeyHashtable on which the ICollection is open.
		///</summary>
		protected UIntKeyHashtable uintKeyHashtable;
		
		///<summary>
		///This attribute holds the C# UIntKeyHashtableEntry on which the ICollection is open.
		///It's been created primarily to secure the class behavior in case of eventual new 
		///implementation in the future of the UIntKeyHashtable.
		///</summary>
		protected UIntKeyHashtableEntry[] table;
		
		///<summary>
		///Local constructor of the Collection class.
		///</summary>
		///<param name="uintKeyHashtable">The uintKeyHashtable for which the ICollection is opened.</param>
		///<param name="table">The table of the UIntKeyHashtableEntries</param>
		public Collection(UIntKeyHashtable uintKeyHashtable, UIntKeyHashtableEntry[] table)
		{
			this.uintKeyHashtable = uintKeyHashtable;
			this.table = table;
		}
		
		
		
		///<summary>
		///<para>
		///Gets the number of elements contained in the UIntKeyHashtable.
		///</para>
		///<para>
		///This property is part of the ICollection interface that Collection implements
		///</para>
		///</summary>
		///<returns>The number of elements contained in the UIntKeyHashtable.</returns>
		public int Count
		{
			get {
				return uintKeyHashtable.count;
			}
		}
		
		///<summary>
		///<para>
		///<see cref="System.Collections.ICollection"/>
		///</para>
		///<para>
		///ICollection.IsSynchronized
		///This property is part of the ICollection interface that Collection implements
		///</para>
		///</summary>
		public bool IsSynchronized 
		{
			get { return false; }
		}
		
		///<summary>
		///<para>
		///ICollection.SyncRoot
		///This property is not supported.
		///This property is part of the ICollection interface that Collection implements
		///</para>
		///</summary>
		public object SyncRoot 
		{
			get { throw new NotSupportedException(); }
		}

		///<summary>
		///<para>
		///ICollection.CopyTo
		///This method is not supported
		///This method is part of the ICollection interface that Collection implements
		///</para>
		///</summary>
		public void CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		public abstract IEnumerator GetEnumerator();
	}

	///<summary>
	/// This is an implementation of the class Collection for the managment of contained keys
	///</summary>
	class KeyCollection : Collection
	{
		///<summary>
		/// This is a local constructor
		///</summary>
		public KeyCollection(UIntKeyHashtable uintKeyHashtable, UIntKeyHashtableEntry[] table)
			: base(uintKeyHashtable, table)
		{
		}
		
		///<summary>
		/// returns a KeyOrValueEnumerator, an ienumerator used to manage collection of keys
		///</summary>
		/// <returns> A KeyOrValueEnumerator</returns>
		public override IEnumerator GetEnumerator()
		{
			return new KeyOrValueEnumerator(uintKeyHashtable, table, EnumeratorType.Keys);
		}
	}
	
	///<summary>
	/// This is an implementation of the class Collection for the managment of contained values
	///</summary>
	class ValueCollection : Collection
	{
		///<summary>
		/// This is a local constructor
		///</summary>
		public ValueCollection(UIntKeyHashtable uintKeyHashtable, UIntKeyHashtableEntry[] table)
			: base(uintKeyHashtable, table)
		{
		}
		
		///<summary>
		/// returns a KeyOrValueEnumerator, an ienumerator used to manage collection of values
		///</summary>
		/// <returns> A KeyOrValueEnumerator</returns>
		public override IEnumerator GetEnumerator()
		{
			return new KeyOrValueEnumerator(uintKeyHashtable, table, EnumeratorType.Values);
		}
	}
	

	
	/// <summary>
	/// Walks the buckets from the last index to the first and yields either each key, boxed as
	/// uint, or each value.
	/// </summary>
	private class KeyOrValueEnumerator : IEnumerator
	{
		internal int index;
		internal UIntKeyHashtableEntry entry;
		internal UIntKeyHashtableEntry[] table;
		internal EnumeratorType type;
		private object currentObj;
		private UIntKeyHashtable enclosingInstance;
	
		internal KeyOrValueEnumerator(UIntKeyHashtable enclosingInstance, UIntKeyHashtableEntry[] table, EnumeratorType type)
		{
			this.enclosingInstance = enclosingInstance;
			this.table = table;
			this.type = type;
			// index starts one past the last bucket, because HasNext decrements before reading.
			index = table.Length;
		}
		
		public virtual bool MoveNext()
		{
			bool hasNext = this.HasNext();
			if (hasNext)
			{
				currentObj = this.Next();
			}
			
			return hasNext;
		}
		
		public virtual void  Reset()
		{
			index = table.Length;
			entry = null;
			currentObj = null;
		}
		
		public virtual object  Current
		{
			// Current is null before the first MoveNext and after Reset. It is never an exception.
			get{ return currentObj; }
		}
		
		private bool HasNext()
		{
			// A pending entry left by Next means more items remain in the current chain.
			if (entry != null)
				return true;
			// This moves to the next non-empty bucket. The head it finds becomes the entry that
			// Next returns.
			while (index-- > 0)
				if ((entry = table[index]) != null)
					return true;
			return false;
		}
		
		private object Next()
		{
			if (entry == null)
			{
				// This loop only runs when Next is called without a preceding successful HasNext.
				while ((--index >= 0) && ((entry = table[index]) == null))
					;
			}
			if (entry != null)
			{
				UIntKeyHashtableEntry tmpUIntKeyHashtableEntry = entry;
				entry = tmpUIntKeyHashtableEntry.next;
				return (type == EnumeratorType.Keys) ? tmpUIntKeyHashtableEntry.hash:  tmpUIntKeyHashtableEntry.val;
			}
			// Reached only when every bucket has been consumed.
			throw new ArgumentOutOfRangeException("KeyOrValueEnumerator");
		}
	}

	/// <summary>
	/// Same bucket walk as KeyOrValueEnumerator, but each item is a DictionaryEntry of key and
	/// value.
	/// </summary>
	private class EntryEnumerator : IDictionaryEnumerator
	{
		internal int index;
		internal UIntKeyHashtableEntry entry;
		internal UIntKeyHashtableEntry[] table;
		private object currentObj;
		private UIntKeyHashtable enclosingInstance;
	
		internal EntryEnumerator(UIntKeyHashtable enclosingInstance, UIntKeyHashtableEntry[] table)
		{
			this.enclosingInstance = enclosingInstance;
			this.table = table;
			index = table.Length;
		}
		
		public virtual bool MoveNext()
		{
			bool hasNext = this.HasNext();
			if (hasNext)
			{
				currentObj = this.Next();
			}
			
			return hasNext;
		}
		
		public virtual void  Reset()
		{
			index = table.Length;
			entry = null;
			currentObj = null;
		}
		
		public virtual object  Current
		{
			get{ return currentObj; }
		}
		
		private bool HasNext()
		{
			if (entry != null)
				return true;
			while (index-- > 0)
				if ((entry = table[index]) != null)
					return true;
			return false;
		}
		
		private object Next()
		{
			if (entry == null)
			{
				while ((--index >= 0) && ((entry = table[index]) == null))
					;
			}
			if (entry != null)
			{
				UIntKeyHashtableEntry tmpUIntKeyHashtableEntry = entry;
				entry = tmpUIntKeyHashtableEntry.next;
				// The key is boxed as uint.
				return new System.Collections.DictionaryEntry(tmpUIntKeyHashtableEntry.hash, tmpUIntKeyHashtableEntry.val);
			}
			throw new System.ArgumentOutOfRangeException("EntryEnumerator");
		}
		public DictionaryEntry Entry
		{
			get
			{
				// Unboxing a null Current to DictionaryEntry throws NullReferenceException. This
				// happens before the first MoveNext or after Reset.
				return (DictionaryEntry) Current;
			}
		}
		
		public object Key
		{
			get
			{
				return (((DictionaryEntry) Current).Key);
			}
		}
		
		public object Value
		{
			get
			{
				return (((DictionaryEntry) Current).Value);
			}
		}	
	 }
  }
  
  //************** end of class implementation ********************
  
}
