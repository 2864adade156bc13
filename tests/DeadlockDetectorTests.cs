/*
 * DeadlockDetector watches registered threads and logs a report when a registered message-loop
 * thread stops handling messages. The report lists the other registered threads that are still
 * running. The test registers a waiting worker, a worker it unregisters again and a thread that
 * has already ended. It then starts a GUI thread that blocks inside a timer handler, and reads the
 * log written since the start. A GUID in every thread name keeps this run's log lines apart from
 * any others.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DeadlockDetectorTests
    {
        /// <summary>A GUI thread that, once its message loop runs, registers itself and hangs in a message
        /// handler until <paramref name="release"/> is set; then it unregisters and ends its loop.</summary>
        private static Thread HangingGuiThread(string name, ManualResetEvent release)
        {
            // The timer and Application.Run must be created on this thread, because the timer
            // ticks only through this thread's own message loop.
            var thread = new Thread(() =>
            {
                // a timer of this thread's own message queue (Mono's Application.Idle is shared by all threads)
                var start = new System.Windows.Forms.Timer { Interval = 10 };
                start.Tick += (sender, e) =>
                {
                    // The timer is stopped first, so the handler, which blocks, runs only once.
                    start.Stop();
                    DeadlockDetector.RegisterMessageLoopThread();
                    // While this call blocks, the message loop handles nothing, which is what the
                    // detector is meant to notice.
                    release.WaitOne();
                    DeadlockDetector.UnregisterMessageLoopThread();
                    Application.ExitThread();
                };
                start.Start();
                Application.Run();
            }) { Name = name, IsBackground = true };
            // Windows Forms message loops require a single-threaded apartment, and it must be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        /// <summary>A worker thread that waits for <paramref name="release"/>.</summary>
        private static Thread Worker(string name, ManualResetEvent release)
        {
            // IsBackground keeps a thread that never gets released from holding the test process
            // open.
            var thread = new Thread(() => release.WaitOne()) { Name = name, IsBackground = true };
            thread.Start();
            return thread;
        }

        [Fact]
        public void HungMessageLoopThread_IsReportedWithTheRegisteredThreadsStillRunning()
        {
            string run = "DeadlockDetectorTests-" + Guid.NewGuid().ToString("N");
            // The log length is taken before any thread is registered, so only lines written
            // afterwards are searched.
            long logged = LogSteps.Length();
            using (var release = new ManualResetEvent(false))
            {
                Thread kept = Worker(run + "-kept", release);
                Thread dropped = Worker(run + "-dropped", release);
                // This thread is joined before registration, so it is already dead when registered
                // and must not appear in the report.
                Thread ended = new Thread(() => { }) { Name = run + "-ended" };
                ended.Start();
                Assert.True(ended.Join(5000));
                DeadlockDetector.RegisterThread(kept);
                DeadlockDetector.RegisterThread(dropped);
                DeadlockDetector.RegisterThread(ended);
                DeadlockDetector.UnregisterThread(dropped);
                Thread hung = HangingGuiThread(run + "-hung", release);
                try
                {
                    // checked every 5 s, reported after four checks without a tick of its message loop
                    string report = "";
                    // Polls every 250 ms for up to 60 s until this run's hung thread is named.
                    for (int waited = 0; waited < 60000 && !report.Contains(run + "-hung with ID"); waited += 250)
                    {
                        Thread.Sleep(250);
                        report = LogSteps.Since(logged);
                    }
                    Assert.Contains("Potential deadlock detected", report);
                    Assert.Contains("Thread " + run + "-hung with ID " + hung.ManagedThreadId, report);
                    Assert.Contains("is not responding", report);
                    Assert.Contains("Thread '" + run + "-kept' (" + kept.ManagedThreadId + ")", report);
                    Assert.DoesNotContain(run + "-dropped", report);
                    Assert.DoesNotContain(run + "-ended", report);
                }
                finally
                {
                    // Releasing in finally ends the workers and the hung loop even when an
                    // assertion fails.
                    release.Set();
                }
                // Once released, the hung thread unregisters itself and leaves its loop, so the
                // join finishes.
                Assert.True(hung.Join(5000));
                // kept is unregistered, so the detector no longer lists it after this test.
                DeadlockDetector.UnregisterThread(kept);
            }
        }
    }
}
