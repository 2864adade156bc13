using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Repository
{
	///<summary>
	/// Logging events of the repository utilities.
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70052;

		private LogEvent()
		{
		}

		///<summary>
		/// Lookups and misses of the object type hierarchy cache (IsKindOfCache).
		///</summary>
		internal static readonly BaseLogEvent IsKindOfCache = new LogEvent().Init(OID, 1, "IsKindOfCache");

		///<summary>
		/// An unexpected exception while reading the installed repositories.
		///</summary>
		internal static readonly BaseLogEvent assertException = new LogEvent().Init(OID, 2, "assertException");
	}
}
