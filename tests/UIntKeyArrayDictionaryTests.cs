/*
 * Fills a UIntKeyArrayDictionary through the shared steps, past its linear-search size and with
 * removals, and checks the contents, the key order, a removed key, a large key and a changed
 * value.
 */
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
            UIntKeyMapSteps.FillAndEdit(map);

            UIntKeyMapSteps.AssertContents(map);
            var got = new uint[map.Count];
            // GetKeys fills the given array and returns the number of keys, 40.
            Assert.Equal(40, map.GetKeys(got));
            // The keys come back in KeysLeft order with no sorting.
            Assert.Equal(UIntKeyMapSteps.KeysLeft, got);
            // Key 7 of the shared list is removed by the fill steps.
            Assert.False(map.ContainsKey(UIntKeyMapSteps.Keys[7]));
            Assert.True(map.TryGetValue(1000, out string big) && big == "big");
            Assert.True(map.ContainsValue("changed"));
        }
    }
}
