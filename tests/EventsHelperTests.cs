using System;
using System.Collections.Concurrent;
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
            Thread.Sleep(50);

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
