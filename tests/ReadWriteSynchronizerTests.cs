/*
 * Checks ReadWriteSynchronizer. A writer waits until every read lock is released. Once it writes,
 * the same thread may take write and read locks again without blocking. Another thread's read
 * waits until the writer's outermost EndWrite.
 */
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ReadWriteSynchronizerTests
    {
        [Fact]
        public void Writer_WaitsForReadersThenExcludesOtherReadersButMayReadAndWriteAgainItself()
        {
            var sync = new ReadWriteSynchronizer();
            var writing = new ManualResetEvent(false);
            var finish = new ManualResetEvent(false);
            // The test thread holds two read locks, and the writer must wait for both to be
            // released.
            sync.BeginRead();
            sync.BeginRead();
            var writer = new Thread(() =>
            {
                sync.BeginWrite();
                writing.Set();
                sync.BeginWrite();
                sync.BeginRead();
                sync.EndRead();
                sync.EndWrite();
                finish.WaitOne();
                sync.EndWrite();
            });
            writer.Start();
            sync.EndRead();
            Assert.False(writer.Join(100));
            sync.EndRead();
            // The writer sets writing only after the second EndRead releases the last read lock.
            Assert.True(writing.WaitOne(2000));

            var reader = new Thread(() =>
            {
                sync.BeginRead();
                sync.EndRead();
            });
            reader.Start();
            // The writer has ended only one of its two BeginWrites, so it still holds write access
            // and this reader stays blocked.
            Assert.False(reader.Join(50));
            // Releasing finish lets the writer's last EndWrite drop write access, after which the
            // reader can enter and finish.
            finish.Set();
            Assert.True(writer.Join(2000));
            Assert.True(reader.Join(2000));
        }
    }
}
