using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	///<summary>
	/// Logging events of the native utilities (named events and mutexes, native file access,
	/// processor affinity, environment).
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70059;

		private LogEvent()
		{
		}

		///<summary>
		/// A native call failed or a native object could not be created or used.
		///</summary>
		internal static readonly BaseLogEvent nativeUtilities = new LogEvent().Init(OID, 1, "nativeUtilities");
	}
}
