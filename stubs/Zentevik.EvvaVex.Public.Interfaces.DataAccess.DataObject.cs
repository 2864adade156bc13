// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
    /// <summary>Result of comparing two values or objects.</summary>
    public enum CompareResult
    {
        Less = -1,
        Equal = 0,
        Greater = 1,
        Error = 2,
        NotAvailable = 3,
    }

    public partial interface ISerializedDataObject
    {
    }

}
