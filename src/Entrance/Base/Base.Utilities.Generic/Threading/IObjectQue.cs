namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{

	using System;
	using System.Collections;
	using System.Threading;

	using Zentevik.EvvaVex.Public.Exceptions;

  #region IObjectQueue interface

  /// <summary>
  /// All state is guarded by lock(this), with waiters woken by PulseAll on this. queueFinished has
  /// its own lock so PopList can wait for stop or cancel outside lock(this).
  /// </summary>
  public class BoundedObjectQueue : Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading.IObjectQueue,
	Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading.ISuspendable,
	Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading.IStoppable

	{
		public virtual bool Stopped
		{
			get
			{
				bool returnValue;
				lock (this)
				{
					returnValue = stopped;
				}
				return returnValue;
			}
		}

		public virtual bool Cancelled
		{
			get
			{
				bool returnValue;
				lock (this)
				{
					returnValue = cancelled;
				}
				return returnValue;
			}
		}

		public virtual Exception CancelException
		{
			get
			{
				Exception returnValue;
				lock (this)
				{
					returnValue = cancelException;
				}
				return returnValue;
			}
		}

		/// <summary>
		/// Returns a copy, so callers may iterate it while the queue changes.
		/// </summary>
		public virtual ArrayList QueueSnapshot
		{
			get
			{
				ArrayList returnValue;
				lock (this)
				{
					ArrayList snapShot = new ArrayList();
					snapShot.AddRange(objectQueue);
					returnValue = snapShot;
				}
				return returnValue;
			}
		}

		private ArrayList objectQueue;

		private int maxNrOfElements;

		private bool suspended;

		private bool stopped;

		private bool cancelled;

		private Exception cancelException = null;

		private ArrayList queueFinished = new ArrayList();

		/// <summary> Constructor of Queue, instantiates a queue that holds at most
		/// the given number of elements.
		/// </summary>
		public BoundedObjectQueue(int newMaxNrOfElements)
		{
			objectQueue = new ArrayList();
			suspended = false;
		stopped = false;
			cancelled = false;
			maxNrOfElements = newMaxNrOfElements;
		}

		/// <summary> Pushes a synchronized element into the queue. If the queue has been suspended
		/// then push() will be blocked until the queue has been resumed.
		/// </summary>
		/// <param name="data">the element to be pushed into the queue.
		/// </param>
		public virtual void Push(object data)
		{
			lock (this)
			{
				// Blocks while the queue is full or suspended. Stop and cancel throw instead of
				// waiting, and cancel is checked first. An interrupt is swallowed and only
				// re-checks the condition.
				while (maxNrOfElements <= objectQueue.Count || suspended || stopped || cancelled)
				{
					if (cancelled)
					{
						throw new QueueCancelledException("queue cancelled");
					}
					if (stopped)
					{
						throw new QueueStoppedException("queue stopped");
					}
					try
					{
						System.Threading.Monitor.Wait(this);
					}
					catch (System.Threading.ThreadInterruptedException e)
					{
					}
				}

				objectQueue.Add(data);
				System.Threading.Monitor.PulseAll(this);			
			}
		}

		/// <summary>
		/// Adds in chunks as room frees up. With capacity 3 and five items, three go in at once and
		/// the rest wait for pops. Items added before a stop or cancel stay queued when the
		/// exception is thrown.
		/// </summary>
		public virtual void PushList(ArrayList objectList)
		{
			lock (this)
			{
				IEnumerator objectIterator = objectList.GetEnumerator();
				while (objectIterator.MoveNext())
				{
					int freeSpace = maxNrOfElements - objectQueue.Count;
					while (freeSpace <= 0 || suspended || stopped || cancelled)
					{
						if (cancelled)
						{
							throw new QueueCancelledException("queue cancelled");
						}
						if (stopped)
						{
							throw new QueueStoppedException("queue stopped");
						}
						try
						{
							System.Threading.Monitor.Wait(this);
						}
						catch (System.Threading.ThreadInterruptedException e)
						{
						}
						freeSpace = maxNrOfElements - objectQueue.Count;
					}
					if (freeSpace > 0)
					{
						objectQueue.Add(objectIterator.Current);
						freeSpace--;
						// Fills the remaining room without waiting again.
						while (freeSpace > 0 && objectIterator.MoveNext())
						{
							objectQueue.Add(objectIterator.Current);
							freeSpace--;
						}
					}
					System.Threading.Monitor.PulseAll(this);
				}
			}
		}

		/// <summary> Pops the next element from the queue. Pop() blocks if the queue is empty or if
		/// the queue is suspended.
		/// </summary>
		/// <returns> the next element on the queue.
		/// </returns>

		public virtual Object Pop()
		{
			Object returnValue = null;
			lock (this)
			{
				// A suspended queue blocks Pop even when elements are present. Cancel throws at
				// once, even with elements left.
				while (objectQueue.Count == 0 || suspended || cancelled)
				{
					if (cancelled)
					{
						throw new QueueCancelledException("queue cancelled");
					}
					// A stopped queue still drains: Pop throws only once it is empty.
					if (stopped && objectQueue.Count == 0)
					{
						throw new QueueStoppedException("queue stopped");
					}
					if (objectQueue.Count == 0 || suspended)
					{
						try
						{
							System.Threading.Monitor.Wait(this);
						}
						catch (System.Threading.ThreadInterruptedException e)
						{
						}
					}
				}
				Object element = objectQueue[0];
				objectQueue.RemoveAt(0);
				// Wakes pushers blocked on a full queue.
				System.Threading.Monitor.PulseAll(this);
				returnValue = element;
			}
			return returnValue;
		}

		/// <summary> Removes the contents of the queue and returns it in an ArrayList.
		/// Blocks until the queue has been stoped, cancelled or timeoutInMilliseconds has passed.
		/// </summary>
		/// <returns> a list with elements from the queue
		/// 
		/// </returns>
		public virtual ArrayList PopList(int timeoutInMilliseconds)
		{
			// Timeout 0 hands over the current contents at once, possibly an empty list. Otherwise
			// it waits for stop, cancel or the timeout, then takes whatever is there. The internal
			// list itself is returned and replaced, so the caller owns it.
			ArrayList returnValue = null;
			while (null == returnValue)
			{
				lock (this)
				{
					if (cancelled)
					{
						throw new QueueCancelledException("queue cancelled");
					}
					if (stopped && objectQueue.Count == 0)
					{
						throw new QueueStoppedException("queue stopped");
					}
					if (timeoutInMilliseconds == 0 || stopped)
					{
						returnValue = objectQueue;
						objectQueue = new ArrayList();
						System.Threading.Monitor.PulseAll(this);
					}
				}
				if (null == returnValue)
				{
					WaitQueueEndOfLife(timeoutInMilliseconds);
					timeoutInMilliseconds = 0;
				}
			}
			return returnValue;
		}

		/// <summary> Suspends the queue, i.e. push() and pop() will block as long as the queue is
		/// suspened
		/// </summary>
		public virtual void Suspend()
		{
			lock (this)
			{
				// Needs no pulse, because it only adds a blocking condition that waiters check
				// when they next wake.
				suspended = true;
			}
		}

		/// <summary> Resumes the queue i.e. removes any blocking meed pops() and pushes()</summary>
		public virtual void Resume()
		{
			lock (this)
			{
				suspended = false;
				System.Threading.Monitor.PulseAll(this);
			}
		}

		/// <summary> Used to signal the queue and anyone who want to wait until queue stops
		/// This method can be called only when queue not used
		/// </summary>
		private void QueueEndOfLife()
		{
			lock (queueFinished)
			{
				// The list serves only as a latch: a count above zero means stop or cancel has
				// happened.
				queueFinished.Add(1);
				System.Threading.Monitor.PulseAll(queueFinished);
			}
		}

		/// <summary> Block caller thread until queue stops or timeout occuccured
		/// </summary>
		private void WaitQueueEndOfLife(int timeoutInMilliseconds)
		{
			lock (queueFinished)
			{
				// If the signal was already sent, return without waiting so it cannot be missed.
				if (queueFinished.Count == 0)
				{
					try
					{
						if (timeoutInMilliseconds < 0)
						{
							// Raises the capacity to Int32.MaxValue so producers stop blocking on
							// a full queue during an unbounded wait. It is never restored.
							maxNrOfElements = System.Int32.MaxValue;
							System.Threading.Monitor.Wait(queueFinished);
						}
						else
						{
							System.Threading.Monitor.Wait(queueFinished, timeoutInMilliseconds);
						}
					}
					catch (System.Threading.ThreadInterruptedException e)
					{}
				}
			}
		}

		/// <summary> Stops the queue instance no new elements are accepted.</summary>
		public virtual void Stop()
		{
			lock (this)
			{
				stopped = true;
				System.Threading.Monitor.PulseAll(this);
				// Called while holding lock(this), then takes queueFinished. Keep that lock order
				// and never take the two the other way round.
				QueueEndOfLife();
			}
		}

		public virtual void Cancel()
		{
			lock (this)
			{
				cancelled = true;
				System.Threading.Monitor.PulseAll(this);
				QueueEndOfLife();
			}
		}

		public virtual void Cancel(Exception e)
		{
			lock (this)
			{
				cancelled = true;
				// Kept for CancelException.
				cancelException = e;
				System.Threading.Monitor.PulseAll(this);
				QueueEndOfLife();
			}
		}

		/// <summary> Returns the size of the queue i.e. number of elements.</summary>
		public virtual int Size()
		{
			int returnValue;
			lock (this)
			{
				returnValue = objectQueue.Count;
			}
			return returnValue;
		}
	}
  #endregion
}
