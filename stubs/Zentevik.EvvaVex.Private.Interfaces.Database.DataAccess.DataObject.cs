// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.Collections;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Interfaces.Database.DataAccess.DataObject
{
    /// <summary>A database-backed hierarchical data object that caches its children in memory until saved.</summary>
    public partial interface IDbHierarchicalDataObjectCache : IPersistentDataObject
    {
        /// <summary>The cached children of one type.</summary>
        IList GetChildrenOfTypeFromCache(string objectType);

        /// <summary>The cached children, keyed by object type (values are IList); null clears the cache.</summary>
        IDictionary CachedObjects { get; set; }

        /// <summary>Bit flags of what changed in the cache (new, cached object changed, child added, saved).</summary>
        byte CacheChange { get; set; }

        /// <summary>Children removed from the cache and not yet deleted from the database.</summary>
        IList DeletedChildren { get; }

        /// <summary>True when attributes of sub-objects changed.</summary>
        bool IsSubObjectsChanged { get; }

        void AddChildrenToCache(IList children);

        void RemoveChildrenFromCache(IList children);
    }
}
