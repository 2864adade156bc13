using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// A cache for size one arrays. Size one arrays need special treatment in .NET due to them
	/// always residing on the SOH (Small Object Heap).
	/// </summary>
	public sealed class ArraySizeOneCache<T> : ICleanup
	{
		/// <summary>
		/// The cache instance
		/// </summary>
		private static readonly ArraySizeOneCache<T> cache = new ArraySizeOneCache<T>();


		/// <summary>
		/// Indicates whether the type is a class type
		/// </summary>
		private bool isClass;

		
		/// <summary>
		/// Stack based cache instance.
		/// Separate to make the handling of garbage collection more efficient.
		/// </summary>
		private  ArrayCacheInternal<T> sizeOneCache;


		/// <summary>
		/// Gets the cache instance
		/// </summary>
		public static ArraySizeOneCache<T> Cache
		{
			get {return cache;}
		}


		/// <summary>
		/// The instance registers itself with ArrayCacheCleanup on construction. Its expected size
		/// of 1 gives a typicalSizeBytes of one element.
		/// </summary>
		private ArraySizeOneCache()
		{
			sizeOneCache = new ArrayCacheInternal<T>(1);
			isClass = typeof(T).IsClass;
			ArrayCacheCleanup.AddCleanupClass(this);
		}
		
		
		/// <summary>
		/// The method that is called by the ArrayCacheCleanup to clean up
		/// some ArrayCaches and make space for caches that are more heavily loaded.
		/// 
		/// Within the invocation of this method some rudimentary adaptive behavior is
		/// incorporated: if between two cleanups the demand on the cache has increased
		/// no caches are released. Some energy has also been put in the case of having one
		/// one array of 1MB that should really not occupy 4MB all the time, by requiring that
		/// the array has been there as the only value for 10 cleanup periods. So use nicely,
		/// make sure the nr of caches is only as big as estimated to be needed, make sure
		/// the extra arrays can really benefit a lot from caching, or turn it off all together.
		/// 
		/// When there are arrays present, about 50% of the cached ones are released for
		/// regular sizes. All extreme size arrays are eventually released too.
		/// </summary>
		/// <returns>A crude estimation of how many bytes were released</returns>
		public int Cleanup(CleanupMode mode)
		{
			int heapSpace = sizeOneCache.cleanup(mode);
			// The released count is divided by GarbageCollector.ArrayToGcHintRatio with integer
			// division, so a few releases can report zero.
			return heapSpace / GarbageCollector.ArrayToGcHintRatio;
		}
		
		
		/// <summary>
		/// Allocate a new array
		/// </summary>
		public T[] Alloc()
		{
			// The size is used only when the stack is empty; popped arrays here always have length
			// one.
			return sizeOneCache.Alloc(1);
		}
		
		
		/// <summary>
		/// Release the array back in the cache
		/// </summary>
		public void Free(ref T[] array)
		{
			if (array == null)
			{
				return;
			}
			// Arrays of any other length go to the exact size cache, so any array of T can be
			// freed through this method.
			if (array.Length == 1)
			{
				sizeOneCache.Free(isClass, 1, ref array);
			}
			else
			{
				ArrayCacheExactSize<T>.Cache.Free(ref array);
			}
		}
	}
}
