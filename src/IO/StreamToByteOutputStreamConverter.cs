/*
 * Adapts a Stream to IByteOutputStream. The two Final methods write their data and then close the
 * stream, so nothing can be written after them.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
  using System.IO;

  using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;

  //-------------------------------------------------------------------------
  public sealed class StreamToByteOutputStreamConverter: IByteOutputStream {
    internal Stream outputStream;
    public StreamToByteOutputStreamConverter(Stream output) { this.outputStream = output; }
    void IByteOutputStream.WriteByte(byte b) {
      this.outputStream.WriteByte(b);
    }
    public void WriteFinalByte(byte b) {
      this.outputStream.WriteByte(b);
      this.outputStream.Close();
    }
    public void WriteBytes(int size, int offset, byte[] buffer) {
      if (size > 0) {
        this.outputStream.Write(buffer, offset, size);
      }
    }
    public void WriteFinalBytes(int size, int offset, byte[] buffer) {
      if (size > 0) {
        this.WriteBytes(size, offset, buffer);
      }
      // The stream is closed even when size is zero or negative and nothing was written.
      this.outputStream.Close();
    }
  }
}
