namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
  using System;
  using System.IO;
  using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;
  using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
  using Zentevik.EvvaVex.Private.Base.Utilities.Caching;
  using Zentevik.EvvaVex.Public.Exceptions;

  /// <summary>
  /// Stream over a byte array with two exclusive modes: reading a caller's array, or writing into
  /// an array taken from the byte array cache. Instances are meant to be recycled through Alloc and
  /// Free.
  /// </summary>
  public sealed class StreamOnByteArray: Stream, IByteInputStream, IByteOutputStream {
    // a thread safe cache of (StreamOnByteArray)
    private static ObjectCacheInternal<StreamOnByteArray> streamCache = ObjectCacheInternal<StreamOnByteArray>.Cache;

    // our buffer management is based on this Cache mechanism
    private ArrayCacheLargeEnough<byte> cache = ArrayCacheLargeEnough<byte>.Cache;

    // internal data members
    private byte[] data;      // shouldn't be null while the object is actually used
    /// <summary>
    /// True only in write mode. The buffer then came from the array cache and goes back to it on
    /// Close or on reopening.
    /// </summary>
    private bool   owner;     // indicates if the data should be deallocated by dispose
    private int    fileAccess;// should reflect FileAccess (Read or Write, not both)
    private int    position;  // initial postion is always 0
    /// <summary>
    /// Logical length in write mode. It only grows, so spare capacity in data and positions moved
    /// back by Seek never count as content.
    /// </summary>
    private int    written;   // highest position written (write mode)

    #region Construction
    public static StreamOnByteArray Alloc() {
      return streamCache.Alloc();
    }
    /// <summary>
    /// Close comes before the pool takes the instance back, so an owned buffer returns to the array
    /// cache instead of staying attached to a pooled stream.
    /// </summary>
    public static void Free(ref StreamOnByteArray stream) {
      stream.Close(); // makes sure to release the buffer (if it was still open)
      streamCache.Free(ref stream);
    }
    //-------------------------------------------------------------------------
    // the instance itself
    public StreamOnByteArray() { } // default empty constructor
    public StreamOnByteArray(byte[] buffer) { OpenRead(buffer); }
    public StreamOnByteArray(int initialSize) { OpenWrite(initialSize); }

    public void OpenRead(byte[]   buffer) {
      // An owned write buffer from a previous use is given back before it is replaced.
      DisposeData();
      owner = false;
      // The caller's array is referenced, not copied, so later changes to it show up in reads.
      data = buffer;
      position = 0;
      fileAccess = (int) FileAccess.Read;
    }
    public void OpenWrite(int initialSize) {
      DisposeData();
      owner    = true;
      // data.Length is only capacity here; written holds how much of it is content.
      data     = cache.Alloc(initialSize);
      position = 0;
      written  = 0;
      fileAccess = (int) FileAccess.Write;
    }
    public override void Close() {
      base.Close();
      DisposeData();
    }
    public void Reset() {
      position = 0; // move to beginning of stream.
    }
    public byte[] WrittenBytes {
      get {
        if (CanWrite) {
          // A new array of exactly written bytes, e.g. 10 bytes written into a 64 byte buffer give
          // a 10 byte array. Read mode yields null.
          byte[] array = ByteArrayCacheExactSize.Cache.Alloc(written);
          Buffer.BlockCopy(data, 0, array, 0, written);
          return array;
        } else {
          return null;
        }
      }
    }
    private void DisposeData() {
      // check if open, i.e. data != null
      if (data == null) return;
      // check if I should deallocate the data
      if (owner) cache.Free(ref data);
      // forget what I had open
      data     = null;
      fileAccess = 0;
      position = 0;
    }
    private void Expand(int requiredSize) {
      // size is as expected...
      if (data.Length >= requiredSize) return;
      if (owner) {
        // Only cache-owned buffers can grow. Growing a read-mode buffer, e.g. by SetLength beyond
        // its size, throws FailException.
        cache.Expand(ref data, requiredSize);
      } else {
        throw new FailException("Cannot realloc a buffer that is not owned");
      }
    }
    #endregion

    #region Stream
    public override bool CanRead    { get { return (int) FileAccess.Read  == fileAccess; } }
    public override bool CanSeek    { get { return true; } }
    public override bool CanWrite   { get { return (int) FileAccess.Write == fileAccess; } }
    public override void Flush()    { }
    public override long Length    {
      get {
        // Write mode reports bytes written, read mode the whole array.
        return CanWrite ? written : data.LongLength;
      }
    }
    public override long Position {
      get { return position;  }
      // No clamping here, unlike Seek; the value is cast to int as given.
      set { position = (int) value; }
    }
    public override int Read(byte[] buffer, int offset, int count) {
      if (!CanRead) {
        throw new IOException("Cannot Read");
      }
      // The count is cut to what remains, so at the end of the array Read returns 0.
      if (position + count > data.Length) {
        count = data.Length - position;
      }
      Buffer.BlockCopy(data, position, buffer, offset, count);
      position += count;
      return count;
    }
    public override int ReadByte() {
      if (!CanRead) {
        throw new IOException("Cannot Read");
      }
      if (position < data.Length) {
        return data[position++];
      } else {
        return -1;
      }
    }
    public override long Seek(long offset, SeekOrigin origin) {
      switch (origin) {
      case SeekOrigin.Begin:   position  = ((int) offset);                 break;
      case SeekOrigin.Current: position += ((int) offset);                 break;
      // End is relative to Length, which in write mode is written, not the buffer capacity.
      case SeekOrigin.End:     position  = (int) Length + (int) offset ;    break;
      }
      // validate the results
      if (position > data.Length) { position = data.Length; }
      if (position < 0)                { position = 0; }
      return position;
    }
    /// <summary>
    /// Only ever grows capacity. Neither written nor the array shrinks.
    /// </summary>
    public override void SetLength(long value) {
      Expand((int) value);
    }
    public override void Write(byte[] buffer, int offset, int count) {
      if (!CanWrite) {
        throw new IOException("Cannot Write");
      }
      Expand(position + count);
      Buffer.BlockCopy(buffer, offset, data, position, count);
      position += count;
      // Overwriting earlier bytes after seeking back leaves written unchanged.
      if (position > written) { written = position; }
    }
    public override void WriteByte(byte value) {
      if (!CanWrite) {
        throw new IOException("Cannot Write");
      }
      Expand(position+1);
      data[position++] = value;
      if (position > written) { written = position; }
    }

    /// <summary>
    /// implement IByteInputStream
    /// avoid polymorphic requirements for few methods that are called frequently
    /// </summary>
    #region IByteInputStream
    bool IByteInputStream.EndOfStream {
      // Measured against the whole array, which matches Length only in read mode.
      get { return position >= data.Length; }
    }
    int IByteInputStream.ReadByte() {
      return ReadByte();
    }
    int IByteInputStream.ReadBytesAvailable(int count, int offset, byte[] buffer) {
      return Read(buffer, offset, count);
    }
    int IByteInputStream.ReadBytesExact(int count, int offset, byte[] buffer) {
      // on Read, the whole count is used or top of the buffer
      return Read(buffer, offset, count);
    }
    #endregion

    /// <summary>
    /// implement IByteOutputStream
    /// avoid polymorphic requirements for few methods that are called frequently
    /// </summary>
    #region IByteOutputStream
    void IByteOutputStream.WriteByte(byte b) {
      WriteByte(b);
    }
    void IByteOutputStream.WriteBytes(int count, int offset, byte[] buffer) {
      Write(buffer, offset, count);
    }
    void IByteOutputStream.WriteFinalByte(byte b) {
      WriteByte(b);
    }
    void IByteOutputStream.WriteFinalBytes(int count, int offset, byte[] buffer) {
      Write(buffer, offset, count);
    }
    #endregion



    #endregion
  }
}
