/*
 * Queues five delegates on one InvokeOnThread and waits for the last one to signal. It then checks
 * that they ran in order on a thread named after the invoker, that a throwing delegate did not
 * stop later ones, and that InvokeRequired is false only on that thread. Finally it disposes the
 * invoker and checks that a delegate queued afterwards never runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class InvokeOnThreadTests
    {
        [Fact]
        public void BeginInvoke_RunsTheDelegatesInOrderOnTheOneNamedThreadPastAFailingOneUntilDisposed()
        {
            var invoker = new InvokeOnThread("tests");
            var calls = new List<string>();
            var done = new ManualResetEvent(false);
            bool requiredThere = true;
            invoker.BeginInvoke(new Action<string>(s => calls.Add(s + Thread.CurrentThread.Name)), "a:");
            // This delegate throws, and the "b:" entry in calls after it shows that the queue kept
            // going.
            invoker.BeginInvoke(new Action(() => throw new InvalidOperationException("fails")));
            invoker.BeginInvoke(new Action(() => requiredThere = invoker.InvokeRequired));
            invoker.BeginInvoke(new Action<string>(s => calls.Add(s + Thread.CurrentThread.Name)), "b:");
            invoker.BeginInvoke(new Action(() => done.Set()));

            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { "a:InvokeOnThread-tests", "b:InvokeOnThread-tests" }, calls);
            Assert.False(requiredThere);
            Assert.True(invoker.InvokeRequired);
            Assert.Same(InvokeOnThread.GetNamedCommonThread("tests-common"), InvokeOnThread.GetNamedCommonThread("tests-common"));

            invoker.Dispose();
            bool ranAfterDispose = false;
            // After Dispose, BeginInvoke may throw ArgumentNullException instead of queueing;
            // either way the flag must still be false after the pause.
            try
            {
                Thread.Sleep(50);
                invoker.BeginInvoke(new Action(() => ranAfterDispose = true));
            }
            catch (ArgumentNullException)
            {
                // the thread has ended and dropped its queue
            }
            Thread.Sleep(100);
            Assert.False(ranAfterDispose);
        }
    }
}
