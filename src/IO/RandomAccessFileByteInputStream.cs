/*
 * Reads bytes from a named file, in order or from a chosen position, and opens the file through
 * FileAccessor only when a read, end check, length query or seek first needs it. OpenNow sets the
 * state the other members share: length comes from the file size, the offset starts at zero and
 * firstUse is cleared. Each read moves streamOffset forward and closes the file once the offset
 * reaches length, so a null openFile means end of stream. Close moves the offset to length and
 * suppresses the finalizer, and the finalizer calls Close in case it was never called.
 * Serialization keeps the file name but not the open handle.
 */
using System;
using System.IO;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.IO;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
    [Serializable]
    public sealed class RandomAccessFileByteInputStream :  IRandomAccessByteInputStream,
                                                            INativeInputStream
    {
        /// <summary>
        /// Holds the full path when built from a FileInfo, otherwise the string exactly as passed
        /// in; every open and Delete uses it.
        /// </summary>
        private string fileName;

        public string FileName { get { return fileName; } }

        /// <summary>
        /// Tells whether this is the first access
        /// </summary>
        private bool firstUse = true;

        /// <summary>
        /// Opened file object, not serializable and may be null
        /// </summary>
        [NonSerialized]
        private FileAccessor openFile;

        /// <summary>
        /// The current offset in the stream
        /// </summary>
        private long streamOffset = -1;

        /// <summary>
        /// The effective length of the stream as taken from the opened file itself.
        /// </summary>
        private long length = -1;

        /// <summary>
        /// A one-byte buffer reused by ReadByte, so reading a single byte allocates nothing.
        /// </summary>
        private byte[] singleByteArray;

        public RandomAccessFileByteInputStream(string theFileName)
        {

            singleByteArray = new byte[1];
            fileName = theFileName;
        }

        public RandomAccessFileByteInputStream(FileInfo file)
        {
            singleByteArray = new byte[1];
            fileName = file.FullName;
        }

        /// <summary>
        /// The handle is closed first so the file can be removed. A file at the path is deleted;
        /// otherwise a directory of that name goes through non-recursive Directory.Delete. If
        /// neither exists, nothing happens.
        /// </summary>
        public void Delete()
        {
            Close();
            FileInfo fileFoundation = new System.IO.FileInfo(fileName);
            if (File.Exists(fileFoundation.FullName) || Directory.Exists(fileFoundation.FullName))
            {
                if (File.Exists(fileFoundation.FullName))
                {
                    File.Delete(fileFoundation.FullName);
                }
                else if (Directory.Exists(fileFoundation.FullName))
                {
                    Directory.Delete(fileFoundation.FullName);
                }
            }
        }

        /// <summary>
        /// Runs only if Close was never called, because Close suppresses finalization. Exceptions
        /// are discarded because one escaping a finalizer would end the process.
        /// </summary>
        ~RandomAccessFileByteInputStream()
        {
            if (LogEvent.RANDOM_ACCESS_FILE.isOn)
            {
                Log.LogInfo(LogEvent.RANDOM_ACCESS_FILE, "finalize(): " + this);
            }
            try
            {
                Close();
            }
            catch (Exception)
            {
                // Discard exceptions thrown while closing the stream.
            }
        }

        /// <summary>
        /// Opens the file for access, ensuring it is open and positions the
        /// stream at the start of the file and update length on that count
        /// </summary>
        private void OpenNow()
        {
            openFile = new FileAccessor();
            openFile.OpenExisting(fileName);
            // With firstUse cleared, reads never reopen the file after Close. Only the Offset
            // setter, or Length while length is not positive, calls OpenNow again.
            firstUse = false;
            length = openFile.GetFileSize();
            streamOffset = 0;
        }

        public override string ToString()
        {
            return "RandomAccessFileByteInputStream(" + fileName + ")";
        }

        public long Length
        {
            get
            {
                // length starts at -1, so the first query opens the file to learn its size. For an
                // empty file length stays 0, and each query opens the file again.
                if (length <= 0)
                {
                    try
                    {
                        OpenNow();
                    }
                    catch (IOException exp)
                    {
                        throw new FailException(exp.Message, exp);
                    }
                }
                return length;
            }
        }

        public long Offset
        {
            get
            {
                // Before the first open the stored offset is -1, and callers see it as 0.
                if (streamOffset < 0)
                {
                    streamOffset = 0;
                }
                return streamOffset;
            }
            set
            {
                // Seeking exactly to Length is allowed. With length 10 and value 10, the check
                // passes, the seek happens and then the file closes, so EndOfStream becomes true.
                if (value > Length)
                {
                    string msg = "Seeking beyond length: " + value + " > " + Length;
                    Close();
                    throw new IOException(msg);
                }
                // Reopening here lets a seek restart reading after the stream closed at its end.
                // OpenNow resets the offset to 0, and the seek then replaces it.
                if (openFile == null)
                {
                    OpenNow();
                }
                if (value > int.MaxValue)
                {
                    string msg = "Seek is not working with large files in FileAccessor.cs: " + value + " > " + int.MaxValue;
                    Log.LogInfo(LogEvent.RANDOM_ACCESS_FILE, msg);
                    throw new IOException(msg);
                }
                openFile.Seek(value);
                streamOffset = value;
                if (streamOffset >= length)
                {
                    Close();
                }
            }

        }

        public void Close()
        {
            if (openFile != null)
            {
                // Setting the offset to length keeps Offset at the end of the file once the handle
                // is released.
                streamOffset = length;
                openFile.Close();
                openFile = null;
            }
            // This also runs when nothing was open, so after any Close the finalizer no longer
            // runs.
            GC.SuppressFinalize(this);
        }

        public void Flush()
        {
            // Write streams are not supported so just ignore this
        }

        public bool EndOfStream
        {
            get
            {
                if (firstUse)
                {
                    OpenNow();
                }
                // End of stream shows only as a released handle. That happens when the offset
                // reaches length or a read returns nothing.
                return (openFile == null);
            }
        }

        public int ReadByte()
        {
            if (firstUse)
            {
                OpenNow();
            }
            int nRead = -1;
            int result;
            if (openFile != null)
            {
                nRead = openFile.Read(singleByteArray, 0, 1);
                if (nRead <= 0)
                {
                    Close();
                    result = -1;
                }
                else
                {
                    result = singleByteArray[0];
                }
                streamOffset += 1;
            }
            else
            {
                result = -1;
            }
            // Closing right after the last byte lets EndOfStream turn true without an extra read.
            // With length 3, the third byte brings the offset to 3 and closes the file.
            if (streamOffset >= length)
            {
                Close();
            }
            return result;
        }

        /// <summary>
        /// Behaves the same as ReadBytesExact: it returns fewer than count bytes only near the end
        /// of the file.
        /// </summary>
        public int ReadBytesAvailable(int count, int offset, byte[] buffer)
        {

            return ReadBytesExact(count, offset, buffer);
        }

        public int ReadBytesExact(int count, int offset, byte[] buffer)
        {
            if (firstUse)
            {
                OpenNow();
            }
            if (openFile == null)
            {
                return 0;
            }
            // The request is cut to the bytes left. With length 100, offset 90 and count 20, it
            // reads 10, returns 10 and closes the file; once closed, it returns 0.
            long avail = length - streamOffset;
            if (count > avail)
            {
                count = (int)avail;
            }
            int nRead = 0;
            openFile.Read(buffer, offset, count);
            nRead = count;
            streamOffset += nRead;
            if (streamOffset >= length)
            {
                Close();
            }
            return nRead;
        }

        /// <summary>
        /// Uses the same cut and close as the array overload, but passes the unmanaged pointer and
        /// offset to FileAccessor.Read.
        /// </summary>
        public int ReadBytesExact(int count, int offset, IntPtr buffer)
        {
            if (firstUse)
            {
                OpenNow();
            }
            if (openFile == null)
            {
                return 0;
            }
            long avail = length - streamOffset;
            if (count > avail)
            {
                count = (int)avail;
            }
            int nRead = 0;
            openFile.Read(buffer, offset, count);
            nRead = count;
            streamOffset += nRead;
            if (streamOffset >= length)
            {
                Close();
            }
            return nRead;
        }
    }
}
