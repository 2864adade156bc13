using System;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PublishedCockpitInfoProvidersTests
    {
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
            EventHandler changed = (sender, e) => changes++;
            PublishedCockpitInfoProviders.Changed += changed;
            try
            {
                var counter = new Counter();
                PublishedCockpitInfoProviders.Publish(counter);
                Assert.Equal(1, changes);
                ICockpitInfoProvider[] providers = PublishedCockpitInfoProviders.GetAllProviders();
                Assert.Contains(counter, providers);

                ICockpitInfoProvider process = providers.OfType<ProcessInfoProvider>().Single();
                string info = process.Info(true);
                Assert.Contains("bytes", info);
            }
            finally
            {
                PublishedCockpitInfoProviders.Changed -= changed;
            }
        }
    }
}
