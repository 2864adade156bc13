/*
 * Checks that OrderedSelection keeps items in the order they were selected. It raises
 * SelectionReactivated instead of SelectionChanged when an exclusive selection repeats the current
 * order, and it honours AllowMultipleSelection.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class OrderedSelectionTests
    {
        [Fact]
        public void OrderedSelection_KeepsTheOrderGivenAndReactivatesOnTheSameOrder()
        {
            var selection = new OrderedSelection(true);
            int changed = 0, reactivated = 0;
            selection.SelectionChanged += (sender, e) => changed++;
            selection.SelectionReactivated += (sender, e) => reactivated++;

            selection.SelectRange(new[] { "c", "a" });
            selection.Select("b");
            Assert.Equal(new object[] { "c", "a", "b" }, SelectionTests.Items(selection));

            selection.ExclusiveSelectRange(new[] { "c", "a", "b" });
            Assert.Equal(1, reactivated);
            selection.ExclusiveSelectRange(new[] { "b", "c" });
            Assert.Equal(new object[] { "b", "c" }, SelectionTests.Items(selection));
            selection.Deselect("b");
            selection.DeselectRange(new[] { "x" });
            Assert.Equal(new object[] { "c" }, SelectionTests.Items(selection));
            // There are four changes: the first range, "b", the new exclusive order and the
            // deselect of "b". Repeating the same order and deselecting the absent "x" do not
            // count.
            Assert.Equal(4, changed);

            selection.AllowMultipleSelection = false;
            // With multiple selection off, Select replaces the current item.
            selection.Select("d");
            Assert.Equal(new object[] { "d" }, SelectionTests.Items(selection));
            // An exclusive range of more than one item is then rejected with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => selection.ExclusiveSelectRange(new[] { "x", "y" }));

            selection.AllowMultipleSelection = true;
            // The duplicate "x" is dropped and its first position is kept.
            selection.ExclusiveSelectRange(new[] { "x", "y", "x" });
            Assert.Equal(new object[] { "x", "y" }, SelectionTests.Items(selection));
            // A null range clears the selection.
            selection.ExclusiveSelectRange(null);
            Assert.Empty(selection);
        }
    }
}
