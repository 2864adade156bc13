/*
 * Defines the fixed set of log events for the threading utilities, each built once through Init
 * with the shared OID, its own number and a name. Callers such as the MTA helpers and the deadlock
 * detector check an event's isOn before logging with it.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading {
	public sealed class LogEvent : BaseLogEvent {
		private const int OID = 70062;
		/// <summary>
		/// Private, so the static fields below are the only instances of this class.
		/// </summary>
		private LogEvent() { }
		internal static readonly BaseLogEvent unknown =
			new LogEvent().Init(OID,
								0, "unknown" );				
		internal static readonly BaseLogEvent create =
			new LogEvent().Init(OID,
								1, "create" );
		internal static readonly BaseLogEvent start =
		   new LogEvent().Init(OID,
							   2, "start" );
		internal static readonly BaseLogEvent stop =
			new LogEvent().Init(OID,
								3, "stop" );

		internal static readonly BaseLogEvent startInThreadpool =
		   new LogEvent().Init(OID,
							   4, "startInThreadpool" );

		internal static readonly BaseLogEvent mtaThreadUtil =
		   new LogEvent().Init(OID,
							   5, "mtaThreadUtil" );

		internal static readonly BaseLogEvent unknownApartmentState =
			new LogEvent().Init(OID,
			6, "unknownApartmentState"); 

		internal static readonly BaseLogEvent internalEvent =
		   new LogEvent().Init(OID,
							   7, "internalEvent");

		internal static readonly BaseLogEvent deadlock =
		   new LogEvent().Init(OID,
							   8, "deadlock");
	}
}
