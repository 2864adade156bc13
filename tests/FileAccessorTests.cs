/*
 * Tests FileAccessor on files in a TempFolder: one accessor writes and patches a file, and a
 * second reads it back into an array and into unmanaged memory. A large file checks 64-bit sizes
 * here and in RandomAccessFileByteInputStream, and missing files, folders and pipes check how
 * failures are reported.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class FileAccessorTests
    {
        [Fact]
        public void FileAccessor_WritesSeeksAndReadsBackToArraysAndNativeMemory()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("data.bin");
                var writer = new FileAccessor();
                Assert.True(writer.OpenWriting(file) > 0);
                // Offset 1 skips the leading 9, so the file holds 1 to 6 and the call reports 6
                // bytes written.
                Assert.Equal(6, writer.Write(new byte[] { 9, 1, 2, 3, 4, 5, 6 }, 1, 6));
                Assert.True(writer.Flush());
                // Seeking back and writing one byte overwrites in place, so the file becomes 1, 2,
                // 0x33, 4, 5, 6 and stays 6 bytes long.
                writer.Seek(2);
                Assert.Equal(2, writer.GetPosition());
                Assert.Equal(1, writer.Write(new byte[] { 0x33 }, 0, 1));
                writer.Close();

                var reader = new FileAccessor();
                Assert.True(reader.OpenExisting(file) > 0);
                Assert.Equal(6, reader.GetFileSize());
                var bytes = new byte[8];
                // The offset applies to the array, not the file, so file bytes 0 to 3 land in
                // slots 2 to 5 and the other slots stay zero.
                Assert.Equal(4, reader.Read(bytes, 2, 4));
                Assert.Equal(new byte[] { 0, 0, 1, 2, 0x33, 4, 0, 0 }, bytes);

                IntPtr memory = Marshal.AllocHGlobal(16);
                try
                {
                    reader.Seek(4);
                    Assert.Equal(2, reader.Read(memory, 1, 8));   // two bytes left before the end of the file
                    // The count of 8 is only an upper limit, and bytes are placed from offset 1 of
                    // the buffer, so file positions 4 and 5 land at offsets 1 and 2.
                    Assert.Equal(5, Marshal.ReadByte(memory, 1));
                    Assert.Equal(6, Marshal.ReadByte(memory, 2));
                }
                finally
                {
                    Marshal.FreeHGlobal(memory);
                    reader.Close();
                }
            }
        }

        [Fact]
        public void FileAccessor_GivesTheWholeSizeOfAFileOverFourGigabytes()
        {
            using (var dir = new TempFolder())
            {
                // a sparse file whose low 32 bits of size are all ones
                string file = dir.File("large.bin");
                using (FileStream stream = File.Create(file))
                {
                    stream.Seek(0x1FFFFFFFEL, SeekOrigin.Begin);
                    stream.WriteByte(1);
                }

                var reader = new FileAccessor();
                Assert.True(reader.OpenExisting(file) > 0);
                // One byte written at 0x1FFFFFFFE makes the size 0x1FFFFFFFF. A size cut to 32
                // bits would read 0xFFFFFFFF, or -1 when signed.
                Assert.Equal(0x1FFFFFFFFL, reader.GetFileSize());
                reader.Close();
                Assert.Equal(0x1FFFFFFFFL, new RandomAccessFileByteInputStream(file).Length);
            }
        }

        [Fact]
        public void FileAccessor_ReportsMissingFilesAndPipes()
        {
            using (var dir = new TempFolder())
            {
                Assert.Equal(FileAccessor.INVALID_HANDLE, new FileAccessor().OpenExisting(dir.File("none.bin")));

                var e = Assert.Throws<Exception>(() => new FileAccessor().OpenWriting(Path.Combine(dir.Path, "no", "such.bin")));
                Assert.Contains("cannot find the path", e.Message);

                // A fresh GUID in the name makes sure no pipe of that name exists, so the wait
                // fails.
                Assert.False(FileAccessor.WaitNamedPipe(@"\\.\pipe\FileAccessorTests-" + Guid.NewGuid().ToString("N"), 10));
                Assert.Equal(2, Marshal.GetLastWin32Error());   // ERROR_FILE_NOT_FOUND: the pipe does not exist
            }
        }
    }
}
