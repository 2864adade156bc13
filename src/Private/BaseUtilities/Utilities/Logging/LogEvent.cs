#region

using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
	/// <summary>
	/// Log events raised by the utilities.
	/// </summary>
    public sealed class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// Object identifier for all events in Utitilies
		/// </summary>
	    private const int oid = 70064;
		
        /// <summary>
        /// Private, so the static fields below are the only instances.
        /// </summary>
        private LogEvent()
		{}
		
		/// <summary>
		/// Unknown event.
		/// </summary>
        internal static readonly BaseLogEvent unknown = new LogEvent().Init(oid, 0, "unknown");
        /// <summary>
        /// Every event shares oid and needs its own index. A new event must use an index not yet
        /// taken.
        /// </summary>
        internal static readonly BaseLogEvent formatter = new LogEvent().Init(oid, 1, "Formatter");
    }
}
