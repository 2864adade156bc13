// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.IO:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.IO
{
    /// <summary>A source of bytes read in order.</summary>
    public partial interface IByteInputStream
    {
        /// <summary>True once a read has found no more bytes.</summary>
        bool EndOfStream { get; }

        /// <summary>Reads one byte; -1 at the end.</summary>
        int ReadByte();

        /// <summary>Reads up to <paramref name="count"/> bytes into <paramref name="buffer"/> at <paramref name="offset"/>; returns the number read.</summary>
        int ReadBytesAvailable(int count, int offset, byte[] buffer);

        /// <summary>Reads <paramref name="count"/> bytes unless the end comes first; returns the number read.</summary>
        int ReadBytesExact(int count, int offset, byte[] buffer);
    }

    /// <summary>A sink of bytes written in order.</summary>
    public partial interface IByteOutputStream
    {
        void WriteByte(byte b);

        void WriteBytes(int count, int offset, byte[] buffer);

        /// <summary>Writes the last byte; the stream is finished afterwards.</summary>
        void WriteFinalByte(byte b);

        /// <summary>Writes the last bytes; the stream is finished afterwards.</summary>
        void WriteFinalBytes(int count, int offset, byte[] buffer);
    }

    public partial interface IIOControl
    {
        void Close();

        void Flush();
    }

    /// <summary>A byte source that can read into native memory.</summary>
    public partial interface INativeInputStream
    {
    }

    /// <summary>A byte source with a length and a settable read position.</summary>
    public partial interface IRandomAccessByteInputStream : IByteInputStream
    {
        long Length { get; }

        long Offset { set; }
    }

}
