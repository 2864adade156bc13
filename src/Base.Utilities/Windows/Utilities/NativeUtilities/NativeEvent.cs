using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
    /// <summary>
    /// Wraps one Win32 event handle, plus a cancel event that only WaitOneCancellable creates. This
    /// instance owns both handles, and Dispose or the finalizer closes them; Close releases only
    /// the main one.
    /// </summary>
    public class NativeEvent : IDisposable
    {
        /// <summary>
        /// Infinite wait time
        /// </summary>
        public const uint INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// Read from configuration once per instance, defaulting to true. Only GetTimeStamp honours
        /// it; SetTimeStamp writes the stamp file regardless.
        /// </summary>
        private bool useStamps = BootStrapping.Wall.RootGetBoolean("NativeEvent", "UseTimeStamps", true);

        private IntPtr handle = IntPtr.Zero;
        private string name;
        /// <summary>
        /// Same bit pattern as INFINITE, but this is the WAIT_FAILED return value of the wait
        /// functions, not a timeout argument.
        /// </summary>
        private const uint Wait_Failed = 0xFFFFFFFF;
        private const uint Status_TimeOut = 258;//WaitHandle.WaitTimeout
        /// <summary>
        /// Created on the first WaitOneCancellable call as an unnamed manual-reset event that
        /// starts unsignalled. Dispose sets it to release a waiting thread.
        /// </summary>
        private IntPtr cancelHandle = IntPtr.Zero;

        #region Declarations

        /// <summary>
        /// Implements the SECURITY_ATTRIBUTES structure in the Windows API.
        /// </summary>
        public struct SecurityAttributes
        {
            /// <summary>
            /// nLength must hold the marshalled size of this struct. bool fields marshal as a
            /// 4-byte Win32 BOOL by default, so the layout matches SECURITY_ATTRIBUTES.
            /// </summary>
            internal int nLength;
            internal IntPtr lpSecurityDescriptor;
            internal bool bInheritHandle;
        }

        /// <summary>
        /// Implements the SECURITY_DESCRIPTOR structure in the Windows API.
        /// </summary>
        public struct SecurityDescriptor
        {
            /// <summary>
            /// Field order and widths follow the absolute-form SECURITY_DESCRIPTOR. Marshal.SizeOf
            /// on this struct sizes the unmanaged buffer passed to CreateEvent.
            /// </summary>
            internal byte revision;
            internal byte sbz1;
            internal short control;
            internal IntPtr owner;
            internal IntPtr group;
            internal IntPtr sACL;
            internal IntPtr dACL;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool InitializeSecurityDescriptor([In] ref SecurityDescriptor pSecurityDescriptor, int dwRevision);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetSecurityDescriptorDacl([In] ref SecurityDescriptor pSecurityDescriptor, [MarshalAs(UnmanagedType.Bool)] bool bDaclPresent,
                IntPtr pDacl, [MarshalAs(UnmanagedType.Bool)] bool bDaclDefaulted);

        /// <summary>
        /// SECURITY_DESCRIPTOR_REVISION, the value InitializeSecurityDescriptor requires.
        /// </summary>
        const int Security_Descriptor_Revision = 1;

        #endregion

        #region Win32 Declarations

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern IntPtr CreateEvent(IntPtr lpEventAttributes, [MarshalAs(UnmanagedType.Bool)] bool bManualReset, [MarshalAs(UnmanagedType.Bool)] bool bInitialState, string lpName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetEvent(IntPtr handle);


        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool ResetEvent(IntPtr handle);


        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        /// <summary>
        /// milliseconds is an int here, so passing -1 sends the bit pattern 0xFFFFFFFF, which is
        /// INFINITE.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern uint WaitForMultipleObjects(int count, IntPtr[] handles, [MarshalAs(UnmanagedType.Bool)] bool waitAll, int milliseconds);


        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool CloseHandle(IntPtr hEvent);




        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Constructor for NativeEvent
        /// </summary>
        /// <param name="name">Name that should be given to the NativeEvent object.</param>
        /// <param name="bManualReset">If bManualReset is true the event must be manually set and reset; if false, the event is reset by the object.</param>
        /// <param name="bInitialState">Is true when the event should initially be set, false otherwise.</param>
        public NativeEvent(string name, bool bManualReset, bool bInitialState)
        {
            // On any failure the helper logs and returns IntPtr.Zero instead of throwing. A
            // constructed instance may therefore hold no handle, and every method below checks for
            // that.
            handle = CreateEvent(name, bManualReset, bInitialState);

            // The name is kept only for a created, named event. With a null name the stamp file
            // path is null and both timestamp methods do nothing.
            if (handle != IntPtr.Zero && !String.IsNullOrEmpty(name))
            {
                this.name = name;
            }
        }

        /// <summary>
        /// event name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        private string StampFileName
        {
            get
            {
                string stampFileName = null;

                // Example: name "Foo" gives "<tempPath>\Foo.stamp". An unnamed or failed event has
                // no stamp file and yields null.
                if (!String.IsNullOrEmpty(name))
                {
                    string tempVarPath = Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.tempPath;
                    stampFileName = Path.Combine(tempVarPath, name) + ".stamp";
                }

                return stampFileName;
            }
        }

        /// <summary>
        /// Reads the timestamp set on the on disk representation of the native event. Returns true 
        /// if a timestamp was found, false if no timestamp exists or if any error occurred.
        /// </summary>
        /// <param name="stamp">On return, the timestamp set on the file; or the MinValue of DateTime.</param>
        public bool GetTimeStamp(out DateTime stamp)
        {
            if (useStamps)
            {
                string stampFileName = StampFileName;

                if (!String.IsNullOrEmpty(stampFileName))
                {
                    try
                    {
                        // The stamp is the file's creation time in UTC, not its last write time,
                        // matching what SetTimeStamp writes.
                        if (File.Exists(stampFileName))
                        {
                            stamp = File.GetCreationTimeUtc(stampFileName);
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        // We were trying to get some timestamp information without success.
                        // We'll just report "None".
                    }
                }
            }

            // Reached when stamps are off, the event has no name, the file is missing or reading
            // failed. Callers get MinValue together with false.
            stamp = DateTime.MinValue;
            return false;
        }


        /// <summary>
        /// Sets the named native event timestamp to the moment this method is called.
        /// If the native event does not yet exist, it is created.
        /// </summary>
        public void SetTimeStamp()
        {
            string stampFileName = StampFileName;
            if (!String.IsNullOrEmpty(stampFileName))
            {
                try
                {
                    // This step only makes sure the file exists. An existing file would keep its
                    // old creation time, so the time is overwritten below in every case.
                    if (!File.Exists(stampFileName))
                    {
                        FileStream stream = File.Create(stampFileName);
                        stream.Close();
                    }

                    FileInfo fi = new FileInfo(stampFileName);
                    // Setting the creation time explicitly lets repeated calls move the stamp
                    // forward; GetTimeStamp reads this value.
                    fi.CreationTimeUtc = DateTime.UtcNow;
                }
                catch (Exception)
                {
                    // We were trying to set some timestamp information without success.
                    // Just forget about it.
                }
            }
        }

        /// <summary>
        /// Calling Dispose closes the open event handles.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted. The same native handles are released whether the
        /// call comes from Dispose or the finalizer, since no managed objects are touched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (cancelHandle != IntPtr.Zero)
                {
                    // Signalling before closing wakes a thread blocked in WaitOneCancellable; it
                    // sees wait index 1 and returns true.
                    SetEvent(cancelHandle);//incase see's someone is using it
                    CloseHandle(cancelHandle);
                    cancelHandle = IntPtr.Zero;
                }

                if (handle != IntPtr.Zero)
                {
                    CloseHandle(handle);
                    // Zeroing each handle after closing lets Close and Dispose run in either order
                    // without closing a handle twice.
                    handle = IntPtr.Zero;
                }
            }
            disposed = true;
        }
        #endregion

        bool disposed = false;

        #region Manual Reset Methods




        /// <summary>
        /// Sets the native event.
        /// </summary>
        public bool Set()
        {
            bool setResult = false;

            if (!disposed)
            {
                // After Close or a failed creation the handle is zero, so the call reports false
                // and logs a warning.
                if (handle != IntPtr.Zero)
                {
                    setResult = SetEvent(handle);
                }
                if (!setResult)
                {
                    Log.LogWarning(LogEvent.nativeUtilities, name + " event could not be set. ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }

            return setResult;
        }

        /// <summary>
        /// Resets the native event.
        /// </summary>
        public bool Reset()
        {
            bool resetResult = false;
            if (!disposed)
            {
                if (handle != IntPtr.Zero)
                {
                    resetResult = ResetEvent(handle);
                }
                if (!resetResult)
                {
                    Log.LogWarning(LogEvent.nativeUtilities, name + " event could not be reset. ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }
            return resetResult;
        }

        /// <summary>
        /// Waits for the event to be set.
        /// </summary>
        /// <returns>True if event signaled.False if Wait timed out.</returns>
        public bool WaitOne()
        {
            // Blocks with no timeout. Returns false only when the wait fails or the instance is
            // disposed or holds no handle.
            return WaitOne(INFINITE);
        }
        /// <summary>
        /// Waits for the event to be set or until the timeout expires.
        /// </summary>
        /// <param name="milliseconds">The time in milliseconds that should be waited for before the timeout. </param>
        /// <returns>True if the event was signaled, false otherwise.</returns>
        public bool WaitOne(uint milliseconds)
        {

            uint result = Wait_Failed;
            if (!disposed)
            {
                if (handle != IntPtr.Zero)
                {
                    // Only WAIT_OBJECT_0 (0) counts as signalled. A timeout (258) returns false
                    // without logging; only WAIT_FAILED is logged.
                    result = WaitForSingleObject(handle, milliseconds);
                }

                if (result == Wait_Failed)
                {
                    Log.LogWarning(LogEvent.nativeUtilities, name + "WaitOne on " + name + " event failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }
            return (result == 0);

        }
        /// <summary>
        /// Waits for the event to be set but cancellable 
        /// </summary>
        /// <returns>False if the wait result is zero, true otherwise.</returns>
        public bool WaitOneCancellable()
        {
            uint result = 0;
            if (!disposed)
            {
                if (handle != IntPtr.Zero)
                {
                    // Created once and reused by later calls until Dispose.
                    if (cancelHandle == IntPtr.Zero)
                        cancelHandle = CreateEvent(String.Empty, true, false);

                    if (cancelHandle != IntPtr.Zero)
                    {
                        // Waits on either handle with no timeout (-1). Result 0 means the event
                        // itself signalled, 1 means the cancel event was set, and 0xFFFFFFFF means
                        // the wait failed.
                        result = WaitForMultipleObjects(2, new IntPtr[]{handle,cancelHandle},false,-1);
                    }
                }

                if (result == Wait_Failed)
                {
                    Log.LogWarning(LogEvent.nativeUtilities, name + "WaitOneCancellable on " + name + " event failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }
            // Result 0 gives false and anything else gives true, so cancellation and a failed wait
            // both return true.
            return (result != 0);

        }

        /// <summary>
        /// Closes the open event 
        /// </summary>
        public bool Close()
        {
            // Closes only the main handle and leaves the instance undisposed; the cancel handle
            // stays open until Dispose. The handle is zeroed only on success, so Dispose retries a
            // failed close.
            bool result = false;
            if (!disposed)
            {
                if (handle != IntPtr.Zero)
                {
                    result = CloseHandle(handle);
                    if (result)
                    {
                        handle = IntPtr.Zero;
                    }
                    else
                    {
                        Log.LogWarning(LogEvent.nativeUtilities, "Event " + name + " could not be closed. ErrorCode: " + Marshal.GetLastWin32Error());
                    }
                }
            }
            return result;
        }



        ~NativeEvent()
        {
            Dispose(false);
        }



        /// <summary>
        /// Gets the native handle
        /// </summary>
        public IntPtr Handle
        {
            // The raw handle stays owned by this instance and becomes zero after Close or Dispose;
            // callers must not close it.
            get { return handle; }
        }

        /// <summary>
        /// After an optional "Global\" or "Local\" prefix, no backslash is allowed; such a name is
        /// logged and IntPtr.Zero returned. A null or empty name skips these checks.
        /// </summary>
        static IntPtr CreateEvent(string name, bool bManualReset, bool bInitialState)
        {
            IntPtr HandleOut = IntPtr.Zero;
            if (!string.IsNullOrEmpty(name))
            {
                string GlobalPrefix = @"Global\";
                string LocalPrefix = @"Local\";
                int globalPrefixIndex;
                int localPrefixIndex;
                globalPrefixIndex = name.IndexOf(GlobalPrefix, StringComparison.InvariantCultureIgnoreCase);
                localPrefixIndex = name.IndexOf(LocalPrefix, StringComparison.InvariantCultureIgnoreCase);
                if (globalPrefixIndex != -1)//"Global\" prefix is found
                {
                    String nameWithoutPrefix = name.Substring(GlobalPrefix.Length);
                    if (nameWithoutPrefix.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase) != -1)//Begin'\'
                    {
                        Log.LogWarning(LogEvent.nativeUtilities, @"Event name cannot contain backslash(\)");
                        return HandleOut;//return IntPtr.zero
                    }
                    // The prefix is rebuilt with fixed casing. Example: "global\Foo" matches
                    // case-insensitively and becomes "Global\Foo", while "Global\A\B" is rejected.
                    name = GlobalPrefix + nameWithoutPrefix;

                }
                else if (localPrefixIndex != -1)//"Local\" prefix is found
                {
                    String nameWithoutPrefix = name.Substring(LocalPrefix.Length);
                    if (nameWithoutPrefix.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase) != -1)//Begin'\'
                    {
                        Log.LogWarning(LogEvent.nativeUtilities, @"Event name cannot contain backslash(\)");
                        return HandleOut;//return IntPtr.zero
                    }
                    name = LocalPrefix + nameWithoutPrefix;

                }
                else//Prefix notFound
                {
                    if (name.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase) != -1)//Begin'\'
                    {
                        Log.LogWarning(LogEvent.nativeUtilities, @"Event name cannot contain backslash(\)");
                        return HandleOut;//return IntPtr.zero
                    }
                }
            }
            // The descriptor is filled in managed memory, then copied to unmanaged memory that sa
            // points at. Both copies must come after the DACL is set and before CreateEvent.
            SecurityAttributes sa = new SecurityAttributes();
            SecurityDescriptor securityDescriptor = new SecurityDescriptor();

            IntPtr pSecurityDescriptor = IntPtr.Zero;
            IntPtr pSecurityAttributes = IntPtr.Zero;

            try
            {
                pSecurityDescriptor = Marshal.AllocHGlobal(Marshal.SizeOf(securityDescriptor));
                pSecurityAttributes = Marshal.AllocHGlobal(Marshal.SizeOf(sa));

                sa.nLength = Marshal.SizeOf(sa);
                // The handle is not inherited by child processes, unlike NativeEventHandler and
                // NativeMutex, which pass true.
                sa.bInheritHandle = false;
                sa.lpSecurityDescriptor = pSecurityDescriptor;
                if (InitializeSecurityDescriptor(ref securityDescriptor, Security_Descriptor_Revision))
                {
                    // A present but null DACL places no access restriction on the event, so other
                    // processes and accounts can open it by name.
                    if (SetSecurityDescriptorDacl(ref securityDescriptor, true, IntPtr.Zero, false))
                    {
                        Marshal.StructureToPtr(securityDescriptor, pSecurityDescriptor, false);
                        Marshal.StructureToPtr(sa, pSecurityAttributes, false);

                        HandleOut = CreateEvent(pSecurityAttributes, bManualReset, bInitialState, name);
                        if (HandleOut == IntPtr.Zero)
                        {
                            Log.LogWarning(LogEvent.nativeUtilities, "Could not create " + name + " event. ErrorCode: " + Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        Log.LogWarning(LogEvent.nativeUtilities, "SetSecurityDescriptorDacl failed. ErrorCode: " + Marshal.GetLastWin32Error());
                    }
                }
                else
                {
                    Log.LogWarning(LogEvent.nativeUtilities, "InitializeSecurityDescriptor failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                // Both buffers are freed once CreateEvent has returned; they are only needed for
                // the duration of that call.
                if (pSecurityDescriptor != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityDescriptor);

                if (pSecurityAttributes != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityAttributes);
            }
            return HandleOut;
        }




        #endregion

    }
}
