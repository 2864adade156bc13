/*
 * Tests UnHandledExceptionUtil on three paths: an exception passed through Windows Forms'
 * thread-exception route must reach the UnHandledUIException event, the test-mode show methods
 * must write warnings to the log file, and an exception nobody catches in a separate program must
 * be logged, reach the UnHandledConsoleException listeners and end that process. The last test
 * compiles a small program with CSharpCodeProvider, runs it under mono and checks its exit code,
 * its standard output and its standard error. Each test that adds a listener to a static event
 * removes it again in a finally block.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UnHandledExceptionUtilTests
    {
        /// <summary>
        /// A log event type used only by these tests; deadlock is built with Init(99032, 1, ...),
        /// and the log shows it as "99032.1", which is what the last two asserts look for.
        /// </summary>
        private sealed class TestLogEvent : BaseLogEvent
        {
            internal static readonly BaseLogEvent deadlock = new TestLogEvent().Init(99032, 1, "deadlock");
        }
        [Fact]
        public void UnHandledUIException_ReceivesAnExceptionRaisedOnTheMessageLoopThread()
        {
            Exception received = null;
            ThreadExceptionEventHandler listener = (sender, e) => received = e.Exception;
            // Removed in the finally block so that a failing assert does not leave this listener
            // on the static event for later tests.
            UnHandledExceptionUtil.UnHandledUIException += listener;
            try
            {
                var thrown = new InvalidOperationException("from the UI thread");
                // Application.OnThreadException raises the ThreadException event directly on this
                // thread, so no message loop has to run; Assert.Same then requires the util to
                // pass on the very same exception object.
                Application.OnThreadException(thrown);
                Assert.Same(thrown, received);
            }
            finally
            {
                UnHandledExceptionUtil.UnHandledUIException -= listener;
            }
        }

        [Fact]
        public void ShowInTestMode_LogsWarningsWithTheStackTraceAndRestoresTheLogSettingsOutsideTestMode()
        {
            Assert.False(SystemConstants.TestMode); // in test mode a message box would wait for the developer
            // Every text logged below carries this run id, so filtering the shared log file by it
            // picks out only this test's lines, whatever other tests have written there.
            string run = Guid.NewGuid().ToString("N");
            Exception thrown;
            try
            {
                // Thrown and caught rather than only created so that the exception has a stack
                // trace; the first log line must contain it, and the assert finds this test
                // method's name in it.
                throw new InvalidOperationException("failed " + run);
            }
            catch (InvalidOperationException e)
            {
                thrown = e;
            }
            // Saved before the show calls so that the tuple assert below can check that the calls
            // put both settings back as they found them.
            bool stacktrace = LogUtility.Stacktrace, forced = ExceptionHelper.ForceExceptionLogging;

            UnHandledExceptionUtil.ShowExceptionInTestMode("extra " + run, thrown);
            UnHandledExceptionUtil.ShowExceptionInTestMode(new ArgumentException("bare " + run));
            UnHandledExceptionUtil.ShowMessageInTestMode(TestLogEvent.deadlock, "message " + run, "info " + run);

            Assert.Equal((stacktrace, forced), (LogUtility.Stacktrace, ExceptionHelper.ForceExceptionLogging));
            string[] lines = File.ReadAllLines(LogUtility.LogFile).Where(l => l.Contains(run)).ToArray();
            // Four lines: one for each exception call and two for the message call, one for its
            // message text and one for its info text.
            Assert.Equal(4, lines.Length);
            Assert.Contains("Warning", lines[0]);
            Assert.Contains("extra " + run, lines[0]);
            Assert.Contains("failed " + run, lines[0]);
            Assert.Contains(nameof(ShowInTestMode_LogsWarningsWithTheStackTraceAndRestoresTheLogSettingsOutsideTestMode), lines[0]);
            // This exception was created but never thrown, so it has no stack trace; it is still
            // logged as "Unhandled Exception [" followed by its ToString text.
            Assert.Contains("Unhandled Exception [System.ArgumentException: bare " + run, lines[1]);
            Assert.EndsWith("Warning 99032.1 message " + run, lines[2]);
            Assert.EndsWith("Warning 99032.1 info " + run, lines[3]);
        }

        [Fact]
        public void UnHandledConsoleException_InAProgramLogsCallsTheListenersThenEndsTheProcess()
        {
            // a small program whose main thread throws; its listener also wakes the hook's 30 s wait before the exit
            const string program = @"
using System; using System.Threading; using Zentevik.EvvaVex.Private.Base.Utilities;
static class Program {
    static void Main() {
        UnHandledExceptionUtil.UnHandledConsoleException += (sender, e) => {
            Console.WriteLine(""listener: "" + ((Exception)e.ExceptionObject).Message + "" terminating="" + e.IsTerminating);
            object monitor = typeof(UnHandledExceptionUtil);
            new Thread(() => { for (;;) { lock (monitor) { Monitor.PulseAll(monitor); } Thread.Sleep(20); } }) { IsBackground = true }.Start();
        };
        throw new InvalidOperationException(""not handled"");
    }
}";
            // The library's path is used twice: as a compiler reference, and as MONO_PATH so that
            // the compiled exe, written to a temporary folder, can load the library when it runs.
            string library = typeof(UnHandledExceptionUtil).Assembly.Location;
            using (var dir = new TempFolder())
            {
                var parameters = new CompilerParameters(new[] { "System.dll", library, typeof(LogUtility).Assembly.Location }, dir.File("hook.exe")) { GenerateExecutable = true };
                CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, program);
                // If compilation fails, the compiler's output becomes the assertion message.
                Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Output.Cast<string>()));

                var start = new ProcessStartInfo("mono", "\"" + parameters.OutputAssembly + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(library);
                using (Process process = Process.Start(start))
                {
                    // Standard error is read in the background while standard output is read to
                    // the end, so neither pipe can fill up and block the child process.
                    var error = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    Assert.True(process.WaitForExit(20000));

                    // The exit status keeps only the low eight bits, so -1 is reported as 255.
                    Assert.Equal(255, process.ExitCode); // Environment.Exit(-1)
                    // Standard output holds exactly this one line, so the listener ran once and
                    // was told that the process is terminating.
                    Assert.Equal("listener: not handled terminating=True", output.Trim());
                    // the hook's report, to the (stand-in) event log
                    Assert.Contains("Is Terminating [True]\tIs default AppDomain [True]\tTerminating application", error.Result);
                    Assert.Contains("System.InvalidOperationException: not handled", error.Result);
                }
            }
        }
    }
}
