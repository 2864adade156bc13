/*
 * Turns a creation string (ucl) into a component instance by choosing among several creation
 * routes: a named class-broker context, a process broker, reflection on a type name, COM
 * activation, or a well-known-object broker. A ucl may first be replaced through the
 * FactoryOverrules wall. The text before its first colon then selects the route; with no prefix,
 * the routes are tried in turn and their exceptions are collected. The variants without an out
 * parameter log failures as warnings unless the string was registered through
 * SuppresssWarningForAlias. Static fields hold lazily created helpers shared by every caller, and
 * the instance members of IFactory forward to the static methods.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Runtime.InteropServices;

    using Zentevik.EvvaVex.Public.Exceptions;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
    using Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker;
    using Zentevik.EvvaVex.Public.Interfaces.DeviceAccess.Repository;
    using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;

    using Zentevik.EvvaVex.Private.Interfaces.Utilities;
    using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
    using Zentevik.EvvaVex.Private.Interfaces.Process;

    using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
    using Zentevik.EvvaVex.Private.Base.Utilities.Config;
    using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
    using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;



    public sealed class Factory : IFactory
    {
        static readonly Broker broker = Broker.GetBroker( "DEFAULT" );
        /// <summary>
        /// Created by the first CreateInstanceViaProcessBroker call that succeeds and reused
        /// afterwards; it stays null while creation yields nothing.
        /// </summary>
        static IObjectBroker processBroker = null;
        static BrokerKey valueDataObject = BrokerKey.GetBrokerKey( "ValueDataObject" );
        /// <summary>
        /// Source of ucl replacements consulted by Overrule before any creation route is chosen.
        /// </summary>
        static Wall factoryOverrules = Wall.RootGetWall( "FactoryOverrules" );
        static readonly BrokerKey piim2DicomProcessorBrokerKey = BrokerKey.GetBrokerKey( "IPIIM2DICOMProcessor" );
        static readonly BrokerKey dicom2PiimProcessorBrokerKey = BrokerKey.GetBrokerKey( "IDICOM2PIIMProcessor" );
        static readonly BrokerKey cpuUsageBrokerKey = BrokerKey.GetBrokerKey("ICPUUsage");

        // factory caches
        static IDataRepositoryFactory repositoryFactoryCache = null;
        /// <summary>
        /// Like repositoryFactoryCache, filled on first successful access of its property and
        /// shared by all callers.
        /// </summary>
        static IDeviceAccessFactory deviceAccessFactoryCache = null;
        static ICpuUsage cpuUsage = null;
        /// <summary>
        /// Set after the first CreateICPUUsage attempt whether it succeeded or not, so a failed
        /// creation leaves cpuUsage null for the rest of the process.
        /// </summary>
        static bool cpuUsageInitialized = false;

        /// <summary>
        /// Cleared when creating the process broker throws BrokerObjectCreationException. After
        /// that, the unqualified CreateInstance chain and CreateSystemInstance skip the
        /// process-broker route, and an explicit PRB ucl returns null.
        /// </summary>
        static bool creationViaProcessBrokerSupported = true;

        /// <summary>
        /// Created by the first SuppresssWarningForAlias call; while it is null, no warning is
        /// suppressed. Entries are compared ordinally with the exact string passed to
        /// LogCreateProblems.
        /// </summary>
        static GenericSet<string> suppressWarningPerAlias = null;


        #region IDataRepository/IDataItemRepository/ConfigurationAccessLayer


        /// <summary>
        /// Reading HostSystem.IsConfigured runs host detection once. When a host broker exists, the
        /// repository comes from it under the host config alias; otherwise it comes from the CLSID
        /// in ConfigRepositoryInitParameters.
        /// </summary>
        public static IDataRepository CreateConfigRepository()
        {
            if ( HostSystem.IsConfigured )
            {
                // we are running under host
                return (IDataRepository)HostSystem.HostBroker.CreateInstance( HostSystem.HostConfigRepositoryAlias );
            }
            else
            {
                return CreateDefaultConfigRepository();
            }
        }


        /// <summary>
        /// Skips the host check, which lets HostBroker serve its config alias through this method
        /// without routing back into the host broker.
        /// </summary>
        public static IDataRepository CreateDefaultConfigRepository()
        {
            // default and always instantiate
            string configCLSID = ConfigRepositoryInitParameters.ConfigCLSID;
            IDataRepository configRepository = CreateConfigRepository( configCLSID );
            return configRepository;
        }


        /// <summary>
        /// A string containing a colon is treated as a qualified ucl and goes through
        /// CreateInstance, which may throw. A bare identifier is tried as a class-broker alias,
        /// then as a type name through reflection, then through COM with the wrapper hint
        /// CPMSDataRepository, stopping at the first non-null result.
        /// </summary>
        public static IDataRepository CreateConfigRepository( string configCLSID )
        {
            if ( configCLSID.IndexOf( ':' ) != -1 )
            {
                return (IDataRepository)CreateInstance( configCLSID );
            }

            object configRepository = null;
            // Gets one exception per route that threw; a route that returns null without throwing
            // adds nothing.
            List<Exception> exceptions = new List<Exception>(5);

            try
            {
                configRepository = CreateInstanceViaClassBroker( configCLSID, false );
            }
            catch ( Exception ex )
            {
                exceptions.Add( ex );
            }

            if ( configRepository == null )
            {
                try
                {
                    configRepository = CreateInstanceViaReflection( configCLSID );
                }
                catch ( Exception ex )
                {
                    exceptions.Add( ex );
                }
            }

            if ( configRepository == null )
            {
                // instantiate IDataRepository via Com-process: legacy configuration
                try
                {
                    configRepository = ComCreator.CreateInstanceViaCom( configCLSID, "CPMSDataRepository" );
                }
                catch ( Exception ex )
                {
                    exceptions.Add( ex );
                }
            }

            // When all three routes fail, the result is null rather than an exception, and the
            // warning is keyed on configCLSID for suppression.
            if ( configRepository == null )
            {
                LogCreateProblems( "CreateConfigRepository", configCLSID, exceptions );
            }

            return (IDataRepository)configRepository;
        }


        public static IDataRepository CreateIDataRepository( string repositoryID )
        {
            return DataRepositoryFactory.CreateDataRepository( repositoryID );
        }


        public static IDataRepositoryFactory DataRepositoryFactory
        {
            get
            {
                // A null creation result is not cached, so the next access tries again.
                if ( repositoryFactoryCache == null )
                {
                    repositoryFactoryCache = (IDataRepositoryFactory)CreateInstance( "DataRepositoryFactory" );
                }
                return repositoryFactoryCache;
            }
        }


        public static IDeviceAccessFactory DeviceAccessFactory
        {
            get
            {
                if ( deviceAccessFactoryCache == null )
                {
                    Log.LogDebug( LogEvent.factory, "Creating DeviceAccessFactory" );
                    deviceAccessFactoryCache = (IDeviceAccessFactory)CreateInstance( "DeviceAccessFactory" );
                }

                return deviceAccessFactoryCache;
            }
        }


        /// <summary>
        /// Returns a new ConfigurationAccessLayer on each read; nothing is cached here.
        /// </summary>
        public static ConfigurationAccessLayer ConfigurationAccessLayer
        {
            get
            {
                return ConfigurationAccessLayer.NewInstance();
            }
        }


        #endregion



        #region Brokering



        public static IPIIM2DICOMProcessor CreateIPIIM2DICOMProcessor()
        {
            // Uses the default broker with a fixed key, with no fallback route and no logging.
            return (IPIIM2DICOMProcessor)broker.CreateInstance( piim2DicomProcessorBrokerKey );
        }



        public static IDICOM2PIIMProcessor CreateIDICOM2PIIMProcessor()
        {
            return (IDICOM2PIIMProcessor)broker.CreateInstance( dicom2PiimProcessorBrokerKey );
        }

        public static IOrderedCollection CreateIOrderedCollection()
        {
            return new OrderedCollection();
        }

        /// <summary>
        /// Attempts to create an instance of ICPUUsage.
        /// In most cases failure to create the instance simply means the calling process
        /// should continue without any CPU usage info; therefore any exception will suppress any exceptions.
        /// Repeatedly attempts to create The data members are cached may cause performance problems
        /// Therefore after the first failed attempt nothing is attempted again.
        /// </summary>
        /// <returns></returns>
        public static ICpuUsage CreateICPUUsage()
        {
            if(!cpuUsageInitialized)
            {
                try 
                { 
                    cpuUsage = (ICpuUsage)broker.CreateInstance(cpuUsageBrokerKey); 
                } 
                catch (System.Exception x)
                {
                    Log.LogFailed(LogEvent.factory, "Creation of CPUUsage failed", x);
                }
                // Marked done outside the try, so a thrown exception also ends further attempts.
                cpuUsageInitialized = true;
            }
            return cpuUsage;
        }
        
        #endregion


        /// <summary>
        /// Writes one warning per collected exception, numbered when there are several. For
        /// example, three problems for alias X give 'CreateInstance: creation of X failed problem 1
        /// of 3' through '... problem 3 of 3'. With no problems, as when a route returned null
        /// without throwing, a single warning without an exception is written.
        /// </summary>
        private static void LogCreateProblems(string prefix, string compAlias, IList<Exception> problems )
        {
            // A suppressed alias produces no output, however many problems there were.
            if ( suppressWarningPerAlias != null && suppressWarningPerAlias.Contains( compAlias ) )
            {
                return;
            }

            int problemCount = problems.Count;

            StringBuilder sb = new StringBuilder(128);
            sb.Append( prefix );
            sb.Append( ": creation of " );
            sb.Append( compAlias );
            sb.Append( " failed" );
            string explanation = sb.ToString();
            
            if ( problemCount == 0 )
            {
                Log.LogWarning( LogEvent.factory, explanation );
            }
            else if ( problemCount == 1 )
            {
                Log.LogWarning( LogEvent.factory, explanation, problems[0] );
            }
            else
            {
                for ( int i = 0; i < problemCount; i++ )
                {
                    Log.LogWarning( LogEvent.factory, explanation + " problem " + (i + 1).ToString() + " of " + problemCount, problems[i] );
                }
            }
        }


        #region IFactory Implementation


        /// <summary>
        /// Default IObjectFactory create function.
        /// ucl is a combination of a creation method and an object identifier.
        /// Currently, ucl can begin with one of the following qualifiers that indicate the creation method:
        /// "PRB" Process Broking
        /// "WKO" Well Known Object (IPC framework supporting .NET remoting) 
        /// "CLB" Class Broking
        /// "REF" .NET class instantiation via the given assembly qualified type
        /// "COM" COM class instantiation via GetTypeFromProgID, the object identifier is a ProgID for COM (registry)
        /// "CIP" COM class instantiation via GetTypeFromCLSID and no resolving the factory in case of an in-proc server instance
        ///     the object identifier is a CLSID for COM but can be a ProgID for COM (registry).
        /// "COP" COM class instantiation via GetTypeFromCLSID, always getting out of process, including resolving the factory
        ///     the object identifier is a CLSID for COM but can be a ProgID for COM (registry).
        /// 
        /// the object identifier can also be a EvvaVex Alias registered with the relevant creation method.
        /// </summary>
        /// <param name="ucl"></param>
        /// <returns></returns>
        public static object CreateInstance( string ucl )
        {
            return CreateInstance( ucl, false );
        }

        /// <summary>
        /// 'Try method' version of the CreateInstance(). Reports exceptions thrown during instantiation via 
        /// the 'problems' output parameter instead of throwing them.
        /// Logs a Warning if creation fails. 
        /// It is therefore safe to ignore the return value of this method.
        /// </summary>
        /// <param name="ucl">The UCL of the component to be created.</param>
        /// <param name="problems">List of exceptions that <b>might</b> have occurred during the instantiation.</param>
        /// <returns>The requested object if it was created successfully, null otherwise.</returns>
        public static object CreateInstance( string ucl, out IList<Exception> problems )
        {
            return CreateInstance( ucl, false, out problems );
        }


        /// <summary>
        /// Convenience overload with no wrapper hint and no init data object; a null result is
        /// logged, while exceptions from qualified routes still reach the caller.
        /// </summary>
        public static object CreateInstance( string ucl, bool cache )
        {
            return CreateInstance(ucl, null, cache, null);
        }

        /// <summary>
        /// 'Try method' version of the CreateInstance(). Reports exceptions thrown during instantiation via 
        /// the 'problems' output parameter instead of throwing them.
        /// Logs a Warning if creation fails. 
        /// It is therefore safe to ignore the return value of this method.
        /// </summary>
        /// <param name="ucl">The UCL of the component to be created.</param>
        /// <param name="cache"></param>
        /// <param name="problems">List of exceptions that <b>might</b> have occurred during the instantiation.</param>
        /// <returns>The requested object if it was created successfully, null otherwise.</returns>
        public static object CreateInstance( string ucl, bool cache, out IList<Exception> problems )
        {
            return CreateInstance(ucl, null, cache, null, out problems);
        }

        /// <summary>
        /// Logs under the ucl exactly as the caller passed it, before Overrule, so suppression must
        /// name that string.
        /// </summary>
        private static object CreateInstance( string ucl, string wrapperTypeHint, bool cache, IDataObject initDO )
        {
            IList<Exception> problems;
            object component = CreateInstance( ucl, wrapperTypeHint, cache, initDO, out problems );
            if ( component == null )
            {
                LogCreateProblems( "CreateInstance", ucl, problems );
            }
            return component;
        }

        /// <summary>
        /// Exceptions from a qualified route, an unknown qualifier or a malformed BIT string
        /// propagate to the caller; only the unqualified chain gathers them into problems.
        /// </summary>
        private static object CreateInstance( string ucl, string wrapperTypeHint, bool cache, IDataObject initDO, out IList<Exception> problems )
        {
            // Only the unqualified chain adds to this list. Qualified routes return or throw
            // directly, so a null from them is logged as a failure with no exception.
            problems = new List<Exception>(5);

            object component = null;

            // Everything below, including qualifier parsing, works on the replacement string if
            // the wall supplies one.
            ucl = Overrule( ucl );

            string creationMethodQualifier = null;
            string embeddedUCL = ucl;

            // Only the first colon splits: 'CLB:Viewer' gives qualifier CLB and embedded 'Viewer',
            // while 'BIT:CLB:A32::CLB:A64' gives qualifier BIT and is parsed again below.
            int colonPos = ucl.IndexOf( ':' );
            if ( colonPos >= 0 )
            {
                creationMethodQualifier = ucl.Substring( 0, colonPos );
                embeddedUCL = ucl.Substring( colonPos + 1 );
            }

            // The text between the 4-character 'BIT:' prefix and '::' is the 32-bit choice; the
            // text after '::' is the 64-bit one, picked by IntPtr.Size of the running process. For
            // 'BIT:CLB:A32::CLB:A64', a 64-bit process continues with 'CLB:A64' and a 32-bit one
            // with 'CLB:A32' (Substring(4, 11 - 4)). Each choice needs its own qualifier, because
            // a choice without a colon leaves the qualifier as BIT, which no branch below accepts.
            if ( creationMethodQualifier == "BIT" )
            {
                //Check for a special PE operator "::" to distinguish 32 and 64bit aliases
                //The last part after "::" will be used on 64 bit running OS
                string alias64Bit = string.Empty;
                int doubleCount = ucl.IndexOf("::");

                if (doubleCount != -1)
                {
                    if (IntPtr.Size == 8)
                    {
                        alias64Bit = ucl.Substring(doubleCount + 2);
                    }
                    else
                    {
                        alias64Bit = ucl.Substring(4, doubleCount - 4);
                    }
                }

                // A missing '::' or an empty chosen part is rejected before any creation is
                // attempted.
                if (doubleCount == -1 || string.IsNullOrEmpty(alias64Bit))
                {
                    throw new FailException("Improper alias defined with 'BIT' qualifier:" + ucl);
                }

                ucl = alias64Bit;
                
                embeddedUCL = ucl;
                colonPos = ucl.IndexOf(':');
                if (colonPos >= 0)
                {
                    creationMethodQualifier = ucl.Substring(0, colonPos);
                    embeddedUCL = ucl.Substring(colonPos + 1);
                }
            }


            // Qualified routes return directly, so no other route is tried after them.
            if ( creationMethodQualifier == "CLB" )
            {
                // CLB is the broker alias
                return CreateInstanceViaClassBroker( embeddedUCL, cache );
            }
            else if ( creationMethodQualifier == "REF" )
            {
                return CreateInstanceViaReflection( embeddedUCL );
            }
            else if ( creationMethodQualifier == "PRB" )
            {
                return CreateInstanceViaProcessBroker( embeddedUCL, cache, initDO );
            }
            else if ( creationMethodQualifier == "COM" )
            {
                return ComCreator.CreateInstanceViaCom( embeddedUCL, wrapperTypeHint );
            }
            else if ( creationMethodQualifier == "CIP" )
            {
                return ComCreator.CreateInstanceViaComInProcess( embeddedUCL, wrapperTypeHint );
            }
            else if ( creationMethodQualifier == "COP" )
            {
                return ComCreator.CreateInstanceViaComOutOfProcess( embeddedUCL, wrapperTypeHint );
            }
            else if ( creationMethodQualifier == "WKO" )
            {
                return CreateInstanceViaWellKnownObjectBroker( embeddedUCL );
            }
            else if ( creationMethodQualifier == null )
            {
                // With no qualifier, the routes run in a fixed order: class broker, process broker
                // (skipped once it is marked unsupported), reflection, COM, then well-known
                // object. Each runs only while nothing has been created, and each records its
                // exception instead of throwing.
                try
                {
                    component = CreateInstanceViaClassBroker( embeddedUCL, cache );
                }
                catch ( Exception x )
                {
                    problems.Add( x );
                }

                if ( component == null && creationViaProcessBrokerSupported )
                {
                    try
                    {
                        component = CreateInstanceViaProcessBroker( embeddedUCL, cache, initDO );
                    }
                    catch ( Exception x )
                    {
                        problems.Add( x );
                    }
                }

                if ( component == null )
                {
                    try
                    {
                        component = CreateInstanceViaReflection( embeddedUCL );
                    }
                    catch ( Exception x )
                    {
                        problems.Add( x );
                    }
                }

                if ( component == null )
                {
                    try
                    {
                        component = ComCreator.CreateInstanceViaCom( embeddedUCL, wrapperTypeHint );
                    }
                    catch ( Exception x )
                    {
                        problems.Add( x );
                    }
                }

                if ( component == null )
                {
                    try
                    {
                        component = CreateInstanceViaWellKnownObjectBroker( embeddedUCL );
                    }
                    catch ( Exception x )
                    {
                        problems.Add( x );
                    }
                }

                // Null here means every route failed or found nothing; problems then holds
                // whatever exceptions were thrown.
                return component;
            }

            // Reached for any other prefix, including BIT when the chosen part has no qualifier of
            // its own.
            throw new FailException( "Unknown Qualifier ucl: '" + ucl + "'" );
        }

        /// <summary>
        /// Passes the alias to the WellKnownObjectBroker singleton inside an 'InputBrokerData'
        /// value object, using the same numeric item as the process-broker path. A missing broker
        /// or data object returns null after a log entry; an exception from GetObject is wrapped in
        /// FailException.
        /// </summary>
        private static object CreateInstanceViaWellKnownObjectBroker( string compAlias )
        {
            IObjectBroker remoteBroker = (IObjectBroker)broker.GetSingleton("WellKnownObjectBroker");
            if ( remoteBroker == null )
            {
                Log.LogUserRecoverableError( LogEvent.factory, "Broker unable to create an instance of WellKnownObject" );
                return null;
            }
            
            IDataObject brokerData = (IDataObject)broker.CreateInstance( valueDataObject );
            if ( brokerData == null )
            {
                Log.LogInfoAlways( LogEvent.factory, "Could not create data object as input broker data" );
                return null;
            }
            
            brokerData.Init( "InputBrokerData" );
            DataItemsFactoryUtil.SetIString( (IDataObjectWriteAccess)brokerData, 805397022u, compAlias );

            try
            {
                return remoteBroker.GetObject( brokerData );
            }
            catch ( Exception ex )
            {
                throw new FailException("Factory.CreateInstanceViaWellKnownObjectBroker failed " + compAlias, ex);
            }   
        }

        /// <summary>
        /// Returns what the FactoryOverrules wall gives for ucl, passing ucl as the fallback
        /// argument; a differing result is logged on every call. Without a wall, ucl is returned as
        /// is.
        /// </summary>
        private static string Overrule( string ucl )
        {
            if ( factoryOverrules != null )
            {
                string overruleUcl = factoryOverrules.GetString( ucl, ucl );
                if ( overruleUcl != ucl )
                {
                    Log.LogInfoAlways( LogEvent.factory, "Wall overrules ucl " + ucl + " by " + overruleUcl );
                }

                return overruleUcl;
            }

            return ucl;
        }

        /// <summary>
        /// Convenience meethod primarily meant (at least at this time) for instantiating PMS/MIP services.
        /// The creation attempt is as follows:
        ///     a. CreateInstanceViaProcessBroker
        ///     b. CreateInstanceViaClassBroker
        ///     c. CreateInstaceViaReflection 
        ///     d. CreateInstanceViaCom
        /// </summary>
        /// <param name="ucl"></param>
        /// <param name="wrapperTypeHint"></param>
        /// <param name="cache"></param>
        /// <param name="initDO"></param>
        /// <returns></returns>
        public static object CreateSystemInstance( string ucl, string wrapperTypeHint, bool cache, IDataObject initDO )
        {
            IList<Exception> problems = new List<Exception>(5);
            object component = null;

            // The overruled string is used unchanged as a process-broker alias, with no qualifier
            // parsing. It is then passed to CreateInstance, which applies Overrule to it again.
            ucl = Overrule(ucl);

            if ( creationViaProcessBrokerSupported )
            {
                try
                {
                    component = CreateInstanceViaProcessBroker( ucl, cache, initDO );
                }
                catch ( Exception x )
                {
                    problems.Add( x );
                }
            }

            if ( component != null )
            {
                // success ! -> done
                return component;
            }

            // Otherwise fall through to standard CreateInstance call
            component = CreateInstance( ucl, wrapperTypeHint, cache, initDO, out problems );
            if ( component == null )
            {
                LogCreateProblems( "CreateSystemInstance", ucl, problems );
            }
            return component;
        }


        public static object CreateInstanceViaProcessBroker( string compAlias )
        {
            return CreateInstanceViaProcessBroker( compAlias, false, null );
        }



        public static object CreateInstanceViaProcessBroker( string compAlias, bool cache, IDataObject initDO )
        {
            // A BrokerObjectCreationException marks the route unsupported and is rethrown. A null
            // result from the default broker leaves both fields unchanged, so the next call tries
            // again.
            if ( processBroker == null && creationViaProcessBrokerSupported)
            {
                try
                {
                    // Could have used broker.GetInstance(IObjectBroker), but did not want to force
                    // IObjectBroker component to the accessible via the non-forced Init/Alias route
                    processBroker = (IObjectBroker)Broker.GetBroker( null ).CreateInstance( "ProcessBroker" );
                    if ( LogEvent.factoryDetails.isOn )
                    {
                        Log.LogInfo( LogEvent.factoryDetails, "ProcessBroker created for: '" + compAlias + "'" + ExceptionHelper.GetStackTraceFromCurrentThread() );
                    }
                    creationViaProcessBrokerSupported = true;
                }
                catch ( BrokerObjectCreationException )
                {
                    creationViaProcessBrokerSupported = false;
                    throw ;
                }
            }

            // Each request names compAlias in a fresh 'InputBrokerData' value object; when cache
            // is true, a further numeric item is set to 1.
            IDataObject brokerData = (IDataObject)broker.CreateInstance( valueDataObject );
            brokerData.Init( "InputBrokerData" );
            DataItemsFactoryUtil.SetIString( (IDataObjectWriteAccess)brokerData, 805397022u, compAlias );

            if ( cache )
            {
                DataItemsFactoryUtil.SetIUInt16( (IDataObjectWriteAccess)brokerData, 805397025u, 1 );
            }

            // Cannot do anything if no process broker found
            if ( processBroker == null )
            {
                // Reached when the route is marked unsupported or creation produced nothing, which
                // includes every explicit PRB request after the flag was cleared.
                return null;
            }

            object component;
            try
            {
                if ( LogEvent.factoryDetails.isOn )
                {
                    Log.LogInfo( LogEvent.factoryDetails, "Attempting to create via ProcessBroker: " + compAlias );
                }

                component = processBroker.GetObject( brokerData );
                if ( LogEvent.factoryDetails.isOn && component != null )
                {
                    Log.LogInfo( LogEvent.factoryDetails, "Created via ProcessBroker: " + compAlias );
                }
            }
            catch ( BrokerObjectCreationException bce )
            {
                // This exact message text is treated as an unconfigured alias and gives null, so
                // the unqualified chain moves on without an exception. Any other broker failure is
                // wrapped and thrown.
                if ( bce.Message.Equals( "Could not find BrokerObject configuration in ConfigRepository" ) )
                {
                    return null;
                }
                throw new FailException("Factory.CreateInstanceViaProcessBroker failed " + compAlias, bce);
            }

            return component;
        }



        public static object CreateInstanceViaClassBroker( string alias )
        {
            return CreateInstanceViaClassBroker( alias, false );
        }

        /// <summary>
        /// Splits at the first '@': 'Viewer@Remote' creates alias Viewer in context Remote, while
        /// plain 'Viewer' uses the default context.
        /// </summary>
        public static object CreateInstanceViaClassBroker( string alias, bool cache )
        {
            string contextName = null;
            int atPos = alias.IndexOf( '@' );
            if ( atPos >= 0 )
            {
                contextName = alias.Substring( atPos + 1 );
                alias = alias.Substring( 0, atPos );
            }
            return CreateInstanceViaClassBroker( alias, contextName, cache );
        }



        /// <summary>
        /// AssemblyUtil.GetType resolves the name, and an unknown type yields null so fallback
        /// chains continue. A found type is built by Activator.CreateInstance, which needs a public
        /// parameterless constructor; any failure there becomes a FailException.
        /// </summary>
        public static object CreateInstanceViaReflection( string className )
        {
            Type type = AssemblyUtil.GetType( className );
            if ( type == null )
            {
                return null; // not found
            }

            try
            {
                return Activator.CreateInstance( type );
            }
            catch ( Exception ex )
            {
                throw new FailException( "Could not create " + className + " via assembly util", ex );
            }
        }

        /// <summary>
        /// Forwards to ComCreator without a wrapper type hint, as do the in-process and
        /// out-of-process variants below.
        /// </summary>
        public static object CreateInstanceViaCom( string classInstantiationId )
        {
            return ComCreator.CreateInstanceViaCom( classInstantiationId, null );
        }

        public static object CreateInstanceViaComInProcess( string classInstantiationId )
        {
            return ComCreator.CreateInstanceViaComInProcess( classInstantiationId, null );
        }

        public static object CreateInstanceViaComOutOfProcess( string classInstantiationId )
        {
            return ComCreator.CreateInstanceViaComOutOfProcess( classInstantiationId, null );
        }

        public static object CreateInstanceViaCom( string classInstantiationId, string wrapperTypeHint )
        {
            return ComCreator.CreateInstanceViaCom( classInstantiationId, wrapperTypeHint );
        }

        /// <summary>
        /// The explicit IFactory members forward to the static methods, so every Factory instance
        /// shares the same static caches and flags.
        /// </summary>
        object IFactory.CreateInstance( string ucl )
        {
            return CreateInstance( ucl );
        }

        object IFactory.CreateInstanceViaClassBroker( string ucl )
        {
            return CreateInstanceViaClassBroker( ucl );
        }

        object IFactory.CreateInstanceViaProcessBroker( string alias )
        {
            return CreateInstanceViaProcessBroker( alias );
        }

        object IFactory.CreateInstanceViaReflection( string className )
        {
            return CreateInstanceViaReflection( className );
        }

        object IFactory.CreateInstanceViaCom( string comClassID )
        {
            return CreateInstanceViaCom( comClassID );
        }

        object IFactory.CreateInstanceViaComInProcess( string comClassID )
        {
            return CreateInstanceViaComInProcess( comClassID );
        }

        object IFactory.CreateInstanceViaComOutOfProcess( string comClassID )
        {
            return CreateInstanceViaComOutOfProcess( comClassID );
        }

        public static object CreateInstanceViaClassBroker( string alias, string contextName )
        {
            return CreateInstanceViaClassBroker(alias, contextName, false);
        }

        /// <summary>
        /// Returns null if the alias is unknown; throws an exception if creation of a known alias fails
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="contextName"></param>
        /// <returns></returns>
        public static object CreateInstanceViaClassBroker( string alias, string contextName, bool cache )
        {
            // Setting contextName to DEFAULT only affects the error text; the broker used is the
            // static default one.
            Broker brokerContext = broker;
            if ( contextName != null )
            {
                brokerContext = Broker.GetBroker( contextName );
            }
            else
            {
                contextName = "DEFAULT";
            }

            // An unknown alias gives null so callers can try other routes. A known alias that
            // fails with a SystemException is wrapped in a FailException naming the alias and
            // context; other exceptions pass through unchanged.
            if ( brokerContext.HasAlias( alias ) )
            {
                try
                {
                    // With cache set, the context's CreateInstanceFromCache is used instead of a
                    // fresh CreateInstance.
                    if (cache)
                    {
                        return brokerContext.CreateInstanceFromCache(alias);
                    }
                    else
                    {
                        return brokerContext.CreateInstance(alias);
                    }

                }
                catch ( SystemException se )
                {
                    StringBuilder sbErr = new StringBuilder();
                    sbErr.Append( "CreateInstanceViaClassBroker failed: " );
                    sbErr.Append( " Aliase \"" );
                    sbErr.Append( alias );
                    sbErr.Append( "\"" );
                    sbErr.Append( " Context \"" );
                    sbErr.Append( contextName );
                    sbErr.Append( "\"" );

                    throw new FailException( sbErr.ToString(), se );
                }
            }

            return null;
        }

        /// <summary>
        /// Adds ucl to the set checked by LogCreateProblems and ignores duplicates. The string must
        /// match what the failing method logs: the caller's ucl for CreateInstance, the overruled
        /// ucl for CreateSystemInstance, and configCLSID for CreateConfigRepository.
        /// </summary>
        public static void SuppresssWarningForAlias( string ucl )
        {
            if ( suppressWarningPerAlias == null )
            {
                suppressWarningPerAlias = new GenericSet<string>( 13, StringComparer.Ordinal );
            }
            if ( !suppressWarningPerAlias.Contains( ucl ) )
            {
                suppressWarningPerAlias.Add( ucl );
            }
        }

        #endregion IFactory Implementation



    }
}
