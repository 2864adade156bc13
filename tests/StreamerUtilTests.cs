/*
 * Round-trips a patient with one study through StreamerUtil's text, XML, concise XML and binary
 * writers and readers, comparing results with Same. The text and XML forms carry the whole
 * hierarchy from the root. The binary form writes an object together with its parents, so reading
 * back the study also restores the patient as its parent. Arrays of objects, root paths, XML
 * resources embedded in an assembly, and WriteDataObjectToString's choice of format by name are
 * covered too. Each test keeps its files in a TempFolder that is disposed at the end.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StreamerUtilTests
    {
        /// <summary>
        /// Returns the root element so that the concise output can be queried by element name and
        /// by XPath.
        /// </summary>
        private static XmlElement Load(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return doc.DocumentElement;
        }

        [Fact]
        public void StreamerUtil_WritesTextXmlAndBinaryFormsThatReadBackIntoEqualObjects()
        {
            IPersistentDataObject patient = PatientWithStudy();
            // Children[0] of PatientWithStudy is the study. The binary round trip below starts
            // from it.
            var study = (IHierarchicalDataObject)patient.Children[0];
            using (var dir = new TempFolder())
            {
                string text = StreamerUtil.WriteHierarchicalDataObjectToTextString(patient, Dictionary);
                IHierarchicalDataObject fromText = StreamerUtil.ReadHierarchicalDataObjectFromTextString(text, Dictionary);

                // The file written here is detected as a DTD-type file, unlike the concise files
                // checked in the last test.
                StreamerUtil.WriteHierarchicalDataObjectToXMLFile(patient, Dictionary, dir.File("p.xml"), "p.xsl", true);
                IHierarchicalDataObject fromXml = StreamerUtil.ReadHierarchicalDataObjectFromXMLFile(dir.File("p.xml"), Dictionary);

                var binary = new MemoryStream();
                StreamerUtil.WriteDataObjectWithParentsToBinaryStream(binary, study);
                var fromBinary = (IHierarchicalDataObject)StreamerUtil.ReadDataObjectWithParentsFromBinaryStream(binary);

                // The text form names each attribute together with its type, as in "PatientName
                // STRING".
                Assert.Contains("PatientName STRING", text);
                Assert.Equal(XMLFileTypeDetector.XMLFileType.DTD, XMLFileTypeDetector.GetFileType(dir.File("p.xml")));
                foreach (IHierarchicalDataObject back in new[] { fromText, fromXml })
                {
                    Assert.True(Same(patient, back));
                    Assert.True(Same(study, (IDataObject)back.Children[0]));
                }
                // The binary read returns the study itself, with its patient parent restored from
                // the same stream.
                Assert.True(Same(study, fromBinary));
                Assert.True(Same(patient, fromBinary.Parent));
            }
        }

        [Fact]
        public void StreamerUtil_WritesArraysAndRootPathsAndReadsThemBack()
        {
            IPersistentDataObject patient = PatientWithStudy();
            var study = (IDataObject)patient.Children[0];
            IDataObjectArray array = DataItemsFactoryUtil.CreateIDataObjectArray(null);
            array.Init(2);
            // Init(2) sizes the array. This call places the study at index 0 and the patient at
            // index 1, the order the loop below checks after each round trip.
            array.SetElementsRange(0, 1, new[] { study, (IDataObject)patient });
            using (var dir = new TempFolder())
            {
                StreamerUtil.WriteDataObjectsToXMLFile(array, Dictionary, dir.File("a.xml"), null, true);
                IDataObjectArray fromXml = StreamerUtil.ReadDataObjectsFromXMLFile(dir.File("a.xml"), Dictionary);
                string texts = StreamerUtil.WriteDataObjectsToTextString(array, Dictionary);
                // The text form is read back from a UTF-8 byte stream rather than from the string
                // itself.
                IDataObjectArray fromText = StreamerUtil.ReadDataObjectsFromTextStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(texts)), Dictionary);
                // The root path of the study lists the patient before the study. Reading it back
                // yields the patient as the root object.
                string path = StreamerUtil.WriteDataObjectRootPathToTextString(study, Dictionary);

                foreach (IDataObjectArray back in new[] { fromXml, fromText })
                {
                    Assert.Equal(2, back.NrOfElements);
                    Assert.True(Same(study, back[0]));
                    Assert.True(Same(patient, back[1]));
                }
                Assert.True(path.IndexOf("\"Patient\"") < path.IndexOf("\"Study\""));
                Assert.True(Same(patient, StreamerUtil.ReadHierarchicalDataObjectFromTextReader(new StringReader(path), Dictionary)));
                Assert.Contains("StudyInstanceUID", StreamerUtil.WriteDataObjectRootPathToXMLString(study, Dictionary));
                // The "xml" format name selects the same writer as WriteDataObjectToXMLString.
                Assert.Equal(StreamerUtil.WriteDataObjectToXMLString(study, Dictionary), StreamerUtil.WriteDataObjectToString(study, Dictionary, "xml"));
                // In the "dicom" form, a sequence line shows its item count, and nested items are
                // prefixed with ">". Carriage returns are stripped so that the expected text
                // matches under either line ending.
                Assert.Contains("(1001,100F) (2 items)\n>(0008,0018) 1.2.3.4\n", StreamerUtil.WriteDataObjectToString(study, Dictionary, "dicom").Replace("\r", ""));
            }
        }

        [Fact]
        public void ReadHierarchicalDataObjectFromXMLFile_ReadsAConciseXmlFile()
        {
            using (var dir = new TempFolder())
            {
                // Creates c.xml with the concise patient text used by the concise streamer tests.
                string file = dir.File("c.xml", DataObjectToConciseXMLStreamerTests.ConcisePatient);

                IHierarchicalDataObject patient = StreamerUtil.ReadHierarchicalDataObjectFromXMLFile(file, Dictionary);

                Assert.Equal("R1", ((IPersistentDataObject)patient).ROID);
                // GetString returns every value of the attribute as an array, here a single name.
                Assert.Equal(new[] { "Müller^Jo" }, ((IDataObjectReadAccess)patient).GetString(0x00100010));
            }
        }

        [Fact]
        public void StreamerUtil_ReadsXmlResourcesOfANamedAssemblyAndConciseXmlFilesAndStreamsBack()
        {
            // the configuration the stand-in configuration repository embeds in the stubs assembly
            Assembly stubs = typeof(IDataObject).Assembly;
            IDataDictionary config = DAIDictionaryUtil.ConfigDictionary;
            // Reads SetupRegistry.xml embedded in the assembly that defines IDataObject, using the
            // configuration dictionary. The persistent and the plain reader yield equal objects.
            IPersistentDataObject setup = StreamerUtil.ReadPersistentDataObjectFromXMLResource("SetupRegistry.xml", config, stubs);
            IDataObject again = StreamerUtil.ReadDataObjectFromXMLResource("SetupRegistry.xml", config, stubs);
            Assert.Equal("Configuration", setup.Type);
            Assert.Equal(new[] { "LocalDefaults", "System" }, new[] { ((IDataObject)setup.Children[0]).Type, ((IDataObject)setup.Children[1]).Type });
            Assert.Equal(new[] { "LocalSystem" }, ((IDataObjectReadAccess)setup.Children[0]).GetString(0x30011076));
            Assert.True(Same(setup, again));
            // A resource name that the assembly does not hold gives null rather than an exception.
            Assert.Null(StreamerUtil.ReadDataObjectFromXMLResource("NoSuchResource.xml", config, stubs));

            IPersistentDataObject patient = PatientWithStudy();
            var study = (IDataObject)patient.Children[0];
            using (var dir = new TempFolder())
            {
                // written by attribute name only: the TagType/PMSVR the reader needs are left to a schema
                StreamerUtil.WriteDataObjectToConciseXMLFile(study, Dictionary, dir.File("s.xml"));
                // A null dictionary is accepted here. The ROID attribute falls back to "Unknown
                // ROID" when the patient has none, as the assertion below allows.
                StreamerUtil.WritePersistentDataObjectToConciseXMLFile(patient, null, dir.File("p.xml"));
                StreamerUtil.WriteHierarchicalDataObjectToConciseXMLFile(patient, Dictionary, dir.File("h.xml"));
                XmlElement studyXml = Load(dir.File("s.xml"));
                XmlElement persistentXml = Load(dir.File("p.xml"));
                XmlElement hierarchyXml = Load(dir.File("h.xml"));

                Assert.Equal("Study", studyXml.Name);
                Assert.Equal("1.2.3", studyXml["StudyInstanceUID"].InnerText);
                // XPath indexes start at 1, so [2] selects the second MFImageObject of the
                // sequence.
                Assert.Equal("512", studyXml.SelectSingleNode("MRMultiFrameSequence/MFImageObject[2]/Rows").InnerText);
                // The plain concise writer omits ROID, whereas the persistent writer adds it.
                Assert.False(studyXml.HasAttribute("ROID"));
                Assert.Equal(patient.ROID ?? "Unknown ROID", persistentXml.GetAttribute("ROID"));
                Assert.Equal("1.2.3", persistentXml.SelectSingleNode("Study/StudyInstanceUID").InnerText);
                // The quotes inside the name survive as plain element text.
                Assert.Equal("Müller^\"Jo\"", hierarchyXml["PatientName"].InnerText);
                Assert.Equal("1.2.3", hierarchyXml.SelectSingleNode("Study/StudyInstanceUID").InnerText);
                // nothing marks them concise: the type detector does not tell them from plain XML
                Assert.Equal(XMLFileTypeDetector.XMLFileType.Unknown, XMLFileTypeDetector.GetFileType(dir.File("h.xml")));

                // concise XML that carries its type information reads from a file and from a stream
                string file = dir.File("c.xml", DataObjectToConciseXMLStreamerTests.ConcisePatient);
                IDataObject fromFile = StreamerUtil.ReadDataObjectFromConciseXMLFile(file, Dictionary);
                IDataObject fromStream;
                using (System.IO.Stream stream = File.OpenRead(file))
                {
                    // Even with a null dictionary, the stream reader yields an object equal to the
                    // one read from the file.
                    fromStream = StreamerUtil.ReadDataObjectFromConciseXMLStream(stream, null);
                }
                Assert.Equal("R1", ((IPersistentDataObject)fromFile).ROID);
                Assert.Equal(new[] { 71.25 }, ((IDataObjectReadAccess)fromFile).GetDouble(0x00101030));
                Assert.Equal("MFImageObject", ((IDataObjectReadAccess)fromFile).GetDataObject(0x1001100F)[1].Type);
                Assert.True(Same(fromFile, fromStream));
            }

            Assert.Equal(StreamerUtil.WriteDataObjectToTextString(study, Dictionary), StreamerUtil.WriteDataObjectToString(study, Dictionary, "text"));
            // Both "text" and a null format name select the text writer. An unknown name such as
            // "csv" throws FailException.
            Assert.Equal(StreamerUtil.WriteDataObjectToTextString(study, Dictionary), StreamerUtil.WriteDataObjectToString(study, Dictionary, null));
            Assert.Throws<FailException>(() => StreamerUtil.WriteDataObjectToString(study, Dictionary, "csv"));
        }
    }
}
