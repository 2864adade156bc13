using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Helper class for implementing deadlock detection for threads in the Host.
	/// </summary>
	public static class DeadlockDetector
	{
		// Synchonisation object for all calls (per appdomain).
		private static object lockObject = new object();
		/// <summary>
		/// Created once by StartDetectThread and never reset, so the loop in Detect runs for the
		/// life of the appdomain.
		/// </summary>
		private static Thread detectThread = null;
		/// <summary>
		/// Keyed by ManagedThreadId. Only threads that called RegisterMessageLoopThread have an
		/// entry here.
		/// </summary>
		private static Dictionary<Int32, MessageLoopTimer> messageLoopTimers = new Dictionary<Int32, MessageLoopTimer>();
		/// <summary>
		/// Weak references, so registration alone does not keep a Thread object alive. Entries
		/// whose target is gone are purged by Detect.
		/// </summary>
		private static Dictionary<Int32, WeakReference> registeredThreads = new Dictionary<Int32, WeakReference>(67);
		/// <summary>
		/// The timer ticks every second on the GUI thread, while Detect advances currentTimeStamp
		/// every five seconds. With MaxTimesIdle of 4, a loop that has not ticked for 4 rounds,
		/// about 20 seconds, is reported.
		/// </summary>
		const Int32 TickInterval = 1000;
		const Int32 DetectInterval = 5000;
		const Int32 MaxTimesIdle = 4;
		/// <summary>
		/// Only the detect thread writes this. Timer ticks read it to stamp their thread as alive
		/// in the current round.
		/// </summary>
		static Int32 currentTimeStamp = 0;
		/// <summary>
		/// A timer created before its message loop runs is given 20 extra rounds. With MaxTimesIdle
		/// of 4 it can be reported only after 24 rounds, about 120 seconds.
		/// </summary>
		const Int32 MaxTimesIdleInitial = 20;

		/// <summary>
		/// Both flags are read from configuration only once, when the detect thread is started.
		/// </summary>
		static Boolean disableDeadlockDetectionDuringDebugging = false;
		static Boolean disableDeadlockDetection = false;


		/// <summary>
		/// Performs all necessary work to detect deadlocks in the current GUI thread.
		/// This call has to be invoked as early as possible in the GUI thread.
		/// </summary>
		public static void RegisterMessageLoopThread()
		{
			Thread theMessageLoopThread = System.Threading.Thread.CurrentThread;
			// Make sure the thread is registered.
			RegisterThread(theMessageLoopThread);

			MessageLoopTimer messageLoopTimer = null;

			// Make sure any thread is only registered ones.
			lock (lockObject)
			{
				// A second call on the same thread keeps the first timer and starts no other.
				if (!messageLoopTimers.ContainsKey(theMessageLoopThread.ManagedThreadId))
				{
					// The timer is created on the calling GUI thread. A Forms timer ticks through
					// that thread's message loop, so a hung loop stops the ticks.
					messageLoopTimer = new MessageLoopTimer();
					messageLoopTimers.Add(theMessageLoopThread.ManagedThreadId, messageLoopTimer);
					// Start the timer after it has been registered.
					messageLoopTimer.Start();
				}
			}
		}

		/// <summary>
		/// Registers a thread for detection of a deadlock. A GUI thread has to have a message loop.
		/// This call detects dead threads as well.
		/// </summary>
		/// <param name="thread">The thread to register for deadlock detection.</param>
		public static void RegisterThread(Thread thread)
		{
			// Start the detection thread in case it is not running.
			StartDetectThread();

			// Make sure any thread is only registered ones for deadlock detection.
			lock (lockObject)
			{
				// A duplicate registration is ignored and the first WeakReference stays.
				if (!registeredThreads.ContainsKey(thread.ManagedThreadId))
				{
					registeredThreads.Add(thread.ManagedThreadId, new WeakReference(thread));
				}
			}

		}

		/// <summary>
		/// Unregisters a thread for deadlock detection.
		/// </summary>
		/// <param name="thread">The thread to unregister.</param>
		public static void UnregisterThread(System.Threading.Thread thread)
		{
			UnregisterThread(thread.ManagedThreadId);
		}

		/// <summary>
		/// Unregister a thread.
		/// </summary>
		/// <param name="managedThreadId">Managed thread ID to unregister.</param>
		private static void UnregisterThread(Int32 managedThreadId)
		{
			// Removing an unknown id does nothing, so this may be called more than once for the
			// same thread.
			lock (lockObject)
			{
				if (registeredThreads.ContainsKey(managedThreadId))
				{
					registeredThreads.Remove(managedThreadId);
				}
			}

			MessageLoopTimer msgLoopTimer = null;
			// Unregister the related message loop timer.
			lock (lockObject)
			{
				if (messageLoopTimers.TryGetValue(managedThreadId, out msgLoopTimer))
				{
					messageLoopTimers.Remove(managedThreadId);
					if (msgLoopTimer != null)
					{
						msgLoopTimer.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Unregisters a GUI thread for deadlock detection.
		/// </summary>
		public static void UnregisterMessageLoopThread()
		{
			UnregisterThread(System.Threading.Thread.CurrentThread);
		}

		/// <summary>
		/// Starts the thread to detect a deadlock.
		/// </summary>
		private static void StartDetectThread()
		{
			lock (lockObject)
			{
				// The check is made under the lock, so concurrent first registrations start only
				// one detect thread.
				if (detectThread == null)
				{
					disableDeadlockDetectionDuringDebugging =
						Wall.RootGetBoolean("DisableDeadlockDetectionDuringDebugging", disableDeadlockDetectionDuringDebugging);
					disableDeadlockDetection =
						Wall.RootGetBoolean("DisableDeadlockDetection", disableDeadlockDetection);
					
					detectThread = new Thread(new ThreadStart(Detect));
					detectThread.Name = "DeadlockDetector";
					// Background, so the endless detect loop does not keep the process alive.
					detectThread.IsBackground = true;
					detectThread.Start();
				}
			}
		}

		/// <summary>
		/// Detection deadlocks runs in a thread which goes up and down, unspecified.
		/// </summary>
		private static void Detect()
		{
			List<Thread> idleThreads = new List<Thread>();

			Dictionary<Int32, WeakReference> registeredThreadsCopy = new Dictionary<Int32, WeakReference>();
			do
			{
				// A timer that ticks during the sleep below stamps itself with this round, which
				// gives a responsive thread a delta of 0.
				++currentTimeStamp;
				idleThreads.Clear();
				registeredThreadsCopy.Clear();
				Thread.Sleep(DetectInterval);

				lock (lockObject)
				{
					// Snapshot taken so the purge loop can call UnregisterThread, which removes
					// from registeredThreads, without changing the collection being enumerated. It
					// is also used for stack traces after the lock is released.
					registeredThreadsCopy = new Dictionary<Int32, WeakReference>(registeredThreads);
					// Cleanup not existing threads.
					foreach (KeyValuePair<Int32, WeakReference> item in registeredThreadsCopy)
					{
						Thread thread = null;

						try
						{
							// An unreadable or collected target is treated as a dead thread and
							// unregistered.
							thread = (Thread)(item.Value.Target);
						}
						catch (InvalidOperationException)
						{
							thread = null;
						}

						if (thread == null)
						{
							// UnregisterThread takes lockObject again. Monitor allows this because
							// the lock is already held by this thread.
							UnregisterThread(item.Key);
						}
						else if ((thread.ThreadState & System.Threading.ThreadState.Stopped) != 0)
						{
							// Unregistering a stopped thread also stops and drops its message loop
							// timer.
							UnregisterThread(thread);
						}
					}

					// Detect idle.
					foreach (KeyValuePair<Int32, MessageLoopTimer> messageLoopTimerItem in messageLoopTimers)
					{
						Thread messageLoopThread = null;
						WeakReference weakMessageLoopThread = null;
						// A timer whose thread entry has already been purged is skipped.
						registeredThreads.TryGetValue(messageLoopTimerItem.Key, out weakMessageLoopThread);
						if (weakMessageLoopThread != null)
						{
							try
							{
								messageLoopThread = (Thread)(weakMessageLoopThread.Target);
							}
							catch (InvalidOperationException)
							{
							}



							if (messageLoopThread != null && messageLoopThread.IsAlive)
							{
								MessageLoopTimer msgLoopTimer = messageLoopTimerItem.Value;
								Int32 deltaCounter = currentTimeStamp - msgLoopTimer.AliveTimeStamp;
								// MarkedAsIdle stops a hung thread from being reported every
								// round. The next tick clears it, so a thread that recovers and
								// hangs again is reported again.
								if (deltaCounter >= MaxTimesIdle && !msgLoopTimer.MarkedAsIdle)
								{
									idleThreads.Add(messageLoopThread);
									msgLoopTimer.MarkedAsIdle = true;
								}
							}
						}


					}
				}


				// Reporting runs outside lockObject, so registration calls are not blocked while
				// stack traces are gathered.
				if (idleThreads.Count > 0)
				{
					// Check if detection is disable and if a debugger is attached.
					if (!(disableDeadlockDetection || (disableDeadlockDetectionDuringDebugging && Debugger.IsAttached)))
					{
						// Only the first idle thread's trace goes into the short message. The full
						// list goes into the second text.
						StringBuilder stackTraceFirstThread = new StringBuilder();
						stackTraceFirstThread.AppendLine("Potential deadlock detected, showing first stack trace.");
						stackTraceFirstThread.AppendLine("See logging for track traces of other threads.");
						AddStackTrace(idleThreads[0], stackTraceFirstThread);
						StringBuilder stackTracesAllThreads = new StringBuilder();
						stackTracesAllThreads.AppendLine("Additional info for detected potential deadlock.");
						stackTracesAllThreads.AppendLine("Overview of all idle threads.");
						stackTracesAllThreads.AppendLine(
							string.Format("Those threads have had no message loop for more than {0} seconds.", MaxTimesIdleInitial));
						// Append additional info for each idle thread.
						foreach (Thread idleThread in idleThreads)
						{
							 stackTracesAllThreads.AppendLine(
								string.Format("Thread {0} with ID {1}, ThreadState {2} is not responding.",
								idleThread.Name, idleThread.ManagedThreadId, idleThread.ThreadState));
						}
						stackTracesAllThreads.AppendLine("Overview of all registered running threads.");
						stackTracesAllThreads.AppendLine("Note that those threads are suspended temporarily.");
						// Append stacktraces for all threads.
						foreach (KeyValuePair<Int32, WeakReference> item in registeredThreadsCopy)
						{
							Thread thread = null;

							try
							{
								thread = (Thread)(item.Value.Target);
							}
							catch (InvalidOperationException)
							{
								thread = null;
							}

							if (thread != null)
							{
								if (thread.IsAlive)
								{
									AddStackTrace(thread, stackTracesAllThreads);
								}
								else
								{
									stackTracesAllThreads.AppendLine(
									string.Format("Thread {0} with ID {1}, ThreadState {2} is not running.",
									thread.Name, thread.ManagedThreadId, thread.ThreadState));
								}
							}
						}

						// CHECK FOR BOOT SCRIPT
						if (SystemConstants.BackDoors)
						{
							// It may happen that the DeadLockDetected.cmd is not found in the installation folder(since dev's and qa's were
							// depending on this file copying, when typing make or make -f Mtpc_Build.mak)
							// So this check is added so that, Dev's who use the NativeConfiguration.InstallDir will also be facilitated 
							
							String bootName = System.IO.Path.Combine(NativeConfiguration.InstallDir, "DeadLockDetected.cmd");
							// The script gets two arguments: the process id, then the process
							// name.
							String bootArgs = Process.GetCurrentProcess().Id.ToString() + " " + Process.GetCurrentProcess().ProcessName;
							// The install folder is tried first, then MipTempPath. If neither has
							// the script, nothing is started.
							if (File.Exists(bootName))
							{
								Process.Start(bootName, bootArgs);
							}
							else 
							{
								// now if the file does not exist
								bootName = System.IO.Path.Combine(NativeConfiguration.MipTempPath, "DeadLockDetected.cmd");  
								if (File.Exists(bootName))
									Process.Start(bootName, bootArgs);    
								
								// If this does not exist, it will not start any process

							}
						}
						
						// Show the info as unhandled exception for now.
						UnHandledExceptionUtil.ShowMessageInTestMode(LogEvent.deadlock, stackTraceFirstThread.ToString(), stackTracesAllThreads.ToString());
					}
				}


			} while (true);
		}

		/// <summary>
		/// Add a stack trace of the given thread to the given buffer.
		/// </summary>
		/// <param name="thread">Thread to add stacktrace for.</param>
		/// <param name="buffer">Contains the stacktrace after execution.</param>
		private static void AddStackTrace(Thread thread, StringBuilder buffer)
		{
			ExceptionHelper.GetStackTraceFromThread(ref buffer, null, thread);
			// Let's make the output more clean..
			buffer.AppendLine();
		}

	
		/// <summary>
		/// Helper class for timer for message loop.
		/// </summary>
		class MessageLoopTimer : IDisposable
		{
			// Private fields.
			private System.Windows.Forms.Timer timer;
			private Int32 aliveTimeStamp;
			private Boolean markedAsIdle;

			public MessageLoopTimer()
			{
				// The thread counts as alive in the current round, so it cannot be idle until
				// MaxTimesIdle rounds pass without a tick.
				aliveTimeStamp = currentTimeStamp;
				if (!Application.MessageLoop)
				{
					// Create a longer MessageLoopTimer not message loop is not running yet.
					aliveTimeStamp += MaxTimesIdleInitial;
				}
			}

			/// <summary>
			/// Alive time stamp for MessageLoopTimer.
			/// </summary>
			public Int32 AliveTimeStamp
			{
				get
				{
					return aliveTimeStamp;
				}
			}

			/// <summary>
			/// If true the thread, the timer is part of is detected as idle.
			/// </summary>
			public Boolean MarkedAsIdle
			{
				get
				{
					return markedAsIdle;
				}
				set
				{
					markedAsIdle = value;
				}
			}

			/// <summary>
			/// Starts the MessageLoopTimer.
			/// </summary>
			public void Start()
			{
				if (timer == null)
				{
					timer = new System.Windows.Forms.Timer();
					timer.Interval = DeadlockDetector.TickInterval;
					timer.Tick += new EventHandler(this.OnTimerTick);
					timer.Start();
				}
			}

			// Stops the MessageLoopTimer.
			public void Stop()
			{
				if (timer != null)
				{
					timer.Stop();
					timer.Tick -= new EventHandler(this.OnTimerTick);
					timer.Dispose();
					timer = null;
				}
			}

			/// <summary>
			/// Called when the tick event is raised.
			/// </summary>
			/// <param name="sender">Will be the timer, but isn't used in this implementation</param>
			/// <param name="e">Event argument, but isn't used in this implementation</param>
			private void OnTimerTick(object sender, EventArgs e)
			{
				// Each tick marks the thread alive for the current round and clears the idle mark,
				// so a later hang can be reported again.
				aliveTimeStamp = currentTimeStamp;
				markedAsIdle = false;
			}

			public void Dispose()
			{
				Stop();
			}
		}

	}

	
}
