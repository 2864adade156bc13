using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Summary description for TaskThread.
	/// </summary>
	public class TaskThread
	{
		private const string taskThreadName = "TaskThread-";
		/// <summary>
		/// Shared by all instances and raised under the type lock, so every thread gets a unique
		/// name such as TaskThread-0, TaskThread-1.
		/// </summary>
		private static int taskThreadSeqNr;

		private ITask task;
		private ITaskScheduable taskScheduler;
		private bool stopRequestedRenamedField;
		private Thread internalThread;
		
		/// <summary>
		/// Creates a thread that performs the task on scheduled task datas.
		/// </summary>
		/// <param name="aTask">task to perform</param>
		/// <param name="scheduler">scheduler that supplies the task datas</param>
		public TaskThread(ITask aTask, ITaskScheduable scheduler)
		{
			task = aTask;
			taskScheduler = scheduler;
			internalThread = ThreadUtil.CreateThread(new ThreadStart(Run));
			lock(typeof(TaskThread))
			{
				internalThread.Name = taskThreadName + taskThreadSeqNr++;
			}
		}

		/// <summary>
		/// Requests the thread to stop.
		/// </summary>
		public virtual void StopRequested()
		{
			lock(this)
			{
				stopRequestedRenamedField = true;
				// The interrupt wakes the thread if it is blocked waiting for task data, so it
				// sees the flag without any further input.
				internalThread.Interrupt();
			}
		}

		/// <summary>
		/// Run
		/// </summary>
		public void Run()
		{
			PlatformUtil.AssignToFirstProcessor();

			if(LogEvent.start.isOn)
			{
				Log.LogInfo(LogEvent.start, ToString());
			}

			while ( !stopRequestedRenamedField)
			{
				ITaskData current = null;
				try
				{
					current = taskScheduler.GetScheduledTaskData();
					// Cancelled task datas are skipped but are still registered as completed in
					// finally.
					if (current != null && !current.Cancelled)
					{
						bool ok = task.Perform(current);
						if (!ok)
						{
							// A failed Perform cancels task datas along the whole chain, not only
							// this one.
							taskScheduler.CancelAll();
						}
					}
				}
				catch (ThreadInterruptedException)
				{
					// Stops waiting, goto next iteration.
				}
				finally
				{
					// Runs even when Perform throws, so the task data never stays in the
					// in-process list; exceptions other than an interrupt then end this thread.
					if (current != null)
					{
						taskScheduler.RegistrateTaskDataCompleted(current);
					}
				}
			}

			// Mono (unlike .NET) raises an interrupt still pending when the thread ends, which ends the process:
			// the lock waits for StopRequested to have sent its interrupt, the sleep takes it.
			try
			{
				lock(this)
				{
					Thread.Sleep(0);
				}
			}
			catch (ThreadInterruptedException)
			{
			}

			if(LogEvent.stop.isOn)
			{
				Log.LogInfo(LogEvent.stop, ToString());
			}
		}

		/// <summary>
		/// Description
		/// </summary>
		public void Start()
		{
			ThreadUtil.StartThread(internalThread);
		}

		/// <summary>
		/// The underlying thread.
		/// </summary>
		public Thread InternalThread
		{
			get
			{
				return internalThread;
			}
		}
	}
}
