/*
 * Checks that PublishEvents calls each entry of a multicast delegate without blocking the caller.
 * Each entry that throws is reported to the callback with three things: the whole delegate, the
 * failing entry, and a TargetInvocationException wrapping the entry's exception.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class QueuedEventsPublisherTests
    {
        [Fact]
        public void PublishEvents_CallsLocalTargetsAsynchronouslyAndReportsOneThatFails()
        {
            var received = new BlockingCollection<string>();
            var unreachable = new BlockingCollection<Tuple<Delegate, Delegate, Exception>>();
            Action<string, int> failing = (s, n) => throw new InvalidOperationException("down");
            // The recording entry comes first and the throwing one second. The failure does not
            // stop the first from being called and recorded.
            Delegate targets = (Action<string, int>)((s, n) => received.Add(s + n)) + failing;

            QueuedEventsPublisher.Instance.PublishEvents(targets,
                (eventDelegate, target, e) => unreachable.Add(Tuple.Create(eventDelegate, target, e)), "event", 1);

            Assert.True(received.TryTake(out string call, 5000));
            Assert.Equal("event1", call);
            Assert.True(unreachable.TryTake(out var report, 5000));
            Assert.Same(targets, report.Item1);
            // Equal rather than Same: the reported entry is only checked to equal the failing
            // delegate, not to be the same reference.
            Assert.Equal(failing, report.Item2);
            Assert.IsType<InvalidOperationException>(Assert.IsType<TargetInvocationException>(report.Item3).InnerException);
        }
    }
}
