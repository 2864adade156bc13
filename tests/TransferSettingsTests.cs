/*
 * Builds transfer settings objects, conversion entries, images and DICOM targets in memory and
 * checks how TransferSettings looks up a setting by object type and SOP class, chooses the
 * transferred image size, decides whether a lossy transfer needs a UID change and picks the
 * processing mode. The helpers build entries in the shape the settings read: global values on the
 * top settings object and per-type values in its conversion array.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters;
using Zentevik.EvvaVex.Private.Interfaces.Dicom;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TransferSettingsTests
    {
        /// <summary>
        /// Tag of the array of conversion entries inside a settings object.
        /// </summary>
        private const uint Conversions = 0x3001107Au;
        private const uint ObjectType = 0x30011035u;
        private const uint SopClass = 0x30011048u;
        /// <summary>
        /// Tag of the list of image sizes allowed for an object type.
        /// </summary>
        private const uint SupportedImageSizes = 0x30011009u;
        private const uint AttributeFiltering = 0x30011010u;
        private const uint ReceivePlainDicom = 0x30011050u;
        private const uint SopTxPairs = 0x300110BAu;
        private const uint PairSops = 0x3001100Eu;
        private const uint PairTransferSyntax = 0x30011088u;
        /// <summary>
        /// DICOM Rows (0028,0010) and Columns (0028,0011).
        /// </summary>
        private const uint Rows = 0x00280010u;
        private const uint Columns = 0x00280011u;
        /// <summary>
        /// Standard DICOM UIDs: MR and CT Image Storage, Grayscale Softcopy Presentation State
        /// Storage, and the JPEG Baseline transfer syntax, which is lossy.
        /// </summary>
        private const string MRSop = "1.2.840.10008.5.1.4.1.1.4";
        private const string CTSop = "1.2.840.10008.5.1.4.1.1.2";
        private const string PresentationStateSop = "1.2.840.10008.5.1.4.1.1.11.1";
        private const string JpegLossy = "1.2.840.10008.1.2.4.50";

        [Fact]
        public void TransferSettings_DecideWhetherAndHowImagesAreProcessed()
        {
            var toDicom = new TransferSettings(PIIM2DICOMProcessingMode.dicomTo2000Standard, true);
            Assert.True(toDicom.ConvertToDICOM);
            Assert.True(toDicom.MustProcessImages());
            Assert.Equal((int)PIIM2DICOMProcessingMode.dicomTo2000Standard, toDicom.ProcessingTask);

            // With no settings object, no image processing is needed and no object type is
            // configured.
            var plain = new TransferSettings(null);
            Assert.False(plain.MustProcessImages());
            Assert.False(plain.ContainsObjectType("MRImage", null));

            // With the second argument true, images must be processed, and an MR image gets the
            // processed-image mode.
            var processed = new TransferSettings(null, true, null);
            Assert.True(processed.MustProcessImages());
            Assert.Equal((int)PIIM2DICOMProcessingMode.convertToProcessedImage,
                processed.GetProcessingMode(DataItemsFactoryUtil.CreateDataObject("MRImage", DAIDictionaryUtil.PIIMDictionary, "DEFAULT")));
        }

        /// <summary>An object conversion entry of the settings for the object type (and SOP class), with its settings.</summary>
        private static IDataObject Conversion(string objectType, string sopClass, params (uint Tag, string Value)[] settings)
        {
            // A null object type or SOP class leaves that tag unset; an entry without either holds
            // global settings.
            IDataObject conversion = DataItemsFactoryUtil.CreateDataObject("TransferSettings");
            if (objectType != null)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)conversion, ObjectType, objectType);
            }
            if (sopClass != null)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)conversion, SopClass, sopClass);
            }
            foreach (var (tag, value) in settings)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)conversion, tag, value);
            }
            return conversion;
        }

        /// <summary>Settings with the global settings and the conversion entries.</summary>
        private static IDataObject Settings(IDataObject[] conversions, params (uint Tag, string Value)[] global)
        {
            // The top object is built like an entry with neither tag, so its own settings are the
            // global ones.
            IDataObject settings = Conversion(null, null, global);
            DataItemsFactoryUtil.SetIDataObjectArray((IDataObjectWriteAccess)settings, Conversions, conversions);
            return settings;
        }

        private static IDataObject Image(string type, string sopClass, ushort rows, ushort columns)
        {
            // 0x00080016 is the DICOM SOP Class UID tag.
            return DataObjectSteps.New(type, (0x00080016u, sopClass), (Rows, rows), (Columns, columns));
        }

        /// <summary>A DICOM file repository accepting the SOP classes with one transfer syntax per pair.</summary>
        private static IDataObject DicomTarget(params (string[] Sops, string TransferSyntax)[] pairs)
        {
            IDataObject target = DataItemsFactoryUtil.CreateDataObject("DICOMFileRepository");
            IDataObject[] items = new IDataObject[pairs.Length];
            for (int i = 0; i < pairs.Length; i++)
            {
                items[i] = DataItemsFactoryUtil.CreateDataObject("TransferSettings");
                // Each pair lists the SOP classes the target accepts under one transfer syntax.
                DataItemsFactoryUtil.SetIStringArray((IDataObjectWriteAccess)items[i], PairSops, pairs[i].Sops);
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)items[i], PairTransferSyntax, pairs[i].TransferSyntax);
            }
            DataItemsFactoryUtil.SetIDataObjectArray((IDataObjectWriteAccess)target, SopTxPairs, items);
            return target;
        }

        [Fact]
        public void TransferSettings_FromTheTargetConfigurationAnswersSettingsImageSizeAndLossyUidChange()
        {
            IDataObject source = DataItemsFactoryUtil.CreateDataObject("DBRepository");
            // MR goes with lossy JPEG; CT goes with Explicit VR Little Endian, which is lossless.
            IDataObject target = DicomTarget((new[] { MRSop }, JpegLossy), (new[] { CTSop }, "1.2.840.10008.1.2.1"));
            DataItemsFactoryUtil.SetIDataObject((IDataObjectWriteAccess)target, 0x30011078u,
                Settings(new[] { Conversion("MRImage", null, (AttributeFiltering, "DICOM")) }));
            // The sizes are written on the settings object attached to the target, so they are
            // global settings.
            DataItemsFactoryUtil.SetIInt32Array((IDataObjectWriteAccess)DAIUtil.GetDataObjectValue(target, 0x30011078u),
                SupportedImageSizes, new[] { 256, 512 });

            var settings = new TransferSettings(source, target, (IDataSourceConnection)null, (IDataSinkConnection)null, null);

            Assert.Equal(2, settings.ProcessingTask);   // from PIIM to DICOM
            Assert.Equal("DICOM", settings.GetStringValue("MRImage", MRSop, AttributeFiltering));
            // 300 is rounded up to the next configured size, 512.
            Assert.True(settings.GetTransferredImageSize("MRImage", Image("MRImage", MRSop, 300, 300), out int size));
            Assert.Equal(512, size);
            // The MR transfer syntax is lossy, so its UID must change; the CT one is lossless.
            Assert.True(settings.UIDChangeForLossyRequired(MRSop));
            Assert.False(settings.UIDChangeForLossyRequired(CTSop));
        }

        [Fact]
        public void TransferSettings_SettingsOfTypeAndSopClassComeBeforeThoseOfTheTypeAndTheGlobalOnes()
        {
            var settings = new TransferSettings(Settings(new[]
                {
                    Conversion("MRImage", MRSop, (AttributeFiltering, "DICOM")),
                    Conversion("MRImage", null, (AttributeFiltering, "PMS")),
                    Conversion(null, CTSop, (AttributeFiltering, "FOREIGN")),   // without object type: ignored
                },
                (AttributeFiltering, "PMG"), (ReceivePlainDicom, "true")));

            Assert.Equal("DICOM", settings.GetStringValue("MRImage", MRSop, AttributeFiltering));
            // There is no MR entry for the CT SOP class, so the MR entry without a SOP class
            // applies.
            Assert.Equal("PMS", settings.GetStringValue("MRImage", CTSop, AttributeFiltering));
            // The only CT entry has no object type and is ignored, so the global value applies.
            Assert.Equal("PMG", settings.GetStringValue("CTImage", CTSop, AttributeFiltering));
            Assert.Equal("PMG", settings.GetStringValue(null, null, AttributeFiltering));
            Assert.True(settings.GetBooleanValue("MRImage", MRSop, ReceivePlainDicom));   // the global one, in any case
            // A boolean setting that is not set reads as false.
            Assert.False(settings.GetBooleanValue("MRImage", MRSop, 0x300114F2u));
            Assert.Null(settings.GetAttributeValue("CTImage", null, 0x300114F2u));
            // The MR entry without a SOP class matches any SOP class; the CT entry without a type
            // matches nothing.
            Assert.True(settings.ContainsObjectType("MRImage", CTSop));
            Assert.False(settings.ContainsObjectType("CTImage", CTSop));
        }

        [Fact]
        public void TransferSettings_TransferredImageSizeIsTheNextConfiguredSizeUpOrElseTheLargest()
        {
            IDataObject mr = Conversion("MRImage", null);
            // The sizes are unsorted; the smallest one that is at least the larger image side is
            // chosen, for example 300 → 512.
            DataItemsFactoryUtil.SetIInt32Array((IDataObjectWriteAccess)mr, SupportedImageSizes, new[] { 1024, 256, 512 });
            var settings = new TransferSettings(Settings(new[] { mr }));

            int Size(ushort rows, ushort columns)
            {
                Assert.True(settings.GetTransferredImageSize("MRImage", Image("MRImage", MRSop, rows, columns), out int size));
                return size;
            }
            Assert.Equal(512, Size(300, 300));
            Assert.Equal(512, Size(100, 300));   // the larger side counts
            Assert.Equal(512, Size(512, 256));   // a configured larger side is kept
            Assert.Equal(256, Size(100, 100));
            // 2048 is above every configured size, so the largest, 1024, is used.
            Assert.Equal(1024, Size(2048, 2048));
            // A square image already at a configured size needs no change: false, with size 0.
            Assert.False(settings.GetTransferredImageSize("MRImage", Image("MRImage", MRSop, 512, 512), out int kept));   // a configured square size stays
            Assert.Equal(0, kept);
            // Without Columns no size can be found.
            Assert.False(settings.GetTransferredImageSize("MRImage", DataObjectSteps.New("MRImage", (Rows, (ushort)300)), out _));
            // There is no CT entry, hence no sizes for CT.
            Assert.False(settings.GetTransferredImageSize("CTImage", Image("CTImage", CTSop, 300, 300), out _));
        }

        [Fact]
        public void TransferSettings_ProcessingModeFollowsTheSettingsAndTheTargetsPresentationStateSupport()
        {
            IDataObject mr = Conversion("MRImage", null);
            DataItemsFactoryUtil.SetIInt32Array((IDataObjectWriteAccess)mr, SupportedImageSizes, new[] { 256 });
            // The MF entry sets ReceivePlainDicom to "TRUE" in capitals, which still reads as
            // true.
            var toPiim = new TransferSettings(Settings(new[] { mr, Conversion("MFImage", null, (ReceivePlainDicom, "TRUE")) }));
            IDataObject frame = DataObjectSteps.New("Frame");
            // The frame becomes a child of the MF image, and the mode is found from that image.
            DataObjectSteps.Adopt(DataObjectSteps.New("MFImage", (0x00080016u, MRSop)), frame);

            Assert.Equal((int)PIIM2DICOMProcessingMode.pIimToSC, toPiim.GetProcessingMode(frame));   // the frame's image decides
            Assert.Equal((int)PIIM2DICOMProcessingMode.toDicom99Standard, toPiim.GetProcessingMode(Image("MRImage", MRSop, 256, 256)));
            IDataObject extended = Image("MRImage", MRSop, 256, 256);
            ((IDataObjectAttributeModify)extended).SetAttributeNoValue(0x20019000u, 15, -1);
            Assert.Equal((int)PIIM2DICOMProcessingMode.toDicom99ExtendedSpecial, toPiim.GetProcessingMode(extended));
            // Here 300 is not rounded up to 256: a size that is not allowed throws.
            Assert.Throws<FailException>(() => toPiim.GetProcessingMode(Image("MRImage", MRSop, 300, 300)));   // size not allowed

            // The target accepts MR, CT and presentation states, so its conversion is to DICOM.
            IDataObject target = DicomTarget((new[] { MRSop, CTSop, PresentationStateSop }, "1.2.840.10008.1.2.1"));
            DataItemsFactoryUtil.SetIDataObject((IDataObjectWriteAccess)target, 0x30011078u,
                Settings(new[] { Conversion("MRImage", null, (AttributeFiltering, "DICOM")) }));
            var toDicom = new TransferSettings(DataItemsFactoryUtil.CreateDataObject("DBRepository"), target,
                (IDataSourceConnection)null, (IDataSinkConnection)null, null);

            Assert.True(toDicom.ConvertToDICOM);
            Assert.Equal((int)PIIM2DICOMProcessingMode.dicomTo2000Standard, toDicom.GetProcessingMode(Image("MRImage", MRSop, 256, 256)));
            // MR, which has a conversion entry, gets the standard mode; CT, which has none, gets
            // the extended mode.
            Assert.Equal((int)PIIM2DICOMProcessingMode.dicomTo2000Extended, toDicom.GetProcessingMode(Image("CTImage", CTSop, 256, 256)));
            // Without a SOP class no UID change is required.
            Assert.False(toDicom.UIDChangeForLossyRequired(null));
        }
    }
}
