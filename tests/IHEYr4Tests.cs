/*
 * Checks that an audit record with a patient-record item survives a round trip through
 * XmlSerializer. The serialized text is searched for the element and the enum value, then parsed
 * back, and its host, choice and patient fields are compared.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Audit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class IHEYr4Tests
    {
        [Fact]
        public void IHEYr4_RecordSerializesToXmlAndReadsBack()
        {
            // ItemElementName is set to match the type of Item, and the assertions below expect
            // Item to be written as a PatientRecord element.
            var record = new IHEYr4
            {
                Host = "workstation1",
                TimeStamp = new DateTime(2026, 12, 10, 9, 30, 0),
                ItemElementName = ItemChoiceType.PatientRecord,
                Item = new IHEYr4PatientRecord
                {
                    ObjectAction = IHEYr4PatientRecordObjectAction.Modify,
                    Patient = new PatientType { PatientID = "P-17", PatientName = "Doe^Jane" },
                },
            };
            var serializer = new XmlSerializer(typeof(IHEYr4));
            var text = new StringWriter();
            serializer.Serialize(text, record);

            Assert.Contains("<PatientRecord>", text.ToString());
            Assert.Contains("<ObjectAction>Modify</ObjectAction>", text.ToString());

            var back = (IHEYr4)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal("workstation1", back.Host);
            Assert.Equal(ItemChoiceType.PatientRecord, back.ItemElementName);
            // Assert.IsType both checks the type and casts, so the lines after it read the
            // deserialized item as a patient record.
            var patient = Assert.IsType<IHEYr4PatientRecord>(back.Item);
            Assert.Equal(IHEYr4PatientRecordObjectAction.Modify, patient.ObjectAction);
            Assert.Equal("Doe^Jane", patient.Patient.PatientName);
        }
    }
}
