/*
 * Checks what logging writes to LogUtility.LogFile. LogDebug writes a line only for events
 * switched on in the Logging settings. After BootStrap.Init, a background thread sets
 * Log.LogRepository, and LogInfo then writes through it. Each line carries a fresh run id, so
 * lines left by earlier runs are not counted.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Logging settings")]
    public class LogTests
    {
        private sealed class TestLogEvent : BaseLogEvent
        {
            /// <summary>
            /// Both events share originator 99031 and are numbered 1 and 2, so the settings name
            /// them "99031.1" and "99031.2", as in the Put calls below.
            /// </summary>
            internal static readonly BaseLogEvent on = new TestLogEvent().Init(99031, 1, "on");
            internal static readonly BaseLogEvent off = new TestLogEvent().Init(99031, 2, "off");
        }

        [Fact]
        public void LogDebug_WritesALineOnlyForAnEventSwitchedOnInTheLoggingSettings()
        {
            Wall logging = Wall.RootGetCreateWall("Logging");
            logging.Put("99031.1", true);
            logging.Put("99031.2", false);
            BaseLogEvent.TouchAllLogEvent = true;

            string run = System.Guid.NewGuid().ToString("N");
            Log.LogDebug(TestLogEvent.on, "line on " + run);
            Log.LogDebug(TestLogEvent.off, "line off " + run);

            string[] lines = File.ReadAllLines(LogUtility.LogFile);
            Assert.Single(lines, l => l.Contains("99031.1") && l.Contains("line on " + run));
            Assert.DoesNotContain(lines, l => l.Contains("line off " + run));
        }

        [Fact]
        public void InitLogRepository_TheStartsThreadSetsTheRepositoryNamedByTheInitParameters()
        {
            Assert.True(BootStrap.Init());
            // The repository is set on another thread, so the test polls for up to 10 s before
            // using it.
            Assert.True(SpinWait.SpinUntil(() => Log.LogRepository != null, 10000));
            Assert.Equal(ConfigRepositoryInitParameters.LoggingCLSID, Log.LogRepository.GetType().Name);

            string run = System.Guid.NewGuid().ToString("N");
            Log.LogInfo(TestLogEvent.off, "through the repository " + run);
            Assert.Single(File.ReadAllLines(LogUtility.LogFile), l => l.Contains("99031.2") && l.Contains(run));
        }
    }
}
