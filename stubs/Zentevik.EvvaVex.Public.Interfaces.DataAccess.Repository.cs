// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.Collections;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository
{
    /// <summary>Raised when data objects of one object type were created, updated or deleted in a repository.</summary>
    /// <param name="objectType">The object type concerned.</param>
    /// <param name="roidCltn">The ROIDs of the objects concerned.</param>
    public delegate void DataRepositoryObjectTypeEventHandler(string objectType, string[] roidCltn);

    /// <summary>A repository on a volume that has a label (removable media).</summary>
    public partial interface IGetVolumeLabel
    {
        /// <summary>The label of the volume; may throw an IOException.</summary>
        string VolumeLabel { get; }
    }

    public partial interface IDataRepository
    {
        /// <summary>Initialises the repository from its configuration object (may be null).</summary>
        void Init(IDataObject configuration);

        /// <summary>Opens a connection to the repository.</summary>
        IDataRepositoryConnection ConnectToRepository();
    }

    public partial interface IDataRepositoryConnection
    {
        /// <summary>The root object of the repository's hierarchy.</summary>
        IHierarchicalDataObject Root { get; }
    }

    public partial interface IDataStore
    {
        void StoreObject(IDataObject dataObject, IPersistentDataObject parent, out IPersistentDataObject storedObject);

        void StoreObjects(IList dataObjectCltn, IPersistentDataObject parent, out IList storedObjectCltn);
    }

    public partial interface IDataDelete
    {
        void DeleteObject(IPersistentDataObject dataObject);

        void DeleteObjects(IList dataObjectCltn, out IList deletedObjectCltn);
    }

    public partial interface IDataCreate
    {
        void CreateObject(IDataObject dataObject, IPersistentDataObject parent, out IPersistentDataObject createdObject);
    }

    public partial interface ISaveCache
    {
        void SaveCache();
    }

    public partial interface IManageCache
    {
        void ClearCache();
    }

    /// <summary>Creates data repositories by id.</summary>
    public partial interface IDataRepositoryFactory
    {
        IDataRepository CreateDataRepository(string repositoryID);
    }

    public partial interface IDataRepositoryObjectTypeNotify
    {
    }

}
