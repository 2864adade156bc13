using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class GenericSelectionTests
    {
        [Fact]
        public void GenericSelection_SelectsDeselectsAndReportsChangesAndReactivations()
        {
            var selection = new GenericSelection<string>(true);
            int changed = 0, reactivated = 0;
            selection.SelectionChanged += (sender, e) => changed++;
            selection.SelectionReactivated += (sender, e) => reactivated++;

            // Each call below raises at most one change event, the range included.
            selection.Select("a");
            selection.SelectRange(new[] { "b", "c" });
            // Selecting a value already selected counts as a reactivation, not a change.
            selection.Select("a");
            selection.Deselect("b");
            Assert.Equal(new[] { "a", "c" }, selection);
            Assert.Equal(3, changed);
            Assert.Equal(1, reactivated);

            // With single selection, Select replaces the selection and a range of two values is
            // refused.
            selection.AllowMultipleSelection = false;
            selection.Select("d");
            Assert.Equal(new[] { "d" }, selection);
            Assert.Throws<System.ArgumentException>(() => selection.ExclusiveSelectRange(new[] { "x", "y" }));
        }
    }
}
