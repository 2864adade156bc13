/*
 * Exercises StreamOnByteArray both through the byte-stream interfaces and as a System.IO.Stream.
 * One test takes a pooled instance and writes through IByteOutputStream. It then switches the
 * instance to read mode over the written bytes, reads them back through IByteInputStream and
 * returns the instance to the pool. The other test checks that each mode rejects the other's
 * calls, and how Seek clamps to the written length.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StreamOnByteArrayTests
    {
        [Fact]
        public void PooledStream_WritesBytesThatAreReadBackAfterOpenRead()
        {
            StreamOnByteArray stream = StreamOnByteArray.Alloc();
            stream.OpenWrite(2);
            IByteOutputStream output = stream;
            output.WriteByte(1);
            // WriteBytes takes count, offset and array. Three bytes from index 1 of {9,2,3,4} give
            // 2,3,4, and the 9 is skipped.
            output.WriteBytes(3, 1, new byte[] { 9, 2, 3, 4 });
            output.WriteFinalByte(5);
            Assert.Equal(5, stream.Length);
            byte[] written = stream.WrittenBytes;
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, written);

            stream.OpenRead(written);
            IByteInputStream input = stream;
            byte[] read = new byte[5];
            Assert.Equal(1, input.ReadByte());
            // This asks for 10 bytes into read, starting at index 1. Only 4 remain, so it returns
            // 4 and fills read[1..4], leaving read[0] at 0.
            Assert.Equal(4, input.ReadBytesAvailable(10, 1, read));
            Assert.True(input.EndOfStream);
            Assert.Equal(-1, input.ReadByte());
            Assert.Equal(new byte[] { 0, 2, 3, 4, 5 }, read);
            StreamOnByteArray.Free(ref stream);
        }

        [Fact]
        public void ModesAndSeek_ReadingAWriteStreamOrWritingABorrowedBufferFailsAndSeekEndIsTheWrittenEnd()
        {
            var stream = new StreamOnByteArray(4);
            Assert.Throws<IOException>(() => stream.ReadByte());
            stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            // Seeking from End is relative to the written length 3, so the position becomes 2 and
            // the 7 replaces the 3.
            stream.Seek(-1, SeekOrigin.End);
            stream.WriteByte(7);
            Assert.Equal(new byte[] { 1, 2, 7 }, stream.WrittenBytes);
            stream.Seek(0, SeekOrigin.Begin);
            // Overwriting at position 0 leaves the length at 3, which is also where Seek from End
            // lands.
            stream.Write(new byte[] { 9 }, 0, 1);
            Assert.Equal(3, stream.Length);
            Assert.Equal(3, stream.Seek(0, SeekOrigin.End));
            Assert.Equal(new byte[] { 9, 2, 7 }, stream.WrittenBytes);

            stream.OpenRead(new byte[] { 1, 2 });
            // Over a caller's array there are no written bytes, so WrittenBytes is null and writes
            // throw IOException.
            Assert.Null(stream.WrittenBytes);
            Assert.Throws<IOException>(() => stream.WriteByte(1));
            // Seek clamps to the range 0 to 2, the length of the read buffer. Seeking 5 from Begin
            // lands on 2, and then -5 from Current lands on 0.
            Assert.Equal(2, stream.Seek(5, SeekOrigin.Begin));
            Assert.Equal(0, stream.Seek(-5, SeekOrigin.Current));
            stream.Close();
        }
    }
}
