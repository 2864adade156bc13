/*
 * Works out, from repository configuration, negotiated DICOM associations and call parameters, how
 * objects are converted during a transfer between repositories, and answers questions about single
 * objects. The constructors set presentation-state support flags, the processed-image and to-DICOM
 * conversion flags, a processing task number and a map from SOP class to target transfer syntaxes.
 * Every constructor path ends in GetObjectTypeAndSOPClassUIDToConversions, which reads
 * transferSettings and so must run after that field is set. Lookups such as GetStringValue first
 * read the conversion entry for an object's type and SOP class UID, then fall back to the global
 * settings object. GetProcessingMode combines those lookups with the flags to pick a
 * PIIM2DICOMProcessingMode value.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Private.Interfaces.Dicom;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.InformationModels.Dicom;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// Transfer settings based on configuration
    /// </summary>
    public sealed class TransferSettings : ITransferSettings
    {

        #region Private Properties
        /// <summary>
        /// settings from config
        /// </summary>
        private static bool staticDecideD99D2000;
        /// <summary>
        /// The settings object behind the global fallback in GetAttribute and GetAttributeValue,
        /// and the source of conversion entries. It stays null for the mode-based constructor,
        /// which leaves the conversion table empty.
        /// </summary>
        private IDataObject transferSettings;
        /// <summary>
        /// Conversion entries keyed by object type joined to SOP class UID, or by object type alone
        /// when an entry has no SOP class UID. Rebuilt on every call to
        /// GetObjectTypeAndSOPClassUIDToConversions.
        /// </summary>
        private Hashtable objectTypeAndSOPClassUIDToConversions;
        private bool supportsStandardPresentationStates;
        private bool supportsSpecialisedPresentationStates;
        /// <summary>
        /// When true, SupportsPresentationStates reports false and GetProcessingMode returns
        /// convertToProcessedImage for every object before making any other check.
        /// </summary>
        private bool convertToProcessedImage;
        private bool convertToDICOM;
        /// <summary>
        /// Null unless the parameter object carried an object value at 805380107u. Init writes the
        /// accepted SOP classes into it.
        /// </summary>
        private IDataObject cookie;
        /// <summary>
        /// Stored only by the three-argument constructor; InspectAndInit works on its inParam
        /// argument directly.
        /// </summary>
        private IDataObject inParameter;
        /// <summary>
        /// The mode-based constructor sets this to the cast mode. InspectAndInit sets it to 0-3
        /// from whether source and target are DICOM repositories. The settings-object constructors
        /// leave it at 0.
        /// </summary>
        private int processingTask;
        private bool roidOrderSensitiveProcessing = false;
        private bool applyPreferredPS = false;
        private bool findPreferredPS = false;
        private bool sf2mfConversionRequired = false;
        /// <summary>
        /// Maps a SOP class UID to the transfer syntax arrays the target accepts for it. Only
        /// InspectAndInit builds it; otherwise it stays null and UIDChangeForLossyRequired returns
        /// false.
        /// </summary>
        private Dictionary<string, IList<string[]>> targetSOPWithTxs;
        /// <summary>
        /// Set only when InspectAndInit ends with the target treated as DICOM. GetProcessingMode
        /// reads it on the plain-DICOM path when converting to DICOM.
        /// </summary>
        private string[] targetAcceptedSOPs;

        #endregion

        static TransferSettings()
        {
            // Read once per process from root configuration, defaulting to false. When true,
            // GetAcceptedSOPs reads SOP classes from the connection's configuration data instead
            // of its accepted association.
            staticDecideD99D2000 = Wall.RootGetBoolean("staticDecideD99D2000", false);
        }

        #region Properties

        /// <summary>
        /// Check if API file obj is preferred for transfer.
        /// </summary>
        public bool SupportsPresentationStates
        {
            get
            {
                // Processed-image conversion overrides both support flags: with
                // convertToProcessedImage true the result is false even if the remote side
                // supports either kind of presentation state.
                return !convertToProcessedImage && (supportsStandardPresentationStates || supportsSpecialisedPresentationStates);
            }
        }

        /// <summary>
        /// Should we convert processed images to DICOM?
        /// </summary>
        public bool ConvertToDICOM
        {
            // True only when the mode constructor received toDICOM, or when InspectAndInit kept
            // the target as DICOM; the three-argument constructor always clears it.
            get { return convertToDICOM; }
        }

        /// <summary>
        /// Gets the DICOM processing task.
        /// </summary>
        /// <value>The processing task.</value>
        public int ProcessingTask
        {
            get
            {
                return processingTask;
            }
        }

        /// <summary>
        /// Cookie data from the configuration specified in the inParameter,
        /// attribute ReadId.
        /// </summary>
        /// <value>The external processor cookie.</value>
        public IDataObject ExternalProcessorCookie
        {
            get { return cookie; }
        }

        /// <summary>
        /// Flag indicates if roid order is important for sequencing
        /// Used by DIM
        /// </summary>
        public bool ROIDOrderSensitiveProcessing
        {
            // No constructor sets this flag; it holds only what callers assign.
            get { return this.roidOrderSensitiveProcessing; }
            set { this.roidOrderSensitiveProcessing = value; }
        }

        /// <summary>
        /// Flag indicates if the enabling of preferred PR is done.
        /// </summary>
        public bool ApplyPreferredPS
        {
            // InspectAndInit may set this from the parameter object or the settings; callers can
            // still overwrite it afterwards.
            get { return this.applyPreferredPS; }
            set { this.applyPreferredPS = value; }
        }

        /// <summary>
        /// Flag indicates if the finding of preferred pr index should be attempted
        /// </summary>
        public bool FindPreferredPS
        {
            get { return this.findPreferredPS; }
            set { this.findPreferredPS = value; }
        }

        /// <summary>
        /// Flag indicates whether the SF2MF / MF2SF conversion is required or not
        /// </summary>
        public bool SF2MFConversionRequired
        {
            // No constructor sets this flag; it holds only what callers assign.
            get { return this.sf2mfConversionRequired; }
            set { this.sf2mfConversionRequired = value; }
        }


        #endregion

        /// <summary>
        /// Initializes an instance of TransferSettings.
        /// </summary>
        /// <param name="settings">Setting object</param>
        public TransferSettings(IDataObject settings)
            : this(settings, false, null)
        {
        }

        /// <summary>
        /// Initializes an instance of TransferSettings
        /// This constructor is used by dicom processors.
        /// </summary>
        /// <param name="mode">Dicom processing mode</param>
        /// <param name="toDICOM">Convert to DICOM flag</param>
        public TransferSettings(PIIM2DICOMProcessingMode mode, bool toDICOM)
        {
            // The enum value is stored as the processing task, so ProcessingTask returns the mode
            // the caller passed.
            convertToDICOM = toDICOM;
            processingTask = (int)mode;

            // Only these four modes turn on both presentation-state flags. For any other mode both
            // stay false, so SupportsPresentationStates is false.
            if (mode == PIIM2DICOMProcessingMode.dicomTo99ExtendedSpecial
               || mode == PIIM2DICOMProcessingMode.dicomTo2000Standard
               || mode == PIIM2DICOMProcessingMode.dicomTo2000Extended
               || mode == PIIM2DICOMProcessingMode.dicomTo2000ExtendedSpecial)
            {
                convertToProcessedImage = false;
                supportsSpecialisedPresentationStates = true;
                supportsStandardPresentationStates = true;
            }
            // No settings object is set on this path. The table therefore stays empty, and every
            // per-type or global lookup yields null.
            GetObjectTypeAndSOPClassUIDToConversions();
        }

        #region external init

        /// <summary>
        /// Initializes an instance of TransferSettings.
        /// Used in external classes to extract info from remote modalites.
        /// </summary>
        /// <param name="settings">Setting object</param>
        /// <param name="doConvertToProcessedImage">Convert to processed image flag</param>
        /// <param name="inParam">inParameter</param>
        public TransferSettings(IDataObject settings, bool doConvertToProcessedImage, IDataObject inParam)
        {
            this.transferSettings = settings;
            supportsStandardPresentationStates = false;
            supportsSpecialisedPresentationStates = false;
            // Presentation-state support is forced off on this path; only the processed-image flag
            // comes from the caller.
            convertToProcessedImage = doConvertToProcessedImage;
            convertToDICOM = false;
            this.inParameter = inParam;
            // The cookie is the object-valued attribute of the parameter object; a value that is
            // not an IDataObject becomes null through the as cast.
            cookie = DAIUtil.GetAttributeValue(this.inParameter, 805380107u) as IDataObject;
            // Must follow the assignment of transferSettings, because the table is built from that
            // object.
            GetObjectTypeAndSOPClassUIDToConversions();
        }

        /// <summary>
        /// Used by getImages.
        /// </summary>
        /// <param name="sourceConfig"></param>
        /// <param name="targetConfig"></param>
        /// <param name="sourceConnection"></param>
        /// <param name="targetConnection"></param>
        /// <param name="inParam"></param>
        public TransferSettings(IDataObject sourceConfig, IDataObject targetConfig,
          IDataRepositoryConnection sourceConnection, IDataRepositoryConnection targetConnection, IDataObject inParam)
        {
            // A connection that cannot report an accepted association is replaced by null. This
            // keeps the casts passed to InspectAndInit from throwing, and GetAcceptedSOPs then
            // falls back to configuration data.
            if (!(sourceConnection is IGetAcceptedAssociation))
            {
                sourceConnection = null;
            }
            if (!(targetConnection is IGetAcceptedAssociation))
            {
                targetConnection = null;
            }
            InspectAndInit(sourceConfig, targetConfig, (IGetAcceptedAssociation)sourceConnection, (IGetAcceptedAssociation)targetConnection, inParam);
        }

        /// <summary>
        /// Used by deleteImages, putImages. GetSupportedSOPClasses.
        /// </summary>
        /// <param name="sourceConfig"></param>
        /// <param name="targetConfig"></param>
        /// <param name="sourceConnection"></param>
        /// <param name="targetConnection"></param>
        /// <param name="inParam"></param>
        public TransferSettings(IDataObject sourceConfig, IDataObject targetConfig,
            IDataSourceConnection sourceConnection, IDataSinkConnection targetConnection, IDataObject inParam)
        {
            // Same filtering as the repository-connection constructor; the two differ only in the
            // connection interfaces they accept.
            if (!(sourceConnection is IGetAcceptedAssociation))
            {
                sourceConnection = null;
            }
            if (!(targetConnection is IGetAcceptedAssociation))
            {
                targetConnection = null;
            }
            InspectAndInit(sourceConfig, targetConfig, (IGetAcceptedAssociation)sourceConnection, (IGetAcceptedAssociation)targetConnection, inParam);
        }

        /// <summary>
        /// Shared body of the two connection-based constructors. It classifies source and target,
        /// settles which side's accepted SOP classes describe the transfer, and merges one
        /// source-side setting. It then reads the preferred-presentation-state flags, builds the
        /// target SOP-to-transfer-syntax map and finally calls Init.
        /// </summary>
        private void InspectAndInit(IDataObject sourceConfig, IDataObject targetConfig,
            
            IGetAcceptedAssociation sourceConnection, IGetAcceptedAssociation targetConnection, IDataObject inParam)
        {
            bool doConvertTargetToProcessedImage = TransferSettingsUtil.IsProcessedImageRepository(targetConfig);
            bool isAcrNemaSource = sourceConfig.IsKindOfType("ACRNemaMODRepository");
            bool targetToDicom = TransferSettingsUtil.IsDICOMRepository(targetConfig);
            bool sourceToDicom = TransferSettingsUtil.IsDICOMRepository(sourceConfig);

            // processingTask encodes the pair (source is DICOM, target is DICOM): both gives 0,
            // source only 1, target only 2, neither 3. It is fixed here, before the both-DICOM
            // branch below rewrites the two flags, so that case keeps 0.
            if (sourceToDicom && targetToDicom)
            {
                processingTask = 0;
            }
            else if (sourceToDicom && !targetToDicom)
            {
                processingTask = 1;
            }
            else if (!sourceToDicom && targetToDicom)
            {
                processingTask = 2;
            }
            else
            {
                processingTask = 3;
            }
            // The target's settings object, fetched with type 805376120u.
            // GetTransferSettingsObject throws FailException when the configured value is not an
            // IDataObject. This local hides the field until Init stores it.
            IDataObject transferSettings = GetTransferSettingsObject(targetConfig, 805376120u);

            string[] sopClassesAccepted = null;
            if (targetToDicom)
            {
                // When both sides are DICOM, one side is demoted to non-DICOM. If the target
                // accepts the standard presentation-state class and the source accepts the
                // specialised one, the source is demoted. If the target accepts it but the source
                // does not, the target is demoted. If the target does not accept it, the source is
                // demoted.
                if (sourceToDicom)
                {
                    Log.LogInfo(LogEvent.unknown, "targetIsDICOM=" + targetToDicom + " and sourceIsDICOM=" + sourceToDicom + " not really supported.");
                    sopClassesAccepted = GetAcceptedSOPs(targetConnection, targetConfig);
                    if (SupportsStandardPresentationStates(sopClassesAccepted, false))
                    {
                        sopClassesAccepted = GetAcceptedSOPs(sourceConnection, sourceConfig);
                        if (SupportsSpecializedPresentationStates(sopClassesAccepted, false))
                        {
                            sourceToDicom = false;
                        }
                        else
                        {
                            targetToDicom = false;
                        }
                    }
                    else
                    {
                        sourceToDicom = false;
                    }
                    Log.LogInfo(LogEvent.unknown, "Transfer modified into: targetIsDICOM=" + targetToDicom + " and sourceIsDICOM=" + sourceToDicom);
                }
            }

            // The accepted SOP classes come from whichever side is still DICOM, target first. If
            // neither side is DICOM the list stays null, and Init's support checks then return
            // true unless the source is ACR-NEMA.
            if (targetToDicom)
            {
                sopClassesAccepted = GetAcceptedSOPs(targetConnection, targetConfig);
                // With a DICOM target the ACR-NEMA flag is cleared, so the source kind no longer
                // affects Init's support checks.
                isAcrNemaSource = false;
                this.targetAcceptedSOPs = sopClassesAccepted;
            }
            else if (sourceToDicom)
            {
                sopClassesAccepted = GetAcceptedSOPs(sourceConnection, sourceConfig);
            }
            // We get the info regarding GeneratePresentationStateOnImport value from source
            IDataObject sourceTransferSettings = GetTransferSettingsObject(sourceConfig, 805376121u);
            // When the source settings (type 805376121u) hold attribute 805376237u, that one
            // attribute is moved into the target settings; no other source setting is carried
            // over.
            if (null != sourceTransferSettings)
            {
                bool hasGeneratePSOnImport = sourceTransferSettings.HasAttribute(805376237u);
                if (hasGeneratePSOnImport)
                {
                    try
                    {
                        if (null == transferSettings)
                        {
                            // An empty object is created when the target had no settings, so the
                            // attribute has a place to go. That object then becomes the global
                            // settings object passed to Init.
                            transferSettings = DataItemsFactoryUtil.CreateIDataObject(null);
                            transferSettings.Init(null);
                        }
                        DAIUpdateUtil.MoveDataAttribute(805376237u, sourceTransferSettings, transferSettings);
                    }
                    catch (FailException e)
                    {
                        // A failed move is logged as a warning, and setup continues without the
                        // attribute.
                        Log.LogWarning(LogEvent.unknown, "Could not set GeneratePresentationStateOnImport from the RetrieveSettings of Source.", e);
                    }
                }
            }

            // The parameter value takes precedence; the settings value at 805376530u is read only
            // when the parameter has none. A case-insensitive "TRUE" sets applyPreferredPS; any
            // other value, including null, leaves it false.
            string findPreferredPRString = DAIUtil.GetStringValue(inParam, 805377214u);
            if (null == findPreferredPRString && null != transferSettings && transferSettings.HasAttribute(805376530u))
            {
                findPreferredPRString = DAIUtil.GetStringValue(transferSettings, 805376530u);
            }

            if (null != findPreferredPRString && findPreferredPRString.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
            {
                this.applyPreferredPS = true;
            }
            // The parameter value at 805377215u sets findPreferredPS when it equals "TRUE"
            // ignoring case; this flag has no settings fallback.
            string generatePreferredPRString = DAIUtil.GetStringValue(inParam, 805377215u);
            if (null != generatePreferredPRString && generatePreferredPRString.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
            {
                this.findPreferredPS = true;
            }

            // Created with ordinal keys before BuildTargetSopToTxsMap runs. That method fills it
            // for network targets, leaves it empty for database targets and replaces it for other
            // targets.
            this.targetSOPWithTxs = new Dictionary<string, IList<string[]>>(StringComparer.Ordinal);
            BuildTargetSopToTxsMap(targetConfig, targetConnection);

            // Init receives the settings object, possibly created above, and the adjusted
            // targetToDicom as its convert-to-DICOM flag; it does not change processingTask.
            Init(transferSettings, sopClassesAccepted, doConvertTargetToProcessedImage,
                 targetToDicom, isAcrNemaSource, inParam);

        }

        #endregion

        /// <summary>
        /// Initializes an instance of TransferSettings based on dicom configuration
        /// </summary>
        /// <param name="settings">Setting object (getSettings of the PIM)</param>
        /// <param name="theSupportedSOPClasses">The supported SOP classes [AcceptedAssociation] (remote support)</param>
        /// <param name="mustConvertToProcessedImage">Convert to processed image flag</param>
        /// <param name="mustConvertToDICOM">Convert to dicom flag</param>
        /// <param name="isAcrNema">Is ACR NEMA repository</param>
        /// <param name="inParam">inParameter</param>
        private void Init(IDataObject settings, string[] theSupportedSOPClasses, bool mustConvertToProcessedImage,
           bool mustConvertToDICOM,
           bool isAcrNema, IDataObject inParam)
        {
            this.transferSettings = settings;
            // Both support flags are computed from the same list. A null list counts as support
            // unless isAcrNema is set.
            supportsStandardPresentationStates = SupportsStandardPresentationStates(theSupportedSOPClasses, isAcrNema);

            // The cookie is read from the parameter object again, so a cookie from an earlier
            // constructor step is replaced.
            cookie = DAIUtil.GetAttributeValue(inParam, 805380107u) as IDataObject;
            // The accepted SOP classes are written at 1073832960u into the parameter object and,
            // when present, into the cookie, so both objects carry the same list this instance
            // used.
            if (null != inParam)
            {
                ((IDataObjectWriteAccess)inParam).SetString(1073832960u, PMSValueRep.StringArray, -1,
                    theSupportedSOPClasses);
            }
            if (null != cookie)
            {
                ((IDataObjectWriteAccess)cookie).SetString(1073832960u, PMSValueRep.StringArray, -1,
                   theSupportedSOPClasses);
                Log.LogInfo(LogEvent.unknown, "Associated SOPs set in External Cookie data");
            }

            supportsSpecialisedPresentationStates = SupportsSpecializedPresentationStates(theSupportedSOPClasses, isAcrNema);
            convertToProcessedImage = mustConvertToProcessedImage;
            convertToDICOM = mustConvertToDICOM;
            // Rebuilds the conversion table from the settings object stored at the start of this
            // method.
            GetObjectTypeAndSOPClassUIDToConversions();
        }

        /// <summary>
        /// Fills targetSOPWithTxs from the target. Database repositories add nothing, network
        /// repositories use the negotiated transactions, and any other kind uses configured SOP and
        /// transfer-syntax pairs.
        /// </summary>
        private void BuildTargetSopToTxsMap(IDataObject targetConfig, IGetAcceptedAssociation targetConnection)
        {
            if (targetConfig.IsKindOfType("DBRepository"))
            {
                return;
            }

            if (targetConfig.IsKindOfType("DICOMNetworkRepository"))
            {
                // Walks the accepted association's transactions (list at 805376185u). Each
                // transfer syntax array (805376032u) is grouped under the first SOP class UID of
                // its transaction (805376034u), and transactions missing either array are skipped.
                // Example: two transactions for SOP X with syntaxes [a] and [b, c] give X -> [[a],
                // [b, c]].
                IDataObject accepted = targetConnection.AcceptedAssociation;
                IDataAttributeValue acceptedTransactions = DAIUtil.GetAttributeValue(accepted, 805376185u);
                for (int index = 0, count = acceptedTransactions.NrOfElements; index < count; index++)
                {
                    IDataObject transaction = ((IDataObjectArray)acceptedTransactions)[index];
                    string[] sopUids = DAIUtil.GetStringArrayValue(transaction, 805376034u);
                    string[] tsUids = DAIUtil.GetStringArrayValue(transaction, 805376032u);
                    if (null != sopUids && null != tsUids)
                    {
                        if (!targetSOPWithTxs.ContainsKey(sopUids[0]))
                        {
                            IList<string[]> tsUidsTmp = new List<string[]>(2);
                            tsUidsTmp.Add(tsUids);
                            targetSOPWithTxs[sopUids[0]] = tsUidsTmp;
                        }
                        else
                        {
                            targetSOPWithTxs[sopUids[0]].Add(tsUids);
                        }
                    }
                }
                return;
            }

            string[][] sopUIDDir = null;
            string[][] tsUIDDir = null;
            // Other repository kinds take their pairs from configuration through
            // ConfigUtil.SopTxExtract, with the all-SOP and default SCP transfer-syntax lists
            // passed as defaults. The resulting map replaces the ordinal dictionary the caller
            // created.
            ConfigUtil.SopTxExtract(targetConfig, 805376186u, 805376014u, 805376136u, out sopUIDDir, out tsUIDDir,
                DICOMSOPConstants.dicomAllACPSOPs, DICOMUIDConstants.DefaultSCPTransferSyntaxes, false);
            targetSOPWithTxs = ConfigUtil.BuildSopToTxsMap(sopUIDDir, tsUIDDir);
        }

        #region private methods

        /// <summary>
        /// Returns the settings object stored in the configuration under settingsType, or null when
        /// nothing is configured. A value that is not an object is rejected with a FailException
        /// that has error code 4 and shows the value in its message.
        /// </summary>
        private static IDataObject GetTransferSettingsObject(IDataObject configurationData, uint settingsType)
        {
            IDataAttributeValue value = ConfigUtil.GetConfigAttributeValue(configurationData, settingsType, false);
            if (null != value && !(value is IDataObject))
            {
                StringBuilder message = new StringBuilder();
                message.Append("Store/Retrieve settings retrieved from configuration ")
                    .Append("data not instance of IDataObject [").Append(value).Append("]");

                value = null;
                FailException failure = new FailException(message.ToString());
                failure.ErrorCode = 4;
                throw failure;
            }
            return (IDataObject)value;
        }

        /// <summary>
        /// Gets the SOP classes a side accepts. It tries the connection first: its configuration
        /// data when staticDecideD99D2000 is set, otherwise its accepted association. It then tries
        /// the pairs in configurationData, and finally DICOMSOPConstants.dicomAllACPSOPs. A null
        /// connection goes straight to configuration, and only FailException from the connection is
        /// swallowed.
        /// </summary>
        private static string[] GetAcceptedSOPs(
            IGetAcceptedAssociation connection, IDataObject configurationData)
        {
            string[] sopClasses = null;
            if (null != connection)
            {
                try
                {
                    if (staticDecideD99D2000)
                    {
                        // This branch casts the connection to IConfiguration, so with the flag on,
                        // a connection that does not implement it raises an uncaught cast
                        // exception.
                        IDataObject requestingData = ((IConfiguration)connection).ConfigurationData;
                        sopClasses = ConfigUtil.AllSopsInPairs(requestingData, 805769227u, 805769218u);
                    }
                    else
                    {
                        IDataObject acceptedAssociationObject = connection.AcceptedAssociation;
                        sopClasses = ConfigUtil.AllSopsInPairs(acceptedAssociationObject, 805376185u, 805376034u);
                    }
                }
                catch (FailException)
                { // Not all connections actually supports this. So in fall back to a lower source of information
                }
            }
            if (null == sopClasses)
            {
                sopClasses = ConfigUtil.AllSopsInPairs(configurationData, 805376186u, 805376014u);
                if (null == sopClasses)
                {
                    sopClasses = DICOMSOPConstants.dicomAllACPSOPs; // We cannot fail here because of real-world backward compatibility
                }
            }
            return sopClasses;
        }

        /// <summary>
        /// Moves one level up a hierarchical object. A missing parent is raised as a
        /// SystemException that names the object's type.
        /// </summary>
        private static IDataObject GetParent(IHierarchicalDataObject dataObject)
        {
            IDataObject parent = dataObject.Parent;
            if (null == parent)
            {
                throw new SystemException(dataObject.Type + " has no parent.");
            }
            return parent;
        }

        #endregion
        
        #region ITransferSettings Members

        /// <summary>
        /// Indicates if the processed images must be converted (source or destination: Vega, TomTec, DICOM).
        /// </summary>
        /// <returns>true, if conversions are necessary; false otherwise</returns>
        public bool MustProcessImages()
        {
            // Either conversion direction is enough for the answer to be true.
            return ConvertToDICOM || GetConvertToProcessedImage();
        }


        /// <summary>
        /// Get the convert to processed image flag.
        /// </summary>
        public bool GetConvertToProcessedImage()
        {
            return convertToProcessedImage;
        }


        /// <summary>
        /// Indicates if the settings contain a config for the given image type (+ sopClassUID).
        /// </summary>
        /// <param name="objectType">Image type</param>
        /// <param name="sopClassUID">SOP class UID</param>
        /// <returns>true, if the object type is known; false otherwise</returns>
        public bool ContainsObjectType(string objectType, string sopClassUID)
        {
            // Uses the same two-step key lookup as the per-type settings, so an entry with only a
            // type matches any SOP class UID.
            IDataObject objectElement = GetObjectConversion(objectType, sopClassUID);
            return null != objectElement;
        }


        /// <summary>
        /// Indicates if dicomised images need to be converted to processed images.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public bool GetConvertToProcessedImage(IDataObject dataObject)
        {
            // Delegates to GetProcessingMode, so it can throw the same FailException for an image
            // size that needs resampling. Only the four listed modes count as producing processed
            // images.
            switch (GetProcessingMode(dataObject))
            {
                case (int)PIIM2DICOMProcessingMode.convertToProcessedImage:
                case (int)PIIM2DICOMProcessingMode.dicomToSC:
                case (int)PIIM2DICOMProcessingMode.pIimToSC:
                case (int)PIIM2DICOMProcessingMode.dicomToProcessedPixelData:
                    return true;
                default:
                    return false;

            }
        }


        /// <summary>
        /// True if the source do not need to render images.
        /// </summary>
        public bool GetExternalProcessedImage(IDataObject dataObject)
        {
            // Only the presence of a string at 805376082u, per type or global, matters; its
            // content is not examined.
            string sopClassUID = GetSOPClassUID(dataObject);
            string retrieveSettings = GetStringValue(GetType(dataObject), sopClassUID, 805376082u);
            return null != retrieveSettings;
        }


        /// <summary>
        ///  Gets the image processing mode.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns>The processing mode</returns>
        public int GetProcessingMode(IDataObject dataObject)
        {
            // Processed-image conversion returns at once and skips everything below, including the
            // image-size check.
            if (convertToProcessedImage)
            {
                return (int)PIIM2DICOMProcessingMode.convertToProcessedImage;
            }

            // Frames and spectroscopy frames resolve to their parent and voxels to their
            // grandparent, so settings are looked up for the containing object. The check of
            // attribute 536973312u further down also reads that object.
            if (dataObject.IsKindOfType("Frame")
                || dataObject.IsKindOfType("SpectroscopyFrame"))
            {
                dataObject = GetParent(dataObject as IHierarchicalDataObject);
            }
            else if (dataObject.IsKindOfType("Voxel"))
            {
                dataObject = GetParent(GetParent(dataObject as IHierarchicalDataObject) as IHierarchicalDataObject);
            }

            string objectType = GetType(dataObject);
            string sopClassUID = GetSOPClassUID(dataObject);

            // Tag 805376080u selects plain DICOM handling. Without it, the size is checked:
            // GetTransferredImageSize returns true only when the image would need resampling to a
            // listed size, and that throws. Example: sizes [512, 1024] and a 300x300 image would
            // need 512, so the call throws; 512x512 passes.
            bool doReceivePlainDICOM = GetBooleanValue(objectType, sopClassUID, 805376080u);
            if (!doReceivePlainDICOM)
            {
                int imageSize = 0;
                bool gotImageSize = GetTransferredImageSize(objectType, dataObject, out imageSize);
                if (gotImageSize)
                {
                    throw new FailException("CFG_SUPPORTED_IMAGE_SIZES does not allow imagesize of " + dataObject);
                }
            }


            // With plain DICOM and no conversion to DICOM the mode is pIimToSC. When converting,
            // the mode is dicomToSC unless DICOMSOPConstants.IsSCMultiframeSopClass holds for the
            // SOP class and the target accepted it; in that case the decision continues below.
            if (doReceivePlainDICOM)
            {
                if (convertToDICOM)
                {
                    if (!DICOMSOPConstants.IsSCMultiframeSopClass(sopClassUID) ||
                         !this.targetAcceptedSOPs.Contains(sopClassUID)) 
                    {
                    return (int)PIIM2DICOMProcessingMode.dicomToSC;
                }
                }
                else
                {
                    return (int)PIIM2DICOMProcessingMode.pIimToSC;
                }
            }

            // Tag 805376016u holds the attribute-filtering text, which is compared
            // case-sensitively below.
            string attributeFiltering = GetStringValue(objectType, sopClassUID, 805376016u);
            // Without conversion to DICOM, specialised support wins first. Standard support comes
            // next: toDicom2000Standard when filtering is exactly "DICOM", otherwise
            // toDicom2000Extended. Then attribute 536973312u on the object selects
            // toDicom99ExtendedSpecial, and anything else gives toDicom99Standard.
            if (!convertToDICOM)
            {
                if (supportsSpecialisedPresentationStates)
                {
                    return (int)PIIM2DICOMProcessingMode.toDicom2000Special;
                }
                if (supportsStandardPresentationStates)
                {
                    if (null != attributeFiltering && attributeFiltering.Equals("DICOM"))
                    {
                        return (int)PIIM2DICOMProcessingMode.toDicom2000Standard;
                    }
                    return (int)PIIM2DICOMProcessingMode.toDicom2000Extended;
                }
                if (dataObject.HasAttribute(536973312u))
                {
                    return (int)PIIM2DICOMProcessingMode.toDicom99ExtendedSpecial;
                }
                return (int)PIIM2DICOMProcessingMode.toDicom99Standard;
            }
            // Converting to DICOM follows the same support order with the dicomTo modes. Without
            // either kind of support, a true value at 805377266u selects dicomToProcessedPixelData
            // before the filtering text is considered.
            if (supportsSpecialisedPresentationStates)
            {
                return (int)PIIM2DICOMProcessingMode.dicomTo2000ExtendedSpecial;
            }
            if (supportsStandardPresentationStates)
            {
                if (null != attributeFiltering && attributeFiltering.Equals("DICOM"))
                {
                    return (int)PIIM2DICOMProcessingMode.dicomTo2000Standard;
                }
                return (int)PIIM2DICOMProcessingMode.dicomTo2000Extended;
            }
            bool doReceiveRaw = GetBooleanValue(objectType, sopClassUID, 805377266u);
            if (doReceiveRaw)
            {
                return (int)PIIM2DICOMProcessingMode.dicomToProcessedPixelData;
            }
            // Filtering that is null, "FOREIGN", "PMG", "PMS" or unknown gives
            // dicomTo99ExtendedSpecial, and an unknown value is also logged. Only "DICOM" gives
            // dicomTo99Standard.
            if (attributeFiltering == null)
            {
                return (int)PIIM2DICOMProcessingMode.dicomTo99ExtendedSpecial;
            }
            else if (attributeFiltering.Equals("FOREIGN")
                || attributeFiltering.Equals("PMG")
                || attributeFiltering.Equals("PMS"))
            {
                return (int)PIIM2DICOMProcessingMode.dicomTo99ExtendedSpecial;
            }
            else if (attributeFiltering.Equals("DICOM"))
            {
                return (int)PIIM2DICOMProcessingMode.dicomTo99Standard;
            }
            else
            {
                Log.LogWarning(LogEvent.unknown, "Unknown value of AttributeFiltering: " + attributeFiltering);
                return (int)PIIM2DICOMProcessingMode.dicomTo99ExtendedSpecial;
            }
        }


        /// <summary>
        /// Gets attribute matching the objectType (image type) and the object sopClassUID (image SOP class uid).
        /// If no match, get the attribute setting for all the objects.
        /// </summary>
        /// <param name="objectType">Image type</param>
        /// <param name="sopClassUID">SOP class UID</param>
        /// <param name="tag">Tag of the attribute</param>
        /// <returns>The attribute from the settings (matching or global attribute)</returns>
        public IDataAttribute GetAttribute(string objectType, string sopClassUID, uint tag)
        {
            // A null objectType, a missing conversion entry, or an entry without the tag all fall
            // through to the global settings object. Read failures come back as null rather than
            // as exceptions.
            IDataAttribute attribute = null;
            if (null != objectType)
            {
                IDataObject objectElement = GetObjectConversion(objectType, sopClassUID);
                if (null != objectElement)
                {
                    attribute = GetDataAttribute(objectElement, tag);
                }
            }
            if (null == attribute)
            {
                attribute = GetDataAttribute(transferSettings, tag);
            }
            return attribute;
        }


        /// <summary>
        /// Gets attribute value matching the image type and the image sopClassUID.
        /// If no match, get the attribute value for all the images.
        /// </summary>
        /// <param name="objectType">Image type</param>
        /// <param name="sopClassUID">SOP class UID</param>
        /// <param name="tag">Tag of the attribute</param>
        /// <returns>The attribute value from the settings (matching or global attribute)</returns>
        public IDataAttributeValue GetAttributeValue(string objectType, string sopClassUID, uint tag)
        {
            // Same two-level fallback as GetAttribute, but for the value. The result is null when
            // neither level has the tag or when no settings object is set.
            IDataAttributeValue attribute = null;
            if (null != objectType)
            {
                IDataObject objectElement = GetObjectConversion(objectType, sopClassUID);
                if (null != objectElement)
                {
                    attribute = GetDataAttributeValue(objectElement, tag);
                }
            }
            if (null == attribute)
            {
                attribute = GetDataAttributeValue(transferSettings, tag);
            }
            return attribute;
        }


        /// <summary>
        /// Gets image setting value matching the image type and the image sopClassUID.
        /// If no match, get the global setting value for all the images.
        /// </summary>
        /// <param name="objectType">Image type</param>
        /// <param name="sopClassUID">SOP class UID</param>
        /// <param name="tag">Tag of the attribute</param>
        /// <returns>The attribute value from the settings (matching or global attribute)</returns>
        public string GetStringValue(string objectType, string sopClassUID, uint tag)
        {
            string stringValue = null;
            IDataAttributeValue value = GetAttributeValue(objectType, sopClassUID, tag);
            if (null != value)
            {
                // The value is cast to IString, so a non-string attribute at the tag throws
                // InvalidCastException instead of returning null.
                stringValue = ((IString)value).Value;
            }
            return stringValue;
        }


        /// <summary>
        /// Gets image setting value matching the image type and the image sopClassUID.
        /// If no match, get the global setting value for all the images.
        /// </summary>
        /// <param name="objectType">Image type</param>
        /// <param name="sopClassUID">SOP class UID</param>
        /// <param name="tag">Tag of the attribute</param>
        /// <returns>True, if the setting value for this image type contains 'true'</returns>
        public bool GetBooleanValue(string objectType, string sopClassUID, uint tag)
        {
            string value = GetStringValue(objectType, sopClassUID, tag);
            if (null == value)
            {
                return false;
            }
            // Compares the whole text ignoring case: "true" or "True" give true, "yes" or "1" give
            // false, and a missing value gives false.
            return value.ToUpper().Equals("TRUE");
        }


        /// <summary>
        /// Indicates if the local image config supports a it as an config for a given object type.
        /// </summary>
        private IDataObject GetObjectConversion(string objectType , string objectSOPClassUID)
        {
            // Keys are plain concatenations, built the same way
            // GetObjectTypeAndSOPClassUIDToConversions stores them. Example: type "Image" with UID
            // "1.2.3" tries "Image1.2.3" first, then "Image". A null SOP class UID goes straight
            // to the type-only key, and a null type yields null.
            IDataObject element = null;
            if (objectType != null)
            {
                if (objectSOPClassUID != null)
                {
                    element = (IDataObject)objectTypeAndSOPClassUIDToConversions[objectType + objectSOPClassUID];
                }
                if (element == null)
                {
                    element = (IDataObject)objectTypeAndSOPClassUIDToConversions[objectType];
                }
            }
            return element;
        }


        /// <summary>
        /// This method calculates which image size to use in the DICOM presentation.
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="image">The image to resize</param>
        /// <param name="targetImageSize">The target image size</param>
        /// <returns>True if the target size exist, false otherwise</returns>
        public bool GetTransferredImageSize(string objectType, IDataObject image, out int targetImageSize)
        {
            // Returns false with size 0 when no supported-size list (805376009u) is configured per
            // type or globally. Otherwise GetRowsAndColumns supplies both the answer and the size.
            targetImageSize = 0;
            string sopClassUID = GetSOPClassUID(image);
            IDataAttributeValue supportedImageSizes = GetAttributeValue(objectType, sopClassUID, 805376009u);
            if( null == supportedImageSizes )
                return false;
            
            return GetRowsAndColumns(supportedImageSizes, image, out targetImageSize);
        }

        /// <summary>
        /// Returns true only when a resize target was computed. It returns false for an empty size
        /// list, for missing rows or columns, and for a square image whose side is in the list.
        /// </summary>
        private static bool GetRowsAndColumns(IDataAttributeValue supportedImageSizes, IDataObject image, out int targetImageSize)
        {
            targetImageSize = 0;
            int nrSupportedImageSizes = supportedImageSizes.NrOfElements;
            if (nrSupportedImageSizes == 0)
            {
                return false;
            }
            IDataAttributeValue rowsValue = null;
            IDataAttributeValue columnsValue = null;
            bool doNothing = true;
            // The decision sits in the finally block, so it also runs after a FailException while
            // reading rows and columns; that case leaves the values null and counts as missing.
            try
            {
                rowsValue = DAIUtil.GetAttributeValue(image, 2621456u);
                columnsValue = DAIUtil.GetAttributeValue(image, 2621457u);
            }
            catch (FailException) { }
            finally
            {
                if ((null == rowsValue) || (null == columnsValue))
                {
                    doNothing = false;
                }
                else
                {
                    int rows = ((IUInt16)rowsValue).Value;
                    int columns = ((IUInt16)columnsValue).Value;
                    // A non-square image is judged by its larger side.
                    if (rows != columns)
                    {
                        rows = Math.Max(columns, rows);
                    }
                    IInt32Array supportedImageSizesAsArray = (IInt32Array)supportedImageSizes;
                    bool exactSizeMatch = false;
                    int next = int.MaxValue;
                    int max = 0;

                    // Records whether the side is listed, the smallest listed size above it (next)
                    // and the largest listed size (max). The loop stops at an exact match, and max
                    // already includes the matching size by then.
                    for (int index = 0; (index < nrSupportedImageSizes) && (exactSizeMatch == false); index++)
                    {
                        int size = supportedImageSizesAsArray[index];
                        if (rows == size)
                        {
                            // Exact match found. No transform needed
                            exactSizeMatch = true;
                        }
                        else
                            if (size > rows && size < next)
                        {
                            // Exact match not yet known. Looking for next size larger but narrowest fit
                            next = size;
                        }
                        if (size > max)
                        {
                            max = size;
                        }
                    }
                    // Worked values with sizes [256, 512, 1024]: 512x512 is an exact square match
                    // and returns false. 300x400 uses 400, finds next 512 and returns true with
                    // 512. 512x400 matches 512 but is not square, so it returns true with 512.
                    // 2048x2048 exceeds max and returns true with 1024.
                    if (exactSizeMatch && columns == rows)
                    {
                        // keep the image size as it is (no need for UpSAmpling or DownSampling)
                        doNothing = false;
                    }
                    else
                    {
                        if (rows > max)
                        {
                            rows = max;
                        }
                        else if (!exactSizeMatch)
                        {
                            rows = next;
                        }
                        targetImageSize = rows;
                    }
                }
            }
            return doNothing;
        }

        /// <summary>
        /// Tolerates null: a null object, or a FailException from DAIUtil, yields null. This lets
        /// the per-type and global lookups chain without error handling.
        /// </summary>
        private static IDataAttributeValue GetDataAttributeValue(IDataObject dataObject, uint tag)
        {
            IDataAttributeValue dataAttribute = null;
            if (null == dataObject)
            {
                return null;
            }
            try
            {
                dataAttribute = DAIUtil.GetAttributeValue(dataObject, tag);
            }
            catch (FailException)
            {
                dataAttribute = null;
            }
            return dataAttribute;
        }

        /// <summary>
        /// Same null and FailException handling as GetDataAttributeValue, but for the attribute
        /// rather than its value.
        /// </summary>
        private static IDataAttribute GetDataAttribute(IDataObject dataObject, uint tag)
        {
            IDataAttribute dataAttribute = null;
            if (null == dataObject)
            {
                return null;
            }
            try
            {
                dataAttribute = DAIUtil.GetAttribute(dataObject, tag);
            }
            catch (FailException)
            {
                dataAttribute = null;
            }
            return dataAttribute;
        }

        /// <summary>
        /// Returns the dataattribute value at tag as a array of dataobjects 
        /// OR
        /// null if there is no attribute or no attributevalue at the tag position.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static IDataObject[] getDataObjectArray(IDataObject dataObject, uint tag)
        {
            IDataAttributeValue dataAttributeValues = GetDataAttributeValue(dataObject, tag);
            if (null == dataAttributeValues)
            {
                return null;
            }
            // Zero elements give null as well, so callers need only a null check and never see an
            // empty array.
            IDataObject[] dataObjects = null;
            int nrAttributeValues = dataAttributeValues.NrOfElements;
            if (nrAttributeValues > 0)
            {
                IDataObjectArray dataAttributeValuesAsArray = (IDataObjectArray)dataAttributeValues;
                dataObjects = new IDataObject[nrAttributeValues];
                dataObjects = dataAttributeValuesAsArray.GetElementsRange(0, nrAttributeValues - 1);
            }
            return dataObjects;
        }


        /// <summary>
        /// Rebuilds the table from the conversion list at 805376122u. Each entry is keyed by its
        /// type (805376053u) plus SOP class UID (805376072u), or by type alone when it has no UID.
        /// A later entry with the same key replaces an earlier one, and entries without a type are
        /// logged and skipped.
        /// </summary>
        private void GetObjectTypeAndSOPClassUIDToConversions()
        {
            // A new table is created before the null checks, so a missing settings object or list
            // leaves an empty table rather than earlier entries.
            objectTypeAndSOPClassUIDToConversions = new CachedHashtable();
            if (null == transferSettings)
            {
                return;
            }
            IDataObject[] conversions = getDataObjectArray(transferSettings, 805376122u);
            if (conversions == null)
            {
                return;
            }
            int length = conversions.Length;
            for (int i = 0; i < length; i++)
            {
                IDataObject objectConversion = conversions[i];
                string objectType = DAIUtil.GetStringValue(objectConversion, 805376053u);
                if (null != objectType)
                {
                    string sopClassUID = DAIUtil.GetStringValue(objectConversion, 805376072u);
                    if (null != sopClassUID)
                    {
                        objectTypeAndSOPClassUIDToConversions[objectType + sopClassUID] =
                            objectConversion;
                    }
                    else
                    {
                        objectTypeAndSOPClassUIDToConversions[objectType] = objectConversion;
                    }
                }
                else
                {
                    Log.LogWarning(LogEvent.missingConfig, "Illegal object coversion object (object type is null). Conversion settings will be ignored.");
                }
            }
        }

        /// <summary>
        /// With a list, support needs an exact, case-sensitive match of the one UID checked below;
        /// isAcrNema matters only when the list is null.
        /// </summary>
        private static bool SupportsStandardPresentationStates(string[] acceptedSOPsValue, bool isAcrNema)
        {
            if (acceptedSOPsValue == null)
            {
                return !isAcrNema; // configuration not done for ACR NEMA. No lets just say Yes.
            }
            int length = acceptedSOPsValue.Length;
            for (int i = 0; i < length; i++)
            {
                if (acceptedSOPsValue[i].Equals("1.2.840.10008.5.1.4.1.1.11.1"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as SupportsStandardPresentationStates with a different UID. Init runs both
        /// checks on one list, so a side can report either kind, both or neither.
        /// </summary>
        private static bool SupportsSpecializedPresentationStates(string[] acceptedSOPsValue, bool isAcrNema)
        {
            if (acceptedSOPsValue == null)
            {
                return !isAcrNema; // configuration not done for ACR NEMA. No lets just say Yes.
            }
            int length = acceptedSOPsValue.Length;
            for (int i = 0; i < length; i++)
            {
                if (acceptedSOPsValue[i].Equals("1.3.46.670589.2.2.1.1"))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Frames, spectroscopy frames and volume definitions resolve to their parent and voxels to
        /// their grandparent before DICOMTags.SOP_CLASS_UID is read, so every part of one object
        /// shares its settings. Null input gives null.
        /// </summary>
        private static string GetSOPClassUID(IDataObject dataObject)
        {
            if (null == dataObject)
            {
                return null;
            }
            if (dataObject.IsKindOfType("Frame") || dataObject.IsKindOfType("SpectroscopyFrame")
                || dataObject.IsKindOfType("VolumeDefinition"))
            {
                dataObject = GetParent(dataObject as IHierarchicalDataObject);
            }
            else if (dataObject.IsKindOfType("Voxel"))
            {
                dataObject = GetParent(GetParent(dataObject as IHierarchicalDataObject) as IHierarchicalDataObject);
            }
            return DAIUtil.GetStringValue(dataObject, DICOMTags.SOP_CLASS_UID);
        }

        /// <summary>
        /// Uses the same parent resolution as GetSOPClassUID and returns the resolved object's
        /// Type, which forms the first part of the conversion table key.
        /// </summary>
        private static string GetType(IDataObject dataObject)
        {
            if (null == dataObject)
            {
                return null;
            }
            if (dataObject.IsKindOfType("Frame") || dataObject.IsKindOfType("SpectroscopyFrame")
                || dataObject.IsKindOfType("VolumeDefinition"))
            {
                dataObject = GetParent(dataObject as IHierarchicalDataObject);
            }
            else if (dataObject.IsKindOfType("Voxel"))
            {
                dataObject = GetParent(GetParent(dataObject as IHierarchicalDataObject) as IHierarchicalDataObject);
            }
            return dataObject.Type;
        }

        /// <summary>
        /// Maps a mode number to a log label. The dicomTo... modes get labels beginning "toDicom",
        /// and the toDicom... modes get labels beginning "fromDicom". Any unlisted number gives
        /// "Undefined mode:" followed by the number; for example, dicomToSC gives "toDicomSC".
        /// </summary>
        public static string GetModeString(int mode)
        {
            string name;
            switch (mode)
            {
                case (int)PIIM2DICOMProcessingMode.dicomTo99Standard:
                    name = "toDicom99Standard";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomTo99ExtendedSpecial:
                    name = "toDicom99StandardExtended";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomTo2000Standard:
                    name = "toDicom2000Standard";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomTo2000Extended:
                    name = "toDicom2000Extended";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomTo2000ExtendedSpecial:
                    name = "toDicom2000ExtendedSpecial";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomToSC:
                    name = "toDicomSC";
                    break;
                case (int)PIIM2DICOMProcessingMode.toDicom99Standard:
                    name = "fromDicom99Standard";
                    break;
                case (int)PIIM2DICOMProcessingMode.toDicom99ExtendedSpecial:
                    name = "fromDicom99StandardExtended";
                    break;
                case (int)PIIM2DICOMProcessingMode.toDicom2000Standard:
                    name = "fromDicom2000Standard";
                    break;
                case (int)PIIM2DICOMProcessingMode.toDicom2000Extended:
                    name = "fromDicom2000Extended";
                    break;
                case (int)PIIM2DICOMProcessingMode.toDicom2000Special:
                    name = "fromDicom2000ExtendedSpecial";
                    break;
                case (int)PIIM2DICOMProcessingMode.pIimToSC:
                    name = "toPiimSC";
                    break;
                case (int)PIIM2DICOMProcessingMode.convertToProcessedImage:
                    name = "toProcessedImage";
                    break;
                case (int)PIIM2DICOMProcessingMode.dicomToProcessedPixelData:
                    name = "toProcessedPixelData";
                    break;
                default:
                    name = "Undefined mode:" + mode;
                    break;
            }
            return name;
        }

        /// <summary>
        /// Checks if any of the configuration under ImageConversion/Settings have a attribute corresponding
        /// to the tag that is supplied.
        /// </summary>
        /// <param name="tag">Attribute tag to be checked</param>
        /// <returns></returns>
        public bool IsConverterConfigured(uint tag)
        {
            // Scans the raw conversion list rather than the lookup table, so it also sees entries
            // without a type and entries replaced by a later duplicate key. It stops at the first
            // entry with a value at the tag, and a missing list or settings object gives false.
            bool isConfigured = false;
            IDataObject[] dataObjects = getDataObjectArray(transferSettings, 805376122u);
            if (null != dataObjects)
            {
                for (int index = 0, objectCount = dataObjects.Length; index < objectCount; index++)
                {
                    IDataObject dataObject = dataObjects[index];
                    IDataAttributeValue value = null;
                    value = GetDataAttributeValue(dataObject, tag);
                    if (null != value)
                    {
                        isConfigured = true;
                        break;
                    }
                }
            }
            return isConfigured;
        }

        
        #endregion        
        /// <summary>
        /// Indicates if the target accepts a lossy JPEG transfer syntax for the given SOP class,
        /// which requires a UID change.
        /// </summary>
        /// <param name="sopUID">SOP class UID</param>
        /// <returns></returns>
        public bool UIDChangeForLossyRequired(string sopUID)
        {
            bool uidChange = false;

            // False when the map was never built, the UID is null or empty, or the target lists no
            // transfer syntaxes for that class. Otherwise it is true as soon as any of the
            // target's arrays for the class contains one of the three UIDs checked. Example: [[x],
            // [y, "1.2.840.10008.1.2.4.51"]] gives true on the second array.
            if (null != this.targetSOPWithTxs && !string.IsNullOrEmpty(sopUID))
            {
                IList<string[]> tsUidSet = null;
                if (this.targetSOPWithTxs.TryGetValue(sopUID, out tsUidSet) 
                    && null != tsUidSet && tsUidSet.Count > 0)
                {
                    foreach (string[] tsUids in tsUidSet)
                    {
                        // Each array is tested on its own, and uidChange is overwritten for every
                        // array; the break keeps a true result from being reset by later arrays.
                        uidChange = tsUids.Contains("1.2.840.10008.1.2.4.50")
                          || tsUids.Contains("1.2.840.10008.1.2.4.51")
                          || tsUids.Contains("1.2.840.10008.1.2.4.91");
                        if (uidChange)
                        {
                            break;
                        };
                    }
                }
            }
            return uidChange;
        }
    }
}
