namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    using System;
    using System.Collections;
    using System.Globalization;
    using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;

    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;

    using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

    using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

    using Zentevik.EvvaVex.Public.Exceptions;

    using Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject;

/// <summary>
/// This class represents an implementation of ConfiguraationAccessLayer backed by
/// a DBRepository
/// </summary>
    public class DbConfigurationAccessLayer : Zentevik.EvvaVex.Private.Base.Utilities.Config.ConfigurationAccessLayer
    {
        /// <summary>
        /// Cache change flag: the object is new.
        /// </summary>
        private const byte New = 1;

        /// <summary>
        /// Cache change flag: the cached children changed.
        /// </summary>
        private const byte CachedObjectChanged = 2;

        /// <summary>
        /// Cache change flag: the object was added as a child.
        /// </summary>
        private const byte ChildAdded = 4;

        /// <summary>
        /// Cache change value: the object is saved.
        /// </summary>
        private const byte Saved = 16;

        /// <summary>
        /// Tag of the LocalSystemID attribute.
        /// </summary>
        private const uint LocalSystemIdTag = 805376118u;

        /// <summary>
        /// Root object for the configuration data
        /// </summary>
        private static Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject root;
        
        /// <summary>
        /// Protected constructor for the DbConfigurationAccessLayer class.
        /// </summary>
        protected DbConfigurationAccessLayer() : base()
        {
        }
        
        /// <summary>
        /// Gets a configuration access layer instance which is DB backed.
        /// </summary>
        public static DbConfigurationAccessLayer Instance
        {
            get
            {
                // The repository is initialized on every access, and each access returns a new
                // instance. The cached root is static and shared across all of them.
                InitializeConfigRepository();
                return new DbConfigurationAccessLayer();
            }
        }

        /// <summary>
        /// Loads the entire parent-child object hierarchy from the objType down
        /// </summary>
        /// <param name="startObj">Starting object for the load</param>
        /// <param name="objType">Object type which its children are retrieved.
        /// All of its parents are also retrieved</param>
        /// <returns>A list of one or more objects of objType type on success; null on failure.</returns>
        private IList LoadObjectHierarchy(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject startObj, string objType)
        {
            System.Collections.ArrayList objectList = null;
            
            if (startObj != null && objType != null)
            {
                // Walks up the type-definition Parent chain from objType until a parent's name
                // equals startObj.Type, then collects cached children on the way back down.
                // Example: C's parent is B, B's parent is A, and startObj is an A. The call for C
                // recurses for B, which returns startObj's cached B children, and each B's cached
                // C children form the result.
                Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels.IDataObjectTypeDefinition parentType = Dictionary.GetObjectTypeDefinition(objType).Parent;
                if (parentType != null)
                {
                    // Type names compare case-insensitively with the invariant culture. A match
                    // ends the recursion, and startObj must then be an
                    // IDbHierarchicalDataObjectCache for the cast below.
                    if (string.Compare(startObj.Type, parentType.Name, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        if (objectList == null)
                        {
                            // On the direct-parent path the result is an empty list, not null,
                            // when startObj has no cached children of objType.
                            objectList = new System.Collections.ArrayList();
                        }

                        System.Collections.IList parentChildren = ((Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache)startObj).GetChildrenOfTypeFromCache(objType);
                        int parentChildrenCount = parentChildren.Count;
                        for (int i = 0; i < parentChildrenCount; i++)
                        {
                            objectList.Add(parentChildren[i]);
                        }
                    }
                    else
                    {
                        // recursively add the children objectType objects of startObj
                        System.Collections.IList aList = LoadObjectHierarchy(startObj, parentType.Name);

                        // Null or empty from the recursion leaves objectList null. The caller gets
                        // null both when the chain never reaches startObj.Type and when no
                        // intermediate objects are cached.
                        if (aList != null && aList.Count > 0)
                        {
                            if (objectList == null)
                            {
                                objectList = new System.Collections.ArrayList();
                            }

                            // startObj has children of type objType. Add them to the list.
                            foreach (Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache obj in aList)
                            {
                                System.Collections.IList aChildrenList = obj.GetChildrenOfTypeFromCache(objType);
                                int childrenCount = aChildrenList.Count;
                                for (int i = 0; i < childrenCount; i++)
                                {
                                    objectList.Add(aChildrenList[i]);
                                }
                            }
                        }
                    }
                }
            }

            // Null when either argument is null, or when objType's parent chain ends with a null
            // Parent without matching startObj.Type.
            return objectList;
        }

        /// <summary>
        /// Creates another IDataQuery which has copy of everything in the passed IDataQuery.
        /// </summary>
        /// <param name="dataQuery">The source data query.</param>
        /// <returns>A copy of the passed query.</returns>
        private Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQuery CopyDataQuery(Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQuery dataQuery)
        {
            Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQuery copyDataQuery = ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQueryItemsFactory)queryConnection).CreateDataQuery();
            
            // Only ObjectType, Expression and SortAttributes are carried over. The new query comes
            // from the current queryConnection.
            copyDataQuery.ObjectType = dataQuery.ObjectType;
            copyDataQuery.Expression = dataQuery.Expression;
            copyDataQuery.SortAttributes = dataQuery.SortAttributes;
            return copyDataQuery;
        }

        /// <summary>
        /// Transfers the subtree.
        /// </summary>
        /// <param name="srcChild">The source child.</param>
        /// <param name="trgParent">The target parent.</param>
        /// <param name="trgConnection">The trg connection.</param>
        private static void TransferSubtree(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject srcChild, Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject trgParent, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository.IDataRepositoryConnection trgConnection)
        {
            // Pre-order copy: the child is created under trgParent first, because its new copy,
            // transferred, is the parent for the recursive copies of its children. Recursion depth
            // equals the subtree depth.
            Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject transferred = null;

            // copy the child's hdo
            ((IDataCreate)trgConnection).CreateObject(srcChild, trgParent, out transferred);

            // copy the child's child
            System.Collections.IList childrenOfChild = ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject)srcChild).Children;
            
            // Null Children ends the copy at this object.
            if (childrenOfChild != null)
            {
                int theChildrenOfChildCount = childrenOfChild.Count;
                for (int theChildrenOfChild = 0; theChildrenOfChild < theChildrenOfChildCount; theChildrenOfChild++)
                {
                    // recursively transfer the child
                    TransferSubtree((Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject)childrenOfChild[theChildrenOfChild], transferred, trgConnection);
                }
            }
        }

        /// <summary>
        /// Saves the entire subtree rooted at obj to the db repository
        /// based on the cache status
        /// </summary>
        /// <param name="obj">The object at the root of the subtree</param>
        private void SaveToRepository(Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache obj)
        {
            // save the subtree rooted at obj
            System.Collections.IDictionary cachedObjects = obj.CachedObjects;
            if (cachedObjects != null && cachedObjects.Count > 0)
            {
                // Deletions run before any child is stored, and only when this object carries the
                // CachedObjectChanged bit. The same bit gates the ChildAdded stores in the loop
                // below. Children's own saves run before this object's Save at the end.
                if ((obj.CacheChange & CachedObjectChanged) == CachedObjectChanged && obj.DeletedChildren != null && obj.DeletedChildren.Count > 0)
                {
                    foreach (Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject deleted in obj.DeletedChildren)
                    {
                        ((IDataDelete)queryConnection).DeleteObject(deleted as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject);
                    }
                }
                foreach (string objType in cachedObjects.Keys)
                {   
                    System.Collections.IList objects = cachedObjects[objType] as System.Collections.IList;
                    foreach (Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache child in objects)
                    {
                        // save the children, if needed
                        if ((obj.CacheChange & CachedObjectChanged) == CachedObjectChanged)
                        {
                            // save the children, such those added or deleted
                            if ((child.CacheChange & ChildAdded) == ChildAdded)
                            {
                                Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject store = null;
                                ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository.IDataStore)queryConnection).StoreObject(child, obj, out store);
                                // Assigns rather than ORs, so every other flag on the child is
                                // cleared. The recursive SaveToRepository(child) below therefore
                                // no longer sees New or CachedObjectChanged on it. It calls Save
                                // on the child only if IsSubObjectsChanged.
                                child.CacheChange = Saved;
                            }
                        }

                        // save other changes
                        SaveToRepository(child);
                    }
                }
            }

            // Save if obj is new. Even though obj can't be new b/c it is already in the db (already has an ID)
            // there is no harm in calling save.
            if ((obj.CacheChange & New) == New ||
                obj.IsSubObjectsChanged)
            {
                ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject)obj).Save();
            }
        }
        
        /// <summary>
        /// Gets the LocalSystem
        /// </summary>
        public override Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject LocalSystem
        {
            get
            {
                // Time stamp check on clearing cache
                lock (this)
                {
                    // When the shared reset time differs from this instance's stamp, the instance
                    // cache is cleared before the lookup.
                    if (instanceResetTime != Zentevik.EvvaVex.Private.Base.Utilities.Config.ConfigurationAccessLayer.resetTime)
                    {
                        this.MyClearCache();
                    }

                    Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject localSys = null;
                    Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject defaults = this.LocalDefaults;
                    // A null id skips GetSystem and goes straight to the fallback below.
                    string sysID = DAIUtil.GetStringValue(defaults, LocalSystemIdTag);
                    if (sysID != null)
                    {
                        localSys = this.GetSystem(sysID);
                    }

                    if (localSys == null)
                    {
                        // Logged both when the id is absent and when GetSystem finds no match for
                        // it. The fallback takes the first cached System child of Root.
                        Log.LogWarning(LogEvent.missingConfig, "The LocalSystemID in the LocalDefaults Object Type is not Configured");
                        Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject rootObject = this.Root;
                        try
                        {
                            localSys = ((Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache)rootObject).GetChildrenOfTypeFromCache("System")[0] as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;
                        }
                        catch (Zentevik.EvvaVex.Public.Exceptions.NotPresentException e)
                        {
                            // After the fatal log the getter still returns normally, with null.
                            Log.LogFatalError(LogEvent.missingConfig, "No System(s) configured", e);
                        }
                    }

                    // Null when neither the configured id nor the fallback yields a system.
                    return localSys;
                }
            }
        }

        /// <summary>
        /// Query configuration data from local Configuration Repository.
        /// </summary>
        /// <param name="objectType">The type the returned object must be</param>
        /// <param name="expression">The boolean expression that must be true for
        /// the object to be returned</param>
        /// <param name="domain">QueryDomain</param>
        /// <returns>List of objects of the requested type that satisfy the passed expression</returns>
        public override System.Collections.IList QueryHelper(string objectType, Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQueryExpression expression, System.Collections.IList domain)
        {
            System.Collections.IList results = null;

            // Serializes queries on this instance only. Instance returns a new object on every
            // access, while root is static and shared.
            lock (this)
            {
                // A null expression with a type asks for every object of that type, and no
                // expression matching is done.
                bool isGetAll = (expression == null && objectType != null);

                if (objectType != null)
                {
                    objectType.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

                    // check if the domain contains objects of objectType. If so, use them instead
                    // of root.
                    Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject aDataObject = null;
                    if (domain != null && domain.Count > 0)
                    {
                        aDataObject = domain[0] as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;
                    }

                    // If the domain already holds objects of objectType, it is filtered directly;
                    // only its first element is checked for this. Otherwise each domain object, or
                    // Root when the domain is empty, is expanded down to its objectType
                    // descendants.
                    if (aDataObject == null || !aDataObject.IsKindOfType(objectType))
                    {
                        // get the domain starting point
                        System.Collections.IList aDomain = null;
                        if (domain == null || domain.Count == 0)
                        {
                            aDomain = new System.Collections.ArrayList(1);
                            aDomain.Add(this.Root);

                        }
                        else
                        {
                            aDomain = domain;
                        }

                        // the domain need to be of the same type of "objectType"
                        System.Collections.IList canidates = new System.Collections.ArrayList();
                        foreach (Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject startObj in aDomain)
                        {
                            // Compute the entire subtree of "objectType" from startObj,
                            // that is, all objects of type "objectType" along with followig supports.
                            // Reason for this: some objectType(such as SimpleSourceNode) might not be immediately
                            // under a System, in which case we need to first retrieve all "objectType"
                            // objects and then find their parents (Sources, Sinks, etc)
                            System.Collections.IList children = this.LoadObjectHierarchy(startObj, objectType);
                            int childrenCount = (children != null) ? children.Count : 0;
                            if (children != null && childrenCount > 0)
                            {
                                for (int i = 0; i < childrenCount; i++)
                                {
                                    canidates.Add(children[i]);
                                }
                            }
                        }

                        if (canidates.Count > 0)
                        {
                            if (isGetAll)
                            {
                                // Get-all returns the expanded candidates without the filtering
                                // pass below.
                                return canidates;
                            }

                            // With no candidates the original domain is kept, and it still has to
                            // pass the type check on its first element below.
                            domain = canidates;
                        }
                    }

                    if (domain != null && domain.Count > 0)
                    {
                        Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject sampleObject = domain[0] as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;

                        if (sampleObject.IsKindOfType(objectType))
                        {
                            // This is to compensate for DB performance. The argument is
                            // that the #configuration objects is manageable, so we can
                            // improve performance by making fewer SQL query at the cost of
                            // having to check every single object according to the expression
                            // However, we can't do well in other instances.
                            int domainCount = domain.Count;
                            for (int i = 0; i < domainCount; i++)
                            {
                                Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject candidate = domain[i] as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;
                                // Elements that are not IDataObject become null through the as
                                // cast and are skipped. When isGetAll is false, expression is
                                // non-null here, because objectType is non-null.
                                if (candidate != null && (isGetAll || ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQueryExpressionMatch)expression).Matches(candidate as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject)))
                                {
                                    if (results == null)
                                    {
                                        results = new System.Collections.ArrayList();
                                    }

                                    results.Add(candidate);
                                }
                            }
                        }
                    }
                }
            }

            // Null rather than an empty list when objectType is null or nothing matched.
            return results;
        }
        
        /// <summary>
        /// Gets the root data object for the configuration access layer.
        /// </summary>
        public override Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject Root
        {
            get
            {
                // Double-checked: the unlocked test avoids taking the type lock once root is set.
                // The second test stops two threads that both saw null from each loading
                // base.Root. root is static, so all instances share it.
                if (root == null)
                {
                    lock (typeof(DbConfigurationAccessLayer))
                    {
                        if (root == null)
                        {
                            root = base.Root;
                        }
                    }
                }

                return root;
            }
        }
        
        /// <summary>
        /// Sets the name of the ConfigurationRepository File. This
        /// property can be set more than once. All subsequence settings reset
        /// the ConfigRepository.
        /// </summary>
        public override string ConfigurationRepositoryFile
        {
            set
            {
                // Same type lock as Root's load, ClearCache and SaveCache, so a reset does not
                // interleave with them.
                lock (typeof(DbConfigurationAccessLayer))
                {
                    try
                    {
                        // A null value is ignored, and root and the connection stay as they are.
                        if (value != null)
                        {
                            // root is cleared before the file is read. Root then reloads through
                            // base.Root on next access, even if the read below fails or the file
                            // is not a RelationalDBRepository.
                            root = null;
                            Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject dbrepository = Zentevik.EvvaVex.Private.Base.Utilities.DataAccess.StreamerUtil.ReadHierarchicalDataObjectFromXMLFile(value, Dictionary);
                            // Only a RelationalDBRepository replaces the shared configRepository,
                            // queryConnection and expressionFactory. Any other type leaves the
                            // previous connection in place.
                            if (dbrepository.IsKindOfType("RelationalDBRepository"))
                            {
                                ConfigurationAccessLayer.configRepository = Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory.CreateConfigRepository();
                                ConfigurationAccessLayer.configRepository.Init(dbrepository);
                                this.queryConnection = ConfigurationAccessLayer.configRepository.ConnectToRepository() as Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IDataQueryEvaluate;
                                expressionFactory = ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query.IGetDataQueryExpressionFactory)queryConnection).DataQueryExpressionFactory;
                            }
                            else
                            {
                                Console.WriteLine("{0} RelationalDbRepository does not exist in.", value);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogUserRecoverableError(LogEvent.configComposeSettingsException,
                            "Error in using new configuration file: " + e.Message, e);
                        // Every failure is logged first. SystemException types are rethrown
                        // unchanged, and everything else is wrapped in FailException.
                        if (e is SystemException)
                        {
                            throw;
                        }

                        throw new FailException(e.Message, e);
                    }
                }
            }
        }
        
        /// <summary>
        /// Clears cache in this instance of ConfigurationAccessLayer
        /// </summary>
        override public void ClearCache()
        {
            // The base cache is cleared first, then the shared root's cached children. root itself
            // stays set.
            base.ClearCache();
            lock (typeof (DbConfigurationAccessLayer))
            {
                if (root != null)
                {
                    Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache dbRoot =
                        root as Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache;
                    if (dbRoot != null)
                    {
                        dbRoot.CachedObjects = null;
                    }
                }
            }
        }

        /// <summary>
        /// Commits the entire in memory hierarchy to disk
        /// </summary>
        public override void SaveCache()
        {
            base.SaveCache();
            lock (typeof (DbConfigurationAccessLayer))
            {
                if (root != null)
                {
                    // Pending cache changes are written before the cache is discarded; dropping it
                    // first would lose them.
                    SaveToRepository(root as Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache);
                    Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache dbRoot =
                        root as Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache;
                    if (dbRoot != null)
                    {
                       // After saving, the cached children are dropped as in ClearCache.
                       dbRoot.CachedObjects = null;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds object to the config repository
        /// </summary>
        /// <param name="dataObject"> data object to be added to the repository</param>
        /// <param name="parent">defines the parent to which the
        /// object will be stored</param>
        /// <param name="storedObject">persistent IDO to be stored</param>
        public override void StoreObject
            (Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject dataObject,
            Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject parent,
             out Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject storedObject
            )
        {
            storedObject = null;
            // Only the parent's cache changes; nothing reaches the repository until SaveCache.
            // With a null parent nothing is added and storedObject stays null.
            if (parent != null)
            {
                System.Collections.IList dataObjectList = new System.Collections.ArrayList(1);
                dataObjectList.Add(dataObject);
                ((Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache)parent).AddChildrenToCache(dataObjectList);
                // The stored object is the passed object itself, or null if it is not an
                // IPersistentDataObject.
                storedObject = dataObject as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject;
            }
        }
        
        /// <summary>
        /// Adds a collection of objects to the config repository
        /// </summary>
        /// <param name="dataObjectCltn">the collection of 
        /// data objects to be added to the repository</param>
        /// <param name="parent">defines the parent to which the
        /// object will be stored</param>
        /// <param name="storedObjectCltn">persistent IDO to be stored</param>
        public override void StoreObjects
            (System.Collections.IList dataObjectCltn,
            Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject parent,
            out System.Collections.IList storedObjectCltn
            )
        {
            storedObjectCltn = null;
            if (parent != null)
            {
                ((Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache)parent).AddChildrenToCache(dataObjectCltn);
                // The returned collection is the input list itself.
                storedObjectCltn = dataObjectCltn;
            }
        }
        
        /// <summary>
        /// Deletes the passed object from this ConfigurationAccessLayer
        /// </summary>
        /// <param name="dataObject">The persistent IDO to be deleted</param>
        public override void DeleteObject(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject dataObject)
        {
            if (dataObject != null)
            {
                Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache parent = 
                    ((Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IHierarchicalDataObject)dataObject).Parent as Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject.IDbHierarchicalDataObjectCache;
                // An object whose parent is not a cache object is skipped without error. As with
                // StoreObject, only the cache changes.
                if (parent != null)
                {
                    System.Collections.IList aList = new System.Collections.ArrayList(1);
                    aList.Add(dataObject);
                    parent.RemoveChildrenFromCache(aList);
                }
            }
        }
        
        /// <summary>
        /// Deletes a collection of objects from this ConfigurationAccessLayer
        /// </summary>
        /// <param name="dataObjectCltn">The collection of persistent 
        /// IDO to be deleted.</param>
        /// <param name="deletedObjectCltn">Collection of deleted objects</param>
        public override void DeleteObjects
            (System.Collections.IList dataObjectCltn,
            out System.Collections.IList deletedObjectCltn
            )
        {
            deletedObjectCltn = new System.Collections.ArrayList();
            int collectionSize = dataObjectCltn.Count;
            for (int iCntr = 0; iCntr < collectionSize; iCntr++)
            {
                DeleteObject(dataObjectCltn[iCntr] as Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IPersistentDataObject);
                // Every input element is reported as deleted, including ones DeleteObject skipped
                // because they were null or had no cache parent.
                deletedObjectCltn.Add(dataObjectCltn[iCntr]);
            }
        }
    }
}
