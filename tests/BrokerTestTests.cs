/*
 * Runs the BrokerTest program as a separate mono process in an empty working folder. It reads the
 * output up to the prompt printed after the instance is created, answers that prompt, and then
 * checks what was printed and how the process ended. Standard error is drained on its own task
 * from the start, so the child cannot stall on a full error pipe while the test reads standard
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BrokerTestTests
    {
        [Fact]
        public void Main_CreatesTheStringOfTheDicomContextReportsTheUnknownAliasAndTheTrustCheckEndsIt()
        {
            using (var dir = new TempFolder())
            {
                string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrokerTest.exe");
                var start = new ProcessStartInfo("mono", "\"" + program + "\"")
                {
                    WorkingDirectory = dir.Path,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                using (Process process = Process.Start(start))
                {
                    try
                    {
                        Task<string> errors = Task.Run(() => process.StandardError.ReadToEnd());
                        var output = new StringBuilder();
                        string line;
                        // Output is read line by line instead of with ReadToEnd, because the
                        // process stops at the prompt and does not close its output until it gets
                        // input.
                        while ((line = process.StandardOutput.ReadLine()) != null)
                        {
                            output.AppendLine(line);
                            if (line == "Instance created. Press any key to continue.")
                            {
                                break;
                            }
                        }
                        // The empty line answers the prompt so that Main can return.
                        process.StandardInput.WriteLine();

                        // IString came from the DICOM context (through its parent DEFAULT); only the unknown alias failed
                        Assert.True(line != null, output.ToString());
                        Assert.StartsWith("Alias Nonexisting is not defined in broker context DICOM" + Environment.NewLine, output.ToString());
                        Assert.DoesNotContain("IString", output.ToString());

                        // after Main the process waits for the trust check (see README, The assembly trust check): it reports the rebuilt,
                        // unsigned library untrusted and ends the process by Environment.FailFast 30 s after start
                        Task<string> rest = Task.Run(() => process.StandardOutput.ReadToEnd());
                        // Sixty seconds leaves room beyond the thirty-second delay before the test
                        // gives up.
                        Assert.True(process.WaitForExit(60000), "BrokerTest still runs 60 s after Main");
                        Assert.True(Task.WaitAll(new Task[] { rest, errors }, 5000));
                        Assert.Equal(134, process.ExitCode);
                        Assert.Contains("Fatal Error, Untrusted Assembly", rest.Result + errors.Result);
                    }
                    finally
                    {
                        // If an assertion fails while the process is still running, the process is
                        // killed, so the test neither hangs on dispose nor leaves a child process
                        // behind.
                        if (!process.WaitForExit(1000))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                    }
                }
            }
        }
    }
}
