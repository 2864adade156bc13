/*
 * Defines three shared log events for the audit utilities, each built by Init with the same OID, a
 * distinct index 0, 1 or 2, and a name; the private constructor allows no other instances.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Audit
{
    public sealed class LogEvent : BaseLogEvent
    {
        private const int OID = 10739;

        private LogEvent() { }

        internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID, 0, "unknown");
        internal static readonly BaseLogEvent auditTrailRecordGenerator = new LogEvent().Init(OID, 1, "auditTrailRecordGenerator");
        internal static readonly BaseLogEvent auditTrailUtil = new LogEvent().Init(OID, 2, "auditTrailUtil");
    }
}
