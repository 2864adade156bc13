/*
 * Builds a patient, study, examination and series tree, plus a presentation state whose aspect
 * names series 1.2 by its UID. It checks that GetReferencedSeriesByPS finds that series among the
 * examination's children, and that GetPatient walks up from a series to the patient.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PIIMUtilTests
    {
        [Fact]
        public void PIIMUtil_FindsTheSeriesAPresentationStateReferencesAndThePatientAboveAnObject()
        {
            IDataObject series1 = New("Series", (0x0020000Eu, "1.1"));
            IDataObject series2 = New("Series", (0x0020000Eu, "1.2"));
            IDataObject exam = Adopt(New("Examination"), series1, series2);
            IDataObject patient = Adopt(New("Patient"), Adopt(New("Study"), exam));
            IDataObject ps = New("PresentationState", (0x00081115u, new[] { New("PresentationAspect", (0x0020000Eu, "1.2")) }));

            Assert.Same(series2, PIIMUtil.GetReferencedSeriesByPS((IHierarchicalDataObject)exam, (IHierarchicalDataObject)ps));
            // Searching from series1, which has no series below it, finds nothing.
            Assert.Null(PIIMUtil.GetReferencedSeriesByPS((IHierarchicalDataObject)series1, (IHierarchicalDataObject)ps));
            Assert.Same(patient, PIIMUtil.GetPatient((IHierarchicalDataObject)series1));
            // ps was never adopted into the tree, so no patient is found above it.
            Assert.Null(PIIMUtil.GetPatient((IHierarchicalDataObject)ps));
        }
    }
}
