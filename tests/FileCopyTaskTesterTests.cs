using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading.Test;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class FileCopyTaskTesterTests
    {
        /// <summary>
        /// Each argument set runs the program once, with a fresh copy and a fresh outside
        /// stopwatch.
        /// </summary>
        [Fact]
        public void Main_CopiesTheFileThroughThePipelineAndSequentiallyAndPrintsTheTimeInNanoseconds()
        {
            using (var dir = new TempFolder())
            {
                // the program copies c:/test.txt to c:/test.copy: here a folder named "c:" under the working directory
                Directory.CreateDirectory(dir.File("c:"));
                // Seed 7 gives the same content on every run, so a failure can be repeated.
                byte[] content = new byte[200000];
                new System.Random(7).NextBytes(content);
                File.WriteAllBytes(dir.File("c:/test.txt"), content);

                // "copy p" runs the pipeline copy and no arguments runs the sequential one; both
                // are checked the same way.
                foreach (string args in new[] { "copy p", "" })
                {
                    // Removing the copy first makes the compared bytes come from this run.
                    // File.Delete does nothing when the file is not there.
                    File.Delete(dir.File("c:/test.copy"));
                    var watch = Stopwatch.StartNew();
                    string interval = RunUntilInterval(dir.Path, args);
                    // Milliseconds become nanoseconds, so 250 ms gives 250000000 ns. This span
                    // also holds the mono start, so it bounds the program's own interval from
                    // above.
                    long elapsedNs = watch.ElapsedMilliseconds * 1000000;

                    Assert.Equal(content, File.ReadAllBytes(dir.File("c:/test.copy")));
                    Match nanoseconds = Regex.Match(interval, @"^Interval: (\d+) ns\.$");
                    Assert.True(nanoseconds.Success, interval);
                    // the program's own start-to-end time: some time passed, within the run seen from outside
                    Assert.InRange(long.Parse(nanoseconds.Groups[1].Value), 1L, elapsedNs);
                }
            }
        }

        /// <summary>
        /// Runs the program with mono and returns the line it prints last. The unsigned rebuilt library is
        /// reported untrusted, so the process would then end 30 s later: it is stopped once that line is read.
        /// </summary>
        private static string RunUntilInterval(string workingDirectory, string args)
        {
            // CodeBase is a URI. LocalPath turns it into a file path, which is quoted so spaces in
            // it do not split the arguments.
            var start = new ProcessStartInfo("mono", "\"" + new System.Uri(typeof(FileCopyTaskTester).Assembly.CodeBase).LocalPath + "\" " + args)
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            var lines = new BlockingCollection<string>();
            using (Process process = Process.Start(start))
            {
                // At the end of the stream e.Data is null. A marker line stands for it, so the
                // loop below stops at once instead of waiting out its timeout.
                process.OutputDataReceived += (sender, e) => lines.Add(e.Data ?? "(end of output)");
                process.BeginOutputReadLine();
                string line;
                // The loop stops at the interval line, at the end of output, or after 20 s with
                // nothing read; on that timeout TryTake leaves line null.
                while (lines.TryTake(out line, 20000) && !line.StartsWith("Interval") && line != "(end of output)")
                {
                }
                // Killing is needed only while the process is still running. WaitForExit then
                // makes sure it has ended before the line is returned.
                if (!process.HasExited)
                {
                    process.Kill();
                }
                process.WaitForExit();
                return line;
            }
        }
    }
}
