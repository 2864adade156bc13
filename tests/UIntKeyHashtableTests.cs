/*
 * Runs the shared fill-and-edit steps on UIntKeyHashtable, with growth and removals, then checks
 * the contents, the keys, its three enumerators with Reset, and a BinaryFormatter round trip.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UIntKeyHashtableTests
    {
        [Fact]
        public void UIntKeyHashtable_KeepsValuesByKeyThroughGrowthAndAfterRemovals()
        {
            var map = new UIntKeyHashtable();
            UIntKeyMapSteps.FillAndEdit(map);

            UIntKeyMapSteps.AssertContents(map);
            var got = new uint[map.Count];
            Assert.Equal(40, map.GetKeys(got));
            // Hash order is not that of KeysLeft, so the keys are sorted before the comparison.
            Array.Sort(got);
            Assert.Equal(UIntKeyMapSteps.KeysLeft, got);
            Assert.False(map.ContainsKey(UIntKeyMapSteps.Keys[7]));
            Assert.Equal("big", map[1000u]);
            Assert.True(map.ContainsValue("changed"));

            // The entry, key and value enumerators are each walked twice around a Reset.
            foreach (IEnumerator e in new[] { map.GetEnumerator(), map.Keys.GetEnumerator(), map.Values.GetEnumerator() })
            {
                int n = 0;
                while (e.MoveNext()) n++;
                e.Reset();
                while (e.MoveNext()) n++;
                // 40 entries counted twice give 80, so Reset starts each walk over.
                Assert.Equal(80, n);
            }
        }

        [Fact]
        public void UIntKeyHashtable_KeepsItsEntriesThroughSerialization()
        {
            var map = new UIntKeyHashtable();
            UIntKeyMapSteps.FillAndEdit(map);
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, map);
            // Rewinds the stream so the object is read back from its start.
            stream.Position = 0;

            // The deserialized table must pass the same content checks as the original.
            UIntKeyMapSteps.AssertContents((UIntKeyHashtable)formatter.Deserialize(stream));
        }
    }
}
