/*
 * A first-in first-out queue of objects shared between threads, where Dequeue blocks until an item
 * is available. Every member locks the inner Queue's SyncRoot, and Enqueue pulses that monitor to
 * wake a waiting consumer.
 */
using System.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    public class BlockingQueue
    {
        private Queue queue;
        private readonly object syncRoot;

        public BlockingQueue()
        {
            queue = new Queue();
            syncRoot = queue.SyncRoot;
        }

        public void Enqueue(object element)
        {
            lock (syncRoot)
            {
                queue.Enqueue(element);
                // Pulse wakes at most one waiter, matching the one item added.
                System.Threading.Monitor.Pulse(syncRoot);
            }
        }

        public object Dequeue()
        {
            object returnValue = null;
            lock (syncRoot)
            {
                // Checked in a loop because a woken thread must recheck: another consumer may have
                // taken the item first. There is no timeout, so the thread waits until some
                // Enqueue call.
                while (queue.Count == 0)
                {
                    System.Threading.Monitor.Wait(syncRoot);
                }
                returnValue = queue.Dequeue();
            }
            return returnValue;
        }

        public int Count
        {
            get
            {
                int returnValue;
                lock (syncRoot)
                {
                    returnValue = queue.Count;
                }
                return returnValue;
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                queue.Clear();
            }
        }
    }
}
