/*
 * Checks that a consumer waiting in Dequeue is released by a producer on another thread and gets
 * the elements in the order they were enqueued, and that Count and Clear track what is left.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BlockingQueueTests
    {
        [Fact]
        public void Dequeue_WaitsForTheProducerAndReturnsElementsInOrder()
        {
            var queue = new BlockingQueue();
            var producer = new Thread(() =>
            {
                // The delay lets the main thread reach Dequeue on an empty queue first, so the
                // waiting path is exercised.
                Thread.Sleep(50);
                queue.Enqueue("a");
                queue.Enqueue("b");
            });
            producer.Start();

            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("b", queue.Dequeue());
            producer.Join();
            queue.Enqueue("c");
            Assert.Equal(1, queue.Count);
            queue.Clear();
            Assert.Equal(0, queue.Count);
        }
    }
}
