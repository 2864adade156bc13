using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CompareUtilTests
    {
        private const uint PatientName = 0x00100010u;
        private const uint PatientID = 0x00100020u;
        private const uint PatientBirthDate = 0x00100030u;
        private const uint PatientSex = 0x00100040u;

        private static IDataObject Patient(string name, string id, string birthDate, string sex)
        {
            IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient", DAIDictionaryUtil.PIIMDictionary, "DEFAULT");
            IDataObjectWriteAccess write = (IDataObjectWriteAccess)patient;
            DataItemsFactoryUtil.SetIString(write, PatientName, name);
            DataItemsFactoryUtil.SetIString(write, PatientID, id);
            DataItemsFactoryUtil.SetIString(write, PatientBirthDate, birthDate);
            if (sex != null)
            {
                DataItemsFactoryUtil.SetIString(write, PatientSex, sex);
            }
            return patient;
        }

        [Fact]
        public void CompareUtil_ComparesPatientsOnTheirKeyAttributesOnly()
        {
            IDataObject doe = Patient("Doe^John", "P1", "19700101", "M");
            IDataObject sameKeys = Patient("Doe^John", "P1", "19700101", "O");
            IDataObject otherBirth = Patient("Doe^John", "P1", "19700102", "M");

            Assert.True(CompareUtil.ComparePatients(doe, sameKeys));
            Assert.False(CompareUtil.ComparePatients(doe, otherBirth));
            Assert.Equal(CompareResult.Less, CompareUtil.CompareObjectsOnTags(doe, otherBirth, new uint[] { PatientBirthDate }));
            Assert.NotEqual(CompareResult.Equal, CompareUtil.Compare(doe, sameKeys));
            Assert.Equal(CompareResult.Equal, CompareUtil.Compare(doe, Patient("Doe^John", "P1", "19700101", "M")));
        }

        [Fact]
        public void CompareUtil_PersonNamesIgnoreCaseAndTrailingEmptyComponentsAndDatesCompareAsDates()
        {
            Assert.True(CompareUtil.ComparePersonName("Doe^John^^=Dö^Jon^", "DOE^JOHN=dö^jon"));
            Assert.False(CompareUtil.ComparePersonName("Doe^John", "Doe^Jane"));
            Assert.False(CompareUtil.ComparePersonName(null, "Doe"));
            Assert.Equal(CompareResult.Greater, CompareUtil.CompareDate("20200102", "20200101"));
            Assert.Equal(CompareResult.Less, CompareUtil.Compare(new int[] { 1, 2 }, new int[] { 1, 2, 3 }));
            Assert.Equal(CompareResult.Greater, CompareUtil.Compare(new string[] { "b" }, new string[] { "a", "c" }));
        }
    }
}
