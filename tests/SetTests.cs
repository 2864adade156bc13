/*
 * Checks Set and StringHashSet. Duplicates collapse, and bulk operations return whether anything
 * changed. A clone is independent of its source. Equality and hash codes follow the values even
 * across the two kinds, and both kinds keep their values through BinaryFormatter.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SetTests
    {
        [Fact]
        public void Set_KeepsEachValueOnceAndCombinesWithOtherCollections()
        {
            // The repeated a is kept once, so the count is 2.
            var set = new Set(new[] { "a", "b", "a" });
            Assert.Equal(2, set.Count);
            Assert.True(set.Add("c"));
            Assert.False(set.Add("a"));
            Assert.True(set.ContainsAll(new[] { "c", "a" }));
            Assert.False(set.ContainsAll(new[] { "c", "x" }));
            // RemoveAll returns true when at least one item went. x alone removes nothing, so the
            // next call returns false.
            Assert.True(set.RemoveAll(new[] { "b", "x" }));
            Assert.False(set.RemoveAll(new[] { "x" }));
            // The set holds a and c at this point, so retaining c drops a and returns true.
            Assert.True(set.RetainAll(new Set(new[] { "c" })));
            Assert.Equal(new object[] { "c" }, new ArrayList(set).ToArray());

            var hashSet = new StringHashSet(new[] { "x", "y" });
            var clone = (StringHashSet)hashSet.Clone();
            // Removing from the clone leaves the original untouched.
            Assert.True(clone.Remove("x"));
            Assert.True(hashSet.Contains("x"));
            Assert.False(clone.Contains("x"));
            var copy = new object[3];
            // CopyTo writes from the given index and leaves the slot before it null.
            hashSet.CopyTo(copy, 1);
            Assert.Equal(new object[] { null, "x", "y" }, copy);
        }

        [Fact]
        public void SetBase_RetainsAndComparesByValueAcrossSetKinds()
        {
            var numbers = new Set(new object[] { 1, 2, 3 });
            // RetainAll also accepts a plain ArrayList.
            Assert.True(numbers.RetainAll(new ArrayList { 1, 2 }));
            Assert.Equal(new object[] { 1, 2 }, new ArrayList(numbers).ToArray());

            var hashed = new StringHashSet(new object[] { 2, 1 });
            Assert.True(hashed.Equals(hashed));
            // Equality ignores the order in which the values were given.
            Assert.True(hashed.Equals(new StringHashSet(new object[] { 1, 2 })));
            // A Set and a StringHashSet with the same values are equal both ways and share a hash
            // code.
            Assert.True(numbers.Equals(hashed));
            Assert.True(hashed.Equals(numbers));
            Assert.Equal(numbers.GetHashCode(), hashed.GetHashCode());
            Assert.False(numbers.Equals(new Set(new object[] { 1 })));
            // A plain list with the same values is not equal to a set.
            Assert.False(hashed.Equals(new ArrayList { 1, 2 }));
        }

        [Fact]
        public void Sets_KeepTheirValuesThroughSerialization()
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // Both sets go into one stream and are read back in the same order.
            formatter.Serialize(stream, new Set(new[] { "a", "b" }));
            formatter.Serialize(stream, new StringHashSet(new[] { "x" }));
            stream.Position = 0;

            Assert.Equal(new object[] { "a", "b" }, new ArrayList((Set)formatter.Deserialize(stream)).ToArray());
            Assert.True(((StringHashSet)formatter.Deserialize(stream)).Contains("x"));
        }
    }
}
