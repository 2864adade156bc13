/*
 * Tests DAIDictionaryUtil lookups against the built-in PIIM dictionary and against a dictionary
 * read from an apf file written to a temporary folder. The tests cover object type inheritance,
 * attribute lookup by tag, name and tag text, value representations and key tags. They also cover
 * the fallbacks for unknown tags and types, nested-type detection, and combining two dictionaries
 * so lookups try the first before the second.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAIDictionaryUtilTests
    {
        /// <summary>
        /// Group sits in the high 16 bits and element in the low 16. StudyDate 0x00080020 is
        /// therefore the text 0008,0020 used below.
        /// </summary>
        private const uint PatientName = 0x00100010u;
        private const uint StudyDate = 0x00080020u;

        [Fact]
        public void DAIDictionaryUtil_LooksUpTypesAttributesNamesAndVRsInThePIIMDictionary()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;

            Assert.Equal("MRMFImage", DAIDictionaryUtil.GetObjectTypeDefinition("MRMFImage", piim).Name);
            // The top super type is the end of the chain of super types. Kind-of holds from a
            // derived type up to its ancestor, not the reverse.
            Assert.Equal("Image", DAIDictionaryUtil.GetTopSuperObjectType("MRMFImage", piim));
            Assert.True(DAIDictionaryUtil.ObjectTypeIsKindOf("MRMFImage", "MFImage", piim));
            Assert.False(DAIDictionaryUtil.ObjectTypeIsKindOf("MFImage", "MRMFImage", piim));
            // A search from MRImage upward finds PatientName on the Patient level. A search at the
            // Study level alone gives null.
            Assert.Equal("Patient", DAIDictionaryUtil.SearchAttributeInHierarchy(PatientName, piim, "MRImage").Name);
            Assert.Null(DAIDictionaryUtil.SearchAttributeAtLevel(PatientName, piim, "Study"));
            Assert.Equal("PatientName", DAIDictionaryUtil.GetTagName(PatientName, piim));
            // The flag chooses how the text is read. False looks it up as an attribute name,
            // matching regardless of case, and true parses it as group,element tag text.
            Assert.Equal(PatientName, DAIDictionaryUtil.GetAttributeDefinition("patientname", piim, false).Tag);
            Assert.Equal(StudyDate, DAIDictionaryUtil.GetAttributeDefinition("0008,0020", piim, true).Tag);
            Assert.Equal(15, DAIDictionaryUtil.GetPMSValueRepresentation(PatientName, piim));   // String
            Assert.Equal(DICOMValueRep.DA, DAIDictionaryUtil.GetDICOMValueRepresentation(StudyDate, piim));
            Assert.Equal(DAIDictionaryUtil.seriesKeyTags, DAIDictionaryUtil.GetKeyTags(piim, "MRSeries"));
        }

        [Fact]
        public void DAIDictionaryUtil_UnknownTagsAndTypesGiveNullMinusOneOrTheTagText()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            const uint unknown = 0x7777AAAAu;

            Assert.Null(DAIDictionaryUtil.GetAttributeDefinition(unknown, piim));
            Assert.Null(DAIDictionaryUtil.GetTagNameFromDictionary(unknown, piim));
            // GetTagName falls back to the tag's text form where the dictionary lacks the tag,
            // whereas GetTagNameFromDictionary gives null.
            Assert.Equal(Tag.ToString(unknown), DAIDictionaryUtil.GetTagName(unknown, piim));
            Assert.Equal(-1, DAIDictionaryUtil.GetPMSValueRepresentation(unknown, piim));
            Assert.Equal(-1, DAIDictionaryUtil.GetDICOMValueRepresentation(unknown, null));
            Assert.Null(DAIDictionaryUtil.GetObjectTypeDefinition("NoSuchType", piim));
            Assert.Null(DAIDictionaryUtil.GetTopSuperObjectType("NoSuchType", piim));
            // A type the dictionary does not define gets the image key tags instead of null.
            Assert.Equal(DAIDictionaryUtil.imageKeyTags, DAIDictionaryUtil.GetKeyTags(piim, "NoSuchType"));
        }

        [Fact]
        public void DAIDictionaryUtil_IsNestedObjectTypeKnowsSequenceItemTypesAndRejectsUnknownTypes()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;

            Assert.True(DAIDictionaryUtil.IsNestedObjectType("MFImageObject", piim));
            Assert.False(DAIDictionaryUtil.IsNestedObjectType("Patient", piim));
            Assert.False(DAIDictionaryUtil.IsNestedObjectType("FOREIGN", piim));
            // Patient and FOREIGN are answered false without failing; only a type missing from the
            // dictionary throws.
            Assert.Throws<FailException>(() => DAIDictionaryUtil.IsNestedObjectType("NoSuchType", piim));
        }

        [Fact]
        public void DAIDictionaryUtil_CombinedDictionarySearchesThePrimaryThenTheSecondary()
        {
            IDataDictionary config = DAIDictionaryUtil.ConfigDictionary;
            IDataDictionary audit = DAIDictionaryUtil.AuditDictionary;

            IDataDictionary combined = DAIDictionaryUtil.CombineDictionaries(config, audit);

            // RemoteNodeType is defined only in the audit dictionary, so the combined one finds it
            // through the secondary. An attribute config knows comes back as the very object
            // config returns.
            Assert.True(combined.HasObjectTypeDefinition("DICOMNetworkRepository"));
            Assert.True(combined.HasObjectTypeDefinition("RemoteNodeType"));
            Assert.False(config.HasObjectTypeDefinition("RemoteNodeType"));
            Assert.Same(config.GetAttributeDefinition(PatientName), combined.GetAttributeDefinition(PatientName));
            // With either side null, the other dictionary itself is returned rather than a
            // combination.
            Assert.Same(audit, DAIDictionaryUtil.CombineDictionaries(null, audit));
            Assert.Same(config, DAIDictionaryUtil.CombineDictionaries(config, null));
        }

        [Fact]
        public void DAIDictionaryUtil_ReadDataDictionaryAddsApfAndReadsTheIndexFileFromTheSearchDirectory()
        {
            using (var dir = new TempFolder())
            {
                // A minimal model: one attribute with its PMS and DICOM representations, a Person
                // type holding it, and an Employee type whose super type is Person.
                dir.File("Mine.apf",
                    "<DataDictionaries><Model Name='Mine'>" +
                    "<Attribute Tag='00100020' Name='PatientID' PmsVR='STRING' DicomVR='LO' />" +
                    "<ObjectType Name='Person' Attributes='00100020:1' />" +
                    "<ObjectType Name='Employee' Super='Person' />" +
                    "</Model></DataDictionaries>");

                // The model name is given without an extension, and Mine.apf in the folder is
                // found. A name that already ends in .APF but has no file throws
                // FileNotFoundException.
                IDataDictionary mine = DAIDictionaryUtil.ReadDataDictionary(dir.Path, "Mine", null);

                Assert.Equal("Person", DAIDictionaryUtil.GetTopSuperObjectType("Employee", mine));
                Assert.Equal("Person", DAIDictionaryUtil.SearchAttributeAtLevel(0x00100020u, mine, "Person").Name);
                Assert.Equal("PatientID", DAIDictionaryUtil.GetTagName(0x00100020u, mine));
                Assert.Throws<FileNotFoundException>(() => DAIDictionaryUtil.ReadDataDictionary(dir.Path, "Missing.APF", null));
            }
        }
    }
}
