using System.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
	/// <summary>
	/// Synchronizes concurrent readers and writers.
	/// </summary>
	public class ReadWriteSynchronizer : ISynchronizeReadWrite
	{
		/// <summary>
		/// Data field that denotes the number of the readers that are currently reading.
		/// </summary>
		protected internal int activeReaders;

		/// <summary>
		/// Data field that denotes the number of the writers that are currently writing.
		/// </summary>
		protected internal int activeWriters;

		/// <summary>
		/// Data field that denotes the number of the readers that are in waiting queue.
		/// </summary>
		protected internal int waitingReaders;
		
		/// <summary>
		/// Data field that denotes the number of the writers that are in waiting queue.
		/// </summary>
		protected internal int waitingWriters;
		
		/// <summary>
		/// Data field that holds the thread object of the current active writer thread.
		/// </summary>
		protected internal Thread currentWriterThread;

		/// <summary>
		/// Method that determines whether a reader can proceed.  
		/// </summary>
		/// <returns>true if a reader can proceed, false otherwise.</returns>
		protected internal virtual bool AllowReader()
		{
			// Waiting writers also hold back new readers, so a steady stream of readers cannot
			// starve a writer.
			bool outValue = false;

			lock(this)
			{
				if (Thread.CurrentThread == currentWriterThread)
				{
					// Same thread as writer. Allow Read as writers may need to check the state in the middle of a 
					// write operation
					outValue = true;
				}
				else
				{
					// Allow if no writers
					outValue = (waitingWriters == 0 && activeWriters == 0);
				}
			}

			return outValue;
		}

		/// <summary>
		/// Method that determines whether a writer can proceed.
		/// </summary>
		/// <returns>true if a writer can proceed, false otherwise.</returns>
		protected internal virtual bool AllowWriter()
		{
			// Readers are counted, not tracked by thread, so a thread must call EndRead before
			// BeginWrite or it waits on its own read.
			bool outValue = false;

			lock(this)
			{
				if (Thread.CurrentThread == currentWriterThread)
				{
					// Same thread as writer. Allow nested writes by the same thread
					outValue = true;
				}
				else
				{
					// Allow if no readers or writers
					outValue = (activeReaders == 0 && activeWriters == 0);
				}
			}

			return outValue;
		}


		/// <summary>
		/// Method to call the method BeginRead.
		/// </summary>
		public virtual void BeginRead()
		{
			lock(this)
			{
				waitingReaders++;
				while (!AllowReader())
				{
					try
					{
						// Wait releases the lock while blocked; interrupts are swallowed, so the
						// thread keeps waiting until it is admitted.
						Monitor.Wait(this);
					}
					catch (ThreadInterruptedException)
					{
						// do nothing
					}
				}
				waitingReaders--;
				// we are hear because we are sure there is no writer writing.
				// now we increment the reader count.
				activeReaders++;
			}
		}

		
		/// <summary>
		/// Method to call the method EndRead.
		/// </summary>
		public virtual void EndRead()
		{
			lock(this)
			{
				activeReaders--;
				// notify all the writer threads that are waiting for reader count
				// to become '0'. In case there are no writers it will pulse the reader..but that does'nt matter.
				Monitor.PulseAll(this);
			}
		}

		/// <summary>
		/// Method to call the method BeginWrite. It starts by incrementing waitingWriters and 
		/// if it cannot permit writing, it gets into waiting and when it gets permitted to write
		/// it decresses waitingWriters. It sets CurrentWriterThread property to the currently
		/// executing thread.
		/// </summary>
		public virtual void BeginWrite()
		{
			lock(this)
			{
				// Raised before waiting so that AllowReader holds back new readers while this
				// writer waits.
				waitingWriters++;
				while (!AllowWriter())
				{
					try
					{
						Monitor.Wait(this);
					}
					catch (ThreadInterruptedException)
					{
						// do nothing
					}
				}
				
				waitingWriters--;
				activeWriters++;

				// Recorded so the same thread passes AllowReader and AllowWriter while writing;
				// nested BeginWrite calls raise activeWriters above one.
				currentWriterThread = Thread.CurrentThread;
			}
		}

		/// <summary>
		/// Method to call the method EndWrite. It decrements activeWriters by '1' and if 
		/// all writers activity has completed it set CurrentWriterThread to null and pulses
		/// other objects to resume their activity.
		/// </summary>
		public virtual void EndWrite()
		{
			lock(this)
			{
				activeWriters--;
				// Only the outermost EndWrite clears the owner and wakes waiters, so each nested
				// BeginWrite needs its own EndWrite.
				if (activeWriters == 0)
				{
					currentWriterThread = null;
					Monitor.PulseAll(this);
				}
			}
		}
	}
}
