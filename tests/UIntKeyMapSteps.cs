using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Test helper: the steps the uint-keyed map tests share, through the maps' <see cref="IDictionary"/> side
    /// (which converts the key and hands on to the map's own uint members).
    /// </summary>
    internal static class UIntKeyMapSteps
    {
        /// <summary>40 distinct keys out of 0..100, not in order.</summary>
        public static readonly uint[] Keys = Enumerable.Range(0, 40).Select(i => (uint)((i * 37) % 101)).ToArray();

        /// <summary>The keys left after <see cref="FillAndEdit"/>, ascending.</summary>
        public static IEnumerable<uint> KeysLeft => Keys.Where(k => k != Keys[7]).Concat(new[] { 1000u }).OrderBy(k => k);

        /// <summary>Puts "v"+key under each of <see cref="Keys"/> and "big" under 1000, checks that adding a used key throws,
        /// changes Keys[5] to "changed", and removes Keys[7] and a key that is not there.</summary>
        public static void FillAndEdit(IDictionary map)
        {
            foreach (uint k in Keys)
            {
                // The indexer adds keys that are not yet there. Each uint key goes in boxed.
                map[k] = "v" + k;
            }
            // The key goes in as a boxed int, not a uint, so the map must convert it. 1000 lies
            // outside 0..100 and never clashes with Keys.
            map.Add(1000, "big");
            // Unlike the indexer, Add throws on a key that is already present.
            Assert.Throws<ArgumentException>(() => map.Add(Keys[3], "again"));
            map[Keys[5]] = "changed";
            map.Remove(Keys[7]);
            // Removing a key that is not there is a no-op, not an error.
            map.Remove(12345u);
        }

        /// <summary>Checks what <see cref="FillAndEdit"/> left: the count, the values by key, and that the enumerator gives each entry once.</summary>
        public static void AssertContents(IDictionary map)
        {
            Assert.Equal(40, map.Count);
            Assert.Equal("changed", map[Keys[5]]);
            Assert.Equal("v" + Keys[20], map[Keys[20]]);
            // A removed key reads back as null through the IDictionary indexer rather than
            // throwing.
            Assert.Null(map[Keys[7]]);
            int entries = 0;
            IDictionaryEnumerator e = map.GetEnumerator();
            while (e.MoveNext())
            {
                // The enumerator hands back each key boxed as a uint, and this cast relies on
                // that.
                Assert.Equal(map[(uint)e.Key], e.Value);
                entries++;
            }
            Assert.Equal(40, entries);
        }
    }
}
