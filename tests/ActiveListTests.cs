/*
 * Checks ActiveList's events and its refusals. Each added or removed item gets its own Added or
 * Removed report, followed by one Changed report per operation. A refused operation leaves both
 * the list and its listeners untouched.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ActiveListTests
    {
        [Fact]
        public void ActiveList_ReportsEachAddedAndRemovedItemThenTheChange()
        {
            var list = new ActiveList<string>();
            var events = new List<string>();
            list.Added += (sender, e) => events.Add("+" + e.Item);
            list.Removed += (sender, e) => events.Add("-" + e.Item);
            list.Changed += (sender, e) => events.Add("changed");

            list.Add("a");
            list.Insert(0, "b");
            // Index 1 holds "a", because the insert made the list b, a. Replacing it reports the
            // old item's removal, then the new item.
            list[1] = "c";
            // Assigning the item already at that index reports nothing.
            list[1] = "c";
            Assert.True(list.Remove("b"));
            Assert.False(list.Remove("b"));
            list.Reset(new[] { "x", "y" });
            // Set with the same items in another order reports no Added, Removed or Changed event.
            list.Set(new[] { "y", "x" });
            list.Clear();

            Assert.Equal(new[]
            {
                "+a", "changed", "+b", "changed", "-a", "+c", "changed", "-b", "changed",
                "-c", "+x", "+y", "changed", "-y", "-x", "changed",
            }, events);
        }

        [Fact]
        public void ActiveList_RefusesDuplicatesAndWrongTypesWithoutChangingOrReporting()
        {
            var list = new ActiveList<string>();
            list.AddRange(new[] { "a", "b" });
            int reports = 0;
            list.Changed += (sender, e) => reports++;

            Assert.Throws<ArgumentException>(() => list.Add("a"));
            Assert.Throws<ArgumentException>(() => list[0] = "b");
            // "c" is refused together with the duplicate "a", because a batch is checked as a
            // whole before anything is added.
            Assert.Throws<ArgumentException>(() => list.AddRange(new object[] { "c", "a" }));
            Assert.Throws<ArgumentException>(() => list.AddRange(new object[] { 1 }));
            Assert.Throws<ArgumentException>(() => list.RemoveRange(new object[] { "a", 1 }));
            Assert.Equal(new[] { "a", "b" }, list);
            Assert.Equal(0, reports);

            // The absent "z" is skipped, and removing "b" gives the single Changed report counted
            // below.
            list.RemoveRange(new[] { "b", "z" });
            var clone = (ActiveList<string>)list.Clone();
            // The clone is independent: adding to it neither changes the original nor calls the
            // original's handler.
            clone.Add("q");
            Assert.Equal(new[] { "a" }, list);
            Assert.Equal(new[] { "a", "q" }, clone);
            Assert.Equal(1, reports);
        }
    }
}
