/*
 * Declares the metrics log events. Each one is built through BaseLogEvent.Init with the shared
 * OID, an index from 0 to 3 and a name. Because the constructor is private, these static fields
 * are the only instances.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	/// <summary>
	/// LogEvent definitions.
	/// </summary>
	public sealed class LogEvent : BaseLogEvent
	{
		private const int OID = 70060;

		LogEvent()
		{
		}

		internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID,0,"unknown");
		internal static readonly BaseLogEvent timer = new LogEvent().Init(OID,1,"timer");
		internal static readonly BaseLogEvent timing = new LogEvent().Init(OID,2,"timing");
		internal static readonly BaseLogEvent details = new LogEvent().Init(OID, 3, "details");
	}
}
