/*
 * Defines a fixed set of log event values, each made by Init from the shared _OID, a running index
 * from 0 to 10 and a name, for use by the log calls of this namespace's utilities.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	#region LogEvent class
	/// <summary>
	/// LogEvent class
	/// </summary>
	internal sealed class LogEvent : BaseLogEvent
	{
		internal static BaseLogEvent unknown = new LogEvent().Init(_OID, 0, "unknown");
		internal static BaseLogEvent details = new LogEvent().Init(_OID, 1, "details");
		internal static BaseLogEvent fileAccess = new LogEvent().Init(_OID, 2, "fileAccess");
		internal static BaseLogEvent internalEvent = new LogEvent().Init(_OID, 3, "internalEvent");
		internal static BaseLogEvent repositoryAdministration = new LogEvent().Init(_OID, 4, "repositoryAdministration");
		internal static BaseLogEvent daiutil = new LogEvent().Init(_OID, 5, "daiutil");

		internal static BaseLogEvent streamerUtil = new LogEvent().Init(_OID, 6, "streamerUtil");
		internal static BaseLogEvent multiframeUtil = new LogEvent().Init(_OID, 7, "multiframeUtil");
		internal static BaseLogEvent lessDAIUtilDetails = new LogEvent().Init(_OID, 8, "lessDAIUtilDetails");
		internal static BaseLogEvent ePHIXOR1 = new LogEvent().Init(_OID, 9, "ePHIXOR1");
		internal static BaseLogEvent ePHIXOR2 = new LogEvent().Init(_OID, 10, "ePHIXOR2");

		/// <summary>
		/// Being a const, this value is fixed at compile time, so the static initializers above
		/// already see it although it is declared after them.
		/// </summary>
		private const int _OID = 70055;
	}
	#endregion
}
