/*
 * Checks the blocking handoff of TaskDataQueue across threads. An item queued twice counts once,
 * and CancelAll cancels what is queued but not an item already taken. After Close,
 * NextQueuedTaskData gives null and newly queued items are dropped.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TaskDataQueueTests
    {
        private sealed class Item : AbstractTaskData
        {
        }

        [Fact]
        public void NextQueuedTaskData_WaitsForDataAndGivesNullOnceTheQueueIsClosed()
        {
            var queue = new TaskDataQueue();
            Item a = new Item(), b = new Item();
            var producer = new Thread(() =>
            {
                // The delay lets the main thread block in NextQueuedTaskData first, which shows
                // that the getter waits for data.
                Thread.Sleep(50);
                queue.QueueTaskData(a);
            });
            producer.Start();
            Assert.Same(a, queue.NextQueuedTaskData);
            producer.Join();
            queue.QueueTaskData(b);
            // Queuing the same item again leaves the size at 1.
            queue.QueueTaskData(b);
            Assert.Equal(1, queue.Size());

            queue.CancelAll();
            Assert.True(b.Cancelled);
            Assert.False(a.Cancelled);
            var closer = new Thread(() =>
            {
                Thread.Sleep(50);
                queue.Close();
            });
            closer.Start();
            // The closer thread closes the queue during or before this wait. Afterwards
            // NextQueuedTaskData no longer blocks and gives null.
            queue.WaitUntilSizeDropsBelow(1);
            Assert.Null(queue.NextQueuedTaskData);
            queue.QueueTaskData(a);
            Assert.Equal(0, queue.Size());
            closer.Join();
        }
    }
}
