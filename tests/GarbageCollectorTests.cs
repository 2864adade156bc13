using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Caching;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class GarbageCollectorTests
    {
        [Fact]
        public void GarbageCollector_LetsTheCachesDropWhatStayedIdleOverTwoCleanupsUnderLoad()
        {
            // These are static caches shared by the whole process; the Pooled type keeps them
            // empty of other tests' items.
            ArrayCacheExactSize<Pooled> exact = ArrayCacheExactSize<Pooled>.Cache;
            ArraySizeOneCache<Pooled> sizeOne = ArraySizeOneCache<Pooled>.Cache;
            ObjectCacheInternal<Pooled> objects = ObjectCacheInternal<Pooled>.Cache;

            // Four items of each kind are freed here, so each cache holds four idle entries before
            // the cleanups.
            Pooled[][] exactFreed = FreeAll(Enumerable.Range(0, 4).Select(i => exact.Alloc(3)).ToArray(), a => exact.Free(ref a));
            Pooled[][] sizeOneFreed = FreeAll(Enumerable.Range(0, 4).Select(i => sizeOne.Alloc()).ToArray(), a => sizeOne.Free(ref a));
            Pooled[] objectsFreed = FreeAll(Enumerable.Range(0, 4).Select(i => objects.Alloc()).ToArray(), o => objects.Free(ref o));

            using (var cleaned = new AutoResetEvent(false))
            {
                // The AutoResetEvent resets after each wait, so every pass of the loop waits for a
                // cleanup of its own.
                EventHandler onCleanup = (sender, e) => cleaned.Set();
                GarbageCollector.CleanupCache += onCleanup;
                try
                {
                    GarbageCollector.StartPeriodicGC();
                    for (int cleanup = 0; cleanup < 2; cleanup++)
                    {
                        GarbageCollector.ActSoon();
                        Assert.True(cleaned.WaitOne(TimeSpan.FromSeconds(20)));
                    }
                }
                finally
                {
                    // The event is static; unhooking in finally stops a later cleanup from calling
                    // Set on the disposed wait handle.
                    GarbageCollector.CleanupCache -= onCleanup;
                }
            }

            // Of the four freed, one or two come back, so the cleanups dropped part of what stayed
            // idle, not all of it.
            Assert.InRange(Reused(exactFreed, () => exact.Alloc(3)), 1, 2);
            Assert.InRange(Reused(sizeOneFreed, () => sizeOne.Alloc()), 1, 2);
            Assert.InRange(Reused(objectsFreed, () => objects.Alloc()), 1, 2);
        }

        private static T[] FreeAll<T>(T[] items, Action<T> free)
        {
            foreach (T item in items)
            {
                free(item);
            }
            return items;
        }

        private static int Reused<T>(T[] freed, Func<T> alloc) where T : class
        {
            // As many items are allocated as were freed, and only reference-identical ones are
            // counted as reused.
            return Enumerable.Range(0, freed.Length).Select(i => alloc()).Count(item => freed.Any(f => ReferenceEquals(f, item)));
        }

        /// <summary>A type that only this test pools, so that its caches start empty.</summary>
        public sealed class Pooled
        {
        }
    }
}
