/*
 * Runs LowLevelPerformanceTest.exe under mono in an empty temporary folder and reads its standard
 * output only up to the first line starting with "Elapsed ". It then kills the process. The text
 * read so far must show the first timing loop's report in the expected order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class LowLevelPerformanceTestTests
    {
        [Fact]
        public void Main_RunsTheTimingLoopsAndPrintsTheirFigures()
        {
            using (var dir = new TempFolder())
            {
                string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LowLevelPerformanceTest.exe");
                var start = new ProcessStartInfo("mono", "\"" + program + "\"")
                {
                    WorkingDirectory = dir.Path,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                };
                using (Process process = Process.Start(start))
                {
                    try
                    {
                        // the first loop's report: its start, the memory before and after, its result and its time
                        var output = new StringBuilder();
                        string line;
                        // Reading stops at the first "Elapsed " line, so later loops are never
                        // waited for. If the output ends first, line is null and the assertion
                        // fails, showing the text read.
                        while ((line = process.StandardOutput.ReadLine()) != null)
                        {
                            output.AppendLine(line);
                            if (line.StartsWith("Elapsed "))
                            {
                                break;
                            }
                        }

                        string report = output.ToString();
                        Assert.True(line != null, report);
                        // The expected shape is the start line, two memory lines (before and
                        // after, where Used may be negative), the end line with the loop's result,
                        // then the elapsed milliseconds; \r?\n accepts either line ending.
                        Assert.Matches(new Regex(@"start timeGetStringHash1\(\)\r?\n(Used:-?\d+ bytes, Heap:\d+ bytes, Free:\d+ bytes\.\r?\n){2}"
                            + @"end timeGetStringHash1\(\): -?\d+\r?\nElapsed \d+ ms"), report);
                    }
                    finally
                    {
                        // The process is killed whether or not the assertions pass, because the
                        // rest of its output is never read.
                        process.Kill();
                        process.WaitForExit();
                    }
                }
            }
        }
    }
}
