/*
 * Reads a file through the Win32 API with one asynchronous ReadFileEx request, wrapped in the
 * IAsyncResult pattern. BeginRead packs an Overlapped that carries the file offset, issues the
 * read and returns a RawAsyncResult. The completion routine InternalCallback records the bytes
 * read, closes the handle, frees the overlapped, runs the user callback and then signals
 * completion. Because the handle is closed after any single read, whether it succeeded or failed,
 * each instance serves one read. ReadFileEx completion routines run only when the issuing thread
 * enters an alertable wait. MemoryAlignment reports the system page size for callers that need
 * aligned buffers.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
    public sealed class RawFileReader : IDisposable
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateFile(
         string filename, uint access, uint share, IntPtr security, uint disposition, uint flags, IntPtr template);

        //Implicity used in finalizer and Dispose (which explicity SuppressFinalize) but static analyzer cant see that.
        [DllImport("kernel32.dll")]
        private static extern void CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool CancelIo(IntPtr handle);


        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern unsafe Int32 ReadFileEx(
          IntPtr hFile, IntPtr lpBuffer, Int32 nNumberOfBytesToRead,
         NativeOverlapped* lpOverlapped, IOCompletionCallback callback);

        [DllImport("kernel32.dll", EntryPoint="GetSystemInfo")]
        private static extern unsafe void GetSystemInfo(SystemInfo* systemInfo);
         /// <summary>
         /// Field order and sizes must match the Win32 SYSTEM_INFO layout, or GetSystemInfo would
         /// write dwPageSize to the wrong place.
         /// </summary>
         private unsafe struct SystemInfo
         {
             internal int      dwOemId;
             internal int      dwPageSize;
             internal IntPtr   lpMinimumApplicationAddress;
             internal IntPtr   lpMaximumApplicationAddress;
             internal IntPtr   dwActiveProcessorMask;
             internal int      dwNumberOfProcessors;
             internal int      dwProcessorType;
             internal int      dwAllocationGranularity;
             internal short    wProcessorLevel;
             internal short    wProcessorRevision;
         }

        /// <summary>
        /// Completion state is shared between the completion routine and any thread polling or
        /// waiting, so isComplete and waitHandle are guarded by locking on the instance.
        /// </summary>
        private sealed class RawAsyncResult : IAsyncResult
        {
            internal object callerState;
            internal ManualResetEvent waitHandle;
            internal bool isSync;
            internal bool isComplete;
            internal int  actualReadBytes = -1;
            internal AsyncCallback callback;
            internal unsafe NativeOverlapped* overlapped;

            public object AsyncState
            {
                get { return (callerState); }
            }

            /// <summary>
            /// The event is created lazily and starts in the current isComplete state, so a handle
            /// requested after completion is already set and no signal is lost.
            /// </summary>
            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    lock (this)
                    {
                        if (waitHandle == null)
                            waitHandle = new ManualResetEvent(isComplete);
                        return (waitHandle);
                    } // lock
                } // get
            } // AsyncWaitHandle

            public bool CompletedSynchronously
            {
                get { return (isSync); }
            }

            /// <summary>
            /// Reads the flag under the same lock that completion uses when it sets the flag.
            /// </summary>
            public bool IsCompleted
            {
                get
                {
                    bool value;
                    lock (this)
                    {
                        value = isComplete;
                    } // lock
                    return (value);
                } // get
            } // IsCompleted
        } // RawAsyncResult

        private IntPtr file;
        private RawAsyncResult pendingResult; // Mono's Overlapped.Unpack gives back no AsyncResult
        private IOCompletionCallback pendingCallback; // Mono's Overlapped.Pack does not keep the callback alive

        /// <summary>
        /// A value of -1 means the page size has not been queried yet; MemoryAlignment caches it
        /// after the first call.
        /// </summary>
        private static int memoryAlignment = -1;

        public RawFileReader(string filename)
        {
                // CreateFile returns INVALID_HANDLE_VALUE (-1) on failure, which this constructor
                // turns into FileNotFoundException for any cause.
                file = CreateFile(filename, 1u, 1u, IntPtr.Zero, 3u, 0x60000080u, IntPtr.Zero);
            if (file == new IntPtr(-1))
            {
                throw new FileNotFoundException("Unable to open file", filename);
            }
        }

        ~RawFileReader()
        {
            Dispose(true); //Dispose charge with resource release
        }

        public unsafe IAsyncResult BeginRead(IntPtr buffer, int offsetInFile, int requestBytes, AsyncCallback userCallback, object callerStateObject)
        {
            // Close sets the handle to zero, so calling BeginRead again after a read has finished
            // throws here.
            if (file == IntPtr.Zero)
            {
                throw new ObjectDisposedException("RawFileReader", "File handle closed");
            }
            RawAsyncResult result = new RawAsyncResult();
            result.callerState = callerStateObject;
            result.callback = userCallback;

            IOCompletionCallback internalCallback = new IOCompletionCallback(InternalCallback);
            // The offset goes in the low 32 bits and the high part is 0, so file offsets are
            // limited to the int range. The result is stored as the Overlapped's AsyncResult so
            // the callback can recover it.
            Overlapped overlapped = new Overlapped(offsetInFile, 0, IntPtr.Zero, result);
            NativeOverlapped* lpOverlapped = overlapped.Pack(internalCallback, null);
            result.overlapped = lpOverlapped;
            // Only one outstanding read is tracked; a second BeginRead before completion would
            // overwrite both fields.
            pendingResult = result;
            pendingCallback = internalCallback;
			int hr = ReadFileEx(file, buffer, requestBytes, lpOverlapped, internalCallback);
			// A zero return means the request was not queued and the completion routine will not
			// run, so this path does the same cleanup inline, with 0 bytes and isSync set.
			if (hr == 0)
            {
                result.actualReadBytes = 0;
                result.isSync = true;
                Close(); // for error case
                Overlapped.Free(result.overlapped);
                if (result.callback != null)
                {
                    result.callback(result);
                }
                lock (result)
                {
                    result.isComplete = true;
                    if (result.waitHandle != null)
                        result.waitHandle.Set();
                } // lock
            }

            return (result);
        }

        /// <summary>
        /// Returns -1 until completion, 0 when the request could not be queued, and otherwise the
        /// byte count from the completion routine.
        /// </summary>
        public int ActualRead(IAsyncResult asyncResult)
        {
            RawAsyncResult rawResult = (RawAsyncResult)asyncResult;
            return (rawResult.actualReadBytes);
        }

        /// <summary>
        /// The result of CancelIo is ignored.
        /// </summary>
        public void CancelIO()
        {
            bool fCancelIo = CancelIo(file);
        }

        public static int MemoryAlignment
        {
            get
            {
                if (memoryAlignment <= 0)
                {
                    unsafe
                    {
                        SystemInfo systemInfo = new SystemInfo();
                        GetSystemInfo(&systemInfo);
                        memoryAlignment = systemInfo.dwPageSize;
                    }
                } // if
                return (memoryAlignment);
            } // get
        } // MemoryAlignment

        /// <summary>
        /// Safe to call repeatedly; after the first call the handle is zero and nothing happens.
        /// </summary>
        public void Close()
        {
            if (file != IntPtr.Zero)
            {
                CloseHandle(file);
                file = IntPtr.Zero;
            } // if
        } // Close

        /// <summary>
        /// The flag is ignored; both the finaliser and Dispose only close the handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            Close();
            
        } // Dispose

        public void Dispose()
        {
            Dispose(false); //Dispose charge with resource release
            GC.SuppressFinalize(this);
        } // Dispose

        /// <summary>
        /// errorCode is not inspected. The overlapped is freed before the user callback runs, and
        /// isComplete is set only after it returns, so IsCompleted is still false inside the
        /// callback.
        /// </summary>
        private unsafe void InternalCallback(UInt32 errorCode, UInt32 actualBytes, NativeOverlapped* pOvlp)
        {
            Overlapped overlapped = Overlapped.Unpack(pOvlp);
            RawAsyncResult result = (RawAsyncResult)overlapped.AsyncResult ?? pendingResult;

            result.actualReadBytes = (int)actualBytes;
            Close(); // Always need to close the file, no matter it is called from the end of each request or called the end of sucessfull reads
            Overlapped.Free(result.overlapped);
            if (result.callback != null)
            {
                result.callback(result);
            }
            lock (result)
            {
                result.isComplete = true;
                if (result.waitHandle != null)
                    result.waitHandle.Set();
            } // lock
        } // InternalCallback
    } // RawFileReader
}
