using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	/// <summary>
	/// Implements all work that does not depend on the actual cached type.
	/// </summary>
	internal class ArrayCacheInternalBase : IComparable<ArrayCacheInternalBase>
	{
		/// <summary>
		/// Arrays greater then this size will not be kept in the array cache after
		/// a cleanup action. Instead they are released to the GC.
		/// </summary>
		protected static int maxArraySizeToKeepInMemory;

		/// <summary>
		/// This is the maximum nr of times we allow to keep a huge array for longer then
		/// one test case. Although we do not want the memory to be occupied by the allocated buffer,
		/// we do want to keep unused huge arrays around while they are worth their weight (4MB).
		/// That means:
		/// One test case will most of the time only create one huge buffer. e.g. 512*512*80*2 = 40MB.
		/// When a IComplexNumberBuffer is Reset() it will allocate a new buffer. That means that it
		/// must create 10 for a fanning of 512x512x40x10.
		/// For the first 10 test cases not buffer must be allocated but after the 11th the buffers are
		/// garbage cleaned. (for example MinimagSteerTestCase.TestPhantom10())
		///
		/// The big advantage is that the next test case executed does not also have to create some 50MB worht
		/// fo intermediate buffers.
		///
		/// We store 10 buffers with each 40MB = 400MB.
		/// Of course this can be smaller when the upper radice bound is smaller but the principle holds.
		/// </summary>
		protected static int maxCleanupSurvivalCount;


		/// <summary>
		/// Buffers smaller then this size will never be removed. This is because the test
		/// nature of "all tests in one assembly" means a lot of small test cases.
		/// The delta memory consumption when 10 buffers of 4MB survive the cleanup
		/// is also a lot more then when 10 buffers of a few KB survive thanks to this
		/// settings. 85KB is chosen because this is the threshold for the Large Object Heap.
		/// </summary>
		protected static int survivalSizeCutoff;


		protected static bool doStatistics;
		private static List<ArrayCacheInternalBase> allCaches;
		private static bool needSorting;

		protected Statistics statistics;


		/// <summary>
		/// Number of elements in the ArrayCache
		/// </summary>
		protected int arrayCacheSize;
		/// <summary>
		/// Used in the statistics, this is a convenience for the total memory occupied by this array stack.
		/// </summary>
		protected int typicalSizeBytes;

		/// <summary>
		/// Used during cleanup, the lowest level of occupation since the last cleanup.
		/// If this is 10 then there have been at least 10 buffers removed from the
		/// cache since the last cleanup that can not have been used in the period between
		/// this and the last cleanup. As a consequence we can safely throw away 5 buffers
		/// before the next period. 
		/// </summary>
		protected int lowestSizeSinceCleanup;
		/// <summary>
		/// Used during cleanup, the size after the previous cleanup
		/// </summary>
		protected int previousSize;

		/// <summary>
		/// For the statistics
		/// </summary>
		private string identification;

		/// <summary>
		/// Settings are read once per process from the ArrayCacheSettings section. The limits are
		/// compared with array lengths, so they count elements, not bytes. doStatistics must be set
		/// before FirstSetupStatistics runs, because allCaches is created only when it is true.
		/// </summary>
		static ArrayCacheInternalBase()
		{
			maxArraySizeToKeepInMemory = Wall.RootGetInt ("ArrayCacheSettings", "maxArraySizeToKeepInMemory", 262144);
			maxCleanupSurvivalCount = Wall.RootGetInt ("ArrayCacheSettings", "maxCleanupSurvivalCount", 10);
			survivalSizeCutoff = Wall.RootGetInt ("ArrayCacheSettings", "survivalSizeCutoff", 87040);
			doStatistics = Wall.RootGetBoolean ("ArrayCacheSettings", "statistics", false);
			needSorting = false;
			FirstSetupStatistics ();
		}


		/// <summary>
		/// A cache is registered only when statistics are on, which is exactly when allCaches
		/// exists. Sorting is deferred to the next report instead of happening on every
		/// construction.
		/// </summary>
		protected ArrayCacheInternalBase(string identification)
		{
			this.identification = identification;
			if (doStatistics)
			{
				statistics = new Statistics(this);
				allCaches.Add(this);
				needSorting = true;
			}
		}
		
		
		/// <summary>
		/// Ordering by identification lists the caches by type name and then by size in reports.
		/// </summary>
		public int CompareTo(ArrayCacheInternalBase other)
		{
			return identification.CompareTo(other.identification);
		}


		#region statistics
		private static void DoStatisticsConsoleCallback(object state, bool timedOut)
		{
			System.Console.WriteLine(CombinedStatistics(true));
		}


		private static void DoStatisticsLoggingCallback(object state, bool timedOut)
		{
			Log.LogInfo(LogEvent.arrayCaches, CombinedStatistics(true));
		}


		/// <summary>
		/// With statistics off allCaches stays null, and a hint on enabling them is returned
		/// instead of numbers.
		/// </summary>
		private static string CombinedStatistics(bool separateHeader)
		{
			if (allCaches == null)
			{
				return "Statistics ArrayCache is not enabled via the Wall" + SystemConstants.eol +
					SystemConstants.eol +
					"ArrayCacheSettings = (Wall) {" + SystemConstants.eol + 
					"    statistics = (Boolean)true" + SystemConstants.eol + 
					"}";
			}
			// The list is sorted once here after new caches have been registered, not on every
			// report.
			if (needSorting)
			{
				needSorting = false;
				allCaches.Sort();
			}
			int availableArrays = 0;
			long availableMemory = 0;
			StringBuilder info = new StringBuilder(2000);
			info.Append("Statistics ArrayCache:").Append(SystemConstants.eol);
			if (separateHeader)
			{
				info.Append("           cache          size   ")
					.Append("    nAvail").Append("    nAlloc").Append("     nMiss")
					.Append(" nTrueMiss").Append("     nFree")
					.Append("   nPeakAv").Append("  nCleanup").Append("  nLetGoGC")
					.Append(SystemConstants.eol);
			}
			for (int i = 0; i < allCaches.Count; i++)
			{
				ArrayCacheInternalBase cache = allCaches[i];
				// statistics is never null here, since only caches created with statistics enabled
				// are in the list.
				cache.statistics.Report(ref info, separateHeader);
				availableArrays += cache.arrayCacheSize;
				// The long cast keeps the product from overflowing int, e.g. 100 arrays of 40MB
				// exceed the int range.
				availableMemory += (long)cache.arrayCacheSize * cache.typicalSizeBytes;
			}
			info.Append("    Total available arrays: ").Append(availableArrays)
				.Append(" with ").Append(Format.ByteKbMbGb(availableMemory))
				.Append(SystemConstants.eol);
			return info.ToString();
		}


		/// <summary>
		/// nMiss counts allocations that found the stack empty. nTrueMiss counts those misses that
		/// occur while nPotentialAvailable, frees minus allocations floored at zero, is still
		/// positive. Reset leaves nPotentialAvailable untouched.
		/// </summary>
		protected sealed class Statistics
		{
			internal ArrayCacheInternalBase owner;
			internal int nAlloc;
			internal int nMiss;
			internal int nTrueMiss;
			internal int nFree;
			internal int nPeakAvailable;
			internal int nPotentialAvailable;
			internal int nCleanup;
			internal int nLetGoGC;
			internal string id;

			internal Statistics(ArrayCacheInternalBase owner)
			{
				this.owner = owner;
				id = string.Format("  {0,-30} ", owner.identification);
			}


			internal void Reset()
			{
				// Locking the owner uses the same monitor as Alloc and the Synchronized methods,
				// so counters are not cleared halfway through an update.
				lock (owner)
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


			internal void Report(ref StringBuilder info, bool separateHeader)
			{
				// The column layout matches the header written by CombinedStatistics. The other
				// layout writes name=value pairs.
				if (separateHeader)
				{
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
					info.Append(id).Append("nAvail=").Append(owner.arrayCacheSize).Append(' ')
					    .Append("nAlloc=").Append(nAlloc).Append(' ')
					    .Append("nMiss=").Append(nMiss).Append(' ')
					    .Append("nTrueMiss=").Append(nTrueMiss).Append(' ')
					    .Append("nFree=").Append(nFree).Append(' ')
					    .Append("nPeakAv=").Append(nPeakAvailable).Append(' ')
					    .Append("nCleanup=").Append(nCleanup).Append(' ')
					    .Append("nLetGoGC=").Append(nLetGoGC)
					    .Append(SystemConstants.eol);
				}
			}
		}


		/// <summary>
		/// This provider is published even with statistics off. Info then returns the enabling
		/// hint, and Reset does nothing.
		/// </summary>
		private sealed class CockpitInfoProvider : ICockpitInfoProvider
		{
			#region ICockpitInfoProvider Members
			public string ShortName
			{
				get {return "ArrayCache";}
			}


			public string LongName
			{
				get {return "ArrayCache Statistics";}
			}


			public string Info(bool details)
			{
				return CombinedStatistics(true);
			}


			public bool HasDetails
			{
				get {return false;}
			}


			public bool CanReset
			{
				get {return true;}
			}


			public void Reset()
			{
				if (doStatistics)
				{
					foreach (ArrayCacheInternalBase cache in allCaches)
					{
						cache.statistics.Reset();
					}
				}
			}
			#endregion
		}
		#endregion statistics


		private static void FirstSetupStatistics()
		{
			PublishedCockpitInfoProviders.Publish(new CockpitInfoProvider());
			if (doStatistics)
			{
				allCaches = new List<ArrayCacheInternalBase>(100);
				Wall wall = Wall.RootGetWall ("ArrayCacheSettings");
				if (Wall.GetBoolean(wall, "autoStatistics", false))
				{
					// The event is never signalled, so the callback fires on each timeout. That is
					// every autoStatisticsIntervalSec seconds, 30000 ms by default, or once when
					// autoStatisticsOnlyOnce is set. Console or log output is chosen once, here.
					ThreadPool.RegisterWaitForSingleObject(new AutoResetEvent(false)
						, (wall.GetBoolean("autoStatisticsToConsole", true))
							? (WaitOrTimerCallback)(DoStatisticsConsoleCallback)
							: (WaitOrTimerCallback)(DoStatisticsLoggingCallback)
						, null, 1000 * wall.GetInt("autoStatisticsIntervalSec", 30)
						, wall.GetBoolean("autoStatisticsOnlyOnce", false));
				}
			}
		}
	}
}
