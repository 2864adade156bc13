using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Types.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Types.PatientInformationAndDistribution;
using Zentevik.EvvaVex.Public.Types.Kheops;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Repository
{
	/// <summary>
	/// This class provides access to database independent utility functions
	/// </summary>
	public static class IsKindOfCache
	{
		/// <summary>
		/// Hierarchy level used if the object type is unknown
		/// </summary>
		private const int LevelIfUnknown = 888; // Bigger than PATIENT_LEVEL
		/// <summary>
		/// Levels for unknown types (888) and for types without relations (999) sort after every
		/// real hierarchy depth. Types with no relations sort after unknown ones.
		/// </summary>
		private const int LevelIfNoRelations = 999; // Bigger than ANY LEVEL, used in CompareOnHierarchyLevel, Reason: no PIIM configuration
        #region IsKindOfCache.cs
        //
        //  IsKindOf() caches the results, for better performance when _not_ using PIIM configuration file
        //  is needed for union patients / union studies queries. (IUP-3620)
        //
        private static readonly StringComparer Ordinal = StringComparer.Ordinal;
        private static readonly StringComparer ObjectTypeComparer = RepositoryUtil.ObjectTypeComparer;
        /// <summary>
        /// Outer key is the actual object type and inner key the requested type, both compared
        /// ordinally. Names that differ only in case get separate entries, even where
        /// ObjectTypeComparer treats them as equal. Entries are never removed for the life of the
        /// process.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, bool>> objectTypeCache = new Dictionary<string, Dictionary<string, bool>>(31, Ordinal);

        /// <summary>
		/// Tells wether or not an object type is a derivation from another object type, 
		/// method is using CACHING
		/// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="key">Storable object key</param>
		/// <returns>true if the requested type is the same as or derived from the original type</returns>
        public static bool IsKindOf(string requestedType, IStorableObjectKey key)
        {
            // key must not be null. ObjectType is read from the key, so a cache hit never loads
            // the object.
            string actualType = key.ObjectType;
            // cache could be used
            Dictionary<string, bool> isKindOfRequestedType;
            bool r;
            // Only the lookup and the creation of the inner dictionary are locked. The type check
            // runs outside the lock, so two threads may compute the same pair; the indexer write
            // below then overwrites instead of throwing as Add would.
            lock (objectTypeCache)
            {
                if (objectTypeCache.TryGetValue(actualType, out isKindOfRequestedType))
                {
                    if (isKindOfRequestedType.TryGetValue(requestedType, out r))
                    {
                        return r;
                    }
                }
                else
                {
                    isKindOfRequestedType = new Dictionary<string, bool>(17, Ordinal);
                    objectTypeCache.Add(actualType, isKindOfRequestedType);
                }
            }

            // Resolving the object happens only on a cache miss. A missing object gives false and
            // caches nothing.
            IStorableObject actualObject = key.StorableObject; // lazy loading
            if (actualObject == null)
            {
                return false;
            }
            IDataObject dataObject = actualObject.OriginalDataObject; // take implicit Lazy Loading the object content

            r = dataObject.IsKindOfType(requestedType);

            // update cache
            lock (objectTypeCache)
            {
                isKindOfRequestedType[requestedType] = r;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfo(LogEvent.IsKindOfCache, "'" + actualType + "'" + (r ? "" : " NOT ") + " IsKindOf '" + requestedType + "'");
            return r;
        }

        /// <summary>
        /// Tells wether or not an object type is a derivation from another object type, 
        /// method is using CACHING
        /// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="actualObject">actual object</param>
        /// <returns>true if the requested type is the same as or derived from the original type</returns>
        public static bool IsKindOf(string requestedType, IStorableObject actualObject)
        {
            if (actualObject == null)
            {
                return false;
            }
            string actualType = actualObject.ObjectType;
            // A null object gives false without creating a cache entry.
            return IsKindOf(requestedType, actualObject, actualType);
        }

        /// <summary>
        /// Tells wether or not an object type is a derivation from another object type, 
        /// method is using CACHING
        /// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="actualObject">The concrete actualObject</param>
        /// <param name="actualType">The type of the actual object</param>
        /// <returns>true if the requested type is the same as or derived from the original type</returns>
        public static bool IsKindOf(string requestedType, IStorableObject actualObject, string actualType)
        {
            // fill cache
            Dictionary<string, bool> isKindOfRequestedType;
            bool r;
            lock (objectTypeCache)
            {
                if (objectTypeCache.TryGetValue(actualType, out isKindOfRequestedType))
                {
                    if (isKindOfRequestedType.TryGetValue(requestedType, out r))
                    {
                        return r;
                    }
                }
                else
                {
                    isKindOfRequestedType = new Dictionary<string, bool>(31, Ordinal);
                    objectTypeCache.Add(actualType, isKindOfRequestedType);
                }
            }

            // Equal names are answered without touching OriginalDataObject, which avoids loading
            // the object content.
            if (ObjectTypeComparer.Compare(actualType, requestedType) == 0)
            {
                r = true;
            }
            else
            {
                // ask DataObject this time
                r = actualObject.OriginalDataObject.IsKindOfType(requestedType); // parameter must be coded (requestedType), cf.Patient
            }

            // update cache
            lock (objectTypeCache)
            {
                isKindOfRequestedType[requestedType] = r;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfo(LogEvent.IsKindOfCache, "'" + actualType + "'" + (r ? "" : " NOT ") + " IsKindOf '" + requestedType + "'");
            return r;
        }

        /// <summary>
        /// Tells wether or not the type of a data object is a derivation from another object type, 
        /// method is using CACHING
        /// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="actualObject">actual data object</param>
        /// <returns>true if the requested type is the same as or derived from the original type</returns>
        public static bool IsKindOf(string requestedType, IDataObject actualObject)
        {
            if (actualObject == null)
            {
                return false;
            }
            // Storable objects go through the storable overload, which asks OriginalDataObject
            // rather than the wrapper.
            IStorableObject storableObject = actualObject as IStorableObject;
            if (storableObject != null)
            {
                return IsKindOf(requestedType, storableObject);                
            }
            return IsKindOf(requestedType, actualObject, actualObject.Type);
        }

        /// <summary>
        /// Tells wether or not the type of a data object is a derivation from another object type, 
        /// method is using CACHING
        /// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="actualObject">actual data object</param>
        /// <param name="actualType">The type of the actual object</param>
        /// <returns>true if the requested type is the same as or derived from the original type</returns>
        public static bool IsKindOf(string requestedType, IDataObject actualObject, string actualType)
        {
            // fill cache
            Dictionary<string, bool> isKindOfRequestedType;
            bool r;
            lock (objectTypeCache)
            {
                if (objectTypeCache.TryGetValue(actualType, out isKindOfRequestedType))
                {
                    if (isKindOfRequestedType.TryGetValue(requestedType, out r))
                    {
                        return r;
                    }
                }
                else
                {
                    isKindOfRequestedType = new Dictionary<string, bool>(31, Ordinal);
                    objectTypeCache.Add(actualType, isKindOfRequestedType);
                }
            }

            if (ObjectTypeComparer.Compare(actualType, requestedType) == 0)
            {
                r = true;
            }
            else
            {
                // ask DataObject this time
                r = actualObject.IsKindOfType(requestedType); // parameter must be coded (requestedType), cf.Patient
            }

            // update cache
            lock (objectTypeCache)
            {
                isKindOfRequestedType[requestedType] = r;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfo(LogEvent.IsKindOfCache, "'" + actualType + "'" + (r ? "" : " NOT ") + " IsKindOf '" + requestedType + "'");
            return r;
        }

        /// <summary>
        /// Tells wether or not a type definition is a derivation from another object type, 
        /// method is using CACHING
        /// </summary>
        /// <param name="requestedType">Requested object type</param>
        /// <param name="definition">Object type definition</param>
        /// <returns>true if the requested type is the same as or a super type of the definition</returns>
        public static bool IsKindOf(string requestedType, IDataObjectTypeDefinition definition)
        {
            if (definition == null)
            {
                return false;
            }
            string objectType = definition.Name;
            // fill cache
            Dictionary<string, bool> isKindOfRequestedType;
            bool r;
            lock (objectTypeCache)
            {
                if (objectTypeCache.TryGetValue(objectType, out isKindOfRequestedType))
                {
                    if (isKindOfRequestedType.TryGetValue(requestedType, out r))
                    {
                        return r;
                    }
                }
                else
                {
                    isKindOfRequestedType = new Dictionary<string, bool>(31, Ordinal);
                    objectTypeCache.Add(objectType, isKindOfRequestedType);
                }
            }

            if (ObjectTypeComparer.Compare(objectType, requestedType) == 0)
            {
                r = true;
            }
            else
            {
                // This walks up the Super chain and ends when Super is null, which gives false.
                // Every ancestor visited gets its own cache entry. For Image→Series→Study, asking
                // for "Study" on Image caches true for Image, Series and Study.
                r = IsKindOf(requestedType, definition.Super);
            }

            // update cache
            lock (objectTypeCache)
            {
                isKindOfRequestedType[requestedType] = r;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfo(LogEvent.IsKindOfCache, "'" + objectType + "'" + (r ? "" : " NOT ") + " IsKindOf '" + requestedType + "'");
            return r;
        }

        #region ObjectTypeLevel
        private static readonly Dictionary<string, ObjectTypeLevel> objectTypeLevelCache = new Dictionary<string, ObjectTypeLevel>(31, Ordinal);
	    /// <summary>
        /// Determines the hierarchy level of the type of a data object, method is using CACHING
        /// </summary>
        /// <param name="dataObject">The data object</param>
        /// <returns>The level of the object type</returns>
        public static ObjectTypeLevel DetermineObjectTypeLevel(IDataObject dataObject)
        {
            if (dataObject == null)
            {
                return ObjectTypeLevel.Undefined;
            }
            string objectType = dataObject.Type;

            // is there a cache aleady ?
            ObjectTypeLevel answer;
            lock (objectTypeLevelCache)
            {
                if (objectTypeLevelCache.TryGetValue(objectType, out answer))
                {
                    return answer;
                }
            }

            // Checks run from Root downwards, and the first match wins. A type that is a kind of
            // several of these gets the highest one.
            if (dataObject.IsKindOfType("Root"))
            {
                answer = ObjectTypeLevel.RootLevel;
            }
            else if (dataObject.IsKindOfType("Patient"))
            {
                answer = ObjectTypeLevel.PatientLevel;
            }
            else if (dataObject.IsKindOfType("Study"))
            {
                answer = ObjectTypeLevel.StudyLevel;
            }
            else if (dataObject.IsKindOfType("Examination"))
            {
                answer = ObjectTypeLevel.ExaminationLevel;
            }
            else if (dataObject.IsKindOfType("Series"))
            {
                answer = ObjectTypeLevel.SeriesLevel;
            }
            else
            {
                // try to understand
                IDataObjectDictionaryAccess dd = dataObject as IDataObjectDictionaryAccess;
                IDataObjectTypeDefinition definition = null;
                if (dd != null)
                {
                    definition = dd.ObjectTypeDefinition;
                }

                // and, if not successfull by dd, use PIIMDictionary
                if (definition == null)
                {
                    definition = DAIDictionaryUtil.PIIMDictionary.GetObjectTypeDefinition(objectType);
                }
                if (definition == null)
                {
                    // Undefined is cached for this type, so entries added to the dictionary later
                    // are not seen for it.
                    Log.LogInfoAlways(LogEvent.IsKindOfCache, "DetermineObjectTypeLevel: Incomplete PIIM Dictionary, ObjectType '" + objectType + "' is undefined");
                    answer = ObjectTypeLevel.Undefined;
                }
                else
                {
                    // Caching is left to the definition overload, which stores the result under
                    // definition.Name.
                    return DetermineObjectTypeLevel(definition);
                }
            }
            // update cache
            lock (objectTypeLevelCache)
            {
                objectTypeLevelCache[objectType] = answer;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfoAlways(LogEvent.IsKindOfCache, "ObjectTypeLevel cache: ObjectType '" + objectType + "' is " + answer);

            return answer;
        }

        /// <summary>
        /// Determines the hierarchy level of an object type definition, method is using CACHING
        /// </summary>
        /// <param name="definition">The object type definition</param>
        /// <returns>The level of the object type</returns>
        public static ObjectTypeLevel DetermineObjectTypeLevel(IDataObjectTypeDefinition definition)
        {
            if (definition == null)
            {
                return ObjectTypeLevel.Undefined;
            }

            string objectType = definition.Name;
            // is there a cache aleady ?
            ObjectTypeLevel answer;
            lock (objectTypeLevelCache)
            {
                if (objectTypeLevelCache.TryGetValue(objectType, out answer))
                {
                    return answer;
                }
            }

            // Uses the cached IsKindOf for definitions, so the Super chain walk is shared with
            // later IsKindOf calls.
            if (IsKindOf("Root", definition))
            {
                answer = ObjectTypeLevel.RootLevel;
            }
            else if (IsKindOf("Patient", definition))
            {
                answer = ObjectTypeLevel.PatientLevel;
            }
            else if (IsKindOf("Study", definition))
            {
                answer = ObjectTypeLevel.StudyLevel;
            }
            else if (IsKindOf("Examination", definition))
            {
                answer = ObjectTypeLevel.ExaminationLevel;
            }
            else if (IsKindOf("Series", definition))
            {
                answer = ObjectTypeLevel.SeriesLevel;
            }
            else
            {
                // Images
                IList children = definition.Children;
                // Having children is checked before having a parent, so a root-less type with
                // children is still OtherNonLeaf.
                if (children != null && children.Count > 0)
                {
                    answer = ObjectTypeLevel.OtherNonLeaf;
                }
                else if (definition.Parent == null)
                {
                    answer = ObjectTypeLevel.Undefined; // definition without relations is worst case
                }
                else
                {
                    answer = ObjectTypeLevel.OtherLeaf;
                }
            }
            // update cache
            lock (objectTypeLevelCache)
            {
                objectTypeLevelCache[objectType] = answer;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfoAlways(LogEvent.IsKindOfCache, "ObjectTypeLevel cache: ObjectType '" + objectType + "' is " + answer);

            return answer;
        }
        #endregion ObjectTypeLevel

        #region LeafCache
        private static readonly Dictionary<string, bool> isLeafCache = new Dictionary<string, bool>(31, Ordinal);
		/// <summary>
        /// Tells whether the type of a data object has no child types, method is using CACHING
        /// </summary>
        /// <param name="dataObject">The data object</param>
        /// <returns>true if the object type is a leaf</returns>
		public static bool IsLeaf(IDataObject dataObject)
		{
            if (dataObject == null)
            {
                // A null object counts as a leaf and is not cached.
                return true; // I like it!
            }
            string objectType = dataObject.Type;
            return IsLeaf(dataObject, objectType);
		}

        /// <summary>
        /// objectType is the cache key and must be the type of dataObject; an answer computed from
        /// one object is stored under that name for all later objects.
        /// </summary>
        public static bool IsLeaf(IDataObject dataObject, string objectType)
        {
            // is therer an answer already?
            bool answer;
            lock (isLeafCache)
            {
                if (isLeafCache.TryGetValue(objectType, out answer))
                {
                    return answer;
                }
            }

            // An object carrying both attributes is taken as a leaf without consulting the
            // dictionary. Because the result is cached per type, the first object seen decides for
            // its whole type.
            answer = dataObject.HasAttribute(DataAccessDictionary.AttributeValueOperation) && 
                     dataObject.HasAttribute(DataAccessDictionary.DataObjectLoadState);
            if (!answer)
            {
                IDataObjectDictionaryAccess dd = dataObject as IDataObjectDictionaryAccess;
                IDataObjectTypeDefinition definition = null;
                if (dd != null)
                {
                    definition = dd.ObjectTypeDefinition;
                }

                // and, if not successfull by dd, use PIIMDictionary
                if (definition == null)
                {
                    definition = DAIDictionaryUtil.PIIMDictionary.GetObjectTypeDefinition(objectType);
                }
                if (definition == null)
                {
                    Log.LogInfoAlways(LogEvent.IsKindOfCache, "IsLeaf cache: Incomplete PIIM Dictionary, ObjectType '" + objectType + "' is undefined");
                    // A type missing from the dictionary is cached as a non-leaf.
                    answer = false;
                }
                else
                {
                    IList children = definition.Children;
                    if (children != null && children.Count > 0)
                    {
                        answer = false;
                    }
                    else
                    {
                        answer = true;
                    }
                }
            }

            // update cache
            lock (isLeafCache)
            {
                isLeafCache[objectType] = answer;
            }

            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfoAlways(LogEvent.IsKindOfCache, "IsLeaf cache: ObjectType '" + objectType + "' is " + (answer ? "Leaf" : "NonLeaf"));

            return answer;
        }
        #endregion LeafCache

        #region Compare on HierarchyLevel
        private static readonly Dictionary<string, int> objectHierarchyLevelCache = new Dictionary<string, int>(31, Ordinal);
	    /// <summary>
	    /// Sorts by hierarchy depth, shallower first. Levels are small non-negative numbers (depth,
	    /// or 888/999 plus depth), so ix - iy cannot overflow.
	    /// </summary>
	    private class HierarchyLevelComparer : IComparer<string> // the Class provides the heigth of the object types
        {
            internal static readonly HierarchyLevelComparer Instance = new HierarchyLevelComparer();
            #region Implementation of IComparer
            public int Compare(string x, string y)
            {
                int ix = HierarchyLevel(x);
                int iy = HierarchyLevel(y);
                if (ix == iy)
                {
                    // Equal levels are ordered by case-insensitive name. This keeps sort results
                    // repeatable, since Array.Sort is not stable.
                    return StringComparer.OrdinalIgnoreCase.Compare(x, y); // to get a sorted result
                }
                return ix - iy;
            }
            #endregion // Implementation of IComparer
        }
        public static int CompareOnHierarchyLevel(string objectType1, string objectType2)
        {
            return IsKindOfCache.HierarchyLevelComparer.Instance.Compare(objectType1, objectType2);
        }
	    /// <summary>
	    /// Determines the depth of an object type in the hierarchy, method is using CACHING
	    /// </summary>
	    /// <param name="objectType">The object type</param>
	    /// <returns>The hierarchy level</returns>
	    public static int HierarchyLevel(string objectType)
        {
            // Null or empty types rank as unknown and are not cached.
            if (string.IsNullOrEmpty(objectType))
            {
                return LevelIfUnknown;
            }
            // is therer an answer already?
            int answer;
            lock (objectHierarchyLevelCache)
            {
                if (objectHierarchyLevelCache.TryGetValue(objectType, out answer))
                {
                    return answer;
                }
            }

            // This uses CompleteMultiDictionary, unlike the level and leaf checks, which use the
            // PIIM dictionary.
            IDataObjectTypeDefinition definition = DAIDictionaryUtil.CompleteMultiDictionary.GetObjectTypeDefinition(objectType);
            if (definition != null)
            {
                if (definition.Parent == null)
                {
                    // Only a null Children list counts as having no relations; an empty list with
                    // no parent gives level 0.
                    if (definition.Children == null)
                    {
                        answer = LevelIfNoRelations;
                    }
                    else
                    {
                        answer = 0;
                    }
                    
                }
                else
                {
                    // Depth is counted from the topmost parent. A child of a root type gets 1 and
                    // its child gets 2. A parent missing from the dictionary yields 888 + 1.
                    answer = HierarchyLevel(definition.Parent.Name) + 1;
                }
            }
            else
            {
                answer = LevelIfUnknown;
            }
            // update cache
            lock (objectHierarchyLevelCache)
            {
                objectHierarchyLevelCache[objectType] = answer;
            }
            if (LogEvent.IsKindOfCache.IsOn) Log.LogInfo(LogEvent.IsKindOfCache, "HierarchyLevel cache: ObjectType '" + objectType + "' level=" + answer);
            return answer;
        }
        #endregion // Compare on HierarchyLevel

        /// <summary>
        /// Sort the passed object types according to their inheritance hierarchy (higher ones first)
        /// 
        /// Use in CASH if dataObject is unknown
        /// </summary>
        /// <param name="objectTypes"></param>
        public static void SortOnHierarchyLevel(string[] objectTypes)
        {
            // Sorts the array in place, types nearer the root first, with unknown and unrelated
            // types last.
            Array.Sort<string>(objectTypes, IsKindOfCache.HierarchyLevelComparer.Instance);
        }
    }
    #endregion
}
