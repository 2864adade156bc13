/*
 * Checks MultiFrameUtils against small data objects built with the DataObjectSteps helpers. The
 * first test classifies a multi-frame image, counts its frames and single-frame images, and builds
 * its frame-object sequence. The second sizes spectroscopy voxels, volume definitions and volume
 * sets. Each expected number is written as the product of the attribute values set just above it,
 * so a change in how a size is derived shows up as a mismatch in one factor.
 */
using Xunit;
using Zentevik.EvvaVex.Public.Exceptions;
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

            // The 12 passed here is what GetNrOfSFImages reads back below, so this call must come
            // before that assertion. It is made on the series, which adopted the image.
            MultiFrameUtils.AddMFImageObjectSequence(series, "1.2.9.99", 12, Dictionary);

            Assert.True(MultiFrameUtils.IsMultiFrameImage(image));
            Assert.True(MultiFrameUtils.IsMultiFrameImage("MRMFImage", Dictionary));
            Assert.False(MultiFrameUtils.IsMultiFrameImage("MRImage", Dictionary));
            Assert.False(MultiFrameUtils.IsEnhancedSpectroscopy(image));
            Assert.Equal(3, MultiFrameUtils.GetNrOfFrames(image, true));
            Assert.Equal(0, MultiFrameUtils.GetNrOfFrames(image, false));
            // The expected 65536 is 256 rows × 128 columns × 2 bytes. The 16 bits allocated become
            // two bytes per sample, and one sample per pixel leaves the product unchanged. The
            // frame count of 3 does not enter a single frame's size.
            Assert.Equal(256 * 128 * 2, MultiFrameUtils.GetFrameSize(image));
            Assert.Equal(12, MultiFrameUtils.GetNrOfSFImages((IHierarchicalDataObject)image, true));
            // emr is a separate object, not adopted by the series, with two items in one sequence
            // attribute. GenerateSFImages returns one entry for each item.
            Assert.Equal(2, MultiFrameUtils.GenerateSFImages(emr).Count);
        }

        [Fact]
        public void MultiFrameUtils_SizesSpectroscopyVoxelsAndVolumeSets()
        {
            IDataObject spectroscopy = New("EnhancedSpectroscopy", (0x00280008u, 2), (0x00280010u, (ushort)4), (0x00280011u, (ushort)3),
                (0x00289108u, "COMPLEX"));
            var write = (IDataObjectWriteAccess)spectroscopy;
            DataItemsFactoryUtil.SetAttribute(write, 0x00289001, PMSValueRep.UInt32, "1");
            DataItemsFactoryUtil.SetAttribute(write, 0x00289002, PMSValueRep.UInt32, "512");

            // The two UInt32 values 1 and 512 are multiplied by 8 bytes per point: 1 × 512 × 8 =
            // 4096.
            Assert.Equal(1 * 512 * 2 * 4, MultiFrameUtils.GetVoxelSize(spectroscopy));   // complex floats
            Assert.Equal(4 * 3 * 2, MultiFrameUtils.GetNrOfVoxels(spectroscopy));
            // The *2 and /2 cancel, so the expected 49152 is one frame's 4 × 3 voxels times the
            // 4096-byte voxel size, while GetNrOfVoxels above also counted the 2 frames.
            Assert.Equal(4 * 3 * 2 * 4096 / 2, MultiFrameUtils.GetSpectroscopyFrameSize(spectroscopy));
            DataItemsFactoryUtil.SetAttribute(write, 0x00289108, PMSValueRep.String, "real");
            // After the type is switched to lower-case "real", which is still recognised, the
            // voxel size halves to 1 × 512 × 4 = 2048.
            Assert.Equal(2048, MultiFrameUtils.GetVoxelSize(spectroscopy));
            // GetVoxelSize fails even with a valid REAL type when the two UInt32 attributes are
            // absent. GetNrOfVoxels fails when only one dimension is present.
            Assert.Throws<FailException>(() => MultiFrameUtils.GetVoxelSize(New("EnhancedSpectroscopy", (0x00289108u, "REAL"))));
            Assert.Throws<FailException>(() => MultiFrameUtils.GetNrOfVoxels(New("EnhancedSpectroscopy", (0x00280010u, (ushort)4))));

            IDataObject volumeSet = New("VolumeSet", (0x00280008u, 5));
            IDataObject withBulk = New("VolumeDefinition", (0x200170A6u, 3), (0x00280010u, (ushort)8), (0x00280011u, (ushort)4),
                (0x00280100u, (ushort)16), (0x00280002u, (ushort)1), (0x200110FFu, new byte[] { 1 }));
            IDataObject noBulk = New("VolumeDefinition", (0x200170A6u, 2), (0x00280010u, (ushort)2), (0x00280011u, (ushort)2),
                (0x00280100u, (ushort)8), (0x00280002u, (ushort)3));
            Adopt(volumeSet, withBulk, noBulk);

            // 3 from the first attribute × 8 × 4 × 2 bytes for the 16-bit samples gives 192. The
            // one-byte attribute only marks the definition as having bulk data.
            Assert.Equal(3 * 8 * 4 * 2, MultiFrameUtils.GetVolumeDefinitionSize(withBulk, true));
            // noBulk has no byte attribute, so with the flag true it contributes 0. With false its
            // size 2 × 2 × 2 × 1 byte × 3 samples = 24 is returned.
            Assert.Equal(0, MultiFrameUtils.GetVolumeDefinitionSize(noBulk, true));
            Assert.Equal(2 * 2 * 2 * 3, MultiFrameUtils.GetVolumeDefinitionSize(noBulk, false));
            // The set sums its adopted definitions: 192 + 0 when the flag is true, 192 + 24 when
            // it is false. The 5 set on the volume set itself is not part of the sum.
            Assert.Equal(192, MultiFrameUtils.GetVolumeSetSize((IHierarchicalDataObject)volumeSet, true));
            Assert.Equal(192 + 24, MultiFrameUtils.GetVolumeSetSize((IHierarchicalDataObject)volumeSet, false));

            Assert.True(MultiFrameUtils.IsVolumeSet(volumeSet));
            Assert.False(MultiFrameUtils.IsVolumeSet(withBulk));
            // A null dictionary still answers for "VolumeSet". An unknown type name looked up in
            // the dictionary throws NotPresentException instead of returning false.
            Assert.True(MultiFrameUtils.IsVolumeSet("VolumeSet", null));
            Assert.False(MultiFrameUtils.IsVolumeSet("MRMFImage", Dictionary));
            Assert.Throws<NotPresentException>(() => MultiFrameUtils.IsVolumeSet("NoSuchType", Dictionary));
        }
    }
}
