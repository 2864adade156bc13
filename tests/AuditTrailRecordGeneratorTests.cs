/*
 * Builds patient, study, series and image data objects and feeds them to AuditTrailRecordGenerator
 * in three ways: a whole hierarchy, object by object with a level, or one flat DICOM object. It
 * checks the records built: one per patient for a deletion, one for all patients for an export,
 * only the new studies on a later audit, and a store's source node. Helpers turn each record's
 * per-study information into short strings so one assertion can compare it.
 */
using System;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Audit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Tests in the "Configuration" collection run one at a time, not in parallel. This matters
    /// because the last test swaps the process-wide configuration.
    /// </summary>
    [Collection("Configuration")]
    public class AuditTrailRecordGeneratorTests
    {
        /// <summary>
        /// DICOM tags for Patient ID, Patient's Name, Study Instance UID, Accession Number and SOP
        /// Class UID.
        /// </summary>
        private const uint PatientId = 0x00100020, PatientName = 0x00100010, StudyUid = 0x0020000D, Accession = 0x00080050, SopClass = 0x00080016;
        // audit dictionary tags (AuditTrailRecordGenerator.SCUAttributeID)
        private const uint ProcessId = 0x30016038, StudyDeletedObject = 0x30016057, PatientType = 0x30016018, UserInfo = 0x30016011, UserName = 0x30016012,
            ObjectAction = 0x30016013, AuditPatientId = 0x30016020, ParticipantId = 0x30016015, PatientInstancesAction = 0x3001605F,
            InstancesSuid = 0x30016015, Cuid = 0x30016006, InstancesNumberArray = 0x3001605E, InstancesAccessionNumber = 0x3001605D,
            ExportObject = 0x30016048, InstancesStoredObject = 0x30016051, SourceNetwork = 0x30016022, RemoteIp = 0x30016003, RemoteAe = 0x30016001, MediaId = 0x30016029, MediaType = 0x30016030, EventOutcomeIndicator = 0x3001605A;
        /// <summary>
        /// The DICOM SOP class UIDs for CT, MR and ultrasound image storage. Each image carries one
        /// of them, and the records count images per class.
        /// </summary>
        private const string CT = "1.2.840.10008.5.1.4.1.1.2", MR = "1.2.840.10008.5.1.4.1.1.4", US = "1.2.840.10008.5.1.4.1.1.6.1";

        /// <summary>A data object of the type made by the library, with string attributes, and the children given.</summary>
        private static IDataObject New(string type, uint[] tags, string[] values, params IDataObject[] children)
        {
            IDataObject obj = DataItemsFactoryUtil.CreateDataObject(type);
            // Tags and values are paired by index, so values needs at least as many entries as
            // tags.
            for (int i = 0; i < tags.Length; i++)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)obj, tags[i], values[i]);
            }
            // Each child must be a hierarchical data object, and AddChild is reached through the
            // modify interface.
            foreach (IDataObject child in children)
            {
                ((IHierarchicalDataObjectModify)obj).AddChild((IHierarchicalDataObject)child);
            }
            return obj;
        }

        /// <summary>
        /// Every image has the type "CTImage" whatever its SOP class, so only the SOP Class UID
        /// attribute tells the images apart.
        /// </summary>
        private static IDataObject Image(string sopClass) => New("CTImage", new[] { SopClass }, new[] { sopClass });

        /// <summary>Patient / study / examination / series / images.</summary>
        private static IDataObject Study(string suid, string accession, params IDataObject[] images) =>
            New("Study", new[] { StudyUid, Accession }, new[] { suid, accession }, New("Examination", new uint[0], new string[0], New("Series", new uint[0], new string[0], images)));

        /// <summary>
        /// The patient's name is "Doe^" followed by the ID, with the caret separating name
        /// components as in DICOM person names.
        /// </summary>
        private static IDataObject Patient(string id, params IDataObject[] studies) => New("Patient", new[] { PatientId, PatientName }, new[] { id, "Doe^" + id }, studies);

        /// <summary>
        /// Returns the first object of the sequence held under that tag.
        /// </summary>
        private static IDataObject One(IDataObject obj, uint tag) => ((IDataObjectReadAccess)obj).GetDataObject(tag)[0];

        /// <summary>The per-study InstancesAction objects of a record as "study: SOP class=count ... (accession numbers)".</summary>
        private static string[] Studies(IDataObject record) => StudiesOf(One(One(record, StudyDeletedObject), PatientType));

        private static string[] StudiesOf(IDataObject patientType)
        {
            // Each study's SOP classes are paired by position with their counts. For study "1.1"
            // with two CT images this gives "1.1: " + CT + "=2 (ACC1)". A null entry stays null,
            // and missing accession numbers give "()".
            return ((IDataObjectReadAccess)patientType).GetDataObject(PatientInstancesAction).Select(a => a == null ? null :
                DAIUtil.GetStringArrayValue(a, InstancesSuid)[0] + ":"
                + string.Concat(DAIUtil.GetStringArrayValue(a, Cuid).Zip(DAIUtil.GetStringArrayValue(a, InstancesNumberArray), (c, n) => " " + c + "=" + n))
                + " (" + string.Join(",", DAIUtil.GetStringArrayValue(a, InstancesAccessionNumber) ?? new string[0]) + ")").ToArray();
        }

        /// <summary>
        /// Single throws unless exactly one record belongs to the patient, so this also checks that
        /// a patient has only one record.
        /// </summary>
        private static IDataObject RecordOf(IDataObject[] records, string patientId) =>
            records.Single(r => DAIUtil.GetStringValue(One(One(r, StudyDeletedObject), PatientType), AuditPatientId) == patientId);

        [Fact]
        public void ConstructAuditTrailRecords_GivesOneRecordPerPatientWithEachStudysSopClassesAndCounts()
        {
            // Unique patient IDs keep these tests apart, since the study information accumulated
            // for a patient outlives each generator.
            string a = "A" + Guid.NewGuid().ToString("N"), b = "B" + Guid.NewGuid().ToString("N"), c = "C" + Guid.NewGuid().ToString("N");
            var generator = new AuditTrailRecordGenerator("StudyDeletedObject");
            generator.ObjectAction = AuditTrailUtil.objectActionDelete;
            generator.UserName = "jdoe";
            generator.LocalHostName = "node1";

            // patient A: a whole tree, two studies of different SOP classes
            generator.ExtractAttributesInHierarchy((IHierarchicalDataObject)Patient(a,
                Study("1.1", "ACC1", Image(CT), Image(CT)),
                Study("1.2", "ACC2", Image(MR))));
            // patient B: object by object, each naming its parent's place in the sequence
            IDataObject studyB = New("Study", new[] { StudyUid }, new[] { "2.1" });
            // The numbers run from 0 for the patient to 4 for the image, one per level of the
            // tree.
            generator.ExtractAttributesFromObject(Patient(b), 0);
            generator.ExtractAttributesFromObject(studyB, 1);
            generator.ExtractAttributesFromObject(New("Examination", new uint[0], new string[0]), 2);
            generator.ExtractAttributesFromObject(New("Series", new uint[0], new string[0]), 3);
            generator.ExtractAttributesFromObject(Image(US), 4);
            // patient C: one flat DICOM object
            generator.ExtractAttributesFromDICOMdataObject(New("CTImage", new[] { PatientId, PatientName, StudyUid, SopClass }, new[] { c, "Doe^C", "3.1", MR }));

            IDataObject[] records = generator.ConstructAuditTrailRecords();

            // Three patients give three records, whichever way their objects were extracted.
            Assert.Equal(3, records.Length);
            IDataObject recordA = RecordOf(records, a);
            Assert.Equal("IHEYr4", recordA.Type);
            // ProcessId holds the LocalHostName set above.
            Assert.Equal("node1", DAIUtil.GetStringValue(recordA, ProcessId));
            IDataObject action = One(recordA, StudyDeletedObject);
            Assert.Equal("Delete", DAIUtil.GetStringValue(action, ObjectAction));
            Assert.Equal("jdoe", DAIUtil.GetStringValue(One(action, UserInfo), UserName));
            // ParticipantId lists the UIDs of all the patient's studies, in the order they were
            // extracted.
            Assert.Equal(new[] { "1.1", "1.2" }, DAIUtil.GetStringArrayValue(One(action, PatientType), ParticipantId));
            Assert.Equal(new[] { "1.1: " + CT + "=2 (ACC1)", "1.2: " + MR + "=1 (ACC2)" }, Studies(recordA));
            // Patient B's study and patient C's object carry no accession number, hence "()".
            Assert.Equal(new[] { "2.1: " + US + "=1 ()" }, Studies(RecordOf(records, b)));
            Assert.Equal(new[] { "3.1: " + MR + "=1 ()" }, Studies(RecordOf(records, c)));
        }

        [Fact]
        public void ConstructAuditTrailRecords_AnExportGivesOneRecordOfTheMediaWithAllPatients()
        {
            string a = "A" + Guid.NewGuid().ToString("N"), b = "B" + Guid.NewGuid().ToString("N");
            var generator = new AuditTrailRecordGenerator("ExportObject");
            generator.SetMediaParameters("VOL1", "Media");
            generator.EventOutcomeIndicator = 4;
            generator.ExtractAttributesInHierarchy((IHierarchicalDataObject)Patient(a, Study("1.1", "ACC1", Image(CT))));
            generator.ExtractAttributesInHierarchy((IHierarchicalDataObject)Patient(b, Study("2.1", "ACC2", Image(MR))));

            // Single confirms that an export yields exactly one record, however many patients it
            // covers.
            IDataObject export = One(generator.ConstructAuditTrailRecords().Single(), ExportObject);

            Assert.Equal("ExportObject", export.Type);
            Assert.Equal(new[] { "VOL1", "Media" }, new[] { DAIUtil.GetStringValue(export, MediaId), DAIUtil.GetStringValue(export, MediaType) });
            Assert.Equal(4, DAIUtil.GetInt32Value(export, EventOutcomeIndicator));
            // The order of the patients in the record is not asserted, so the IDs are sorted
            // first. The "A" and "B" prefixes put a before b.
            Assert.Equal(new[] { a, b }, ((IDataObjectReadAccess)export).GetDataObject(PatientType).Select(p => DAIUtil.GetStringValue(p, AuditPatientId)).OrderBy(id => id));
            // without patients there is nothing to export
            Assert.Null(new AuditTrailRecordGenerator("ExportObject").ConstructAuditTrailRecords());
        }

        [Fact]
        public void ConstructAuditTrailRecords_ALaterAuditOfTheSamePatientListsItsNewStudies()
        {
            // the accumulated study information is kept per patient for the process (AuditRecordAccumulator's store)
            string a = "A" + Guid.NewGuid().ToString("N");
            // Each pass uses a fresh generator for the same patient, with a new study.
            foreach (var (suid, sopClass) in new[] { ("1.1", CT), ("1.2", MR) })
            {
                var generator = new AuditTrailRecordGenerator("StudyDeletedObject");
                generator.ExtractAttributesInHierarchy((IHierarchicalDataObject)Patient(a, Study(suid, "ACC", Image(sopClass))));

                // The second pass lists only study "1.2", and "1.1" from the first pass is not
                // repeated.
                Assert.Equal(new[] { suid + ": " + sopClass + "=1 (ACC)" }, Studies(generator.ConstructAuditTrailRecords().Single()));
            }
        }

        [Fact]
        public void ConstructAuditTrailRecords_AStoreRecordNamesItsSourceNodeAndUnderATNAHoldsThePatientType()
        {
            using (var dir = new TempFolder())
            {
                try
                {
                    // an ATNA audit configuration with the node the instances came from
                    ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("atna.xml", AuditTrailUtilTests.Configuration("TRUE", "ATNA")));
                    // Reloads the audit settings from the configuration just put in place. The
                    // argument true makes a missing system an error.
                    AuditTrailUtil.InitAuditTrailConfig(true);
                    // The configuration's audit type is ATNA, so this is not BSD.
                    Assert.False(AuditTrailUtil.IsAuditTypeBSD);

                    string a = "A" + Guid.NewGuid().ToString("N");
                    var generator = new AuditTrailRecordGenerator("InstancesStoredObject");
                    // The configured node "THERE_AE" becomes the source network described in the
                    // record.
                    generator.RNodeConfigParameters = cal.GetDICOMNetworkRepository("THERE_AE");
                    generator.EventOutcomeIndicator = 4;
                    generator.ExtractAttributesInHierarchy((IHierarchicalDataObject)Patient(a, Study("1.1", "ACC1", Image(CT), Image(CT))));

                    IDataObject record = generator.ConstructAuditTrailRecords().Single();
                    Assert.Equal(4, DAIUtil.GetInt32Value(record, EventOutcomeIndicator));
                    IDataObject stored = One(record, InstancesStoredObject);
                    Assert.Equal("InstancesStoredObject", stored.Type);
                    IDataObject source = One(stored, SourceNetwork);
                    // The IP address and AE title come from that node's configuration entries.
                    Assert.Equal(new[] { "127.0.0.1", "THERE_AE" }, new[] { DAIUtil.GetStringValue(source, RemoteIp), DAIUtil.GetStringValue(source, RemoteAe) });
                    // The patient type sits directly under the stored object.
                    IDataObject patient = One(stored, PatientType);
                    Assert.Equal(a, DAIUtil.GetStringValue(patient, AuditPatientId));
                    Assert.Equal(new[] { "1.1: " + CT + "=2 (ACC1)" }, StudiesOf(patient));
                }
                finally
                {
                    // Restores the shipped configuration and reloads the audit settings without
                    // requiring a system, so later tests start from the default state.
                    ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
                    AuditTrailUtil.InitAuditTrailConfig(false);
                }
            }
        }
    }
}
