/*
 * Writes characters to a stream as big-endian UTF-16, two bytes per character with the high byte
 * first, one WriteByte call per byte. A byte order mark is written each time the stream is
 * assigned, including at construction.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
  using System.IO;
  using System.Text;

  public sealed class UnicodeWriter: TextWriter {
    internal Stream outStream;
    private static Encoding encoding = new UnicodeEncoding();
    public const char BYTE_ORDER_MARKER = '\uFEFF';
    internal Stream Stream {
      set {
        this.outStream = value;
        this.Write(BYTE_ORDER_MARKER);
      }
    }
    public UnicodeWriter(Stream stream): base() {
      this.Stream = stream;
    }
    public override Encoding Encoding {
      get { return encoding; }
    }
    public override void Write(char c) {
      this.InternalWrite(c);
    }
    public override void Write(char[] buffer, int index, int count) {
      for (int i = index + count, j = index; j < i; j++) {
        this.InternalWrite(buffer[j]);
      }
    }
    public override void Flush() {
      base.Flush();
      this.outStream.Flush();
    }
    public override void Close() {
      base.Close();
      this.outStream.Close();
    }
    internal void InternalWrite(char c) {
      // The high byte goes out first: 'A' (0x0041) writes 0x00 then 0x41, and the mark 0xFEFF
      // writes 0xFE then 0xFF.
      this.outStream.WriteByte((byte)((c >> 8) & 0xff));
      this.outStream.WriteByte((byte)(c & 0xff));
    }
  }
}
