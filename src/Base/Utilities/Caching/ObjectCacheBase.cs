#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

#endregion

#region Class definitions

namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
	/// <summary>
	/// Provides a basic realization of an ArrayCache
	/// </summary>
	public abstract class ObjectCacheBase: IComparable<ObjectCacheBase>, ICleanup
	{
		#region Private or protected members

		#region Objects data

		/// <summary>Identifies this cache, to be used in statistics output.</summary>
		private string				identification;

		/// <summary>Points just past the last available element.</summary>
		protected int				arrayCacheSize	=  0;

		/// <summary>The actual cache.</summary>
		private object[]			arrayCache		= new object[16];

		/// <summary>
		/// A bookkeeping field for keeping track of cahce 'pollution' to create the right cleanup hint.
		/// </summary>
		private int					lowestSizeSinceCleanup = 0;

		/// <summary>
		/// Used to control the actual Cleanup of the cache.
		/// </summary>
		private int					previousSize = 0;

		/// <summary>The actual statistics for an 'Array cache'. Will be null for pure performance runs.</summary>
		protected Statistics		statistics;

		/// <summary>
		/// Indicator whether to measure statistics or not.
		/// </summary>
		private static				bool doStatistics				 = BootStrapping.Wall.RootGetBoolean("ArrayCacheSettings", "statistics", false);

		/// <summary>The listing of all the caches to be found.</summary>
		private static				List<ObjectCacheBase> allCaches;

		/// <summary>
		/// Set whenever a cache registers, so CombinedStatistics re-sorts allCaches only after a
		/// change.
		/// </summary>
		private static				bool needSorting  				 = false;

		/// <summary>
		/// The maximum number of cleanups that an object cache can survive before being completely flushed.
		/// </summary>
		private static int			maxCleanupSurvivalCount			 = BootStrapping.Wall.RootGetInt("ArrayCacheSettings", "maxCleanupSurvivalCount", 10);

		/// <summary>
		/// The number of cleanups an object cache has survived.
		/// </summary>
		private int					survivalCount					 = 0;

		#endregion

		#region Static ctor

		/// <summary>
		/// Sets up the statistics once for all caches.
		/// </summary>
		static ObjectCacheBase()
		{
			// Runs before any instance constructor, so allCaches already exists when a constructor
			// adds to it with statistics on.
			FirstSetupStatistics();
		}

		#endregion

		#region Default ctor -

		/// <summary>
		/// default ctor - private. The type of the class of a derived constructor must be supplied.
		///		see <c>ObjectCacheBase(Type expectedType)</c>
		/// </summary>
		private ObjectCacheBase()
		{
		}

		#endregion

		#region Ctor - for derived types

		/// <summary>
		/// ctor - cannot be called directly, only used in implementations of ArrayCache
		/// </summary>
		protected ObjectCacheBase(Type expectedType)
		{
			// The simple type name is both the sort key and the report label; two cached types
			// with the same name share a label.
			identification = expectedType.Name;

			// Create and add the corresponding cache Statistics
			if (doStatistics)
			{
				// statistics stays null when statistics are off, which is why every counter update
				// checks for null.
				statistics = new Statistics(this);
				allCaches.Add(this);
				needSorting = true;
			}

			// Every cache registers for cleanup, whether or not statistics are on.
			ArrayCacheCleanup.AddCleanupClass(this);
		}

		#endregion

		#endregion

		#region Implementation of IComparable on ArrayCacheBase

		/// <summary>
		/// A comparer for sorting on identification name.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		int IComparable<ObjectCacheBase>.CompareTo(ObjectCacheBase other)
		{
			// Orders caches by type name for the statistics listing, using the culture-sensitive
			// string comparison.
			return identification.CompareTo(other.identification);
		}

		#endregion

		#region Implementation of ICleanup

		/// <summary>
		/// Cleanup the cache
		/// </summary>
		/// <returns>The number of instances that are not needed anymore</returns>
		/// <remarks>Releases the instances that were not needed since the previous cleanup.
		/// Set as synchronized to allow nice interaction with periodic statistics scheduling
		/// </remarks>
		[MethodImpl(MethodImplOptions.Synchronized)]
		int ICleanup.Cleanup(CleanupMode mode)
		{
			// See how much memory we could release by cleaning the cache
			// Note: in the GC world the result of this function is only an indicator for the GC
			int released = 0;

			// Consider statistics
			if (statistics != null)
				statistics.nCleanup++;

			// Determine how much we sould release
			int hintGC;

			// Synchronized locks on this, the same monitor ObjectCacheInternal takes around Pop
			// and Push, so a cleanup never interleaves with them. Force drops every cached object.
			if  (mode == CleanupMode.force)
			{
				hintGC = arrayCacheSize;
			}
			else
			{
				// As we are loosing allocation rate, reset our memory
				// note: this presumably also works, in C++, if we haven't had any allocations at all since last cleanup
				if  (arrayCacheSize < previousSize)
				{
					// just released objects form the cache which was at the previous cache size
					hintGC = 0;
				}
				else
				{
					// Actually generate a hint - the more unneeded objects, the higher the hint
					// Do not consider a push and pop as 'pollution'
					hintGC = lowestSizeSinceCleanup / 2;

					// ...unless after pushing one object we have popped the same one since last cleanup
					if  (lowestSizeSinceCleanup == 1 && arrayCacheSize == 1)
					{
						// Halving never releases a lone object (1 / 2 == 0), so cleanups where the
						// cache held exactly one untouched object are counted instead. With the
						// default limit of 10, the 11th such cleanup drops it.
						survivalCount++;
						if	(survivalCount > maxCleanupSurvivalCount)
						{
							// The object cache survived maxCleanupSurvivalCount cleanups. Ask to flush its contents completely
							hintGC = 1;
							// survivalCount is only reset here; cleanups in between do not clear
							// it.
							survivalCount = 0;
						}
					}
				}
			}

			// hintGC never exceeds arrayCacheSize, because lowestSizeSinceCleanup is never above
			// it, so the subtraction stays at or above zero and Array.Clear stays in range.
			// Example: the cache held 8 objects and never dropped below 6 since the last cleanup,
			// so 3 are released and 5 remain.
			if	(hintGC > 0)
			{
				released = hintGC;
				// Because managed languages need to do 2 GCs to release the memory in a weakref'ed objectcache
				// we free only half of what ObjectCacheBase->Cleanup() calculated
				// I have observed this effect several times
				arrayCacheSize -=  hintGC;
				// Release all the objects higher than our cacheSize
				Array.Clear(arrayCache, arrayCacheSize, hintGC);

				// statistics
				if  (statistics != null)
					statistics.nLetGoGC += hintGC;
			}

			// Remember situation for next Cleanup()
			previousSize = arrayCacheSize;
			// The low-water mark restarts at the new size; Pop lowers it and Push never raises it.
			lowestSizeSinceCleanup = arrayCacheSize;

			return released;
		}

		#endregion

		#region Derived class interface

		/// <summary>
		/// Retrieve an existing object if it is available
		/// </summary>
		/// <returns>The existing object if available, null if the cache is empty</returns>
		protected object Pop()
		{
			// Do the actual retrieval
			if  (arrayCacheSize <= 0)
				return null;

			// LIFO: the most recently freed object is handed out first.
			--arrayCacheSize;

			// History bookkeeping
			if  (lowestSizeSinceCleanup > arrayCacheSize)
				lowestSizeSinceCleanup = arrayCacheSize;

			// The slot is cleared below so the array holds no reference to an object that is back
			// in use.
			object obj = arrayCache[arrayCacheSize];

			// Clear the reference in the instance array which is getting remote.
			arrayCache[arrayCacheSize] = null;

			return obj;
		}

		/// <summary>
		/// Save an Object in the cache
		/// </summary>
		/// <param name="obj">The Object that is being freed</param>
		protected void Push(object obj)
		{
			// Should we grow the cache
			if  (arrayCacheSize == arrayCache.Length)
			{
				// The array starts at 16 and Cleanup never shrinks it, so Length is never zero and
				// doubling always grows it: 16, 32, 64.
				object[] newCache = new object[2 * arrayCacheSize];
				// Run a copy loop
				Array.Copy(arrayCache, 0, newCache, 0, arrayCacheSize);

				arrayCache = newCache;
			}

			// Do the actual free
			arrayCache[arrayCacheSize] = obj;
			// Slots at and above arrayCacheSize are always null.
			++arrayCacheSize;
		}

		#endregion

		#region Statistics and logging bodies

		/// <summary>
		/// Statistics callback to console.
		/// </summary>
		private static void DoStatisticsConsoleCallback(object state, bool timedOut)
		{
			// Timer callback registered in FirstSetupStatistics; it runs on a thread-pool thread
			// and ignores state and timedOut.
			Console.WriteLine(CombinedStatistics(true));
		}

		/// <summary>
		/// Statistics callback with logging.
		/// </summary>
		private static void DoStatisticsLoggingCallback(object state, bool timedOut)
		{
			// Same as the console callback, but writes to the log instead.
			Log.LogInfo(LogEvent.arrayCaches, CombinedStatistics(true));
		}

		/// <summary>
		/// Create a string combining the statistics of all the ArrayCaches
		/// </summary>
		/// <param name="separateHeader">Output a header row</param>
		/// <returns>The current statistics</returns>
		private static string CombinedStatistics(bool separateHeader)
		{
			// allCaches is only created when statistics are on, so null means they are off; the
			// text shows the setting that enables them.
			if (allCaches == null)
				return "Statistics ArrayCache is not enabled via the Wall"
						 + SystemConstants.eol
						 + SystemConstants.eol
						 + "ArrayCacheSettings = (Wall) {" + SystemConstants.eol
						 + "    statistics = (Boolean)true" + SystemConstants.eol
						 + "}";

			// Sort cache if something has changed
			if (needSorting)
			{
				needSorting = false;
				// List.Sort uses IComparable<ObjectCacheBase>, so caches are listed by
				// identification.
				allCaches.Sort();
			}
			
			// A counter for the Total.
			int totalAvailable = 0;

			// Create a (multiline) string reporting our combined ArrayCache statistics
			StringBuilder info = new StringBuilder(2000);

			info.Append("Statistics ObjectCache:").Append(SystemConstants.eol);
			if (separateHeader)
				info.Append("                          cache  ").Append("    nAvail").Append("    nAlloc").Append("     nMiss")
				.Append(" nTrueMiss").Append("     nFree").Append("   nPeakAv")
				.Append("  nCleanup").Append("  nLetGoGC").Append(SystemConstants.eol);

			// Loop across all the current instances that contribute to the statistics

			for (int i = 0; i < allCaches.Count; ++i)
			{
				// Only caches with statistics are ever added to allCaches, so Report needs no null
				// check.
				ObjectCacheBase cache = allCaches[i];

				// Add the statistics of the current <cache>
				cache.statistics.Report(ref info, separateHeader);

				// The total counts objects held right now, not any of the counters.
				totalAvailable += cache.arrayCacheSize;
			}

			// Mention our total..
			info.Append("    Total available objects: ").Append(totalAvailable).Append(SystemConstants.eol);

			// Do the actual output
			return info.ToString();
		}
		
		#endregion

		#region FirstSetupStatistics

		#region Static initialization code

		/// <summary>
		/// Initialize/start all that is required for the cache statistics
		/// </summary>
		private static void FirstSetupStatistics()
		{
			// setup IMF cockpit statistics
			PublishedCockpitInfoProviders.Publish(new CockpitInfoProvider());

			// Setup the console statistics.
			if (doStatistics)
			{
				// Create the registry of all cache statistics to report.
				allCaches = new List<ObjectCacheBase>(100);

				// The timers are created by activating a registered callback at fixed intervals

				Wall wall = Wall.RootGetWall("ArrayCacheSettings");

				// The event is never signalled, so the callback only fires on timeout. The
				// interval is given in seconds, e.g. the default 30 gives 30000 ms. With
				// autoStatisticsOnlyOnce set, it fires once only.
				if (Wall.GetBoolean(wall, "autoStatistics", false))
				{
					ThreadPool.RegisterWaitForSingleObject(
						new AutoResetEvent(false),
						wall.GetBoolean("autoStatisticsToConsole", true) ? new WaitOrTimerCallback(DoStatisticsConsoleCallback) : new WaitOrTimerCallback(DoStatisticsLoggingCallback),
						null,
						1000 * wall.GetInt("autoStatisticsIntervalSec", 30),
						wall.GetBoolean("autoStatisticsOnlyOnce", false));
				}
			}
		}


		#endregion
		
		#endregion

		#region Statistics class

		/// <summary>
		/// Everything ObjectCache related that is measured
		/// </summary>
		sealed protected class Statistics
		{
			#region Object Data

			/// <summary>Keep a pointer to enable access to private parts of the cache</summary>
			internal ObjectCacheBase owner;

			/// <summary>Total allocation around requests</summary>
			internal int nAlloc;

			/// <summary>Number of misses on allocation</summary>
			internal int nMiss;

			/// <summary>Number of misses on allocation, there where objects,
			/// but only to thrown away because of constructor parameters
			/// without argument constructors</summary>
			internal int nTrueMiss;

			/// <summary>Number of free calls</summary>
			internal int nFree;

			/// <summary>Peak availability is stored here</summary>
			internal int nPeakAvailable;

			/// <summary>The number objects that have been released since last cleanup
			/// that could be available in the cache.</summary>
			internal int nPotentialAvailable;

			/// <summary>Number of cleanup calls</summary>
			internal int nCleanup;

			/// <summary>Number of objects cleaned up by the GC</summary>
			internal int nLetGoGC;

			/// <summary>A string containing the cache identification,
			/// pre-formatted to start with 2 blanks</summary>
			internal string id;

			#endregion

			#region Constructor

			/// <summary>
			/// The constructor - not accessible from outside
			/// </summary>
			internal Statistics(ObjectCacheBase owner)
			{
				// owner lets Report read arrayCacheSize. id is two blanks, the name left-justified
				// to 30, then a blank, so 33 characters for short names.
				this.owner = owner;

				// Create once-only statistics data
				this.id = String.Format("  {0,-30} ", owner.identification);		// Left Justify<30>
			}

			#endregion

			#region Statistics registry manipulation methods


			/// <summary>
			/// Reset the statistics for a particular <c>ArrayCache</c>.
			/// </summary>
			internal void Reset()
			{
				// Locks on the owning cache, the monitor that Cleanup, Alloc and Free use, so
				// counters are not reset halfway through an update.
				lock(owner)
				{
					nAlloc = 0;
					nMiss = 0;
					nTrueMiss = 0;
					nFree = 0;
					nPeakAvailable = 0;
					nCleanup = 0;
					nLetGoGC = 0;
				}
			}

			#endregion

			#region Statistics reporting method

			/// <summary>
			/// Add the statistics for the current instance to the information
			/// </summary>
			/// <param name = "info">Information string currently being built</param>
			/// <param name="separateHeader">Output a header row</param>
			/// <remarks>The id string is expected to have a standard length</remarks>
			internal void Report(ref StringBuilder info, bool separateHeader)
			{
				// See if we can make a contribution to the statistics
				if (separateHeader)
				{
					// Column layout matching the header row: each value right-aligned in 10
					// characters.
					info.AppendFormat("{0,30}", id)
						.AppendFormat("{0,10}", owner.arrayCacheSize)
						.AppendFormat("{0,10}", nAlloc)
						.AppendFormat("{0,10}", nMiss)
						.AppendFormat("{0,10}", nTrueMiss)
						.AppendFormat("{0,10}", nFree)
						.AppendFormat("{0,10}", nPeakAvailable)
						.AppendFormat("{0,10}", nCleanup)
						.AppendFormat("{0,10}", nLetGoGC)
						.Append(SystemConstants.eol);
				}
				else
				{
					// Single-line key=value form used when no header row is written.
					info.Append(id)
						.Append("nAvail=").Append(owner.arrayCacheSize).Append(' ')
						.Append("nAlloc=").Append(nAlloc).Append(' ')
						.Append("nMiss=").Append(nMiss).Append(' ')
						.Append("nTrueMiss=").Append(nTrueMiss).Append(' ')
						.Append("nFree=").Append(nFree).Append(' ')
						.Append("nPeakAv=").Append(nPeakAvailable).Append(' ')
						.Append("nCleanup=").Append(nCleanup).Append(' ')
						.Append("nLetGoGC=").Append(nLetGoGC).Append(SystemConstants.eol);
				}
			}
			#endregion
		}

		#endregion

		#region IMF hooks

		/// <summary>
		/// The IMF Cockpit.
		/// </summary>
		private class CockpitInfoProvider: ICockpitInfoProvider
		{
			#region ICockpitInfoProvider Members

			/// <summary>
			/// Published once from the static constructor, whether or not statistics are on.
			/// </summary>
			public string ShortName
			{
				get { return "ObjectCache"; }
			}

			public string LongName
			{
				get { return "ObjectCache Statistics"; }
			}

			public string Info(bool details)
			{
				// details is ignored; the output always includes the header row.
				return CombinedStatistics(true);
			}

			public bool HasDetails
			{
				get { return false; }
			}

			/// <summary>
			/// Is implemented and thread-safe (lock).
			/// </summary>
			public bool CanReset
			{
				get { return true; }
			}

			/// <summary>
			/// Resets the statistics of all caches.
			/// Will lock on each particular <c>ArrayCache</c> before modifying its
			/// statistics.
			/// </summary>
			public void Reset()
			{
				// allCaches exists only when doStatistics is true, so the check prevents a null
				// dereference.
				if (doStatistics)
				{
					foreach (ObjectCacheBase cache in allCaches)
					{
						cache.statistics.Reset();
					}
				}
			}

			#endregion
		}
		#endregion
	}
}

#endregion
