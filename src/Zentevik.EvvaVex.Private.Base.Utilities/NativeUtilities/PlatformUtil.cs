using System;
using System.Runtime.InteropServices;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// Access to the operating system: the environment of the process and the processor
	/// affinity of threads.
	/// </summary>
	public static class PlatformUtil
	{
		#region API declarations

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetCurrentThread();

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern UIntPtr SetThreadAffinityMask(IntPtr hThread, UIntPtr dwThreadAffinityMask);

		#endregion

		/// <summary>
		/// Affinity mask that holds only the first processor.
		/// </summary>
		private const uint FirstProcessorMask = 1;

		/// <summary>
		/// Set once the affinity call turned out to be missing on this system; it is not tried again.
		/// </summary>
		private static bool affinityUnavailable;

		#region Environment

		/// <summary>
		/// Gets the value of an environment variable of the current process.
		/// </summary>
		/// <param name="name">Name of the environment variable</param>
		/// <returns>The value, or null when the variable is not set</returns>
		public static string GetEnvironmentString(string name)
		{
			return Environment.GetEnvironmentVariable(name);
		}

		/// <summary>
		/// Sets an environment variable of the current process; processes started
		/// afterwards inherit it. A null or empty value removes the variable.
		/// </summary>
		/// <param name="name">Name of the environment variable</param>
		/// <param name="value">The new value</param>
		public static void SetEnvironmentString(string name, string value)
		{
			Environment.SetEnvironmentVariable(name, value);
		}

		#endregion

		#region Processor affinity

		/// <summary>
		/// Lets the current thread run on the first processor only. Where the system offers
		/// no way to do so, the thread keeps running on any processor and the failure is logged.
		/// </summary>
		public static void AssignToFirstProcessor()
		{
			if (affinityUnavailable)
			{
				return;
			}
			try
			{
				// keep the managed thread on this operating system thread, whose affinity is set
				Thread.BeginThreadAffinity();
				UIntPtr previousMask = SetThreadAffinityMask(GetCurrentThread(), new UIntPtr(FirstProcessorMask));
				if (previousMask == UIntPtr.Zero && LogEvent.nativeUtilities.isOn)
				{
					Log.LogWarning(LogEvent.nativeUtilities, "Thread " + Thread.CurrentThread.Name +
						" could not be assigned to the first processor. ErrorCode: " + Marshal.GetLastWin32Error());
				}
			}
			catch (DllNotFoundException e)
			{
				AffinityUnavailable(e);
			}
			catch (EntryPointNotFoundException e)
			{
				AffinityUnavailable(e);
			}
		}

		private static void AffinityUnavailable(Exception e)
		{
			affinityUnavailable = true;
			if (LogEvent.nativeUtilities.isOn)
			{
				Log.LogWarning(LogEvent.nativeUtilities, "Threads cannot be assigned to a processor on this system.", e);
			}
		}

		#endregion
	}
}
