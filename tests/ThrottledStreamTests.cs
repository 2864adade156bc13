/*
 * Checks that a ThrottledStream with a low limit delays a write by about MaxThrottleDelay, and
 * that after Unthrottle the rate reads 0 and writes pass straight through.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ThrottledStreamTests
    {
        [Fact]
        public void Write_IsDelayedUpToMaxThrottleDelayWhileThrottledAndNotAfterUnthrottle()
        {
            var target = new MemoryStream();
            // The limit of 8 is far below 4096 bytes at once, so the delay is bounded by
            // MaxThrottleDelay.
            var stream = new ThrottledStream(target, 8) { MaxThrottleDelay = 300 };
            Thread.Sleep(20);
            var watch = Stopwatch.StartNew();
            stream.Write(new byte[4096], 0, 4096);
            // At least 250 ms shows the write was held near the 300 ms cap; at most 2000 ms shows
            // it was capped.
            Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);
            Assert.InRange(stream.CurrentRateInKbps, 1, 1000);

            stream.Unthrottle();
            // Unthrottle resets the reported rate to 0.
            Assert.Equal(0, stream.CurrentRateInKbps);
            watch.Restart();
            stream.Write(new byte[4096], 0, 4096);
            Assert.InRange(watch.ElapsedMilliseconds, 0, 299);   // a throttled write would sleep MaxThrottleDelay
            // Both writes reached the target: 2 × 4096 bytes.
            Assert.Equal(8192, target.Length);
        }
    }
}
