using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching
{
	///<summary>
	/// Logging events of the namespace Zentevik.EvvaVex.Private.Base.Utilities.Caching.
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70056;

		private LogEvent()
		{
		}

		///<summary>
		/// Statistics of the object caches.
		///</summary>
		internal static readonly BaseLogEvent arrayCaches = new LogEvent().Init(OID, 1, "arrayCaches");

		///<summary>
		/// Clearing of the string cache.
		///</summary>
		internal static readonly BaseLogEvent StringCache = new LogEvent().Init(OID, 2, "StringCache");
	}
}
