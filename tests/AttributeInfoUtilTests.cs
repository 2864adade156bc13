/*
 * Stores the Modality attribute of a Series object with representations other than the
 * dictionary's, then checks what AttributeInfoUtil reports. A present attribute gives the stored
 * representations, an absent one gives the dictionary's, and -1 results when there is neither. A
 * null object is rejected with ArgumentException.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AttributeInfoUtilTests
    {
        /// <summary>
        /// The DICOM tags Modality (0008,0060), Series Description (0008,103E) and Series Number
        /// (0020,0011), each as group and element in one UInt32.
        /// </summary>
        private const uint Modality = 0x00080060;
        private const uint SeriesDescription = 0x0008103E;
        private const uint SeriesNumber = 0x00200011;

        [Fact]
        public void AttributeInfoUtil_GivesTheStoredRepresentationsAndForAbsentAttributesTheDefinedOnes()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IDataObject series = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            // Modality is stored with other representations than the dictionary's (STRING, CS)
            ((IDataObjectWriteAccess)series).SetString(Modality, PMSValueRep.StringArray, DICOMValueRep.LO, new[] { "MR", "CT" });

            int pmsVR;
            int dicomVR;
            // Returns the stored attribute itself and gives both representations through the out
            // parameters.
            IDataAttribute modality = AttributeInfoUtil.GetStoredVRInformation(series, Modality, out pmsVR, out dicomVR);
            Assert.Equal(Modality, modality.Tag);
            Assert.Equal(new[] { PMSValueRep.StringArray, DICOMValueRep.LO }, new[] { pmsVR, dicomVR });
            // For an attribute that is not stored, the result is null and the DICOM representation
            // is -1.
            Assert.Null(AttributeInfoUtil.GetStoredVRInformation(series, SeriesDescription, out pmsVR, out dicomVR));
            Assert.Equal(-1, dicomVR);

            AttributeInfoUtil.GetStoredPmsVR(series, Modality, out pmsVR);
            AttributeInfoUtil.GetStoredDicomVR(series, Modality, out dicomVR);
            Assert.Equal(new[] { PMSValueRep.StringArray, DICOMValueRep.LO }, new[] { pmsVR, dicomVR });
            // A stored attribute wins over the dictionary's definition, so these still give
            // StringArray and LO.
            AttributeInfoUtil.GetStoredOrDefinedPmsVR(series, dictionary, Modality, out pmsVR);
            AttributeInfoUtil.GetStoredOrDefinedDicomVR(series, dictionary, Modality, out dicomVR);
            Assert.Equal(new[] { PMSValueRep.StringArray, DICOMValueRep.LO }, new[] { pmsVR, dicomVR });

            // absent: the dictionary's representations, or -1 without a dictionary
            AttributeInfoUtil.GetStoredOrDefinedPmsVR(series, dictionary, SeriesNumber, out pmsVR);
            AttributeInfoUtil.GetStoredOrDefinedDicomVR(series, dictionary, SeriesNumber, out dicomVR);
            Assert.Equal(new[] { dictionary[SeriesNumber].Representation, dictionary[SeriesNumber].DICOMRepresentation }, new[] { pmsVR, dicomVR });
            // Without a dictionary an absent attribute has nothing to fall back on, so both
            // representations come out as -1.
            AttributeInfoUtil.GetStoredOrDefinedPmsVR(series, null, SeriesNumber, out pmsVR);
            AttributeInfoUtil.GetStoredOrDefinedDicomVR(series, null, SeriesNumber, out dicomVR);
            Assert.Equal(new[] { -1, -1 }, new[] { pmsVR, dicomVR });

            Assert.Equal("Modality", AttributeInfoUtil.GetStoredAttributeDefinition(series, Modality).Name);
            // A definition is given even for Series Description, which the object does not hold.
            Assert.Equal("SeriesDescription", AttributeInfoUtil.GetStoredAttributeDefinition(series, SeriesDescription).Name);
            Assert.Throws<ArgumentException>(() => AttributeInfoUtil.GetStoredAttributeDefinition(null, Modality));
            Assert.Throws<ArgumentException>(() => AttributeInfoUtil.GetStoredPmsVR(null, Modality, out pmsVR));
            Assert.Throws<ArgumentException>(() => AttributeInfoUtil.GetStoredOrDefinedDicomVR(null, dictionary, Modality, out dicomVR));
        }
    }
}
