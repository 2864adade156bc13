using System;
using System.Collections.Generic;
using System.Globalization;

using Zentevik.EvvaVex.Public.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
	/// <summary>
	/// Predefined log messages: for an originator and an event id, the text that describes the
	/// problem and the text that tells how to resolve it. A text holds placeholders {0}, {1}...
	/// that are filled with the parameters of the message.
	/// </summary>
	public static class PreDefLogHelper
	{
		#region Predefined texts

		/// <summary>
		/// Description and resolution texts, by (originator id, event id).
		/// </summary>
		private static readonly Dictionary<long, string[]> texts = CreateTexts();

		private static Dictionary<long, string[]> CreateTexts()
		{
			Dictionary<long, string[]> table = new Dictionary<long, string[]>();
			int network = (int)Originator.SystemNetwork;
			Add(table, network, IO.LogEvent.genericSuccess,
				"The network operation succeeded.",
				"No action is needed.");
			Add(table, network, IO.LogEvent.genericError,
				"A network error occurred.",
				"Check the network settings of this system.");
			Add(table, network, IO.LogEvent.hostNotFound,
				"The network host could not be found.",
				"Check that the host name is correct and known to the name service.");
			Add(table, network, IO.LogEvent.addressInUse,
				"The network address is already in use.",
				"Stop the other application that uses the address, or configure another port.");
			Add(table, network, IO.LogEvent.connectionRefused,
				"The remote system refused the connection.",
				"Check that the remote application runs and accepts connections on port {0}.");
			Add(table, network, IO.LogEvent.connectionAborted,
				"The network connection was aborted.",
				"Check the network connection and that no firewall blocks port {0}.");
			Add(table, network, IO.LogEvent.connectionReset,
				"The remote system closed the connection.",
				"Check that the remote application still runs.");
			Add(table, network, IO.LogEvent.networkUnreachable,
				"The network cannot be reached.",
				"Check the network cable and the network settings of this system.");
			Add(table, network, IO.LogEvent.hostUnreachable,
				"The remote system cannot be reached.",
				"Check that the remote system is switched on and connected to the network.");
			Add(table, network, IO.LogEvent.destinationProhibited,
				"The connection to the remote system is prohibited.",
				"Check that the firewalls between the systems allow port {0}.");
			Add(table, network, IO.LogEvent.timedOut,
				"The remote system {0} did not respond in time.",
				"Check that the remote system runs and can be reached, then try again.");
			Add(table, network, IO.LogEvent.destinationUnreachable,
				"The remote system could not be reached.",
				"Check the network address of the remote system.");
			Add(table, network, IO.LogEvent.timeExceeded,
				"The network message expired before it reached the remote system.",
				"Check the network route to the remote system.");
			Add(table, network, IO.LogEvent.genericIPError,
				"A network error occurred.",
				"Contact the IT help desk.");
			Add(table, network, IO.LogEvent.invalidHost,
				"The configured host name is not a name of this system ({0}).",
				"Configure the host name {0}, localhost or an address of this system.");
			Add(table, network, IO.LogEvent.interfaceNotSupported,
				"The configured network interface (IPv6) is not supported by this system.",
				"Configure an IPv4 address.");
			return table;
		}

		private static void Add(Dictionary<long, string[]> table, int originatorId, BaseLogEvent logEvent, string description, string resolution)
		{
			table[BaseLogEvent.Key(originatorId, logEvent.EventId)] = new string[] { description, resolution };
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds the description and the resolution of a predefined message.
		/// A message that has no predefined texts is described by its ids and its parameters.
		/// </summary>
		/// <param name="originatorId">Originator id of the message</param>
		/// <param name="eventId">Event id of the message</param>
		/// <param name="descriptionParams">Parameters of the description, or null</param>
		/// <param name="resolutionParams">Parameters of the resolution, or null</param>
		/// <param name="description">The description</param>
		/// <param name="resolution">The resolution</param>
		public static void ResolveErrorAndResolution(int originatorId, int eventId, string[] descriptionParams, string[] resolutionParams,
													 out string description, out string resolution)
		{
			string[] predefined;
			if (texts.TryGetValue(BaseLogEvent.Key(originatorId, eventId), out predefined))
			{
				description = Fill(predefined[0], descriptionParams);
				resolution = Fill(predefined[1], resolutionParams);
			}
			else
			{
				description = String.Format(CultureInfo.InvariantCulture, "Event {0} of originator {1}", eventId, originatorId);
				if (descriptionParams != null && descriptionParams.Length > 0)
				{
					description += ": " + String.Join(", ", descriptionParams);
				}
				resolution = resolutionParams == null ? String.Empty : String.Join(", ", resolutionParams);
			}
		}

		/// <summary>
		/// Fills the placeholders of a text; placeholders without a parameter become empty.
		/// </summary>
		private static string Fill(string text, string[] parameters)
		{
			object[] args = new object[Math.Max(CountPlaceholders(text), parameters == null ? 0 : parameters.Length)];
			if (parameters != null)
			{
				parameters.CopyTo(args, 0);
			}
			return String.Format(CultureInfo.InvariantCulture, text, args);
		}

		private static int CountPlaceholders(string text)
		{
			int count = 0;
			while (text.IndexOf("{" + count.ToString(CultureInfo.InvariantCulture) + "}", StringComparison.Ordinal) >= 0)
			{
				count++;
			}
			return count;
		}

		#endregion
	}
}
