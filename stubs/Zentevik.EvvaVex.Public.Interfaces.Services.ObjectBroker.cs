// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Services.ObjectBroker
{
    public partial interface IObjectBroker
    {
    }

}
