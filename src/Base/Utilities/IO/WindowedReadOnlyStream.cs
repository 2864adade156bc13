/*
 * Presents a read-only view of a given number of bytes of another stream, starting at a fixed
 * offset. The constructor seeks the inner stream to the start, and Position is derived from the
 * inner stream's position, so reads through the inner stream from elsewhere shift the window.
 * Seeking, writing and flushing are refused or limited.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
  using System;
  using System.IO;

  public class WindowedReadOnlyStream: Stream {
    private Stream inputStream;
    private int    startOffset;
    private int    length;
    private int    endOffset;
    private string fileName;
    public WindowedReadOnlyStream(Stream inputStream, int startOffset, int length) {
      this.inputStream = inputStream;
      this.startOffset = startOffset;
      this.length      = length;
      this.endOffset   = startOffset+length;
      this.fileName    = null;
      {
        FileStream fileStream = inputStream as FileStream;
        if (fileStream != null) {
          this.fileName = fileStream.Name;
        }
      }
      this.inputStream.Seek(this.startOffset, SeekOrigin.Begin);
    }

    public override bool CanRead {
      get {
        return true;
      }
    }
    public string FileName {
      get {
        return fileName;
      }
    }
    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanWrite {
      get {
        return false;
      }
    }

    public override void Flush() {
      throw new NotSupportedException();
    }

    public override long Length {
      get {
        return length;
      }
    }

    public override long Position {
      get {
        return inputStream.Position - startOffset;
      }
      set {
        throw new NotSupportedException();
      }
    }

    public override int Read(byte[] buffer, int offset, int count) {
      int result = 0;
      // The request is cut to what is left of the window; for example, length 100, Position 90 and
      // count 50 read at most 10 bytes. At the end of the window nothing is read and 0 is
      // returned.
      if ((count = (int) Math.Min(count, length - this.Position)) > 0) {
        result = inputStream.Read(buffer, offset, count);
      }
      return result;
    }

    public override int ReadByte() {
      int result = -1;
      if (this.Position + 1 <= length) {
        result = inputStream.ReadByte();
      }
      return result;
    }

    public override long Seek(long offset, SeekOrigin origin) {
      // The offset is compared with the absolute window bounds whatever the origin is. Out of
      // range returns -1 and leaves the position unchanged.
      if ((offset > this.endOffset)  || (offset < this.startOffset)) {
        return -1;
      }
      return inputStream.Seek(offset, origin);
    }

    public override void SetLength(long value) {
      throw new  NotSupportedException();
    }

    public override void Write(byte[] buffer, int offset, int count) {
      throw new NotSupportedException();
    }   
  }
}
