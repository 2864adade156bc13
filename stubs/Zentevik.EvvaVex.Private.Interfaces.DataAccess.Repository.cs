// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository
{
    public partial interface IGetDataDictionary
    {
    }

    public partial interface IRepositoryClient
    {
    }

    public partial interface IRepositoryDefinition
    {
    }

    public partial interface IStorableObject
    {
    }

}
