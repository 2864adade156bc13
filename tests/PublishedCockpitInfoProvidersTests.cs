/*
 * Checks how cockpit info providers are published and reached. The first test publishes a provider
 * in this process: Changed is raised, and GetAllProviders lists the provider together with one
 * ProcessInfoProvider. The second test plays the cockpit. It opens an IPC channel on the
 * well-known port name, marshals a publisher under the well-known URI, then starts a second
 * application domain that publishes a Counter. That domain's PublishedCockpitInfoProviders
 * registers itself with the publisher, and the test then reads that domain's providers through
 * remoting proxies. The channel and the marshalled publisher must exist before the other domain
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Interfaces.Services.SystemController;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PublishedCockpitInfoProvidersTests
    {
        /// <summary>
        /// Its fixed answers let the tests pick this provider out by ShortName and recognise it by
        /// the text "counted". It offers no details and cannot be reset.
        /// </summary>
        private sealed class Counter : ICockpitInfoProvider
        {
            public string ShortName { get { return "PublishedCockpitInfoProvidersTests"; } }
            public string LongName { get { return "A counter of the tests"; } }
            public string Info(bool details) { return "counted"; }
            public bool HasDetails { get { return false; } }
            public bool CanReset { get { return false; } }
            public void Reset() { }
        }

        [Fact]
        public void Publish_AddsTheProviderToAllProviders_BesideTheProcessInfo()
        {
            Assert.True(BootStrap.Init());
            int changes = 0;
            // Changed is static, so the handler is removed in finally to keep it from counting
            // raises in later tests.
            EventHandler changed = (sender, e) => changes++;
            PublishedCockpitInfoProviders.Changed += changed;
            try
            {
                var counter = new Counter();
                PublishedCockpitInfoProviders.Publish(counter);
                // The count is checked straight after Publish without waiting, so Changed is
                // raised on the calling thread before Publish returns.
                Assert.Equal(1, changes);
                ICockpitInfoProvider[] providers = PublishedCockpitInfoProviders.GetAllProviders();
                Assert.Contains(counter, providers);

                // Single fails unless exactly one ProcessInfoProvider is in the list, and its
                // detailed info must mention "bytes".
                ICockpitInfoProvider process = providers.OfType<ProcessInfoProvider>().Single();
                string info = process.Info(true);
                Assert.Contains("bytes", info);
            }
            finally
            {
                PublishedCockpitInfoProviders.Changed -= changed;
            }
        }

        /// <summary>The cockpit's publisher, as the cockpit offers it on its IPC port: keeps the components that register.</summary>
        private sealed class CockpitPublisher : MarshalByRefObject, IRegisterComponent
        {
            /// <summary>
            /// RegisterComponent adds to this from a remoting thread and the test takes from it, so
            /// a thread-safe collection carries the handoff.
            /// </summary>
            public readonly BlockingCollection<object> Registered = new BlockingCollection<object>();

            /// <summary>
            /// The context is ignored. Only the component is kept, which the test later casts to
            /// the other domain's PublishedCockpitInfoProviders.
            /// </summary>
            public void RegisterComponent(object component, object context)
            {
                Registered.Add(component);
            }

            /// <summary>
            /// A null lease means an infinite lifetime, so the publisher stays reachable until
            /// RemotingServices.Disconnect in the test's cleanup.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }

        /// <summary>
        /// Another process of a developer's deployment, in an application domain of its own: the class offers
        /// itself to the cockpit when it first loads there.
        /// </summary>
        public sealed class Developers : MarshalByRefObject
        {
            public void Start()
            {
                // Mono runs no module initializer in a new domain by itself: run TestSetup's here, before BootStrap
                RuntimeHelpers.RunModuleConstructor(typeof(Developers).Module.ModuleHandle);
                // Static state is per application domain, so this flag changes only in the new
                // domain, before the Counter is published there.
                SystemConstants.EndUserDeployment = false;
                // This Counter is the one the host domain later reaches through a proxy from
                // GetAllRemoteProviders.
                PublishedCockpitInfoProviders.Publish(new Counter());
            }
        }

        [Fact]
        public void GetAllRemoteProviders_GivesTheCockpitWhoseIpcPortExistsTheProvidersOfAProcessThatLoadsLater()
        {
            var cockpit = new CockpitPublisher();
            // The port name is the well-known prefix followed by ReleaseVersion. The other domain
            // must reach exactly this port to register.
            var properties = new Hashtable { ["name"] = "PublishedCockpitInfoProvidersTests", ["portName"] = "WellKnownCockpitInfoPublisherPort" + SystemConstants.ReleaseVersion };
            // Full type filtering lets the server side deserialize the MarshalByRefObject
            // references passed to RegisterComponent, which the default Low level rejects.
            var channel = new IpcChannel(properties, null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            // The URI must be published before the other domain starts, because registration
            // happens during Start and the TryTake below does not wait.
            RemotingServices.Marshal(cockpit, "WellKnownCockpitInfoPublisher");
            // Reusing the current setup information lets the new domain load this test assembly
            // from the same place.
            AppDomain domain = AppDomain.CreateDomain("developers", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ((Developers)domain.CreateInstanceAndUnwrap(typeof(Developers).Assembly.FullName, typeof(Developers).FullName)).Start();

                // the class registered while it loaded, before the publishing
                Assert.True(cockpit.Registered.TryTake(out object component));
                // The component is a proxy into the other domain. The providers it returns are
                // proxies too, so Info on the counter runs in that domain.
                ICockpitInfoProvider[] providers = ((PublishedCockpitInfoProviders)component).GetAllRemoteProviders();
                ICockpitInfoProvider counter = providers.Single(p => p.ShortName == "PublishedCockpitInfoProvidersTests");
                Assert.True(RemotingServices.IsTransparentProxy(counter));
                Assert.Equal("counted", counter.Info(false));
                // The remote side also lists a process info provider, recognised here by "bytes"
                // in its detailed info.
                Assert.Contains(providers, p => p.Info(true).Contains("bytes"));
            }
            finally
            {
                // Cleanup releases the domain, the marshalled publisher and the channel. A channel
                // left registered would make a later registration under the same name throw.
                AppDomain.Unload(domain);
                RemotingServices.Disconnect(cockpit);
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
