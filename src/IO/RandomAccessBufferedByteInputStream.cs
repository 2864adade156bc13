/*
 * Wraps another random-access byte stream with a fixed-size read buffer whose blocks start at
 * multiples of the buffer length, so small reads and seeks within the current block do not touch
 * the underlying stream. The logical position is bufferBeginning + readOffset. ReadThroughBuffer
 * refills through ReadFromStream when readOffset reaches the end of the buffer, advancing
 * bufferBeginning by one block except on the very first fill. The Offset setter loads a new
 * aligned block only when the target lies outside the current one. endOfStream latches once the
 * underlying stream is at its end and all buffered bytes have been consumed, and a seek back into
 * buffered data clears it.
 */
using System;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO {
    [Serializable]
    public sealed class RandomAccessBufferedByteInputStream : 
                    IRandomAccessByteInputStream
    {
	    /// <summary>
	    /// Must not be null; Length, the block fills and Close all delegate to it.
	    /// </summary>
	    internal IRandomAccessByteInputStream underlyingStream;
	    private bool endOfStream = false;

        /// <summary>
        /// Block size, fixed at construction; it is also the alignment unit used when seeking.
        /// </summary>
        private long readBufferSize;
	    /// <summary>
	    /// Index of the next byte to return within readBuffer, from 0 up to readBufferSize.
	    /// </summary>
	    private long readOffset = 0;
	    /// <summary>
	    /// Number of valid bytes from the last fill; it is smaller than readBufferSize for the
	    /// final block of the data.
	    /// </summary>
	    private long nReadFromStream;

	    /// <summary>
	    /// Allocated lazily by the first fill, so a stream that is never read holds no buffer.
	    /// </summary>
	    private byte[] readBuffer = null;
	    private long bufferBeginning = 0;
        private byte[] singleByteArray;

	    /// <summary>
	    /// True only right after the fill that allocated readBuffer; ReadThroughBuffer uses it to
	    /// keep bufferBeginning at the first block.
	    /// </summary>
	    private bool firstReadDone;

	    public RandomAccessBufferedByteInputStream(IRandomAccessByteInputStream stream, long bufferLength) {
            singleByteArray = new byte[1];
		    // A zero or negative length would make both the alignment division and the buffer
		    // allocation meaningless.
		    if (bufferLength <= 0) {
			    throw  new ArgumentException("Invalid buffer length for RandomAccessBufferedByteInputStream");
		    }
		    if (stream == null) {
			    throw  new ArgumentException("Underlying Stream can not be null for RandomAccessBufferedByteInputStream");
		    }
		    underlyingStream = stream;
		    readBufferSize = bufferLength;
	    }

	    /// <summary>
	    /// Closes the underlying stream if Close was never called; Close suppresses this finaliser.
	    /// </summary>
	    ~RandomAccessBufferedByteInputStream() {
            try
            {
                Close();
            }
            catch (Exception)
            {
                // Discard exceptions thrown while closing the stream.
            }
	    }

	    public long Length
	    {
		    get { return underlyingStream.Length; }
	    }

        #region RandomAccessBufferedByteInputStream properties and methods

	    public long Offset {
		    set {
			    // Setting the current position again is a no-op, so no refill happens.
			    if (value != (bufferBeginning + readOffset)) {
					if (Zentevik.EvvaVex.Private.Base.Utilities.IO.LogEvent.RANDOM_ACCESS_BUFFERED_STREAM.isOn)
				    {
					    Log.LogInfo(Zentevik.EvvaVex.Private.Base.Utilities.IO.LogEvent.RANDOM_ACCESS_BUFFERED_STREAM,
								    "Seeking to " + value);
				    }
				    if (value > Length) {
					    throw  new System.IO.IOException("Seeking beyond length");
				    }
				    // Example with readBufferSize 4096 and value 10000: bufferBeginning becomes
				    // (10000 / 4096) * 4096 = 8192 and readOffset becomes 1808. A target exactly
				    // at bufferBeginning + readBufferSize also triggers a reload.
				    if ((value < bufferBeginning) || (value >= (bufferBeginning + readBufferSize))) {
					    bufferBeginning = (value / readBufferSize) * readBufferSize;
					    underlyingStream.Offset = bufferBeginning;
					    nReadFromStream = ReadFromStream();				
				    }
				    readOffset = value - bufferBeginning;
						
				    // A seek landing inside the valid bytes of the buffer clears the end flag; a
				    // seek at or past nReadFromStream leaves it set.
				    if (endOfStream) {
					    if (readOffset < nReadFromStream) {
						    endOfStream = false;
					    }
				    }
			    }
            }
		    get { 
                return bufferBeginning + readOffset; 
            }
	    }
        #endregion

        #region IByteInputStream members

	    public void Close() {
		    // Only an underlying stream that implements IIOControl is closed; any other kind is
		    // left as it is.
		    if (underlyingStream is IIOControl) {
			    ((IIOControl)underlyingStream).Close();
		    }
		    GC.SuppressFinalize(this);
	    }

	    public void Flush() {
		    if (underlyingStream is IIOControl)
			    ((IIOControl)underlyingStream).Flush();
	    }

	    public bool EndOfStream
	    {
		    get{ return endOfStream; }
	    }

	    /// <summary>
	    /// Uses non-exact mode, so at most one byte is copied, and returns -1 once the end is
	    /// reached.
	    /// </summary>
	    public int ReadByte() {

		    long nRead = -1;
		    int result;
		    if (!endOfStream) {
			    nRead = ReadThroughBuffer(1, 0, singleByteArray, false);
			    if (nRead == 1) {
				    result = singleByteArray[0];
			    } else {
				    result = -1;
			    }
		    } else {
			    result = -1;
		    }
		    return result;
	    }

	    public int ReadBytesAvailable(
            int count, 
            int offset,
            byte[] buffer)
	    {

		    long nRead = -1;
		    // Only the upper bound of the target range is checked before copying.
		    if (count + offset > buffer.Length) {
			    throw  new System.IO.IOException("Buffer size is insufficient");
		    }
		    // Exact mode loops across block boundaries until count is satisfied or the end is hit,
		    // so near the end it returns fewer than count bytes.
		    nRead = ReadThroughBuffer(count, offset, buffer, true);

		    return (int)nRead;
	    }

	    /// <summary>
	    /// Behaves exactly like ReadBytesAvailable, which already loops in exact mode.
	    /// </summary>
	    public int ReadBytesExact(
            int count, 
            int offset,
            byte[] buffer)
	    {
		    return ReadBytesAvailable(count, offset, buffer);
	    }
        #endregion
        #region Object overrides
	    public override string ToString() {
		    return "RandomAccessBufferedByteInputStream: " +
			    ((underlyingStream != null) ? underlyingStream.ToString() : "null");
	    }
        #endregion
        #region Internal methods
	    private long ReadFromStream() {
		    long nRead = -1;
		    if (readBuffer == null) {
			    readBuffer = new byte[(int) readBufferSize];
			    firstReadDone = true;
		    } else {
			    firstReadDone = false;
		    }
		    // Moves readOffset back to the start of the new block; for example, readOffset 4096
		    // with a block size of 4096 becomes 0.
		    if (readOffset >= readBufferSize) {
				readOffset -= readBufferSize;
		    }
		    // Reads from the underlying stream's current position, which advances as it reads, so
		    // consecutive fills return consecutive blocks.
		    nRead = underlyingStream.ReadBytesExact((int) readBufferSize, 0, readBuffer);
		    return nRead;
	    }

	    private long ReadThroughBuffer(int count, int offset, byte[] buffer, bool bExact)
	    {
		    if (endOfStream) {
			    return 0;
		    }
		    long nAvailable;
		    long bytesAvailable = 0;
		    while (count > 0) {
				// Refills when the buffer is used up or has never been filled.
				if (readOffset == readBufferSize || readBuffer == null) {
					if (LogEvent.RANDOM_ACCESS_BUFFERED_STREAM.isOn)
						Log.LogInfo(LogEvent.RANDOM_ACCESS_BUFFERED_STREAM,
							    "Reading From Underlying stream");
					nReadFromStream = ReadFromStream();
					// The first fill is the block at bufferBeginning itself; each later sequential
					// fill is the next block, so the base moves by one block.
					if (!firstReadDone) {
					    bufferBeginning += readBufferSize;
					}
			    }
	
			    // End is reported only when the underlying stream is exhausted and every valid
			    // buffered byte has been returned.
			    if (underlyingStream.EndOfStream && (readOffset == nReadFromStream)) {
				    endOfStream = true;
				    break;
			    }
			    // Example with nReadFromStream 100, readOffset 90 and count 20: nAvailable is 10.
			    if ((readOffset + count) > nReadFromStream) {
				    nAvailable = nReadFromStream - readOffset;
			    } else {
				    nAvailable = count;
			    }

                byte[] memblock = new byte[nAvailable];
                Buffer.BlockCopy(readBuffer, (int)readOffset, memblock, 0, (int)nAvailable);
                memblock.CopyTo(buffer, offset);
                bytesAvailable = bytesAvailable + nAvailable;
			    readOffset += nAvailable;
			    count = (int) (count - nAvailable);
			    offset = (int) (offset + nAvailable);

			    // Non-exact mode returns after one chunk, even if that chunk is shorter than
			    // count.
			    if (!bExact) {
					break;
			    }
		    }
		    return bytesAvailable;
	    }
        #endregion
    } // RandomAccessBufferedByteInputStream class

}
