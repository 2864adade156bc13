using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class HostSystemTests
    {
        /// <summary>
        /// Runs in an application domain of its own: the host broker is read from the environment once per
        /// domain, and this process's domain must keep running without one.
        /// </summary>
        public sealed class UnderHost : MarshalByRefObject
        {
            /// <summary>
            /// This runs inside the other domain; only the returned strings cross back, copied by
            /// value.
            /// </summary>
            public string[] Run()
            {
                // Mono runs no module initializer in a new domain by itself: run TestSetup's here, before BootStrap
                RuntimeHelpers.RunModuleConstructor(typeof(UnderHost).Module.ModuleHandle);

                // the variable is set only while HostSystem reads it (processes started meanwhile would inherit it)
                PlatformUtil.SetEnvironmentString(HostSystem.HostBrokerEnvironmentVariable, typeof(HostBroker).FullName);
                bool configured;
                try
                {
                    // Reading IsConfigured is what makes HostSystem read the variable, so the
                    // variable must be set at this point.
                    configured = HostSystem.IsConfigured;
                }
                finally
                {
                    // Clearing the variable in finally removes it even when the read throws.
                    PlatformUtil.SetEnvironmentString(HostSystem.HostBrokerEnvironmentVariable, null);
                }

                IBroker host = HostSystem.HostBroker;
                // the start's log repository thread asks the host for the log repository
                BootStrap.Init();
                // The wait ends after 10 s regardless of the outcome; a repository still missing
                // then shows up as a null name below.
                SpinWait.SpinUntil(() => Log.LogRepository != null, 10000);
                string hostComponent;
                try
                {
                    // A creation failure is kept as its message, so it is checked in this domain
                    // instead of thrown across domains.
                    Broker.GetBroker("DICOM").CreateInstance("MemoryManager");
                    hostComponent = "created";
                }
                catch (BrokerObjectCreationException e)
                {
                    hostComponent = e.Message;
                }
                // The null checks let each entry come back null rather than throw inside the other
                // domain.
                return new[]
                {
                    configured.ToString(),
                    host?.GetType().Name,
                    host?.ContextName,
                    host?.HasAlias(HostSystem.HostConfigRepositoryAlias).ToString(),
                    Log.LogRepository?.GetType().Name,
                    Factory.CreateConfigRepository()?.GetType().Name,
                    hostComponent,
                    Broker.GetBroker("DICOM").CreateInstanceFromCache("IString").GetType().Name,
                };
            }
        }

        [Fact]
        public void HostBroker_NamedByTheEnvironmentGivesTheRepositoriesAndTheHostsComponents()
        {
            // This process's domain has no host broker; the host is set up only in the new domain.
            Assert.False(HostSystem.IsConfigured);

            // The new domain reuses this domain's setup, so it finds and loads the same test
            // assembly.
            AppDomain domain = AppDomain.CreateDomain("host", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // UnderHost derives from MarshalByRefObject, so this is a proxy and Run executes
                // in the new domain.
                var underHost = (UnderHost)domain.CreateInstanceAndUnwrap(typeof(UnderHost).Assembly.FullName, typeof(UnderHost).FullName);
                string[] seen = underHost.Run();

                Assert.Equal("True", seen[0]);
                Assert.Equal("HostBroker", seen[1]);
                Assert.Equal("EvvaVex.DirectCreation", seen[2]);
                Assert.Equal("True", seen[3]);
                // the log and config repositories come from the host, which makes the default ones
                Assert.Equal("TestLoggingRepository", seen[4]);
                Assert.Equal("XMLConfigDataRepository", seen[5]);
                // a component the host provides goes to the host broker even from the DICOM context
                Assert.Equal("Alias MemoryManager is not defined in broker context EvvaVex.DirectCreation", seen[6]);
                Assert.Equal("InMemoryString", seen[7]);
            }
            finally
            {
                // Unloading in finally discards the host's static state even when an assertion
                // fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
