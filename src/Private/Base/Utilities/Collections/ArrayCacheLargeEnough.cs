using System;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Represents a cache of arrays that are at least as large as requested.
	///
	/// Sizes up to maxSize are rounded up to a power of two, larger sizes are
	/// rounded up to a multiple of exceptionalStep.
	/// </summary>
	public sealed class ArrayCacheLargeEnough<T> : IArrayCache
	{
		/// <summary>
		/// Large allocations are rounded to a multiple of this number of elements
		/// </summary>
		private const int exceptionalStep = 256 * 1024;

		/// <summary>
		/// Number of predefined power of two sizes
		/// </summary>
		private const int nrPredefinedSizes = 18;


		/// <summary>
		/// Everything above this size is stored directly to the next multiple of exceptionalStep
		/// </summary>
		private const int maxSize = 128 * 1024 * 4;


		/// <summary>
		/// Lower Power of 2 size for "regular" allocations
		/// </summary>
		private const int minPower2 = 2;


		/// <summary>
		/// Upper Power of 2 size for "regular" allocations
		/// </summary>
		private const int maxPower2 = 19;


		/// <summary>
		/// Lower Size for "regular" allocations
		/// </summary>
		private const int minSize = 1 << minPower2;


		/// <summary>
		/// One cache for each of the predefined sizes, created when first needed
		/// </summary>
		private static ArrayCacheInternal<T>[] internalCache = new ArrayCacheInternal<T>[nrPredefinedSizes];


		/// <summary>
		/// Cached array sizes
		/// </summary>
		private static readonly int[] internalCacheSizes = new int[nrPredefinedSizes];


		/// <summary>
		/// On of the instances of this class
		/// </summary>
		private static readonly ArrayCacheLargeEnough<T> cache = new ArrayCacheLargeEnough<T>();

		
		/// <summary>
		/// The exact size cache used for sizes that are not predefined
		/// </summary>
		private static ArrayCacheExactSize<T>  exactSizeCache;


		/// <summary>
		/// Cached, Yes/No class
		/// </summary>
		private bool isClass;
				
		
		/// <summary>
		/// Sizes run 4, 8, 16 up to 1 &lt;&lt; 19 = 524288 over 18 entries, so the last entry
		/// equals maxSize.
		/// </summary>
		static ArrayCacheLargeEnough()
		{
			int nextSize = minSize;
			exactSizeCache = ArrayCacheExactSize<T>.Cache;
			// predefined sizes are 4, 8, 16, ... elements
			for(int i=0; i<nrPredefinedSizes; i++)
			{
				internalCacheSizes[i] = nextSize;
				nextSize <<= 1;
			}
		}

		
		/// <summary>
		/// Gets the instance
		/// </summary>
		public static ArrayCacheLargeEnough<T> Cache
		{
			get
			{
				return cache;
			}
		}
	
		
		private ArrayCacheLargeEnough()
		{
			isClass = typeof(T).IsClass;
		}


		/// <summary>
		///
		/// The Alloc() method first tries to get an array from the cache
		/// then allocates on the .NET heap in case there is nothing in that cache.
		/// It does not alert the garbage collector that there is memory ready to delete...
		/// 
		/// </summary>
		public T[] Alloc(int requiredSize)
		{
			T[] array;
			// The mask works because exceptionalStep is a power of two. For example 600000 rounds
			// up to 786432, which is three steps of 262144.
			if (requiredSize > maxSize)
			{
				// Used to be an exact size cache based on a stack, but then we could not
				// find a specific size again after another size was requested.
				// Particularly with non-recycled memory the stack then consumed
				// a huge lot of memory.
				int exceptionalSize =
					(requiredSize + exceptionalStep-1) & ~(exceptionalStep-1);
				array = exactSizeCache.Alloc(exceptionalSize);
			}
			else
			{
				// The size at index is the smallest predefined size not below requiredSize, and
				// minSize << index equals it. For example 100 gives index 5 and 128 elements.
				// Sizes of 4 or less, zero included, give index 0.
				int index = GetIndex(requiredSize);
				ArrayCacheInternal<T> cache = internalCache[index];
				// Caches are created lazily; EnsureCacheFill repeats the null check under a lock.
				if (cache == null)
				{
					EnsureCacheFill(index);
					cache = internalCache[index];
				}
				array = cache.Alloc(minSize<<index);
			}
			return array;
		}

		
		/// <summary>
		/// <para> The Expand() method expands an array so that it will contain the requested
		/// number of elements. If the needed buffer size is less then the current number
		/// of elements in the array no new array is allocated and the old one returned.
		///
		/// It is the callers responsibility to check for this situation.
		/// </para>
		/// <para>Arrays are rounded to their power of two ALLOC_SIZE size as it turns out that it might still
		/// matters in performance which memory addresses you choose for your IntPtr Memory's.
		/// When coming from one cache granular size, mre depending arrays will be created at the same offsets from
		/// artificial heap entries again and again. The base dependency of the performance should then be the number
		/// of arrays of such size needed.
		/// </para>
		/// </summary>
		/// <param name="array">The allocated array</param>
		/// <param name="requiredSize">The new minimum size of the array</param>
		public void Expand(ref T[] array, int requiredSize)
		{
			// array must not be null. The new array can be longer than requested. Contents are
			// copied before the old array goes back to the cache, and the caller's reference is
			// replaced.
			if ( requiredSize<= array.Length )
				return;
			T[] newArray = Alloc(requiredSize);
			Array.Copy(array, newArray, array.Length);
			Free(ref array);
			array = newArray;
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
			int size = array.Length;
			if (size > maxSize)
			{
				exactSizeCache.Free(ref array);
				return;
			}
			// An array whose length is not exactly a predefined size goes to the exact size cache.
			// For example length 100 maps to index 5, whose size is 128.
			int index = GetIndex(size);
			if (internalCacheSizes[index] != size)
			{
				exactSizeCache.Free(ref array);
				return;
			}
			ArrayCacheInternal<T> cache = internalCache[index];
			if (cache == null)
			{
				EnsureCacheFill(index);
				cache = internalCache[index];
			}
			cache.Free(isClass, size, ref array);
		}


		/// <summary>
		/// The check is repeated under the lock so that concurrent first users store one instance
		/// per index. That instance is obtained from the exact size cache for the same length.
		/// </summary>
		private static void EnsureCacheFill(int index)
		{
			lock (internalCache)
			{
				ArrayCacheInternal<T> cache = internalCache[index];
				if (cache == null)
				{
					cache = exactSizeCache.GetCache(internalCacheSizes[index]);
					internalCache[index] = cache;
				}
			}
		}
		
		
		/// <summary>
		/// Binary search on desired size.
		/// The returned cache must be at least this size, may be larger.
		/// </summary>
		private static int GetIndex(int requiredSize)
		{
			// The loop keeps sizes[low] < requiredSize <= sizes[high], with -1 and 17 as bounds.
			// Index 17 is returned for anything above 262144, so callers keep requiredSize at or
			// below maxSize.
			int low = -1;
			int high = 17;

			while (low < (high-1))
			{
				int mid = (low + high) >> 1;
				if (internalCacheSizes[mid] < requiredSize)
				{
					low = mid;
				}
				else
				{
					high = mid;
				}
			}
			return high;
		}

		#region IArrayCache
		Array IArrayCache.Alloc(int size)
		{
			return Alloc(size);
		}

		/// <summary>
		/// The caller's Array reference is set to null, just like the typed Free does.
		/// </summary>
		void IArrayCache.Free(ref Array array)
		{
			T[] corArray = (T[])array;
			Free(ref corArray);
			array = null;
		}

		void IArrayCache.Resize(ref Array array, int size)
		{
			T[] corArray = (T[])array;
			Expand(ref corArray, size);
			array = corArray;
		}
		#endregion
	}
}
