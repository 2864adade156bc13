/*
 * Exercises a bounded queue shared between threads. One test lets a producer run ahead of a slower
 * consumer to show that Push blocks at the bound. The other walks through the suspend, resume,
 * stop and cancel states and checks which calls block, which drain and which throw.
 */
using System;
using System.Collections;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BoundedObjectQueueTests
    {
        [Fact]
        public void PushAndPop_PassElementsInOrderBetweenThreadsAndTheQueueHoldsAtMostItsBound()
        {
            var queue = new BoundedObjectQueue(2);
            var producer = new Thread(() =>
            {
                for (int i = 0; i < 5; i++)
                {
                    queue.Push(i);
                }
            });
            producer.Start();
            // With a bound of 2, the third Push must block, so after the pause the size is still 2
            // and the producer thread is still alive.
            Assert.True(SpinWait.SpinUntil(() => queue.Size() == 2, 2000));
            Thread.Sleep(50);
            Assert.Equal(2, queue.Size());
            Assert.True(producer.IsAlive);

            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(i, queue.Pop());
            }
            Assert.True(producer.Join(2000));
        }

        [Fact]
        public void SuspendStopAndCancel_BlockOrFailPushAndPopAsDocumented()
        {
            var queue = new BoundedObjectQueue(10);
            queue.PushList(new ArrayList { 1, 2, 3 });
            queue.Suspend();
            object popped = null;
            var consumer = new Thread(() => popped = queue.Pop());
            consumer.Start();
            // While the queue is suspended, Pop blocks even though three elements are queued, so
            // this join times out.
            Assert.False(consumer.Join(100));
            queue.Resume();
            Assert.True(consumer.Join(2000));
            Assert.Equal(1, popped);
            Assert.Equal(new ArrayList { 2, 3 }, queue.QueueSnapshot);

            queue.Stop();
            Assert.True(queue.Stopped);
            Assert.Throws<QueueStoppedException>(() => queue.Push(4));
            // After Stop, Push fails but PopList still hands out what is left; the next Pop on the
            // emptied, stopped queue throws.
            Assert.Equal(new ArrayList { 2, 3 }, queue.PopList(5000));
            Assert.Throws<QueueStoppedException>(() => queue.Pop());

            var cancelled = new BoundedObjectQueue(1);
            var reason = new InvalidOperationException("why");
            cancelled.Cancel(reason);
            Assert.Same(reason, cancelled.CancelException);
            Assert.Throws<QueueCancelledException>(() => cancelled.Push(1));
            Assert.Throws<QueueCancelledException>(() => cancelled.PopList(0));
        }
    }
}
