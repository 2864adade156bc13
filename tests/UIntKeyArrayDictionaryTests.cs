using System;
using System.Collections;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UIntKeyArrayDictionaryTests
    {
        [Fact]
        public void UIntKeyArrayDictionary_KeepsValuesByKeyPastTheLinearSearchSizeAndAfterRemovals()
        {
            var map = new UIntKeyArrayDictionary<string>();
            uint[] keys = Enumerable.Range(0, 40).Select(i => (uint)((i * 37) % 101)).ToArray();
            foreach (uint k in keys)
            {
                map[k] = "v" + k;
            }
            map.Add(1000, "big");
            Assert.Throws<ArgumentException>(() => map.Add(keys[3], "again"));
            map[keys[5]] = "changed";
            map.Remove(keys[7]);
            map.Remove(12345u);

            Assert.Equal(40, map.Count);
            var got = new uint[map.Count];
            Assert.Equal(40, map.GetKeys(got));
            Assert.Equal(keys.Where(k => k != keys[7]).Concat(new[] { 1000u }).OrderBy(k => k), got);
            Assert.Equal("changed", map[keys[5]]);
            Assert.Equal("v" + keys[20], map[keys[20]]);
            Assert.Null(map[keys[7]]);
            Assert.False(map.ContainsKey(keys[7]));
            Assert.True(map.TryGetValue(1000, out string big) && big == "big");
            Assert.True(map.ContainsValue("changed"));
            int entries = 0;
            IDictionaryEnumerator e = map.GetEnumerator();
            while (e.MoveNext())
            {
                Assert.Equal(map[(uint)e.Key], e.Value);
                entries++;
            }
            Assert.Equal(40, entries);
        }
    }
}
