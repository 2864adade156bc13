/*
 * Checks the DAIUtil helpers on objects made by DataItemsFactoryUtil. The first test writes values
 * of several representations and reads them back, including defaults for attributes that are
 * absent or have no value. The second builds a Patient, Study, Examination, Series, Image chain
 * from PIIMDictionary. It checks that lookups climb through parents by tag, type or level, and
 * search downward only through values that hold nested data objects, not through children.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAIUtilTests
    {
        /// <summary>
        /// Absent is never set on any object, so every lookup of it takes the default path.
        /// </summary>
        private const uint PatientName = 0x00100010;
        private const uint StudyInstanceUid = 0x0020000D;
        private const uint SopInstanceUid = 0x00080018;
        private const uint MultiFrameSequence = 0x1001100F;
        private const uint Absent = 0x00191099;

        [Fact]
        public void TypedValues_KeepTheirRepresentationsAndReadBackWithDefaultsAndPresence()
        {
            // With no dictionary the group 0019 tags below are set freely, and each setter fixes
            // the representation that the later asserts read back.
            IDataObject image = DataItemsFactoryUtil.CreateDataObject("Image", null, "DEFAULT");
            DAIUtil.SetInt16Value(image, 0x00191001, -5);
            DAIUtil.SetUInt16ArrayValue(image, 0x00191002, new ushort[] { 1, 2 });
            DAIUtil.SetUInt32Value(image, 0x00191003, 7);
            DAIUtil.SetDoubleValue(image, 0x00191004, 0.5);
            // A null string leaves the attribute present without a value, which the checks on
            // 0x00191005 further down depend on.
            DAIUtil.SetStringValue(image, 0x00191005, null);

            Assert.Equal(-5, DAIUtil.GetInt16Value(image, 0x00191001));
            Assert.Equal(7, DAIUtil.GetIntegerValue(image, 0x00191003));
            // GetIntegerValue widens both the UInt32 and the Int16 value to an int, and the sign
            // of -5 survives.
            Assert.Equal(-5, DAIUtil.GetIntegerValue(image, 0x00191001));
            Assert.Equal(new ushort[] { 1, 2 }, (ushort[])DAIUtil.GetValue(image, 0x00191002));
            // Array values are joined with a backslash, so { 1, 2 } gives 1\2; the C# literal
            // escapes that backslash.
            Assert.Equal("1\\2", DAIUtil.GetStringRepresentationOfValue(image, 0x00191002));
            Assert.Equal("0.5", DAIUtil.GetStringRepresentationOfValue(image, 0x00191004));
            // The setter chose the DICOM representation: the Int16 setter gives SS and the UInt16
            // array setter gives US.
            Assert.Equal(DICOMValueRep.SS, DAIUtil.GetDicomValueRepresentation(image, 0x00191001));
            Assert.Equal(DICOMValueRep.US, DAIUtil.GetDicomValueRepresentation(image, 0x00191002));
            Assert.Equal(PMSValueRep.UInt32, DAIUtil.GetPMSValueRepresentation(image, 0x00191003));

            // absent and value-less attributes give the default, and say so
            bool present;
            // The explicit default 42 comes back because Absent was never set.
            Assert.Equal(42, DAIUtil.GetInt16Value(image, Absent, (short)42));
            // Only the out flag is checked here, and it comes back false for the unset tag.
            DAIUtil.GetUInt32Value(image, Absent, out present);
            Assert.False(present);
            Assert.True(image.HasAttribute(0x00191005));
            // A present but value-less attribute also yields the fallback, while its PMS
            // representation stays String.
            Assert.Equal("none", DAIUtil.GetStringValue(image, 0x00191005, "none"));
            Assert.Equal(PMSValueRep.String, DAIUtil.GetPMSValueRepresentation(image, 0x00191005));
        }

        [Fact]
        public void Find_SearchesNestedObjectsAndWalksUpTheHierarchyByTagTypeAndLevel()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IHierarchicalDataObjectModify patient = Level("Patient", null, dictionary);
            IHierarchicalDataObjectModify study = Level("Study", patient, dictionary);
            IHierarchicalDataObjectModify examination = Level("Examination", study, dictionary);
            IHierarchicalDataObjectModify series = Level("Series", examination, dictionary);
            IHierarchicalDataObjectModify image = Level("Image", series, dictionary);
            DAIUtil.SetStringValue(patient, PatientName, "Doe^Jane");
            DAIUtil.SetStringValue(study, StudyInstanceUid, "1.2");
            DAIUtil.SetStringValue(image, SopInstanceUid, "1.2.3.0");
            IDataObject[] frames = { Frame("1.2.3.1", dictionary), Frame("1.2.3.2", dictionary) };
            DAIUtil.SetDataObjectArrayValue(image, MultiFrameSequence, frames);

            // The search starts at image and climbs four parents before reaching the patient that
            // holds the tag.
            Assert.Same(patient, DAIUtil.FindTagInHierarchy(image, PatientName));
            // With the flag set to true, FindTag also climbs parents, here three levels up to
            // study.
            Assert.Same(study, DAIUtil.FindTag(image, StudyInstanceUid, true));
            // The call returns the value object rather than the text, hence the IString cast.
            Assert.Equal("Doe^Jane", ((IString)DAIUtil.GetAttributeValueInHierarchy(image, PatientName)).Value);
            Assert.Same(study, DAIUtil.FindObjectTypeInHierarchy(image, "Study"));
            Assert.Same(study, DAIUtil.FindObjectOnLevelInHierarchy(image, ObjectTypeLevel.StudyLevel));
            // The result is the object one level under StudyLevel on the path up from image, which
            // is examination.
            Assert.Same(examination, DAIUtil.FindObjectBelowLevelInHierarchy(image, ObjectTypeLevel.StudyLevel));

            // only tags the type's ancestors are known to hold are looked for above it
            IDictionary ancestorTags = new Hashtable { { "Image", new[] { PatientName } } };
            // The Hashtable maps the start object's type to the tags its ancestors may hold.
            // PatientName is listed for Image and is found, while StudyInstanceUid is not listed
            // and gives null even though study holds it.
            Assert.Same(patient, DAIUtil.FindTagInHierarchy(dictionary, ancestorTags, image, PatientName));
            Assert.Null(DAIUtil.FindTagInHierarchy(dictionary, ancestorTags, image, StudyInstanceUid));

            IDictionary<uint, IList<IDataObject>> found;
            // Hits are keyed by the sequence tag they were found in, with key 0 for the start
            // object itself. Image and both frames hold the UID, so two keys fill.
            DAIUtil.FindTagInNestedDataObjects(image, SopInstanceUid, out found);
            Assert.Equal(new IDataObject[] { image }, found[0]);
            Assert.Equal(frames, found[MultiFrameSequence]);
            // A frame with no nested values finds the tag on itself.
            Assert.Same(frames[0], DAIUtil.FindFirstTagInNestedDataObjects(frames[0], SopInstanceUid));
            IList all = new ArrayList();
            // This overload fills the caller's list. Series lacks the tag, and its children are
            // not searched.
            DAIUtil.FindTagInNestedDataObjects(series, SopInstanceUid, all);
            Assert.Empty(all);   // children are not nested objects
        }

        /// <summary>
        /// Creates one hierarchy level and, when a parent is given, hangs it under that parent with
        /// AddChild. The cast expects the factory to return a hierarchical object for these types.
        /// </summary>
        private static IHierarchicalDataObjectModify Level(string type, IHierarchicalDataObjectModify parent, IDataDictionary dictionary)
        {
            IHierarchicalDataObjectModify level = (IHierarchicalDataObjectModify)DataItemsFactoryUtil.CreateDataObject(type, dictionary, "DEFAULT");
            if (parent != null)
            {
                parent.AddChild(level);
            }
            return level;
        }

        private static IDataObject Frame(string uid, IDataDictionary dictionary)
        {
            // Each frame is an MFImageObject meant to be an item of the multi-frame sequence, with
            // its own SOP instance UID.
            IDataObject frame = DataItemsFactoryUtil.CreateDataObject("MFImageObject", dictionary, "DEFAULT");
            DAIUtil.SetStringValue(frame, SopInstanceUid, uid);
            return frame;
        }
    }
}
