using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.CRC
{

    /// <summary>
    /// Class for logging which contains all log events for CRC module
    /// </summary>
    public sealed class LogEvent : BaseLogEvent
    {

        const int oid = 70067;

        LogEvent()
            : base()
        {
        }

        /// <summary>
        /// All events share oid; the second argument, 0 to 2 here, is what tells them apart.
        /// </summary>
        internal static readonly BaseLogEvent unknown = new LogEvent().Init(oid, 0, "unknown");
        
        internal static readonly BaseLogEvent crcGeneration = new LogEvent().Init(oid, 1, "crcGeneration");
        internal static readonly BaseLogEvent crcVerification = new LogEvent().Init(oid, 2, "crcVerification");

    }
}
