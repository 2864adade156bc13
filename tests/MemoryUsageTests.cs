/*
 * Checks that a MemoryUsage measured after allocating a 32 MB array reports between 24 and 256
 * more than one measured before, so its figures are in megabytes.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class MemoryUsageTests
    {
        [Fact]
        public void GetMemoryUsage_GrowsByTheMegabytesOfALiveBlock()
        {
            var before = new MemoryUsage(true);
            byte[] block = new byte[32 * 1024 * 1024];
            var after = new MemoryUsage(false);
            GC.KeepAlive(block);

            Assert.InRange(after.GetMemoryUsage() - before.GetMemoryUsage(), 24.0, 256.0);
        }
    }
}
