/*
 * Checks RandomAccessFileByteInputStream: setting Offset, reading single bytes and ranges up to
 * the end of the file, and rejecting an offset past the length. It also checks that a second
 * stream can open the same file, and that Delete removes the file.
 */
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class RandomAccessFileByteInputStreamTests
    {
        [Fact]
        public void FileStream_ReadsBytesFromAnOffsetClosesAtTheEndAndDeletesItsFile()
        {
            using (var dir = new TempFolder())
            {
                File.WriteAllBytes(dir.File("data.bin"), new byte[] { 10, 11, 12, 13, 14, 15 });
                var stream = new RandomAccessFileByteInputStream(new FileInfo(dir.File("data.bin")));

                Assert.Equal(6, stream.Length);
                stream.Offset = 2;
                Assert.Equal(12, stream.ReadByte());
                byte[] buffer = new byte[10];
                // The read follows ReadByte at offset 2, so it starts at offset 3. It writes from
                // buffer index 1 and returns 3 (bytes 13, 14, 15) of the 10 asked, leaving indexes
                // 0 and 4 at zero.
                Assert.Equal(3, stream.ReadBytesExact(10, 1, buffer));
                Assert.Equal(new byte[] { 0, 13, 14, 15, 0 }, buffer.Take(5));
                Assert.True(stream.EndOfStream);
                Assert.Equal(-1, stream.ReadByte());
                // Offset 7 is beyond the length of 6 and throws IOException.
                Assert.Throws<IOException>(() => stream.Offset = 7);

                // This second stream opens while the first is still open, so both can read the
                // file at once, and the new one starts at offset 0.
                var fresh = new RandomAccessFileByteInputStream(dir.File("data.bin"));
                Assert.Equal(0, fresh.Offset);
                Assert.Equal(10, fresh.ReadByte());
                Assert.Equal(1, fresh.Offset);
                Assert.False(fresh.EndOfStream);
                fresh.Close();

                stream.Delete();
                Assert.False(File.Exists(dir.File("data.bin")));
            }
        }
    }
}
