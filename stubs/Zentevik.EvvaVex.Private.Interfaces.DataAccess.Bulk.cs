// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk
{
    /// <summary>Bulk data held in memory.</summary>
    public partial interface IBulkDataMemory
    {
        /// <summary>Takes the given bytes as the bulk data.</summary>
        void Init(byte[] bytes);
    }
}
