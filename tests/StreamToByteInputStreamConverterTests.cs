/*
 * Checks that StreamToByteInputStreamConverter reads a wrapped seven-byte stream through the
 * byte-input interface, mixing single, exact and available reads until the end is reached.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StreamToByteInputStreamConverterTests
    {
        [Fact]
        public void Converter_ReadsAStreamAsByteInputUntilItsEnd()
        {
            var converter = new StreamToByteInputStreamConverter(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7 }));
            IByteInputStream input = converter;
            byte[] buffer = new byte[8];
            Assert.Equal(1, input.ReadByte());
            Assert.Equal(3, converter.ReadBytesExact(3, 0, buffer));
            Assert.False(converter.EndOfStream);
            // This asks for 8 bytes at offset 3 but gets 3, the only bytes left, which land at
            // buffer[3..5].
            Assert.Equal(3, converter.ReadBytesAvailable(8, 3, buffer));
            Assert.Equal(new byte[] { 2, 3, 4, 5, 6, 7, 0, 0 }, buffer);
            // Once the stream is drained, ReadBytesExact returns 0 instead of throwing, and
            // ReadByte returns -1.
            Assert.Equal(0, converter.ReadBytesExact(2, 0, buffer));
            Assert.True(converter.EndOfStream);
            Assert.Equal(-1, input.ReadByte());
            converter.Close();
        }
    }
}
