using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAIToStringTests
    {
        private const uint PatientName = 0x00100010u;
        private const uint PatientSize = 0x00101020u;

        [Fact]
        public void DAIToString_NamesAttributesFromTheDictionaryAndHidesPatientValues()
        {
            IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient", DAIDictionaryUtil.PIIMDictionary, "DEFAULT");
            DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)patient, PatientName, "Doe^John");
            DataItemsFactoryUtil.SetIDouble((IDataObjectWriteAccess)patient, PatientSize, 1.75);

            Assert.False(PatientAnonymization.LogPatientInfo);
            Assert.Equal("PatientName == {Filtered}", DAIToString.ComposeDataAttributeToString(patient.GetAttribute(PatientName)));
            Assert.Equal("(IString)Doe^John", DAIToString.ComposeStringAttributeValueToString((IString)patient.GetAttributeValue(PatientName)));
            Assert.Equal("(IDouble)1.75", DAIToString.ComposeDoubleAttributeValueToString((IDouble)patient.GetAttributeValue(PatientSize)));
        }
    }
}
