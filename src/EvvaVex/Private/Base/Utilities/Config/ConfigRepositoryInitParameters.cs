/*
 * Reads the repository's start-up parameters once, when the type is first used: two COM class ids,
 * a configuration file name and a data dictionary index file name, all kept in static fields and
 * exposed through static getters. The private constructor tries an embedded text resource first
 * and then the registry, and only fills in values that are still missing. It then falls back to a
 * fixed config CLSID. The logging CLSID is resolved later and lazily by LoggingCLSID, which can
 * also consult the configuration layer and has its own fallback. Read failures are logged at info
 * level and never rethrown.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Public.Utilities.Base;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// Contains the initial parameter for the repository
    /// </summary>
    public class ConfigRepositoryInitParameters
    {
        static string loggingCLSID = null;
        static string configCLSID = null;
        static string configurationSource = null;
        static string dataDictionaryIndexFile = null;
        static string lrcConfigFile = "LogConfig.xml";
        /// <summary>
        /// Static initializers run in textual order, so this instance must be built last; if it
        /// came before the "= null" fields, those initializers would run after the constructor and
        /// wipe out the values it read.
        /// </summary>
        static ConfigRepositoryInitParameters singleton = new ConfigRepositoryInitParameters();

        /// <summary>
        /// The Logging CLSID provided by the file
        /// </summary>
        public static string SimpleLoggingCLSID
        {
            // Returns the raw field without the configuration lookup or fallback that LoggingCLSID
            // applies, so it can be null.
            get { return loggingCLSID; }
        }
        /// <summary>
        /// Gets a string that contains the local logging repository COM CLSID
        /// </summary>
        public static string LoggingCLSID
        {
            get
            {
                // Double-checked: the unlocked test skips the lock once a value exists, and the
                // check inside the lock stops two threads from both running the lookup.
                if (loggingCLSID != null)
                    return loggingCLSID;

                lock (typeof(ConfigRepositoryInitParameters))
                {
                    if (loggingCLSID == null)
                    {
                        // Only reached when neither the resource file nor the registry supplied a
                        // value, because the constructor has already run by the time any static
                        // member is used.
                        ReadLoggingCLSIDFromConfig();
                        if (loggingCLSID == null)
                        {
                            loggingCLSID = "TestLoggingRepository";
                            LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Fallback: loggingCLSID=" + loggingCLSID);
                        }
                    }
                }

                return loggingCLSID;
            }
        }

        /// <summary>
        /// Gets a string that contains the config repository COM clsid
        /// </summary>
        public static string ConfigCLSID
        {
            // Never null once the constructor has finished, because of the fallback applied there.
            get { return configCLSID; }
        }

        /// <summary>
        /// Gets a string that contains the name of the configuration file
        /// </summary>
        public static string ConfigurationFile
        {
            get { return configurationSource; }
        }
        /// <summary>
        /// Gets a string that contains the name of the Data Dictionary Index file
        /// </summary>
        public static string DataDictionaryIndexFile
        {
            get { return dataDictionaryIndexFile; }
        }

        /// <summary>
        /// Gets a string that contains the name of the Port LogConfig file
        /// </summary>
        public static string LrcConfigFile
        {
            get { return lrcConfigFile; }
        }

        // Default Constructor, made private disallowing instatiation
        private ConfigRepositoryInitParameters()
        {
            ReadInitParametersFromStream();
            // The registry is consulted only when one of the two CLSIDs is missing. A file holding
            // just two lines sets both CLSIDs, so the configuration and dictionary file names stay
            // null and the registry is never read for them.
            if (loggingCLSID == null || configCLSID == null)
                ReadInitParametersFromRegistry();

            if (configCLSID == null)
            {
                configCLSID = "ConfigDataRepository";
                LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Fallback: configCLSID=" + configCLSID);
            }
        }

        private static void ReadInitParametersFromStream()
        {
            StreamReader stream = null;
            try
            {
                // With an assembly configured, the first manifest resource whose name ends with
                // ".ConfigRepositoryInitParameters.txt" is used; if none matches, stream stays
                // null and nothing is read.
                if (BootStrapSettings.RetrieveFromAssembly && BootStrapSettings.AssemblyToRetrieveFrom != null)
                {
                    Assembly config = BootStrapSettings.AssemblyToRetrieveFrom;
                    System.IO.Stream initParamStream = null;

                    String[] resources = config.GetManifestResourceNames();
                    foreach (String resource in resources)
                    {
                        if (resource.EndsWith(".ConfigRepositoryInitParameters.txt"))
                        {
                            initParamStream = config.GetManifestResourceStream(resource);
                            break;
                        }
                    }

                    if (initParamStream != null)
                    {
                        stream = new StreamReader(initParamStream);
                        LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "ConfigRepositoryInitParameters.txt from " + config.GetName().Name);
                    }
                }
                else
                    stream = new StreamReader(ResourceUtil.GetResourceAsStream("ConfigRepositoryInitParameters.txt", Assembly.GetExecutingAssembly()));

                if (stream != null)
                {
                    // The lines are positional: logging CLSID, config CLSID, configuration source,
                    // dictionary index file. A null from ReadLine marks the end of the stream and
                    // stops reading, leaving later fields null for the registry step. An empty
                    // line gives "" rather than null, so it counts as a value.
                    loggingCLSID = stream.ReadLine();
                    if (loggingCLSID == null)
                        return;
                    LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "File: loggingCLSID=" + loggingCLSID);

                    configCLSID = stream.ReadLine();
                    if (configCLSID == null)
                        return;
                    LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "File: configCLSID=" + configCLSID);

                    configurationSource = stream.ReadLine();
                    if (configurationSource == null)
                        return;
                    LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "File: configurationSource=" + configurationSource);

                    dataDictionaryIndexFile = stream.ReadLine();
                    if (dataDictionaryIndexFile == null)
                        return;
                    LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "File: dataDictionaryIndexFile=" + dataDictionaryIndexFile);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from opening the resource, is logged and swallowed;
                // fields assigned before the failure keep their values.
                LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Error in reading InitParameters from stream", ex);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        private static void ReadInitParametersFromRegistry()
        {
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey software = null;
            RegistryKey PMSdeclaration = null;
            RegistryKey SMOdeclaration = null;
            RegistryKey repositoryKey = null;
            RegistryKey initParamKey = null;

            try
            {
                // Each subkey of SOFTWARE\PMS\MIP\ConfigRepository\InitParameters is opened
                // read-only and only if its parent opened. A missing level therefore leaves all
                // fields untouched without throwing.
                if (HKLM != null)
                    software = HKLM.OpenSubKey("SOFTWARE", false);
                if (software != null)
                    PMSdeclaration = software.OpenSubKey("PMS", false);
                if (PMSdeclaration != null)
                    SMOdeclaration = PMSdeclaration.OpenSubKey("MIP", false);
                if (SMOdeclaration != null)
                    repositoryKey = SMOdeclaration.OpenSubKey("ConfigRepository", false);
                if (repositoryKey != null)
                    initParamKey = repositoryKey.OpenSubKey("InitParameters", false);
                if (initParamKey != null)
                {
                    // The null checks give values from the resource file priority over the
                    // registry.
                    if (loggingCLSID == null)
                    {
                        // GetValue returns null for an absent value name, so the field stays null.
                        // A value that is not a string makes the cast throw, which the catch below
                        // logs, and the fields after it are not read.
                        loggingCLSID = (string)initParamKey.GetValue("LogRepositoryCLSID");
                        LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Registry: loggingCLSID=" + loggingCLSID);
                    }
                    if (configCLSID == null)
                    {
                        configCLSID = (string)initParamKey.GetValue("CLSID");
                        LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Registry: configCLSID=" + configCLSID);
                    }
                    if (configurationSource == null)
                    {
                        configurationSource = (string)initParamKey.GetValue("ConfigurationFile");
                        LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Registry: configurationSource=" + configurationSource);
                    }
                    if (dataDictionaryIndexFile == null)
                    {
                        dataDictionaryIndexFile = (string)initParamKey.GetValue("DataDictionaryIndexFile");
                        LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Registry: dataDictionaryIndexFile=" + dataDictionaryIndexFile);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Could not read InitParameters from the Registry", e);
            }
            finally
            {
                // Keys are closed in the reverse order of opening, and each one only if it was
                // opened.
                if (initParamKey != null)
                    initParamKey.Close();
                if (repositoryKey != null)
                    repositoryKey.Close();
                if (SMOdeclaration != null)
                    SMOdeclaration.Close();
                if (PMSdeclaration != null)
                    PMSdeclaration.Close();
                if (software != null)
                    software.Close();
            }
        }

        private static void ReadLoggingCLSIDFromConfig()
        {
            try
            {
                IConfigurationAccessLayer configReceiver = Factory.ConfigurationAccessLayer;
                // This is only called from LoggingCLSID while its lock is held. If the
                // configuration layer throws, loggingCLSID keeps its previous null and the
                // caller's fallback applies.
                loggingCLSID = configReceiver.LocalLoggingRepositoryCOMCLSID;
                LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Config: loggingCLSID=" + loggingCLSID);
            }
            catch (Exception ex)
            {
                LogUtility.Info(LogEvent.configRepositoryInitParameters.OriginatorId, LogEvent.configRepositoryInitParameters.EventId, "Could not read LoggingCLSID from Config", ex);
            }
        }
    }
}
