using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class WallMonitorTests
    {
        /// <summary>
        /// Runs in an application domain of its own: once the Wall's monitoring is on, it stays on for the domain.
        /// </summary>
        public sealed class Monitored : MarshalByRefObject
        {
            public string[] Run()
            {
                // Mono runs no module initializer in a new domain by itself: run TestSetup's here, before BootStrap
                RuntimeHelpers.RunModuleConstructor(typeof(Monitored).Module.ModuleHandle);

                Wall.RootPut("WallMonitorTestsBefore", "loaded");
                Wall.RootPut("WallMonitor", true);
                // the loader sees WallMonitor = true and hands the Wall to the monitor, which joins the cockpit
                WallLoader.Init();

                Wall root = Wall.RootGetWall();
                root.Put("WallMonitorTestsCount", 7);
                Assert.Equal(7, root.GetInt("WallMonitorTestsCount", 0));
                Assert.Equal(7, root.GetInt("WallMonitorTestsCount", 1));
                Wall sub = root.GetCreateWall("WallMonitorTestsSub");
                sub.Put("Ratio", 0.5);
                Assert.Equal("none", root.GetString("WallMonitorTestsMissing", "none"));
                // a sub-wall asked for is made, so the reads in it are reported too
                Assert.Equal(3, Wall.RootGetInt("WallMonitorTestsUnset", "Limit", 3));

                var cockpit = PublishedCockpitInfoProviders.GetAllProviders().Single(p => p.ShortName == "WallMonitor");
                return new[] { cockpit.Info(true), cockpit.Info(false) };
            }

            public string ReportWhileAnotherThreadReads()
            {
                RuntimeHelpers.RunModuleConstructor(typeof(Monitored).Module.ModuleHandle);

                Wall.RootPut("WallMonitor", true);
                WallLoader.Init();

                Wall root = Wall.RootGetWall();
                var cockpit = PublishedCockpitInfoProviders.GetAllProviders().Single(p => p.ShortName == "WallMonitor");
                var reader = new Thread(() =>
                {
                    for (int i = 0; i < 20000; i++)
                    {
                        root.GetString("WallMonitorTestsRead" + i, "x");
                    }
                });
                reader.Start();
                try
                {
                    // each report walks the entries while the reader adds new ones
                    while (reader.IsAlive)
                    {
                        cockpit.Info(true);
                    }
                }
                finally
                {
                    reader.Join();
                }
                return cockpit.Info(false);
            }
        }

        [Fact]
        public void Monitoring_ReportsTheWallsGetsAndPutsToTheCockpit()
        {
            AppDomain domain = AppDomain.CreateDomain("wall monitor", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var monitored = (Monitored)domain.CreateInstanceAndUnwrap(typeof(Monitored).Assembly.FullName, typeof(Monitored).FullName);
                string[] info = monitored.Run();

                // with details: every entry, with its Gets and Puts, the type seen and the fallbacks asked with
                Assert.Contains("WallMonitorTestsBefore = (string) loaded   [Get:0 Put:0]", info[0]);
                Assert.Contains("WallMonitorTestsCount = (int) 7   [Get:2 Put:1]  defaults[2]: 0 | 1", info[0]);
                Assert.Contains("WallMonitorTestsMissing = (string) none   [Get:1 Put:0]", info[0]);
                Assert.Contains("WallMonitorTestsUnset = (Wall) {", info[0]);
                Assert.Contains("  Limit = (int) 3   [Get:1 Put:0]", info[0]);
                Assert.Contains("WallMonitorTestsSub = (Wall) {     [Get:1 Put:1]" + Environment.NewLine
                    + "  Ratio = (double) 0.5   [Get:0 Put:1]" + Environment.NewLine + "}", info[0]);
                // without: only the entries used since
                Assert.Contains("WallMonitorTestsCount = (int) 7" + Environment.NewLine, info[1]);
                Assert.Contains("WallMonitorTestsSub = (Wall) {" + Environment.NewLine + "  Ratio = (double) 0.5" + Environment.NewLine, info[1]);
                Assert.DoesNotContain("WallMonitorTestsBefore", info[1]);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Monitoring_ReportsToTheCockpitWhileAnotherThreadReadsTheWall()
        {
            AppDomain domain = AppDomain.CreateDomain("wall monitor race", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var monitored = (Monitored)domain.CreateInstanceAndUnwrap(typeof(Monitored).Assembly.FullName, typeof(Monitored).FullName);

                Assert.Contains("WallMonitorTestsRead19999 = (string) x", monitored.ReportWhileAnotherThreadReads());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
