// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces
{
    public partial interface IAuditTrail
    {
        /// <summary>Submits one audit trail record (an audit data object).</summary>
        void Audit(Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObjectReadAccess auditRecord);
    }

}
