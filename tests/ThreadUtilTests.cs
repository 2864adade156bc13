/*
 * Checks that ThreadUtil threads and thread-pool items run their delegate, and that an exception
 * thrown in either is written to the log file while the test process keeps running.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ThreadUtilTests
    {
        [Fact]
        public void ThreadsAndPoolWork_RunTheDelegateAndLogAnExceptionInsteadOfEndingTheProcess()
        {
            // A fresh id per run makes the log search match only the messages of this run, since
            // the log file is shared.
            string run = Guid.NewGuid().ToString("N");
            object passed = null;
            // The state passed to Start reaches the delegate.
            Thread thread = ThreadUtil.CreateThread(state => passed = state);
            thread.Start("state " + run);
            Assert.True(thread.Join(5000));
            Assert.Equal("state " + run, passed);

            Thread failing = ThreadUtil.CreateThread(() => throw new InvalidOperationException("thread " + run));
            Assert.True(ThreadUtil.StartThread(failing));
            // The join succeeds only if the thread ended with its exception caught instead of
            // bringing down the process.
            Assert.True(failing.Join(5000));

            var done = new ManualResetEvent(false);
            Assert.True(ThreadUtil.StartInThreadPool(state => throw new InvalidOperationException("pool " + run)));
            // Pool items may run in any order, so this event shows only that the pool runs work,
            // not that the failing item is done.
            Assert.True(ThreadUtil.StartInThreadPool(state => ((ManualResetEvent)state).Set(), done));
            Assert.True(done.WaitOne(5000));

            // Polls the log for up to 5 s, because the failing pool item may log after the event
            // is set.
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(LogUtility.LogFile).Contains("pool " + run), 5000));
            string log = File.ReadAllText(LogUtility.LogFile);
            Assert.Contains("Thread terminated with exception", log);
            Assert.Contains("thread " + run, log);
            Assert.Contains("ThreadPool thread terminated with exception", log);
        }
    }
}
