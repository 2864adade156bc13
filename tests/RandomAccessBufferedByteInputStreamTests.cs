/*
 * Checks RandomAccessBufferedByteInputStream over a file read through
 * RandomAccessFileByteInputStream in 64-byte blocks. The reads cross block boundaries, seek
 * forward, stop at the end and seek back to earlier blocks. A file that ends exactly on a block
 * boundary is covered too.
 */
using System.IO;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class RandomAccessBufferedByteInputStreamTests
    {
        [Fact]
        public void BufferedFileStream_ReadsAndSeeksAcrossBlocksOfTheFile()
        {
            using (var dir = new TempFolder())
            {
                // The byte cast wraps i * 7 modulo 256 (i = 40 gives 280, stored as 24), so values
                // differ from their offsets and a byte read from the wrong place shows up.
                byte[] content = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(dir.File("data.bin"), content);
                var file = new RandomAccessFileByteInputStream(dir.File("data.bin"));
                // With 64-byte blocks, the 100-byte read from offset 1 covers offsets 1 to 100 and
                // so spans blocks 0 (0–63) and 1 (64–127).
                var stream = new RandomAccessBufferedByteInputStream(file, 64);

                Assert.Equal(300, stream.Length);
                Assert.Equal(content[0], stream.ReadByte());
                byte[] buffer = new byte[100];
                Assert.Equal(100, stream.ReadBytesExact(100, 0, buffer));
                Assert.Equal(content.Skip(1).Take(100), buffer);
                Assert.Equal(101, stream.Offset);

                stream.Offset = 250;
                // From offset 250 only 300 − 250 = 50 bytes remain, so ReadBytesAvailable returns
                // 50 instead of the 100 asked for.
                Assert.Equal(50, stream.ReadBytesAvailable(100, 0, buffer));
                Assert.Equal(content.Skip(250), buffer.Take(50));
                Assert.Equal(-1, stream.ReadByte());
                Assert.True(stream.EndOfStream);
                Assert.Equal(300, stream.Offset);
                // After reaching the end, the offset can still move back into earlier blocks, and
                // each byte read must match content.
                foreach (int back in new[] { 5, 200, 290 })
                {
                    stream.Offset = back;
                    Assert.Equal(content[back], stream.ReadByte());
                }
                stream.Close();
            }
        }

        [Fact]
        public void BufferedFileStream_OfWholeBlocksIsAtItsEndAfterReadingItAll()
        {
            using (var dir = new TempFolder())
            {
                // 128 bytes are exactly two 64-byte blocks, so the end falls on a block boundary.
                File.WriteAllBytes(dir.File("data.bin"), new byte[128]);
                var stream = new RandomAccessBufferedByteInputStream(new RandomAccessFileByteInputStream(dir.File("data.bin")), 64);

                // Asking for 200 bytes returns the 128 that exist, and the offset stops at 128.
                Assert.Equal(128, stream.ReadBytesAvailable(200, 0, new byte[200]));
                Assert.Equal(128, stream.Offset);
                stream.Close();
            }
        }
    }
}
