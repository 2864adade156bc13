using System;
using System.Threading;
using System.Reflection;
using System.Text;
using System.Runtime.Remoting.Messaging;
using Zentevik.EvvaVex.Public.Exceptions; 
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// This class provides utility service for apartment threading service.
	/// As MIP does not use client's DCOM configuration, the default will
	/// be applied to all objects.  
	/// </summary>
	/// <remarks>
	/// All threads created by DCOM is in MTA mode.
	/// </remarks>
	public static class MtaThreadUtil
	{
		/// <summary>
		/// Carries a reflected call to a pool thread and brings the outcome back. Exceptions are
		/// stored rather than thrown, so the waiting caller can rethrow them.
		/// </summary>
		private class PerformCallTask : Task
		{
			internal Object target;
			internal MethodInfo methodInfo;
			internal Object[] parameters;
			internal Object result;
			internal Exception exception;

			public override void Run()
			{
				try
				{
					// Invoke wraps an exception thrown by the target in a
					// TargetInvocationException, so that wrapper is what gets stored.
					result = methodInfo.Invoke(target, parameters);
				}
				catch (Exception e)
				{
					exception = e;
				}
			}
		}


		/// <summary>
		/// This method determines if the object may be called in a MTA environment.
		/// </summary>
		/// <param name="clsid">The ClassFactory ID.  This is important as it can be
		/// an extrinsic attribute, but there exists for DCOM, Microsoft documentation
		/// that specifies the algorithm for determining the Apartment threading model
		/// for the object.</param>
		/// <param name="progId">A human readable value of the object.  If an
		/// exception is raised, this string will be placed in the log file.</param>
		/// <returns>
		/// <see langword="true"/> if this in-process object may be run MTA;
		/// otherwise <see langword="false"/>.
		/// </returns>
		/// <remarks>
		/// <h2>See also</h2>
		/// <para><seealso cref="MtaThreadUtil.InMTAThread"/></para>
		/// <para><seealso cref="MtaThreadUtil.PerformCall"/></para>
		/// </remarks>
		internal static bool IsInProcMTAObject(System.Guid clsid, string progId)
		{
			bool isMTAObject = false;
			System.Type t = System.Type.GetTypeFromCLSID( clsid );
			// Built before the try because the catch block logs it.
			string classUUID = "{" + t.GUID.ToString() + "}";
            Microsoft.Win32.RegistryKey mProot;
			Microsoft.Win32.RegistryKey mpCLSIDKey, mpClassUUIDKey, mpInprocKey;
			try 
			{
				mProot = Microsoft.Win32.Registry.ClassesRoot;
				mpCLSIDKey = mProot.OpenSubKey( "CLSID", false );
				mpClassUUIDKey = mpCLSIDKey.OpenSubKey( classUUID, false );
				// A missing key or ThreadingModel value ends in the catch below, and the object is
				// then treated as not MTA.
				mpInprocKey = mpClassUUIDKey.OpenSubKey( "InprocServer32", false );
				string tm = (string) mpInprocKey.GetValue( "ThreadingModel" );
				// Only the exact value "Free" counts. "Both" and "Apartment" give false.
				isMTAObject = tm.Equals( "Free" );
			
				mpInprocKey.Close();
				mpClassUUIDKey.Close();
				mpCLSIDKey.Close();
			} 
			catch (Exception e) 
			{ 
				if (LogEvent.mtaThreadUtil.isOn)
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					sb.Append("Could not determine Apartment Model for: ");
					sb.Append(progId);
					sb.Append(", ");
					sb.Append(classUUID);
					
					Log.LogWarning(LogEvent.mtaThreadUtil, sb.ToString(), e);
				}
			}
			return isMTAObject; 
		}

		/// <summary>
		/// Determines if the current context is a MTA-mode thread.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the current context is a MTA thread;
		/// otherwise <see langword="false"/>.
		/// </returns>
		/// <remarks> 
		/// The active thread of control should only call MTAObject objects 
		/// if it is a MTA thread.  This function determines if the current 
		/// context is a MTA thread. 
		/// <par>
		/// The total threading model of the object does not match the total
		/// thread compatibility, because of the context that the object was 
		/// instantiated in.
		/// </par><par>
		/// An example of this would be a STA object instance.  If an STA object is
		/// instantiated on a MTA thread, then the object runs in a MTA
		/// apartment. In other words, a single-threaded apartment object becomes
		/// de facto multithreaded, because it runs on a MTA thread. In this case, 
		/// the STA thread object can be called directly not because it is STA, 
		/// but because it appears to be running in a MTA environment.
		/// </par><par>
		/// In cases where the object is apt-neutral, it does matter what COM 
		/// thread environment it is called from, NTA or MTA.
		/// </par>
		/// </remarks>
		/// <example>
		/// <para>
		/// The following client-side code segment checks if the the current 
		/// context is a MTA thread. 
		/// </para>
		/// <code>
		/// <![CDATA[
		/// if (MtaThreadUtil.InMTAThread()) 
		///	   objAgent.MethodCall();
		/// else {
		///	    MtaThreadUtil.PerformCall(objAgent, mtd, null);
		/// }
		/// ]]>
		/// </code>
		/// </example>
		public static bool InMTAThread()
		{
			bool isMTAThread = false;
			// Only MTA returns true. STA and Unknown both return false and differ only in what is
			// logged.
			if (Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA) 
			{
				isMTAThread = true;
				if (LogEvent.mtaThreadUtil.isOn)
				{
					// The hash is logged in hex to tell apart threads whose names are null or
					// shared.
					int hash = Thread.CurrentThread.GetHashCode();
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					sb.Append(Thread.CurrentThread.Name);
					sb.Append("(");
					sb.Append((System.Convert.ToString(hash, 16)));
					sb.Append(") is a MTA thread");
					Log.LogInfo(LogEvent.mtaThreadUtil, sb.ToString());
				}
			}
			else
			{
				if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
				{
					if (LogEvent.mtaThreadUtil.isOn)
					{
						int hash = Thread.CurrentThread.GetHashCode();
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.Append(Thread.CurrentThread.Name);
						sb.Append("(");
						sb.Append((System.Convert.ToString(hash, 16)));
						sb.Append(") is a STA thread, when checking for MTA");
						Log.LogInfo(LogEvent.mtaThreadUtil, sb.ToString());
					}
				} 
				else
				{
					if (LogEvent.unknownApartmentState.isOn)
					{
						int hash = Thread.CurrentThread.GetHashCode();
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						sb.Append(Thread.CurrentThread.Name);
						sb.Append("@");
						sb.Append((System.Convert.ToString(hash, 16)));
						sb.Append("is not a COM aware thread");
						Log.LogInfo(LogEvent.unknownApartmentState, sb.ToString());
					}
				}
			}
			return isMTAThread;
		}

		/// <summary>
		/// One shared delegate. Task.runTask receives the Task as its state argument.
		/// </summary>
		private static WaitCallback mtaWaitCallBack = new WaitCallback(Task.runTask);
		/// <summary>
		/// This method makes a method call on a MTA object in a MTA thread.
		/// because it runs in a COM MTA apartment. 
		/// </summary>
		/// <param name="target">The target object.</param>
		/// <param name="methodInfo">The Reflection MethodInfo for the method call.</param>
		/// <param name="parameters">The parameter list for the method call.</param>
		/// <returns>The returned result.</returns>
		/// <remarks> 
		/// <h2>Remarks</h2>
		/// <para>
		/// This method determines if the the active thread of control is a MTA 
		/// thread. If not, a MTA thread is created and the method call executed
		/// on the created MTA thread.
		/// </para><para>
		/// This method does not require that <paramref name="target"/> is a MTA 
		/// object.  
		/// </para>
		/// </remarks>
		public static object PerformCall(object target, MethodInfo methodInfo, object[] parameters)
		{
			PerformCallTask theTask = new PerformCallTask();
			theTask.target = target;
			theTask.methodInfo = methodInfo;
			theTask.parameters = parameters;
			PerformTask(theTask);
			// A failure is logged and rethrown wrapped in FailException. On success the result
			// from Invoke is returned, which is null for a void method.
			if (theTask.exception != null)
			{
				if (LogEvent.unknown.isOn)
				{
					Log.LogInfoAlways(LogEvent.unknown, "PerformCallTask failed", theTask.exception);
				}
				throw new FailException("PerformCallTask failed", theTask.exception);
			}
			return theTask.result;
		}

		/// <summary>
		/// This method runs a task in a COM MTA thread.
		/// </summary>
		/// <param name="task">Task will be executed in a MTA thread</param>
		public static void PerformTask(Task task) 
		{
			// The call is always handed to a pool thread, even when the caller is already MTA.
			// Unsafe queuing does not carry the caller's execution context over.
			ThreadPool.UnsafeQueueUserWorkItem(mtaWaitCallBack, task);
			
			// Must not return before Run has finished, because PerformCall reads result and
			// exception right after.
			task.STASafeWait();

		}
	}
}
