using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	///<summary>
	/// Logging events of the namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections.
	///</summary>
	sealed public class LogEvent : BaseLogEvent
	{
		/// <summary>
		/// The OID for the logging class.
		/// </summary>
		private const int OID = 70051;

		private LogEvent()
		{
		}

		///<summary>
		/// Creation and growth of the uint keyed dictionaries and hash tables.
		///</summary>
		internal static readonly BaseLogEvent uintkey = new LogEvent().Init(OID, 1, "uintkey");

		///<summary>
		/// Like uintkey, for the messages that are too frequent to be logged with it.
		///</summary>
		internal static readonly BaseLogEvent uintkeyLessLog = new LogEvent().Init(OID, 2, "uintkeyLessLog");

		///<summary>
		/// Internal details of the collections, e.g. (de)serializing an OrderedCollection.
		///</summary>
		internal static readonly BaseLogEvent internalEvent = new LogEvent().Init(OID, 3, "internalEvent");

		///<summary>
		/// Statistics and problems of the array caches.
		///</summary>
		internal static readonly BaseLogEvent arrayCaches = new LogEvent().Init(OID, 4, "arrayCaches");

		///<summary>
		/// Exceptions during the cleanup of the array caches.
		///</summary>
		internal static readonly BaseLogEvent ArrayCache = new LogEvent().Init(OID, 5, "ArrayCache");

		///<summary>
		/// A property bundle could not be created or initialized.
		///</summary>
		internal static readonly BaseLogEvent I_PMS_RESOURCE_BUNDLE_INIT_FAILED = new LogEvent().Init(OID, 6, "I_PMS_RESOURCE_BUNDLE_INIT_FAILED");
	}
}
