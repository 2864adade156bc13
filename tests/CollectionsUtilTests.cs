/*
 * Runs the same unique-add, add and last-index steps on an ArrayList and an OrderedCollection and
 * expects identical results. It then checks that StableSort keeps the original order of items that
 * compare equal.
 */
using System.Collections;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CollectionsUtilTests
    {
        [Fact]
        public void CollectionsUtil_AddsUniquelyToPlainAndOrderedListsAlike()
        {
            foreach (IList list in new IList[] { new ArrayList { "a" }, NewOrdered("a") })
            {
                // The return value reports whether anything was added: a is already present, b is
                // new, and the second b is skipped.
                Assert.False(CollectionsUtil.AddUnique(list, "a"));
                Assert.True(CollectionsUtil.AddAllUnique(list, new[] { "b", "a" }));
                Assert.False(CollectionsUtil.AddAllUnique(list, new ArrayList { "b" }.GetEnumerator()));
                // AddAll appends even a duplicate a, so the list becomes a, b, a, c and the last a
                // sits at index 2.
                Assert.True(CollectionsUtil.AddAll(list, new[] { "a" }));
                Assert.True(CollectionsUtil.AddAll(list, new ArrayList { "c" }.GetEnumerator()));
                Assert.Equal(2, CollectionsUtil.LastIndexOf(list, "a"));
                Assert.Equal(-1, CollectionsUtil.LastIndexOf(list, "z"));
                Assert.Equal(new object[] { "a", "b", "a", "c" }, new ArrayList(list).ToArray());
            }
        }

        [Fact]
        public void CollectionsUtil_StableSortKeepsTheOrderOfEqualItems()
        {
            var list = new ArrayList { "b1", "a1", "b2", "a2", "c1" };
            // ByFirstLetter looks only at the first letter, so a1/a2 and b1/b2 tie and must stay
            // in input order.
            CollectionsUtil.StableSort(list, new ByFirstLetter());
            Assert.Equal(new object[] { "a1", "a2", "b1", "b2", "c1" }, list.ToArray());
        }

        private static OrderedCollection NewOrdered(params object[] items)
        {
            var collection = new OrderedCollection();
            collection.AddAll(items);
            return collection;
        }

        private sealed class ByFirstLetter : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((string)x)[0].CompareTo(((string)y)[0]);
            }
        }
    }
}
