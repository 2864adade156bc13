// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer
{
    /// <summary>Package-level control of a data object output stream.</summary>
    public partial interface IPkgDataObjectOutputStreamCtl
    {
        void WriteBulkValues(bool writeBulkValues);

        bool Filtering { set; }
    }
}
