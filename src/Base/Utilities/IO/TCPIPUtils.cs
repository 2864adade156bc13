/*
 * Static helpers that turn network failures into logging metadata: an originator id, an event id,
 * optional description and resolution parameter arrays, and a text for the user.
 * GetSocketErrorDetails maps SocketException.ErrorCode values. For four of them it hands over to
 * GetErrorDetails with a matching IPStatus, so socket codes and IPStatus values share one event
 * mapping; an overload also derives a numeric sub-error code. GetServerIPAddress sorts a
 * configured address string into an IPAddress and an IPResolveResult, and GetErrorAndResolution
 * turns that result into event ids and then text through PreDefLogHelper. The class keeps no
 * state, so the methods can be called in any order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Utilities.Logging;
using Zentevik.EvvaVex.Public.Types.Options;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
  using System.Net.NetworkInformation;

  /// <summary>
  ///   The <see cref="TCPIPUtils"/> holds the integration via TPS/IP protocol.
  /// </summary>
  public sealed class TCPIPUtils
  {
    /// <summary>
    ///   Map the failure status to event id and s detailed message.
    /// </summary>
    /// <param name = "s">The socket exception.</param>
    /// <param name = "hostnameOrIP">hostname or IP.</param>
    /// <param name = "port">port that connection was attempted.</param>
    /// <param name="originatorId">PartId</param>
    /// <param name="eventId">EventId</param>
    /// <param name="descriptionParams"> Description Parameters</param>
    /// <param name="resolutionParams">Resolution Parameters</param>
    /// <param name="uiMessage">UI Error Message</param>
    public static void GetSocketErrorDetails(SocketException s, string hostnameOrIP, int port, out int originatorId, out int eventId, 
                                   out string[] descriptionParams, out string[] resolutionParams, out string uiMessage)
    {
      // Out parameters must be set on every path, so the defaults come first. The cases below that
      // set only eventId and uiMessage keep the SystemNetwork originator and null parameter
      // arrays.
      originatorId = (int)Originator.SystemNetwork;
      descriptionParams = null;
      resolutionParams = null;
      // A null host becomes an empty string. The only use of the host name is to pass it on to
      // GetErrorDetails, which guards null the same way.
      if(hostnameOrIP == null)
        hostnameOrIP = String.Empty;

      //Reference http://msdn.microsoft.com/library/en-us/wceNetworking5p/html/cmcondtracingerrorcodes.asp
      switch (s.ErrorCode)
      {
        //System.Net.NetworkInformation.IPStatus.DestinationNetworkUnreachable
        case 10050:
          // Delegating cases overwrite every out value, including the defaults above, with
          // whatever GetErrorDetails picks for the given IPStatus.
          GetErrorDetails(IPStatus.DestinationNetworkUnreachable, hostnameOrIP, port, out originatorId, out eventId, out descriptionParams,
                          out resolutionParams, out uiMessage);
          break;
        //System.Net.NetworkInformation.IPStatus.DestinationHostUnreachable
        case 10065:
          GetErrorDetails(IPStatus.DestinationHostUnreachable, hostnameOrIP, port, out originatorId, out eventId, out descriptionParams,
                          out resolutionParams, out uiMessage);
          break;
        //System.Net.NetworkInformation.IPStatus.DestinationProtocolUnreachable
        case 10013:
          GetErrorDetails(IPStatus.DestinationProtocolUnreachable, hostnameOrIP, port, out originatorId, out eventId, 
                                                                out descriptionParams, out resolutionParams, out uiMessage);
          break;
        //System.Net.NetworkInformation.IPStatus.TimedOut
        case 10060:
          GetErrorDetails(IPStatus.TimedOut, hostnameOrIP, port, out originatorId, out eventId, out descriptionParams, 
                          out resolutionParams, out uiMessage);
          break;

        // The cases from here to the default set the event and message directly and never call
        // GetErrorDetails.
        case 10048 /*WSAEADDRINUSE*/:
          //Address already in use
          eventId = LogEvent.addressInUse.EventId;
          uiMessage = "Network address already in use";
          break;
        case 11001 /*WSAHOST_NOT_FOUND*/:
          //Host not found
          eventId = LogEvent.hostNotFound.EventId;
          uiMessage = "Network configuration mismatch";
          break;
        // The port goes into the resolution text as a single string; for example, port 4000 gives
        // resolutionParams {"4000"}.
        case 10061:    //Connection refused by the target machine
          eventId = LogEvent.connectionRefused.EventId;
          resolutionParams = new string[] {port.ToString()};
          uiMessage = "Network destination connection refused";
          break;
        case 10053:    //Connection aborted
          eventId = LogEvent.connectionAborted.EventId;
          resolutionParams = new string[] {port.ToString()};
          uiMessage = "Network Error: Contact Zentevik IT HelpDesk";
          break;
        case 10054:    //Connection closed by peer application
          eventId = LogEvent.connectionReset.EventId;
          uiMessage = "Network destination closed connection";
          break;
        // Any code not listed, 10051 among them, is treated as IPStatus.Unknown. It falls to the
        // default branch of GetErrorDetails, which yields the generic IP error event.
        default:
          GetErrorDetails(IPStatus.Unknown, hostnameOrIP, port, out originatorId, out eventId, out descriptionParams, out resolutionParams, out uiMessage);
          break;
      }
    }

    /// <summary>
    /// Map socket exception to loginfo code, description params and resolution params.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="hostnameOrIP"></param>
    /// <param name="port"></param>
    /// <param name="originatorId"></param>
    /// <param name="eventId"></param>
    /// <param name="descriptionParams"></param>
    /// <param name="resolutionParams"></param>
    /// <param name="uiMessage"></param>
    /// <param name="subErrorCode"></param>
    public static void GetSocketErrorDetails(SocketException s, string hostnameOrIP, int port, out int originatorId, out int eventId,
                                             out string[] descriptionParams, out string[] resolutionParams, out string uiMessage, out int subErrorCode)
    {
      // All log details come from the overload above; this method only adds subErrorCode on top,
      // so both overloads agree on event ids and messages.
      GetSocketErrorDetails(s, hostnameOrIP, port, out originatorId, out eventId,
                               out descriptionParams, out resolutionParams, out uiMessage);
      // The sub code stays 0 for any error code not matched below.
      subErrorCode = 0;
      switch (s.ErrorCode)
      {
        case 10061:    //Target machine refused the connection
          { subErrorCode = 4104; break; }
        case 10065:  // 	Host unreachable
          { subErrorCode = 4111; break; }
        case 10060: //Destination did not acknowledge
          { subErrorCode = 4109; break; }
        // 10051 gets a sub code here even though the overload above sends it down the generic
        // Unknown path.
        case 10051:
          { subErrorCode = 4110; break; }
      }
    }
    /// <summary>
    /// Get the Error msg and Resolution from IP Status Type
    /// </summary>
    /// <param name="status">Ip Status</param>
    /// <param name="hostnameOrIP">The host name or IP</param>
    /// <param name="port">The port</param>
    /// <param name="originatorId">The originator</param>
    /// <param name="eventId">The Event</param>
    /// <param name="descriptionParams">The Desc</param>
    /// <param name="resolutionParams">The resolution</param>
    /// <param name="uiMessage">The user interface message</param>
    public static void GetErrorDetails(IPStatus status, string hostnameOrIP, int port, out int originatorId, out int eventId,
                                                      out string[] descriptionParams, out string[] resolutionParams, out string uiMessage)
    {
      originatorId = (int) Originator.SystemNetwork;
      descriptionParams = null;
      resolutionParams = null;
      if (hostnameOrIP == null)
        hostnameOrIP = String.Empty;
      
      // Only TimedOut fills descriptionParams, with the host, and only
      // DestinationProtocolUnreachable fills resolutionParams, with the port. Every other status
      // leaves both arrays null.
      switch (status)
      {
        case IPStatus.DestinationNetworkUnreachable:
          eventId = LogEvent.networkUnreachable.EventId;
          uiMessage = "Network software corrupt";
          break;
        case IPStatus.DestinationHostUnreachable:
          eventId = LogEvent.hostUnreachable.EventId;
          uiMessage = "Network destination unreachable";
          break;
        case IPStatus.DestinationProtocolUnreachable:
          eventId = LogEvent.destinationProhibited.EventId;
          resolutionParams = new string[] { port.ToString() };
          uiMessage = "Network error: Contact Zentevik IT HelpDesk";
          break;
        case IPStatus.TimedOut:
          eventId = LogEvent.timedOut.EventId;
          descriptionParams = new string[] { hostnameOrIP };
          uiMessage = "Network destination did not respond in time";
          break;

        case IPStatus.DestinationUnreachable: 
          eventId = LogEvent.destinationUnreachable.EventId;
          uiMessage = "DICOM connection failed: the remote system could not be reached";
          break;

        case IPStatus.TimeExceeded: 
          eventId = LogEvent.timeExceeded.EventId;
          uiMessage = "Network destination did not respond in time";
          break;

        // Covers IPStatus.Unknown, which GetSocketErrorDetails passes for unlisted socket codes,
        // and any other status not named above.
        default:
          eventId = LogEvent.genericIPError.EventId;
          uiMessage = "Network Error: Contact Zentevik IT HelpDesk";
          break;
      }
      return;
    }

    public static IPResolveResult GetServerIPAddress(string theIPAddressOrHostName, out IPAddress theIPAddress)
    {
      theIPAddress = null;
      IPResolveResult theIPResolveResult = IPResolveResult.Success;

      if (!String.IsNullOrEmpty(theIPAddressOrHostName) && !theIPAddressOrHostName.Equals("127.0.0.1", StringComparison.InvariantCultureIgnoreCase) && !theIPAddressOrHostName.Equals("0.0.0.0", StringComparison.InvariantCultureIgnoreCase))
      {
        if (IPAddress.TryParse(theIPAddressOrHostName, out theIPAddress))
        {
          // "::1" and "::" both become IPv6Any, the same way the IPv4 loopback and any-address
          // become IPAddress.Any above. Without OS IPv6 support they fail instead.
          if (IPAddress.IPv6Loopback.Equals(theIPAddress) || IPAddress.IPv6Any.Equals(theIPAddress))
          {
            if (Socket.OSSupportsIPv6)
            {
              theIPAddress = IPAddress.IPv6Any;
            }
            else
            {
              theIPResolveResult = IPResolveResult.InterfaceNotSupported;
              theIPAddress = null;
            }
          }
          else if (!Socket.OSSupportsIPv6 && theIPAddress.AddressFamily == AddressFamily.InterNetworkV6)
          {
            theIPResolveResult = IPResolveResult.InterfaceNotSupported;
            theIPAddress = null;
          }
        }
        else
        {
          // The input is not a literal address, so the only names accepted are this host's name
          // and "localhost", both compared case-insensitively. Both map to IPAddress.Any, and no
          // DNS lookup of other names takes place.
          string hostName = Dns.GetHostName();
          if (String.Compare(theIPAddressOrHostName, hostName, true) != 0 && String.Compare(theIPAddressOrHostName, "localhost", true) != 0)
          {
            theIPResolveResult = IPResolveResult.InvalidHostName;
            theIPAddress = null;
          }
          else
          {
            theIPAddress = IPAddress.Any;
          }
        }
      }
      else
      {
        // A null or empty input also ends here, so the method returns Success with IPAddress.Any.
        theIPAddress = IPAddress.Any;
      }
      return theIPResolveResult;
    }

    /// <summary>
    /// Get error log details from the IP resolve result.
    /// </summary>
    /// <param name="theIPResolveResult"></param>
    /// <param name="originatorId"></param>
    /// <param name="eventId"></param>
    /// <param name="descriptionParams"></param>
    /// <param name="resolutionParams"></param>
    public static void GetErrorAndResolution(IPResolveResult theIPResolveResult, out int originatorId, out int eventId, 
                           out string[] descriptionParams, out string[] resolutionParams)
    {
      originatorId = (int)Originator.SystemNetwork;
      descriptionParams = null;
      resolutionParams = null;

      // Success still gets an event id, the generic success one, so callers can log every outcome
      // the same way.
      switch (theIPResolveResult)
      {
        case IPResolveResult.Success:
          eventId = LogEvent.genericSuccess.EventId;
          break;
        case IPResolveResult.InvalidHostName:
          eventId = LogEvent.invalidHost.EventId;
          // The local machine name is put into both arrays; resolutionParams refers to the same
          // array instance as descriptionParams.
          descriptionParams = new string[] { Dns.GetHostName() };
          resolutionParams = descriptionParams;
          break;
        case IPResolveResult.InterfaceNotSupported:
          eventId = LogEvent.interfaceNotSupported.EventId;
          break;
        case IPResolveResult.Unknown:
        default:
          eventId = LogEvent.genericError.EventId;
          break;
      }
      return;
    }

    /// <summary>
    /// Get Description and Resolution from IPResolve Result.
    /// </summary>
    /// <param name="theIPResolveResult"></param>
    /// <param name="description"></param>
    /// <param name="resolution"></param>
    public static void GetErrorAndResolution(IPResolveResult theIPResolveResult, out string description, out string resolution)
    {
      // The local errorCode receives the originator id from the overload below and is passed on as
      // the first argument.
      int errorCode, eventId;
      string[] descParams, resolutionParams;

      GetErrorAndResolution(theIPResolveResult, out errorCode, out eventId, out descParams, out resolutionParams);
      // Turns the ids and parameter arrays into the final description and resolution strings.
      PreDefLogHelper.ResolveErrorAndResolution(errorCode, eventId, descParams, resolutionParams, out description, out resolution);
    }
  }
}
