/*
 * Provokes real socket errors on the loopback interface and checks how TCPIPUtils maps each one to
 * an originator, an event id, description and resolution parameters, and a UI text.
 * PreDefLogHelper then turns the originator, event and parameters into the message and fix texts.
 * Refused connections, resets by the peer and addresses in use are covered, along with server
 * address resolution and IPStatus values.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TCPIPUtilsTests
    {
        [Fact]
        public void GetSocketErrorDetails_TurnsARefusedLoopbackConnectionIntoItsEventAndTexts()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener frees that port again,
            // so the connect below is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            SocketException refused = Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));

            // This overload also returns a sub-code, which is 4104 for a refused connection.
            TCPIPUtils.GetSocketErrorDetails(refused, "localhost", port, out int originator, out int eventId,
                out string[] description, out string[] resolution, out string ui, out int subCode);
            PreDefLogHelper.ResolveErrorAndResolution(originator, eventId, description, resolution, out string text, out string fix);

            Assert.Equal((int)Originator.SystemNetwork, originator);
            Assert.Equal(IO.LogEvent.connectionRefused.EventId, eventId);
            Assert.Equal("Network destination connection refused", ui);
            Assert.Equal(4104, subCode);
            Assert.Equal("The remote system refused the connection.", text);
            // The fix text includes the port number that was passed in.
            Assert.Contains("port " + port + ".", fix);
        }

        [Fact]
        public void GetSocketErrorDetails_TurnsAConnectionResetByThePeerIntoItsOwnEvent()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                Socket peer = listener.AcceptSocket();
                // Lingering with a zero timeout makes Close reset the connection rather than close
                // it gracefully. The client's Receive therefore throws a SocketException instead
                // of returning 0.
                peer.LingerState = new LingerOption(true, 0);
                peer.Close();
                listener.Stop();
                SocketException reset = Assert.Throws<SocketException>(() => client.Client.Receive(new byte[1]));

                // 104 is passed as the port. This overload has no sub-code.
                TCPIPUtils.GetSocketErrorDetails(reset, "localhost", 104, out int originator, out int eventId,
                    out string[] description, out string[] resolution, out string ui);
                PreDefLogHelper.ResolveErrorAndResolution(originator, eventId, description, resolution, out string text, out string fix);

                Assert.Equal(IO.LogEvent.connectionReset.EventId, eventId);
                Assert.Equal("Network destination closed connection", ui);
                Assert.Equal("The remote system closed the connection.", text);
                Assert.Equal("Check that the remote application still runs.", fix);
            }
        }

        [Fact]
        public void AddressesAndStatuses_MapToTheirResultsEventsAndParameters()
        {
            IPAddress address;
            // Null, empty, the loopback and any-address strings, "localhost" and the local host
            // name all map to IPAddress.Any.
            foreach (string any in new[] { null, "", "127.0.0.1", "0.0.0.0", "localhost", Dns.GetHostName() })
            {
                Assert.Equal(IPResolveResult.Success, TCPIPUtils.GetServerIPAddress(any, out address));
                Assert.Equal(IPAddress.Any, address);
            }
            Assert.Equal(IPResolveResult.Success, TCPIPUtils.GetServerIPAddress("::1", out address));
            // IPv6 loopback maps to IPv6Any when the OS supports IPv6, and otherwise to null,
            // although the result is still Success.
            Assert.Equal(Socket.OSSupportsIPv6 ? IPAddress.IPv6Any : null, address);
            // Names under .invalid never resolve, so the result is InvalidHostName and the address
            // is null.
            Assert.Equal(IPResolveResult.InvalidHostName, TCPIPUtils.GetServerIPAddress("no-such-host.invalid", out address));
            Assert.Null(address);
            // Both the error text and its fix text name the local host.
            TCPIPUtils.GetErrorAndResolution(IPResolveResult.InvalidHostName, out string text, out string fix);
            Assert.Contains(Dns.GetHostName(), text);
            Assert.Contains(Dns.GetHostName(), fix);

            using (var first = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            using (var second = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                first.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                first.Listen(1);
                // Binding a second socket to the first socket's listening endpoint fails with
                // address in use.
                SocketException inUse = Assert.Throws<SocketException>(() => second.Bind(first.LocalEndPoint));
                // A null host and port 0 are accepted when only the event and UI text are needed.
                TCPIPUtils.GetSocketErrorDetails(inUse, null, 0, out _, out int eventId, out _, out _, out string ui);
                Assert.Equal(IO.LogEvent.addressInUse.EventId, eventId);
                Assert.Equal("Network address already in use", ui);
            }

            // For TimedOut, the host "peer" becomes the description parameter and no resolution
            // parameters are given.
            TCPIPUtils.GetErrorDetails(IPStatus.TimedOut, "peer", 104, out _, out int timedOut, out string[] description, out string[] resolution, out _);
            Assert.Equal(IO.LogEvent.timedOut.EventId, timedOut);
            Assert.Equal(new[] { "peer" }, description);
            Assert.Null(resolution);
            // DestinationProtocolUnreachable maps to destinationProhibited, and the port becomes
            // the resolution parameter as the text "104".
            TCPIPUtils.GetErrorDetails(IPStatus.DestinationProtocolUnreachable, null, 104, out _, out int prohibited, out description, out resolution, out _);
            Assert.Equal(IO.LogEvent.destinationProhibited.EventId, prohibited);
            Assert.Equal(new[] { "104" }, resolution);
        }
    }
}
