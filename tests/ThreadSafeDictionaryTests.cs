/*
 * Writes and removes keys from many threads at once and then checks the count, lookups, values and
 * error cases of ThreadSafeDictionary with a case-insensitive comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ThreadSafeDictionaryTests
    {
        [Fact]
        public void ThreadSafeDictionary_KeepsEveryEntryWrittenAndRemovedFromManyThreads()
        {
            // The comparer makes "K" + i name the same entry as "k" + i.
            var dictionary = new ThreadSafeDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            Parallel.For(0, 2000, i =>
            {
                dictionary["k" + i] = i;
                // Each odd key is removed right after it is written, by the same iteration.
                if (i % 2 == 1)
                {
                    Assert.True(dictionary.Remove("K" + i));
                }
            });

            // Only the 1000 even keys, 0 to 1998, are left.
            Assert.Equal(1000, dictionary.Count);
            int value;
            Assert.True(dictionary.TryGetValue("K1998", out value));
            Assert.Equal(1998, value);
            Assert.False(dictionary.ContainsKey("k1999"));
            // The values left are 0, 2, …, 1998, whose sum is 2 × (0 + … + 999) = 999000.
            Assert.Equal(Enumerable.Range(0, 1000).Sum(i => 2 * i), dictionary.Values.Sum());
            // "K0" matches the existing "k0", so Add throws.
            Assert.Throws<ArgumentException>(() => dictionary.Add("K0", 5));
            // "k1" was removed, so the indexer throws instead of returning a default.
            Assert.Throws<KeyNotFoundException>(() => dictionary["k1"]);
        }
    }
}
