using System;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{

	/// <summary>Utility class for threads.</summary>
	public class ThreadUtil
	{
		/// <summary>Creates a thread to run the specified method with mandatory apartmentstate</summary>
		/// <param name="threadStart">The ThreadStart delegate to invoke on the thread</param>
		/// <param name="state">the <see cref="System.Threading.ApartmentState"/> of new thread</param>
		/// <returns>The created thread</returns>
		public static Thread CreateThread(ThreadStart threadStart, ApartmentState state)
		{
			// The wrapper runs the delegate, so an exception escaping it is logged instead of
			// ending the thread unhandled.
			ThreadStartWrapper threadWrapper = new ThreadStartWrapper(threadStart);
			Thread thread = new Thread(threadWrapper.ThreadStartMethod);
			threadWrapper.TheThread = thread;

			// The result is not checked. If the state cannot be applied, the thread keeps its
			// default apartment.
			thread.TrySetApartmentState(state);

			// The IsOn check avoids building thread.ToString() when this event is off.
			if(LogEvent.create.IsOn)
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.create, thread.ToString());

			// Registered at creation, before start. Pool work registers on the worker thread
			// instead.
			DeadlockDetector.RegisterThread(thread);
			return thread;
		}
		
		/// <summary>Creates a thread to run the specified method with mandatory apartment state</summary>
		/// <param name="threadStart">The ParameterizedThreadStart delegate to invoke on the thread</param>
		/// <param name="state">the <see cref="System.Threading.ApartmentState"/> of new thread</param>
		/// <returns>The created thread</returns>
		public static Thread CreateThread(ParameterizedThreadStart threadStart, ApartmentState state)
		{
			ThreadStartWrapper threadWrapper = new ThreadStartWrapper(threadStart);
			Thread thread = new Thread(threadWrapper.ThreadStartWithParam);
			threadWrapper.TheThread = thread;

			thread.TrySetApartmentState(state);

			if(LogEvent.create.IsOn)
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.create, thread.ToString());
			
			DeadlockDetector.RegisterThread(thread);
			return thread;
		}

		/// <summary>Creates a thread to run the specified method, with MTA apartment state</summary>
		/// <param name="threadStart">The ThreadStart delegate to invoke on the thread</param>
		/// <returns>The created thread</returns>
		public static Thread CreateThread(ThreadStart threadStart)
		{
			// Callers that give no apartment state get MTA.
			return CreateThread(threadStart, ApartmentState.MTA);
		}
		
		/// <summary>Creates a thread to run the specified method, with MTA apartment state</summary>
		/// <param name="threadStart">The ParameterizedThreadStart delegate to invoke on the thread</param>
		/// <returns>The created thread</returns>
		public static Thread CreateThread(ParameterizedThreadStart threadStart)
		{
			return CreateThread(threadStart, ApartmentState.MTA);
		}
		
		/// <summary>Starts thread.</summary>
		/// <param name="theThread">The Thread object to start.</param>
		/// <returns>true if thread was successfully started, false otherwise</returns>
		public static bool StartThread(Thread theThread)
		{
			if(LogEvent.start.IsOn)
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.start, theThread.ToString());

			lock (theThread)
			{
				theThread.Start();
			}

			// Always returns true. A Start failure, such as starting the same thread twice, throws
			// instead.
			return true;
		}

		/// <summary>Executes the waitcallback in one of the threads of the Threadpool</summary>
		/// <param name="waitCallback">The waitcallback redefining the job in the delegate</param>
		/// <returns>true if threadpoolthread was available or if 	waitcallback was enqueued</returns>
		public static bool StartInThreadPool(WaitCallback waitCallback)
		{
			if(LogEvent.startInThreadpool.IsOn)
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.startInThreadpool, waitCallback.ToString());

			// The callback and its state are bundled so QueueUserOnThreadPool can register the
			// pool thread around the call. This method always returns true.
			ThreadPool.QueueUserWorkItem(new WaitCallback(QueueUserOnThreadPool), new DataForThreadPoolThread{Callback = waitCallback, State = null});
			
			return true;
		}

		/// <summary>Executes the waitcallback in one of the threads of the Threadpool</summary>
		/// <param name="waitCallback">The waitcallback redefining the job in the delegate</param>
		/// <param name="state">passed as parameter to the delegate</param>
		/// <returns>true if threadpoolthread was available or if 	waitcallback was enqueued</returns>
		public static bool StartInThreadPool(WaitCallback waitCallback, Object state)
		{
			if(LogEvent.startInThreadpool.IsOn)
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.startInThreadpool, waitCallback.ToString());

			ThreadPool.QueueUserWorkItem(new WaitCallback(QueueUserOnThreadPool), new DataForThreadPoolThread{Callback = waitCallback, State = state});
			
			return true;
		}


		/// <summary>
		/// Runs on a pool thread. It registers the thread for the duration of the callback, logs
		/// any exception so none escapes onto the pool thread, then unregisters.
		/// </summary>
		private static void QueueUserOnThreadPool(Object state)
		{
			DeadlockDetector.RegisterThread(Thread.CurrentThread);
			try
			{
				DataForThreadPoolThread threadData = (DataForThreadPoolThread) state;
				// invoke the actual job after registering thread
				threadData.Callback.Invoke(threadData.State);
			}
			catch(Exception e)
			{
				// Logging is forced for this one warning and the previous flag is restored
				// afterwards.
				var forceExceptionLog = ExceptionHelper.ForceExceptionLogging;
				ExceptionHelper.ForceExceptionLogging = true;
				Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning( LogEvent.unknown, "ThreadPool thread terminated with exception", e );
				ExceptionHelper.ForceExceptionLogging = forceExceptionLog;
			}
			
			// Reached after a normal return and after a logged exception, because the catch covers
			// Exception.
			DeadlockDetector.UnregisterThread(Thread.CurrentThread);
		}
		
		private class DataForThreadPoolThread
		{
			/// <summary>The Callback to execute</summary>
			public WaitCallback Callback {get; set;}
			/// <summary>The State object to supply to the Callback</summary>
			public object State { get; set; }
		}


		/// <summary>
		/// Holds exactly one of the two delegates. The constructor used decides which entry method
		/// may be passed to Thread.
		/// </summary>
		private class ThreadStartWrapper
		{
			private ThreadStart threadStart = null;
			private ParameterizedThreadStart paramThreadStart = null;

			public ThreadStartWrapper(ThreadStart threadStart)
			{
				this.threadStart = threadStart;
			}

			public ThreadStartWrapper(ParameterizedThreadStart paramThreadStart)
			{
				this.paramThreadStart = paramThreadStart;
			}

			public Thread TheThread
			{
				set
				{
				}
			}

			public void ThreadStartMethod()
			{
				try
				{
					threadStart();
				}
				catch(ThreadAbortException tae)
				{
					// ResetAbort stops ThreadAbortException from being rethrown at the end of the
					// catch, so the thread ends normally after logging.
					Thread.ResetAbort();
					var forceExceptionLog = ExceptionHelper.ForceExceptionLogging;
					ExceptionHelper.ForceExceptionLogging = true;
					Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.unknown, "Thread terminated with ThreadAbortException", tae);
					ExceptionHelper.ForceExceptionLogging = forceExceptionLog;
				}
				catch(Exception e)
				{
					var forceExceptionLog = ExceptionHelper.ForceExceptionLogging;
					ExceptionHelper.ForceExceptionLogging = true;
					Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.unknown, "Thread terminated with exception", e);
					ExceptionHelper.ForceExceptionLogging = forceExceptionLog;
				}
			}

			public void ThreadStartWithParam(Object obj)
			{
				try
				{
					paramThreadStart(obj);
				}
				catch(ThreadAbortException tae)
				{
					Thread.ResetAbort();
					var forceExceptionLog = ExceptionHelper.ForceExceptionLogging;
					ExceptionHelper.ForceExceptionLogging = true;
					Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.unknown, "Parameterized Thread terminated with ThreadAbortException", tae);
					ExceptionHelper.ForceExceptionLogging = forceExceptionLog;
				}
				catch(Exception e)
				{
					var forceExceptionLog = ExceptionHelper.ForceExceptionLogging;
					ExceptionHelper.ForceExceptionLogging = true;
					Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.unknown, "Parameterized Thread terminated with exception", e);
					ExceptionHelper.ForceExceptionLogging = forceExceptionLog;
				}
			}
		}
	}
}
