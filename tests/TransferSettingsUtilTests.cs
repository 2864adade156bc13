/*
 * Checks that TransferSettingsUtil treats the DICOM network, MOD, ACR-NEMA, DVD and USB repository
 * types as DICOM and the image-file-format type as a processed-image repository.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TransferSettingsUtilTests
    {
        [Fact]
        public void TransferSettingsUtil_ClassifiesRepositoriesByTheirKindOfType()
        {
            // None of the DICOM types counts as a processed-image repository.
            foreach (string dicom in new[] { "DICOMNetworkRepository", "DICOMMODRepository", "ACRNemaMODRepository", "DICOMDVDFileRepository", "DICOMUSBRepository" })
            {
                Assert.True(TransferSettingsUtil.IsDICOMRepository(DataItemsFactoryUtil.CreateDataObject(dicom)), dicom);
                Assert.False(TransferSettingsUtil.IsProcessedImageRepository(DataItemsFactoryUtil.CreateDataObject(dicom)), dicom);
            }
            // A relational database repository is not a DICOM repository.
            Assert.False(TransferSettingsUtil.IsDICOMRepository(DataItemsFactoryUtil.CreateDataObject("RelationalDBRepository")));
            Assert.False(TransferSettingsUtil.IsDICOMRepository(DataItemsFactoryUtil.CreateDataObject("ImageFileFormatRepository")));
            // The image-file-format repository is a processed-image repository, not a DICOM one.
            Assert.True(TransferSettingsUtil.IsProcessedImageRepository(DataItemsFactoryUtil.CreateDataObject("ImageFileFormatRepository")));
            // Null yields false from both checks instead of throwing.
            Assert.False(TransferSettingsUtil.IsDICOMRepository(null));
            Assert.False(TransferSettingsUtil.IsProcessedImageRepository(null));
        }
    }
}
