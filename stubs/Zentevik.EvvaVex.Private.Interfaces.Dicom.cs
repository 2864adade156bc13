// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Dicom:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Interfaces.Dicom
{
    /// <summary>Prints a data object in DICOM dump form.</summary>
    public partial interface IDICOMObjectPrintWriter
    {
        void PrintDataObject(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject dataObject);

        /// <summary>The printed text.</summary>
        string AsString();
    }

    public partial interface IDataSinkConnection
    {
    }

    public partial interface IDataSourceConnection
    {
    }

    public partial interface IGetAcceptedAssociation
    {
        /// <summary>The negotiated (accepted) association of the connection.</summary>
        IDataObject AcceptedAssociation { get; }
    }

}
