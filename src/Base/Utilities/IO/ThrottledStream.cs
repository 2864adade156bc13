using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Public.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
  using Stream = System.IO.Stream;
  /// <summary>
  /// Throttle support for any network streams.
  /// </summary>
  public class ThrottledStream : Stream
  {
    /// <summary>
    /// Constant for thousand.
    /// </summary>
    private const int ThousandMilliSeconds = 1000;

    /// <summary>
    /// The base stream
    /// </summary>
    private Stream baseStream;

    /// <summary>
    /// Indicates whether throttling enabled or not.
    /// </summary>
    private bool throttlingEnabled;

    /// <summary>
    /// Rate of the stream.
    /// </summary>
    private long throttlingRateInBps;

    /// <summary>
    /// Number of bytes sent
    /// </summary>
    private long bytesCount;

    /// <summary>
    /// Stream start time.
    /// </summary>
    private long start;

    /// <summary>
    /// Current Rate.
    /// </summary>
    private long currentRateInBps;

    /// <summary>
    /// Maximum Throttle delay
    /// </summary>
    private int maxThrottleDelay = 10000;

    /// <summary>
    /// Initializes a new instance of the <see cref="ThrottledStream"/> class.
    /// </summary>
    /// <param name="theBaseStream">The the base stream.</param>
    public ThrottledStream(Stream theBaseStream)
    {
      if (null == theBaseStream)
      {
        throw new ArgumentNullException("Base stream should not be null.");
      }

      baseStream = theBaseStream;
      // Time is measured in Environment.TickCount milliseconds from here.
      start = Environment.TickCount;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ThrottledStream"/> class.
    /// </summary>
    /// <param name="theBaseStream">The base stream.</param>
    /// <param name="theThrottlingRateInKbps">The throttling rate in kbps.</param>
    public ThrottledStream(Stream theBaseStream, long theThrottlingRateInKbps)
    {
      if (null == theBaseStream)
      {
        throw new ArgumentNullException("Base stream should not be null.");
      }

      // This constructor keeps the rate above zero, which the delay division in ThrottleActually
      // relies on.
      if (0 >= theThrottlingRateInKbps)
      {
        throw new ArgumentOutOfRangeException("theThrottlingRateInKbps", theThrottlingRateInKbps,
                                              "The throttling rate should be greater than 0.");
      }

      throttlingEnabled = true;
      baseStream = theBaseStream;
      // Kilobits per second with 1024 bits per kilobit, as bytes per second: 1024 / 8 is 128, so
      // 64 kbps gives 8192.
      throttlingRateInBps = theThrottlingRateInKbps * (1024 / 8);
      start = Environment.TickCount;
    }

    /// <summary>
    /// Closes the current stream and releases any resources (such as sockets and file handles) associated with the current stream.
    /// </summary>
    /// <remarks></remarks>
    public override void Close()
    {
      baseStream.Close();
    }

    /// <summary>
    /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device.
    /// </summary>
    /// <remarks></remarks>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support both writing and reading, or is closed.</exception>
    public override void Flush()
    {
      baseStream.Flush();
    }

    /// <summary>
    /// When overridden in a derived class, sets the length of the current stream.
    /// </summary>
    /// <param name="value">The desired length of the current stream in bytes.</param>
    /// <remarks></remarks>
    /// <exception cref="T:System.NotSupportedException">The stream does not support both writing and seeking, such as if the stream is constructed from a pipe or console output. </exception>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override void SetLength(long value)
    {
      baseStream.SetLength(value);
    }

    /// <summary>
    /// When overridden in a derived class, sets the position within the current stream.
    /// </summary>
    /// <param name="offset">A byte offset relative to the <paramref name="origin"/> parameter.</param>
    /// <param name="origin">A value of type <see cref="T:System.IO.SeekOrigin"/> indicating the reference point used to obtain the new position.</param>
    /// <returns>
    /// The new position within the current stream.
    /// </returns>
    /// <remarks></remarks>
    /// <exception cref="T:System.NotSupportedException">The stream does not support seeking, such as if the stream is constructed from a pipe or console output. </exception>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override long Seek(long offset, SeekOrigin origin)
    {
      return baseStream.Seek(offset, origin);
    }

    /// <summary>
    /// Reads a byte from the stream and advances the position within the stream by one byte, or returns -1 if at the end of the stream.
    /// </summary>
    /// <returns>
    /// The unsigned byte cast to an Int32, or -1 if at the end of the stream.
    /// </returns>
    /// <remarks>
    /// 	<permission class="System.Security.Permissions.EnvironmentPermission" version="1">Associated enumeration: <see cref="F:System.Security.Permissions.EnvironmentPermissionAccess.Read"/> for reading the environment variable.</permission>
    /// </remarks>
    /// <exception cref="T:System.NotSupportedException">The stream does not support reading.</exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed.</exception>
    public override int ReadByte()
    {
      // Bytes are counted whenever throttling is enabled or the Throttle log event is on. With
      // only logging on, the rate is measured and logged but nothing sleeps.
      if (throttlingEnabled || LogEvent.Throttle.isOn)
      {
        // One byte is counted before the read, even if the read then returns -1.
        ThrottleActually(1);
      }

      return baseStream.ReadByte();
    }

    /// <summary>
    /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
    /// </summary>
    /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between <paramref name="offset"/> and (<paramref name="offset"/> + <paramref name="count"/> - 1) replaced by the bytes read from the current source.</param>
    /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin storing the data read from the current stream.</param>
    /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
    /// <returns>
    /// The total number of bytes read into the buffer. This can be less than the number of bytes requested if that many bytes are not currently available, or zero (0) if the end of the stream has been reached.
    /// </returns>
    /// <remarks>
    /// 	<permission class="System.Security.Permissions.EnvironmentPermission" version="1">Associated enumeration: <see cref="F:System.Security.Permissions.EnvironmentPermissionAccess.Read"/> for reading the environment variable.</permission>
    /// </remarks>
    /// <exception cref="T:System.ArgumentException">The sum of <paramref name="offset"/> and <paramref name="count"/> is larger than the buffer length. </exception>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="buffer"/> is null. </exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="offset"/> or <paramref name="count"/> is negative. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support reading. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override int Read(byte[] buffer, int offset, int count)
    {
      // The read happens first so only bytes actually received are counted; a zero read adds
      // nothing.
      int bytesRead = baseStream.Read(buffer, offset, count);

      if (throttlingEnabled || LogEvent.Throttle.isOn)
      {
        ThrottleActually(bytesRead);
      }

      return bytesRead;
    }

    /// <summary>
    /// Writes a byte to the current position in the stream and advances the position within the stream by one byte.
    /// </summary>
    /// <param name="value">The byte to write to the stream.</param>
    /// <remarks>
    /// 	<permission class="System.Security.Permissions.EnvironmentPermission" version="1">Associated enumeration: <see cref="F:System.Security.Permissions.EnvironmentPermissionAccess.Read"/> for reading the environment variable.</permission>
    /// </remarks>
    /// <exception cref="T:System.IO.IOException">An I/O error occurred, such as the specified file cannot be found. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support writing, or the stream is already closed. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override void WriteByte(byte value)
    {
      if (throttlingEnabled || LogEvent.Throttle.isOn)
      {
        ThrottleActually(1);
      }

      baseStream.WriteByte(value);
    }

    /// <summary>
    /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
    /// </summary>
    /// <param name="buffer">An array of bytes. This method copies <paramref name="count"/> bytes from <paramref name="buffer"/> to the current stream.</param>
    /// <param name="offset">The zero-based byte offset in <paramref name="buffer"/> at which to begin copying bytes to the current stream.</param>
    /// <param name="count">The number of bytes to be written to the current stream.</param>
    /// <remarks>
    /// 	<permission class="System.Security.Permissions.EnvironmentPermission" version="1">Associated enumeration: <see cref="F:System.Security.Permissions.EnvironmentPermissionAccess.Read"/> for reading the environment variable.</permission>
    /// </remarks>
    /// <exception cref="T:System.ArgumentException">The sum of <paramref name="offset"/> and <paramref name="count"/> is greater than the buffer length. </exception>
    /// <exception cref="T:System.ArgumentNullException"><paramref name="buffer"/> is null. </exception>
    /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="offset"/> or <paramref name="count"/> is negative. </exception>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support writing. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    public override void Write(byte[] buffer, int offset, int count)
    {
      if (throttlingEnabled || LogEvent.Throttle.isOn)
      {
        // The requested count is charged before the write reaches the wrapped stream.
        ThrottleActually(count);
      }

      baseStream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Throttles the specified the throttle rate in kbps.
    /// </summary>
    /// <param name="theThrottleRateInKbps">The throttle rate in kbps.</param>
    public virtual void Throttle(int theThrottleRateInKbps)
    {
      // The rate is replaced and the window restarts now, so earlier traffic does not cause an
      // immediate delay.
      if (LogEvent.Throttle.IsOn)
        Log.LogInfo(LogEvent.Throttle, "The system is in acquisition mode. Network usage will be restricted to " + 
                                       theThrottleRateInKbps + " kbps.");

      throttlingRateInBps = theThrottleRateInKbps * (1024 / 8);
      bytesCount = 0;
      currentRateInBps = 0;
      throttlingEnabled = true;
      start = Environment.TickCount;
    }

    /// <summary>
    /// Unthrottles this instance.
    /// </summary>
    public void Unthrottle()
    {
      if (LogEvent.Throttle.IsOn)
      {
        Log.LogInfo(LogEvent.Throttle, "The system is no longer in acquisition mode.");
      }

      // Counters and window are cleared. If the log event stays on, measuring continues but no
      // sleep follows.
      throttlingEnabled = false;
      bytesCount = 0;
      start = 0;
      currentRateInBps = 0;
      throttlingRateInBps = 0;
    }

    /// <summary>
    /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
    /// </returns>
    /// <remarks>
    /// 	<permission class="System.Security.Permissions.EnvironmentPermission" version="1">Associated enumeration: <see cref="F:System.Security.Permissions.EnvironmentPermissionAccess.Read"/> for reading the environment variable.</permission>
    /// </remarks>
    public override string ToString()
    {
      return baseStream.ToString();
    }

    #region Public Properties

    /// <summary>
    /// Gets or sets the max delay.
    /// </summary>
    /// <value>The max delay.</value>
    public int MaxThrottleDelay
    {
      get
      {
        return maxThrottleDelay;
      }

      set
      {
        maxThrottleDelay = value;
        if (LogEvent.Throttle.isOn)
          Log.LogInfo(LogEvent.Throttle, "MaxThrottle delay set as " + maxThrottleDelay + " ms");
      }
    }
    /// <summary>
    /// Gets the current rate in kilobits per second.
    /// </summary>
    /// <value>The current rate in kilobits per second.</value>
    public long CurrentRateInKbps
    {
      get
      {
        // Bytes per second back to kilobits, e.g. 8192 B/s gives 64.
        return ((currentRateInBps * 8) / 1024);
      }
    }

    /// <summary>
    /// Gets a value that determines whether the current stream can time out.
    /// </summary>
    /// <value></value>
    /// <returns>A value that determines whether the current stream can time out.</returns>
    /// <remarks></remarks>
    public override bool CanTimeout
    {
      get { return baseStream.CanTimeout; }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports reading; otherwise, false.</returns>
    /// <remarks></remarks>
    public override bool CanRead
    {
      get { return baseStream.CanRead; }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports seeking; otherwise, false.</returns>
    /// <remarks></remarks>
    public override bool CanSeek
    {
      get { return baseStream.CanSeek; }
    }

    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports writing; otherwise, false.</returns>
    /// <remarks></remarks>
    public override bool CanWrite
    {
      get { return baseStream.CanWrite; }
    }

    /// <summary>
    /// When overridden in a derived class, gets the length in bytes of the stream.
    /// </summary>
    /// <value></value>
    /// <returns>A long value representing the length of the stream in bytes.</returns>
    /// <exception cref="T:System.NotSupportedException">A class derived from Stream does not support seeking. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    /// <remarks></remarks>
    public override long Length
    {
      get { return baseStream.Length; }
    }

    /// <summary>
    /// When overridden in a derived class, gets or sets the position within the current stream.
    /// </summary>
    /// <value></value>
    /// <returns>The current position within the stream.</returns>
    /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
    /// <exception cref="T:System.NotSupportedException">The stream does not support seeking. </exception>
    /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
    /// <remarks></remarks>
    public override long Position
    {
      get { return baseStream.Position; }
      set { baseStream.Position = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines how long the stream will attempt to read before timing out.
    /// </summary>
    /// <value></value>
    /// <returns>A value that determines how long the stream will attempt to read before timing out.</returns>
    /// <exception cref="T:System.InvalidOperationException">The request does not support timing out. </exception>
    /// <remarks></remarks>
    public override int ReadTimeout
    {
      get { return baseStream.ReadTimeout; }
      set { baseStream.ReadTimeout = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines how long the stream will attempt to write before timing out.
    /// </summary>
    /// <value></value>
    /// <returns>A value that determines how long the stream will attempt to write before timing out.</returns>
    /// <exception cref="T:System.InvalidOperationException">The request does not support timing out. </exception>
    /// <remarks></remarks>
    public override int WriteTimeout
    {
      get { return baseStream.WriteTimeout; }
      set { baseStream.WriteTimeout = value; }
    }

    /// <summary>
    /// Gets the underlying stream.
    /// </summary>
    /// <value>The underlying stream.</value>
    public Stream UnderlyingStream
    {
      get { return baseStream; }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Throttles the actually.
    /// </summary>
    /// <param name="theBufferSizeInBits">The buffer size in bits.</param>
    private void ThrottleActually(int theBufferSizeInBits)
    {
      // Callers pass byte counts here: bytes read, or bytes requested for writing.
      bytesCount += theBufferSizeInBits;
      long span = (Environment.TickCount - start);

      // A zero span would divide by zero. The bytes still accumulate for the next call.
      if (0 < span)
      {
        // Average over the current window, e.g. 20000 bytes in 500 ms give 40000 B/s.
        currentRateInBps = bytesCount * ThousandMilliSeconds / span;
        if (LogEvent.Throttle.isOn && (span > ThousandMilliSeconds))
          Log.LogInfo(LogEvent.Throttle, "Throttling is " + (throttlingEnabled ? "Enabled" : "Disabled") + ", Current transfer rate (Bps) is " +
                                              currentRateInBps + ", Throttle rate (Bps) = " + throttlingRateInBps);

        if (throttlingEnabled)
        {
          if (currentRateInBps > throttlingRateInBps)
          {
            // The time these bytes should have taken at the cap. Example: 20000 bytes at 8192 B/s
            // take 2441 ms; with 500 ms already spent, the delay is 1941 ms.
            long theonetimetodelay = ((bytesCount * ThousandMilliSeconds) / throttlingRateInBps);
            int delay = (int) (theonetimetodelay - span);
            
            if (0 < delay)
            {
              if (LogEvent.Throttle.isOn)
                Log.LogInfo(LogEvent.Throttle, "Throttle threshold has reached. Calculated delay time is " + delay +
                                                    " ms, maximum delay time allowed is " + maxThrottleDelay + " ms., Current transfer rate (Bps) is " +
                                                    currentRateInBps + ", Throttle rate (Bps) = " + throttlingRateInBps);

              // Capped so one large chunk cannot block the caller longer than maxThrottleDelay.
              if (delay > maxThrottleDelay)
              {
                delay = maxThrottleDelay;
              }

              try
              {
                Thread.Sleep((delay));
              }
              catch (ThreadAbortException)
              {
                // The runtime raises ThreadAbortException again at the end of this catch, so an
                // abort still goes ahead.
                ;
              }

              // recalculate rate... don't want to erroneously throttle because of the time spent while
              // doing the actual data transfer.
              int currentTimeAfterSleep = Environment.TickCount;
              if (currentTimeAfterSleep > start)
              {
                // Rate including the time slept. When no tick has passed, the count is treated as
                // if one millisecond had elapsed.
                currentRateInBps = (bytesCount * ThousandMilliSeconds) / (currentTimeAfterSleep - start);
              }
              else if (currentTimeAfterSleep == start)
              {
                currentRateInBps = (bytesCount * ThousandMilliSeconds);
              }
              // The window restarts only after more than a second. Shorter windows keep adding
              // bytes, so the delay covers the whole window.
              Reset();
            }
          }
        }
        else
        {
          // With only logging active, the window still restarts every second so the logged rate
          // stays recent.
          if (span > ThousandMilliSeconds)
          {
            Reset();
          }
        }
      }
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    private void Reset()
    {
      long span = (Environment.TickCount - start);

      // One second window: bytes are counted from start until it is exceeded.
      if (span > ThousandMilliSeconds) //Was Time window (1second) exceeded?
      {
        bytesCount = 0;
        start = Environment.TickCount;
      }
    }
    #endregion

    #region IDisposable Members

    public void Dispose()
    {
      // This hides Stream.Dispose. Through a Stream reference the base Dispose runs instead and
      // calls the overridden Close, so the wrapped stream is closed either way.
      baseStream.Dispose();
    }

    #endregion
  }
}
