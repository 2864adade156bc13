/*
 * Checks that the table never returns a stale value for a key that was overwritten, removed or
 * cleared, and that a key mapped to null still counts as present.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CachedHashtableTests
    {
        [Fact]
        public void CachedHashtable_ReadsFollowEveryWriteRemoveAndClearOfTheCachedKey()
        {
            var table = new CachedHashtable();
            table.Add("a", 1);
            table["b"] = 2;
            Assert.Equal(1, table["a"]);
            Assert.True(table.ContainsKey("a"));
            Assert.False(table.ContainsKey("x"));
            Assert.Null(table["x"]);

            table["a"] = 3;
            Assert.Equal(3, table["a"]);
            Assert.True(table.ContainsValue(3));
            Assert.False(table.ContainsValue(1));

            // A separate string instance equal to "a" removes the entry, so removal matches keys
            // by value, not by reference.
            table.Remove(new string('a', 1));
            Assert.False(table.ContainsKey("a"));
            Assert.Null(table["a"]);
            Assert.Equal(2, table["b"]);

            table.Clear();
            Assert.False(table.ContainsKey("b"));
            Assert.Empty(table);

            table["n"] = null;
            Assert.True(table.ContainsKey("n"));
            Assert.True(table.Contains("n"));
        }
    }
}
