using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
	///<summary>
	/// Logging events of the namespace Zentevik.EvvaVex.Private.Base.Utilities, also used by
	/// its sub namespaces that have no log events of their own (e.g. CCStateManager).
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70050;

		private LogEvent()
		{
		}

		///<summary>
		/// A message occurred using the default constructor and default init method.
		///</summary>
		internal static readonly BaseLogEvent unknown = new LogEvent().Init(OID, 0, "unknown");

		///<summary>
		/// Details about reading and writing AVI files.
		///</summary>
		internal static readonly BaseLogEvent aviDetails = new LogEvent().Init(OID, 1, "aviDetails");

		///<summary>
		/// An assertion failed (see AssertException).
		///</summary>
		internal static readonly BaseLogEvent assertException = new LogEvent().Init(OID, 2, "assertException");

		///<summary>
		/// Retrieving the account information of the logged on user.
		///</summary>
		internal static readonly BaseLogEvent accountInfo = new LogEvent().Init(OID, 3, "accountInfo");

		///<summary>
		/// Converting dates and times.
		///</summary>
		internal static readonly BaseLogEvent dateTime = new LogEvent().Init(OID, 4, "dateTime");

		///<summary>
		/// Exceptions that were not handled in the application domain.
		///</summary>
		internal static readonly BaseLogEvent unHandledAppDomainExceptions = new LogEvent().Init(OID, 5, "unHandledAppDomainExceptions");

		///<summary>
		/// State transitions of the component control state manager.
		///</summary>
		internal static readonly BaseLogEvent ccstatemanager = new LogEvent().Init(OID, 6, "ccstatemanager");
	}
}
