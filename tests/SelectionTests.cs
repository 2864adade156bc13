/*
 * Checks Selection. In single mode a new item replaces the selected one, and in multiple mode
 * items are added. SelectionChanged fires when the contents change. SelectionReactivated fires
 * when a select request leaves the contents as they were. A deselect that removes nothing raises
 * neither event.
 */
using System;
using System.Collections;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SelectionTests
    {
        [Fact]
        public void Selection_ReplacesOrAddsAsItsModeSaysAndReportsChangesAndReactivations()
        {
            var selection = new Selection();
            int changed = 0, reactivated = 0;
            selection.SelectionChanged += (sender, e) => changed++;
            selection.SelectionReactivated += (sender, e) => reactivated++;

            selection.Select("a");
            selection.Select("b");
            // Selecting the item that is already selected changes nothing, so it counts as a
            // reactivation.
            selection.Select("b");
            Assert.Equal(new object[] { "b" }, Items(selection));
            Assert.Equal(2, changed);
            Assert.Equal(1, reactivated);

            selection.AllowMultipleSelection = true;
            // b is already present and null is left out, so only c is added and one change is
            // reported.
            selection.SelectRange(new[] { "c", "b", null });
            selection.SelectRange(new[] { "c" });
            // An absent item in a deselect range is ignored, and removing b counts as one change.
            selection.DeselectRange(new[] { "b", "x" });
            Assert.Equal(new object[] { "c" }, Items(selection));
            Assert.Equal(4, changed);
            Assert.Equal(2, reactivated);

            // An exclusive selection of exactly what is selected is a reactivation. With d and e
            // it replaces c and counts as a change.
            selection.ExclusiveSelectRange(new[] { "c" });
            selection.ExclusiveSelectRange(new[] { "d", "e" });
            selection.DeselectAll();
            // Deselecting an already empty selection raises no event, so the counts stay at 6 and
            // 3.
            selection.DeselectAll();
            Assert.False(selection.Contains("d"));
            Assert.Equal(6, changed);
            Assert.Equal(3, reactivated);

            selection.AllowMultipleSelection = false;
            // In single mode, an exclusive range of two items is rejected.
            Assert.Throws<ArgumentException>(() => selection.ExclusiveSelectRange(new[] { "x", "y" }));
        }

        [Fact]
        public void Selection_ClearAndRemoveAtForgetTheItemsSoTheyCanBeSelectedAgain()
        {
            var selection = new Selection(true);
            selection.SelectRange(new[] { "a", "b" });
            // RemoveAt and Clear drop the items entirely, so selecting them again adds them rather
            // than treating them as already selected.
            selection.RemoveAt(1);
            Assert.False(selection.Contains("b"));
            selection.Clear();
            Assert.False(selection.Contains("a"));
            selection.Select("a");
            selection.Select("b");
            Assert.Equal(new object[] { "a", "b" }, Items(selection));
        }

        internal static object[] Items(IEnumerable selection)
        {
            // The argument is passed to ArrayList's ICollection constructor, so it must implement
            // ICollection even though it is typed as IEnumerable.
            return new ArrayList(new ArrayList((ICollection)selection)).ToArray();
        }
    }
}
