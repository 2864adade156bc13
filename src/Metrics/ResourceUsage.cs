/*
 * Builds text summaries of the current process's heap memory and threads through static
 * properties. MemoryUsageMB and MemoryUsage first call GarbageCollector.SuggestGC. The memory
 * properties then read GC.GetTotalMemory twice and label the first reading "Heap", the second
 * "Free" and their difference "Used". MemoryUsageMB reports in MB and the others in bytes.
 * ActiveThreads adds each thread's id and state after the ThreadUsage count, and GetResourceUsage
 * joins the MB memory line with that thread list.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Globalization;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	/// <summary>
	/// Summary description for ResourceUsage.
	/// </summary>
	public sealed class ResourceUsage
	{
		/// <summary>
		/// One NumberFormatInfo is shared by every property and set again on each call. Fixing the
		/// decimal separator to a dot keeps the output independent of the current culture.
		/// </summary>
		static NumberFormatInfo nfi = new NumberFormatInfo();

		private const long oneMB = 1024 * 1024;

		private const string used = "Used:";
		private const string heap = "Heap:";
		private const string free = "Free:";
		private const string bytes = "bytes";
		private const string mb = "MB";
		private const string space = " ";
		private const string comma = ", ";
		private const string dot = ".";

		private const string threadsActive = "Threads active: ";

		private static readonly string eol = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.eol;
		private const string indent = "    ";
				
		/// <summary>
		/// retrieves a string with usage of heap memory in MB
		/// </summary>
		public static string MemoryUsageMB
		{
			get
			{
				GarbageCollector.SuggestGC();
				// The Process object is not used; the call only sits between the two heap
				// readings.
				Process.GetCurrentProcess();
				double heapBefore = GC.GetTotalMemory(false) / (double)oneMB;

				Process.GetCurrentProcess();
				double heapAfter = GC.GetTotalMemory(false) / (double)oneMB;

				// The difference is whatever the heap changed between the two readings. For
				// example, readings of 12.5 and 12.25 MB give "Used:0.25 MB, Heap:12.5 MB,
				// Free:12.25 MB."
				double difference = heapBefore - heapAfter;

				StringBuilder builder = new StringBuilder();
				builder.Append(used);
				// ToString with only a format provider uses the general format, so only the
				// separator affects the output; NumberDecimalDigits does not limit the digits
				// shown.
				nfi.NumberDecimalDigits = 2;
				nfi.NumberDecimalSeparator = ".";
				builder.Append(difference.ToString(nfi));
				builder.Append(space);
				builder.Append(mb);
				builder.Append(comma);
				builder.Append(heap);
				builder.Append(heapBefore.ToString(nfi));
				builder.Append(space);
				builder.Append(mb);
				builder.Append(comma);
				builder.Append(free);
				builder.Append(heapAfter.ToString(nfi));
				builder.Append(space);
				builder.Append(mb);
				builder.Append(dot);

				return builder.ToString();
			}
		}

		/// <summary>
		/// Retrieves a string with gc-suggestion and memory usage in bytes
		/// </summary>
		public static string MemoryUsage
		{
			get
			{
				GarbageCollector.SuggestGC();
				// Same output as MemoryUsageWithoutGC, but with a collection suggested first.
				return MemoryUsageWithoutGC;
			}
		}

		/// <summary>
		/// retrieves a string with usage of heap memory in bytes
		/// </summary>
		public static string MemoryUsageWithoutGC
		{
			get
			{
				Process.GetCurrentProcess();
				long heapBefore = GC.GetTotalMemory(false);

				Process.GetCurrentProcess();
				long heapAfter = GC.GetTotalMemory(false);

				long difference = heapBefore - heapAfter;

				StringBuilder builder = new StringBuilder();

				nfi.NumberDecimalDigits = 2;
				nfi.NumberDecimalSeparator = ".";
				
				builder.Append(used);
				builder.Append(difference.ToString(nfi));
				builder.Append(space);
				builder.Append(bytes);
				builder.Append(comma);
				builder.Append(heap);
				builder.Append(heapBefore.ToString(nfi));
				builder.Append(space);
				builder.Append(bytes);
				builder.Append(comma);
				builder.Append(free);
				builder.Append(heapAfter.ToString(nfi));
				builder.Append(space);
				builder.Append(bytes);
				builder.Append(dot);

				return builder.ToString();
			}
		}

		/// <summary>
		/// retrieves used thread. 
		/// </summary>
		public static string ThreadUsage
		{
			get
			{
				// ReSharper disable once UseObjectOrCollectionInitializer
				StringBuilder builder = new StringBuilder(threadsActive);
				// Process.Threads counts the operating-system threads of the process, not only
				// managed threads.
				builder.Append(Process.GetCurrentProcess().Threads.Count.ToString());
				return builder.ToString();
			}
		}

		/// <summary>
		/// Retrievs the number of active threads and some meta-data.
		/// </summary>
		public static string ActiveThreads
		{
			get
			{
				StringBuilder builder = new StringBuilder();

				// Any exception while reading threads replaces the whole text with an error
				// message.
				try
				{
					builder.Append(ThreadUsage);

					ProcessThreadCollection processThreads = Process.GetCurrentProcess().Threads;

					foreach (ProcessThread thread in processThreads)
					{
						builder.Append(eol);
						builder.Append(indent);
						builder.Append("Thread id: ");
						builder.Append(thread.Id.ToString());
						builder.Append(", state: ");
						builder.Append(thread.ThreadState.ToString());
					}
				}
				catch (Exception exc)
				{
					// A new builder discards the partial thread list already built, so the caller
					// sees only the error.
					builder = new StringBuilder("Error determining thread statistics: ");
					builder.Append(exc.Message);
				}

				return builder.ToString();
			}
		}

		/// <summary>
		/// retrieves usage of memory and threads.
		/// </summary> 
		public static string GetResourceUsage()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(MemoryUsageMB);
			// The thread text follows the memory line's final dot with no separator, for example
			// "...Free:12.25 MB.Threads active: 20".
			builder.Append(ActiveThreads);

			return builder.ToString();
		}
	}


}
