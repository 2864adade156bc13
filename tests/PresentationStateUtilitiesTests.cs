/*
 * Checks that a series data object counts as a presentation-state series only when its 0x00080060
 * value is "PR", compared without regard to case.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PresentationStateUtilitiesTests
    {
        [Fact]
        public void IsPresentationStateSeriesObject_IsTrueForModalityPRInAnyCase()
        {
            Assert.True(PresentationStateUtilities.IsPresentationStateSeriesObject(New("Series", (0x00080060u, "pr"))));
            Assert.False(PresentationStateUtilities.IsPresentationStateSeriesObject(New("Series", (0x00080060u, "MR"))));
            // A series without that attribute gives false rather than an exception.
            Assert.False(PresentationStateUtilities.IsPresentationStateSeriesObject(New("Series")));
        }
    }
}
