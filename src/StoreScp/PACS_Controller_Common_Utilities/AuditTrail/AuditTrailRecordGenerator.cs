/*
 * Collects patient, study, SOP class, MPPS and accession data from DICOM data objects and turns it
 * into IHE audit data objects, keeping one AuditRecordAccumulator per distinct patient. Data
 * enters through three extraction entry points: a hierarchical tree walked from any level down to
 * its leaves, a stream of single objects linked by parent sequence numbers kept in pushHistory, or
 * one flat DICOM object. Each extraction first selects or creates the current patient's
 * accumulator, and every later study, SOP class and MPPS value is written into that current
 * accumulator, so a patient must be seen before its children. All setters and extraction calls
 * must come before ConstructAuditTrailRecords, which consolidates each accumulator's per-study
 * data and builds audit objects shaped by the record type string given to the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.ManagedObject;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit
{
    /// <summary>
    /// This class is a utility class that can be used to extract information contained in a
    /// hierarchical or a normal DICOM object and maintain internal audit record objects
    /// </summary>
    public class AuditTrailRecordGenerator
    {
        /// <summary>
        /// Serves as both the accumulator key and the stored patient ID when a patient has neither
        /// ID nor name; ConstructPatientDataObject compares IDs against it case-insensitively and
        /// then leaves the audit patient ID unset.
        /// </summary>
        private const string anonymousPatient = "anonymous";

        /// <summary>
        /// Attribute identifiers used when reading DICOM objects and writing audit objects
        /// </summary>
        private static class SCUAttributeID
        {
            /// <summary>
            /// Attributes read from the incoming patient, study, MPPS and instance objects through
            /// DAIUtil; the values are opaque identifiers that must match those of the data model.
            /// </summary>
            public const uint PATIENT_ID = 1048608u;
            public const uint PATIENT_NAME = 1048592u;
            public const uint STUDY_INSTANCE_UID = 2097165u;
            public const uint ACCESSION_NUMBER = 524368u;
            public const uint PROCEDURE_ID = 4194899u;
            public const uint SOP_CLASS_UID = 524310u;

            /// <summary>
            /// Attributes written into the generated audit objects, each passed to a
            /// DataItemsFactoryUtil setter when an audit object is filled in.
            /// </summary>
            public const uint PROCESS_ID = 805396536u;
            public const uint AUDIT_PATIENT_ID = 805396512u;
            public const uint AUDIT_PATIENT_NAME = 805396505u;
            public const uint PARTICIPANT_ID = 805396501u;
            public const uint PATIENT_INSTANCES_ACTION = 805396575u;
            public const uint AUDIT_ACCESSION_NUMBER = 805396500u;
            public const uint INSTANCES_SUID = 805396501u;
            public const uint CUID = 805396486u;
            public const uint INSTANCES_NUMBER = 805396502u;
            public const uint INSTANCES_MPPS_SUID = 805396503u;
            public const uint OBJECT_ACTION = 805396499u;
            public const uint INSTANCES_NUMBER_ARRAY = 805396574u;
            public const uint INSTANCES_ACCESSION_NUMBER = 805396573u;
            public const uint EXPORT_OBJECT = 805396552u;
            public const uint IMPORT_OBJECT = 805396553u;
            public const uint MEDIA_ID = 805396521u;
            public const uint MEDIA_TYPE = 805396528u;
            public const uint EVENT_OUTCOME_INDICATOR = 805396570u;
            public const uint PATIENT_TYPE = 805396504u;
            public const uint USER_NAME = 805396498u;
            public const uint USER_INFO = 805396497u;
            public const uint DICOM_INSTANCES_DELETED_OBJECT = 805396549u;
            public const uint STUDY_DELETED_OBJECT = 805396567u;
            public const uint DICOM_INSTANCES_USED_OBJECT = 805396550u;
            public const uint BEGIN_STORING_INSTANCE_OBJECT = 805396548u;
            public const uint INSTANCES_SENT_OBJECT = 805396560u;
            public const uint INSTANCES_STORED_OBJECT = 805396561u;
            public const uint INSTANCES_ACTION = 805396513u;
            public const uint DESTINATION_NETWORK = 805396515u;
            public const uint SOURCE_NETWORK = 805396514u;
        }

        /// <summary>
        /// Pairs a study instance uid with the sequence number of its parent object
        /// </summary>
        private class StringSUIDAndParentSeqPair
        {
            /// <summary>
            /// One-based position of the parent entry in pushHistory, or zero when the object has
            /// no recorded parent; the upward walk stops at zero.
            /// </summary>
            private int parentSeqNum;
            /// <summary>
            /// Set only for entries pushed for Study objects; null at every other level, so the
            /// upward walk keeps climbing past them.
            /// </summary>
            private string suid;

            /// <summary/>
            public StringSUIDAndParentSeqPair(string suid, int parentSequenceNumber)
            {
                parentSeqNum = parentSequenceNumber;
                this.suid = suid;
            }

            /// <summary/>
            public string Suid
            {
                get
                {
                    return suid;
                }
            }

            /// <summary/>
            public int ParentSeqNum
            {
                get
                {
                    return parentSeqNum;
                }
            }
        }
        
        /// <summary>
        /// Grows by one entry per ExtractAttributesFromObject call, in call order, so an object's
        /// sequence number is its list index plus one; ExtractSOPClassUID and ExtractPPSAttributes
        /// follow ParentSeqNum links through it to find the enclosing study UID.
        /// </summary>
        private IList<StringSUIDAndParentSeqPair> pushHistory = new List<StringSUIDAndParentSeqPair>();
        /// <summary>
        /// Fixed at construction; it selects the import/export path versus the per-patient path and
        /// picks the root and wrapper objects in ConstructPatientAccumulatorBasedObjects.
        /// </summary>
        private string auditRecordType;
        /// <summary>
        /// Read both while extracting, to skip frame-level deletes, and while building the
        /// patient-wide summary, so it should be set before extraction starts.
        /// </summary>
        private string objectAction;

        /// <summary>
        /// Keyed by trimmed patient ID plus trimmed patient name, for example ID " 123 " and name
        /// "DOE" give "123DOE", or by the anonymous marker; each value is that patient's
        /// accumulator, and one record or PatientType object is built per entry.
        /// </summary>
        private Hashtable patientIDNameVsPatientAuditRecords;

        /// <summary>
        /// This object accumulates the individual attributes of a specific patient
        /// </summary>
        private AuditRecordAccumulator currentARAccumulator;
        /// <summary>
        /// Set only by the constructor, to true, so every accumulation branch guarded by it runs.
        /// </summary>
        private bool accumulateAuditRecords;
        /// <summary>
        /// Kept parallel to patientIDVector: both get an entry together, and only when the patient
        /// ID is not yet present, so two names under one ID keep just the first name.
        /// </summary>
        private ArrayList patientNameVector;
        private ArrayList patientIDVector;
        /// <summary>
        /// Key of the patient currently being extracted, in the same form as the
        /// patientIDNameVsPatientAuditRecords keys; study UIDs are filed under it in
        /// patientInfovsSUIDVector.
        /// </summary>
        private string currentPatientInfo;
        /// <summary>
        /// The contents of this hash is a combination of patient id and patient name as key
        /// and the value is a vector that contains all study instance uids of an individual
        /// patient in that combination of patient id and name.
        /// This is required for the computation of the participant id attribute
        /// in the Participant xml object in the InstancesAction audit record object.
        /// </summary>
        private Hashtable patientInfovsSUIDVector;
        /// <summary>
        /// Written as the process ID of each IHE root object when not null.
        /// </summary>
        private string localHostName;
        /// <summary>
        /// Attached as source or destination network only in the storing, sent and stored record
        /// types; stays null until RNodeConfigParameters is set.
        /// </summary>
        private IDataObject remoteNodeDO;
        private string userName;
        /// <summary>
        /// Media ID and type are written only into import and export records, and only when not
        /// null.
        /// </summary>
        private string mediaID;
        private string mediaType;
        /// <summary>
        /// Zero when never set; copied as a 32-bit integer into the outcome indicator of every
        /// generated record.
        /// </summary>
        private int eventOutcomeIndiactor;

        /// <summary/>
        public AuditTrailRecordGenerator(string typeOfAuditRecord)
        {

            // Record type strings are compared case-insensitively later, so "exportobject" selects
            // the same path as "ExportObject"; the same string is also handed to each new
            // AuditRecordAccumulator.
            auditRecordType = typeOfAuditRecord;

            accumulateAuditRecords = true;

            patientIDNameVsPatientAuditRecords = new Hashtable();

            patientNameVector = new ArrayList();
            patientIDVector = new ArrayList();

            patientInfovsSUIDVector = new Hashtable();

        }

        /// <summary>
        /// This write-only property allows to set to the "Object Action" attribute 
        /// for the InstanceAction class.
        /// </summary>
        public virtual string ObjectAction
        {
            set
            {
                objectAction = value;
            }
        }

        /// <summary/>
        public virtual string LocalHostName
        {
            set
            {
                localHostName = value;
            }
        }

        /// <summary/>
        public virtual string UserName
        {
            set
            {
                userName = value;
            }
        }

        /// <summary/>
        public int EventOutcomeIndicator
        {
            get
            {
                return eventOutcomeIndiactor;
            }

            set
            {
                eventOutcomeIndiactor = value;
            }
        }

        /// <summary>
        /// This function sets the media related parameters
        /// </summary>
        public virtual void SetMediaParameters(string idOfMedia, string typeOfMedia)
        {
            // Held until ConstructImportOrExportObjects runs; a null value leaves the matching
            // media attribute unset.
            mediaID = idOfMedia;
            mediaType = typeOfMedia;
        }

        /// <summary>
        /// This write-only property is used to set the configured RNodeParameters in the remoteNodeDO private member.
        /// </summary>
        public virtual IDataObject RNodeConfigParameters
        {
            set
            {
                // The converted remote node object, not the passed configuration, is what
                // SetInstanceActionDescObjAndRNodeObjAsAttributes attaches; setting the property
                // again replaces it.
                remoteNodeDO = AuditTrailUtil.CreateRemoteNodeObject(value);
            }
        }

        /// <summary>
        /// Entry for a Patient-level tree: selects or creates that patient's accumulator first, so
        /// every study below is recorded under it, then walks each child as a study.
        /// </summary>
        private void ExtractPatientAttributesAndTraverseDown(IHierarchicalDataObject patientHDO)
        {
            ExtractPatientAttributes( patientHDO);

            IList childrenDOs = null;
            childrenDOs = patientHDO.Children;
            // A patient with no children still gets an accumulator and therefore still yields a
            // record or PatientType object.
            if ( childrenDOs != null )
            {
                int numberOfChildren =  childrenDOs.Count;
                IHierarchicalDataObject currentChild = null;
                for (int i = 0; i < numberOfChildren; ++i)
                {
                    // Every child is treated as a study, whatever its actual type.
                    currentChild = (IHierarchicalDataObject)childrenDOs[i];
                    ExtractStudyAttributesAndTraverseDown( currentChild);
                }
            }
        }

        /// <summary>
        /// Reads ID and name directly from this object only, with no search of parent objects, and
        /// hands both to StorePatientIDandName.
        /// </summary>
        private void ExtractPatientAttributes( IDataObject patientDO)
        {
            string patientIDString = DAIUtil.GetStringValue( patientDO, SCUAttributeID.PATIENT_ID);
            string patNameString = DAIUtil.GetStringValue( patientDO, SCUAttributeID.PATIENT_NAME);
            StorePatientIDandName( patientIDString, patNameString);

        }

        /// <summary>
        /// Makes a patient current: null values become empty strings, a patient with both values
        /// empty is filed under the anonymous marker, and otherwise the trimmed concatenation picks
        /// the accumulator. The accumulator keeps the untrimmed ID and name from the first call for
        /// its key.
        /// </summary>
        private void StorePatientIDandName( string patientID, string patientName)
        {
            if ( patientID == null )
            {
                patientID = "";
            }
            if ( patientName == null )
            {
                patientName = "";
            }

            // Only both values empty counts as anonymous; whitespace is not trimmed before this
            // test, so an ID of " " with an empty name yields the key "" rather than the anonymous
            // marker.
            if ( patientID.Equals("") && patientName.Equals(""))
            {
                patientID = anonymousPatient;
                currentPatientInfo = anonymousPatient;
            }
            else
            {
                currentPatientInfo = patientID.Trim() + patientName.Trim();
            }
            // Repeat calls for the same key reuse the existing accumulator, so studies from
            // several objects of one patient merge into one record.
            if ( !patientIDNameVsPatientAuditRecords.ContainsKey(currentPatientInfo) )
            {
                currentARAccumulator = new AuditRecordAccumulator(auditRecordType);
                currentARAccumulator.PatientID = patientID;
                currentARAccumulator.PatientName = patientName;
                patientIDNameVsPatientAuditRecords[currentPatientInfo] = currentARAccumulator;
            }
            else
            {
                currentARAccumulator = (AuditRecordAccumulator)patientIDNameVsPatientAuditRecords[currentPatientInfo];
            }
            // The duplicate check uses the ID as given, before trimming, while the accumulator key
            // uses trimmed values.
            if ( !patientIDVector.Contains(patientID) )
            {
                {
                    patientIDVector.Add(patientID);
                    patientNameVector.Add(patientName);
                }
            }
        }

        /// <summary>
        /// Records the study on the current accumulator, then walks its children as examinations;
        /// when no patient is current the study UID is not stored but the walk still proceeds.
        /// </summary>
        private void ExtractStudyAttributesAndTraverseDown(IHierarchicalDataObject studyHDO)
        {
            ExtractStudyAttributes( studyHDO);

            IList childrenDOs = null;
            childrenDOs = studyHDO.Children;
            // The examination walk is gated by accumulateAuditRecords, unlike the patient-level
            // loop above.
            if ( accumulateAuditRecords && childrenDOs != null )
            {
                int numberOfChildren = childrenDOs.Count;
                IHierarchicalDataObject currentChild = null;
                for (int i = 0; i < numberOfChildren; ++i)
                {
                    currentChild = (IHierarchicalDataObject)childrenDOs[i];
                    ExtractExamAttributesAndTraverseDown( currentChild);
                }
            }
        }

        /// <summary>
        /// Returns the study UID read directly from this object, or null; the accession number is
        /// stored even when the UID is null, and is then passed to AddAccUIDToMap together with
        /// that null UID.
        /// </summary>
        private string ExtractStudyAttributes( IDataObject studyDO)
        {
            string studyUIDString = DAIUtil.GetStringValue( studyDO, SCUAttributeID.STUDY_INSTANCE_UID);
            // A study without a UID is never registered, so neither ConsolidateData nor
            // ConstructPatientDataObject has an entry for it.
            if (studyUIDString != null)
            {
                StoreStudyInstanceUID( studyUIDString);
            }
            string accessionNumberString = DAIUtil.GetStringValue( studyDO, SCUAttributeID.ACCESSION_NUMBER);
            if (accessionNumberString != null)
            {
                StoreAccessionNumber( accessionNumberString, studyUIDString);
            }

            return studyUIDString;
        }

        /// <summary>
        /// Registers the study UID in three places: the accumulator's UID list, the accumulator's
        /// study-to-SOP-info map with an empty value, and the per-patient list in
        /// patientInfovsSUIDVector. The map entry is what later lets ConsolidateData fill in SOP
        /// info for this UID.
        /// </summary>
        private void StoreStudyInstanceUID( string suid)
        {
            if ( currentARAccumulator != null )
            {
                currentARAccumulator.AddSUID( suid);

                //To store Patient Study Only Audit
                currentARAccumulator.CreateNewSOPInfoMap();
                Dictionary<string, HashSet<AuditRecordAccumulator.ATNASopInfo>> studyUIDToSOPClassInfoMap = currentARAccumulator.GetStudyUIDToSOPClassInfoHash();
                // Adding the key only once keeps a second sighting of the same study from making
                // Dictionary.Add throw.
                if (!studyUIDToSOPClassInfoMap.ContainsKey( suid))
                {
                    studyUIDToSOPClassInfoMap.Add( suid, null);
                }

                //Cumulating patient id based vector of study instance uids to be written in the <study instances> attribute 
                //in the InstancesAction audit record.
                ArrayList studyUIDs = (ArrayList)patientInfovsSUIDVector[currentPatientInfo];
                // The first study seen for a patient creates that patient's list under
                // currentPatientInfo.
                if ( studyUIDs == null )
                {
                    studyUIDs = new ArrayList();
                    patientInfovsSUIDVector[currentPatientInfo] = studyUIDs;
                }
                // Keeps each study UID once per patient, in first-seen order; this list becomes
                // the PARTICIPANT_ID array and fixes the order of the per-study InstancesAction
                // objects.
                if ( !studyUIDs.Contains(suid))
                {
                    studyUIDs.Add( suid);
                }
            }
        }

        /// <summary>
        /// The scalar AccessionNumber is overwritten on each call, so with studies carrying "A1"
        /// and then "A2" it ends as "A2", while AddAccUIDToMap keeps the per-study pairing that
        /// ConstructPatientDataObject reads.
        /// </summary>
        private void StoreAccessionNumber( string accNo, string suid)
        {
            if ( accumulateAuditRecords && currentARAccumulator != null )
            {
                currentARAccumulator.AccessionNumber = accNo;

                currentARAccumulator.AddAccUIDToMap(suid, accNo);
            }

        }

        /// <summary>
        /// Examinations contribute no attributes of their own; every child is walked as a series
        /// with parent sequence number zero.
        /// </summary>
        private void ExtractExamAttributesAndTraverseDown(IHierarchicalDataObject examHDO)
        {

            IList childrenDOs = null;
            childrenDOs = examHDO.Children;
            if (childrenDOs != null)
            {
                int numberOfChildren = childrenDOs.Count;
                IHierarchicalDataObject currentChild = null;
                for (int i = 0; i < numberOfChildren; ++i)
                {
                    currentChild = (IHierarchicalDataObject)childrenDOs[i];
                    ExtractSeriesAttributesAndTraverseDown(currentChild, 0);
                }
            }
        }

        /// <summary>
        /// Finds the study UID for an MPPS value, first by following ParentSeqNum links through
        /// pushHistory and, if that yields nothing, by a hierarchy lookup from the object itself.
        /// The MPPS UID is stored only when both it and the study UID are non-empty.
        /// </summary>
        private void ExtractPPSAttributes( IDataObject mppsObject, int parentSeqNum)
        {
            string mppsUIDString = DAIUtil.GetStringValue( mppsObject, SCUAttributeID.PROCEDURE_ID);

            string suid = "";
            // Trace: with pushHistory holding Patient (parent 0), Study "1.2" (parent 1),
            // Examination (parent 2), Series (parent 3), a call with parentSeqNum 4 reads index 3,
            // then 2, then 1, and stops with suid "1.2". A chain with no study ends at zero with
            // suid still empty; a parentSeqNum beyond the list makes the indexer throw
            // ArgumentOutOfRangeException.
            while (string.IsNullOrEmpty(suid) && (parentSeqNum > 0))
            {
                //get the study instance UID for 'instance availability notification'
                //in the case of storerootlevel and in the case of forwarding.
                StringSUIDAndParentSeqPair item = pushHistory[parentSeqNum - 1];
                parentSeqNum = item.ParentSeqNum;
                suid = item.Suid;
            }

            if (string.IsNullOrEmpty(suid))
            {
                //in all other cases the suid can be fetched from the mppsObject.
                //even if the mpps SOP UID is not available, it is possible to
                //get an suid from the series.
                IDataAttributeValue suidAttribute = DAIUtil.GetAttributeValueInHierarchy(mppsObject, SCUAttributeID.STUDY_INSTANCE_UID);
                if (suidAttribute != null)
                {
                    // The value is cast to IString; a value of any other type fails the cast.
                    suid = ((IString)(object)suidAttribute).Value;
                }


            }
            if (!(String.IsNullOrEmpty(mppsUIDString)) && !(String.IsNullOrEmpty(suid)))
            {
                //The suid in an mpps is put in the suid vector,
                //however, only in the storeRootlevel case( this has implications
                //on the patientvsSUIDvector, so the consolidatedata function has to
                //use the cUIDvs mpps uids 
                //instead of the cuid vs suids and corresponding number of instances
                StoreMPPSUID( mppsUIDString, suid);
            }
        }

        /// <summary>
        /// Adds the MPPS UID both to the patient's flat MPPS list and to its per-study map; with no
        /// current patient both are dropped.
        /// </summary>
        private void StoreMPPSUID( string mppsuid, string suid)
        {
            if (accumulateAuditRecords)
            {
                if (currentARAccumulator != null)
                {
                    currentARAccumulator.AddMPPSUID( mppsuid);
                    currentARAccumulator.AddMPPSUIDToMap( suid, mppsuid);
                }

            }
        }

        /// <summary>
        /// Walks every instance under a series, recording its SOP class UID, which also counts the
        /// instance, and then its MPPS UID; children get sequence number zero, so their study UID
        /// comes from the hierarchy lookup.
        /// </summary>
        private void ExtractSeriesAttributesAndTraverseDown( IHierarchicalDataObject seriesHDO, int parentSeqNum)
        {

            IList childrenDOs = null;
            childrenDOs = seriesHDO.Children;
            if (childrenDOs != null)
            {
                int numberOfChildren = childrenDOs.Count;
                IHierarchicalDataObject currentChild = null;
                for (int i = 0; i < numberOfChildren; ++i)
                {
                    currentChild = (IHierarchicalDataObject)childrenDOs[i];
                    ExtractSOPClassUID( currentChild, 0);
                    ExtractPPSAttributes( currentChild, 0);
                }
            }

        }

        /// <summary>
        /// Turns the accumulator's per-study SOP class counts into sets of ATNASopInfo and stores
        /// them under the patient key with StoreMap, where ConstructPatientDataObject reads them
        /// back through GetMap; it must therefore run first for each patient. The key is rebuilt as
        /// trimmed ID plus trimmed name, which matches StorePatientIDandName because the
        /// accumulator holds the same ID and name.
        /// </summary>
        private void ConsolidateData(string patientID, string patientName)
        {
            string currentSUID = "";
            string key = patientID.Trim() + patientName.Trim();
            AuditRecordAccumulator currentARA = (AuditRecordAccumulator)patientIDNameVsPatientAuditRecords[key];
            if (currentARA != null)
            {
                ArrayList suidStore = currentARA.SUID;
                if (suidStore != null)
                {
                    int numberOfSUIDsForPatient = suidStore.Count;
                    for (int i = 0; i < numberOfSUIDsForPatient; ++i)
                    {
                        currentSUID = (string)suidStore[i];
                        Dictionary<string, HashSet<AuditRecordAccumulator.ATNASopInfo>> studyUIDToSOPClassInfoMap = currentARA.GetStudyUIDToSOPClassInfoHash();

                        // Only studies registered by StoreStudyInstanceUID are filled in; an empty
                        // UID or one missing from the map is skipped, though the reset below still
                        // runs.
                        if ((!string.IsNullOrEmpty(currentSUID)) && studyUIDToSOPClassInfoMap.ContainsKey(currentSUID))
                        {
                            HashSet<AuditRecordAccumulator.ATNASopInfo> atnaInfoSet;
                            Dictionary<string, int> cuidToInstancesMap = currentARA.GetCUIDMap(currentSUID);
                            {
                                // Each entry pairs a SOP class UID with the int that
                                // PopulateSOPInfoStruct takes as that class's instance count
                                // within the current study.
                                Dictionary<string, int>.Enumerator cuidEnum = cuidToInstancesMap.GetEnumerator();
                                while (cuidEnum.MoveNext())
                                {
                                    string currentCUID = cuidEnum.Current.Key;
                                    int numberOfInstanceForCUID = cuidEnum.Current.Value;
                                    currentARA.PopulateSOPInfoStruct(currentCUID, numberOfInstanceForCUID, currentSUID);
                                }
                            }
                            atnaInfoSet = currentARA.GetATNAInfoMaps(currentSUID);

                            // The accumulator's set is copied into a new HashSet before being
                            // stored, so the map entry is not the same set object that
                            // GetATNAInfoMaps returned.
                            HashSet<AuditRecordAccumulator.ATNASopInfo> tempATNASopInfoHash = new HashSet<AuditRecordAccumulator.ATNASopInfo>();
                            if (atnaInfoSet != null)
                            {
                                HashSet<AuditRecordAccumulator.ATNASopInfo>.Enumerator hashSetEnumerator = atnaInfoSet.GetEnumerator();
                                while (hashSetEnumerator.MoveNext())
                                {
                                    tempATNASopInfoHash.Add(hashSetEnumerator.Current);
                                }
                            }

                            studyUIDToSOPClassInfoMap[currentSUID] = tempATNASopInfoHash;

                            currentARA.StoreMap(key, currentSUID);
                        }
                        // Runs after every study UID, filled in or not, before the next UID is
                        // processed.
                        currentARA.ResetTheSOPInfoMap();
                    }
                }
            }
        }

        /// <summary>
        /// Same study UID lookup as ExtractPPSAttributes, applied to a leaf instance; a SOP class
        /// UID with a resolvable study UID is stored and counted as one instance, while a leaf
        /// missing either value is not counted at all.
        /// </summary>
        private void ExtractSOPClassUID(IDataObject leafDO, int parentSeqNum)
        {
            string sopUIDString = DAIUtil.GetStringValue(leafDO, SCUAttributeID.SOP_CLASS_UID);

            string suid = "";

            while (string.IsNullOrEmpty(suid) && (parentSeqNum > 0))
            {
                //get the study instance UID for 'instance availability notification'
                //in the case of storerootlevel and in the case of forwarding.
                StringSUIDAndParentSeqPair item = pushHistory[parentSeqNum - 1];
                parentSeqNum = item.ParentSeqNum;
                suid = item.Suid;
            }

            if (string.IsNullOrEmpty(suid))
            {
                //in all other cases the suid can be fetched from the mppsObject.
                //even if the mpps SOP UID is not available, it is possible to
                //get an suid from the series.
                IDataAttributeValue suidAttribute = DAIUtil.GetAttributeValueInHierarchy(leafDO, SCUAttributeID.STUDY_INSTANCE_UID);
                if (suidAttribute != null)
                {
                    suid = ((IString)(object)suidAttribute).Value;
                }

            }

            if (!(String.IsNullOrEmpty(sopUIDString)) && !(String.IsNullOrEmpty(suid)))
            {
                StoreSOPClassUID( sopUIDString, suid);
            }

        }

        /// <summary>
        /// Each call adds to the flat CUID list, to the per-study CUID count, and to the patient's
        /// instance total; that total later becomes the single instance count in the per-patient
        /// summary object.
        /// </summary>
        private void StoreSOPClassUID( string cuid, string suid)
        {
            if (accumulateAuditRecords)
            {
                if (currentARAccumulator != null)
                {
                    currentARAccumulator.AddCUID( cuid);
                    currentARAccumulator.AddSOPUIDToNumberofInstnaces(cuid, suid);
                    currentARAccumulator.IncrementNumberOfInstances();
                }
            }
        }


        /// <summary/>
        public virtual void ExtractAttributesInHierarchy(IHierarchicalDataObject inputHDO)
        {
            if (inputHDO == null)
            {
                return;
            }

            // Levels are tested from Patient downward; anything that is none of the four named
            // levels is handled as an instance or a frame.
            if ( ((IDataObject)inputHDO).IsKindOfType("Patient") )
            {
                ExtractPatientAttributesAndTraverseDown(inputHDO);
                return;
            }
            else if ( ((IDataObject)inputHDO).IsKindOfType("Study") )
            {
                // Only the study's parent is passed, and patient values are looked up from it with
                // GetAttributeValueInHierarchy.
                GetPatientAttributesFromHierarchy(inputHDO.Parent);
                ExtractStudyAttributesAndTraverseDown(inputHDO);
                return;
            }
            else if ( ((IDataObject)inputHDO).IsKindOfType("Examination")  )
            {
                // An Examination start climbs two levels, to the study and then the patient.
                IHierarchicalDataObject studyHDO = inputHDO.Parent;
                IHierarchicalDataObject patientHDO = studyHDO.Parent;
                GetPatientAttributesFromHierarchy(patientHDO);
                GetStudyAttributesFromHierarchy(studyHDO);

                ExtractExamAttributesAndTraverseDown(inputHDO);
                return;
            }
            else if ( ((IDataObject)inputHDO).IsKindOfType("Series") )
            {
                // A Series start climbs three levels: series to examination to study to patient.
                IHierarchicalDataObject examHDO = inputHDO.Parent;
                IHierarchicalDataObject studyHDO = examHDO.Parent;
                IHierarchicalDataObject patientHDO = studyHDO.Parent;
                GetPatientAttributesFromHierarchy(patientHDO);
                GetStudyAttributesFromHierarchy(studyHDO);

                ExtractSeriesAttributesAndTraverseDown(inputHDO, 0);
                return;
            }
            else
            {
                IHierarchicalDataObject imageHDO = inputHDO;
                // A frame start is handled as its parent image, except during a Delete action,
                // where nothing is recorded.
                if (((IDataObject)inputHDO).IsKindOfType("Frame"))
                {
                    // This match on "Delete" is exact and case-sensitive, unlike the record type
                    // comparisons elsewhere.
                    if ((objectAction != null) && (objectAction.Equals("Delete")))
                    {
                        /*
                        The attempt to delete dicom instances is made in units of 
                        frames, however we are not generating any audit records for 
                        instance deletion in the case of multiframes since an
                        exploratory PHIRE action for IHE compliance has shown that
                        for multiframes there are frame level SOP instance UIDs and
                        not image level SOP Instance UIDs. Thus we are not 
                        generating instance deleted audit records for multiframes.
                        Instance deleted audits for other SOP classes will be generated
                        as normal.
                        */
                        return;
                    }
                    else
                    {
                        //all other kinds of audits will need extraction of the image level SOPInstance UIDs
                        //and so we have to normalize to hierarchically one level above
                        imageHDO = inputHDO.Parent;
                    }
                }
                // From the image level, four Parent steps reach the patient: series, examination,
                // study, patient.
                IHierarchicalDataObject seriesHDO = imageHDO.Parent;
                IHierarchicalDataObject examHDO = seriesHDO.Parent;
                IHierarchicalDataObject studyHDO = examHDO.Parent;
                IHierarchicalDataObject patientHDO = studyHDO.Parent;
                GetPatientAttributesFromHierarchy(patientHDO);
                GetStudyAttributesFromHierarchy(studyHDO);

                // Counts exactly one instance for this start node; a frame start counts its parent
                // image once.
                ExtractSOPClassUID( imageHDO, 0);
                // The MPPS lookup runs only when the start node is itself an Image, and reads from
                // that image's parent; frame starts and other leaf types skip it.
                if ( ((IDataObject)inputHDO).IsKindOfType("Image"))
                {
                    ExtractPPSAttributes( (IDataObject)(inputHDO.Parent), 0);
                }
                return;
            }

        }

        /// <summary>
        /// Reads ID and name with a hierarchy lookup from the given node; a missing attribute stays
        /// null and becomes an empty string in StorePatientIDandName.
        /// </summary>
        private void GetPatientAttributesFromHierarchy(IHierarchicalDataObject inputHDO)
        {
            IDataAttributeValue patientIDBox = DAIUtil.GetAttributeValueInHierarchy((IDataObject)inputHDO, SCUAttributeID.PATIENT_ID);
            string patientIDString = null;
            if (patientIDBox != null)
            {
                patientIDString = ((IString)(object)patientIDBox).Value;
            }

            IDataAttributeValue patientNameBox = DAIUtil.GetAttributeValueInHierarchy((IDataObject)inputHDO, SCUAttributeID.PATIENT_NAME);
            string patientNameString = null;
            if (patientNameBox != null)
            {
                patientNameString = ((IString)(object)patientNameBox).Value;
            }

            StorePatientIDandName( patientIDString, patientNameString);
        }

        /// <summary>
        /// Hierarchy-lookup counterpart of ExtractStudyAttributes; when no study UID attribute is
        /// found the accession number is stored under an empty study UID rather than null.
        /// </summary>
        private void GetStudyAttributesFromHierarchy(IHierarchicalDataObject inputHDO)
        {
            IDataAttributeValue studyUIDBox = DAIUtil.GetAttributeValueInHierarchy((IDataObject)inputHDO, SCUAttributeID.STUDY_INSTANCE_UID);
            string studyUIDString = "";
            if (studyUIDBox != null)
            {
                studyUIDString = ((IString)(object)studyUIDBox).Value;
                if (studyUIDString != null)
                {
                    StoreStudyInstanceUID( studyUIDString);
                }
            }

            IDataAttributeValue accessionNumberBox = DAIUtil.GetAttributeValueInHierarchy((IDataObject)inputHDO, SCUAttributeID.ACCESSION_NUMBER);
            if (accessionNumberBox != null)
            {
                string accessionNumberString = ((IString)(object)accessionNumberBox).Value;
                if (accessionNumberString != null)
                {
                    StoreAccessionNumber( accessionNumberString, studyUIDString);
                }
            }
        }

        /// <summary>
        /// Creates the IHE root object that every record returns; only the process ID is set here,
        /// and callers attach the event-specific child objects.
        /// </summary>
        internal virtual IDataObject ConstructIHEDataObject()
        {
            IDataObject auditIHEDO = AuditTrailUtil.CreateAuditDataObject("IHEYr4");
            if (localHostName != null)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)(object)auditIHEDO, SCUAttributeID.PROCESS_ID, localHostName);
            }
            return auditIHEDO;
        }

        /// <summary>
        /// Builds the PatientType object for one patient: ID unless anonymous, name, the patient's
        /// study UIDs as participant IDs, and one InstancesAction object per study that
        /// ConsolidateData filled. ConsolidateData for this patient must have run first, since this
        /// reads the map it stored.
        /// </summary>
        internal virtual IDataObject ConstructPatientDataObject(string patientID, string patientName)
        {
            IDataObject patientAuditDO = AuditTrailUtil.CreateAuditDataObject("PatientType");

            if (patientID != null)
            {
                // The comparison ignores case, so a real ID of "ANONYMOUS" is also left out.
                if (String.Compare(patientID, anonymousPatient, true, CultureInfo.InvariantCulture) != 0)
                {
                    DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)patientAuditDO, SCUAttributeID.AUDIT_PATIENT_ID, patientID);
                }
            }

            if (patientName != null)
            {
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)patientAuditDO, SCUAttributeID.AUDIT_PATIENT_NAME, patientName);
            }

            if (accumulateAuditRecords)
            {
                string patientIDName;
                // Rebuilds the same key form as StorePatientIDandName so the study list stored
                // under currentPatientInfo is found.
                if (String.IsNullOrEmpty(patientID) && String.IsNullOrEmpty(patientName))
                {
                    patientIDName = anonymousPatient;
                }
                else
                {
                    patientIDName = (patientID != null ? patientID.Trim() : "") 
                        + (patientName != null ? patientName.Trim() : "");
                }

                // participant id remains the same across all InstancesAction under one PatientType
                ArrayList suidList = (ArrayList)patientInfovsSUIDVector[patientIDName];

                // Null for a patient with no studies, in which case neither participant IDs nor
                // InstancesAction objects are written.
                string[] suidArray = CreateStringArrayFromVector(suidList);


                if (suidList != null && suidList.Count > 0 &&  suidArray != null)
                {
                    DataItemsFactoryUtil.SetIStringArray((IDataObjectWriteAccess)patientAuditDO, SCUAttributeID.PARTICIPANT_ID, suidArray);
                }

                // We are within the scope of the patient id, it is now interesting to see
                // what info we have collected for this patient.
                if ( suidArray != null )
                {
                    // the Patient id is extracted from the patient object HDO
                    string patientIDNameString = patientID.Trim() + patientName.Trim();

                    //This is to be changed to accomodate multiple instances action being returned for each patientType DO.
                    IDataObject[] instancesActionTypeDO = new IDataObject[suidArray.Length];
                    string auditClassString = "InstancesAction";
                    // Looked up by the trimmed ID-plus-name key, which for an anonymous patient
                    // equals the marker because its stored name is empty.
                    AuditRecordAccumulator currentARA = (AuditRecordAccumulator)patientIDNameVsPatientAuditRecords[patientIDNameString];

                    // The value in the key-value pairs within the studyUIDToStudyObjectMap is yet
                    // another hash. The key for this hash is the CUID. The value for this hash is another struct
                    // which has the following:
                    // 1. Number of instances for the related study
                    // 2. MPPS ationtance UID that relates to the study
                    Dictionary<string, HashSet<AuditRecordAccumulator.ATNASopInfo>> studyUIDToSOPClassInfoMap = currentARA.GetMap(patientIDNameString);
                    // Walks studies in first-seen order, so slot j of the output array belongs to
                    // the j-th participant ID; a slot stays null when its study is missing from
                    // the consolidated map.
                    for (int j = 0; j < suidArray.Length; j++)
                    {
                        string currentSUID = suidArray[j];
                        if ((studyUIDToSOPClassInfoMap != null) && studyUIDToSOPClassInfoMap.ContainsKey(currentSUID))
                        {
                            HashSet<AuditRecordAccumulator.ATNASopInfo> sopinfo = studyUIDToSOPClassInfoMap[currentSUID];

                            HashSet<string> mppsUIDSet = currentARA.GetMPPSUIDList(currentSUID);
                            HashSet<string> accUIDSet = currentARA.GetAccUIDList(currentSUID);
                            // everything needed is by now extracted, but has to be put
                            // into a format needed to be put into the study instances action
                            // object

                            // convert the HashSet<ATNASopInfo> type in the key-value pair to
                            // metaUUID and cuid.

                            // In addition to that the Patient / Participant UID vector has to be
                            // assigned. The reason being that the patientInfoVsSUIDVector references
                            // all suids pertaining to any given patient.
                            ArrayList instanceNumberVector = new ArrayList();

                            ArrayList sopUIDVector = new ArrayList();

                            ArrayList mppsUIDVector = null;

                            // The MPPS and accession lists stay null when the accumulator has none
                            // for this study, so ConstructInstancesActionObjectArray omits those
                            // attributes.
                            if ( mppsUIDSet != null && mppsUIDSet.Count != 0)
                            {
                                mppsUIDVector = new ArrayList();
                            }

                            ArrayList accUIDVector = null;

                            if (accUIDSet != null && accUIDSet.Count != 0)
                            {
                                accUIDVector = new ArrayList();
                            }


                            string accNumber= "";
                            char [] tempchar = new char[]{' '};
                            if (sopinfo != null)
                            {
                                AuditRecordAccumulator.ATNASopInfo atnaStruct = null;
                                HashSet<AuditRecordAccumulator.ATNASopInfo>.Enumerator sopinfoEnum = sopinfo.GetEnumerator();
                                while (sopinfoEnum.MoveNext())
                                {
                                    atnaStruct = sopinfoEnum.Current;
                                    sopUIDVector.Add(atnaStruct.CUID);
                                    // Left-aligns the count in a six-character field and then
                                    // trims the padding, so 12 becomes "12    " and then "12", and
                                    // longer numbers are not cut. Each count is added in the same
                                    // iteration as its CUID, which keeps the two lists aligned.
                                    accNumber = String.Format("{0,-6:}", atnaStruct.NumberOfInstance);
                                    accNumber = accNumber.TrimEnd(tempchar);
                                    instanceNumberVector.Add(accNumber);
                                }
                            }
                            
                            if (mppsUIDSet != null && mppsUIDSet.Count != 0)
                            {
                                HashSet<String>.Enumerator mppsUIDEnumerator = mppsUIDSet.GetEnumerator();
                                while (mppsUIDEnumerator.MoveNext())
                                {
                                    mppsUIDVector.Add(mppsUIDEnumerator.Current);
                                }
                            }
  
                            if (accUIDSet != null && accUIDSet.Count != 0)
                            {
                                HashSet<String>.Enumerator accUIDEnumerator = accUIDSet.GetEnumerator();
                                while (accUIDEnumerator.MoveNext())
                                {
                                    accUIDVector.Add(accUIDEnumerator.Current);
                                }
                            }

                            // Each study yields its own InstancesAction object carrying one study
                            // UID, parallel CUID and count arrays, and any MPPS and accession
                            // UIDs.
                            instancesActionTypeDO[j] = ConstructInstancesActionObjectArray(auditClassString, accUIDVector, currentSUID, sopUIDVector, instanceNumberVector, mppsUIDVector);

                        }
                    }

                    if (studyUIDToSOPClassInfoMap!=null)
                    {
                        if (instancesActionTypeDO!=null)
                        {
                            // Attached whenever the consolidated map exists, even if some slots in
                            // the array are null.
                            DataItemsFactoryUtil.SetIDataObjectArray((IDataObjectWriteAccess)patientAuditDO, SCUAttributeID.PATIENT_INSTANCES_ACTION, instancesActionTypeDO);
                        }
                    }
               }
            }
            return patientAuditDO;
        }

        /// <summary>
        /// Builds one summary object for a whole patient, used on the per-patient record path;
        /// every null argument is omitted, and the current objectAction is added when set.
        /// </summary>
        private IDataObject ConstructInstancesActionObject(String objectType, String accessionNumber,
            String[] suid, string[] cuid, String numberOfInstances, String[] mppsuid)
        {
            IDataObject returnedDataObject = AuditTrailUtil.CreateAuditDataObject(objectType);
            IDataObjectWriteAccess instanceActionDOWA = ((IDataObjectWriteAccess)(object)returnedDataObject);
            if (accessionNumber != null)
            {
                DataItemsFactoryUtil.SetIString(instanceActionDOWA, SCUAttributeID.AUDIT_ACCESSION_NUMBER, accessionNumber);
            }
            if (suid != null)
            {
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_SUID, suid);
            }
            if (cuid != null)
            {
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.CUID, cuid);
            }
            if (numberOfInstances != null)
            {
                // Here the instance count is a single string for all of the patient's studies,
                // unlike the per-study count arrays built in ConstructInstancesActionObjectArray.
                DataItemsFactoryUtil.SetIString(instanceActionDOWA, SCUAttributeID.INSTANCES_NUMBER, numberOfInstances);
            }
            if (mppsuid != null)
            {
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_MPPS_SUID, mppsuid);
            }

            if (objectAction != null)
            {
                DataItemsFactoryUtil.SetIString(instanceActionDOWA, SCUAttributeID.OBJECT_ACTION, objectAction);
            }

            return returnedDataObject;
        }

        //Constructing an ArrayList in this context is overkill.
        private IDataObject ConstructInstancesActionObjectArray(String objectType, ArrayList accessionNumber,
            String suid, ArrayList cuid, ArrayList numberOfInstances, ArrayList mppsuid)
        {
            // Per-study variant: the single study UID is wrapped in a one-element array, and CUIDs
            // and instance counts are written as parallel arrays. Its caller always passes
            // non-null cuid and count lists filled in lockstep, and objectAction is not written
            // here.
            IDataObject returnedDataObject = AuditTrailUtil.CreateAuditDataObject(objectType);
            IDataObjectWriteAccess instanceActionDOWA = ((IDataObjectWriteAccess)(object)returnedDataObject);
            ArrayList suidBucket = null;
            if (suid != null)
            {
                suidBucket = new ArrayList();
                suidBucket.Add(suid);
                string[] suidStringArray = null;
                suidStringArray = CreateStringArrayFromVector(suidBucket);
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_SUID, suidStringArray);
            }

            int cuidSize = cuid.Count;
            int numberOfInstancesSize = numberOfInstances.Count;

            // A count mismatch is only logged as fatal; the object is still built with both arrays
            // as they stand.
            if (numberOfInstancesSize != cuidSize)
            {
                Log.LogFatalError(LogEvent.auditTrailRecordGenerator, " Serious error!!!");
            }

            string[] cuidArray = CreateStringArrayFromVector(cuid);
            if (cuid != null)
            {
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.CUID, cuidArray);
            }

            string[] numberOfInstancesArray = CreateStringArrayFromVector(numberOfInstances);
            if (numberOfInstances != null)
            {
                DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_NUMBER_ARRAY, numberOfInstancesArray);
            }

            // MPPS and accession arrays are added only when their lists are non-empty.
            if ((mppsuid != null) && (mppsuid.Count != 0))
            {
                string[] mppsuidArray = CreateStringArrayFromVector(mppsuid);
                if (mppsuid != null)
                {
                    DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_MPPS_SUID, mppsuidArray);
                }
            }

            if ((accessionNumber != null) && (accessionNumber.Count != 0))
            {
                string[] accessionNumberArray = CreateStringArrayFromVector(accessionNumber);
                if (accessionNumber != null)
                {
                    DataItemsFactoryUtil.SetIStringArray(instanceActionDOWA, SCUAttributeID.INSTANCES_ACCESSION_NUMBER, accessionNumberArray);
                }
            }

            return returnedDataObject;
        }

        /// <summary/>
        public virtual IDataObject[] ConstructAuditTrailRecords()
        {
            // Call only after all extraction. Import and export types give a single-element array
            // or null; every other type gives one IHE record per accumulated patient.
            return ConstructPatientAccumulatorBasedObjects();
        }

        // This function handles both export and import types of audit objects
        private IDataObject[] ConstructImportOrExportObjects()
        {
            // Import and export share this builder and differ only in the attribute under which
            // the media object hangs from the IHE root; any other type throws FailException.
            uint dataPopulationID = 0;
            if (String.Compare(auditRecordType, "ExportObject", true) == 0)
            {
                dataPopulationID = SCUAttributeID.EXPORT_OBJECT;
            }
            else if (String.Compare(auditRecordType, "ImportObject", true) == 0)
            {
                dataPopulationID = SCUAttributeID.IMPORT_OBJECT;
            }
            else
            {
                throw new FailException("auditRecordType is neither export nor import");
            }
            IDataObject[] returnedDO = null;
            // Builds every PatientType object, consolidating each patient along the way.
            IDataObject[] patientTypeDO = ConstructPatientTypeDOArray();
            if (patientTypeDO != null && patientTypeDO.Length > 0)
            {
                IDataObject auditIHEDO = ConstructIHEDataObject();
                IDataObject mediaTypeDO = AuditTrailUtil.CreateAuditDataObject(auditRecordType);
                IDataObjectWriteAccess mtWriteAccessDO = (IDataObjectWriteAccess)mediaTypeDO;
                if (mediaID != null)
                {
                    DataItemsFactoryUtil.SetIString(mtWriteAccessDO, SCUAttributeID.MEDIA_ID, mediaID);
                }
                if (mediaType != null)
                {
                    DataItemsFactoryUtil.SetIString(mtWriteAccessDO, SCUAttributeID.MEDIA_TYPE, mediaType);
                }
                // The outcome indicator goes on the media object here, whereas per-patient records
                // put it on the IHE root.
                DataItemsFactoryUtil.SetIInt32(mtWriteAccessDO, SCUAttributeID.EVENT_OUTCOME_INDICATOR, EventOutcomeIndicator);

                IDataObjectWriteAccess ihedoWriteAccess = (IDataObjectWriteAccess)auditIHEDO;
                if (patientTypeDO != null)
                {
                    // All patients share one media object and therefore a single audit record.
                    DataItemsFactoryUtil.SetIDataObjectArray(mtWriteAccessDO, SCUAttributeID.PATIENT_TYPE, patientTypeDO);
                }
                if (mediaTypeDO != null)
                {
                    DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, dataPopulationID, mediaTypeDO);
                }
                returnedDO = new IDataObject[] { auditIHEDO };
            }
            else
            {
                // With no patient accumulated nothing is built, and null is returned rather than
                // an empty array.
                Log.LogWarning(LogEvent.auditTrailRecordGenerator, "Mandatory patient information not present, IHE audit object cannot be constructed - returning null.");
            }

            return returnedDO;
        }

        // This function handles Export/Import type of audit objects
        private IDataObject[] ConstructPatientTypeDOArray()
        {
            // Both vectors gain entries together in StorePatientIDandName; the output array itself
            // is sized by the accumulator table, not by these vectors.
            int patientIDsize = patientIDVector.Count;
            int patientNamesize = patientNameVector.Count;

            if (patientIDsize != patientNamesize)
            {
                throw new FailException("Number of patient IDs != Number of patient Names");
            }
            IDataObject[] patientTypeDTOs = new IDataObject[patientIDNameVsPatientAuditRecords.Count];
            int patienttypecount = 0;

            // Hashtable enumeration order is unspecified, so PatientType objects do not follow the
            // order in which patients were extracted.
            IEnumerator patientIdNameEnum = patientIDNameVsPatientAuditRecords.Values.GetEnumerator();
            while (patientIdNameEnum.MoveNext())
            {
                AuditRecordAccumulator aRA = (AuditRecordAccumulator)patientIdNameEnum.Current;
                {
                    string kString = aRA.PatientID.Trim() + aRA.PatientName.Trim();
                    // Must precede ConstructPatientDataObject, which reads the per-study map this
                    // stores.
                    ConsolidateData(aRA.PatientID, aRA.PatientName);

                    // This part is for the patienttype type of audit messages.
                    // get the strings for patientname, patientid, studyinstance uid
                    // and the strings for the NumberOfInstances and cuid to create the arrays from the vectors and convert the
                    // accumulated individual audit data objects in the patientTypeDTOs key-value containers 
                    // into an array of tyoe IDataObject

                    string patientNameString = null;
                    patientNameString = aRA.PatientName;
                    string patientIDString = null;
                    patientIDString = aRA.PatientID;

                    IDataObject patientTypeDO = null;
                    patientTypeDO = ConstructPatientDataObject(patientIDString, patientNameString);
                    patientTypeDTOs[patienttypecount] = patientTypeDO;
                    ++patienttypecount;
                }
            }
            return patientTypeDTOs;
        }

        /// <summary>
        /// Builds one IHE root per accumulated patient, each holding an event object named after
        /// the record type, with a patient-wide summary that nests a PatientType object; import and
        /// export types are handed to the shared single-record builder instead.
        /// </summary>
        private IDataObject[] ConstructPatientAccumulatorBasedObjects()
        {
            if ((String.Compare(auditRecordType, "ImportObject", true) == 0) || (String.Compare(auditRecordType, "ExportObject", true) == 0))
            {
                return ConstructImportOrExportObjects();
            }

            int patientCount = patientIDNameVsPatientAuditRecords.Count;
            IDataObject[] returnedDOS = new IDataObject[patientCount];
            int patienttypecount = 0;

            // One output slot per accumulator, filled in Hashtable enumeration order.
            IEnumerator patientIdNameEnum = patientIDNameVsPatientAuditRecords.Values.GetEnumerator();
            while (patientIdNameEnum.MoveNext())
            {
                AuditRecordAccumulator aRA = (AuditRecordAccumulator)patientIdNameEnum.Current;
                {
                    string patientIDString = null;
                    string patientNameString = aRA.PatientName;
                    string accessionNumberString = null;

                    patientIDString = aRA.PatientID;
                    string accNO = aRA.AccessionNumber;
                    if (accNO != null)
                    {
                        accessionNumberString = accNO;
                    }

                    // The flat CUID, MPPS and study UID lists become arrays; an empty or missing
                    // list yields null and that attribute is omitted.
                    ArrayList cuidVector = aRA.CUID;
                    string[] sopUIDStringArray = CreateStringArrayFromVector(cuidVector);

                    ArrayList mppsUIDVector = aRA.MPPSUID;
                    string[] mppsUIDStringArray = CreateStringArrayFromVector(mppsUIDVector);

                    ArrayList suidVector = aRA.SUID;
                    string[] suidStringArray = CreateStringArrayFromVector(suidVector);
                    // get the strings for patientname, patientid, studyinstance uid
                    // and the strings for the NumberOfInstances and cuid to create the arrays from the vectors and convert the
                    // accumulated individual audit data objects in the patientTypeDTOs key-value containers 
                    // into an array of tyoe IDataObject
                    int numberofinstances = aRA.NumberOfInstances;

                    // Runs before ConstructPatientDataObject below, which needs the per-study map
                    // this stores.
                    ConsolidateData(patientIDString, patientNameString);

                    IDataObject ihedo = ConstructIHEDataObject();

                    IDataObject patienttypedo = ConstructPatientDataObject(patientIDString, patientNameString);

                    // This part is for the InstancesAction audit message
                    //        The ConstructInstancesActionObject function constructs another audit object (other than PatientType)
                    //		  which contains arrays of the study instance UID, number of instances,
                    //        CUIDs and the MPPSuids. These arrays are constructed (or computed) 
                    //        from vectors of each of these attributes.
                    string auditClassString = null;
                    // Deletion records use the record type itself as the class of the summary
                    // object and hang it straight under the IHE root, with no InstancesAction
                    // layer.
                    bool isinstancesDeletedType = false;
                    bool isStudyDeletedType = false;

                    //In the case of the instancesdeleted audit as well as the studydeleted audit, the root tag of the entire audit
                    //is the instancesdeletedobject or the studydeletedobject respectively and it does not make sense to have the intermediate
                    //instancesactionobject.
                    if ((String.Compare(auditRecordType, "DicomInstancesDeletedObject", true) == 0))
                    {
                        isinstancesDeletedType = true;
                    }
                    else if ((String.Compare(auditRecordType, "StudyDeletedObject", true) == 0))
                    {
                        isStudyDeletedType = true;
                    }

                    if (isinstancesDeletedType || isStudyDeletedType)
                    {
                        auditClassString = auditRecordType;
                    }
                    else
                    {
                        auditClassString = "InstancesAction";
                    }
                    // The instance count written here is the accumulator's NumberOfInstances, one
                    // value for the whole patient, alongside the flat CUID, study UID and MPPS
                    // arrays.
                    IDataObject instanceActionDO = ConstructInstancesActionObject(auditClassString, accessionNumberString, suidStringArray, sopUIDStringArray, numberofinstances.ToString(), mppsUIDStringArray);
                    IDataObjectWriteAccess instanceActionDOWA = ((IDataObjectWriteAccess)(object)instanceActionDO);

                    // The PatientType object, with its own per-study InstancesAction objects, is
                    // nested inside the summary.
                    DataItemsFactoryUtil.SetIDataObjectArray(instanceActionDOWA, SCUAttributeID.PATIENT_TYPE,
                        new IDataObject[] { patienttypedo });

                    IDataObjectWriteAccess ihedoWriteAccess = (IDataObjectWriteAccess)ihedo;
                    
                    // When a user name is known, user info is attached to the summary for every
                    // record type.
                    if (userName != null)
                    {
                        IDataObjectWriteAccess userNameDOWA = (IDataObjectWriteAccess)AuditTrailUtil.CreateAuditDataObject("UserType");
                        DataItemsFactoryUtil.SetIString(userNameDOWA, SCUAttributeID.USER_NAME, userName);
                        DataItemsFactoryUtil.SetIDataObject((IDataObjectWriteAccess)(object)instanceActionDO, SCUAttributeID.USER_INFO, (IDataObject)userNameDOWA);
                    }
                    // Set for every record type, including ones that match none of the branches
                    // below; such a record carries only the process ID and this indicator.
                    DataItemsFactoryUtil.SetIInt32(ihedoWriteAccess, SCUAttributeID.EVENT_OUTCOME_INDICATOR, EventOutcomeIndicator);
                    if (isinstancesDeletedType)
                    {
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.DICOM_INSTANCES_DELETED_OBJECT, instanceActionDO);
                    }
                    else if (isStudyDeletedType)
                    {
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.STUDY_DELETED_OBJECT, instanceActionDO);
                    }


                    // Instances-used records hang the summary directly under the IHE root.
                    if (String.Compare(auditRecordType, "DicomInstancesUsedObject", true) == 0)
                    {
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.DICOM_INSTANCES_USED_OBJECT, instanceActionDO);
                        if (userName != null)
                        {
                            IDataObjectWriteAccess userNameDOWA = (IDataObjectWriteAccess)AuditTrailUtil.CreateAuditDataObject("UserType");
                            DataItemsFactoryUtil.SetIString(userNameDOWA, SCUAttributeID.USER_NAME, userName);
                            DataItemsFactoryUtil.SetIDataObject((IDataObjectWriteAccess)(object)instanceActionDO, SCUAttributeID.USER_INFO, (IDataObject)userNameDOWA);
                        }
                    }
                    else if (String.Compare(auditRecordType, "BeginStoringInstancesObject", true) == 0)
                    {
                        IDataObject intermediateDO = AuditTrailUtil.CreateAuditDataObject("BeginStoringInstancesObject");
                        // With IsAuditTypeBSD the wrapper receives the summary object, otherwise
                        // only the PatientType object; the remote node is added as destination
                        // network.
                        SetInstanceActionDescObjAndRNodeObjAsAttributes(intermediateDO, AuditTrailUtil.IsAuditTypeBSD ? instanceActionDO : patienttypedo);
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.BEGIN_STORING_INSTANCE_OBJECT, intermediateDO);
                    }

                    else if (String.Compare(auditRecordType, "InstancesSentObject", true) == 0)
                    {
                        IDataObject intermediateDO = AuditTrailUtil.CreateAuditDataObject("InstancesSentObject");
                        SetInstanceActionDescObjAndRNodeObjAsAttributes(intermediateDO, AuditTrailUtil.IsAuditTypeBSD ? instanceActionDO : patienttypedo);
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.INSTANCES_SENT_OBJECT, intermediateDO);
                    }

                    else if (String.Compare(auditRecordType, "InstancesStoredObject", true) == 0)
                    {
                        IDataObject intermediateDO = AuditTrailUtil.CreateAuditDataObject("InstancesStoredObject");
                        // Stored records receive the remote node as source network instead.
                        SetInstanceActionDescObjAndRNodeObjAsAttributes(intermediateDO, AuditTrailUtil.IsAuditTypeBSD ? instanceActionDO : patienttypedo);
                        DataItemsFactoryUtil.SetIDataObject(ihedoWriteAccess, SCUAttributeID.INSTANCES_STORED_OBJECT, intermediateDO);
                    }
                   
                    // Each patient's record fills the next slot, so every slot is filled once the
                    // loop has visited each accumulator.
                    returnedDOS[patienttypecount] = ihedo;
                    ++patienttypecount;
                }
            }

            return returnedDOS;
        }

        /// <summary>
        /// Attaches record content and the remote node to a storing, sent or stored wrapper; the
        /// content goes in either as a single instances action object or as a one-element
        /// PatientType array, matching the choice its caller made with the same IsAuditTypeBSD
        /// flag.
        /// </summary>
        private void SetInstanceActionDescObjAndRNodeObjAsAttributes(IDataObject inputDO, IDataObject recordTypeDO)
        {

            IDataObjectWriteAccess inputDTWA = (IDataObjectWriteAccess)inputDO;
            if (recordTypeDO != null)
            {
                if (AuditTrailUtil.IsAuditTypeBSD)
                {
                    DataItemsFactoryUtil.SetIDataObject(inputDTWA, SCUAttributeID.INSTANCES_ACTION, recordTypeDO);
                }
                else
                {
                    DataItemsFactoryUtil.SetIDataObjectArray(inputDTWA, SCUAttributeID.PATIENT_TYPE, new IDataObject[] { recordTypeDO });
                }
            }

            // Stays zero when the record type is none of the three wrapper types; the callers
            // reach here only for those three.
            uint attributeIDOfRNode = 0;
            if ((String.Compare(auditRecordType, "BeginStoringInstancesObject", true) == 0) || (String.Compare(auditRecordType, "InstancesSentObject", true) == 0))
            {
                attributeIDOfRNode = SCUAttributeID.DESTINATION_NETWORK;
            }
            else if (String.Compare(auditRecordType, "InstancesStoredObject", true) == 0)
            {
                attributeIDOfRNode = SCUAttributeID.SOURCE_NETWORK;
            }

            // When RNodeConfigParameters was never set, no network attribute is written.
            if (remoteNodeDO != null)
            {
                DataItemsFactoryUtil.SetIDataObject(inputDTWA, attributeIDOfRNode, remoteNodeDO);
            }
        }

        /// <summary>
        /// Null and empty lists both map to null, so callers test the result rather than its
        /// length; ArrayList.ToArray(typeof(string)) throws InvalidCastException if any element is
        /// not a string.
        /// </summary>
        private static string[] CreateStringArrayFromVector(ArrayList inputVector)
        {
            if (inputVector == null)
            {
                return null;
            }

            int sizeOfInputVector = inputVector.Count;
            if (sizeOfInputVector == 0)
            {
                return null;
            }
            string[] outputVector;
            outputVector = (string[])inputVector.ToArray(typeof(string));

            return outputVector;
        }

        /// <summary>
        /// Stream entry point for objects delivered one at a time, parent before child;
        /// parentSeqNum is the one-based position in pushHistory of the object's parent, or zero
        /// for none. Each non-null call appends exactly one entry, so the object just passed has
        /// sequence number pushHistory.Count afterwards.
        /// </summary>
        public virtual void ExtractAttributesFromObject(IDataObject dataObject, int parentSeqNum)
        {
            if (dataObject == null)
            {
                return;
            }

            // A Patient makes its accumulator current, and objects that follow are filed under it
            // until another patient arrives.
            if (dataObject.IsKindOfType("Patient"))
            {
                ExtractPatientAttributes(dataObject);
                pushHistory.Add(new StringSUIDAndParentSeqPair(null, parentSeqNum)); 
                return;
            }
            else if (dataObject.IsKindOfType("Study"))
            {
                // Only Study entries carry a UID, which is what the upward walk in
                // ExtractSOPClassUID and ExtractPPSAttributes stops on.
                string suid = ExtractStudyAttributes(dataObject);
                pushHistory.Add(new StringSUIDAndParentSeqPair(suid, parentSeqNum));
                return;
            }
            else if ( dataObject.IsKindOfType("Examination") )
            {
                // Examinations and series record nothing but still take a sequence number so their
                // children can link through them.
                pushHistory.Add(new StringSUIDAndParentSeqPair(null, parentSeqNum));
                return;
            }
            else if ( dataObject.IsKindOfType("Series") )
            {
                pushHistory.Add(new StringSUIDAndParentSeqPair(null, parentSeqNum));
                return;
            }
            else
            {
                // Frames are not counted as instances, yet they still take a pushHistory entry
                // below.
                if ( !dataObject.IsKindOfType("Frame") )
                {
                    ExtractSOPClassUID(dataObject, parentSeqNum);
                }
                if ( dataObject.IsKindOfType("Image") )
                {
                    // An Image is its own source for the MPPS value here, unlike
                    // ExtractAttributesInHierarchy started at an image, which reads it from the
                    // image's parent.
                    ExtractPPSAttributes(dataObject, parentSeqNum);

                }
                pushHistory.Add(new StringSUIDAndParentSeqPair(null, parentSeqNum));
                return;
            }
        }

        /// <summary>
        /// Handles one flat DICOM object holding patient, study, MPPS and SOP class attributes
        /// together. The patient step must come first because it sets the accumulator the later
        /// steps write into; each call adds one instance when both a SOP class UID and a study UID
        /// are found.
        /// </summary>
        public virtual void ExtractAttributesFromDICOMdataObject( IDataObject dataObject)
        {
            if ( dataObject == null)
            {
                return;
            }

            ExtractPatientAttributes( dataObject);
            ExtractStudyAttributes( dataObject);
            ExtractPPSAttributes( dataObject, 0);
            ExtractSOPClassUID( dataObject, 0);
        }
    }
}
