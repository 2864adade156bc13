/*
 * Tests DataItemsFactoryUtil as the creation path for data objects, attributes and values across
 * broker contexts. It checks that creation honours context names and PMS and DICOM
 * representations, and that illegal representations or types the dictionary does not know raise
 * FailException. It also checks that SetAttribute parses its text syntax for scalars, arrays, {n}
 * repeaters and nested objects. Finally it checks how the copy helpers differ in their handling of
 * nested objects, value-less attributes and dictionary filtering. A minimal private IDataAttribute
 * is registered in one broker context to reach the ROID path that does not go through attribute
 * values.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DataItemsFactoryUtilTests
    {
        /// <summary>
        /// Values, Sequence and Nested are group 0019 tags used only as free slots. Sequence is not
        /// a Series attribute in the dictionary, and the filtered copy depends on that.
        /// </summary>
        private const uint PatientName = 0x00100010;
        private const uint PatientId = 0x00100020;
        private const uint Values = 0x00191001;
        private const uint Sequence = 0x00191002;
        private const uint Nested = 0x00191003;
        private const uint Modality = 0x00080060;

        [Fact]
        public void Create_MakesObjectsAttributesAndEveryKindOfValueInEachContext()
        {
            // Every one of the four context names must yield a persistent object of the asked type
            // and an attribute with the given tag and representations.
            foreach (string context in new[] { "DEFAULT", "DICOM", "DICOM_MEDIA", "PMS_ACRNEMA_MOD" })
            {
                IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient", null, context);
                Assert.IsAssignableFrom<IPersistentDataObject>(patient);
                Assert.Equal("Patient", patient.Type);

                // A null type and dictionary skip the dictionary checks, so the representations
                // are kept exactly as passed.
                IDataAttribute name = DataItemsFactoryUtil.CreateDataAttribute(PatientName, PMSValueRep.String, DICOMValueRep.PN, null, null, context);
                Assert.Equal(PatientName, name.Tag);
                Assert.Equal(PMSValueRep.String, name.PMSRepresentation);
                Assert.Equal(DICOMValueRep.PN, name.DICOMRepresentation);
            }

            // each PMS value representation gets a value of its own kind (a binary byte array is a byte array)
            for (int vr = PMSValueRep.ByteArray; vr <= PMSValueRep.ByteArrayForBinary; vr++)
            {
                // The loop relies on the PMS representation constants running contiguously from
                // ByteArray to ByteArrayForBinary. Only ByteArrayForBinary reports back a
                // different representation, ByteArray.
                IDataAttributeValue value = DataItemsFactoryUtil.CreateIDataAttributeValue(vr, DataItemsFactoryUtil.DicomContext);
                Assert.Equal(vr == PMSValueRep.ByteArrayForBinary ? PMSValueRep.ByteArray : vr, DAIUtil.GetPMSRepresentation(value));
            }
            // The null broker is cast to Broker to pick this overload, and the ROID keeps its
            // string.
            Assert.Equal("1.2.3", DataItemsFactoryUtil.CreateIDataROID("1.2.3", (Broker)null).Value);
            // Bulk data reports its size as a long byte count, 4 for four bytes.
            Assert.Equal(4L, DataItemsFactoryUtil.CreateIBulkData(new byte[] { 1, 2, 3, 4 }, (Broker)null).Size);
            Assert.Equal("Study", DataItemsFactoryUtil.InMemoryFactory.CreateDataObject("Study").Type);
            // 99 is outside the PMS range, and value creation reports it as a
            // BrokerObjectCreationException, not a FailException.
            Assert.Throws<BrokerObjectCreationException>(() => DataItemsFactoryUtil.CreateIDataAttributeValue(99, null));

            // a context whose attribute class does not create values: the ROID comes from the ROID alias
            BrokerContext plain = new BrokerContext("Tests.PlainAttribute", "DEFAULT");
            // With PlainAttribute registered under the attribute alias, CreateIDataROID still
            // yields the ROID string. So the ROID does not depend on the attribute class producing
            // a value.
            plain.RegisterAliasToClass(DataAccessAliases.IDataAttributeAlias, typeof(PlainAttribute).AssemblyQualifiedName, false);
            Assert.Equal("1.2.3", DataItemsFactoryUtil.CreateIDataROID("1.2.3", new Broker(plain)).Value);
        }

        [Fact]
        public void Create_RefusesIllegalRepresentationsAndTypesTheDictionaryDoesNotKnow()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            // An out-of-range PMS representation here, and an out-of-range DICOM representation on
            // the next line, each raise FailException.
            Assert.Throws<FailException>(() => DataItemsFactoryUtil.CreateDataAttribute(PatientName, 99, DICOMValueRep.PN, null, null, "DEFAULT"));
            Assert.Throws<FailException>(() => DataItemsFactoryUtil.CreateDataAttribute(PatientName, PMSValueRep.String, 99, null, null, "DEFAULT"));
            // Given a dictionary, a type it does not define is refused for attributes, just as it
            // is for objects further down.
            Assert.Throws<FailException>(() => DataItemsFactoryUtil.CreateDataAttribute(PatientName, PMSValueRep.String, DICOMValueRep.PN, "NoSuchType", dictionary, "DEFAULT"));
            // PMSValueRep.None has no value kind, so no value can be created for it.
            Assert.Throws<FailException>(() => DataItemsFactoryUtil.CreateDataAttributeValue(PMSValueRep.None, PatientName, null, null, "DEFAULT"));
            Assert.Throws<FailException>(() => DataItemsFactoryUtil.CreateDataObject("NoSuchType", dictionary, "DEFAULT"));

            // with the dictionary, an attribute takes the defined representations; "FOREIGN" skips the type check
            IDataAttribute name = DataItemsFactoryUtil.CreateDataAttribute(PatientName, -1, -1, "FOREIGN", dictionary, "DEFAULT");
            Assert.Equal(PMSValueRep.String, name.PMSRepresentation);
            Assert.Equal(DICOMValueRep.PN, name.DICOMRepresentation);
        }

        [Fact]
        public void SetAttribute_ParsesScalarsArraysRepeatersAndEmptyValues()
        {
            IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient", null, "DEFAULT");
            IDataObjectWriteAccess writer = (IDataObjectWriteAccess)patient;

            DataItemsFactoryUtil.SetAttribute(writer, PatientName, PMSValueRep.String, "Doe^John");
            // Comma-separated items are parsed as doubles, so exponent notation works: 3e2 becomes
            // 300 and -2 stays negative.
            DataItemsFactoryUtil.SetAttribute(writer, Values, PMSValueRep.DoubleArray, "1.5, -2, 3e2");
            // 4{a, b} declares four entries but supplies only two.
            DataItemsFactoryUtil.SetAttribute(writer, PatientId, PMSValueRep.StringArray, "4{a, b}");

            Assert.Equal("Doe^John", DAIUtil.GetStringValue(patient, PatientName));
            Assert.Equal(new[] { 1.5, -2, 300 }, DAIUtil.GetDoubleArrayValue(patient, Values));
            // a {n} repeater larger than the items pads with empty entries
            Assert.Equal(new[] { "a", "b", null, null }, DAIUtil.GetStringArrayValue(patient, PatientId));
            // Text that is not a number, given for Int32, surfaces as a FormatException rather
            // than a FailException.
            Assert.Throws<FormatException>(() => DataItemsFactoryUtil.SetAttribute(writer, Values, PMSValueRep.Int32, "x"));
            // an empty value is stored (empty), not refused
            DataItemsFactoryUtil.SetAttribute(writer, Values, PMSValueRep.DoubleArray, "");
            Assert.Equal(new double[0], DAIUtil.GetDoubleArrayValue(patient, Values));

            // binary text keeps the binary representation; a ROID array takes at most maxValues
            DataItemsFactoryUtil.SetAttribute(writer, Values, PMSValueRep.ByteArrayForBinary, "1, 2");
            // Binary text keeps ByteArrayForBinary as the stored representation, unlike the
            // created values checked earlier, which report ByteArray.
            Assert.Equal(PMSValueRep.ByteArrayForBinary, DAIUtil.GetPMSValueRepresentation(patient, Values));
            // A maxValues of 2 keeps the first two of the three ROIDs, in order.
            DataItemsFactoryUtil.SetIDataROIDArray(writer, PatientId, 2, new[] { "r1", "r2", "r3" });
            Assert.Equal(new[] { "r1", "r2" }, DAIUtil.GetDataROIDArrayValue(patient, PatientId));
        }

        [Fact]
        public void SetAttribute_BuildsNestedObjectsByAttributeNameAndSetOrRemoveFollowsTheDefinition()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IDataObject series = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            IDataObjectWriteAccess writer = (IDataObjectWriteAccess)series;

            // "Type n{attr{v}, ...}" and, without the repeater, "Type attr{v}, ..."
            DataItemsFactoryUtil.SetAttribute(writer, Sequence, PMSValueRep.DataObject, "MFImageObject 1{SOPInstanceUID{1.2.3}, NumberOfSFImageObjects{4}}");
            DataItemsFactoryUtil.SetAttribute(writer, Nested, PMSValueRep.DataObject, "MFImageObject SOPInstanceUID{1.2.4}");
            IDataObject item = DAIUtil.GetDataObjectValue(series, Sequence);
            Assert.Equal("MFImageObject", item.Type);
            Assert.Equal("1.2.3", DAIUtil.GetStringValue(item, 0x00080018));
            // The text 4 becomes UInt32 4, taken from the dictionary definition of
            // NumberOfSFImageObjects, since SetAttribute receives only text.
            Assert.Equal(4u, DAIUtil.GetUInt32Value(item, 0x10011010));
            Assert.Equal("1.2.4", DAIUtil.GetStringValue(DAIUtil.GetDataObjectValue(series, Nested), 0x00080018));
            // ", " inside a value's braces does not split the attribute list
            DataItemsFactoryUtil.SetAttribute(writer, Nested, PMSValueRep.DataObject, "PresentationAspect SOPInstanceUID{9.9}, WindowCenter{40, 50}");
            Assert.Equal(new[] { 40.0, 50 }, DAIUtil.GetDoubleArrayValue(DAIUtil.GetDataObjectValue(series, Nested), 0x00281050));

            // The definition supplies the CS representation, which SetOrRemoveAttribute applies
            // along with the value.
            IDataAttributeDefinition modality = dictionary.GetAttributeDefinition(0x00080060);
            DataItemsFactoryUtil.SetOrRemoveAttribute(writer, modality, "MR");
            Assert.Equal("MR", DAIUtil.GetStringValue(series, 0x00080060));
            Assert.Equal(DICOMValueRep.CS, DAIUtil.GetDicomValueRepresentation(series, 0x00080060));
            // The literal text null removes the attribute instead of storing the string.
            DataItemsFactoryUtil.SetOrRemoveAttribute(writer, modality, "null");
            Assert.False(series.HasAttribute(0x00080060));
        }

        [Fact]
        public void Copy_DeepCopiesOwnNestedObjectsShallowCopiesShareThemAndTheDictionaryFilters()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IDataObject series = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            ((IPersistentDataObjectInit)series).ROID = "series-1";
            DAIUtil.SetStringValue(series, Modality, "MR");
            DataItemsFactoryUtil.SetAttribute((IDataObjectWriteAccess)series, Sequence, PMSValueRep.DataObject, "MFImageObject 1{SOPInstanceUID{1.2.3}}");
            IDataObject item = DAIUtil.GetDataObjectValue(series, Sequence);

            // All five copies are made before the item is changed. A copy that shares the item
            // sees the change, while one that owns a copied item keeps 1.2.3.
            IDataObject deep = DataItemsFactoryUtil.CopyDataObject(series, null, "DICOM");
            IDataObject viaRead = DataItemsFactoryUtil.CopyDataObjectViaReadAccess(series, null, null);
            IDataObject viaFactory = DataItemsFactoryUtil.CopyDataObjectViaFactory(series, null, DataItemsFactoryUtil.InMemoryFactory);
            IDataObject shallow = DataItemsFactoryUtil.ShallowCopyDataObject(series, null, "DEFAULT");
            IDataObject filtered = DataItemsFactoryUtil.CopyDataObjectViaDictionary(series, null, dictionary, null);
            DAIUtil.SetStringValue(item, 0x00080018, "changed");

            // Every route keeps the type, the ROID, the Modality value and its CS representation.
            foreach (IDataObject copy in new[] { deep, viaRead, viaFactory, shallow, filtered })
            {
                Assert.NotSame(series, copy);
                Assert.Equal("Series", copy.Type);
                Assert.Equal("series-1", ((IPersistentDataObject)copy).ROID);
                Assert.Equal("MR", DAIUtil.GetStringValue(copy, Modality));
                Assert.Equal(DICOMValueRep.CS, DAIUtil.GetDicomValueRepresentation(copy, Modality));
            }
            foreach (IDataObject copy in new[] { deep, viaRead, viaFactory })
            {
                Assert.Equal("1.2.3", DAIUtil.GetStringValue(DAIUtil.GetDataObjectValue(copy, Sequence), 0x00080018));
            }
            // The shallow copy refers to the source's own item instance.
            Assert.Same(item, DAIUtil.GetDataObjectValue(shallow, Sequence));
            Assert.False(filtered.HasAttribute(Sequence));   // not an attribute of Series in the dictionary
            // With null arguments the source itself comes back, not a copy.
            Assert.Same(series, DataItemsFactoryUtil.GetModifyableDataObject(series, null, null));

            IDataObject target = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            DataItemsFactoryUtil.CopyAttribute((IDataObjectReadAccess)series, (IDataObjectWriteAccess)target, Modality);
            // Passing -1 for both representations takes the source's. The item is copied after the
            // change, so target gets a new object that already carries the changed UID.
            DataItemsFactoryUtil.CopyDataObjectAttribute((IDataObjectReadAccess)series, Sequence, -1, -1, (IDataObjectWriteAccess)target, null, null, null);
            Assert.Equal("MR", DAIUtil.GetStringValue(target, Modality));
            Assert.NotSame(item, DAIUtil.GetDataObjectValue(target, Sequence));
            Assert.Equal("changed", DAIUtil.GetStringValue(DAIUtil.GetDataObjectValue(target, Sequence), 0x00080018));

            // only the tags asked for: one without value stays without value, one the source lacks is skipped
            series.SetAttributeNoValue(0x0008103E, PMSValueRep.String, DICOMValueRep.LO);
            IDataObject some = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            // Both the write and the modify interfaces of the target are passed. Modality is not
            // asked for, and PatientName, which series lacks, is skipped without error.
            DataItemsFactoryUtil.CopyAttributesViaReadAccess((IDataObjectReadAccess)series, (IDataObjectWriteAccess)some,
                (IDataObjectAttributeModify)some, new uint[] { Sequence, 0x0008103E, PatientName }, null, null);
            Assert.False(some.HasAttribute(Modality) || some.HasAttribute(PatientName));
            Assert.True(some.HasAttribute(0x0008103E) && some.GetAttributeValue(0x0008103E) == null);
            Assert.Equal(DICOMValueRep.LO, DAIUtil.GetDicomValueRepresentation(some, 0x0008103E));
            // CopyAttribute also carries a value-less attribute across, keeping its LO
            // representation.
            DataItemsFactoryUtil.CopyAttribute((IDataObjectReadAccess)series, (IDataObjectWriteAccess)target, 0x0008103E);
            Assert.Equal(DICOMValueRep.LO, DAIUtil.GetDicomValueRepresentation(target, 0x0008103E));
            Assert.NotSame(item, DAIUtil.GetDataObjectValue(some, Sequence));
            Assert.Equal("changed", DAIUtil.GetStringValue(DAIUtil.GetDataObjectValue(some, Sequence), 0x00080018));
            // a shallow copy keeps the one without value, so it compares equal
            IDataObject noValue = DataItemsFactoryUtil.ShallowCopyDataObject(series, null, "DEFAULT");
            Assert.True(noValue.HasAttribute(0x0008103E) && noValue.GetAttributeValue(0x0008103E) == null);
            Assert.Equal(CompareResult.Equal, CompareUtil.Compare(series, noValue));
        }

        /// <summary>An attribute class that does not create values itself.</summary>
        private sealed class PlainAttribute : IDataAttribute
        {
            /// <summary>
            /// Every member returns zero or null and the Init methods do nothing; only its
            /// registration under the attribute alias matters to the test.
            /// </summary>
            public uint Tag => 0;
            public int PMSRepresentation => 0;
            public int DICOMRepresentation => 0;
            public IDataAttributeValue Value => null;
            public int NrOfElements => 0;
            public IDataObject[] DataObject => null;
            public void Init(uint tag) { }
            public void InitFrom(IDataAttribute source) { }
        }
    }
}
