// Stand-in for the platform's configuration repository (the class that ConfigRepositoryInitParameters'
// ConfigCLSID and the Broker alias "ConfigurationRepository" name): only the members this library calls.
// The configuration is one hierarchy of data objects kept in memory and held in a file in the data-object
// XML form (DataObjectXMLStreamer). Init takes the file from the SystemUri (3001,1001) of its configuration
// object or, without one, ConfigRepositoryInitParameters.ConfigurationFile (else SystemConstants'
// configurationFileName). A relative name is looked for in the current directory, then in the
// application's base directory; a file in neither raises FailException, except the default name
// SetupRegistry.xml, for which the configuration shipped with the stand-in (embedded resource
// SetupRegistry.xml) is read and a later write creates the file in the current directory.
// Stores, creations and deletions through a connection change the hierarchy and write the file at once;
// SaveCache writes it (with changes made in place to objects read from it), ClearCache reads it again
// into the same root object.
// Queries select the objects of a type (or a sub type) anywhere in the hierarchy, in document order,
// for which the expression holds; sort attributes are not applied.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.InformationModels;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.InMemory;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.ConfigRepository
{
    #region Repository

    /// <summary>
    /// The configuration repository: a hierarchy of configuration data objects read from, and written
    /// back to, one file in the data-object XML form.
    /// </summary>
    public class XMLConfigDataRepository : IDataRepository, IDataObjectFactory
    {
        #region Fields

        /// <summary>The configuration shipped with the stand-in (manifest resource of this assembly).</summary>
        public const string DefaultConfigurationResource = "SetupRegistry.xml";

        /// <summary>The name of the platform dictionary that defines the configuration types.</summary>
        public const string DictionaryName = "Config";

        private readonly object sync = new object();
        private IDataDictionary dictionary;
        private string fileName;
        private ConfigDataObject root;
        private int lastRoid;

        #endregion

        #region Properties

        /// <summary>The dictionary of the configuration types.</summary>
        public IDataDictionary Dictionary
        {
            get { return dictionary; }
        }

        internal object Sync
        {
            get { return sync; }
        }

        internal ConfigDataObject RootObject
        {
            get
            {
                lock (sync)
                {
                    if (root == null)
                    {
                        throw new FailException("The configuration repository is not initialised");
                    }
                    return root;
                }
            }
        }

        #endregion

        #region IDataRepository

        /// <summary>Reads the configuration file named by the configuration object (or by the start parameters).</summary>
        public void Init(IDataObject configuration)
        {
            string name = null;
            IDataObjectReadAccess access = configuration as IDataObjectReadAccess;
            if (access != null && configuration.HasAttribute(SystemUri.Value))
            {
                string[] uri = access.GetString(SystemUri.Value);
                if (uri != null && uri.Length > 0)
                {
                    name = uri[0];
                }
            }
            if (string.IsNullOrEmpty(name))
            {
                name = ReadLibraryValue("Config.ConfigRepositoryInitParameters", "ConfigurationFile")
                       ?? ReadLibraryValue("Config.SystemConstants", "configurationFileName");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new FailException("No configuration file named for the configuration repository");
            }
            lock (sync)
            {
                dictionary = DataDictionaryReader.GetPlatformDictionary(DictionaryName);
                fileName = Locate(name);
                if (!File.Exists(fileName) && name != DefaultConfigurationResource)
                {
                    throw new FailException("Configuration file " + fileName + " not found");
                }
                Load();
            }
        }

        /// <summary>A new connection to the configuration.</summary>
        public IDataRepositoryConnection ConnectToRepository()
        {
            if (RootObject.Repository != this)
            {
                throw new FailException("The configuration of another repository");
            }
            return new XMLConfigRepositoryConnection(this);
        }

        #endregion

        #region IDataObjectFactory

        /// <summary>A new configuration data object of the type, not yet in the repository.</summary>
        public IDataObject CreateDataObject(string objectType)
        {
            ConfigDataObject dataObject = new ConfigDataObject(this);
            dataObject.Init(objectType, dictionary);
            return dataObject;
        }

        #endregion

        #region Reading and writing the file

        /// <summary>Reads the file again (or the shipped configuration if it does not exist); changes not written are lost.</summary>
        internal void Load()
        {
            lock (sync)
            {
                DataObjectXMLStreamer streamer = NewStreamer();
                IDataObject read;
                if (File.Exists(fileName))
                {
                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        read = streamer.ReadDataObject(stream);
                    }
                }
                else
                {
                    using (System.IO.Stream stream = typeof(XMLConfigDataRepository).Assembly.GetManifestResourceStream(DefaultConfigurationResource))
                    {
                        if (stream == null)
                        {
                            throw new FailException("Configuration file " + fileName + " not found, and no " + DefaultConfigurationResource + " resource");
                        }
                        read = streamer.ReadDataObject(stream);
                    }
                }
                ConfigDataObject newRoot = read as ConfigDataObject;
                if (newRoot == null)
                {
                    throw new FailException("Configuration file " + fileName + " holds no data object");
                }
                if (root == null)
                {
                    root = newRoot;
                }
                else
                {
                    // callers hold the root: it takes the attributes and children read, and drops its cache of the old ones
                    root.TakeAttributes(newRoot);
                    root.CachedObjects = null;
                    foreach (ConfigDataObject child in root.Children)
                    {
                        root.RemoveChild(child);
                    }
                    foreach (ConfigDataObject child in newRoot.Children)
                    {
                        newRoot.RemoveChild(child);
                        root.AddChild(child);
                    }
                }
                AssignRoids(root);
            }
        }

        /// <summary>Writes the whole configuration to the file.</summary>
        internal void Save()
        {
            lock (sync)
            {
                DataObjectXMLStreamer streamer = NewStreamer();
                streamer.IsWritingAttributeNames = true;
                string directory = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                string temporary = fileName + ".tmp";
                using (FileStream stream = File.Create(temporary))
                {
                    streamer.WritePersistentDataObject(stream, root);
                }
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.Move(temporary, fileName);
                MarkSaved(root);
            }
        }

        private static void MarkSaved(ConfigDataObject dataObject)
        {
            dataObject.Saved();
            foreach (ConfigDataObject child in dataObject.Children)
            {
                MarkSaved(child);
            }
        }

        private DataObjectXMLStreamer NewStreamer()
        {
            DataObjectXMLStreamer streamer = new DataObjectXMLStreamer();
            streamer.Dictionary = dictionary;
            streamer.DataObjectFactory = this;
            return streamer;
        }

        /// <summary>Gives every object of the tree without a ROID a new one, and marks it unchanged.</summary>
        internal void AssignRoids(ConfigDataObject dataObject)
        {
            if (string.IsNullOrEmpty(dataObject.ROID))
            {
                dataObject.ROID = NewRoid();
            }
            else
            {
                int number;
                string roid = dataObject.ROID;
                if (roid.StartsWith("CFG.", StringComparison.Ordinal)
                    && int.TryParse(roid.Substring(4), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)
                    && number > lastRoid)
                {
                    lastRoid = number;
                }
            }
            dataObject.Saved();
            foreach (ConfigDataObject child in dataObject.Children)
            {
                AssignRoids(child);
            }
        }

        private string NewRoid()
        {
            lastRoid++;
            return "CFG." + lastRoid.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The path of the configuration file: as given if it exists, else in the application's base directory.</summary>
        private static string Locate(string name)
        {
            string path = Path.GetFullPath(name);
            if (File.Exists(path) || Path.IsPathRooted(name))
            {
                return path;
            }
            string inBase = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            return File.Exists(inBase) ? inBase : path;
        }

        /// <summary>A static string property or field of the library (which is loaded with this stand-in), or null.</summary>
        private static string ReadLibraryValue(string typeName, string memberName)
        {
            Type type = UtilitiesLibrary.GetType(typeName, false);
            if (type == null)
            {
                return null;
            }
            PropertyInfo property = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Static);
            if (property != null)
            {
                return property.GetValue(null, null) as string;
            }
            FieldInfo field = type.GetField(memberName, BindingFlags.Public | BindingFlags.Static);
            return field != null ? field.GetValue(null) as string : null;
        }

        #endregion

        #region Changing the hierarchy

        /// <summary>The object of the hierarchy with that ROID, or null.</summary>
        internal ConfigDataObject Find(string roid)
        {
            return roid == null ? null : Find(RootObject, roid);
        }

        private static ConfigDataObject Find(ConfigDataObject start, string roid)
        {
            if (start.ROID == roid)
            {
                return start;
            }
            foreach (ConfigDataObject child in start.Children)
            {
                ConfigDataObject found = Find(child, roid);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores the object under the parent (the root if null): an object of the hierarchy gets the
        /// attributes given; any other object is added (a copy, with its children, unless it is a
        /// configuration object of this repository not yet in the hierarchy).
        /// </summary>
        internal ConfigDataObject Store(IDataObject dataObject, IPersistentDataObject parent)
        {
            if (dataObject == null)
            {
                throw new FailException("No data object to store");
            }
            IPersistentDataObject persistent = dataObject as IPersistentDataObject;
            ConfigDataObject existing = persistent != null ? Find(persistent.ROID) : null;
            if (existing != null)
            {
                if (!ReferenceEquals(existing, dataObject))
                {
                    existing.TakeAttributes(dataObject);
                }
                return existing;
            }
            ConfigDataObject target = parent == null ? RootObject : Find(parent.ROID);
            if (target == null)
            {
                throw new NotPresentException("Parent " + parent.Type + " (ROID " + parent.ROID + ") is not in the configuration");
            }
            ConfigDataObject added = dataObject as ConfigDataObject;
            if (added == null || added.Repository != this || added.Parent != null)
            {
                added = Copy(dataObject);
            }
            target.AddChild(added);
            AssignRoids(added);
            return added;
        }

        /// <summary>A new configuration object with the type, attributes and (copies of the) children of the object.</summary>
        private ConfigDataObject Copy(IDataObject dataObject)
        {
            ConfigDataObject copy = (ConfigDataObject)CreateDataObject(dataObject.Type);
            copy.TakeAttributes(dataObject);
            IHierarchicalDataObject hierarchical = dataObject as IHierarchicalDataObject;
            if (hierarchical != null && hierarchical.Children != null)
            {
                foreach (IDataObject child in hierarchical.Children)
                {
                    copy.AddChild(Copy(child));
                }
            }
            return copy;
        }

        /// <summary>Removes the object (with its children) from the hierarchy.</summary>
        internal void Delete(IPersistentDataObject dataObject)
        {
            if (dataObject == null)
            {
                throw new FailException("No data object to delete");
            }
            ConfigDataObject existing = Find(dataObject.ROID);
            if (existing == null || existing == root)
            {
                throw new NotPresentException("Data object " + dataObject.Type + " (ROID " + dataObject.ROID + ") is not in the configuration");
            }
            ((ConfigDataObject)existing.Parent).RemoveChild(existing);
        }

        #endregion
    }

    #endregion

    #region Connection

    /// <summary>A connection to the configuration repository: queries, stores, deletions and the cache.</summary>
    public class XMLConfigRepositoryConnection : IDataRepositoryConnection, IDataQueryEvaluate, IGetDataQueryExpressionFactory,
        IDataQueryExpressionFactory, IDataQueryItemsFactory, IDataAttributeValueFactory, IGetDataDictionary,
        ISaveCache, IManageCache, IDataStore, IDataDelete, IDataCreate
    {
        private readonly XMLConfigDataRepository repository;

        /// <summary>A connection to the repository.</summary>
        public XMLConfigRepositoryConnection(XMLConfigDataRepository repository)
        {
            this.repository = repository;
        }

        #region IDataRepositoryConnection, IGetDataDictionary

        /// <summary>The top of the configuration.</summary>
        public IHierarchicalDataObject Root
        {
            get { return repository.RootObject; }
        }

        /// <summary>The dictionary of the configuration types.</summary>
        public IDataDictionary Dictionary
        {
            get { return repository.Dictionary; }
        }

        #endregion

        #region Queries

        /// <summary>This connection makes the expressions.</summary>
        public IDataQueryExpressionFactory DataQueryExpressionFactory
        {
            get { return this; }
        }

        /// <summary>A new, empty query.</summary>
        public IDataQuery CreateDataQuery()
        {
            return new ConfigDataQuery();
        }

        /// <summary>The objects of the query's type anywhere in the configuration that match its expression.</summary>
        public IList Evaluate(IDataQuery query)
        {
            ArrayList result = new ArrayList();
            lock (repository.Sync)
            {
                Collect(repository.RootObject, query, result);
            }
            return result;
        }

        /// <summary>The objects of the domain that are of the query's type and match its expression.</summary>
        public IList EvaluateRestrictedDomain(IDataQuery query, IList domain)
        {
            ArrayList result = new ArrayList();
            foreach (IDataObject candidate in domain)
            {
                if (Selects(query, candidate))
                {
                    result.Add(candidate);
                }
            }
            return result;
        }

        private static void Collect(ConfigDataObject dataObject, IDataQuery query, IList result)
        {
            if (Selects(query, dataObject))
            {
                result.Add(dataObject);
            }
            foreach (ConfigDataObject child in dataObject.Children)
            {
                Collect(child, query, result);
            }
        }

        private static bool Selects(IDataQuery query, IDataObject candidate)
        {
            if (candidate == null || (query.ObjectType != null && !candidate.IsKindOfType(query.ObjectType)))
            {
                return false;
            }
            IDataQueryExpressionMatch expression = query.Expression as IDataQueryExpressionMatch;
            return expression == null || expression.Matches(candidate as IHierarchicalDataObject);
        }

        /// <summary>The attribute equals the value.</summary>
        public IDataQueryExpression Equals(uint tag, IDataAttributeValue value)
        {
            return new ConfigQueryExpression(ConfigQueryExpression.Operator.Equals, tag, value, null, null);
        }

        /// <summary>The expression does not hold.</summary>
        public IDataQueryExpression Not(IDataQueryExpression expression)
        {
            return new ConfigQueryExpression(ConfigQueryExpression.Operator.Not, 0, null, expression, null);
        }

        /// <summary>Both expressions hold.</summary>
        public IDataQueryExpression And(IDataQueryExpression left, IDataQueryExpression right)
        {
            return new ConfigQueryExpression(ConfigQueryExpression.Operator.And, 0, null, left, right);
        }

        /// <summary>One of the expressions holds.</summary>
        public IDataQueryExpression Or(IDataQueryExpression left, IDataQueryExpression right)
        {
            return new ConfigQueryExpression(ConfigQueryExpression.Operator.Or, 0, null, left, right);
        }

        /// <summary>Holds for every object.</summary>
        public IDataQueryExpression AlwaysTrue()
        {
            return new ConfigQueryExpression(ConfigQueryExpression.Operator.True, 0, null, null, null);
        }

        /// <summary>A new, empty value of the PMS representation (created by its Broker alias, e.g. IString).</summary>
        public IDataAttributeValue CreateDataAttributeValue(int pmsRepresentation, uint tag, string objectType)
        {
            string alias;
            switch ((PmsRepresentation)pmsRepresentation)
            {
                case PmsRepresentation.STRING: alias = "IString"; break;
                case PmsRepresentation.STRING_ARRAY: alias = "IStringArray"; break;
                case PmsRepresentation.INT16: alias = "IInt16"; break;
                case PmsRepresentation.UINT16: alias = "IUInt16"; break;
                case PmsRepresentation.INT32: alias = "IInt32"; break;
                case PmsRepresentation.UINT32: alias = "IUInt32"; break;
                case PmsRepresentation.INT64: alias = "IInt64"; break;
                case PmsRepresentation.SINGLE: alias = "ISingle"; break;
                case PmsRepresentation.DOUBLE: alias = "IDouble"; break;
                case PmsRepresentation.DATA_ROID: alias = "IDataROID"; break;
                default:
                    throw new FailException("No query value of PMS representation " + pmsRepresentation + " for " + Tag.ToString(tag));
            }
            return (IDataAttributeValue)BrokerUtilities.GetBroker("DEFAULT").CreateInstance(alias);
        }

        #endregion

        #region Cache

        /// <summary>Writes the configuration, with changes made in place to its objects, to the file.</summary>
        public void SaveCache()
        {
            repository.Save();
        }

        /// <summary>Reads the configuration file again: changes not written are dropped.</summary>
        public void ClearCache()
        {
            repository.Load();
        }

        #endregion

        #region Store, create, delete

        public void StoreObject(IDataObject dataObject, IPersistentDataObject parent, out IPersistentDataObject storedObject)
        {
            lock (repository.Sync)
            {
                storedObject = repository.Store(dataObject, parent);
                repository.Save();
            }
        }

        public void StoreObjects(IList dataObjectCltn, IPersistentDataObject parent, out IList storedObjectCltn)
        {
            lock (repository.Sync)
            {
                storedObjectCltn = new ArrayList();
                foreach (IDataObject dataObject in dataObjectCltn)
                {
                    storedObjectCltn.Add(repository.Store(dataObject, parent));
                }
                repository.Save();
            }
        }

        public void CreateObject(IDataObject dataObject, IPersistentDataObject parent, out IPersistentDataObject createdObject)
        {
            lock (repository.Sync)
            {
                IPersistentDataObject persistent = dataObject as IPersistentDataObject;
                if (persistent != null && repository.Find(persistent.ROID) != null)
                {
                    throw new FailException("Data object " + dataObject.Type + " (ROID " + persistent.ROID + ") is already in the configuration");
                }
                createdObject = repository.Store(dataObject, parent);
                repository.Save();
            }
        }

        public void DeleteObject(IPersistentDataObject dataObject)
        {
            lock (repository.Sync)
            {
                repository.Delete(dataObject);
                repository.Save();
            }
        }

        public void DeleteObjects(IList dataObjectCltn, out IList deletedObjectCltn)
        {
            lock (repository.Sync)
            {
                deletedObjectCltn = new ArrayList();
                foreach (IPersistentDataObject dataObject in dataObjectCltn)
                {
                    repository.Delete(dataObject);
                    deletedObjectCltn.Add(dataObject);
                }
                repository.Save();
            }
        }

        #endregion
    }

    #endregion

    #region Queries

    /// <summary>A query: object type, expression and sort attributes.</summary>
    public class ConfigDataQuery : IDataQuery
    {
        public string ObjectType { get; set; }

        public IDataQueryExpression Expression { get; set; }

        /// <summary>Kept for the caller; the configuration repository returns objects in document order.</summary>
        public IList SortAttributes { get; set; }

        public override string ToString()
        {
            return "SELECT " + (ObjectType ?? "*") + " WHERE " + Expression;
        }
    }

    /// <summary>A query expression evaluated on the data objects themselves.</summary>
    public class ConfigQueryExpression : IDataQueryExpression, IDataQueryExpressionMatch
    {
        /// <summary>The kinds of expression.</summary>
        public enum Operator
        {
            True,
            Equals,
            Not,
            And,
            Or
        }

        private readonly Operator op;
        private readonly uint tag;
        private readonly IDataAttributeValue value;
        private readonly IDataQueryExpression left;
        private readonly IDataQueryExpression right;

        internal ConfigQueryExpression(Operator op, uint tag, IDataAttributeValue value, IDataQueryExpression left, IDataQueryExpression right)
        {
            this.op = op;
            this.tag = tag;
            this.value = value;
            this.left = left;
            this.right = right;
        }

        /// <summary>Whether the expression holds for the object (an absent attribute equals nothing).</summary>
        public bool Matches(IHierarchicalDataObject dataObject)
        {
            return Holds(dataObject);
        }

        private bool Holds(IDataObject dataObject)
        {
            switch (op)
            {
                case Operator.True:
                    return true;
                case Operator.Equals:
                    if (dataObject == null || !dataObject.HasAttribute(tag))
                    {
                        return false;
                    }
                    IDataAttributeValue actual = dataObject.GetAttributeValue(tag);
                    if (actual == null || value == null)
                    {
                        return actual == value;
                    }
                    return actual.Compare(value) == CompareResult.Equal;
                case Operator.Not:
                    return !Sub(left, dataObject);
                case Operator.And:
                    return Sub(left, dataObject) && Sub(right, dataObject);
                default:
                    return Sub(left, dataObject) || Sub(right, dataObject);
            }
        }

        private static bool Sub(IDataQueryExpression expression, IDataObject dataObject)
        {
            IDataQueryExpressionMatch match = expression as IDataQueryExpressionMatch;
            if (match == null)
            {
                throw new FailException("Query expression " + expression + " cannot be evaluated by the configuration repository");
            }
            return match.Matches(dataObject as IHierarchicalDataObject);
        }

        public override string ToString()
        {
            switch (op)
            {
                case Operator.True: return "TRUE";
                case Operator.Equals: return Tag.ToString(tag) + " = " + value;
                case Operator.Not: return "NOT (" + left + ")";
                case Operator.And: return "(" + left + ") AND (" + right + ")";
                default: return "(" + left + ") OR (" + right + ")";
            }
        }
    }

    #endregion

    #region Configuration data object

    /// <summary>
    /// A configuration data object: an in-memory persistent data object that belongs to the configuration
    /// repository, whose children the repository adds and removes, and which keeps a cache of its children
    /// by type for the database configuration access layer (IDbHierarchicalDataObjectCache).
    /// </summary>
    public class ConfigDataObject : InMemoryPersistentDataObject, IDbHierarchicalDataObjectCache
    {
        #region Fields

        private const byte New = 1;
        private const byte CachedObjectChanged = 2;
        private const byte ChildAdded = 4;

        private readonly XMLConfigDataRepository repository;
        private InMemoryDataObject savedState;
        private Hashtable cachedObjects;
        private readonly ArrayList deletedChildren = new ArrayList();

        #endregion

        /// <summary>A new object of the repository (not yet in its hierarchy).</summary>
        public ConfigDataObject(XMLConfigDataRepository repository)
        {
            this.repository = repository;
        }

        internal XMLConfigDataRepository Repository
        {
            get { return repository; }
        }

        #region Attributes

        /// <summary>Takes the attributes (copies; nested data objects copied as configuration objects) of the object; the type stays.</summary>
        internal void TakeAttributes(IDataObject source)
        {
            foreach (uint tag in AttributeTags)
            {
                RemoveTag(tag);
            }
            foreach (uint tag in source.AttributeTags)
            {
                IDataAttribute attribute = source.GetAttribute(tag);
                DataObjectToolkit.SetAttribute(this, tag, attribute.PMSRepresentation, attribute.DICOMRepresentation, attribute.Value, repository, repository.Dictionary);
            }
        }

        /// <summary>Marks the attributes as written to the repository.</summary>
        internal void Saved()
        {
            savedState = new InMemoryDataObject();
            ((IDataAttributeValue)savedState).InitFrom(this);
        }

        #endregion

        #region IPersistentDataObject

        /// <summary>Writes the object to its repository (the whole configuration file); an object not in the hierarchy cannot be.</summary>
        public override void Save()
        {
            if (repository.Find(ROID) != this)
            {
                throw new NotPresentException("Data object " + Type + " (ROID " + ROID + ") is not in the configuration; store it first");
            }
            repository.Save();
        }

        #endregion

        #region IDbHierarchicalDataObjectCache

        /// <summary>The cached children of the type (read from the hierarchy the first time).</summary>
        public IList GetChildrenOfTypeFromCache(string objectType)
        {
            if (cachedObjects == null)
            {
                cachedObjects = new Hashtable();
            }
            IList cached = (IList)cachedObjects[objectType];
            if (cached == null)
            {
                cached = GetChildrenOfType(objectType);
                cachedObjects[objectType] = cached;
            }
            return cached;
        }

        /// <summary>The cached children by type; null drops the cached subtree, its pending deletions and change flags.</summary>
        public IDictionary CachedObjects
        {
            get { return cachedObjects; }
            set
            {
                if (value == null && cachedObjects != null)
                {
                    foreach (IList cached in cachedObjects.Values)
                    {
                        foreach (IDbHierarchicalDataObjectCache child in cached)
                        {
                            child.CachedObjects = null;
                        }
                    }
                }
                cachedObjects = value == null ? null : new Hashtable(value);
                if (value == null)
                {
                    deletedChildren.Clear();
                    CacheChange = 0;
                }
            }
        }

        /// <summary>What changed in the cache (flags New 1, CachedObjectChanged 2, ChildAdded 4; Saved 16).</summary>
        public byte CacheChange { get; set; }

        /// <summary>Children removed from the cache and not yet deleted from the repository.</summary>
        public IList DeletedChildren
        {
            get { return deletedChildren; }
        }

        /// <summary>Whether the attributes differ from those last read from or written to the repository.</summary>
        public bool IsSubObjectsChanged
        {
            get { return savedState == null || Compare(savedState) != CompareResult.Equal; }
        }

        /// <summary>Adds the objects to the cached children (as new configuration objects).</summary>
        public void AddChildrenToCache(IList newChildren)
        {
            foreach (IDataObject dataObject in newChildren)
            {
                ConfigDataObject child = dataObject as ConfigDataObject;
                if (child == null || child.repository != repository)
                {
                    child = (ConfigDataObject)repository.CreateDataObject(dataObject.Type);
                    child.TakeAttributes(dataObject);
                }
                child.CacheChange = (byte)(New | ChildAdded);
                GetChildrenOfTypeFromCache(child.Type);
                foreach (DictionaryEntry entry in cachedObjects)
                {
                    if (child.IsKindOfType((string)entry.Key))
                    {
                        ((IList)entry.Value).Add(child);
                    }
                }
            }
            CacheChange |= CachedObjectChanged;
        }

        /// <summary>Removes the objects from the cached children; those in the repository are to be deleted.</summary>
        public void RemoveChildrenFromCache(IList oldChildren)
        {
            foreach (IDataObject dataObject in oldChildren)
            {
                if (cachedObjects != null)
                {
                    foreach (IList cached in cachedObjects.Values)
                    {
                        cached.Remove(dataObject);
                    }
                }
                if (Children.Contains(dataObject) && !deletedChildren.Contains(dataObject))
                {
                    deletedChildren.Add(dataObject);
                }
            }
            CacheChange |= CachedObjectChanged;
        }

        #endregion
    }

    #endregion
}
