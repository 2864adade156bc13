/*
 * Reads Linux /proc files to check PlatformUtil, so it needs a system that provides them.
 * ProcessId must equal the first field of /proc/self/stat. AssignToFirstProcessor must restrict
 * only the calling thread to processor 0.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PlatformUtilTests
    {
        /// <summary>The calling thread's processors as Linux lists them, e.g. "0-3".</summary>
        private static string ThreadCpus()
        {
            // The line reads like "Cpus_allowed_list:" followed by a list such as 0-3. The text
            // after the colon is trimmed.
            return File.ReadAllLines("/proc/thread-self/status").Single(l => l.StartsWith("Cpus_allowed_list:")).Split(':')[1].Trim();
        }

        [Fact]
        public void AssignToFirstProcessor_PinsOnlyTheCallingThreadToProcessorZero_InThisProcess()
        {
            Assert.Equal(int.Parse(File.ReadAllText("/proc/self/stat").Split(' ')[0]), PlatformUtil.ProcessId);

            string before = null, after = null;
            // Pinning happens on a separate thread so the final comparison can show that the
            // test's own thread kept its processors.
            var thread = new Thread(() =>
            {
                before = ThreadCpus();
                PlatformUtil.AssignToFirstProcessor();
                after = ThreadCpus();
            });
            thread.Start();
            Assert.True(thread.Join(5000));

            Assert.Equal("0", after);
            Assert.Equal(before, ThreadCpus());   // the test's own thread keeps its processors
        }
    }
}
