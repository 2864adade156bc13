// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types.DataAccess:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Types.DataAccess
{
    public partial interface IStorableObjectKey
    {
    }

}
