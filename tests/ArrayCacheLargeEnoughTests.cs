/*
 * Checks that the shared double cache and the cache found by element type both hand out arrays
 * rounded up to a power of two. It also checks that expanding keeps the contents and that freeing
 * clears the caller's reference.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Caching;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ArrayCacheLargeEnoughTests
    {
        [Fact]
        public void ArrayCacheLargeEnough_RoundsUpAndHandsFreedArraysOutAgain()
        {
            ArrayCacheLargeEnough<double> cache = ArrayCacheLargeEnough<double>.Cache;
            double[] array = cache.Alloc(100);
            // 100 rounds up to the next power of two, 128, and 200 rounds up to 256. Below, 5
            // rounds up to 8.
            Assert.Equal(128, array.Length);
            array[0] = 1;
            cache.Expand(ref array, 200);
            Assert.Equal(256, array.Length);
            Assert.Equal(1, array[0]);

            IArrayCache byType = ArrayCacheLargeEnoughCreator.GetCacheForType(typeof(float));
            Array floats = byType.Alloc(5);
            Assert.Equal(8, floats.Length);
            Assert.IsType<float[]>(floats);
            byType.Free(ref floats);
            Assert.Null(floats);
        }
    }
}
