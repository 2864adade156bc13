/*
 * Checks RawFileReader's asynchronous reads into unmanaged memory. A missing file throws in the
 * constructor. A read that cannot start completes synchronously with 0 bytes, still calls the
 * callback with its state, and closes the reader. A read that does start completes later with the
 * requested bytes from its file offset, even when a GC runs meanwhile. After either kind of read
 * the reader is closed, so the next BeginRead throws ObjectDisposedException.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class RawFileReaderTests
    {
        [Fact]
        public void RawFileReader_AReadThatCannotStartCompletesAtOnceAndClosesTheFile()
        {
            using (var dir = new TempFolder())
            {
                Assert.Throws<FileNotFoundException>(() => new RawFileReader(dir.File("none.bin")));

                using (var reader = new RawFileReader(dir.File("data.bin", "0123456789")))
                {
                    object called = null;
                    // The arguments are a zero buffer pointer, file offset 0 and a length of
                    // MemoryAlignment, against a file of 10 bytes.
                    IAsyncResult result = reader.BeginRead(IntPtr.Zero, 0, RawFileReader.MemoryAlignment, r => called = r.AsyncState, "state");

                    Assert.True(result.CompletedSynchronously);
                    Assert.True(result.IsCompleted);
                    Assert.True(result.AsyncWaitHandle.WaitOne(0));
                    Assert.Equal(0, reader.ActualRead(result));
                    Assert.Equal("state", called);
                    // The failed start has already closed the reader, so BeginRead throws even
                    // inside the using block.
                    Assert.Throws<ObjectDisposedException>(() => reader.BeginRead(IntPtr.Zero, 0, 1, null, null));
                }
            }
        }

        [Fact]
        public void RawFileReader_AnAsynchronousReadCompletesWithTheBytesAtItsOffsetAlsoAfterAGC()
        {
            using (var dir = new TempFolder())
            {
                // The i / 256 term changes the i * 7 pattern every 256 bytes: offset 0 holds 0
                // while offset 256 holds (1792 + 1) mod 256 = 1. A read from the wrong offset
                // therefore shows up.
                byte[] content = Enumerable.Range(0, 100 * 1024).Select(i => (byte)(i * 7 + i / 256)).ToArray();
                File.WriteAllBytes(dir.File("data.bin"), content);
                // Unmanaged memory keeps the buffer at one address while the read fills it in the
                // background, since the GC never moves it.
                IntPtr buffer = Marshal.AllocHGlobal(8192);
                try
                {
                    using (var reader = new RawFileReader(dir.File("data.bin")))
                    {
                        object called = null;
                        // Reads 8192 bytes from file offset 4096 into the start of buffer.
                        IAsyncResult result = reader.BeginRead(buffer, 4096, 8192, r => called = r.AsyncState, "state");
                        // Collecting and running finalizers while the read is pending checks that
                        // the pending read still completes and calls back afterwards.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();

                        Assert.True(result.AsyncWaitHandle.WaitOne(10000));
                        Assert.False(result.CompletedSynchronously);
                        Assert.Equal(8192, reader.ActualRead(result));
                        Assert.Equal("state", called);
                        byte[] read = new byte[8192];
                        Marshal.Copy(buffer, read, 0, read.Length);
                        Assert.Equal(content.Skip(4096).Take(8192), read);
                        // A completed read also leaves the reader closed, so a second BeginRead
                        // throws.
                        Assert.Throws<ObjectDisposedException>(() => reader.BeginRead(buffer, 0, 1, null, null));
                    }
                }
                finally
                {
                    // Freed only after the using block has disposed the reader, so no read can
                    // still be writing into it.
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }
    }
}
