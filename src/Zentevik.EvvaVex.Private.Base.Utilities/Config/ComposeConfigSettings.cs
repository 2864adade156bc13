/*
 * Composes one network-repository configuration object from a local and a remote configuration
 * object and returns it. The public SCU and SCP entry points store their default SOP list in a
 * field and call a shared private composer. The composer replaces the `settings` field with a new
 * object and fills it in a fixed order: remote attributes, a nested item of local attributes,
 * connection values, SOP and transfer-syntax pairs, transfer settings for both exchange
 * directions, then the autoimport domain. Where both sides hold a value, plain copies take the
 * remote one, enumerated strings take whichever comes first in a ranked list, and integer minimums
 * take the smaller non-zero value. `Init` must supply a dictionary first, and concurrent composes
 * on one instance share the `defaultSOPs` and `settings` fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;

using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous.Configuration;

using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Interfaces.Util;
using Zentevik.EvvaVex.Public.Types;
using Zentevik.EvvaVex.Public.InformationModels;
using Zentevik.EvvaVex.Public.InformationModels.Dicom;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;


using Zentevik.EvvaVex.Public.Interfaces.Util.Assert;
using Zentevik.EvvaVex.Public.Utilities.Assert;


namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	/// <summary>
	/// Keeps state between calls: the dictionary set by `Init`, the default SOPs of the current
	/// compose, and the most recently composed settings object.
	/// </summary>
	public class ComposeConfigSettings : IComposeConfigSettings
	{
        /// <summary>
        /// One broker, fetched once under the name "DEFAULT", is used for every data object and
        /// array this class creates.
        /// </summary>
        private static readonly Broker CONTEXT_BROKER = Broker.GetBroker("DEFAULT");

		/// <summary>
		/// Ranked value lists for `ComposeMaximumStringValue`, where an earlier entry beats a later
		/// one and the last entry is the fallback. For example, with VERIFY_ARRAY, local "SYNTAX"
		/// and remote "FULL" compose to "FULL".
		/// </summary>
		private static readonly string[] CONVERSION_ARRAY = new string[] {"DICOM", "PMS", "PMG", "FOREIGN"};
		private static readonly string[] VERIFY_ARRAY = new string[]{"FULL", "SYNTAX", "NONE"};
		private static readonly string[] TRUE_FALSE_ARRAY = new string[]{"TRUE", "FALSE"};
		private static readonly string[] ERROR_ARRAY = new string[]{"OBJECT", "ATTRIBUTE", "NONE"};
		private static readonly string[] REJECT_ARRAY = new string[] {"STOP", "SKIP"};
        /// <summary>
        /// Values assumed for a side that lacks an enumerated attribute, and the result when
        /// neither side has it.
        /// </summary>
        private const string FALSE_STRING = "FALSE";
        private const string TRUE_STRING = "TRUE";
        private const string NONE_STRING = "NONE";
        private const string SKIP_STRING = "SKIP";
        private const string FOREIGN_STRING = "FOREIGN";
        private const string OBJECT_STRING = "OBJECT";

		/// <summary>
		/// Holds the result of the latest compose. Each call to `ComposeDICOMNetworkRepositories`
		/// replaces it, and the helper methods write into it rather than taking it as a parameter.
		/// </summary>
		protected internal IDataObjectAttributeModify settings = null;
        /// <summary>
        /// Set by the public entry point just before composing and read only for the local side in
        /// `ComposeSopTransferSettings`.
        /// </summary>
        private string[] defaultSOPs;
        private IDataDictionary dictionary;

        /// <summary>
        /// Must be called before any compose method, which otherwise throws. A later call replaces
        /// the dictionary.
        /// </summary>
        public virtual void Init(IDataDictionary theDictionary)
        {
            if (theDictionary == null)
                throw new InitializationException("ComposeConfigSettings has to be initialized with non-null dictionary.");
            dictionary = theDictionary;
        }

        /// <summary>
        /// The local side acts as SCU here, so `ComposeSopTransferSettings` reads the local
        /// object's SCU tag set with the SCU default transfer syntaxes.
        /// </summary>
        public virtual IDataObject ComposeDICOMNetworkSCURepositories(IDataObject local, IDataObject remote, string[] defaultSCUSOPs)
        {
            defaultSOPs = defaultSCUSOPs;
            return ComposeDICOMNetworkRepositories(local, remote, true);
        }

        /// <summary>
        /// Mirror of the SCU entry point: the local side acts as SCP, and the tag sets for local
        /// and remote are swapped.
        /// </summary>
        public virtual IDataObject ComposeDICOMNetworkSCPRepositories(IDataObject local, IDataObject remote, string[] defaultSCPSOPs)
        {
            defaultSOPs = defaultSCPSOPs;
            return ComposeDICOMNetworkRepositories(local, remote, false);
        }

        private IDataObject ComposeDICOMNetworkRepositories(IDataObject local, IDataObject remote, bool localHasScuRole)
        {
            // Both objects are required, because the helpers below call `HasAttribute` on them
            // without null checks.
            if (local == null || remote == null)
                throw new ConfigComposeSettingsException("local/remote is null");

            if (dictionary == null)
                throw new ConfigComposeSettingsException("ComposeConfigSettings has no dictionary.");
            
			// A fresh settings object per compose, so values from a previous compose never carry
			// over into this one.
			settings = (IDataObjectAttributeModify) DataItemsFactoryUtil.CreateDataObject(null, dictionary, CONTEXT_BROKER);
			try
			{
				// The local object's parent becomes the composed object's parent. A
				// `NotPresentException` when local has no parent is swallowed, and composing
				// continues without a parent.
				IHierarchicalDataObject parent = ((IHierarchicalDataObject)local).Parent;
				((IHierarchicalDataObjectModify)settings).Parent = parent;
			}
			catch (NotPresentException)
			{
				/* Since the parent is no mandatory attribute, we're not interested 
				*  if it's not present.
				*/
			}

            ComposeDICOMNetworkRepositorySettings(local, remote, localHasScuRole);

            // The message is built only when the composeDetails log event is on, so the
            // potentially large `ToString` output is skipped otherwise.
            if (LogEvent.composeDetails.isOn)
            {
                StringBuilder message = new StringBuilder("Composing for Network Repository:");
                message.Append(SystemConstants.eol).Append("--local config:");
                if (local == null)
                    message.Append("<null>");
                else
                    message.Append(SystemConstants.eol).Append(local.ToString());
                message.Append(SystemConstants.eol).Append("--remote config:");
                if (remote == null)
                    message.Append("<null>");
                else 
                    message.Append(SystemConstants.eol).Append(remote.ToString());
                message.Append(SystemConstants.eol).Append("--resulting composed config:").Append(SystemConstants.eol).Append(settings.ToString());
                Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogInfo(LogEvent.composeDetails, message.ToString());
            } 
            // This is the same object still held in the `settings` field.
            return (IDataObject)settings;
		}

		/// <summary>
		/// Remote attributes are written at the top level of `settings`. The local copies of mostly
		/// the same tags go into a separate nested item, so the two sides do not overwrite each
		/// other.
		/// </summary>
		private void ComposeDICOMNetworkRepositorySettings(IDataObject local, IDataObject remote, bool localHasScuRole)
		{
			/* The remote's config specifies "how it handles foreign SOPs". 
			 * Compared with the local setting of handling a foreign SOP,
			 * the behaviour which affects the PMS is chosen.
			 */
			ComposeRemoteAttributes(remote);

			/* The local's config specifies "how to handle a foreign SOP". 
			 * Compared with the remote setting of handling a foreign SOP,
			 * the behaviour which affects the configured remote is chosen.
			 */
			ComposeLocalAttributes(local);

			// Connection values, SOP pairs and transfer settings follow the remote and local
			// copies. Each writes its own tags, so these steps do not depend on each other's
			// output.
			ComposeDICOMNetworkConnection(local, remote);

            ComposeSopTransferSettings(local, remote, localHasScuRole);

            // The two calls compose the nested transfer-settings object once for each exchange
            // direction, using the same rules each time.
            SetTransferSettingAttributes(local, remote, DICOMTags.IMAGE_EXCHANGE_TO_THIS_REPOSITORY_ENABLED);
            SetTransferSettingAttributes(local, remote, DICOMTags.IMAGE_EXCHANGE_FROM_THIS_REPOSITORY_ENABLED);

            // The autoimport domain comes from remote if present, else from local, and is left
            // unset if neither has it.
            CopyAttribute(settings, local, remote, DICOMTags.AUTOIMPORT_DOMAIN);
       }

        /// <summary>
        /// Copies each listed tag from remote into the top level of `settings`. Compared with the
        /// local list, this list also has AUTO_CREATE_AE_TITLE, MATCH_IP_ADDRESS and two numeric
        /// tags, but not SOP_COMPLETION_TIMEOUT.
        /// </summary>
        private void ComposeRemoteAttributes(IDataObject remote)
        {
            CopyAttribute(settings, remote, DICOMTags.NAME);
            CopyAttribute(settings, remote, DICOMTags.TRUSTED_REPOSITORY_ENABLED);
            CopyAttribute(settings, remote, DICOMTags.AUTO_CREATE);
            CopyAttribute(settings, remote, DICOMTags.SHARE_CP_RETIRED);
            CopyAttribute(settings, remote, DICOMTags.COERCE_CS);
            CopyAttribute(settings, remote, DICOMTags.LOCATION_UID_RETIRED);
            CopyAttribute(settings, remote, DICOMTags.REINSERT_ON_DELETE_RETIRED);
            CopyAttribute(settings, remote, DICOMTags.RETENTION_MINIMUM);
            CopyAttribute(settings, remote, DICOMTags.AUTO_CREATE_AE_TITLE);
            CopyAttribute(settings, remote, 0x00080005);
            CopyAttribute(settings, remote, DICOMTags.MATCH_IP_ADDRESS);
            CopyAttribute(settings, remote, DICOMTags.VOLATILE_RETIRED);
            CopyAttribute(settings, remote, DICOMTags.AUTO_ACK_RECOVERY);
            CopyAttribute(settings, remote, 0x3001102E);
        }

        /// <summary>
        /// Builds a separate object from the local attributes and stores it as an ITEM under
        /// REPOSITORY_COMPOSITE in `settings`.
        /// </summary>
        private void ComposeLocalAttributes(IDataObject local)
        {
            if (dictionary == null)
                throw new ConfigComposeSettingsException("ComposeConfigSettings has no dictionary.");
            IDataObjectAttributeModify rc = (IDataObjectAttributeModify)DataItemsFactoryUtil.CreateDataObject(null, dictionary, CONTEXT_BROKER);
			
			CopyAttribute(rc, local, DICOMTags.NAME);
			CopyAttribute(rc, local, DICOMTags.TRUSTED_REPOSITORY_ENABLED);
			CopyAttribute(rc, local, DICOMTags.AUTO_CREATE);
			CopyAttribute(rc, local, DICOMTags.SHARE_CP_RETIRED);
			CopyAttribute(rc, local, DICOMTags.COERCE_CS);
			CopyAttribute(rc, local, DICOMTags.LOCATION_UID_RETIRED);
			CopyAttribute(rc, local, DICOMTags.REINSERT_ON_DELETE_RETIRED);
			CopyAttribute(rc, local, DICOMTags.RETENTION_MINIMUM);
            CopyAttribute(rc, local, DICOMTags.SOP_COMPLETION_TIMEOUT);
            CopyAttribute(rc, local, DICOMTags.VOLATILE_RETIRED);
            CopyAttribute(rc, local, DICOMTags.AUTO_ACK_RECOVERY);

			settings.SetAttributeValue(DICOMTags.REPOSITORY_COMPOSITE, PMSRepresentation.ITEM, -1, (IDataAttributeValue)rc);
		}

        /// <summary>
        /// Reads the nested transfer-settings object stored under `attributeTag` on both sides,
        /// composes them, and stores the result under the same tag. Only a `NotPresentException`
        /// raised while composing is wrapped; the two reads above sit outside the try.
        /// </summary>
        private void SetTransferSettingAttributes(IDataObject localObject, IDataObject remoteObject, uint attributeTag)
        {
            IDataObject localTransferSettings = (IDataObject)DAIUtil.GetAttributeValue(localObject, attributeTag);
            IDataObject remoteTransferSettings = (IDataObject)DAIUtil.GetAttributeValue(remoteObject, attributeTag);
            try
            {
                IDataObject composedTransferSettings = ComposeTransferSettingAttributes(localTransferSettings, remoteTransferSettings);
                settings.SetAttributeValue(attributeTag, PMSRepresentation.ITEM, -1, (IDataAttributeValue)composedTransferSettings);
            }
            catch (NotPresentException e)
            {
                throw new ConfigComposeSettingsException("Transfer Setting attributes ", e);
            }
        }
		
		/// <summary>
		/// Either argument may be null, since every rule below checks for presence first. The rule
		/// differs per attribute: ranked choice with a default, remote-else-local copy, remote-only
		/// copy, or a copy whose source depends on whether the remote object exists.
		/// </summary>
		private IDataObject ComposeTransferSettingAttributes(IDataObject localSettings, IDataObject remoteSettings)
		{
            if (dictionary == null)
                throw new ConfigComposeSettingsException("ComposeConfigSettings has no dictionary.");
			// Unlike the other objects created in this class, this one is created with the name
			// "TransferSettings".
			IDataObjectAttributeModify rc = (IDataObjectAttributeModify) DataItemsFactoryUtil.CreateDataObject("TransferSettings", dictionary, CONTEXT_BROKER);

			// A side missing the attribute counts as the default. For example, local absent and
			// remote "SYNTAX" becomes NONE against SYNTAX; SYNTAX ranks earlier, so the result is
			// "SYNTAX".
			CopyAttribute(rc, VERIFY_ARRAY, localSettings, remoteSettings, DICOMTags.VERIFY_STORED_FILE, NONE_STRING);
			// TRUE ranks before FALSE, so TRUE on either side gives TRUE.
			CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.STRICT_SIZE_CHECK, FALSE_STRING);
			// Because the default here is TRUE, a side that lacks the attribute forces TRUE. The
			// result is FALSE only when both sides explicitly hold FALSE.
			CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.CHECK_FT_HASH, TRUE_STRING);
			// STOP ranks before SKIP, so either side asking to stop wins.
			CopyAttribute(rc, REJECT_ARRAY, localSettings, remoteSettings, DICOMTags.REJECT_SOP_PROCESSING_FAILURE, SKIP_STRING);
			CopyAttribute(rc, ERROR_ARRAY, localSettings, remoteSettings, DICOMTags.CLEANUP_PROCESSING_ERRORS, OBJECT_STRING);
		    CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.POSTPROCESSING_FAILURE_REJECT);
			
            // This attribute is taken only from the remote settings; a local value is never used.
            if (remoteSettings != null && remoteSettings.HasAttribute(DICOMTags.REHOME_DUPLICATES_ARCHIVED))
            {
                CopyAttribute(rc, remoteSettings, DICOMTags.REHOME_DUPLICATES_ARCHIVED);
            }
			CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.REMOVE_SOP_OBJECT_FROM_MWL);

            // The source is chosen by whether the remote settings object exists, not by whether it
            // holds each tag. When remote exists, local values of these tags are ignored even if
            // remote lacks them.
            if (remoteSettings != null)
            {
                DAIUpdateUtil.MoveDataAttribute(DICOMTags.RETRIEVE_SOP_NO_TRANSFORMATIONS, remoteSettings, DICOMTags.RETRIEVE_SOP_NO_TRANSFORMATIONS, (IDataObject)rc, false);
                DAIUpdateUtil.MoveDataAttribute(PrivateTags.ENABLE_OVERLAY_FILTER, remoteSettings, PrivateTags.ENABLE_OVERLAY_FILTER, (IDataObject)rc, false);
                DAIUpdateUtil.MoveDataAttribute(PrivateTags.ENABLE_OVERLAY_FILTER_FOR_SECONDARY_CAPTURE_IMAGE_STORAGE, remoteSettings, PrivateTags.ENABLE_OVERLAY_FILTER_FOR_SECONDARY_CAPTURE_IMAGE_STORAGE, (IDataObject)rc, false);
                DAIUpdateUtil.MoveDataAttribute(PrivateTags.ENABLE_OVERLAY_FILTER_FOR_IMAGES, remoteSettings, PrivateTags.ENABLE_OVERLAY_FILTER_FOR_IMAGES, (IDataObject)rc, false);
                DAIUpdateUtil.MoveDataAttribute(PrivateTags.GROUPING_ENABLED, remoteSettings, PrivateTags.GROUPING_ENABLED, (IDataObject)rc, false);
            }
            else if (localSettings != null)
            {
                // In the local fallback branch only these two of the five tags are moved.
                DAIUpdateUtil.MoveDataAttribute(DICOMTags.RETRIEVE_SOP_NO_TRANSFORMATIONS, localSettings, DICOMTags.RETRIEVE_SOP_NO_TRANSFORMATIONS, (IDataObject)rc, false);
                DAIUpdateUtil.MoveDataAttribute(PrivateTags.ENABLE_OVERLAY_FILTER, localSettings, PrivateTags.ENABLE_OVERLAY_FILTER, (IDataObject)rc, false);
            }
			
            // DICOM ranks first and FOREIGN last, so FOREIGN is the default when neither side has
            // the attribute, and it is chosen only when neither side asks for an earlier entry.
            CopyAttribute(rc, CONVERSION_ARRAY, localSettings, remoteSettings, DICOMTags.DATAELEMENT_CONVERSION, FOREIGN_STRING);
			CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.CLIENT_CFG_PRIORITY_RETIRED);
			CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.SERVER_CFG_PRIORITY_RETIRED);
            CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.USE_REAL_SOP_UID);
			
			CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.EXACT_AE_TITLE_MATCH, FALSE_STRING);

			CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, 0x30011011, FALSE_STRING);
			CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.NON_PERSISTENT_FOREIGN_SOPS, FALSE_STRING);
			CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.APPLICATION_ASSOCIATION_ROLE);
            CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.INCLUDE_AE_TITLE_PATH);
            CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.CHECK_REQUESTED_PROCEDURE_ID);
            // Taken only from the remote settings; there is no local fallback.
            if (remoteSettings != null)
            {
                DAIUpdateUtil.MoveDataAttribute(DICOMTags.USE_IOCM_QUALITY_RETIRED, remoteSettings, DICOMTags.USE_IOCM_QUALITY_RETIRED, (IDataObject)rc, false);
            }
           
            CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.HIDDEN, FALSE_STRING);
            CopyAttribute(rc, TRUE_FALSE_ARRAY, localSettings, remoteSettings, DICOMTags.AUTO_DELETE_TMP_FILE, FALSE_STRING);            
            CopyOptionalAttribute(rc, localSettings, remoteSettings, DICOMTags.BULK_ARCHIVE_EXTENTION_RETIRED);

            // Same rule as above: remote when the remote object exists, else local.
            if (remoteSettings != null)
            {
                DAIUpdateUtil.MoveDataAttribute(DICOMTags.REJECT_INVALID_HIERARCHY, remoteSettings, DICOMTags.REJECT_INVALID_HIERARCHY, (IDataObject)rc, false);
            }
            else if (localSettings != null)
            {
                DAIUpdateUtil.MoveDataAttribute(DICOMTags.REJECT_INVALID_HIERARCHY, localSettings, DICOMTags.REJECT_INVALID_HIERARCHY, (IDataObject)rc, false);
            }

			return (IDataObject)rc;
		}

		/// <summary>
		/// Chooses which tag triple to read from each side based on the local role; the remote side
		/// gets the opposite triple and no defaults. It then combines SOP and transfer-syntax rows
		/// and writes them as PREFERRED_SOP_TX_TUPLE.
		/// </summary>
		private void ComposeSopTransferSettings(IDataObject local, IDataObject remote, bool localHasScuRole)
		{
            string[][] localSOPs;
            string[][] localTxs;
			string[][] remoteSOPs;
			string[][] remoteTxs;
            if (localHasScuRole)
            {
                ConfigUtil.SopTxExtract(local, 0x300110B8, 0x30011021, 0x30011019, out localSOPs, out localTxs, defaultSOPs, DICOMUIDConstants.DefaultSCUTransferSyntaxes, false);
                ConfigUtil.SopTxExtract(remote, 0x300110B9, 0x30011022, 0x30011020, out remoteSOPs, out remoteTxs, null, null, false);
            }
            else
            {
                ConfigUtil.SopTxExtract(local, 0x300110B9, 0x30011022, 0x30011020, out localSOPs, out localTxs, defaultSOPs, DICOMUIDConstants.DefaultSCPTransferSyntaxes, false);
                ConfigUtil.SopTxExtract(remote, 0x300110B8, 0x30011021, 0x30011019, out remoteSOPs, out remoteTxs, null, null, false);
            }

			// True only when both the remote SOP rows and the remote syntax rows are null, empty,
			// or a single null row. The local rows, including defaults, are then used unchanged.
			bool noRemoteCapabilities = (remoteSOPs == null || remoteSOPs.Length == 0 || remoteSOPs.Length == 1 && remoteSOPs[0] == null) && (remoteTxs == null || remoteTxs.Length == 0 || remoteTxs.Length == 1 && remoteTxs[0] == null);
	
			string[][] intersectSOPs;
			string[][] intersectTxs;
			if (noRemoteCapabilities)
			{
				intersectSOPs = localSOPs;
				intersectTxs = localTxs;
			}
			else
			{
				// A single local row with at most one remote row is intersected directly.
				// Otherwise `IntersectCapabilities` matches rows per SOP.
				bool localFlat = localSOPs.Length == 1 && (remoteSOPs == null || remoteSOPs.Length == 1);
				if (localFlat)
				{
					if (remoteSOPs == null || remoteSOPs[0] == null)
						intersectSOPs = localSOPs;
					else
					{
						// The intersection replaces the remote row in place and keeps remote
						// order. For example, local [A,B,C] and remote [C,A,D] give [C,A]. If
						// nothing overlaps, the row becomes null and `CreateSOPTxPair` later drops
						// it.
						remoteSOPs[0] = intersectStrings(localSOPs[0], remoteSOPs[0]);
						intersectSOPs = remoteSOPs;
					}
					if (remoteTxs == null || remoteTxs[0] == null)
						intersectTxs = localTxs;
					else
					{
						remoteTxs[0] = intersectStrings(localTxs[0], remoteTxs[0]);
						intersectTxs = remoteTxs;
					}
				}
				else
					IntersectCapabilities(localSOPs, localTxs, remoteSOPs, remoteTxs, out intersectSOPs, out intersectTxs);
			}

			// Rows where either the SOP list or the syntax list is null are left out of the pair
			// array.
			settings.SetAttributeValue(DICOMTags.PREFERRED_SOP_TX_TUPLE, PMSRepresentation.STRING, -1, (IDataAttributeValue)CreateSOPTxPairs(intersectSOPs, intersectTxs));
		}

        /// <summary>
        /// Expects `localSOPs`/`localTxs` and `remoteSOPs`/`remoteTxs` to be parallel row arrays,
        /// with each syntax array at least as long as its SOP array. Phase one checks whether the
        /// remote rows already fit inside the local capabilities and, if so, returns them. Phase
        /// two otherwise builds one row per matching SOP and local syntax list.
        /// </summary>
        public virtual void IntersectCapabilities(string[][] localSOPs, string[][] localTxs, string[][] remoteSOPs, string[][] remoteTxs,
            out string[][] intersectSOPsContainer, out string[][] intersectTxsContainer)
        {
            // create map from local sop to acceptable list of transfer syntax-lists
            Dictionary<string, IList<string[]>> localSOPsToTxs = ConfigUtil.BuildSopToTxsMap(localSOPs, localTxs);

            // True means a remote row is not covered by the local map, so phase two must build new
            // rows.
            bool remoteListNotRestrictingLocalList = false;
            for (int i = 0; i < remoteSOPs.Length && !remoteListNotRestrictingLocalList; i++)
            {
                string[] remoteSOPArray = remoteSOPs[i];
                string[] remoteTxArray = remoteTxs[i];

                // A null row on the remote side places no restriction and forces phase two.
                if (remoteSOPArray == null || remoteTxArray == null)
                {
                    remoteListNotRestrictingLocalList = true;
                    break;
                }

                for (int sopIndex = 0; sopIndex < remoteSOPArray.Length && !remoteListNotRestrictingLocalList; sopIndex++)
                {
                    string sop = remoteSOPArray[sopIndex];

                    IList<string[]> acceptableTxs = null;
                    localSOPsToTxs.TryGetValue(sop, out acceptableTxs); // may return nulll

                    if (acceptableTxs == null)
                    {
                        remoteListNotRestrictingLocalList = true;
                        break;
                    }
                    
                    foreach (var localAcceptableTx in acceptableTxs)
                    {
                        string[] intersect = intersectStrings(localAcceptableTx, remoteTxArray);
                        // `intersectStrings` returns the remote array itself exactly when every
                        // remote syntax occurs in the local list. A different reference therefore
                        // means a remote syntax is missing from this local list.
                        if (intersect != remoteTxArray) // found element not in the local txs
                        {
                            remoteListNotRestrictingLocalList = true;
                            break;
                        }
                    }
                }
            }

            if (!remoteListNotRestrictingLocalList)
            {
                // The caller receives the remote arrays themselves, not new arrays.
                intersectSOPsContainer = remoteSOPs;
                intersectTxsContainer = remoteTxs;
                return;
            }

            // else we must intersect sops and tx's
            ArrayList sopsArray = new ArrayList(2 * remoteSOPs.Length);
            // The capacity is only a starting size; the lists grow as rows are added.
            ArrayList syntaxesArray = new ArrayList(2 * remoteTxs.Length);

            for (int remoteIndex = 0; remoteIndex < remoteSOPs.Length; remoteIndex++)
            {
                string[] remoteSOPArray = remoteSOPs[remoteIndex];
                string[] remoteTxArray = remoteTxs[remoteIndex];

                // A remote row with no SOPs and no syntaxes accepts all local rows as they are.
                if (remoteSOPArray == null && remoteTxArray == null)
                {
                    for (int localIndex = 0; localIndex < localSOPs.Length; localIndex++)
                    {
                        sopsArray.Add(localSOPs[localIndex]);
                        syntaxesArray.Add(localTxs[localIndex]);
                    }
                    continue;
                }

                // Each remote SOP becomes its own single-SOP row for every local syntax list that
                // still overlaps the remote syntaxes. For example, local A maps to [[x,y]] and the
                // remote row is SOPs [A,B] with syntaxes [y,z]. This yields ([A],[y]), and B is
                // skipped because the local map lacks it.
                if (remoteSOPArray != null)
                {
                    for (int sopIndex = 0; sopIndex < remoteSOPArray.Length; sopIndex++)
                    {
                        string sop = remoteSOPArray[sopIndex];
                        IList<string[]> acceptableTxStringArrays = null;
                        if (!string.IsNullOrEmpty(sop))
                        {
                            localSOPsToTxs.TryGetValue(sop, out acceptableTxStringArrays);
                        }
                        if (acceptableTxStringArrays != null)
                        {
                            foreach (string[] acceptableTxsStrings in acceptableTxStringArrays)
                            {
                                string[] txStrings = acceptableTxsStrings;
                                if (txStrings != null)
                                {
                                    string[] syntaxIntersect;
                                    if (remoteTxArray == null)
                                        syntaxIntersect = txStrings;
                                    else
                                        syntaxIntersect = intersectStrings(txStrings, remoteTxArray);

                                    // `intersectStrings` returns null when nothing overlaps, so
                                    // rows without a shared syntax are dropped.
                                    if (syntaxIntersect != null && syntaxIntersect.Length > 0)
                                    {
                                        sopsArray.Add(new string[] { sop });
                                        syntaxesArray.Add(syntaxIntersect);
                                    }
                                }
                            }
                        }
                    }
                }
                else // remoteSopArray == null
                {
                    // Remote gave syntaxes but no SOPs: every local SOP is kept, with each of its
                    // syntax lists narrowed to the remote syntaxes. Row order follows the
                    // dictionary's enumeration.
                    foreach (var kvp in localSOPsToTxs)
                    {
                        string sop = kvp.Key;
                        foreach (var localTxsSet in kvp.Value)
                        {
                            string[] syntaxIntersect = intersectStrings(localTxsSet, remoteTxArray);
                            if (syntaxIntersect != null && syntaxIntersect.Length > 0)
                            {
                                sopsArray.Add(new string[] { sop });
                                syntaxesArray.Add(syntaxIntersect);
                            }
                        }
                    }
                }
            }
            // convert the array lists
            int count = sopsArray.Count;

            // Converts the two lists into parallel arrays whose row i came from the same `Add`
            // pair.
            string[][] intersectSOPs = new string[count][];
            string[][] intersectTxs = new string[count][];

            for (int i = 0; i < count; i++)
            {
                intersectSOPs[i] = (string[])sopsArray[i];
                intersectTxs[i] = (string[])syntaxesArray[i];
            }
            intersectSOPsContainer = intersectSOPs;
            intersectTxsContainer = intersectTxs;
        }

		/// <summary>
		/// Keeps the remote entries found in local, in remote order, using case-sensitive equality.
		/// It returns the remote array itself when every entry is kept, null when none is, and a
		/// new trimmed array otherwise. For example, local [a,b] and remote [b,c,b] give a new
		/// array [b,b]. Neither argument may be null.
		/// </summary>
		private static string[] intersectStrings(string[] local, string[] remote)
		{
			int localLength = local.Length;
			int remoteLength = remote.Length;
			string[] intersect = new string[remoteLength];
			
			int intersectLength = 0;
			for (int remoteIndex = 0; remoteIndex < remoteLength; remoteIndex++)
			{
				string remoteString = remote[remoteIndex];
				
				for (int localIndex = 0; localIndex < localLength; localIndex++)
					if (remoteString.Equals(local[localIndex]))
					{
						intersect[intersectLength] = remoteString;
						intersectLength++;
						break;
					}
			}

            if (intersectLength == remoteLength)
            {
                return remote;
            }

            if (intersectLength == 0)
                return null;

            string[] retVal = new String[intersectLength];
            Array.Copy(intersect, 0, retVal, 0, intersectLength);
            return retVal;
			
		}
		/// <summary>
		/// Writes the connection values into `settings`. COMMUNICATION_DELAY defaults to 60,
		/// TIMEOUT_MARGIN to 0, and RECONNECT_TIME_MINIMUM to 60 when neither side has them. The
		/// optional attributes prefer remote and stay unset when both sides lack them.
		/// </summary>
		private void ComposeDICOMNetworkConnection(IDataObject local, IDataObject remote)
		{
			SetSpecialMinimumValue(local, remote, DICOMTags.COMMUNICATION_DELAY, PMSRepresentation.INTEGER, 60);
			CopyAttribute(settings, local, remote, DICOMTags.COMMUNICATION_DELAY_WARNING);
			CopyIntersectedTimeoutsObject(settings, local, remote, DICOMTags.TIMEOUTS);
			SetSpecialMinimumValue(local, remote, DICOMTags.TIMEOUT_MARGIN, PMSRepresentation.INTEGER, 0);
			SetSpecialMinimumValue(local, remote, DICOMTags.RECONNECT_TIME_MINIMUM, 5, 60);
			CopyOptionalAttribute(settings, local, remote, DICOMTags.AE_TITLE_ADMIN_STATUS_RETIRED);
			CopyOptionalAttribute(settings, local, remote, DICOMTags.QUERY_RESULT_NUMBER_LIMIT);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.SOP_COMPLETION_TIMEOUT);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.HOW_TO_HANDLE_FOREIGN_SOP_UID);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.VOLATILE_ASSOCIATION_RETIRED);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.VOLATILE_CRITERIA_RETIRED);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.PREFIX_OR_SUFFIX_RETIRED);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.PERFORM_CONFIG_REQUEST_RETIRED);
            CopyOptionalAttribute(settings, local, remote, DICOMTags.VIRTUAL_CONFIG_MAPPING_RETIRED); 
            CopyOptionalAttribute(settings, local, remote, DICOMTags.CONFIG_REQUEST_URL_RETIRED);
            CopyOptionalAttribute(settings, local, remote, 0x00080005);
            CopyOptionalAttribute(settings, local, remote, 0x3001143C);
		}

		/// <summary>
		/// When only one side has the attribute, its value is copied unchanged, and the default is
		/// written when neither has it. When both have it, zero counts as unset and otherwise the
		/// smaller value wins. For example, 20 and 10 give 10, 0 and 30 give 30, and 20 and 0 give
		/// 20.
		/// </summary>
		private void SetSpecialMinimumValue(IDataObject local, IDataObject remote, uint attributeTag, int pmsRepresentation, int defaultValue)
		{
			try
			{
				if (local.HasAttribute(attributeTag) && !remote.HasAttribute(attributeTag))
				{
					CopyAttribute(settings, local, attributeTag);
				}
				else if (!local.HasAttribute(attributeTag) && remote.HasAttribute(attributeTag))
				{
					CopyAttribute(settings, remote, attributeTag);
				}
				else if (local.HasAttribute(attributeTag) && remote.HasAttribute(attributeTag))
				{
					int localValue = DAIUtil.GetIntegerValue(local, dictionary, attributeTag);
					int remoteValue = DAIUtil.GetIntegerValue(remote, dictionary, attributeTag);
					int value = localValue;
					// `&&` binds tighter than `||`, so this reads as: local is zero, or remote is
					// non-zero and not larger than local. Both zero yields 0.
					if (localValue == 0 || remoteValue <= localValue && remoteValue != 0)
						value = remoteValue;
					DataItemsFactoryUtil.SetIntegerValue((IDataObjectWriteAccess)settings, pmsRepresentation, attributeTag, value);
				}
				else
					DataItemsFactoryUtil.SetIntegerValue((IDataObjectWriteAccess)settings, pmsRepresentation, attributeTag, defaultValue);
			}
			catch (NotPresentException e)
			{
				throw new ConfigComposeSettingsException("DICOMNetworkConnection Attributes", e);
			}
		}

		/// <summary>
		/// Remote wins over local; if neither has the tag, the target is left untouched. Null
		/// sources are allowed.
		/// </summary>
		private static void CopyAttribute(IDataObjectAttributeModify toDataObject, IDataObject local, IDataObject remote, uint attributeTag)
        {
            if (remote != null && remote.HasAttribute(attributeTag))
            {
                DataItemsFactoryUtil.CopyAttribute(remote as IDataObjectReadAccess, toDataObject as IDataObjectWriteAccess, attributeTag);
            }
            else if (local != null && local.HasAttribute(attributeTag))
            {
                DataItemsFactoryUtil.CopyAttribute(local as IDataObjectReadAccess, toDataObject as IDataObjectWriteAccess, attributeTag);
            }
		}

        /// <summary>
        /// When both sides have a timeouts object, the result is a new object with every remote
        /// entry plus the local entries whose tags the remote lacks. If only one side has one, that
        /// object is stored; if neither does, nothing is written. Here `localAttributeTags` holds
        /// the remote object's tags and `remoteAttributeTags` holds the local object's tags.
        /// </summary>
        private void CopyIntersectedTimeoutsObject(IDataObjectAttributeModify toDataObject, IDataObject local, IDataObject remote,
			uint attributeTag)
        {
		    IDataObject timeoutsLocal = null, timeoutsRemote = null;
			
            IDataObject timeouts = DataItemsFactoryUtil.CreateDataObject(null, dictionary, CONTEXT_BROKER);
            if (remote.HasAttribute(attributeTag))
            {
                timeoutsRemote = (IDataObject)remote.GetAttributeValue(attributeTag);
            }

            if (local.HasAttribute(attributeTag))
            {
                timeoutsLocal = (IDataObject)local.GetAttributeValue(attributeTag);
            }

            if (timeoutsLocal != null && timeoutsRemote != null)
            {
                uint[] localAttributeTags = timeoutsRemote.AttributeTags;
                uint[] remoteAttributeTags = timeoutsLocal.AttributeTags;

                for (int i = 0; i < localAttributeTags.Length; i++)
                {
                    IDataAttribute attribute = timeoutsRemote.GetAttribute(localAttributeTags[i]);
                    ((IDataObjectAttributeModify)timeouts).SetAttributeValue(localAttributeTags[i], attribute.PMSRepresentation,
                        -1, attribute.Value);
                }

                for (int i = 0; i < remoteAttributeTags.Length; i++)
                {
                    // Skips tags already taken from remote, so remote values take precedence in
                    // the merged object.
                    if (!timeouts.HasAttribute(remoteAttributeTags[i]))
                    {
                        IDataAttribute remAttribute = timeoutsLocal.GetAttribute(remoteAttributeTags[i]);
                        ((IDataObjectAttributeModify)timeouts).SetAttributeValue(remoteAttributeTags[i], remAttribute.PMSRepresentation,
                        -1, remAttribute.Value);
                    }
                } 
                toDataObject.SetAttributeValue(attributeTag, PMSRepresentation.ITEM,
                    -1, (IDataAttributeValue)timeouts);
            }
            else
            {
                if (timeoutsRemote != null)
                    toDataObject.SetAttributeValue(attributeTag, PMSRepresentation.ITEM,
                        -1, (IDataAttributeValue)timeoutsRemote);
                else if (timeoutsLocal != null)
                    toDataObject.SetAttributeValue(attributeTag, PMSRepresentation.ITEM,
                        -1, (IDataAttributeValue)timeoutsLocal);
            }
        }

		/// <summary>
		/// Behaves exactly like the remote-over-local `CopyAttribute`: nothing is written when both
		/// sides lack the tag.
		/// </summary>
		private static void CopyOptionalAttribute(IDataObjectAttributeModify toDataObject, IDataObject local, IDataObject remote, uint attributeTag)
		{
			CopyAttribute(toDataObject, local, remote, attributeTag);
		}

		/// <summary>
		/// Unlike the plain copies, this always writes a value: the default when both sides lack
		/// the attribute, otherwise the ranked choice with the missing side replaced by the
		/// default.
		/// </summary>
		private static void CopyAttribute(IDataObjectAttributeModify toDataObject, string[] array, IDataObject local, IDataObject remote, uint attributeTag, string defaultStr)
		{
			string localString = null, remoteString = null;
			if (local != null && local.HasAttribute(attributeTag))
			{
				localString = DAIUtil.GetStringValue(local, attributeTag);
			}

			if (remote != null && remote.HasAttribute(attributeTag))
			{
				remoteString = DAIUtil.GetStringValue(remote, attributeTag);
			}

			string composedValue = null;
			if (remoteString == null && localString == null)
			{
				composedValue = defaultStr;
			}
			else 
			{
				if (localString == null)
					localString = defaultStr;
				if (remoteString == null)
					remoteString = defaultStr;

				composedValue = ComposeMaximumStringValue(array, localString, remoteString);
			}
			DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)toDataObject, attributeTag, composedValue);
		}

		/// <summary>
		/// Moves the attribute under the same tag from the source to the target.
		/// </summary>
		private static void CopyAttribute(IDataObjectAttributeModify toDataObject, IDataObject fromDataObject, uint attributeTag)
		{
			DAIUpdateUtil.MoveDataAttribute(attributeTag, fromDataObject, attributeTag, (IDataObject)toDataObject, false);
		}

		/// <summary>
		/// Walks the ranked list in order and, at each entry, tests local before remote, ignoring
		/// case under the invariant culture. It returns the matching input string with its own
		/// casing. For example, with STOP,SKIP, local "skip" and remote "Stop" give "Stop". If
		/// neither input matches, it logs a warning and returns the last entry, which needs a
		/// non-empty array, as all the arrays here are.
		/// </summary>
		private static string ComposeMaximumStringValue(string[] array, string localString, string remoteString)
		{

			int length = array.Length;
			for (int i = 0; i < length; i++)
				if (String.Compare(localString, array[i], true, CultureInfo.InvariantCulture) == 0)
					return localString;
				else if (String.Compare(remoteString, array[i], true, CultureInfo.InvariantCulture) == 0)
					return remoteString;

			StringBuilder builder = new StringBuilder("No valid configured value (" + localString + "," + remoteString + ") found in ");
			for (int i = 0; i < length; i++)
			{
				if (i > 0)
					builder.Append(", ");
				builder.Append(array[i]);
			}
			Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.configComposeSettingsException, builder.ToString());
			return array[length-1];
		}

		/// <summary>
		/// Builds one pair object per row, skips rows that yield null, and compacts the rest to the
		/// front. The array is initialised to the real count and filled only when at least one pair
		/// exists.
		/// </summary>
		private IDataObjectArray CreateSOPTxPairs(string[][] sops, string[][] transferSyntaxes)
		{
			IDataObject[] dataObjects = new IDataObject[sops.Length];
			int realCount = 0;
			for (int i = 0; i < sops.Length; i++)
			{
				IDataObject pair = CreateSOPTxPair(sops[i], transferSyntaxes[i]);
				if (pair != null)
					dataObjects[realCount++] = pair;
			}
			IDataObjectArray rc = DataItemsFactoryUtil.CreateIDataObjectArray(CONTEXT_BROKER);
			rc.Init(realCount);
			if (realCount > 0)
				rc.SetElementsRange(0, realCount-1, dataObjects);
			return rc;
		}

		/// <summary>
		/// Either list being null yields no pair. Otherwise both whole lists are stored as
		/// multi-valued strings in one object.
		/// </summary>
		private IDataObject CreateSOPTxPair(string[] sops, string[] transferSyntaxes)
		{
			if (sops == null || transferSyntaxes == null)
				return null;
            IDataObjectWriteAccess rc = (IDataObjectWriteAccess) DataItemsFactoryUtil.CreateDataObject(null, dictionary, CONTEXT_BROKER);
			rc.SetString(DICOMTags.SOP_CLASS_UID, PMSRepresentation.OB, -1, sops);
			rc.SetString(DICOMTags.TRANSFER_SYNTAX_UID, PMSRepresentation.OB, -1, transferSyntaxes);
			return (IDataObject)rc;
		}
	}
}
