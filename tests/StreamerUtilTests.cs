using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StreamerUtilTests
    {
        [Fact]
        public void StreamerUtil_WritesTextXmlAndBinaryFormsThatReadBackIntoEqualObjects()
        {
            IPersistentDataObject patient = PatientWithStudy();
            var study = (IHierarchicalDataObject)patient.Children[0];
            using (var dir = new TempFolder())
            {
                string text = StreamerUtil.WriteHierarchicalDataObjectToTextString(patient, Dictionary);
                IHierarchicalDataObject fromText = StreamerUtil.ReadHierarchicalDataObjectFromTextString(text, Dictionary);

                StreamerUtil.WriteHierarchicalDataObjectToXMLFile(patient, Dictionary, dir.File("p.xml"), "p.xsl", true);
                IHierarchicalDataObject fromXml = StreamerUtil.ReadHierarchicalDataObjectFromXMLFile(dir.File("p.xml"), Dictionary);

                var binary = new MemoryStream();
                StreamerUtil.WriteDataObjectWithParentsToBinaryStream(binary, study);
                var fromBinary = (IHierarchicalDataObject)StreamerUtil.ReadDataObjectWithParentsFromBinaryStream(binary);

                Assert.Contains("PatientName STRING", text);
                Assert.Equal(XMLFileTypeDetector.XMLFileType.DTD, XMLFileTypeDetector.GetFileType(dir.File("p.xml")));
                foreach (IHierarchicalDataObject back in new[] { fromText, fromXml })
                {
                    Assert.True(Same(patient, back));
                    Assert.True(Same(study, (IDataObject)back.Children[0]));
                }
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
            array.SetElementsRange(0, 1, new[] { study, (IDataObject)patient });
            using (var dir = new TempFolder())
            {
                StreamerUtil.WriteDataObjectsToXMLFile(array, Dictionary, dir.File("a.xml"), null, true);
                IDataObjectArray fromXml = StreamerUtil.ReadDataObjectsFromXMLFile(dir.File("a.xml"), Dictionary);
                string texts = StreamerUtil.WriteDataObjectsToTextString(array, Dictionary);
                IDataObjectArray fromText = StreamerUtil.ReadDataObjectsFromTextStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(texts)), Dictionary);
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
                Assert.Equal(StreamerUtil.WriteDataObjectToXMLString(study, Dictionary), StreamerUtil.WriteDataObjectToString(study, Dictionary, "xml"));
                Assert.Contains("(1001,100F) (2 items)\n>(0008,0018) 1.2.3.4\n", StreamerUtil.WriteDataObjectToString(study, Dictionary, "dicom").Replace("\r", ""));
            }
        }

        [Fact]
        public void ReadHierarchicalDataObjectFromXMLFile_ReadsAConciseXmlFile()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("c.xml", DataObjectToConciseXMLStreamerTests.ConcisePatient);

                IHierarchicalDataObject patient = StreamerUtil.ReadHierarchicalDataObjectFromXMLFile(file, Dictionary);

                Assert.Equal("R1", ((IPersistentDataObject)patient).ROID);
                Assert.Equal(new[] { "Müller^Jo" }, ((IDataObjectReadAccess)patient).GetString(0x00100010));
            }
        }
    }
}
