// Stand-in for the platform's repository client interfaces (namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository):
// only the members this library calls (RepositoryUtil, IsKindOfCache, PluginUtil, StorableObjectUtil).
using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository
{
    /// <summary>An object of a repository, loaded lazily through its repository client.</summary>
    public partial interface IStorableObject
    {
        /// <summary>The object type (PIIM type name).</summary>
        string ObjectType { get; }

        /// <summary>The data object as read from the repository (loads it when needed).</summary>
        IDataObject OriginalDataObject { get; }

        /// <summary>The hierarchy level of the object type.</summary>
        ObjectTypeLevel ObjectTypeLevel { get; }

        /// <summary>The parent object in the hierarchy, or null.</summary>
        IDataObject Parent { get; }

        /// <summary>The keys of the children known without loading them, or null.</summary>
        IList<IStorableObjectKey> TryGetChildKeys { get; }

        /// <summary>The keys of the children; setting null makes the next load read them again.</summary>
        IList<IStorableObjectKey> ChildKeys { set; }

        /// <summary>The client of the repository the object is stored in.</summary>
        IRepositoryClient RepositoryClient { get; }

        /// <summary>Loads the object (and its children keys) from the repository.</summary>
        void Load();
    }

    /// <summary>The key of a storable object: enough to find it without loading it.</summary>
    public partial interface IStorableObjectKey
    {
        /// <summary>The object type (PIIM type name).</summary>
        string ObjectType { get; }

        /// <summary>The object itself (loaded lazily).</summary>
        IStorableObject StorableObject { get; }

        /// <summary>The client of the repository that holds the object.</summary>
        IRepositoryClient RepositoryClient { get; }

        /// <summary>The repository object id.</summary>
        string ROID { get; }
    }

    /// <summary>A client connected to one repository.</summary>
    public partial interface IRepositoryClient
    {
        IRepositoryDefinition RepositoryDefinition { get; }
        IDataRepository DataRepository { get; }
        IDataRepositoryConnection RepositoryConnection { get; }
        IRepositoryCache RepositoryCache { get; }
    }

    /// <summary>Administration of a repository client: its usage settings.</summary>
    public partial interface IRepositoryClientAdministration
    {
        /// <summary>The value of a usage setting (a string "TRUE"/"FALSE" or a data object), or null.</summary>
        object GetRepositoryUsageSettings(uint tag);
    }

    /// <summary>The configured definition of a repository.</summary>
    public partial interface IRepositoryDefinition
    {
        /// <summary>The ID of the repository in the configuration.</summary>
        string RepositoryID { get; }

        /// <summary>The configuration object type of the repository (e.g. "DBRepository").</summary>
        string RepositoryType { get; }

        /// <summary>The configuration data object of the repository.</summary>
        IDataObject Definition { get; }
    }

    /// <summary>The objects of a repository client kept in memory.</summary>
    public partial interface IRepositoryCache
    {
        /// <summary>The cached object with this ROID, or null.</summary>
        IStorableObject GetCachedStorableObject(string roid);
    }

    /// <summary>Tells how expensive access to a repository is: whether full access to objects is cheap, and allowed.</summary>
    public partial interface ICheapAccess
    {
        bool FullAccessCheap { get; }
        bool FullAccessAllowed { get; }
    }

    /// <summary>The view mode of a storable object.</summary>
    public partial interface IViewMode
    {
        bool ModeFullAccess { set; }
    }

    /// <summary>Marks a connection that wraps a native (e.g. DICOM) repository connection.</summary>
    public partial interface IGetNativeRepositoryConnection
    {
    }

    /// <summary>A plugin that works on the connection of a repository.</summary>
    public partial interface IConnectionPlugin
    {
        void Initialize(string repositoryId, IDataRepository repository, IDataRepositoryConnection connection, string context);
    }
}
