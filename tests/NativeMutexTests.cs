/*
 * Checks NativeMutex under one Global\ name. The first constructor reports it created the mutex
 * and holds it, and the second opens the same mutex. A thread waiting through the second instance
 * is released only after the owner calls ReleaseMutex.
 */
using System;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class NativeMutexTests
    {
        [Fact]
        public void NativeMutex_SecondOpenerSeesItExistsAndWaitsForTheOwner()
        {
            string name = @"Global\NativeMutexTests-" + Guid.NewGuid().ToString("N");
            // A name with a fresh GUID must not exist yet.
            Assert.False(NativeMutex.MutexAlreadyExists(name));

            using (var owner = new NativeMutex(true, name, out bool ownerCreated))
            using (var other = new NativeMutex(false, name, out bool otherCreated))
            {
                Assert.True(ownerCreated);
                Assert.False(otherCreated);
                Assert.True(NativeMutex.MutexAlreadyExists(name));

                bool acquired = false, releasedByOther = false;
                var thread = new Thread(() =>
                {
                    acquired = other.WaitOne();
                    // The thread releases through its own instance, because a mutex is owned by
                    // the thread that acquired it.
                    releasedByOther = other.ReleaseMutex();
                }) { IsBackground = true };
                thread.Start();
                Assert.False(thread.Join(200));   // blocked while the owner holds it
                Assert.True(owner.ReleaseMutex());
                Assert.True(thread.Join(5000));
                Assert.True(acquired);
                Assert.True(releasedByOther);
                Assert.False(owner.ReleaseMutex()); // released already
            }
        }
    }
}
