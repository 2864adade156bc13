using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class EventsHelperTests
    {
        [Fact]
        public void FireAndForget_ReachesEachSubscriberAndDropsOneThatFails()
        {
            var helper = new EventsHelper(1);
            var received = new BlockingCollection<string>();
            int failures = 0;
            Action<string> good = s => received.Add(s);
            Action<string> bad = s =>
            {
                Interlocked.Increment(ref failures);
                throw new InvalidOperationException("unreachable");
            };
            helper.AddSubscriber(good);
            helper.AddSubscriber(bad);

            helper.FireAndForget("one");
            Assert.True(received.TryTake(out string first, 5000));
            Assert.Equal("one", first);
            Assert.True(SpinWait.SpinUntil(() => failures == 1, 5000));
            // the failing subscriber is dropped on its worker thread after it threw: wait until it is gone
            var subscribers = (IDictionary)typeof(EventsHelper).GetField("mapListenerVsActiveEventsQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
            Assert.True(SpinWait.SpinUntil(() => { lock (subscribers) { return !subscribers.Contains(bad); } }, 5000));

            helper.FireAndForget("two");
            Assert.True(received.TryTake(out string second, 5000));
            Assert.Equal("two", second);

            helper.RemoveSubscriber(good);
            helper.FireAndForget("three");
            Assert.False(received.TryTake(out _, 200));
            Assert.Equal(1, failures);
        }
    }
}
