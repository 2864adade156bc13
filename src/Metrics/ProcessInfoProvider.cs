/*
 * Reports the current process's garbage-collection and memory figures as a text block through the
 * cockpit provider interface. Info delegates to ProcessInfo, which takes a fresh Process snapshot
 * and appends the GC collection counts and two memory lines. When details are requested, it also
 * adds paged, virtual, working-set and peak figures and the thread count. Each memory line goes
 * through AddInfo, which shows the scaled value from Format.ByteKbMbGb beside the raw byte count.
 * Reset does nothing, which matches CanReset returning false.
 */
using System;
using System.Diagnostics;
using System.Text;

using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	public sealed class ProcessInfoProvider : ICockpitInfoProvider
	{
		public string ShortName
		{
			get
			{
				return "ProcessInfo";
			}
		}

		public string LongName
		{
			get
			{
				return "ProcessInfo";
			}
		}

		public string Info(bool details)
		{
			return ProcessInfo(details);
		}

		public bool HasDetails
		{
			get
			{
				return true;
			}
		}

		public bool CanReset
		{
			get
			{
				return false;
			}
		}

		public void Reset()
		{
		}

		private static void AddInfo(StringBuilder info, string descr, long nrBytes)
		{
			// The description is left-aligned in 25 characters, the scaled value is right-aligned
			// in 12 and the raw count in 20. For example, 5120 produces "5 Kb" followed by "5120
			// bytes".
			info.AppendFormat("{0,-25} {1,12} {2,20} bytes", descr, Format.ByteKbMbGb(nrBytes), nrBytes);
			info.AppendLine();
		}

		private static string ProcessInfo(bool details)
		{
			// ReSharper disable once UseObjectOrCollectionInitializer
			StringBuilder info = new StringBuilder(500);
			Process currentProcess = Process.GetCurrentProcess();

			// Shows the collection counts for generations 0, 1 and 2 separated by slashes, for
			// example "3/1/0", followed by a blank line.
			info.Append("#GC.Collect 0/1/2:            ")
				.Append(GC.CollectionCount(0))
				.Append('/')
				.Append(GC.CollectionCount(1))
				.Append('/')
				.Append(GC.CollectionCount(2))
				.AppendLine().AppendLine();

			// Passing false means the reading does not force a collection first, so building the
			// report does not change the heap it describes.
			AddInfo(info, "GCGetTotalMemory         ", GC.GetTotalMemory(false));
			AddInfo(info, "PrivateMemorySize        ", currentProcess.PrivateMemorySize64);
			info.AppendLine();

			if (details)
			{
				//Not really useful:
				AddInfo(info, "VirtualMemorySize       ", currentProcess.VirtualMemorySize64);
				//Not really useful:
				AddInfo(info, "NonpagedSystemMemorySize", currentProcess.NonpagedSystemMemorySize64);
				//Not really useful:
				AddInfo(info, "PagedSystemMemorySize   ", currentProcess.PagedSystemMemorySize64);
				//Not really useful:
				AddInfo(info, "PagedMemorySize         ", currentProcess.PagedMemorySize64);
				info.AppendLine();

				AddInfo(info, "WorkingSet              ", currentProcess.WorkingSet64);
				// Environment.WorkingSet is the runtime's own working-set figure, placed next to
				// the Process value for comparison.
				AddInfo(info, "SystemWorkingSet        ", Environment.WorkingSet);
				info.AppendLine();

				AddInfo(info, "PeakPagedMemorySize     ", currentProcess.PeakPagedMemorySize64);
				AddInfo(info, "PeakVirtualMemorySize   ", currentProcess.PeakVirtualMemorySize64);
				AddInfo(info, "PeakWorkingSet          ", currentProcess.PeakWorkingSet64);

				// The thread count is not a byte amount, so it gets its own 9-wide column instead
				// of going through AddInfo.
				info.AppendLine().AppendFormat("{0,-25} {1,9}", "#Threads", currentProcess.Threads.Count).AppendLine();
			}
			return info.ToString();
		}
	}
}
