#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using System.Windows.Forms;
using Zentevik.EvvaVex.Public.Utilities;
#endregion

#region Code
namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit
{
	/// <summary>
	/// This is a class used to handle the accumulation of information sent in the job hasTable for ATNA support and writing audit loggingrecords.
	/// </summary>
	public class AuditRecordAccumulator
	{
        /// <summary>
        /// Class containing storage for grouping number of instances against SOP class UIDs.
        /// </summary>
        public class ATNASopInfo
        {
            /// <summary>
            /// SOP class UID.
            /// </summary>
            public string CUID;
            /// <summary>
            /// Number of instances per SOP class UID.
            /// </summary>
            public int NumberOfInstance;
        }

		#region Members

		/// <summary>
		/// PatientID.
		/// </summary>
		private string patientID;

		/// <summary>
		/// Patient Name.
		/// </summary>
		private string patientName;

		/// <summary>
		/// Study Instance UID list.
		/// </summary>
		private ArrayList studyInstanceUIDList;

		/// <summary>
		/// Accession Number.
		/// </summary>
		private string accessionNumber;

		/// <summary>
		/// MPPS UID list.
		/// </summary>
		private ArrayList mppsUIDList;

        /// <summary>
        /// SOP class UID list.
        /// </summary>
        private ArrayList sopClassUIDList;

        #region ATNA AuditLogging for IOSAcquisition

        // *********** start of storage area for ATNA info ***************
        /// <summary>
        /// HashMap containing number of instances per SOP Class UID.
        /// </summary>
        private HashSet<ATNASopInfo> ATNAInfo;

		/// <summary>
        /// HashSet containing info about SOP classes and number of instances to a study.
		/// </summary>
		private Dictionary<string, HashSet<ATNASopInfo>> studyUIDToSOPClassInfo;

        
        /// <summary>
        /// HashSet containing MPPS UID per SOP class UID.
        /// </summary>
        private Dictionary<string, HashSet<string>> studyUIDToMPPSMap;

        /// <summary>
        /// HashSet containing Accession Number per SOP class UID.
        /// </summary>
        private Dictionary<string, HashSet<string>> studyUIDToAccMap;

        /// <summary>
        /// Number of Instances.
        /// </summary>
        private int numberOfInstances;

        /// <summary>
        /// Dictionary containing SOP class UID and number of instances.
        /// SUID To a Map of CUID -> <CUID,number>
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> suidToMapOfCuidAndNum;

        /// <summary>
        /// Hashtable containing patient ID and study UID to SOP Class UID.
        /// </summary>
        private static Hashtable mapStore = new Hashtable();


		#endregion // end of storage area

		#endregion

		#region Constructors

		/// <summary>
		/// This is a constructor to initialize the various containers for accumulating AuditRecord information.
		/// </summary>
		/// <param name="typeOfAuditRecord">Type of Audit Record.</param>
		public AuditRecordAccumulator(string typeOfAuditRecord)
		{
			//containers for the various Study Information, that is the SOP class and number of instances
			studyInstanceUIDList = new ArrayList();
			mppsUIDList = new ArrayList();
			sopClassUIDList = new ArrayList();

			// A hashmap for the HashMap<UID,List<SopInfo>>
			studyUIDToSOPClassInfo = new Dictionary<string,HashSet<ATNASopInfo>>();
			// ATNAInfo is not created here. CreateNewSOPInfoMap must run before
			// PopulateSOPInfoStruct or ResetTheSOPInfoMap, or those calls dereference a null set.
			studyUIDToMPPSMap = new Dictionary<string,HashSet<string>>();
			studyUIDToAccMap = new Dictionary<string,HashSet<string>>();
			suidToMapOfCuidAndNum = new Dictionary<string,Dictionary<string,int>>();
		}

		#endregion Constructor
		/// <summary>
		/// This method retrieves Patient ID.
		/// </summary>
		/// <value>This is a PatientID value.</value>
		public virtual string PatientID
		{
			get
			{
				return this.patientID;
			}
			set
			{
				this.patientID = value;
			}
		}

		/// <summary>
		/// This method retrieves Patient Name.
		/// </summary>
		/// <value>This is a Patient Name value.</value>
		public virtual string PatientName
		{
			get
			{
				return this.patientName;
			}
			set
			{
				this.patientName = value;
			}
		}

        /// <summary>
        /// This method adds the Study Instance UID to the Study Instance UID list.
        /// </summary>
        /// <param name="suid">This is a Study Instance UID.</param>
        public virtual void AddSUID(string suid)
        {
            Dictionary<string, int> cuidToNumOfInst = null;
            // Registers an empty count map for a new study, so GetCUIDMap returns an empty
            // dictionary rather than null for any study added here. Counts already held for a
            // known study are kept.
            if (!this.suidToMapOfCuidAndNum.TryGetValue(suid, out cuidToNumOfInst))
            {
                cuidToNumOfInst = new Dictionary<string,int>();

                this.suidToMapOfCuidAndNum[suid] = cuidToNumOfInst;
            }

            // ArrayList.Contains is a linear scan. The list keeps first-seen order without
            // duplicates.
            if (!this.studyInstanceUIDList.Contains(suid))
            {
                this.studyInstanceUIDList.Add(suid);
            }
        }
        
		/// <summary>
		/// This method retrieves Study Instance UID.
		/// </summary>
		/// <value> This is the Study Instance UID value list.</value>
		public virtual ArrayList SUID
		{
			get
			{
				return this.studyInstanceUIDList;
			}
		}

		/// <summary>
		/// This method adds the MPPS UID to the MPPS UID list.
		/// </summary>
		/// <param name="mppsuid">MPPS UID.</param>
		public virtual void AddMPPSUID(string mppsuid)
		{
			// Duplicates are skipped, so the list holds each MPPS UID once in first-seen order.
			if (!this.mppsUIDList.Contains(mppsuid))
			{
				this.mppsUIDList.Add(mppsuid);
			}
		}

		/// <summary>
		/// This method returns the map from Study Instance UID to SOP class info.
		/// </summary>
		/// <returns>The Study Instance UID to SOP class info map.</returns>
		public Dictionary<String, HashSet<ATNASopInfo>> GetStudyUIDToSOPClassInfoHash()
		{
			return this.studyUIDToSOPClassInfo;
		}

		/// <summary>
		/// This method returns the stored SOP class info map for the given patient.
		/// </summary>
		/// <returns>The stored map, or null if none is stored.</returns>
		public Dictionary<String, HashSet<ATNASopInfo>> GetMap(string patientIDName)
		{
            Dictionary<string, HashSet<ATNASopInfo>> suidToATNAMap = null;
			// mapStore is static, so entries are shared by every accumulator in the process and
			// live until ClearMapStore. Returns null when the patient key is absent.
			if( mapStore.ContainsKey( patientIDName ) )
			{
				suidToATNAMap = (Dictionary<string, HashSet<ATNASopInfo>>) mapStore[ patientIDName ];
			}
			return suidToATNAMap;
		}

		/// <summary>
		/// This method stores the StudyUIDToSOPClassInfo in the store with the PatientID...hack
		/// </summary>
		public void StoreMap(string patientIDName, string suid)
		{
			// The first call for a patient stores this instance's own dictionary by reference, so
			// later changes to studyUIDToSOPClassInfo show through the store. Later calls only
			// replace the entry for suid, which is set to null if this instance holds nothing for
			// that study.
			if(!AuditRecordAccumulator.mapStore.ContainsKey(patientIDName))
			{
				AuditRecordAccumulator.mapStore.Add(patientIDName, GetStudyUIDToSOPClassInfoHash() );
			}
			else
			{
                Dictionary<string, HashSet<ATNASopInfo>>  storeATNAInformation = GetMap( patientIDName );
				if(storeATNAInformation != null)
				{
					storeATNAInformation[suid] = GetATNAInfoMaps(suid);
				}
			}
		}

		/// <summary>
		/// This method clears the store of StudyUIDToSOPClassInfo maps.
		/// </summary>
		public void ClearMapStore()
		{
			// Empties the shared static store for all instances, not just this one.
			mapStore.Clear();
		}
		/// <summary>
		/// This method populates the SOP Info struct and puts into a list.
		/// </summary>
		/// <param name="CUID">CUID.</param>
		/// <param name="number">Number of Instances.</param>
		/// <param name="suid">Study Instance UID.</param>
		public void PopulateSOPInfoStruct(string CUID, int number, string suid)
		{
			ATNASopInfo sopInfo = new ATNASopInfo();
			sopInfo.CUID = CUID;
			sopInfo.NumberOfInstance = number;
			// Needs ATNAInfo to exist, see CreateNewSOPInfoMap.
			AddSOPInfo(sopInfo, suid);
		}

		/// <summary>
		/// This method implements creation a new MAP.
		/// </summary>
		public void CreateNewSOPInfoMap()
		{
			// Replaces the reference instead of clearing, so sets already stored under a study UID
			// keep their contents. Call this before each new group of SOP info.
			this.ATNAInfo = new HashSet<ATNASopInfo>();
		}

		/// <summary>
		/// This method creates the store for SOP class info with Study UID as the key and SopInfo as the value.
		/// </summary>
		/// <param name="sopInfo">SOP Info.</param>
		/// <param name="suid">Study Instance UID.</param>
		private void AddSOPInfo(ATNASopInfo sopInfo, string suid)
		{
			//is the studyUID in the storage area of studyUIDToSOPClassInfo
            HashSet<ATNASopInfo> value = null;
            // Both branches point suid at the one current ATNAInfo set. Every study added between
            // two CreateNewSOPInfoMap calls therefore shares that set, and each add shows under
            // all of them. ATNASopInfo has no Equals override, so two entries with the same CUID
            // are still separate members.
            if (this.studyUIDToSOPClassInfo.TryGetValue(suid, out value))
            {
                this.ATNAInfo.Add(sopInfo);
                this.studyUIDToSOPClassInfo[suid] = this.ATNAInfo;
            }
            else
            {
                this.ATNAInfo.Add(sopInfo);
                this.studyUIDToSOPClassInfo[suid] = this.ATNAInfo;
            }
		}

		/// <summary>
		/// This method resets the SOP Info map.
		/// </summary>
		public void ResetTheSOPInfoMap()
		{
			// Clears in place. studyUIDToSOPClassInfo and possibly mapStore hold the same
			// reference, so their entries empty too.
			this.ATNAInfo.Clear();
		}
		/// <summary>
		/// This method gets the Map of SOP Class Info.
		/// </summary>
		/// <param name="suid">Study Instance UID value.</param>
		/// <returns>Returns SOP Class Info from Hashtable.</returns>
		public HashSet<ATNASopInfo> GetATNAInfoMaps(string suid)
		{
            HashSet<ATNASopInfo> dataInTheMap = null;
            // Returns null when the study has no SOP info.
            studyUIDToSOPClassInfo.TryGetValue(suid, out dataInTheMap);
			return dataInTheMap;
		}

		/// <summary>
		/// This property retrieves MPPS UID.
		/// </summary>
		/// <value>This is the MPPS UID list.</value>
		public virtual ArrayList MPPSUID
		{
			get
			{
				return this.mppsUIDList;
			}
		}

		/// <summary>
		/// This method adds the CUID to the CUID list.
		/// </summary>
		/// <param name="cuid">CUID.</param>
		public virtual void AddCUID(string cuid)
		{
			if (!this.sopClassUIDList.Contains(cuid))
			{
				this.sopClassUIDList.Add(cuid);
			}
		}

		/// <summary>
		/// This method retrieves CUID.
		/// </summary>
		/// <value>This is the CUID list.</value>
		public virtual ArrayList CUID
		{
			get
			{
				return this.sopClassUIDList;
			}
		}

		/// <summary>
		/// This method retrieves Accession Number.
		/// </summary>
		/// <value>This is the Accession Number value.</value>
		public virtual string AccessionNumber
		{
			get
			{
				return this.accessionNumber;
			}
			set
			{
				this.accessionNumber = value;
			}
		}

		/// <summary>
		/// This method gets Number of Instances.
		/// </summary>
		/// <value>This is the Number of Instances value.</value>
		public virtual int NumberOfInstances
		{
			get
			{
				return this.numberOfInstances;
			}
			set
			{
				this.numberOfInstances = value;
			}
		}

		/// <summary>
		/// This method increments the count of Number of Instances.
		/// </summary>
		public virtual void IncrementNumberOfInstances()
		{
			this.numberOfInstances++;
		}

		/// <summary>
		/// This method enables the addition of SOP uid to a number of instances hash list.
		/// </summary>
		/// <param name="cuid">SOP Class UID.</param>
        /// <param name="suid">Study Instance UID.</param>
        public void AddSOPUIDToNumberofInstnaces(string cuid, string suid)
        {
            Dictionary<string, int> cuidToNumOfInst = null;

            // Per study and SOP class counter. Three calls with the same cuid and suid leave the
            // count at 3.
            if (this.suidToMapOfCuidAndNum.TryGetValue(suid, out cuidToNumOfInst))
            {
                int value = 0;
                if( cuidToNumOfInst.TryGetValue(cuid, out value) )
                {
                    value++;
                    // The int is a copy, so it must be written back to the dictionary.
                    cuidToNumOfInst[cuid] = value;
                }
                else
                {
                    cuidToNumOfInst[cuid] = 1;
                }
            }
            else
            {
                cuidToNumOfInst = new Dictionary<string,int>();

                cuidToNumOfInst[cuid] = 1;

                this.suidToMapOfCuidAndNum[suid] = cuidToNumOfInst;
            }
        }

		//get the map from suid to a map with cuid as a key to number of instances as a value
		public Dictionary<string, int> GetCUIDMap(string suid)
		{
            Dictionary<string, int> cuidToNumOfInst = null;
            suidToMapOfCuidAndNum.TryGetValue(suid, out cuidToNumOfInst);
			return cuidToNumOfInst;
		}

		public void AddMPPSUIDToMap(string suid, string mppsUID)
		{
			// A null or empty suid is ignored. mppsUID is not checked, and repeats collapse in the
			// set.
			if( !string.IsNullOrEmpty(suid) )
			{
                HashSet<string> mppsUIDList = null;
				
                if( this.studyUIDToMPPSMap.TryGetValue( suid, out mppsUIDList ) )
				{
					mppsUIDList.Add(mppsUID);
				}
				else
				{
                    mppsUIDList = new HashSet<string>();
					mppsUIDList.Add(mppsUID);
					this.studyUIDToMPPSMap[suid] = mppsUIDList;
				}
			}
		}

		public HashSet<string> GetMPPSUIDList(string suid)
		{
			if(!string.IsNullOrEmpty(suid))
			{
                HashSet<string> mppsUidList = null;
                // A miss stores a new empty set, so anything the caller adds to the returned set
                // is seen by later reads.
                if (!this.studyUIDToMPPSMap.TryGetValue(suid, out mppsUidList))
                {
                    mppsUidList = new HashSet<string>();
                    this.studyUIDToMPPSMap[suid] = mppsUidList;
                }
				return mppsUidList;
			}
			// Only a null or empty suid yields null.
			return null;
		}

		public void AddAccUIDToMap(string suid, string accUID)
		{
			// A null or empty suid is ignored, and repeated accession values collapse in the set.
			if( !string.IsNullOrEmpty(suid) )
			{
				HashSet<string> AccUIDList = null;
				
                if( this.studyUIDToAccMap.TryGetValue( suid, out AccUIDList ) )
				{
					AccUIDList.Add(accUID);
				}
				else
				{
                    AccUIDList = new HashSet<string>();
					AccUIDList.Add(accUID);
					this.studyUIDToAccMap[suid] = AccUIDList;
				}
			}
		}

		public HashSet<string> GetAccUIDList(string suid)
		{
			if(!string.IsNullOrEmpty(suid))
			{
                HashSet<string> accUidList = null;
                // A miss stores a new empty set, so later reads return the same instance.
                if (!this.studyUIDToAccMap.TryGetValue(suid, out accUidList))
                {
                    accUidList = new HashSet<string>();
                    this.studyUIDToAccMap[suid] = accUidList;
                }
				return accUidList;
			}
			return null;
		}
	}
}
#endregion
