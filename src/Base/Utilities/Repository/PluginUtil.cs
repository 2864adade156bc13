/*
 * Creates the connection plugins that a repository configuration lists for a given context, and
 * disposes them again. InitConnectionPlugin walks the RepositoryConnectionPlugins entries of the
 * configuration and picks the first entry whose context matches and that names classes. It
 * instantiates each named class through Factory, initializes it with the repository ID,
 * repository, connection and context, and returns them in configured order. It returns null when
 * there is no configuration, no entry list or no matching entry. DisposePlugins takes such a list
 * and disposes every plugin that implements IDisposable.
 */
using System;
using System.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Types;
using Zentevik.EvvaVex.Public.Types.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Private.Interfaces.Stable._101;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Job;
using Zentevik.EvvaVex.Public.Types.Kheops;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Types.Logging;
using Zentevik.EvvaVex.Public.Types.PatientInformationAndDistribution;
using Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Repository
{
	/// <summary>
	/// This class provides helpers for the configured connection plugins of a repository
	/// </summary>
	public class PluginUtil
	{
        /// <summary>
        /// Helpter for init connection with configuration
        /// </summary>
        /// <param name="targetConfig"></param>
        /// <param name="targetRepositoryIdStr"></param>
        /// <param name="targetRepository"></param>
        /// <param name="targetConnection"></param>
        /// <param name="context"></param>
        /// <returns></returns>
	    public static ArrayList InitConnectionPlugin(IDataObject targetConfig, string targetRepositoryIdStr, IDataRepository targetRepository, IDataRepositoryConnection targetConnection, string context)
		{
            ArrayList records;
            IDataObject[] connectionPluginsLists = null;

            if (targetConfig != null)
            {
                // Each element is one plugin entry holding a context name and a list of class
                // names.
                connectionPluginsLists = DAIUtil.GetDataObjectArrayValue(targetConfig, DataAccessDictionary.RepositoryConnectionPlugins);
                if (connectionPluginsLists != null)
                {
                    for (int i = 0; i < connectionPluginsLists.Length; i++)
                    {
                        string plugInContext;
                        plugInContext = DAIUtil.GetStringValue(connectionPluginsLists[i], DataAccessDictionary.RepositoryConnectionPlugin);
                        // The match ignores case under the invariant culture, so "Read" matches
                        // "READ"; entries without a context are skipped.
                        if (plugInContext != null && string.Compare(context, plugInContext,
                            true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            // An entry whose class-name list is null does not end the search; the
                            // loop moves on to the next entry.
                            string[] value = DAIUtil.GetStringArrayValue(connectionPluginsLists[i], DataAccessDictionary.RepositoryConnectionPluginClassName);
                            if (value != null)
                            {
                                records = new ArrayList();
                                for (int j = 0; j < value.Length; j++)
                                {
                                    // The cast throws InvalidCastException if the created object
                                    // does not implement IConnectionPlugin.
                                    IConnectionPlugin plugin = (IConnectionPlugin) Factory.CreateInstance(value[j]);
                                    if (plugin != null)
                                    {
                                        records.Add(plugin);
                                        // Plugins are initialized one by one in list order, each
                                        // right after it is added.
                                        plugin.Initialize(targetRepositoryIdStr, targetRepository, targetConnection, context);
                                    }
                                    else
                                    {
                                        // A null instance aborts the whole initialization with a
                                        // FailException carrying error code 6.
                                        FailException e = new FailException("Could not initialize configured plugin : " + value[j]);
                                        e.ErrorCode = 6;
                                        throw e;
                                    }
                                }
                                // we should not find more of the same context
                                return records;
                            }
                        }
                    }
                }
            }
            // Callers get null rather than an empty list; DisposePlugins accepts null.
            return null;
        }

        /// <summary>
        /// Clean connection with active plugins
        /// </summary>
        /// <param name="iConPlugIns"></param>
		public static void DisposePlugins(ArrayList iConPlugIns)
		{
            // A null list, as returned when nothing matched, is a no-op.
            if (iConPlugIns != null)
            {
                for (int i = 0; i < iConPlugIns.Count; i++)
                {
                    // Plugins that do not implement IDisposable are skipped; the rest are disposed
                    // in list order.
                    IDisposable disposable = iConPlugIns[i] as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
        }
    }
}
