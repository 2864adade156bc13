using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Stack based array cache for reducing allocation and deallocation.
	///
	/// Arrays are stored on a stack. An Alloc() pops an unused array left over from a
	/// previous use of this cache, so that the system memory manager does not have to be called.
	/// A Free() pushes the array back on the stack.
	/// 
	/// Use the methods in ArrayCache to get exactly what you need as fast as possible.
	/// Do not use the Alloc() or Free() method of internal array caches directly.
	/// </summary>
	internal sealed class ArrayCacheInternal<T> : ArrayCacheInternalBase
	{
		/// <summary>
		/// Keep track of nr of sequential cycles with such a huge buffer
		/// </summary>
		private int survivalCount;

		/// <summary>
		/// Cache of arrays of size size
		/// </summary>
		private T[][]	arrayCache = new T[16][];
	
		
		private ArrayCacheInternal() : base("ThisCannotHappen")
		{
		}
	
		
		/// <summary>
		/// The identification pads the type name to 16 characters and the size to 10 so that
		/// statistics rows line up. typicalSizeBytes counts references as pointer size, e.g. 1024
		/// ints give 4096 bytes.
		/// </summary>
		public ArrayCacheInternal(int expectedSize) :
			base(string.Format("{0,-16}[{1,10}]", typeof(T), expectedSize))
		{
			Type t = typeof(T);
			int elementSize;
			if (t.IsPrimitive)
			{
				elementSize = Marshal.SizeOf(t);
			}
			else
			{
				elementSize = IntPtr.Size;
			}
			typicalSizeBytes = expectedSize * elementSize;
		}
		
		
		/// <summary>
		/// Arrays are released from the top of the stack. Mode all empties the stack. Otherwise
		/// nothing is released if the stack shrank since the last cleanup, else half the lowest
		/// occupancy is released, e.g. a lowest of 10 releases 5.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal int cleanup(CleanupMode mode)
		{
			int nrReleased = 0;
			if (statistics != null)
			{
				statistics.nCleanup += 1;
			}
			int nrToRelease;
			if (mode == CleanupMode.all)
			{
				nrToRelease = arrayCacheSize;
			}
			else if (arrayCacheSize < previousSize) // not been used since last cleanup at all
			{
				nrToRelease = 0;
			}
			else
			{
				nrToRelease = lowestSizeSinceCleanup / 2;
				// A lone array is released at once when longer than maxArraySizeToKeepInMemory. If
				// it is at least survivalSizeCutoff long, it is released only after surviving more
				// than maxCleanupSurvivalCount cleanups.
				if (lowestSizeSinceCleanup == 1 && arrayCacheSize == 1)
				{
					if (arrayCache[0].Length > maxArraySizeToKeepInMemory)
					{
						nrToRelease = 1;
					}
					else if (arrayCache[0].Length >= survivalSizeCutoff)
					{
						survivalCount += 1;
						if (survivalCount > maxCleanupSurvivalCount)
						{
							nrToRelease = 1;
							survivalCount = 0;
						}
					}
				}
			}
			if (nrToRelease > 0)
			{
				nrReleased = nrToRelease;
				arrayCacheSize -= nrToRelease;
				// Clearing the vacated slots drops the only references the cache holds, so the GC
				// can collect those arrays.
				Array.Clear(arrayCache, arrayCacheSize, nrToRelease);
				if (statistics != null)
				{
					statistics.nLetGoGC += nrToRelease;
				}
			}
			// Both marks restart here so that the next cleanup judges only the coming period.
			previousSize = arrayCacheSize;
			lowestSizeSinceCleanup = arrayCacheSize;
			return nrReleased;
		}
	
		
		/// <summary>
		/// Only the pop runs under the lock; a new array is allocated outside it. A popped array
		/// has the length it was pushed with. On OutOfMemoryException ArrayCacheCleanup.Cleanup
		/// runs once and the allocation is retried; a second failure propagates.
		/// </summary>
		internal T[] Alloc(int size)
		{
			T[] array;
			lock (this)
			{
				array = Pop();
				if (statistics != null)
				{
					statistics.nAlloc++;
					if (array == null)
					{
						statistics.nMiss++;
						if (statistics.nPotentialAvailable > 0)
						{
							statistics.nTrueMiss++;
							statistics.nPotentialAvailable--;
						}
					}
					else if (statistics.nPotentialAvailable > 0)
					{
						statistics.nPotentialAvailable--;
					}
				}
			}
			if (array == null)
			{
				try
				{
					array = new T[size];
				}
				catch (OutOfMemoryException)
				{
					ArrayCacheCleanup.Cleanup();
					array = new T[size];
				}
			}
			return array;
		}
	
		
		/// <summary>
		/// Reference element arrays are cleared over size elements, so the cache keeps none of
		/// their contents alive. The caller's variable is set to null.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		internal void Free(bool isClass, int size, ref T[] array)
		{
			if (isClass)
			{
				Array.Clear(array, 0, size);
			}
			Push(array);
			if (statistics != null)
			{
				statistics.nFree++;
				statistics.nPotentialAvailable++;
				if (statistics.nPeakAvailable < arrayCacheSize)
				{
					statistics.nPeakAvailable = arrayCacheSize;
				}
			}
			array = null;
		}
	
		
		/// <summary>
		/// Returns null when the stack is empty. Lowers lowestSizeSinceCleanup so cleanup knows how
		/// deep the stack was drawn down.
		/// </summary>
		private T[] Pop()
		{
			if (arrayCacheSize <= 0)
				return null;
			arrayCacheSize--;
			if (lowestSizeSinceCleanup > arrayCacheSize)
			{
				lowestSizeSinceCleanup = arrayCacheSize;
			}
			T[] temp = arrayCache[arrayCacheSize];
			arrayCache[arrayCacheSize] = null;
			return temp;
		}
	
		
		private void Push(T[] array)
		{
			// The stack starts at 16 slots and doubles, so 2 * arrayCacheSize is never zero here.
			if (arrayCacheSize == arrayCache.Length)
			{
				// Doubles the capacity
				T[][] expandedArrayCache = new T[2 * arrayCacheSize][];
				Array.Copy(arrayCache, 0, expandedArrayCache, 0, arrayCacheSize);
				arrayCache = expandedArrayCache;
			}
			arrayCache[arrayCacheSize] = array;
			arrayCacheSize++;
		}
	}
}
