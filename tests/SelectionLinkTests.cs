/*
 * Checks SelectionLink, which mirrors a target Selection while linked. It shows the target's items
 * and mode, passes its own selections to the target, and reflects the target's later changes.
 * Relinking switches it to a new target, and a null target leaves it empty and detached.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SelectionLinkTests
    {
        [Fact]
        public void SelectionLink_MirrorsItsTargetBothWaysUntilUnlinked()
        {
            var target = new Selection(true);
            target.SelectRange(new[] { "a", "b" });
            var link = new SelectionLink();

            link.LinkTarget = target;
            Assert.True(link.AllowMultipleSelection);
            Assert.Equal(new object[] { "a", "b" }, SelectionTests.Items(link));

            target.Deselect("a");
            Assert.Equal(new object[] { "b" }, SelectionTests.Items(link));
            // A selection made on the link lands in the target, which is in multiple mode, so c is
            // added next to b.
            link.Select("c");
            Assert.Equal(new object[] { "b", "c" }, SelectionTests.Items(target));

            var single = new Selection(false);
            single.Select("z");
            link.LinkTarget = single;
            Assert.False(link.AllowMultipleSelection);
            Assert.Equal(new object[] { "z" }, SelectionTests.Items(link));
            // The single-selection target replaces z with y.
            link.Select("y");
            Assert.Equal(new object[] { "y" }, SelectionTests.Items(single));
            link.DeselectAll();
            Assert.Empty(single);

            // After unlinking, changes to the old target no longer appear through the link.
            link.LinkTarget = null;
            target.Select("q");
            Assert.Empty(link);
            Assert.Equal(new object[] { "b", "c", "q" }, SelectionTests.Items(target));
        }
    }
}
