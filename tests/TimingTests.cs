/*
 * Times two busy periods with Timing, with the timing log event turned on. It checks the "Elapsed
 * N ms" text and the statistics line written to the log file: sample count, totals, minimum,
 * maximum and average.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Tests in this xUnit collection do not run in parallel, because they change the shared
    /// logging settings.
    /// </summary>
    [Collection("Logging settings")]
    public class TimingTests
    {
        private static void Busy(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                // keep the processor busy
            }
        }

        [Fact]
        public void ToString_GivesTheElapsedTimeAndLogsTheSamplesStatisticsWhenTimingIsOn()
        {
            // Turns on log event 70060.2, so that Timing writes its statistics to the log file.
            Wall logging = Wall.RootGetCreateWall("Logging");
            logging.Put("70060.2", true);
            BaseLogEvent.TouchAllLogEvent = true;
            try
            {
                var timing = new Timing();
                timing.Start();
                Busy(40);
                // Ends the first sample of about 40 ms and starts the second of about 80 ms.
                timing.StopStart();
                Busy(80);
                timing.Stop();
                timing.Stop(); // not started: no sample

                Match elapsed = Regex.Match(timing.ToString(), @"^Elapsed (\d+) ms$");
                Assert.True(elapsed.Success, timing.ToString());
                long total = long.Parse(elapsed.Groups[1].Value);
                // The two busy periods sum to 120 ms; 118 leaves 2 ms for millisecond rounding.
                Assert.InRange(total, 118, 5000);

                // Samples,Elapsed,CPU,kernel,minElapsed,maxElapsed,avgElapsed,minCPU,maxCPU,avgCPU,minKernel,maxKernel,avgKernel
                Match statistics = Regex.Match(File.ReadAllText(LogUtility.LogFile),
                    @"70060\.2 \s+Samples,Elapsed,CPU,kernel,minElapsed, maxElapsed, avgElapsed,minCPU,maxCPU,avgCPU,minKernel,maxKernel,avgKernel\s+2," + total + @",(\d+),\d+,(\d+),(\d+)," + total / 2 + ",");
                Assert.True(statistics.Success);
                Assert.InRange(long.Parse(statistics.Groups[1].Value), 30, 5000);
                // the shorter and the longer of the two samples (40 and 80 ms at least), which make up the total
                long min = long.Parse(statistics.Groups[2].Value), max = long.Parse(statistics.Groups[3].Value);
                // With two samples, the minimum and the maximum make up the whole total.
                Assert.Equal(total, min + max);
                // The first sample is busy for 40 ms, less up to 2 ms of rounding.
                Assert.InRange(min, 38, max);
                Assert.InRange(max, 79, 5000);
            }
            finally
            {
                // Turns the event off again, so later tests in the collection start from the
                // default.
                logging.Put("70060.2", false);
                BaseLogEvent.TouchAllLogEvent = true;
            }
        }
    }
}
