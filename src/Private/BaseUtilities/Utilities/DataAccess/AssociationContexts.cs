/*
 * Builds, once per process, a map from context name to allowed SOP Class UIDs read from the local
 * DICOM network configuration repository, and answers whether a SOP class may be used in a given
 * context. The first call to IsSOPConfiguredForContext triggers Init, which takes a lock and runs
 * LoadDefinitions. Later calls reuse the static map. A context that is absent from the map, or a
 * map that was never filled, allows every SOP class.
 */
#region Using

using System;
using System.Collections.Generic;

using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
    /// <summary>
	/// Class maintaining SOP Class Extended Negotiation configuration for all associations.
	/// </summary>
    public class AssociationContexts
    {
        #region Static Fields and Constants

        /// <summary>
        /// Tags read from the repository: the list of context elements, then each element's name
        /// and its SOP Class UID array.
        /// </summary>
        private const uint AssociationContextConfigTag = 0x300110B8;
        private const uint ContextNameTag = 0x300114DE;
        private const uint SopClassUIDTag = 0x30011021;

        /// <summary>
        /// Contains the association contexts.
        /// </summary>
        private static Dictionary<string, List<string>> contexts = null;
        /// <summary>
        /// Set once loading has finished. It stays false if loading throws, so the next query
        /// retries the load.
        /// </summary>
        private static bool constructed = false;
        private static object lockObject = new object();

	    #endregion

        #region Private Methods

        /// <summary>
        /// Rechecks constructed inside the lock so that threads racing past the unlocked check in
        /// IsSOPConfiguredForContext load the definitions only once.
        /// </summary>
        private static void Init()
        {
            lock (lockObject)
            {
                if (!constructed)
                {
                    if (contexts == null)
                        contexts = new Dictionary<string, List<string>>(10);
                    LoadDefinitions();
                    constructed = true;
                }
            }
        }

        /// <summary>
        /// If the repository is not readable or holds no context list, the empty map created by
        /// Init is kept, so every query answers true.
        /// </summary>
        private static void LoadDefinitions()
        {
            IConfigurationAccessLayer cal = Factory.ConfigurationAccessLayer;
            IDataObjectReadAccess roDataAccess = cal.LocalDICOMNetworkRepository as IDataObjectReadAccess;
            if (roDataAccess != null)
            {
                IDataObject[] contextList;
                contextList = roDataAccess.GetDataObject(AssociationContextConfigTag);
                if (contextList != null)
                {
                    contexts = new Dictionary<string, List<string>>(8);
                    string contextName;
                    string[] sopClassUIDList;
                    List<string> uidList;
                    foreach (IDataObject domElement in contextList)
                    {
                        contextName = DAIUtil.GetStringValue(domElement, ContextNameTag, AssociationContextConstants.Default);
                        sopClassUIDList = DAIUtil.GetStringArrayValue(domElement, SopClassUIDTag);
                        uidList = null;
                        // Elements sharing a name are merged: two elements named A with UIDs [x]
                        // and [y] give A the list [x, y].
                        if (contexts.TryGetValue(contextName, out uidList)) // Context already exists.
                            uidList.AddRange(sopClassUIDList);
                        else // Context doesn't already exist.
                        {
                            uidList = new List<string>(10);
                            uidList.AddRange(sopClassUIDList);
                            contexts[contextName] = uidList;
                        }
                    }
                }
            }
            constructed = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns whether a sop class is configured for Scp/SCU role negotiation in the given association role path
        /// </summary>
        /// <param name="sopClassUID">sopClassUID</param>
        /// <param name="context">configutation context</param>
        /// <returns>true if the sop class is configured for Scp/SCU role negotiation</returns>
        public static bool IsSOPConfiguredForContext(string sopClassUID, string context)
        {
            if (!constructed)
                Init();

            bool isSOPConfigured = false;

            // No map means no restriction, so the answer is true.
            if (contexts == null)
                isSOPConfigured = true;
            else
            {
                List<string> uidList = null;
                // A known context allows only its listed UIDs, while an unknown context allows
                // everything.
                if (contexts.TryGetValue(context, out uidList))
                    isSOPConfigured = (uidList != null) ? uidList.Contains(sopClassUID) : false;
                else
                    isSOPConfigured = true;
            }
            return isSOPConfigured;
        }

        #endregion
    }
}
