// Stand-in for the platform's audit-trail component (the class that the Broker alias "AuditTrail" names,
// created by AuditTrailUtil.CreateAuditTrailComponent through Factory.CreateInstance): only the members
// this library calls. It keeps, in the order given, the audit trail records it accepts, so that they can
// be read back; like the platform's component it accepts only IHE Yr4 audit records (data objects of
// type "IHEYr4") and refuses anything else with an InConstraintException.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zentevik.EvvaVex.Private.Interfaces;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Audit
{
    /// <summary>An audit trail held in memory: the accepted IHE Yr4 audit records, in the order audited.</summary>
    public class InMemoryAuditTrail : IAuditTrail
    {
        #region Fields

        /// <summary>The object type of an IHE Yr4 audit trail record.</summary>
        private const string AuditRecordType = "IHEYr4";

        private readonly List<IDataObjectReadAccess> records = new List<IDataObjectReadAccess>();

        #endregion

        #region IAuditTrail

        /// <summary>
        /// Keeps the audit trail record; InConstraintException if it is not an IHE Yr4 audit record.
        /// </summary>
        public void Audit(IDataObjectReadAccess auditRecord)
        {
            IDataObject record = auditRecord as IDataObject;
            if (record == null || record.Type != AuditRecordType)
            {
                throw new InConstraintException("Not an " + AuditRecordType + " audit trail record: "
                    + (record == null ? "(no data object)" : record.Type));
            }
            lock (records)
            {
                records.Add(auditRecord);
            }
        }

        #endregion

        /// <summary>The audit trail records kept so far, in the order audited (a read-only copy).</summary>
        public IList<IDataObjectReadAccess> Records
        {
            get
            {
                lock (records)
                {
                    return new ReadOnlyCollection<IDataObjectReadAccess>(records.ToArray());
                }
            }
        }
    }
}
