using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class GenericOrderedSetTests
    {
        [Fact]
        public void GenericOrderedSet_KeepsOrderAndMovesAnExistingValueOnReplaceAndInsert()
        {
            // The duplicate "a" is dropped and the first occurrence keeps its place.
            var set = new GenericOrderedSet<string>(new[] { "a", "b", "c", "a" });
            Assert.Equal(new[] { "a", "b", "c" }, set);

            // Storing a value already held removes its old entry, so the set shrinks by one.
            set[1] = "a";
            Assert.Equal(new[] { "a", "c" }, set);
            Assert.False(set.Contains("b"));

            set = new GenericOrderedSet<string>(new[] { "a", "b", "c" });
            set[2] = "a";
            Assert.Equal(new[] { "b", "a" }, set);

            set = new GenericOrderedSet<string>(new[] { "a", "b", "c" });
            // Insert puts "a" at 2 and then drops the old "a" at 0, which shifts the rest down: b,
            // a, c.
            set.Insert(2, "a");
            Assert.Equal(new[] { "b", "a", "c" }, set);
            set.Insert(0, "d");
            Assert.Equal(new[] { "d", "b", "a", "c" }, set);
            Assert.Equal(2, set.IndexOf("a"));
        }
    }
}
