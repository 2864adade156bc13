/*
 * Base for work items whose Run is executed through runTask, which logs any exception and then
 * sets taskDone; STASafeWait blocks the caller until that event is signalled.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Summary description for Task.
	/// </summary>
	public abstract class Task
	{
    private const uint COWAIT_ALERTABLE = 0x00000002;
    private const uint INFINITE = 0XFFFFFFFF;
    
    private ManualResetEvent taskDone;

		[DllImport("ole32.dll")]
		private static extern int CoWaitForMultipleHandles([In]uint dwFlags, [In]uint dwTimeout, [In]uint cHandles, [In]ref IntPtr Handle, [In, Out]ref uint lpdwindex);

		/// <summary>
		/// abstract method that must be implemented.
		/// </summary>
		public abstract void Run();

		/// <summary>
		/// constructor
		/// </summary>
		protected Task()
		{
      taskDone = new ManualResetEvent(false);
		}

		internal static void runTask(object o)
		{
			Task task = (Task) o;
			try
			{
				task.Run();
			}
			catch(Exception e)
			{
				Log.LogWarning(LogEvent.mtaThreadUtil, "Run  of "+task.ToString() + " failed", e);
			}
			finally
			{
        // Set in finally so that a caller in STASafeWait is released even when Run throws.
        task.taskDone.Set();
			}
		}

		internal void STASafeWait()
		{
      try
      {
        // CoWaitForMultipleHandles keeps a single-threaded apartment thread dispatching messages
        // while it waits. waitIndex starts at INFINITE, and the loop repeats until the call
        // reports index 0, the only handle, taskDone.
        uint waitIndex = INFINITE;
        IntPtr taskDoneHandle = taskDone.SafeWaitHandle.DangerousGetHandle();
        do
        {
          CoWaitForMultipleHandles(COWAIT_ALERTABLE,
            INFINITE,
            1,
            ref taskDoneHandle,
            ref waitIndex);
        }
        while (waitIndex != 0);
      }
      catch (Exception e)
      {
        Log.LogWarning(LogEvent.mtaThreadUtil, "Wait for " + this.ToString() + " failed", e);
      }
    }
	}
}
