/*
 * Runs the shared fill-and-edit steps on the non-generic UIntKeyArrayHashtable and checks the
 * contents, the key order, a removed key, a large key and a changed value.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UIntKeyArrayHashtableTests
    {
        [Fact]
        public void UIntKeyArrayHashtable_KeepsValuesByKeyPastTheLinearSearchSizeAndAfterRemovals()
        {
            var map = new UIntKeyArrayHashtable();
            UIntKeyMapSteps.FillAndEdit(map);

            UIntKeyMapSteps.AssertContents(map);
            var got = new uint[map.Count];
            Assert.Equal(40, map.GetKeys(got));
            // As in the array dictionary, the keys come back in KeysLeft order unsorted.
            Assert.Equal(UIntKeyMapSteps.KeysLeft, got);
            Assert.False(map.ContainsKey(UIntKeyMapSteps.Keys[7]));
            // The indexer returns an object, which is compared with "big".
            Assert.Equal("big", map[1000u]);
            Assert.True(map.ContainsValue("changed"));
        }
    }
}
