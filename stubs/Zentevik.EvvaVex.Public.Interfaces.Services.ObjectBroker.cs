// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker
{
    /// <summary>Hands out (remote) objects described by a data object.</summary>
    public partial interface IObjectBroker
    {
        object GetObject(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject brokerData);
    }

}
