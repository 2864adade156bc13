using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class FactoryTests
    {
        /// <summary>A component served by this process (PRB:) and, over a TCP channel, as a well-known object (WKO:).</summary>
        public sealed class Component : MarshalByRefObject
        {
            public int ProcessId()
            {
                return System.Diagnostics.Process.GetCurrentProcess().Id;
            }
        }

        /// <summary>The same, for the remote side only (a type registered as well-known client type is created remotely).</summary>
        public sealed class RemoteComponent : MarshalByRefObject
        {
            public string Name()
            {
                return "remote";
            }
        }

        [Fact]
        public void Factory_CreatesByClassBrokerReflectionOrPlainAlias()
        {
            Assert.IsType<TextStream>(Factory.CreateInstance("CLB:TextStream"));
            Assert.IsType<TextStream>(Factory.CreateInstance("CLB:TextStream@DICOM_MEDIA"));
            Assert.IsType<TextStream>(Factory.CreateInstance("REF:" + typeof(TextStream).FullName));
            Assert.IsType<TextStream>(Factory.CreateInstance("TextStream"));
            Assert.Null(Factory.CreateInstance("CLB:Nonexisting"));
            Assert.Throws<FailException>(() => Factory.CreateInstance("XYZ:TextStream"));

            Assert.True(Factory.CreateICPUUsage().CurrentCpuTime > 0);
        }

        [Fact]
        public void Factory_CreatesThroughTheProcessBrokerAWellKnownObjectTheBitnessAliasAndTheComFallback()
        {
            // PRB: the components this process serves; an alias it does not serve gives null
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Component), "Tests.FactoryProcessComponent", WellKnownObjectMode.Singleton);
            object served = Factory.CreateInstance("PRB:Tests.FactoryProcessComponent");
            Assert.IsType<Component>(served);
            Assert.Same(served, Factory.CreateInstance("PRB:Tests.FactoryProcessComponent"));
            Assert.Null(Factory.CreateInstance("PRB:TextStream"));

            // WKO: a remote object on a free loopback port
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var channel = new TcpChannel(new Hashtable { ["name"] = "FactoryTests", ["port"] = port, ["bindTo"] = "127.0.0.1" }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            var remote = new RemoteComponent();
            try
            {
                RemotingServices.Marshal(remote, "Tests.FactoryWellKnown");
                RemotingConfiguration.RegisterWellKnownClientType(typeof(RemoteComponent), "tcp://127.0.0.1:" + port + "/Tests.FactoryWellKnown");
                var proxy = (RemoteComponent)Factory.CreateInstance("WKO:Tests.FactoryWellKnown");
                Assert.True(RemotingServices.IsTransparentProxy(proxy));
                Assert.Equal("remote", proxy.Name());
                Assert.Throws<FailException>(() => Factory.CreateInstance("WKO:Tests.NotRegistered"));
            }
            finally
            {
                RemotingServices.Disconnect(remote);
                ChannelServices.UnregisterChannel(channel);
            }

            // BIT: the part after "::" in a 64 bit process, else the part before
            object bitness = Factory.CreateInstance("BIT:REF:System.Text.StringBuilder::CLB:TextStream");
            Assert.IsType(IntPtr.Size == 8 ? typeof(TextStream) : typeof(System.Text.StringBuilder), bitness);
            Assert.Throws<FailException>(() => Factory.CreateInstance("BIT:CLB:TextStream"));

            // COM, CIP, COP: without COM only the aliases of MCS_COM_FALLBACK are created
            Assert.True(SystemConstants.ComDisabled);
            Broker.GetBroker("MCS_COM_FALLBACK").Context.RegisterAliasToClass("Tests.ComFallbackStream", typeof(TextStream).FullName, false);
            Assert.IsType<TextStream>(Factory.CreateInstance("COM:Tests.ComFallbackStream"));
            Assert.IsType<TextStream>(Factory.CreateInstance("CIP:Tests.ComFallbackStream"));
            Assert.IsType<TextStream>(Factory.CreateInstance("COP:Tests.ComFallbackStream"));
            Assert.Throws<FailException>(() => Factory.CreateInstance("COM:TextStream"));

            Assert.IsType<OrderedCollection>(Factory.CreateIOrderedCollection());
            Assert.NotSame(Factory.CreateIOrderedCollection(), Factory.CreateIOrderedCollection());
        }
    }
}
