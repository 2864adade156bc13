/*
 * Exercises CompareUtil on data objects built through DataItemsFactoryUtil and on plain values.
 * Entity comparisons look at key attributes only. Person names are compared ignoring case and
 * trailing empty components. Dates, times and date-times are compared as points in time. Arrays
 * are compared element by element and then by length, and lists by content regardless of order.
 */
using System.Collections;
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

        /// <summary>
        /// Builds a Patient from the PIIM dictionary with name, ID and birth date always set and
        /// sex set only when given, so tests can leave that attribute absent.
        /// </summary>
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
            // sameKeys differs from doe only in sex, which ComparePatients ignores but the full
            // Compare does not.
            IDataObject sameKeys = Patient("Doe^John", "P1", "19700101", "O");
            IDataObject otherBirth = Patient("Doe^John", "P1", "19700102", "M");

            Assert.True(CompareUtil.ComparePatients(doe, sameKeys));
            Assert.False(CompareUtil.ComparePatients(doe, otherBirth));
            // Limited to the birth date tag, the comparison gives Less because 19700101 comes
            // before 19700102.
            Assert.Equal(CompareResult.Less, CompareUtil.CompareObjectsOnTags(doe, otherBirth, new uint[] { PatientBirthDate }));
            Assert.NotEqual(CompareResult.Equal, CompareUtil.Compare(doe, sameKeys));
            // A separately built patient with equal values compares Equal, so Compare looks at
            // values, not at identity.
            Assert.Equal(CompareResult.Equal, CompareUtil.Compare(doe, Patient("Doe^John", "P1", "19700101", "M")));
        }

        [Fact]
        public void CompareUtil_PersonNamesIgnoreCaseAndTrailingEmptyComponentsAndDatesCompareAsDates()
        {
            // The names match although the case differs and the first has extra trailing empty ^
            // components in both groups separated by =.
            Assert.True(CompareUtil.ComparePersonName("Doe^John^^=Dö^Jon^", "DOE^JOHN=dö^jon"));
            Assert.False(CompareUtil.ComparePersonName("Doe^John", "Doe^Jane"));
            // A null name does not match a non-null one.
            Assert.False(CompareUtil.ComparePersonName(null, "Doe"));
            Assert.Equal(CompareResult.Greater, CompareUtil.CompareDate("20200102", "20200101"));
            // When the leading elements are equal, length decides, so the shorter array is Less.
            Assert.Equal(CompareResult.Less, CompareUtil.Compare(new int[] { 1, 2 }, new int[] { 1, 2, 3 }));
            // The first differing element decides before length: b is greater than a although the
            // second array is longer.
            Assert.Equal(CompareResult.Greater, CompareUtil.Compare(new string[] { "b" }, new string[] { "a", "c" }));
        }

        [Fact]
        public void CompareUtil_ComparesStudiesExaminationsAndSeriesOnTheirKeysNamesAsValuesListsAsSetsAndTimes()
        {
            IDataObject study = DataObjectSteps.New("Study", (0x0020000Du, "1.2"), (0x00081030u, "Head"));
            IDataObject examination = DataObjectSteps.New("Examination", (0x2001116Cu, "E1"));
            IDataObject series = DataObjectSteps.New("Series", (0x0020000Eu, "1.2.3"), (0x00080060u, "MR"));

            // Studies match when the first attribute agrees even though the second differs; the
            // next two lines show that the type must also agree and that null never matches.
            Assert.True(CompareUtil.CompareStudies(study, DataObjectSteps.New("Study", (0x0020000Du, "1.2"), (0x00081030u, "Knee"))));
            Assert.False(CompareUtil.CompareStudies(study, DataObjectSteps.New("Study", (0x0020000Du, "1.3"))));
            Assert.False(CompareUtil.CompareStudies(study, DataObjectSteps.New("Series", (0x0020000Du, "1.2"))));   // other type
            Assert.False(CompareUtil.CompareStudies(study, null));
            Assert.True(CompareUtil.CompareExaminations(examination, DataObjectSteps.New("Examination", (0x2001116Cu, "E1"))));
            Assert.False(CompareUtil.CompareExaminations(examination, DataObjectSteps.New("Examination", (0x2001116Cu, "E2"))));
            Assert.True(CompareUtil.CompareSeries(series, DataObjectSteps.New("Series", (0x0020000Eu, "1.2.3"), (0x00080060u, "CT"))));
            Assert.True(CompareUtil.CompareSeries(series, DataObjectSteps.New("Image", (0x0020000Eu, "1.2.3"))));   // series: the type is not compared
            Assert.False(CompareUtil.CompareSeries(series, DataObjectSteps.New("Series", (0x0020000Eu, "1.2.4"))));

            IDataObject doe = Patient("Doe^John^^", "P1", "19700101", null);
            // Case and the trailing empty components of Doe^John^^ are ignored; ID and birth date
            // play no part because only the name values are passed.
            Assert.True(CompareUtil.ComparePatientName(doe.GetAttributeValue(PatientName), Patient("doe^john", "P2", "", null).GetAttributeValue(PatientName)));
            Assert.False(CompareUtil.ComparePatientName(doe.GetAttributeValue(PatientName), Patient("Doe^Jon", "P1", "", null).GetAttributeValue(PatientName)));
            Assert.False(CompareUtil.ComparePatientName(doe.GetAttributeValue(PatientName), null));
            // Two absent names count as equal, unlike a name compared with null.
            Assert.True(CompareUtil.ComparePatientName(null, null));

            // Order does not matter, but the element counts must agree, as the extra 2 two lines
            // below shows.
            Assert.True(CompareUtil.EqualContents(new ArrayList { 1, "a", 2 }, new object[] { 2, 1, "a" }));
            Assert.False(CompareUtil.EqualContents(new[] { 1, 2 }, new[] { 1, 3 }));
            Assert.False(CompareUtil.EqualContents(new[] { 1, 2 }, new[] { 1, 2, 2 }));
            // null matches only null, not an empty array.
            Assert.False(CompareUtil.EqualContents(null, new int[0]));
            Assert.True(CompareUtil.EqualContents(null, null));

            // times and date-times compare as points in time (not as text), arrays element by element, then by length
            Assert.Equal(CompareResult.Less, CompareUtil.CompareTime("0930", "101500"));
            // Missing seconds count as zero, so 1015 equals 101500.
            Assert.Equal(CompareResult.Equal, CompareUtil.CompareTime("1015", "101500"));
            Assert.Equal(CompareResult.Greater, CompareUtil.CompareDateTime("20200101120000", "20191231"));
            // A date alone equals midnight of that date.
            Assert.Equal(CompareResult.Equal, CompareUtil.CompareDateTime("20200101", "20200101000000"));
            Assert.Equal(CompareResult.Less, CompareUtil.CompareTime(null, "1015"));
            // The first elements are equal in time, so the extra element in the first array makes
            // it Greater.
            Assert.Equal(CompareResult.Greater, CompareUtil.CompareTime(new[] { "1015", "11" }, new[] { "101500" }));
            Assert.Equal(CompareResult.Less, CompareUtil.CompareDateTime(new[] { "20200101" }, new[] { "20200102" }));
            // Two null arrays compare Equal; the cast selects the string array overload.
            Assert.Equal(CompareResult.Equal, CompareUtil.CompareDateTime((string[])null, null));
        }
    }
}
