/*
 * Posts three events to the shared PostedEventQueue and checks that a multicast target is invoked
 * member by member on the event thread. A member throwing RemotingException is passed to the
 * removal callback, while one throwing another exception is skipped without being passed. A null
 * event does not stop the queue. BlockingCollections carry the results back from the event thread,
 * each read with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PostedEventQueueTests
    {
        [Fact]
        public void PostEvent_CallsEachTargetOnTheEventThreadAndAsksToRemoveOnlyTargetsThatCannotBeReached()
        {
            var received = new BlockingCollection<string>();
            var removed = new BlockingCollection<Delegate>();
            Action<string> unreachable = s => throw new RemotingException("gone");
            Action<string> failing = s => throw new InvalidOperationException("bug");
            Delegate targets = (Action<string>)(s => received.Add("first " + s + " on " + System.Threading.Thread.CurrentThread.Name))
                + unreachable + failing + (Action<string>)(s => received.Add("last " + s));

            PostedEventQueue.EventQueue.PostEvent(new PostedEvent(targets, new object[] { "x" }, (sender, target) => removed.Add(target)));
            // An event with no target, arguments or callback is posted in the middle, and the
            // third event still arrives after it.
            PostedEventQueue.EventQueue.PostEvent(new PostedEvent(null, null, null));
            PostedEventQueue.EventQueue.PostEvent(new PostedEvent((Action<string>)(s => received.Add("next " + s)), new object[] { "y" }, null));

            Assert.True(received.TryTake(out string first, 5000));
            // The first delegate records the thread name, which shows it ran on EventThread-1 and
            // not on the test thread.
            Assert.Equal("first x on EventThread-1", first);
            Assert.True(received.TryTake(out string last, 5000));
            // Both throwing members sit between first and last, so "last x" arriving shows the
            // failures did not cut the invocation list short.
            Assert.Equal("last x", last);
            Assert.True(received.TryTake(out string next, 5000));
            Assert.Equal("next y", next);
            Assert.True(removed.TryTake(out Delegate gone, 0));
            Assert.Equal(unreachable, gone);
            Assert.Empty(removed);
        }
    }
}
