using System.Diagnostics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Summary description for PlatformUtil.
	/// </summary>
	public static class PlatformUtil
	{
		/// <summary>
		/// Fetched once when the class is first used; every ProcessId read reuses this object.
		/// </summary>
		private static Process currentProcess = Process.GetCurrentProcess();

		/// <summary>
		/// Id of the current process
		/// </summary>
		public static int ProcessId
		{
			get 
			{
				return currentProcess.Id;
			}
		}

		/// <summary>
		/// API to assign to first processor
		/// </summary>
		public static void AssignToFirstProcessor()
		{
			NativeUtilities.PlatformUtil.AssignToFirstProcessor();
		}
	}
}
