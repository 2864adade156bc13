/*
 * Reads configuration objects such as repositories, performers, systems and local defaults from
 * one process-wide configuration repository, and forwards store and delete calls to it. The static
 * constructor bootstraps and creates the shared repository once; each instance opens its own query
 * connection to it, and the first instance built in the process seeds the UID generator from
 * system attributes. A static hashtable keeps whole-type query results, and a static tick
 * timestamp is bumped whenever an instance saves, clears or replaces the repository. Most reads
 * compare the instance's copy of that timestamp first and, when it differs, clear their own
 * connection's cache before querying. Lookups build an equality expression through the
 * connection's factories, run it through QueryHelper, and return the first match, logging when
 * several match.
 */
using System;
using System.Collections;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.Config.Setting;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// This class contains configuration references that are access abstracted from the MIP.
    /// </summary>
    /// <remarks>
    /// To get the instance of Configuration Access Layer(CAL)
    /// Please make use of <see cref="ConfigurationAccessLayer.Instance"/> property, instead on Broker. Broker based
    /// instances of the CAL makes the CAL Singleton bound. It needs to be a multi-instance bound. As Broker alias are being
    /// reused across sessions of the AeU for the same process which might cause issues in upcoming CAL instances to reflect
    /// the latest configuration changes.
    /// this class helpes in dynamic resolution of CAL class for various scnearios (eg. new interface implementation by default)
    /// </remarks>
    [Private.Interfaces.Utilities.ControlledByTqtAttribute("This private class/interface will become public. Breaking changes need review by TQT.")]
    public class ConfigurationAccessLayer : IConfigurationAccessLayer, ISaveCache, IManageCache, IDataStore, IDataDelete
    {
        /// <summary>
        /// Broker aliases picked by NewInstance: the database alias is used only when the
        /// repository is the database type and the version check there finds no mismatch; otherwise
        /// the general alias is used.
        /// </summary>
        private const string dbConfigAlias = "IDbConfigurationAccessLayer";
        private const string configAlias = "IConfigurationAccessLayer";

        /// <summary>
        /// Taken from queryConnection's factory; the two are always replaced together in the
        /// ConfigurationRepositoryFile setter and restored together when that setter fails.
        /// </summary>
        protected IDataQueryExpressionFactory expressionFactory;
        private string context;
        private IBroker contextBroker;
        /// <summary>
        /// Shared by every instance. It is set under the type lock in InitializeConfigRepository
        /// and replaced in the ConfigurationRepositoryFile setter; each instance still queries
        /// through the connection it opened itself.
        /// </summary>
        protected static IDataRepository configRepository = null;
        /// <summary>
        /// Set once, right after the repository is first created, by an exact ordinal comparison of
        /// the repository's runtime type name; NewInstance reads it to choose the broker alias.
        /// </summary>
        protected static bool isDbConfigRepository = false;
        /// <summary>
        /// This connection is cast to many interfaces across the class (query evaluation, value
        /// factory, query items factory, save and manage cache, store, delete, dictionary,
        /// repository connection), so the object the repository returns must implement all of them
        /// or the matching call throws InvalidCastException.
        /// </summary>
        protected IDataQueryEvaluate queryConnection;
        //make cache available to all instances of Configuration Access Layer (CAL)
        // does not need to sync mutually - can sync by time stamp have the option of being able to sync on the cache, without
        // having to issue a new query
        // this allows a "media sharing scenario where a series of activations can work on the same cache, but a reset (flush) will synchronize the
        // state, so activations (adapters) (or  retests) can always be sure that they are using cached state of the time of the last reset (flush).
        protected static Hashtable cache = new Zentevik.EvvaVex.Private.Base.Utilities.Collections.CachedHashtable();
        /// <summary>
        /// Ticks of DateTime.Now at the last save, clear or file swap, and 0 until then. An
        /// instance whose instanceResetTime differs knows another instance has reset shared state
        /// since it last synchronized.
        /// </summary>
        protected static long resetTime = 0L;
        //instance timer that allows instance to synchronize cache with static cache
        protected long instanceResetTime;
        /// <summary>
        /// Holds the bootstrap result; assigning it in the static constructor makes bootstrapping
        /// run before the repository is created.
        /// </summary>
        private static readonly bool bootStrapped;

        /// <summary>
        /// Copying the current timestamp makes a new instance start in sync, so its first guarded
        /// read does not clear the cache of the connection it has just opened.
        /// </summary>
        private void InitBlock()
        {
            instanceResetTime = resetTime;
        }

        /// <summary>
        /// Runs once, before the first use of the type. If bootstrapping or repository creation
        /// throws here, the type initializer fails and every later access to the class throws
        /// TypeInitializationException.
        /// </summary>
        static ConfigurationAccessLayer()
        {
            // Bootstrapping comes first so that the factory used by InitializeConfigRepository can
            // work.
            bootStrapped = Base.Utilities.BootStrapping.BootStrap.Init();
			InitializeConfigRepository();
        }

		/// <summary>
		/// Double-checked creation: the outer test skips the lock on the common path (Instance
		/// calls this each time), and the inner test under the type lock stops two threads from
		/// both creating a repository. The field is assigned only after Init or the fallback Init
		/// has returned.
		/// </summary>
		public static void InitializeConfigRepository()
		{
			if (configRepository == null)
			{
				lock (typeof(ConfigurationAccessLayer))
				{
					if (configRepository == null)
					{
						// The first attempt initializes the factory-made repository with a null
						// data object, so it uses whatever default location the repository itself
						// chooses.
						IDataRepository repository = Base.Utilities.Brokering.Factory.CreateConfigRepository();
                        try
                        {
						    repository.Init(null);
                        }
                        catch(FailException)
                        {
                            // If the backdoor defined in the user profile is active then try to use the dummy XML registry 
                            // to overcome the 'missing registry' problem.
                            if (SystemConstants.BackDoors && @"TRUE".Equals(Environment.ExpandEnvironmentVariables(@"%USE_DUMMY_CONFIG%"), StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Fallback runs only when SystemConstants.BackDoors is set and
                                // USE_DUMMY_CONFIG expands to "true" in any case. When the
                                // variable is unset, ExpandEnvironmentVariables leaves the text
                                // "%USE_DUMMY_CONFIG%" unchanged, which does not match, so the
                                // exception is rethrown. A fresh repository is created rather than
                                // reusing the one whose Init failed.
                                repository = Base.Utilities.Brokering.Factory.CreateConfigRepository();
                                // The data object carries the system URI pointing at the fallback
                                // XML registry; it is cast both as a writer and as an IDataObject,
                                // so the broker's object must implement both.
                                IDataObjectWriteAccess configWriteAccess = (IDataObjectWriteAccess)Base.Utilities.Brokering.Broker.CreateInstance("IDataObject", null);
                                ((IDataObject)configWriteAccess).Init(@"ConfigurationObject");
                                configWriteAccess.SetString(Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.SystemUri.Value, DataType.cString, -1, new string[] { @"InformationModels/Config/DummySetupRegistry.xml" });
                                repository.Init((IDataObject)configWriteAccess);
                            }
                            else
                            {
                                // The bare throw keeps the original stack; when reached from the
                                // static constructor it surfaces as TypeInitializationException.
                                throw;
                            }
                        }
                        configRepository = repository;
                        // Ordinal, whole-string match on the full type name, so a subclass or a
                        // renamed type counts as not being the database repository.
                        isDbConfigRepository = String.Compare(configRepository.GetType().ToString(), "Zentevik.EvvaVex.Private.Services.ConfigDataBase.ConfigDataRepository", StringComparison.InvariantCulture) == 0;
					}
				}
			}
        }
		/// <summary>
		/// Order matters: InitBlock syncs the timestamp, the connection is opened, and only then
		/// can the expression factory be read from it. The context is always "DEFAULT", and its
		/// broker is kept for the ConfigurationRepositoryFile setter.
		/// </summary>
		protected ConfigurationAccessLayer()
        {
            InitBlock();
            // Depends on configRepository already being set, which the static constructor and
            // Instance ensure before any instance is built.
            queryConnection = (IDataQueryEvaluate)configRepository.ConnectToRepository();
            // Get the current context
            context = ("DEFAULT");
            contextBroker = Base.Utilities.Brokering.Broker.GetBroker(context);

            expressionFactory = ((IGetDataQueryExpressionFactory)queryConnection).DataQueryExpressionFactory;
            
            // Only the first instance built while the generator is uninitialized reads the UIDs.
            // Because GetSystemAttribute is virtual, a subclass override runs here before the
            // subclass constructor body.
            if (!DicomUIDGenerator.Initialized)
            {
                try
                {

                    // Passing required as true makes a missing attribute throw SystemException,
                    // which the catch below turns into InitializationException, so construction
                    // fails outright.
                    string organizationRootUID = ((IString)GetSystemAttribute(131090u, true)).Value;

                    // This attribute is optional: when it is missing, a warning is logged and null
                    // is passed to Init.
                    IString implementationBaseUIDAttr = (IString)GetSystemAttribute(1576960u, false);
                    string implementationBaseUID = null;
                    if (implementationBaseUIDAttr != null)
                    {
                        implementationBaseUID = implementationBaseUIDAttr.Value;
                    } 
                    else
                    {
                        // log a warning
                        string logMsg = @"The system attribute " + Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.Tag.ToString(1576960u) + @" missing";
                        Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, logMsg);
                    }

                    DicomUIDGenerator.Init(organizationRootUID, implementationBaseUID);
                }
                catch(SystemException e)
                {
                    throw new InitializationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// To get the instance of Configuration Access Layer(CAL)
        /// It is not advised to use Broker to create new instances of CAL
        /// </summary>
        /// <remarks>
        /// <para>If there is change in the Configuration Repository from XML datastore to SQL Datastore the CAL instance newly obtained
        /// from <see cref="ConfigurationAccessLayer.Instance"/> shall use SQLDataAccess for its querying.
        /// like-wise if there is a new CAL implementation and a new configuration implemented to use the new CAL (in a seperate dll) then,
        /// the instance of newly obtained <see cref="ConfigurationAccessLayer.Instance"/> CAL shall use the new CAL Implementation.
        /// </para>
        /// </remarks>
        public static ConfigurationAccessLayer Instance
        {
            // Each read builds a new instance rather than returning a shared one. It first calls
            // InitializeConfigRepository, which creates the repository if the field is still null.
            get
            {
                InitializeConfigRepository();
                return new ConfigurationAccessLayer();
            }
        }

        /// <summary>
        /// this method does retun new instance Configuration access layer (CL object)
        /// and shall return:
        /// 1. Database version of the CAL if the configuration repository is database implementation
        /// and if the database configuration implementation library is being used 
        /// 2. Xml version of the Configuration Access layer if the configuration repository is
        /// a dummy configuration repository or dummy database configuration
        /// </summary>
        public static ConfigurationAccessLayer NewInstance()
        {
            // Unlike Instance, the object comes from the broker by alias, so what is returned is
            // whatever the broker registers under that alias.
            ConfigurationAccessLayer configurationAccessLayer = null;
            Version configRepoversion = configRepository.GetType().Assembly.GetName().Version;
            Version thisAssemblyVersion = typeof(ConfigurationAccessLayer).Assembly.GetName().Version;
            // isMock is true only when the host system is configured and the repository's assembly
            // version differs from this class's assembly. In that case, or when the repository is
            // not the database type, the general alias is used.
            bool isMock = Base.Utilities.Brokering.HostSystem.IsConfigured && (configRepoversion != thisAssemblyVersion); // the local asm is different from the remote/configured asm
            string cAlias = null;
            if (isDbConfigRepository && !isMock)
            {
                cAlias = dbConfigAlias;
            }
            else
            {
                cAlias = configAlias;
            }
            try
            {
                // The cast requires the broker object to derive from this class. Any failure,
                // including InvalidCastException, is logged with the alias and rethrown unchanged.
                configurationAccessLayer = (ConfigurationAccessLayer)Base.Utilities.Brokering.Broker.GetBroker(null).GetSingleton(cAlias);
            }
            catch (Exception e)
            {
                Base.Utilities.Logging.Log.LogUserRecoverableError(LogEvent.unknown, @"Error creating CAL (" + cAlias + @") using Broker", e);
                throw;
            }
            return configurationAccessLayer;
        }

        /// <summary>
        /// Set a new configuration file. May throw an exception if there are errors in the new configuration file.
        /// </summary>
        public virtual string ConfigurationRepositoryFile
        {
            // Locks this instance, then the repository current on entry, the same order used by
            // SaveCache and ClearCache. A null value returns at once without changing anything.
            set
            {
                lock (this)
                {
                    lock (configRepository) // Prevent multiple transaction from overlapping each other
                    {
                        // Snapshot of the three related fields, so the catch can put back a
                        // working repository, connection and factory if any step below fails.
                        IDataRepository previousRepository = configRepository;
                        IDataQueryEvaluate previousConnection = queryConnection;
                        IDataQueryExpressionFactory previousFactory = expressionFactory;
                        try
                        {
                            if (value == null)
                                return;

                            // Cleared before the rebuild; readers on other threads that do not
                            // take these locks can see null here until the rebuild finishes or is
                            // rolled back.
                            queryConnection = null;
                            expressionFactory = null;
                            configRepository = null;

                            IDataObject configDataObject = null;

                            // The data object carries the new file path as its system URI, in the
                            // same way as the dummy-registry fallback at startup.
                            configDataObject = (IDataObject)contextBroker.CreateInstance(@"IDataObject");
                            configDataObject.Init(null);

                            String[] FileName = new string[] { value };
                            ((IDataObjectWriteAccess)configDataObject).SetString(Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.SystemUri.Value, DataType.cString, -1, FileName);

                            // Created through the broker alias "ConfigurationRepository" in the
                            // "DEFAULT" context, not through the factory used in
                            // InitializeConfigRepository.
                            configRepository = (IDataRepository)Base.Utilities.Brokering.Broker.CreateInstance(@"ConfigurationRepository", @"DEFAULT");

                            configRepository.Init(configDataObject);

                            queryConnection = (IDataQueryEvaluate)configRepository.ConnectToRepository();
                            expressionFactory = ((IGetDataQueryExpressionFactory)queryConnection).DataQueryExpressionFactory;

                            // The new cache and timestamp make other instances clear their
                            // connection caches on their next guarded read. This instance takes
                            // the new timestamp directly because its connection is already fresh.
                            cache = new Zentevik.EvvaVex.Private.Base.Utilities.Collections.CachedHashtable();
                            resetTime = DateTime.Now.Ticks;
                            instanceResetTime = resetTime;
                        }
                        catch (Exception e)
                        {
                            configRepository = previousRepository;
                            queryConnection = previousConnection;
                            expressionFactory = previousFactory;
                            Base.Utilities.Logging.Log.LogUserRecoverableError(LogEvent.configComposeSettingsException, @"Error in using new configuration file: " + e.Message, e);
                            // SystemException and its subtypes, such as ArgumentException, are
                            // rethrown as they are; anything else is wrapped in FailException.
                            // Either way the previous repository stays active.
                            if (e is SystemException)
                            {
                                throw;
                            }
                            throw new FailException(e.Message, e);
                        }
                    }
                }
            }
        }

        #region ISaveCache Members

        /// <summary>
        /// Asks this instance's connection to save its cache, then discards the shared type cache
        /// and bumps the timestamp so other instances resync on their next guarded read.
        /// </summary>
        public virtual void SaveCache()
        {
            Base.Utilities.Logging.Log.LogInfo(LogEvent.cache, @"saving Config Cache: " + this);
            lock (this)
            {
                lock (configRepository)
                {
                    ((ISaveCache)queryConnection).SaveCache();
                    cache = new Zentevik.EvvaVex.Private.Base.Utilities.Collections.CachedHashtable();
                    resetTime = DateTime.Now.Ticks;
                    instanceResetTime = resetTime;
                }
            }
        }

        #endregion

        #region IManageCache Members

        /// <summary>
        /// Same reset as SaveCache, but the connection cache is cleared instead of saved. The
        /// audit-trail configuration is then re-read under the same locks, so it reflects the
        /// cleared state.
        /// </summary>
        public virtual void ClearCache()
        {
            Base.Utilities.Logging.Log.LogInfo(LogEvent.cache, @"clearing Config Cache: " + this);
            lock (this)
            {
                lock (configRepository)
                {
                    ((IManageCache)queryConnection).ClearCache();
                    cache = new Zentevik.EvvaVex.Private.Base.Utilities.Collections.CachedHashtable();
                    resetTime = DateTime.Now.Ticks;
                    instanceResetTime = resetTime;
                    // update the audittrail configuration para
                    Base.Utilities.Audit.AuditTrailUtil.InitAuditTrailConfig(false);
                }
            }
        }

        /// <summary>
        /// This method clears the cacahe thread-safely, ONLY FOR THIS CAL INSTANCE
        /// </summary>
        protected void MyClearCache()
        {
            // Clears only this instance's connection cache and adopts the current timestamp. The
            // shared cache and resetTime are left alone, so other instances are not affected, and
            // only this instance is locked.
            Base.Utilities.Logging.Log.LogInfo(LogEvent.cache, @"synchronizing Config Cache: " + this);
            // perform "silent" sync with static cache timestamp reset
            lock (this) // needs to be synchronized 
            {
                ((IManageCache)queryConnection).ClearCache();
                instanceResetTime = resetTime;
            }
        }
        #endregion

        #region IConfigurationAccessLayer Members

        /// <summary>
        /// Returns null when nothing matches or when the query fails inside QueryHelper; when
        /// several repositories share the ID, the first is returned after a warning.
        /// </summary>
        public virtual IDataObject GetRepositoryDefinition(string repositoryID)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            // The comparison value is created by the connection's own value factory for the
            // attribute, then filled in; expressions are built from values of that connection.
            IString repositoryIDString = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, RepositoryID.Value, null);
            repositoryIDString.Value = repositoryID;
            IDataQueryExpression expr = expressionFactory.Equals(RepositoryID.Value, repositoryIDString);
            // Because an expression is given, QueryHelper never returns the cached list directly
            // here; if a full "Repository" list is cached, the search is limited to those objects.
            IList objects = QueryHelper(@"Repository", expr);
            if (objects == null || objects.Count == 0)
                return null;
            if (objects.Count > 1)
            {
                Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"Duplicate repository ID for " + repositoryID + " . Please check if two or more repositories with same RepositoryID are configured.");
            }
            return (IDataObject)objects[0];
        }

        /// <summary>
        /// All Performers who define pool objects are returned
        /// </summary>
        public virtual IList PerformerObjectTypes
        {
            get
            {
                // Returns every Performer object with no filter, or null when the query fails.
                if (instanceResetTime != resetTime)
                    MyClearCache();
                return GetObjectTypeDefinitions(@"Performer");
            }
        }

        /// <summary>
        /// All defined repositories are returned
        /// </summary>
        public virtual IList RepositoryDefinitions
        {
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                return GetObjectTypeDefinitions(@"Repository");
            }
        }

        /// <summary>
        /// Same lookup pattern as GetRepositoryDefinition, matching on the performer ID attribute;
        /// null when there is no match, first match on duplicates.
        /// </summary>
        public virtual IDataObject GetPerformerObjectType(string performerID)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            IString performerIDString = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, Public.Base.Foundation.ToolKit.DataAccess.PerformerID.Value, null);
            performerIDString.Value = performerID;
            IDataQueryExpression expr = expressionFactory.Equals(Public.Base.Foundation.ToolKit.DataAccess.PerformerID.Value, performerIDString);
            IList performer = QueryHelper(@"Performer", expr);
            if (performer == null || performer.Count == 0)
                return null;
            if (performer.Count > 1)
            {
                Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"Duplicate performer ID for " + performerID + " . Please check if two performers with same PerformerID or AliasName are configured.");
            }
            return (IDataObject)performer[0];
        }

        /// <summary>
        /// Matches on performer type; when several performers share a type, the first returned by
        /// the query is used after a warning.
        /// </summary>
        public virtual IDataObject GetPerformerOfType(string performerType)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            IString performerTypeString =
                (IString)valueFactory.CreateDataAttributeValue(DataType.cString, PerformerType.Value, null);
            performerTypeString.Value = performerType;
            IDataQueryExpression expr = expressionFactory.Equals(PerformerType.Value, performerTypeString);
            IList performer = QueryHelper(@"Performer", expr);
            if (performer == null || performer.Count == 0)
                return null;
            if (performer.Count > 1)
            {
                Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"Duplicate performer Type for " + performerType + " . Please check if two or more performers with same performer type are configured.");
            }
            return (IDataObject)performer[0];
        }

        //SCP changes
        public virtual IList DICOMSCPPerformers
        {
            get
            {
                // Passing null makes the private overload use an always-true expression, so all
                // such performers are returned, or null if the query fails.
                if (instanceResetTime != resetTime)
                    MyClearCache();
                // note: GetAll
                IList performers = QueryHelper(@"DICOMSCPPerformer", null);
                return performers;
            }
        } 

        //SCP changes
        public virtual IDataObject LocalDICOMSCPPerformer
        {
            // Chains LocalRepositoryID, LocalDICOMNetworkRepository and LocalDefaults; a missing
            // link anywhere gives null. The repository ID value read from the configuration is
            // reused directly as the comparison value, and the first matching performer is
            // returned without a duplicate check.
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                // get the RepositoryID of the LocalDICOMRepository
                IDataAttributeValue repID = LocalRepositoryID;
                if (repID == null)
                    return null;

                // find the SCP performer which SCPforRepository is LocalDICOMRepository
                IDataQueryExpression expr = expressionFactory.Equals(805376134u, repID);
                IList performers = QueryHelper(@"DICOMSCPPerformer", expr);
                if (performers == null || performers.Count == 0)
                    return null;
                return (IDataObject)performers[0];
            }
        }

        public virtual IDataObject LocalDICOMPrintRepository
        {
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                IDataAttributeValue repID = LocalRepositoryID;
                if (repID == null)
                    return null;

                // Same chain as LocalDICOMSCPPerformer, but matched on a different attribute and
                // with a warning when more than one print repository matches.
                IDataQueryExpression expr = expressionFactory.Equals(805376132u, repID);
                IList printRepositories = QueryHelper(@"DICOMPrintRepository", expr);
                if (printRepositories == null || printRepositories.Count == 0)
                    return null;
                if (printRepositories.Count > 1)
                {
                    Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"More than One LocalDICOMPrintRepository configured");
                }
                return (IDataObject)printRepositories[0];
            }
        }

        /// <summary>
        /// The Local DICOMNetwork Repository instance. 
        /// It will return null if the Local Repository Id node is missing in setup registory or
        /// the repository instance of the local repository cannot be obtained.
        /// </summary>
        public virtual IDataObject LocalDICOMNetworkRepository
        {
            // The repository ID is read from LocalDefaults and resolved through
            // GetRepositoryDefinition, so a missing ID and an ID with no matching repository both
            // end in null.
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                IDataObject defaultSettings = LocalDefaults;
                IString attrRepositoryID =
                    (IString)DAIUtil.GetAttributeValue(defaultSettings, 805376119u);
                if (attrRepositoryID == null)
                {
                    Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"The Local Network DICOM Repository is not configured. Please check the configuration.");
                    return null;
                }
                string repositoryID = attrRepositoryID.Value;
                return GetRepositoryDefinition(repositoryID);
            }
        }

        /// <summary>
        /// A null expression here becomes an always-true query for the whole type, so the result is
        /// every object of that type, or null on failure.
        /// </summary>
        public virtual IList GetObjectTypeDefinitions(string typeDefinition)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            IList types = QueryHelper(typeDefinition, null);
            return types;
        }

        /// <summary>
        /// Returns the remote DICOM network repositories. Would return an empty collection when there
        /// are no remote network repositories configured, never returns null.
        /// </summary>
        public virtual IList RemoteDICOMNetworkRepositories
        {
            // When the local repository ID cannot be found, an empty ordered collection is
            // returned; otherwise the query keeps every network repository whose ID is not the
            // local one.
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();

                // find out the main repository id. 
                IDataAttributeValue mainRepoIDValue = LocalRepositoryID;
                if (mainRepoIDValue == null)
                    return new Zentevik.EvvaVex.Private.Base.Utilities.Collections.OrderedCollection();

                IDataQueryExpression expr = expressionFactory.Equals(Public.Base.Foundation.ToolKit.DataAccess.RepositoryID.Value, mainRepoIDValue);
                // use SQL query's "NOT" operator rather than java operation.
                IDataQueryExpression notEqual = expressionFactory.Not(expr);
                return QueryHelper(@"DICOMNetworkRepository", notEqual);
            }
        }

        public virtual IDataObject LocalSystem
        {
            get
            {
                // The lock is re-entrant, so the nested LocalDefaults and Root reads, which lock
                // this same object, do not block.
                lock (this)
                {
                    if (instanceResetTime != resetTime)
                        MyClearCache();
                    IDataObject localSystem = null;
                    IDataObject defaults = LocalDefaults;
                    IString attrLocalSystem =
                        (IString)DAIUtil.GetAttributeValue(defaults, 805376118u);
                    if (attrLocalSystem != null)
                    {
                        // GetSystem returns null for both an unknown ID and a duplicated ID, so
                        // either case falls through to the fallback below.
                        localSystem = GetSystem(attrLocalSystem.Value);
                    }
                    // The warning is logged whenever the configured lookup fails, even if the
                    // fallback below then finds a system.
                    if (localSystem == null)
                        Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig,
                                                              @"The LocalSystemID in the LocalDefaults Object Type is not Configured");
                    if (localSystem == null)
                    {
                        // Fallback: the first child of type "System" under the repository root. A
                        // NotPresentException is logged as fatal and null is returned.
                        IHierarchicalDataObject repository = Root;
                        try
                        {
                            localSystem = (IDataObject)repository.GetChildrenOfType(@"System")[0];
                        }
                        catch (NotPresentException notPresent)
                        {
                            Base.Utilities.Logging.Log.LogFatalError(LogEvent.missingConfig, @"No System(s) configured", notPresent);
                        }
                    }
                    return localSystem;
                }
            }
        }

        public virtual string LocalLoggingRepositoryCOMCLSID
        {
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                // Depends on LocalSystem, so the fallback system is used when the configured one
                // cannot be found.
                IDataObject localSystem = LocalSystem;
                IString localLoggingRepositoryCOMCLSID =
                    (IString)DAIUtil.GetAttributeValue(localSystem, Public.Base.Foundation.ToolKit.DataAccess.LocalLoggingRepositoryCOMCLSID.Value);
                if (localLoggingRepositoryCOMCLSID == null)
                {
                    Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig,
                                                          @"The LoggingRepository COMCLSID in the System Object Type is not Configured. Please check the configuration.");
                    return null;
                }
                return localLoggingRepositoryCOMCLSID.Value;
            }
        }

        /// <summary>
        /// Used to generate Attribute References as this is UOID specific and has to be done through the UOID's repository.
        /// </summary>
        public IDataQueryExpressionFactory ExpressionFactory
        {
            // Synchronizes first, then returns the factory of this instance's current connection;
            // values used with it should come from the same connection.
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                return expressionFactory;
            }
        }

        public virtual string LocalDatabaseID
        {
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                // A null or empty configured value falls back to "PatientsRepository" with a
                // warning, so this getter does not return null or empty.
                IDataObject defaults = LocalDefaults;
                string local = DAIUtil.GetStringValue(defaults, Public.Base.Foundation.ToolKit.DataAccess.LocalDatabaseID.Value);
                //if the LocalDatabaseId is not configured
                // then set it to Patients' repository
                //PatientsRepository is the default value for LocalDatabaseId in many reports.
                if (string.IsNullOrEmpty(local))
                {
                    Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"The Local Database Id is not configured. Hence, configuring PatientsRepository.");
                    local = @"PatientsRepository";
                }
                return local;
            }
        }

        /// <summary>
        /// Used by other configuration settings, not as a setting 
        /// </summary>
        private IDataAttributeValue LocalRepositoryID
        {
            // Does no timestamp check of its own; it relies on LocalDICOMNetworkRepository and on
            // its callers. The returned value is the attribute object itself, used directly in
            // query expressions.
            get
            {
                IDataObject localRepo = LocalDICOMNetworkRepository;
                IString repoID = (IString)DAIUtil.GetAttributeValue(localRepo, Public.Base.Foundation.ToolKit.DataAccess.RepositoryID.Value);
                if (repoID == null)
                {
                    Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig,
                                                          @"The RepositoryID in the DICOMNetworkRepositoryObject Type is not Configured");
                    return null;
                }
                return repoID;
            }
        }

        public virtual IDataAttributeValue GetSystemAttribute(UInt32 tag, Boolean required)
        {
            // Reading Root runs the timestamp check, which this method does not do directly.
            lock (this)
            {
                IHierarchicalDataObject root = Root;
                // The attribute is read from LocalSystem, including its fallback to the first
                // configured System.
                IDataAttributeValue attr = DAIUtil.GetAttributeValue(LocalSystem, tag);
                if (attr == null)
                {
                    // Required attributes throw SystemException after a warning; optional ones
                    // return null. Example: the constructor asks for one attribute as required and
                    // another as optional.
                    if (required)
                    {
                        // log a warning
                        string logMsg = @"The system attribute " + Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.Tag.ToString(tag) + @" missing";
                        Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, logMsg);
                        throw new SystemException(logMsg);
                    }
                    return null;
                }
                return attr;
            }
        }

        public virtual IDataRepository ConfigurationRepository
        {
            
            get
            {
                if (instanceResetTime != resetTime)
                    MyClearCache();
                // Returns the shared static repository, which the ConfigurationRepositoryFile
                // setter may have replaced since this instance connected.
                return configRepository;
            }
        }

        public virtual IDataObject GetDICOMNetworkRepository(string AETitle)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            // Matches on AE title; null when nothing matches or the query fails.
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            IString AETitleString =
                (IString)valueFactory.CreateDataAttributeValue(DataType.cString, Public.Base.Foundation.ToolKit.DataAccess.AETitle.Value, null);
            AETitleString.Value = AETitle;
            IDataQueryExpression expr = expressionFactory.Equals(Public.Base.Foundation.ToolKit.DataAccess.AETitle.Value, AETitleString);
            IList dicomNetworkRepositorys = QueryHelper(@"DICOMNetworkRepository", expr);
            if (dicomNetworkRepositorys == null || dicomNetworkRepositorys.Count == 0)
                return null;
            if (dicomNetworkRepositorys.Count > 1)
            {
                Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"Duplicate AETitle for " + AETitle + " . Please check if two or more network nodes with same AETitle are configured.");
            }
            // Among duplicates, the entry whose local-repository flag reads "true" in any case
            // wins. Example: two matches where the second has "True" returns the second; if
            // neither is flagged, the first is returned.
            for(int i=0; i < dicomNetworkRepositorys.Count; i++)
            {
                IDataObject dicomNetworkRepository = (IDataObject)dicomNetworkRepositorys[i];
                string isLocalDICOMNetworkRepository = DAIUtil.GetStringValue(dicomNetworkRepository, Public.Base.Foundation.ToolKit.DataAccess.LocalDICOMNetworkRepository.Value);
                if (isLocalDICOMNetworkRepository != null && isLocalDICOMNetworkRepository.ToLower().Equals(@"true"))
                {
                    return dicomNetworkRepository;
                }
            }
            return (IDataObject)dicomNetworkRepositorys[0];
        }

        /// <summary>
        /// Port is always part of the match, combined with the host name, the IP address, or either
        /// one when both are given.
        /// </summary>
        public virtual IDataObject GetDICOMNetworkRepository(string hostName, string IPAddress, UInt32 port)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            IUInt32 portValue =
                (IUInt32)valueFactory.CreateDataAttributeValue(DataType.cUInt32, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.ServicePort.Value, null);
            portValue.Value = port;
            IDataQueryExpression portExpr = expressionFactory.Equals(Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.ServicePort.Value, portValue);

            //build query for the host name
            IString hostNameAttrValue = null;
            IDataQueryExpression hostNameEqualsExpr = null;
            IDataQueryExpression hostNameQueryExpr = null;
            if (hostName != null)
            {
                hostNameAttrValue = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.HostName.Value, null);
                hostNameAttrValue.Value = hostName;
                hostNameEqualsExpr = expressionFactory.Equals(Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.HostName.Value, hostNameAttrValue);
                hostNameQueryExpr = expressionFactory.And(hostNameEqualsExpr, portExpr);
            }

            //build query for the IPAddress
            IString IPAddressValue = null;
            IDataQueryExpression IPAddressEqualsExpr = null;
            IDataQueryExpression IPAddressQueryExpr = null;
            if (IPAddress != null)
            {
                IPAddressValue = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.IPAddress.Value, null);
                IPAddressValue.Value = IPAddress;
                IPAddressEqualsExpr = expressionFactory.Equals(Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.IPAddress.Value, IPAddressValue);
                IPAddressQueryExpr = expressionFactory.And(IPAddressEqualsExpr, portExpr);
            }

            //find a match for hostName or IPAdrress or both.
            IDataQueryExpression expr = null;
            // Example: host "a", IP "b", port 104 builds (host = a AND port = 104) OR (IP = b AND
            // port = 104). When both host and IP are null, expr stays null, the private overload
            // makes it always-true, and the first of all network repositories comes back after a
            // duplicate warning.
            if (hostName != null && IPAddress != null)
                expr = expressionFactory.Or(hostNameQueryExpr, IPAddressQueryExpr);
            else if (hostName != null)
                expr = hostNameQueryExpr;
            else
                expr = IPAddressQueryExpr;

            IList dicomNetworkRepositorys = QueryHelper(@"DICOMNetworkRepository", expr);
            if (dicomNetworkRepositorys == null || dicomNetworkRepositorys.Count == 0)
                return null;
            if (dicomNetworkRepositorys.Count > 1)
            {
                Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"Duplicate hostName or IPAddress for the same Port Number");
            }
            return (IDataObject)dicomNetworkRepositorys[0];
        }

        /// <summary>
        /// Query with expression on the ConfigurationRepository Domain
        /// </summary>
        public virtual IList QueryHelper(string objectType, IDataQueryExpression expression, IList domain)
        {
            // Holds this instance's lock for the whole query, so queries on one instance run one
            // at a time; the shared cache itself is not locked against other instances.
            lock (this)
            {
                // Only a call with a type and no expression counts as a whole-type request. That
                // is the only case that reads the cache as a final answer and the only case that
                // stores into it. The private overload never passes a null expression, so its
                // calls do neither.
                bool dictionarySource = expression == null && objectType != null;
                string objectTypeUpper = null;
                IList resultList;
                if (objectType != null)
                {
                    // Invariant upper-casing makes "performer" and "Performer" share one cache
                    // entry.
                    objectTypeUpper = objectType.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    object cached = cache[objectTypeUpper];
                    if (cached != null)
                    {
                        resultList = (IList)cached;
                        // With a filter, a cached whole-type list becomes the domain, so the
                        // filter is evaluated only against the cached objects, unless the caller
                        // supplied a domain.
                        if (dictionarySource)
                            return resultList;
                        else if (domain == null)
                            domain = resultList;
                    }
                }
                // test to see if this type exists and is cached We can rely on the fact that a
                // request for a type does not entail a more restrictive query
                if (expression == null)
                    expression = expressionFactory.AlwaysTrue();

                // The query is created by this instance's connection, so it runs against the
                // repository this instance is connected to.
                IDataQuery query = ((IDataQueryItemsFactory)queryConnection).CreateDataQuery();
                query.Expression = expression;
                query.ObjectType = objectType;
                IList theList = null;

                try
                {
                    if (domain == null)
                    {
                        theList = queryConnection.Evaluate(query);
                    }
                    else
                    {
                        theList = queryConnection.EvaluateRestrictedDomain(query, domain);
                    }
                }
                catch (NotPresentException)
                {
                    // Both exceptions are turned into null, so callers cannot tell an unknown type
                    // or a failed query from an empty result.
                    return null;
                }
                catch (FailException)
                {
                    return null;
                }

                // Empty or null results are never cached, so a type with no objects is queried
                // again on every call.
                if (dictionarySource && theList != null && theList.Count > 0)
                    cache[objectTypeUpper] = theList;

                return theList;
            }
        }

        private IList QueryHelper(string objectType, IDataQueryExpression expression)
        {
            // Turning null into an always-true expression means the public overload always sees a
            // filter, never a whole-type request.
            if (expression == null)
                expression = expressionFactory.AlwaysTrue();
            return QueryHelper(objectType, expression, null);
        }
        #endregion

        /// <returns>all defined repositories with the given type, or <b>null</b></returns>
        public virtual IList GetRepositoryDefsOfType(string repType)
        {
            // Returns null rather than an empty list when no repository has the given type or the
            // query fails.
            if (instanceResetTime != resetTime)
                MyClearCache();
            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            IString repTypeString = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, RepositoryType.Value, null);
            repTypeString.Value = repType;
            IDataQueryExpression expr = expressionFactory.Equals(RepositoryType.Value, repTypeString);
            IList objects = QueryHelper(@"Repository", expr);
            if (objects == null || objects.Count == 0)
                return null;
            return objects;
        }

        /// <summary>
        /// Returns the system parameters for a given system id.
        /// </summary>
        public virtual IDataObject GetSystem(string systemID)
        {
            if (instanceResetTime != resetTime)
                MyClearCache();

            IDataAttributeValueFactory valueFactory = (IDataAttributeValueFactory)queryConnection;
            // Uses the system ID attribute both to create the value and to build the expression.
            IString systemIDString = (IString)valueFactory.CreateDataAttributeValue(DataType.cString, 805376101u, null);
            systemIDString.Value = systemID;
            IDataQueryExpression expr = expressionFactory.Equals(805376101u, systemIDString);
            IList systems = QueryHelper(@"System", expr);
            if (systems == null || systems.Count == 0)
                return null;
            // Unlike the other lookups, duplicates are treated as an error and give null, which
            // makes LocalSystem fall back to the first System child.
            if (systems.Count > 1)
            {
                Base.Utilities.Logging.Log.LogUserRecoverableError(LogEvent.missingConfig, @"Duplicate system ID for " + systemID + " . Please check if two or more System nodes with same system ID are configured.");
                return null;
            }
            return (IDataObject)systems[0];
        }

        public virtual Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels.IDataDictionary Dictionary
        {
            get
            {
                // Checks the timestamp under the lock, then returns the dictionary of this
                // instance's current connection.
                lock (this)
                {
                    if (instanceResetTime != resetTime)
                        MyClearCache();
                    return ((IGetDataDictionary)queryConnection).Dictionary;
                }
            }
        }


        /// <summary>
        /// The "System Settings" object from configuration repository. The user normally ought NOT use this; rather, there are multiple more specific methods for any kind of settings required.
        /// </summary>
        protected IDataObject LocalDefaults
        {
            get
            {
                lock (this)
                {
                    //Get Root to trigger instance synchronization - 
                    //note: we know this will be cached by the connection for the synchronization
                    //so won't cause timing/performance issues
                    IHierarchicalDataObject Intoroot = Root;
                    IDataObject obj = null;
                    try
                    {
                        // Queries every LocalDefaults object and uses the first; null when none
                        // exist or the query fails inside QueryHelper.
                        IList list = QueryHelper(@"LocalDefaults", expressionFactory.AlwaysTrue(), null);
                        if (list != null && list.Count > 0)
                            obj = (IDataObject)list[0];
                    }
                    catch (NotPresentException notPresent)
                    {
                        Base.Utilities.Logging.Log.LogWarning(LogEvent.missingConfig, @"The Default Settings are not Configured", notPresent);
                        return null;
                    }
                    return obj;
                }
            }
        }

        public virtual IHierarchicalDataObject Root
        {
            get
            {
                // Returns the root object of this instance's connection after the timestamp check;
                // several getters read it only to trigger that check.
                lock (this)
                {
                    if (instanceResetTime != resetTime)
                        MyClearCache();
                    IHierarchicalDataObject theRoot = ((IDataRepositoryConnection)queryConnection).Root;
                    return theRoot;
                }
            }
        }
        #region IDataStore Members

        /// <summary>
        /// Forwarded straight to the connection with no lock and no timestamp check; the shared
        /// type cache is not reset here, so cached lists keep their contents until the next save,
        /// clear or file swap.
        /// </summary>
        public virtual void StoreObject(IDataObject dataObject, IPersistentDataObject parent, out IPersistentDataObject storedObject)
        {
            ((IDataStore)queryConnection).StoreObject(dataObject, parent, out storedObject);
        }

        /// <summary>
        /// Same direct forwarding as StoreObject, for a collection; the out list comes from the
        /// connection unchanged.
        /// </summary>
        public virtual void StoreObjects(IList dataObjectCltn, IPersistentDataObject parent, out IList storedObjectCltn)
        {
            ((IDataStore)queryConnection).StoreObjects(dataObjectCltn, parent, out storedObjectCltn);
        }

        #endregion

        #region IDataDelete Members

        /// <summary>
        /// Forwarded directly to the connection; like the store methods, it leaves the shared type
        /// cache and timestamp untouched.
        /// </summary>
        public virtual void DeleteObject(IPersistentDataObject dataObject)
        {
            ((IDataDelete)queryConnection).DeleteObject(dataObject);
        }

        /// <summary>
        /// Collection form of DeleteObject; the connection fills the out list of deleted objects.
        /// </summary>
        public virtual void DeleteObjects(IList dataObjectCltn, out IList deletedObjectCltn)
        {
            ((IDataDelete)queryConnection).DeleteObjects(dataObjectCltn, out deletedObjectCltn);
        }

        #endregion
    }
}
