using System;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class RawFileReaderTests
    {
        // A read that starts completes through Overlapped.Unpack, which under Mono loses the request
        // (its AsyncResult is null): only the paths that complete at once can run here.
        [Fact]
        public void RawFileReader_AReadThatCannotStartCompletesAtOnceAndClosesTheFile()
        {
            using (var dir = new TempFolder())
            {
                Assert.Throws<FileNotFoundException>(() => new RawFileReader(dir.File("none.bin")));

                using (var reader = new RawFileReader(dir.File("data.bin", "0123456789")))
                {
                    object called = null;
                    IAsyncResult result = reader.BeginRead(IntPtr.Zero, 0, RawFileReader.MemoryAlignment, r => called = r.AsyncState, "state");

                    Assert.True(result.CompletedSynchronously);
                    Assert.True(result.IsCompleted);
                    Assert.True(result.AsyncWaitHandle.WaitOne(0));
                    Assert.Equal(0, reader.ActualRead(result));
                    Assert.Equal("state", called);
                    Assert.Throws<ObjectDisposedException>(() => reader.BeginRead(IntPtr.Zero, 0, 1, null, null));
                }
            }
        }
    }
}
