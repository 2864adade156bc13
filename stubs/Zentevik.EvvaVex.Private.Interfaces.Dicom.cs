// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Dicom:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Dicom
{
    public partial interface IDataSinkConnection
    {
    }

    public partial interface IDataSourceConnection
    {
    }

    public partial interface IGetAcceptedAssociation
    {
    }

}
