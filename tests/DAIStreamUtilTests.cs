/*
 * Streams a patient with a study into apf text, XML and binary form, reads each back through
 * DAIStreamUtil, and compares the results with Same. It also checks the logging text forms, one of
 * them with patient values filtered. Another test shows that ReadFromFile falls back to an
 * embedded resource of the given assembly when the name is not a file on disk.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Types.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAIStreamUtilTests
    {
        [Fact]
        public void DAIStreamUtil_StreamsForLogsAndReadsBinaryApfAndXmlFormsBack()
        {
            IPersistentDataObject patient = PatientWithStudy();
            using (var dir = new TempFolder())
            {
                File.WriteAllText(dir.File("p.apf"), StreamerUtil.WritePersistentDataObjectToTextString(patient, Dictionary));
                File.WriteAllText(dir.File("p.xml"), StreamerUtil.WritePersistentDataObjectToXMLString(patient, Dictionary));

                // The same call reads both files, so it tells the apf text from the XML form on
                // its own.
                IPersistentDataObject fromApf = DAIStreamUtil.ReadFromFile(dir.File("p.apf"), Dictionary, null, GetType().Assembly);
                IPersistentDataObject fromXml = DAIStreamUtil.ReadFromFile(dir.File("p.xml"), Dictionary, null, GetType().Assembly);
                BinaryDataObject binary = DAIStreamUtil.GetBinaryData(patient);

                Assert.True(Same(patient, fromApf));
                Assert.True(Same((IDataObject)patient.Children[0], (IDataObject)fromXml.Children[0]));
                Assert.Equal("BINARY_STREAMER", binary.BrokerContext);
                // The binary wrapper reads back through GetDataObject to an equal object.
                Assert.True(Same(patient, DAIStreamUtil.GetDataObject(binary)));
                // the payload is what the binary streamer writes, without the buffer's unused tail
                var written = new MemoryStream();
                ((IDataObjectOutputStream)Broker.GetBroker("BINARY_STREAMER").CreateInstance("IDataObjectOutputStream")).WriteDataObject(written, patient);
                Assert.Equal(written.ToArray(), binary.ByteBuffer);
            }
            // The first flag gives XML and the second filters patient values. The filtered text
            // keeps attribute names but drops the name's value.
            string filtered = DAIStreamUtil.StreamDataObject(patient, false, true);
            string xml = DAIStreamUtil.StreamDataObject(patient, true, false);
            Assert.DoesNotContain("Müller", filtered);
            Assert.Contains("PatientName", filtered);
            Assert.Contains("Müller", xml);
            // A null object streams as the word null.
            Assert.Equal("null", DAIStreamUtil.StreamDataObject(null));
        }

        [Fact]
        public void ReadFromFile_ReadsAnEmbeddedResourceOfTheFallbackAssemblyWhenNoSuchFileExists()
        {
            // the configuration the stand-in configuration repository embeds in the stubs assembly
            IPersistentDataObject setup = DAIStreamUtil.ReadFromFile("SetupRegistry.xml", DAIDictionaryUtil.ConfigDictionary, null, typeof(IDataObject).Assembly);

            // The indexes are positions inside the embedded configuration, so reordering that
            // resource breaks this check.
            Assert.Equal("Configuration", setup.Type);
            Assert.Equal("DICOMSCPPerformer", ((IDataObject)((IHierarchicalDataObject)setup.Children[1]).Children[3]).Type);
            // A name found neither on disk nor among the assembly's resources fails with
            // FailException.
            Assert.Throws<FailException>(() => DAIStreamUtil.ReadFromFile("NoSuchResource.xml", DAIDictionaryUtil.ConfigDictionary, null, typeof(IDataObject).Assembly));
        }
    }
}
