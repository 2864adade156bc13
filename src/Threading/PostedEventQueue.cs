/*
 * Holds one process-wide queue of PostedEvent values and a fixed set of background dispatcher
 * threads that drain it. PostEvent enqueues under the queue's own monitor. Each dispatcher blocks
 * in GetNextEvent until an item exists, then calls Send outside the lock, so a slow subscriber
 * delays later events but never blocks posters. The queue and its threads are created on first use
 * of the type.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Queue of posted events, dispatched by a background thread.
	/// </summary>
	public sealed class PostedEventQueue:Queue
	{
		private const int maxEventQueueReaders = 1;
		private static PostedEventQueue eventQueue;

		/// <summary>
		/// Static Constructor
		/// </summary>
		static PostedEventQueue()
		{
			if(eventQueue == null)
			{
				eventQueue = new PostedEventQueue();
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		private PostedEventQueue()
		{
			// With maxEventQueueReaders at 1, this starts the single thread EventThread-1, so
			// events are sent in posting order.
			for(int i = 1; i <= maxEventQueueReaders; i++)
			{
				EventDispatcher dispatcher= new EventDispatcher("EventThread-" + i, this);
				dispatcher.Start();
			}

		}

		/// <summary>
		/// Eventqueue
		/// </summary>
		public static PostedEventQueue EventQueue
		{
			get { return eventQueue; }
		}

		/// <summary>
		/// PostEvent
		/// </summary>
		/// <param name="theEvent">event to queue</param>
		public void PostEvent(PostedEvent theEvent)
		{
			if(LogEvent.internalEvent.isOn)
				LogMessage("PostEvent(" + theEvent + ")");

			lock(this)
			{
				// Readers wait only while Count is 0, so a pulse is needed only when this enqueue
				// turns an empty queue into a non-empty one.
				bool signal = (Count == 0);
				Enqueue(theEvent);
				if(signal) Monitor.PulseAll(this);
			}
		}

		internal PostedEvent GetNextEvent()
		{
			PostedEvent nextEvent;
			lock(this)
			{
				// The loop rechecks Count after every wake-up, because another reader may already
				// have taken the item.
				while(Count == 0)
				{
					Monitor.Wait(this);
				}
				nextEvent = (PostedEvent) Dequeue();
				if(LogEvent.internalEvent.isOn) // too expensive a call to make
					LogMessage("GetNextEvent() " + nextEvent);
				return nextEvent;
			}
		}

		private void LogMessage(string msg)
		{
			if(LogEvent.internalEvent.isOn)
			{
				StringBuilder sb = new StringBuilder("PostedEventQueue:");
				sb.Append(Count);
				sb.Append(":");
				sb.Append(msg);
				Log.LogInfo(LogEvent.internalEvent, sb.ToString());
			}
		}

		private sealed class EventDispatcher
		{
			private readonly Thread thread;
			private readonly PostedEventQueue eventQueue;

			internal EventDispatcher(string name, PostedEventQueue eventQueue)
			{
				thread = ThreadUtil.CreateThread(new ThreadStart(Run));
				this.thread.Name = name;
				this.thread.IsBackground = true;
				this.eventQueue = eventQueue;
			}

			internal void Start()
			{
				ThreadUtil.StartThread(this.thread);
			}

			public void Run()
			{
				// The loop ends only on a thread abort; any other exception from dequeuing or
				// sending is logged, and the thread moves on to the next event.
				while(true)
				{
					try
					{
						PostedEvent nextEvent = eventQueue.GetNextEvent();
						nextEvent.Send();
					}
					catch(ThreadAbortException e)
					{
						Log.LogInfo(LogEvent.internalEvent, "Thread is being aborted...", e);
						break;
					}
					catch(Exception e)
					{
						Log.LogNonRecoverableError(LogEvent.internalEvent, "Exception occurred during invocation of the delegates of event.", e);
					}
				}
			}

		}
	}
}
