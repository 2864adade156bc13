/*
 * Checks that UnicodeWriter puts a big-endian byte order mark and then UTF-16 big-endian code
 * units on the stream, and that closing the writer also closes the stream.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UnicodeWriterTests
    {
        [Fact]
        public void Write_PutsAByteOrderMarkAndBigEndianUtf16CharactersOnTheStream()
        {
            var stream = new MemoryStream();
            var writer = new UnicodeWriter(stream);
            writer.Write("A\u20AC");
            writer.Flush();
            // FE FF, then 'A' (U+0041) and the euro sign (U+20AC), each as two bytes with the high
            // byte first.
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0x00, 0x41, 0x20, 0xAC }, stream.ToArray());
            writer.Close();
            Assert.Throws<System.ObjectDisposedException>(() => stream.WriteByte(0));
        }
    }
}
