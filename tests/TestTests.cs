/*
 * Runs the threading test program as a separate mono process and gathers its standard output line
 * by line. It checks that both runs started and that the first one waits for the second, then
 * kills the process before the second run can report that it finished.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TestTests
    {
        [Fact]
        public void Main_StartsBothThreadsAndTheFirstWaitsForTheSecond()
        {
            // The program then sleeps 15 s in all; its start is what is checked, then it is stopped.
            var start = new ProcessStartInfo("mono", "\"" + new System.Uri(typeof(Threading.Test.Test).Assembly.CodeBase).LocalPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Output events arrive on a reader thread, and the blocking collection hands each line
            // to the test thread.
            var lines = new BlockingCollection<string>();
            using (Process process = Process.Start(start))
            {
                process.OutputDataReceived += (sender, e) =>
                {
                    // The end of the stream arrives as null data, so it and blank lines are not
                    // queued.
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        lines.Add(e.Data);
                    }
                };
                process.BeginOutputReadLine();
                var seen = new System.Collections.Generic.HashSet<string>();
                // Reading stops once both marker lines are seen, or when no line arrives within 10
                // s and TryTake returns false.
                while (!(seen.Contains("Waiting for Second Run to finish.") && seen.Contains("Sleep 10 seconds.")) && lines.TryTake(out string line, 10000))
                {
                    seen.Add(line);
                }
                if (!process.HasExited)
                {
                    // Killing the process keeps the test from waiting out the program's remaining
                    // sleep.
                    process.Kill();
                }
                process.WaitForExit();

                Assert.Contains("First Run started.", seen);
                Assert.Contains("Waiting for Second Run to finish.", seen);
                Assert.Contains("Second Run started.", seen);
                Assert.Contains("Sleep 10 seconds.", seen);
                // The process was killed during the 10 s sleep, so this closing line must not have
                // been printed.
                Assert.DoesNotContain("Second Run finished. First run ready now.", seen);
            }
        }
    }
}
