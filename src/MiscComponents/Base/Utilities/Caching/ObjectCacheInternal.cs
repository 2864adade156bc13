#region Using directives

using System;
using System.Runtime.CompilerServices;

using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
	/// <summary>
	/// One cache per closed generic type through the static field; class and new() are required for
	/// pooling references and for new ObjectType().
	/// </summary>
	public class ObjectCacheInternal<ObjectType>: ObjectCacheBase where ObjectType:class, new()
	{
		/// <summary>
		/// Created when the type is initialized, which registers it for cleanup and, when enabled,
		/// for statistics.
		/// </summary>
		private static readonly ObjectCacheInternal<ObjectType> cache = new ObjectCacheInternal<ObjectType>();

		/// <summary>
		/// This ObjectCache per Type.
		/// </summary>
		public static ObjectCacheInternal<ObjectType> Cache { get { return cache; } }

		private ObjectCacheInternal():base(typeof(ObjectType))
		{
		}

		/// <summary>
		/// Allocate an Object
		/// </summary>
		/// <returns>An Object</returns>
		/// <remarks>The ctor should work without parameters</remarks>
		public ObjectType Alloc()
		{
			// lock (this) is the monitor that Synchronized Free and Cleanup use, so Pop never
			// races them.
			ObjectType obj;

			 // Get the locked cache/stats object so we don't end up in deadlock (cache -> statistics -> cache)
			lock (this)
			{
				// See if we can retrieve an existing Object
				obj = (ObjectType) Pop();

				if (statistics != null)
				{
					++statistics.nAlloc;
					// nPotentialAvailable counts frees not yet matched by an alloc. A miss while
					// it is positive is counted as a true miss.
					if (obj == null)
					{
						++statistics.nMiss;
						// See if there was an object around that we threw away because of constructor parameters
						if (statistics.nPotentialAvailable > 0)
						{
							++statistics.nTrueMiss;
							--statistics.nPotentialAvailable;
						}
					}
					else
					{
						if (statistics.nPotentialAvailable > 0)
							--statistics.nPotentialAvailable;
					}
				}
			}

			// Construction happens outside the lock so a slow constructor does not block other
			// threads.
			if (obj == null)
			{
				// Create a new object - the constructor of the type must have a no-parameter signature
				try
				{
					obj = new ObjectType();
				}
				catch (OutOfMemoryException)
				{
					// Note: it is unlikely that cleanup actually frees enough resources unless all caches are cleaned up
					ArrayCacheCleanup.Cleanup();
					// One retry after a global cleanup; a second OutOfMemoryException propagates
					// to the caller.
					obj = new ObjectType();
				}
			}

			return obj;
		}

		/// <summary>
		/// Free an Object again
		/// </summary>
		/// <param name = "obj">The Object</param>
		/// <remarks>
		/// Resetting the object automatically performs the freeing, reinitialization is only performed on alloc
		/// </remarks>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Free(ref ObjectType obj)
		{
			// Actually free it
			Push(obj);

			// Only when doStatistics is enabled do we allocate statistics
			if (statistics != null)
			{
				++statistics.nFree;
				++statistics.nPotentialAvailable;
				// Peak is measured right after a push, the only point where the size grows.
				if (statistics.nPeakAvailable < arrayCacheSize)
					statistics.nPeakAvailable = arrayCacheSize;
			}
			// Remove local reference to free the object.
			obj = null;
		}
	}
}
