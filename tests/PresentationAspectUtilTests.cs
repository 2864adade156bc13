/*
 * Builds a presentation state holding a sequence of two light aspects, and a displayed-area
 * aspect. It checks that PresentationAspectUtil maps sequence tags to aspect type names and back,
 * and tells top-level tags from aspect sequences. It also checks that it stores and reads the
 * displayed-area aspect and its corners, and finds the first aspect of a given type.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PresentationAspectUtilTests
    {
        [Fact]
        public void PresentationAspectUtil_MapsSequencesToAspectsAndSetsTheDisplayedAreaCorners()
        {
            IDataObject ambient = New("AmbientLight");
            IDataObject ps = New("PresentationState", (0x00080018u, "1.2.9"), (0x2001F023u, new[] { New("ParallelLight"), ambient }));
            IDataObject area = New("PresentationAspect", (0x00080018u, "1.2.9.1"));

            PresentationAspectUtil.SetDisplayedAreaAspect(ps, area);
            PresentationAspectUtil.SetDisplayedAreaTopLeft(ps, new[] { 1, 2 });
            PresentationAspectUtil.SetDisplayedAreaBottomRight(ps, new[] { 511, 255 });

            Assert.Equal("DisplayedArea", PresentationAspectUtil.GetObjectType(0x0070005A));
            Assert.Equal(0x0070005Au, PresentationAspectUtil.GetAspectSequence("DisplayedArea"));
            // For 0x00283110 the mapping is only checked to round-trip, without asserting the type
            // name.
            Assert.Equal(0x00283110u, PresentationAspectUtil.GetAspectSequence(PresentationAspectUtil.GetObjectType(0x00283110)));
            Assert.True(PresentationAspectUtil.IsTopLevelTag(0x00080018));
            Assert.False(PresentationAspectUtil.IsTopLevelTag(0x0070005A));
            Assert.Same(area, PresentationAspectUtil.GetDisplayedAreaAspect(ps));
            // The corners read back as the same two-element arrays that were set.
            Assert.Equal(new[] { 1, 2 }, PresentationAspectUtil.GetDisplayedAreaTopLeft(ps));
            Assert.Equal(new[] { 511, 255 }, PresentationAspectUtil.GetDisplayedAreaBottomRight(ps));
            // No VOI LUT aspect was added, so the getter returns null rather than throwing.
            Assert.Null(PresentationAspectUtil.GetSoftCopyVOILUTAspect(ps));
            // AmbientLight is the second item, so searching by type has to pass over the
            // ParallelLight before it.
            Assert.Same(ambient, PresentationAspectUtil.GetFirstPresentationAspectOfGivenType(ps, "AmbientLight", 0x2001F023));
        }
    }
}
