using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class MultiFrameUtilsTests
    {
        [Fact]
        public void MultiFrameUtils_TellsMultiFrameTypesAndSizesAndBuildsTheFrameSequence()
        {
            IDataObject series = New("Series", (0x0020000Eu, "1.2"));
            IDataObject image = New("MRMFImage", (0x00280008u, 3), (0x00280010u, (ushort)256), (0x00280011u, (ushort)128),
                (0x00280100u, (ushort)16), (0x00280002u, (ushort)1));
            Adopt(series, image);
            IDataObject emr = New("MRMFImage", (0x1001100Fu, new[] { New("MFImageObject"), New("MFImageObject") }));

            MultiFrameUtils.AddMFImageObjectSequence(series, "1.2.9.99", 12, Dictionary);

            Assert.True(MultiFrameUtils.IsMultiFrameImage(image));
            Assert.True(MultiFrameUtils.IsMultiFrameImage("MRMFImage", Dictionary));
            Assert.False(MultiFrameUtils.IsMultiFrameImage("MRImage", Dictionary));
            Assert.False(MultiFrameUtils.IsEnhancedSpectroscopy(image));
            Assert.Equal(3, MultiFrameUtils.GetNrOfFrames(image, true));
            Assert.Equal(0, MultiFrameUtils.GetNrOfFrames(image, false));
            Assert.Equal(256 * 128 * 2, MultiFrameUtils.GetFrameSize(image));
            Assert.Equal(12, MultiFrameUtils.GetNrOfSFImages((IHierarchicalDataObject)image, true));
            Assert.Equal(2, MultiFrameUtils.GenerateSFImages(emr).Count);
        }
    }
}
