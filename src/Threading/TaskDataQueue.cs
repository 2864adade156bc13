using System;
using System.Collections;
using System.Threading;

using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{

	// -----------------------------------------------------------------------
	// TaskDataQueue
	// -----------------------------------------------------------------------
	/// <summary>
	/// This class is a thread-safe FIFO queue for TaskData.
	/// </summary>
	/// <remarks>
	/// <h2><b>Thread Safety</b></h2>
	/// <para> TaskDataQueue is thread-safe </para>
	/// <par><h2>Notes on Broadcast</h2>
	/// <para> This class broadcasts events, but only after it has 
	/// exited its critical section.  This way, a tight loop 
	/// between the broadcast thread and handler thread will 
	/// not monopolize <b>this</b>. </para>
	/// </par>
	/// <h2>Rogue Waits</h2>
	/// "Rogue waits" are just fine using this class.  They waits 
	/// until a task data item can be put onto the queue, or 
	/// are awakened by ThreadEvents.QueueInvalid and return 
	/// null if the queue has been shut down.  Both the model 
	/// of the thread pool and the work queue allow waits 
	/// inside the queue.
	/// </remarks>
	public class TaskDataQueue : ITaskDataQueue
	{
		// Private data
		// ------------
		/// <summary>
		/// The queue.
		/// </summary>
		protected internal ArrayList taskDataQueue;

		/// <summary>
		/// If <see langword="true"/>, the queue has been closed.
		/// </summary>
		private bool closed;

		/// <summary>
		/// Removes and returns some task data from the queue.  For
		/// TaskDataQueue, the next task data item is returned.  For
		/// other queue types a task data item is selected
		///  (and possibly combined) in some manner.
		/// </summary>
		/// <value>
		/// The <see cref="ITaskData"/> next queued,  or <see langword="null"/> 
		/// if the queue has been closed.
		/// </value>
		/// <remarks>
		/// If any items are available on the queue, one item is
		/// immediately returned.  Otherwise, this call blocks until one
		/// task data item can be placed on the queue or until the queue
		/// is closed.
		/// </remarks>
		public virtual ITaskData NextQueuedTaskData
		{
			get
			{
				// All state is guarded by the monitor of this, which serves both consumers and
				// producers waiting for room.
				lock( this )
				{
					if( closed )
					{
						return null;
					}

					ITaskData taskData;
					// This is a loop because PulseAll wakes every waiter, and another consumer may
					// take the item first.
					while( taskDataQueue.Count == 0 )
					{
						System.Threading.Monitor.Wait(this);

						// Close pulses all waiters, so closed is checked after every wake and
						// makes this return null.
						if( closed )
						{
							return null;
						}
					}

					// The list is also reachable by derived and same-assembly code, which may lock
					// SyncRoot.
					lock( taskDataQueue.SyncRoot )
					{
						taskData = (ITaskData) taskDataQueue[0];
						taskDataQueue.RemoveAt(0);
					}

					// Wakes producers blocked on a size limit, as in BoundedTaskDataQueue or
					// WaitUntilSizeDropsBelow.
					System.Threading.Monitor.PulseAll(this); // Notify a thread that the queue is changed and some room is available.

					return taskData;
				}
			}
		}

		/// <summary>
		/// Constructs a TaskDataQueue.
		/// </summary>
		public TaskDataQueue()
		{
			taskDataQueue = new ArrayList(10);
			closed = false;
		}

		/// <summary>
		/// Queues <paramref name="taskData"/>.
		/// </summary>
		/// <param name="taskData">
		/// The <see cref="ITaskData"/> to be queued.
		/// </param>
		public virtual void QueueTaskData( ITaskData taskData)
		{
			lock( this )
			{
				// A null item, or any item after Close, is dropped without notice.
				if( closed || taskData == null)
				{
					return;
				}

				// Contains uses Equals, so an item equal to one still queued is dropped. It can be
				// queued again after it has been taken.
				if( !taskDataQueue.Contains(taskData) )
				{
					taskDataQueue.Add(taskData);
					System.Threading.Monitor.PulseAll(this); // Notify a thread that the queue is changed and a new item is added.
				}
			}
		}

		/// <summary>
		/// Cancels the currently queued tasks.
		/// </summary>
		public virtual void CancelAll()
		{
			lock(this)
			{
				if ( closed)
				{
					return;
				}

				lock( taskDataQueue.SyncRoot) 
				{
					for (int index = 0; index<taskDataQueue.Count; index++)
					{
						ITaskData taskData = (ITaskData) taskDataQueue[index];
						if (taskData != null)
						{
							// Only the flag is set. The items stay queued and are still handed
							// out.
							taskData.Cancelled = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the size of the queue.
		/// </summary>
		public virtual int Size()
		{
			int nelements;
			lock(this)
			{
				nelements = taskDataQueue.Count;
			}
			return nelements;
		}

		/// <summary>
		/// If <paramref name="limit"/> is not <see langword="null"/>, block
		/// until the size of the queue is less than <paramref name="limit"/>
		/// or the queue is closed.  If the queue is closed,  return 
		/// immediately.
		/// </summary>
		/// <param name="limit">
		/// The size limit to be used.  If this value is <see langword="0"/>, 
		/// this call returns immediately, regardless of the size of the
		/// queue.
		/// </param>
		public virtual void WaitUntilSizeDropsBelow(int limit)
		{
			lock(this)
			{
				if( closed )
				{
					return;
				}

				// A limit of zero or less returns at once, because Count can never drop below it.
				if( limit > 0 )
				{
					while( limit <= taskDataQueue.Count )
					{
						Monitor.Wait(this);  // When a thread is taken a TaskData from the queue, the waiting 
						// threads will be notified (using Monitor.PulseAll()).
						if( closed )
						{
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Closes the queue and marks all outstanding task data
		/// as cancelled.
		/// </summary>
		public virtual void Close()
		{
			lock( this )
			{
				if (closed)
				{
					// A repeated Close only wakes the waiters again.
					Monitor.PulseAll(this);
					return;
				}

				lock(taskDataQueue.SyncRoot)
				{
					// Set before the pulse below, so every woken waiter sees the queue as closed.
					closed = true;
					for (int index=0; index< taskDataQueue.Count; index++)
					{
						ITaskData taskData = (ITaskData) taskDataQueue[index];
						if (taskData != null)
						{
							taskData.Cancelled = true;
						}
					}
					// Removed items have already been marked cancelled for anyone still holding
					// them.
					taskDataQueue.Clear();
				}
				Monitor.PulseAll(this);
			}
		}
	}
}
