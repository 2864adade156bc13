/*
 * Checks that MtaThreadUtil.PerformCall invokes a method by reflection on a different thread,
 * waits for it and returns its result. An exception thrown by that method must arrive wrapped in a
 * FailException.
 */
using System;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class MtaThreadUtilTests
    {
        private sealed class Target
        {
            public int CallerThread;

            public string Slow(string text)
            {
                // The pause makes the call take a while, so getting "ABC" back shows that
                // PerformCall waited for it.
                Thread.Sleep(200);
                CallerThread = Thread.CurrentThread.ManagedThreadId;
                return text.ToUpperInvariant();
            }

            public void Fail()
            {
                throw new InvalidOperationException("no");
            }
        }

        [Fact]
        public void MtaThreadUtil_PerformCallRunsOnAPoolThreadAndWaitsForTheResult()
        {
            var target = new Target();
            Assert.Equal(Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA, MtaThreadUtil.InMTAThread());

            object result = MtaThreadUtil.PerformCall(target, typeof(Target).GetMethod("Slow"), new object[] { "abc" });

            Assert.Equal("ABC", result);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, target.CallerThread);

            var e = Assert.Throws<FailException>(() => MtaThreadUtil.PerformCall(target, typeof(Target).GetMethod("Fail"), null));
            // The original exception sits two levels down, as the inner exception of the
            // FailException's inner exception.
            Assert.IsType<InvalidOperationException>(e.InnerException.InnerException);
        }
    }
}
