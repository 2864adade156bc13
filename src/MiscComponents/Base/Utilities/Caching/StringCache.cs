using System;


using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
	/// <summary>
	/// A cache for translating equal strings into one single object.
	/// </summary>
	public sealed class StringCache: ICleanup
	{
		// Singleton instance, registered to get Cleanup calls.
		private static readonly StringCache	instance =  new StringCache();

		/// <summary>
		/// Ordinal comparison: strings are merged only when equal character by character.
		/// </summary>
		private static GenericSet<string>	stringCache =  new GenericSet<string>(65535, StringComparer.Ordinal);
		/// <summary>
		/// Example: in inUse mode a cache of 200000 is kept but counted as a hint; after 10 such
		/// hints, the next cleanup clears it in any mode.
		/// </summary>
		private static int					forceClearHints = 10;
		private static int					lowerLimit		= 65536;
		private static int					mediumLimit		= 131072;
		private static int					upperLimit		= 262144;

		private static WeakReference		stringCacheReference = null;
		/// <summary>
		/// Instance field, but only the singleton exists, so this acts as one global counter.
		/// </summary>
		private int							hintCount = 0;

		// Prevent construction
		private StringCache()
		{
		}

		// register singleton to get Cleanup calls
		static StringCache()
		{
			// Registered in the static constructor so the singleton gets cleanup calls as soon as
			// the type is used.
			GarbageCollector.AddCleanupClass(instance);
		}

		/// <summary>
		/// Returns the cached instance of an equal string, adding the string when it is not cached yet.
		/// </summary>
		public static string Cache(string String)
		{
			// null is passed through and never stored.
			if (String == null)
				return null;

			lock (stringCache)
			{
				string cached;
				// Returns the first instance added for this value, so equal strings share one
				// object.
				if (!stringCache.TryGetContained(String, out cached))
				{
					stringCache.Add(String);
					return String;
				}

				return cached;
			}
		}

		/// <summary>
		/// Singleton property, make sure you get a different item if the cleaner is not usable anymore 
		/// </summary>
		public static Object StringCacheCleaner
		{
			get
			{
				// get timer
				Cleaner newCleaner = null;
				// Guards creation and reuse of the weakly held Cleaner.
				lock (typeof (Cleaner))
				{
					if (stringCacheReference == null)
					{
						newCleaner = new Cleaner();
						stringCacheReference = new WeakReference(newCleaner);
					}
					else
					{
						try
						{
							newCleaner = (Cleaner) stringCacheReference.Target;
						}
						catch (Exception)
						{}

						// A Cleaner is handed out 12 times at most (UsedCount 0 through 11) before
						// a new one replaces it. When one is no longer referenced and is
						// collected, its finalizer clears the cache.
						if (newCleaner == null || newCleaner.UsedCount > 10)
						{
							newCleaner = new Cleaner();
							stringCacheReference = new WeakReference(newCleaner);
						}
						else
						{
							newCleaner.UsedCount++;
						}
					}
				}

				return newCleaner;
			}
		}

		public int Cleanup(CleanupMode mode)
		{
			// make sure cached relationships do not change
			lock (stringCache)
			{
				// released is an item count, not a size.
				int released = stringCache.Count;

				// Once hintCount reaches forceClearHints, the limits are skipped and the cache is
				// cleared in any mode.
				if (hintCount < forceClearHints)
				{
					switch (mode)
					{
						case CleanupMode.force :
							break; // always clear
						case CleanupMode.inUse :
							if (released < upperLimit)
							{
								if (released > mediumLimit)
								{
									// Count the hint; after 'forceClearHints' hints the cache is cleared.
									hintCount++;
								}

								// Below the limit the cache is kept and 0 is reported as released.
								return 0;
							}

							break;
						case CleanupMode.inLoad :
							if (released < mediumLimit)
							{
								if (released > lowerLimit)
								{
									// Count the hint; after 'forceClearHints' hints the cache is cleared.
									hintCount++;
								}

								return 0;
							}

							break;
					}
				}

				if (LogEvent.StringCache.isOn)
					Log.LogInfo(LogEvent.StringCache,
						"Cleared when containing " + released + " items, CleanupMode: " + mode + ".");

				stringCache.Clear();
				hintCount = 0;
				// Example: 200000 items are reported as 200.
				return released / 1000; // the amount released is expected to be in KB.
			}
		}

		/// <summary>
		/// Private class handling the stringCacheRefernce cleanup.
		/// When an instance is collected, its finalizer clears the string cache.
		/// </summary>
		private sealed class Cleaner
		{
			private int usedCount = 0;

			internal int UsedCount
			{
				get { return usedCount; }
				set { usedCount = value; }
			}

			// Clear the string cache when this cleaner is collected.
			~Cleaner()
			{
				// Runs on the finalizer thread; Cleanup takes the stringCache lock before
				// clearing.
				instance.Cleanup(CleanupMode.force);
			}
		}
	}
}
