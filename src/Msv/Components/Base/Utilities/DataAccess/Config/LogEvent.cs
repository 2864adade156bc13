namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

/// <summary>
/// This class serves as the CTID for the log events in this component.
/// </summary>
    public sealed class LogEvent : BaseLogEvent
    {
        /// <summary>
        /// Component identifier.
        /// </summary>
        private const int OID = 70057;
        /// <summary>
        /// Default contructor overriden as private in order to prevent explicit instance creation.
        /// </summary>
        private LogEvent()
            : base()
        {
        }
        /// <summary>
        /// Each event pairs the component id OID with its short code and a name equal to the field
        /// name. Codes 0 through 6 are each used once in this class.
        /// </summary>
        internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID, (short)0, "unknown");
        internal static readonly BaseLogEvent composeDetails = new LogEvent().Init(OID, (short)1, "composeDetails");
        internal static readonly BaseLogEvent configComposeSettingsException = new LogEvent().Init(OID, (short)2, "configComposeSettingsException");
        internal static readonly BaseLogEvent missingConfig = new LogEvent().Init(OID, (short)3, "missingConfig");
        internal static readonly BaseLogEvent cache = new LogEvent().Init(OID, (short)4, "cache");
        internal static readonly BaseLogEvent initialization = new LogEvent().Init(OID, (short)5, "initialization");
        /// <summary>
        /// The next unused code in this class is 7.
        /// </summary>
        internal static readonly BaseLogEvent configRepositoryInitParameters = new LogEvent().Init(OID, (short)6, "configRepositoryInitParameters");
    }
}
