/*
 * Shows, through the base TaskDataQueue type, that a bound of 1 holds back a second QueueTaskData
 * call until the first element is taken.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BoundedTaskDataQueueTests
    {
        private sealed class Item : AbstractTaskData
        {
        }

        [Fact]
        public void QueueTaskData_BlocksAtTheBoundAlsoWhenCalledThroughTaskDataQueue()
        {
            TaskDataQueue queue = new BoundedTaskDataQueue(1);
            Item a = new Item(), b = new Item();
            queue.QueueTaskData(a);
            var producer = new Thread(() => queue.QueueTaskData(b));
            producer.Start();
            // The producer stays blocked while a is queued; reading NextQueuedTaskData frees the
            // slot and lets the producer finish.
            Assert.False(producer.Join(100));
            Assert.Equal(1, queue.Size());

            Assert.Same(a, queue.NextQueuedTaskData);
            Assert.True(producer.Join(2000));
            Assert.Same(b, queue.NextQueuedTaskData);
        }
    }
}
