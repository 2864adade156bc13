// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Config.Setting:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Interfaces.Config.Setting
{
    public partial interface IComposeConfigSettings
    {
    }

    public partial interface IConfigurationAccessLayer
    {
        /// <summary>The configuration object of the repository with this ID, or null.</summary>
        IDataObject GetRepositoryDefinition(string repositoryID);

        /// <summary>The configuration object of the local system.</summary>
        IDataObject LocalSystem { get; }

        /// <summary>The configuration object of the local DICOM network repository, or null.</summary>
        IDataObject LocalDICOMNetworkRepository { get; }

        /// <summary>The CLSID of the local logging repository, or null.</summary>
        string LocalLoggingRepositoryCOMCLSID { get; }
    }

    public partial interface IConfigDICOMCompositionAccess
    {
    }

    public partial interface ITransferSettings
    {
    }

}
