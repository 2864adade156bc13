/*
 * Checks the three text reports of ResourceUsage against regular expressions. They are a combined
 * report with used, heap and free memory in megabytes followed by thread details, the thread count
 * alone, and the memory figures in bytes.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ResourceUsageTests
    {
        [Fact]
        public void GetResourceUsage_ReportsTheHeapAfterACollectionAndTheThreadsOfTheProcess()
        {
            string usage = ResourceUsage.GetResourceUsage();

            // under Mono the process's thread list holds no thread objects: the thread details end in the report's error text
            Match m = Regex.Match(usage, @"^Used:-?[\d.]+ MB, Heap:([\d.]+) MB, Free:([\d.]+) MB\.(Threads active: \d+|Error determining thread statistics: )");
            Assert.True(m.Success, usage);
            // Used may be negative in the pattern, so only the heap figure is required to be
            // positive.
            Assert.True(double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) > 0, usage);

            Match threads = Regex.Match(ResourceUsage.ThreadUsage, @"^Threads active: (\d+)$");
            Assert.True(threads.Success, ResourceUsage.ThreadUsage);
            // The thread count must lie between 2 and 1000.
            Assert.InRange(int.Parse(threads.Groups[1].Value), 2, 1000);

            // MemoryUsage gives whole byte counts with no unit scaling, unlike the megabyte
            // figures of the combined report.
            Assert.Matches(@"^Used:-?\d+ bytes, Heap:\d+ bytes, Free:\d+ bytes\.$", ResourceUsage.MemoryUsage);
        }
    }
}
