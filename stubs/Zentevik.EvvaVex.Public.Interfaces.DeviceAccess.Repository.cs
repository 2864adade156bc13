// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DeviceAccess.Repository:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DeviceAccess.Repository
{
    public partial interface IDeviceAccessFactory
    {
    }

}
