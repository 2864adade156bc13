/*
 * Checks that StreamToByteOutputStreamConverter forwards byte-output calls to a file stream.
 * WriteFinalBytes must flush and close that stream, because the file is read back with no other
 * close.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StreamToByteOutputStreamConverterTests
    {
        [Fact]
        public void Converter_WritesByteOutputToTheStreamAndClosesItWithTheFinalBytes()
        {
            using (var dir = new TempFolder())
            {
                IByteOutputStream output = new StreamToByteOutputStreamConverter(new FileStream(dir.File("out.bin"), FileMode.Create));
                output.WriteByte(1);
                // Two bytes are taken from index 1, giving 2,3; the leading 0 is skipped.
                output.WriteBytes(2, 1, new byte[] { 0, 2, 3 });
                // A zero count with a null array writes nothing and does not throw.
                output.WriteBytes(0, 0, null);
                output.WriteFinalBytes(1, 0, new byte[] { 4 });

                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(dir.File("out.bin")));
            }
        }
    }
}
