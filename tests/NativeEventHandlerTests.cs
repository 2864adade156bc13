/*
 * Drives one NativeEventHandler through several named events, referring to each by the integer
 * handle that CreateEvent returns. It checks that WaitAny returns the handle of a signalled event,
 * and that WaitAll, WaitOne and PulseEvent follow manual- and auto-reset rules. It also checks
 * that a closed handle is left out of later waits. Each name carries a fresh GUID so concurrent
 * runs don't open each other's events.
 */
using System;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class NativeEventHandlerTests
    {
        private static string NewName()
        {
            return "NativeEventHandlerTests-" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void NativeEventHandler_WaitAnyAndWaitAllFollowTheEventsSet()
        {
            using (var handler = new NativeEventHandler())
            {
                // Both a Local\ prefixed name and a bare one are accepted. first and second are
                // manual-reset, while auto, created with false, is the auto-reset event. All three
                // start unset.
                int first = handler.CreateEvent(@"Local\" + NewName(), true, false);
                int second = handler.CreateEvent(NewName(), true, false);
                int auto = handler.CreateEvent(NewName(), false, false);

                handler.SetEvent(second);
                // Only second is set, so WaitAny returns its handle.
                Assert.Equal(second, handler.WaitAny());

                handler.SetEvent(first);
                handler.SetEvent(auto);
                Assert.True(handler.WaitAll());
                Assert.True(handler.WaitOne(first));

                // the auto-reset event was consumed by WaitAll; a pulse frees the one thread waiting on it
                bool woken = false;
                var thread = new Thread(() => woken = handler.WaitOne(auto)) { IsBackground = true };
                thread.Start();
                // a pulse before the thread waits is lost: pulse until it has freed the thread
                Assert.True(SpinWait.SpinUntil(() => { handler.PulseEvent(auto); return thread.Join(50); }, 5000));
                Assert.True(woken);

                handler.ResetEvent(first);
                handler.ResetEvent(second);
                handler.SetEvent(auto);
                // With both manual-reset events reset, auto is the only signalled event, so
                // WaitAny returns it.
                Assert.Equal(auto, handler.WaitAny());
            }
        }

        [Fact]
        public void NativeEventHandler_WaitsSkipAClosedEvent()
        {
            using (var handler = new NativeEventHandler())
            {
                int closed = handler.CreateEvent(NewName(), true, false);
                int open = handler.CreateEvent(NewName(), true, false);
                int last = handler.CreateEvent(NewName(), true, false);
                // The closed handle stays counted among the created ones but is skipped by later
                // waits.
                handler.CloseEvent(closed);

                handler.SetEvent(last);
                // WaitAny returns last even though the closed handle comes before it.
                Assert.Equal(last, handler.WaitAny());

                handler.SetEvent(open);
                // WaitAll succeeds with only the two open events set, so the closed one is not
                // waited on.
                Assert.True(handler.WaitAll());

                // A handle beyond those created is rejected with ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() => handler.SetEvent(last + 1));
            }
        }
    }
}
