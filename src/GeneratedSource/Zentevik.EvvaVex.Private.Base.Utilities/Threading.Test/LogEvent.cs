/*
 * Holds the UNKNOWN log event for the threading tests; OID is a const, so using it above its
 * declaration works.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading.Test
{
	public sealed class LogEvent : BaseLogEvent
	{
		internal static readonly BaseLogEvent unknown = (new LogEvent()).Init(OID, 0, "UNKNOWN");
		
		private const int OID = 70063;

		private LogEvent()
		{
		}
	}
}
