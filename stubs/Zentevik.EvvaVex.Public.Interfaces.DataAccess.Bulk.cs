// Stand-in for the platform's bulk data value: only the members this library calls.
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk
{
    /// <summary>A bulk data attribute value (e.g. pixel data).</summary>
    public partial interface IBulkData : IDataAttributeValue
    {
        /// <summary>Size in bytes.</summary>
        long Size { get; }
    }
}
