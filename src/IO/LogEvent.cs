/*
 * Defines the log event identifiers for this IO namespace, each a singleton LogEvent produced by
 * Init from the shared owner id OID, a numeric code and a display name. The private constructor
 * means instances exist only as these static fields. Callers pass them to the Log methods, and
 * FileUtil and the stream classes check an event's isOn flag before building a message so that
 * disabled events cost no string work.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{

    /// <summary>
    /// Sealed with a private constructor, so the listed fields form a closed set of events.
    /// </summary>
    public sealed class LogEvent : BaseLogEvent
    {
        /// <summary>
        /// Private so that no code outside this class can create further events.
        /// </summary>
        private LogEvent()
        {
        }
        /// <summary>
        /// Passed as the first argument to every Init call below, so all events here share it.
        /// </summary>
        internal const int OID = 70058;
        /// <summary>
        /// Init returns the event as a BaseLogEvent, which lets each event be created and
        /// initialised in a single static field initialiser.
        /// </summary>
        internal static readonly BaseLogEvent UNKNOWN = new LogEvent().Init(OID, 0x0000, "UNKNOWN");
        internal static readonly BaseLogEvent LOW_LEVEL = new LogEvent().Init(OID, 0x0001, "LOW_LEVEL");
        internal static readonly BaseLogEvent RANDOM_ACCESS_FILE = new LogEvent().Init(OID, 0x0002, "RANDOM_ACCESS_FILE");
        internal static readonly BaseLogEvent SOCKET_ADAPTOR = new LogEvent().Init(OID, 0x0003, "SOCKET_ADAPTOR");
        internal static readonly BaseLogEvent SOCKET_ADAPTOR_IO = new LogEvent().Init(OID, 0x0004, "SOCKET_ADAPTOR_IO");
        internal static readonly BaseLogEvent RANDOM_ACCESS_BUFFERED_STREAM = new LogEvent().Init(OID, 0x0005, "RANDOM_ACCESS_BUFFERED_STREAM");
        internal static readonly BaseLogEvent FastFileLoaderTiming = new LogEvent().Init(OID, 0x0006, "FastFileLoaderTiming");
        internal static readonly BaseLogEvent Throttle = new LogEvent().Init(OID, 0x0007, "Throttle");
        /// <summary>
        /// The only public event; all the others are internal and can be used only within this
        /// assembly.
        /// </summary>
        public static readonly BaseLogEvent SuspendResume = new LogEvent().Init(OID, 0x0008, "SuspendResume");
        /// <summary>
        /// Used by FileUtil.SetFullAccessForFile when it cannot change a file's ACL.
        /// </summary>
        internal static readonly BaseLogEvent fileUtil = new LogEvent().Init(OID, 0x0009, "FileUtil");
        /// <summary>
        /// Codes jump from 0x0009 to 0x0062; the values in between are not used by this class.
        /// </summary>
        internal static readonly BaseLogEvent genericSuccess = new LogEvent().Init(OID, 0x0062, "GENERIC_SUCCESS");
        internal static readonly BaseLogEvent genericError = new LogEvent().Init(OID, 0x0063, "GENERIC_ERROR");
        internal static readonly BaseLogEvent hostNotFound = new LogEvent().Init(OID, 0x0064, "HOST_NOT_FOUND");
        internal static readonly BaseLogEvent addressInUse = new LogEvent().Init(OID, 0x0065, "ADDRESS_IN_USE");
        internal static readonly BaseLogEvent connectionRefused = new LogEvent().Init(OID, 0x0066, "CONNECTION_REFUSED");
        internal static readonly BaseLogEvent connectionAborted = new LogEvent().Init(OID, 0x0067, "CONNECTION_ABORTED");
        internal static readonly BaseLogEvent connectionReset = new LogEvent().Init(OID, 0x0068, "CONNECTION_RESET");
        internal static readonly BaseLogEvent networkUnreachable = new LogEvent().Init(OID, 0x0069, "NETWORK_UNREACH");
        internal static readonly BaseLogEvent hostUnreachable = new LogEvent().Init(OID, 0x006A, "HOST_UNREACH");
        internal static readonly BaseLogEvent destinationProhibited = new LogEvent().Init(OID, 0x006B, "DEST_PROHIBITED");
        internal static readonly BaseLogEvent timedOut = new LogEvent().Init(OID, 0x006C, "TIMED_OUT");
        internal static readonly BaseLogEvent destinationUnreachable = new LogEvent().Init(OID, 0x006D, "DEST_UNREACH");
        internal static readonly BaseLogEvent timeExceeded = new LogEvent().Init(OID, 0x006E, "TIME_EXCEEDED");
        internal static readonly BaseLogEvent genericIPError = new LogEvent().Init(OID, 0x006F, "GENERIC_IP_ERROR");
        internal static readonly BaseLogEvent invalidHost = new LogEvent().Init(OID, 0x0070, "INVALID_HOST");
        internal static readonly BaseLogEvent interfaceNotSupported = new LogEvent().Init(OID, 0x0071, "INTF_NOTSUPP");

    }
}
