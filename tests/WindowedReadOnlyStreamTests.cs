/*
 * Checks that WindowedReadOnlyStream reads only the bytes of its window of the file and then
 * reports the end, and that StreamToByteInputStreamConverter reads the whole window when the
 * window starts inside the file.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class WindowedReadOnlyStreamTests
    {
        [Fact]
        public void Read_GivesExactlyTheBytesOfTheWindowEvenForALargerBuffer()
        {
            using (var dir = new TempFolder())
            {
                // Each byte equals its offset, so a byte that was read shows where in the file it
                // came from.
                byte[] content = new byte[200];
                for (int i = 0; i < content.Length; i++)
                {
                    content[i] = (byte)i;
                }
                File.WriteAllBytes(dir.File("data.bin"), content);
                using (var file = new FileStream(dir.File("data.bin"), FileMode.Open, FileAccess.Read))
                {
                    // The window starts at offset 50 and is 100 bytes long, so it covers bytes 50
                    // to 149.
                    var window = new WindowedReadOnlyStream(file, 50, 100);
                    Assert.Equal(dir.File("data.bin"), window.FileName);
                    Assert.Equal(100, window.Length);
                    // The first byte read is at the window's start, not at the file's start.
                    Assert.Equal(50, window.ReadByte());

                    byte[] buffer = new byte[4096];
                    // After one byte, 99 are left; the 4096-byte request would run past byte 149
                    // into the rest of the file if the window did not cap it.
                    Assert.Equal(99, window.Read(buffer, 0, buffer.Length));
                    Assert.Equal(51, buffer[0]);
                    Assert.Equal(149, buffer[98]);
                    // At the end of the window, Read returns 0 and ReadByte returns -1.
                    Assert.Equal(0, window.Read(buffer, 0, buffer.Length));
                    Assert.Equal(-1, window.ReadByte());
                }
            }
        }

        [Fact]
        public void Converter_ReadsEveryByteAvailableInAWindowThatStartsInsideTheFile()
        {
            using (var dir = new TempFolder())
            {
                File.WriteAllBytes(dir.File("data.bin"), new byte[200]);
                using (var file = new FileStream(dir.File("data.bin"), FileMode.Open, FileAccess.Read))
                {
                    var converter = new StreamToByteInputStreamConverter(new WindowedReadOnlyStream(file, 50, 100));
                    // Asked for 4096 bytes, the converter returns 100, the window's length, and
                    // not the 150 bytes of the file that follow offset 50.
                    Assert.Equal(100, converter.ReadBytesAvailable(4096, 0, new byte[4096]));
                }
            }
        }
    }
}
