using System;
using System.Threading;

using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	// -----------------------------------------------------------------------
	// BoundedTaskDataQueue
	// -----------------------------------------------------------------------
	/// <summary>
	/// The class encapsulates a TaskDataQueue of limited size.
	/// Those client threads are blocked when the queue is full.
	/// </summary>
	public class BoundedTaskDataQueue : TaskDataQueue
	{
		/// <remarks>
		/// <para><b>Thread Safety</b></para>
		/// <para>Thread safety is governed by the parent class. </para>
		/// </remarks>

		// Private data
		// ------------
		/// <summary>
		/// The maximum number of elements allowed on queue.
		/// </summary>
		private int maxNrOfElements;

		/// <summary>
		/// Constructs a TaskDataQueue.
		/// </summary>
		/// <param name="theMaxNrOfElements">This is the specified maximum number of
		/// task data.</param>
		public BoundedTaskDataQueue(int theMaxNrOfElements)
		{
			// Must be at least one: with zero or less the wait loop below never ends, because
			// Count is never negative.
			maxNrOfElements = theMaxNrOfElements;
		}

		/// <summary>
		/// Queues <paramref name="taskData"/>.
		/// </summary>
		/// <param name="taskData">
		/// The <see cref="ITaskData"/> to be queued.
		/// </param>
		/// <remarks>
		/// When the maximum number of elements are queued and being processed,
		/// this method call will wait 
		/// </remarks>
		public override void QueueTaskData( ITaskData taskData )
		{
			// Locks the same monitor as the base class, so Monitor.Wait releases it and lets
			// NextQueuedTaskData remove an item and pulse this waiter.
			lock( this )
			{
				// A duplicate returns at once without waiting, so re-queuing an item already on
				// the queue never blocks the caller.
				if( !taskDataQueue.Contains(taskData) )
				{
					// This is a loop because PulseAll wakes every waiter and another producer may
					// take the freed slot first. With a limit of 2 and 2 items queued, the caller
					// waits until a consumer removes one.
					while( maxNrOfElements <= taskDataQueue.Count)
					{
						// The problem here is these rogue waits is possible because 
						// a BoundedTaskDataQueue may contain more than one TaskData and
						// QueueAllowRepeats may be TRUE. For example, suppose the maximum number 
						// of elements of the queue is 1. Now TaskData(A) is add and runner A gets it. 
						// Before runner A finished the task data(A), TaskData(B) is queued. Now runner B
						// is blocked and keeps waiting until TaskData(A) is finished.  TaskData(A) is then
						// add in the queue, it'll be picked up by runner A.  This is the problem.  This case 
						// may happen but not often.  To endure the release of desktop in a timely manner is important.
						// Therefore, it does not break out of this loop in case the queue has been shut down.

						try
						{
							Monitor.Wait(this);  // When a thread is taken a TaskData from the queue, the waiting 
							// threads will be notified (using Monitor.PulseAll()).
						}
						catch( ThreadInterruptedException )
						{}
					}
					taskDataQueue.Add(taskData);
					// Wakes consumers blocked in NextQueuedTaskData. Other producers are woken too
					// and recheck the limit.
					System.Threading.Monitor.PulseAll(this); // Notify a thread that the queue is changed and a new item is added.
				}
			}
		}
	}
}
