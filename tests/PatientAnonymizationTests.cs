/*
 * Pins the behaviour of PatientAnonymization. Logging of patient data is off. Any string or array
 * value becomes {Filtered}, and null becomes NULL. AnonymizeAttribute answers from a table of 45
 * DICOM attributes.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PatientAnonymizationTests
    {
        [Fact]
        public void PatientAnonymization_FiltersPatientInfoAndKnowsThePatientIdentifyingTags()
        {
            Assert.False(PatientAnonymization.LogPatientInfo);
            Assert.Equal("{Filtered}", PatientAnonymization.AnonymizePatientInfoForDeployment("Doe^John"));
            Assert.Equal("{Filtered}", PatientAnonymization.AnonymizePatientInfoForDeployment(new[] { "a", "b" }));
            Assert.Equal("NULL", PatientAnonymization.AnonymizePatientInfoForDeployment((string)null));

            Assert.True(PatientAnonymization.AnonymizeAttribute(0x00100010u));    // Patient's Name
            Assert.True(PatientAnonymization.AnonymizeAttribute(0x00100020u));    // Patient ID (last in the unsorted table)
            Assert.True(PatientAnonymization.AnonymizeAttribute(0x00102154u));    // Patient's Telephone Numbers
            Assert.False(PatientAnonymization.AnonymizeAttribute(0x00080060u));   // Modality
            // Adding or removing a table entry requires updating this count.
            Assert.Equal(45, PatientAnonymization.DicomAnonymizedAttributes.Length);
        }
    }
}
