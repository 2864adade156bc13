namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
  using System.IO;

  using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;
  //-------------------------------------------------------------------------
  public sealed class StreamToByteInputStreamConverter: IByteInputStream, IIOControl {
    private Stream inputStream;
    private bool   endOfStream;
    private string fileName;
    public StreamToByteInputStreamConverter(Stream input) {
      inputStream = input;
      fileName = null;
      // The file name comes from a windowed stream or a FileStream. For any other stream it stays
      // null.
      WindowedReadOnlyStream wroStream = inputStream as WindowedReadOnlyStream;
      if (wroStream != null) {
        fileName = wroStream.FileName;
      } else {
        FileStream fileStream = inputStream as FileStream;
        if (fileStream != null) {
          fileName = fileStream.Name;
        }
      }
    }
    ///////////////////////////////////////////////////////////////////////////
    // implement IByteInputStream
    //
    #region IByteInputStream
    public bool EndOfStream {
      get {
        return endOfStream;
      }
    }
    #endregion
    public string FileName {
      get {
        return fileName;
      }
    }
    public int ReadBytesExact(int count, int offset, byte[] buffer) {
      // try to read the exact number of bytes from the stream
      // it may not be possible without a certain amount of attempts.
      int done = 0;
      // Stream.Read may return fewer bytes than asked, so this loops until count is filled or a
      // read returns nothing. A short result therefore means end of stream.
      int read;
      do {
        read = inputStream.Read(buffer, done+offset, count-done);
        if (read <= 0) break;
        done += read;
      } while (done < count);
      // remember if we are at the end of the stream
      endOfStream = (read <=0);
      return done;
    }
    int IByteInputStream.ReadByte() {
      int result = inputStream.ReadByte();
      endOfStream = (result < 0);
      return result;
    }
    public int ReadBytesAvailable(int count, int offset, byte[] buffer) {
      // try to read the exact number of bytes from the stream, but no more
      // we may read fewer when the rest of the stream is shorter.
      int done = 0;
      // Needs Length and Position on the wrapped stream. Example: length 100, position 90 and
      // count 32 read at most 10 bytes.
      int endRead = (int) (inputStream.Length - inputStream.Position);
      if (endRead > 0) {
        // if we only have to read what is still in the stream...
        if (endRead > count) {
          done = inputStream.Read(buffer, offset, count);
        } else {
          done = inputStream.Read(buffer, offset, endRead);
        }
      } else if (!endOfStream) {
        done = inputStream.Read(buffer, offset, count);// may fail and return 0
      }
      endOfStream = done <= 0;
      return done >= 0 ? done : 0;
    }
    //---------------------------------------------------------------
    // other  stream like methods
    public void Close() {
      inputStream.Close();
    }
    public void Flush() {
      inputStream.Flush();
    }
  }
}
