using System;

using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	/// <summary>
	/// Thrown by <see cref="ComposeConfigSettings"/> when the local and remote configurations
	/// cannot be composed into one effective setting (missing input, missing dictionary,
	/// or an attribute that could not be composed).
	/// </summary>
	/// <remarks>
	/// It is a <see cref="FailException"/>, so callers that handle failures of the
	/// configuration in general also handle this one.
	/// </remarks>
	[Serializable]
	public class ConfigComposeSettingsException : FailException
	{
		#region Constructors
		/// <summary>
		/// Creates the exception with a message.
		/// </summary>
		/// <param name="message">What could not be composed.</param>
		public ConfigComposeSettingsException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates the exception with a message and the exception that caused it.
		/// </summary>
		/// <param name="message">What could not be composed.</param>
		/// <param name="innerException">The cause.</param>
		public ConfigComposeSettingsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		#endregion
	}
}
