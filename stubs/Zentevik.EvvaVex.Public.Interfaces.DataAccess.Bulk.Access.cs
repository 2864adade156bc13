// Stand-in for the platform's bulk-data access interfaces
// (namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk): only the members this library calls.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk
{
    /// <summary>Bulk data read at any offset.</summary>
    public partial interface IBulkDataRandomAccess
    {
        /// <summary>Copies <paramref name="size"/> bytes from <paramref name="offset"/> into buffer at bufferOffset.</summary>
        void GetBulkSegment(long offset, long size, ref byte[] buffer, long bufferOffset);
    }

    /// <summary>Bulk data read front to back.</summary>
    public partial interface IBulkDataStreamAccess
    {
        /// <summary>Reads up to <paramref name="count"/> bytes at <paramref name="offset"/>; returns the number read.</summary>
        long ReadNext(long count, long bufferSize, ref byte[] buffer, long offset, out bool endReached);
    }

    /// <summary>Bulk data read as a whole.</summary>
    public partial interface IBulkDataAccess
    {
        /// <summary>Size of the bulk data in bytes.</summary>
        long Size { get; }

        /// <summary>Copies the first <paramref name="size"/> bytes into buffer.</summary>
        void GetBulk(long size, ref byte[] buffer);
    }
}
