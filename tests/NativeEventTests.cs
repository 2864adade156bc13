/*
 * Exercises NativeEvent, a named wait handle. Two instances opened under one Global\ name see each
 * other's Set and Reset, and Close makes a later Set fail. Dispose ends a WaitOneCancellable in
 * progress. SetTimeStamp writes a stamp file under SystemConstants.tempPath that GetTimeStamp
 * reads back. The cancel test reads the private cancelHandle field by reflection, so renaming that
 * field breaks it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class NativeEventTests
    {
        [Fact]
        public void NativeEvent_NamedEventIsSharedAndReleasesWaitersWhenSet()
        {
            string name = "NativeEventTests-" + Guid.NewGuid().ToString("N");
            using (var waiter = new NativeEvent(@"Global\" + name, true, false))
            using (var setter = new NativeEvent(@"Global\" + name, true, false))
            {
                // The event is created unset, so a short wait times out.
                Assert.False(waiter.WaitOne(50));

                // WaitOneCancellable answers false when the event was set, true when the wait was cancelled
                bool cancelled = true;
                var thread = new Thread(() => cancelled = waiter.WaitOneCancellable()) { IsBackground = true };
                thread.Start();
                // The sleep lets the thread enter its wait first. Because the event is
                // manual-reset, a Set that came earlier would still be seen, so the assertions
                // hold either way.
                Thread.Sleep(100);
                Assert.True(setter.Set());
                Assert.True(thread.Join(5000));
                Assert.False(cancelled);
                // The event is still signalled after releasing the waiter, as a manual-reset event
                // stays set until reset.
                Assert.True(waiter.WaitOne(0));

                Assert.True(setter.Reset());
                Assert.False(waiter.WaitOne(50));
                // After Close, Set on that instance returns false rather than throwing.
                Assert.True(setter.Close());
                Assert.False(setter.Set());
            }
        }

        [Fact]
        public void NativeEvent_DisposeCancelsAWaitOneCancellable()
        {
            // The event is auto-reset and unset and nothing sets it, so only the dispose can end
            // the wait.
            var ev = new NativeEvent("NativeEventTests-" + Guid.NewGuid().ToString("N"), false, false);
            bool cancelled = false;
            var thread = new Thread(() => cancelled = ev.WaitOneCancellable()) { IsBackground = true };
            thread.Start();
            // dispose once the wait has made its cancel event (before that, the wait would not start at all)
            FieldInfo cancelHandle = typeof(NativeEvent).GetField("cancelHandle", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(SpinWait.SpinUntil(() => (IntPtr)cancelHandle.GetValue(ev) != IntPtr.Zero, 5000));
            ev.Dispose();
            Assert.True(thread.Join(5000));
            Assert.True(cancelled);
        }

        [Fact]
        public void NativeEvent_TimeStampIsReadBackFromTheStampFile()
        {
            string name = "NativeEventTests-" + Guid.NewGuid().ToString("N");
            // made records whether this test created the folder, so the finally block removes the
            // folder only in that case and only if it is empty.
            bool made = !Directory.Exists(SystemConstants.tempPath);   // the stamps live in the platform's temp folder
            Directory.CreateDirectory(SystemConstants.tempPath);
            using (var ev = new NativeEvent(name, false, false))
            {
                try
                {
                    // Before any stamp is written, GetTimeStamp returns false and sets
                    // DateTime.MinValue.
                    Assert.False(ev.GetTimeStamp(out DateTime none));
                    Assert.Equal(DateTime.MinValue, none);

                    // The stamp is compared in UTC and must fall within two seconds either side of
                    // the call.
                    DateTime before = DateTime.UtcNow.AddSeconds(-2);
                    ev.SetTimeStamp();
                    Assert.True(ev.GetTimeStamp(out DateTime stamp));
                    Assert.InRange(stamp, before, DateTime.UtcNow.AddSeconds(2));
                }
                finally
                {
                    // The stamp file is the event name plus .stamp in the temp folder. Deleting it
                    // keeps a later run from finding an old stamp.
                    File.Delete(Path.Combine(SystemConstants.tempPath, name) + ".stamp");
                    if (made && Directory.GetFileSystemEntries(SystemConstants.tempPath).Length == 0)
                    {
                        Directory.Delete(SystemConstants.tempPath);
                    }
                }
            }
        }
    }
}
