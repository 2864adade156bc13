using Zentevik.EvvaVex.Public.Interfaces.Services;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Exceptions.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Exceptions.Runtime;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
	/// <summary>
	/// Severity and result codes share the values 1 to 3, so 1 is both lsFatal and lrSuccess, and a
	/// bare int does not say which set it belongs to. Severity runs from 1, fatal, to 4, warning.
	/// Neither set defines 0.
	/// </summary>
	public static class LogConstants 
	{
		/// <summary>
		/// Log severity fatal
		/// </summary>
		public const int lsFatal				= 1;

		/// <summary>
		/// Log severity non recoverable
		/// </summary>
		public const int lsNonRecoverable		= 2;
		
		/// <summary>
		/// Log severity user recoverable
		/// </summary>
		public const int lsUserRecoverable	= 3;
		
		/// <summary>
		/// Log severity warning
		/// </summary>
		public const int lsWarning			= 4;


		/// <summary>
		/// Log Result Success
		/// </summary>
		public const int lrSuccess			= 1;

		/// <summary>
		/// Log Result Cancel
		/// </summary>
		public const int lrCancelled			= 2;

		/// <summary>
		/// Log Result Failed
		/// </summary>
		public const int lrFailed			= 3;
	}
}
