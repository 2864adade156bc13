/*
 * Tests reading and writing the concise XML form of data objects through StreamerUtil and
 * ConciseXMLToDataObjectStreamer, using the complete multi dictionary. Elements carry their tag as
 * Group and Element and their kind as TagType and PMSVR. The tests read a patient with a nested
 * multi-frame sequence and check both the values and the written XML by element name. They also
 * read a Children block into parent and child links, and check that a root namespace declaration,
 * a processing instruction and a context executor all show up in the written output.
 */
using System.Xml;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DataObjectToConciseXMLStreamerTests
    {
        /// <summary>A patient in concise XML, with the attributes its schema would supply written out.</summary>
        internal const string ConcisePatient =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<Patient xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:piim piim.xsd\" TagType=\"PersistentDataObject\" ObjectType=\"Patient\" ROID=\"R1\">\n" +
            "  <PatientName TagType=\"Attribute\" Group=\"0010\" Element=\"0010\" PMSVR=\"String\">Müller^Jo</PatientName>\n" +
            "  <PatientWeight TagType=\"Attribute\" Group=\"0010\" Element=\"1030\" PMSVR=\"Double\">71.25</PatientWeight>\n" +
            "  <PixelSpacing TagType=\"Attribute\" Group=\"0028\" Element=\"0030\" PMSVR=\"DoubleArray\">0.5 0.25</PixelSpacing>\n" +
            "  <MRMultiFrameSequence TagType=\"Array\" Group=\"1001\" Element=\"100F\" PMSVR=\"DataObjectArray\">\n" +
            "    <MFImageObject TagType=\"DataObject\">\n" +
            "      <SOPInstanceUID TagType=\"Attribute\" Group=\"0008\" Element=\"0018\" PMSVR=\"String\">1.2.3.4</SOPInstanceUID>\n" +
            "    </MFImageObject>\n" +
            "    <MFImageObject TagType=\"DataObject\">\n" +
            "      <Rows TagType=\"Attribute\" Group=\"0028\" Element=\"0010\" PMSVR=\"UInt16\">512</Rows>\n" +
            "    </MFImageObject>\n" +
            "  </MRMultiFrameSequence>\n" +
            "</Patient>\n";

        [Fact]
        public void ConciseXml_ReadsObjectsNestedArraysAndRoidsAndWritesThemBackByName()
        {
            // Reading takes each tag from Group and Element, each representation from PMSVR, and
            // the ROID from the root attribute.
            IDataObject patient = StreamerUtil.ReadDataObjectFromXMLString(ConcisePatient, Dictionary);
            var read = (IDataObjectReadAccess)patient;
            IDataObject[] items = read.GetDataObject(0x1001100F);

            var doc = new XmlDocument();
            // Writing uses dictionary names as element names, and the element lookups and XPath
            // checks below rely on that.
            doc.LoadXml(StreamerUtil.WritePersistentDataObjectToConciseXMLString((IPersistentDataObject)patient, Dictionary));
            XmlElement root = doc.DocumentElement;

            Assert.Equal("R1", ((IPersistentDataObject)patient).ROID);
            Assert.Equal(new[] { "Müller^Jo" }, read.GetString(0x00100010));
            Assert.Equal(new[] { 0.5, 0.25 }, read.GetDouble(0x00280030));
            Assert.Equal(new[] { "MFImageObject", "MFImageObject" }, new[] { items[0].Type, items[1].Type });
            Assert.Equal(new ushort[] { 512 }, ((IDataObjectReadAccess)items[1]).GetUInt16(0x00280010));
            Assert.Equal("Patient", root.Name);
            Assert.Equal("R1", root.GetAttribute("ROID"));
            Assert.Equal("Müller^Jo", root["PatientName"].InnerText);
            // DoubleArray values are written separated by spaces.
            Assert.Equal("0.5 0.25", root["PixelSpacing"].InnerText);
            Assert.Equal("1.2.3.4", root.SelectSingleNode("MRMultiFrameSequence/MFImageObject/SOPInstanceUID").InnerText);
            // The XPath position [2] picks the second MFImageObject, the item that holds Rows.
            Assert.Equal("512", root.SelectSingleNode("MRMultiFrameSequence/MFImageObject[2]/Rows").InnerText);
        }

        [Fact]
        public void ConciseXml_ReadsTheChildrenOfAnObjectAsItsHierarchy()
        {
            const string uid = "<StudyInstanceUID TagType=\"Attribute\" Group=\"0020\" Element=\"000D\" PMSVR=\"String\">";
            // Inserts a Children block before the patient's closing tag and puts PatientID after
            // it, so an attribute that follows the children is read too. The first study also
            // carries a one-item sequence.
            string xml = ConcisePatient.Replace("</Patient>", "<Children TagType=\"CHILDREN\"><Study TagType=\"DataObject\">" +
                "<MRMultiFrameSequence TagType=\"Array\" Group=\"1001\" Element=\"100F\" PMSVR=\"DataObjectArray\"><MFImageObject TagType=\"DataObject\"/></MRMultiFrameSequence>" +
                uid + "1.2.3</StudyInstanceUID></Study><Study TagType=\"DataObject\">" + uid + "1.2.4</StudyInstanceUID></Study></Children>" +
                "<PatientID TagType=\"Attribute\" Group=\"0010\" Element=\"0020\" PMSVR=\"String\">ID 7</PatientID></Patient>");

            // ReadHierarchicalDataObject turns each DataObject element inside Children into a
            // child whose Parent is the patient.
            IHierarchicalDataObject patient = new ConciseXMLToDataObjectStreamer { Dictionary = Dictionary }.ReadHierarchicalDataObject(xml);

            Assert.Equal(2, patient.Children.Count);
            var studies = new[] { (IHierarchicalDataObject)patient.Children[0], (IHierarchicalDataObject)patient.Children[1] };
            Assert.Equal(new[] { "1.2.3", "1.2.4" }, new[] { ((IDataObjectReadAccess)studies[0]).GetString(0x0020000D)[0], ((IDataObjectReadAccess)studies[1]).GetString(0x0020000D)[0] });
            Assert.All(studies, s => Assert.Same(patient, s.Parent));
            Assert.Single(((IDataObjectReadAccess)studies[0]).GetDataObject(0x1001100F));
            Assert.Equal(new[] { "ID 7" }, ((IDataObjectReadAccess)patient).GetString(0x00100020));
            // The patient's own two-item sequence stays separate from the study's one-item
            // sequence, and the study UID is set only on the children.
            Assert.Equal(2, ((IDataObjectReadAccess)patient).GetDataObject(0x1001100F).Length);
            Assert.False(patient.HasAttribute(0x0020000D));
        }
            /// <summary>An MR image of 512 rows in concise XML, with extra root attributes and a prologue.</summary>
        private static string Image(string rootAttributes, string prologue) =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + prologue +
            "<MRMFImage TagType=\"DataObject\"" + rootAttributes + ">" +
            "<Rows TagType=\"Attribute\" Group=\"0028\" Element=\"0010\" PMSVR=\"UInt16\">512</Rows></MRMFImage>";

        [Fact]
        public void ConciseXml_RunsTheNamespaceAndHexConversionExecutorsTheObjectCarriesInItsContext()
        {
            var reader = new ConciseXMLToDataObjectStreamer { Dictionary = Dictionary };
            // The namespace declaration on the root is kept with the object and written again.
            IDataObject withNamespace = reader.ReadDataObject(Image(" xmlns:PIIM=\"urn:piim\"", ""));
            // The processing instruction read before the root makes Rows write in hex with four
            // digits, so 512 comes out as 0x0200.
            IDataObject withHex = reader.ReadDataObject(Image("", "<?OpenEyeDataObjectStreamer Name=\"Rows\" Precision=\"4\"?>"));
            var context = (IContextAccess)withHex;
            // Appends a NamespaceExecutor at the next free context index, Count, and on writing it
            // adds an Origin attribute with value test to the root.
            context.set_ContextObject((uint)context.Count, new NamespaceExecutor("Origin", "test"));

            var plain = new XmlDocument();
            plain.LoadXml(StreamerUtil.WriteDataObjectToConciseXMLString(withNamespace, Dictionary));
            var hex = new XmlDocument();
            hex.LoadXml(StreamerUtil.WriteDataObjectToConciseXMLString(withHex, Dictionary));

            Assert.Equal("urn:piim", plain.DocumentElement.GetAttribute("xmlns:PIIM"));
            Assert.Equal("512", plain.DocumentElement["Rows"].InnerText);
            Assert.Equal("0x0200", hex.DocumentElement["Rows"].InnerText);
            Assert.Equal("test", hex.DocumentElement.GetAttribute("Origin"));
            // The processing instruction itself is written again just before the root, with its
            // data kept as read.
            Assert.Equal("Name=\"Rows\" Precision=\"4\"", ((XmlProcessingInstruction)hex.DocumentElement.PreviousSibling).Data);
        }
    }
}
