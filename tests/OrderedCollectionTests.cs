/*
 * Tests OrderedCollection as a list that keeps insertion order. AddAll accepts duplicates but the
 * AddUnique variants do not. The collection sorts in place with an ICompareSort and survives a
 * BinaryFormatter round trip whether full or empty. ToArray copies the items out with CopyTo so
 * their order can be compared with Assert.Equal.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class OrderedCollectionTests
    {
        [Fact]
        public void OrderedCollection_AddsUniquelyOrNotAndQuickSortsWithTheGivenComparison()
        {
            var collection = new OrderedCollection();
            // AddAll keeps the duplicate 3 and returns true because something was added.
            Assert.True(collection.AddAll(new[] { 3, 1, 3 }));
            Assert.False(collection.AddUnique(1));
            // From the enumerator only 7 and 2 are new; the call still returns true since at least
            // one item was added.
            Assert.True(collection.AddAllUnique(new ArrayList { 1, 7, 2 }.GetEnumerator()));
            // Both items are already present, so nothing is added and the result is false.
            Assert.False(collection.AddAllUnique(new[] { 7, 2 }));
            // LastIndexOf finds the second 3, at index 2.
            Assert.Equal(2, collection.LastIndexOf(3));
            Assert.Equal(new object[] { 3, 1, 3, 7, 2 }, ToArray(collection));

            // Both 3s remain after sorting; equal items are not merged.
            collection.QuickSort(new ByNumber());
            Assert.Equal(new object[] { 1, 2, 3, 3, 7 }, ToArray(collection));

            collection.Clear();
            Assert.Empty(collection);
            Assert.False(collection.Contains(1));
            // An empty source adds nothing and returns false.
            Assert.False(collection.AddAll(new ArrayList().GetEnumerator()));
        }

        [Fact]
        public void OrderedCollection_SerializesFullAndEmptyCollections()
        {
            var full = new OrderedCollection();
            full.AddAll(new[] { "a", "b" });
            Assert.Equal(new object[] { "a", "b" }, ToArray(RoundTrip(full)));
            OrderedCollection empty = RoundTrip(new OrderedCollection());
            Assert.Empty(empty);
            // The deserialised empty collection still answers IndexOf, with -1.
            Assert.Equal(-1, empty.IndexOf("a"));
        }

        private static OrderedCollection RoundTrip(OrderedCollection collection)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, collection);
                stream.Position = 0;
                return (OrderedCollection)formatter.Deserialize(stream);
            }
        }

        private static object[] ToArray(OrderedCollection collection)
        {
            var items = new object[collection.Count];
            collection.CopyTo(items, 0);
            return items;
        }

        private sealed class ByNumber : ICompareSort
        {
            public CompareResult Compare(object object1, object object2)
            {
                // The sign of the difference picks the result. For example, 1 against 7 gives -6,
                // so Less.
                int difference = (int)object1 - (int)object2;
                return difference < 0 ? CompareResult.Less : difference > 0 ? CompareResult.Greater : CompareResult.Equal;
            }
        }
    }
}
