/*
 * Checks SortedArrayList, which keeps its items in the order its Compare method gives. Add returns
 * the index where the value went, and a duplicate throws. Calls that would place items at a chosen
 * position are refused. A subclass that negates Compare gives descending order.
 */
using System;
using System.Collections;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SortedArrayListTests
    {
        [Fact]
        public void SortedArrayList_InsertsEachValueAtItsSortedPlaceAndRefusesDuplicatesAndPlacedWrites()
        {
            var list = new SortedArrayList(new[] { 5, 1, 3 });
            // 2 falls between 1 and 3, so it lands at index 1.
            Assert.Equal(1, list.Add(2));
            Assert.Equal(new object[] { 1, 2, 3, 5 }, list.ToArray());
            Assert.Equal(1, list.FirstElement());
            Assert.Equal(5, list.LastElement());
            Assert.True(list.Contains(3));
            Assert.False(list.Contains(4));

            Assert.Throws<ApplicationException>(() => list.Add(3));
            Assert.Throws<NotSupportedException>(() => list.Insert(0, 9));
            Assert.Throws<NotSupportedException>(() => list.InsertRange(0, new[] { 9 }));
            Assert.Throws<NotSupportedException>(() => list.Reverse());
            Assert.Throws<NotSupportedException>(() => list.SetRange(0, new[] { 9 }));
            // The refused calls left the four items in place.
            Assert.Equal(4, list.Count);

            // The collection initialiser calls Add, so each item is placed by the overridden
            // Compare.
            var descending = new Descending { "b", "c", "a" };
            Assert.Equal(new object[] { "c", "b", "a" }, descending.ToArray());
        }

        private sealed class Descending : SortedArrayList
        {
            protected override int Compare(object obj1, object obj2)
            {
                return -base.Compare(obj1, obj2);
            }
        }
    }
}
