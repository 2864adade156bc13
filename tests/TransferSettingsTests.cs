using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TransferSettingsTests
    {
        [Fact]
        public void TransferSettings_DecideWhetherAndHowImagesAreProcessed()
        {
            var toDicom = new TransferSettings(PIIM2DICOMProcessingMode.dicomTo2000Standard, true);
            Assert.True(toDicom.ConvertToDICOM);
            Assert.True(toDicom.MustProcessImages());
            Assert.Equal((int)PIIM2DICOMProcessingMode.dicomTo2000Standard, toDicom.ProcessingTask);

            var plain = new TransferSettings(null);
            Assert.False(plain.MustProcessImages());
            Assert.False(plain.ContainsObjectType("MRImage", null));

            var processed = new TransferSettings(null, true, null);
            Assert.True(processed.MustProcessImages());
            Assert.Equal((int)PIIM2DICOMProcessingMode.convertToProcessedImage,
                processed.GetProcessingMode(DataItemsFactoryUtil.CreateDataObject("MRImage", DAIDictionaryUtil.PIIMDictionary, "DEFAULT")));
        }
    }
}
