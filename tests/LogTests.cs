using System.IO;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class LogTests
    {
        private sealed class TestLogEvent : BaseLogEvent
        {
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
    }
}
