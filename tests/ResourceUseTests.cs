/*
 * Checks ResourceUse, which records snapshots at numbered steps and reports the memory and time
 * per item over a set number of intervals. It also checks the Format helpers, which scale a figure
 * to a unit.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ResourceUseTests
    {
        [Fact]
        public void ReportString_ShowsTheMemoryAndTimeOfEachIntervalOfSteps()
        {
            var use = new ResourceUse("loading", "item");
            // With 4 intervals over steps 0 to 400, each interval spans 100 steps, so the report
            // should mention 100, 200, 300 and 400.
            use.NrIntervals = 4;
            use.FirstSnapshot(0, 400);
            for (int step = 1; step <= 400; step++)
            {
                use.Snapshot(step);
            }

            string report = use.ReportString();
            Assert.StartsWith("ResourceUse during loading", report);
            Assert.Contains("normalised incremental average memory delta per item", report);
            Assert.Contains("total normalised start-end average time per item", report);
            foreach (string step in new[] { "100", "200", "300", "400" })
            {
                Assert.Contains(step, report);
            }
        }

        [Fact]
        public void Format_PicksTheUnitThatKeepsTheFigureShort()
        {
            // SecMsecNsec uses the largest unit in which the figure reaches at least 1 and drops
            // trailing zeros. For example, 0.012 sec becomes 12 millisec, and 0.00000004 becomes
            // 40 nanosec because it is only 0.04 in microseconds. Zero stays in seconds.
            Assert.Equal("0 sec", Format.SecMsecNsec(0));
            Assert.Equal("2.5 sec", Format.SecMsecNsec(2.5));
            Assert.Equal("12 millisec", Format.SecMsecNsec(0.012));
            Assert.Equal("3 microsec", Format.SecMsecNsec(0.000003));
            Assert.Equal("40 nanosec", Format.SecMsecNsec(0.00000004));

            // A figure below 1024 stays in bytes. 2048 is a whole number of Kb and becomes 2 Kb,
            // while 2049 stays in bytes. 1536 Kb and 1025 Kb stay in Kb, but 10752 Kb becomes 10.5
            // Mb, and an exact 3 Gb shows as 3 Gb.
            Assert.Equal("1000 bytes", Format.ByteKbMbGb(1000));
            Assert.Equal("2 Kb", Format.ByteKbMbGb(2048));
            Assert.Equal("2049 bytes", Format.ByteKbMbGb(2049));
            Assert.Equal("1536 Kb", Format.ByteKbMbGb(1536 * 1024));
            Assert.Equal("10.5 Mb", Format.ByteKbMbGb(10752 * 1024));
            Assert.Equal("1025 Kb", Format.ByteKbMbGb(1025 * 1024));
            Assert.Equal("3 Gb", Format.ByteKbMbGb(3L * 1024 * 1024 * 1024));
        }
    }
}
