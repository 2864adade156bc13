/*
 * Keeps a growable table of Windows event handles and hands callers an integer index for each one,
 * which they pass back to set, reset, pulse, wait on or close that event. CreateEvent rewrites the
 * name, builds a security descriptor in unmanaged memory and adds the new handle to the table. The
 * other methods read a handle from the table under a lock and then make the native call outside
 * the lock. WaitAny and WaitAll pass every live handle in one multi-object wait and map the result
 * back to a table index. Dispose closes every handle, and after that every method does nothing and
 * reports failure.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Collections;

using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
    /// <summary>
    /// Encapsulates a handler for a native event
    /// </summary>
    public class NativeEventHandler : IDisposable
    {
        #region Declarations

        /// <summary>
        /// Implements the SECURITY_ATTRIBUTES structure in the Windows API.
        /// </summary>
        internal struct SecurityAttributes
        {
            internal int nLength;
            internal IntPtr lpSecurityDescriptor;
            internal bool bInheritHandle;
        }

        /// <summary>
        /// Implements the SECURITY_DESCRIPTOR structure in the Windows API.
        /// </summary>
        internal struct SecurityDescriptor
        {
            /// <summary>
            /// The field order and types follow the native SECURITY_DESCRIPTOR layout, because
            /// Marshal.SizeOf and StructureToPtr copy the struct field by field into unmanaged
            /// memory. Reordering or retyping a field would change the buffer that CreateEvent
            /// reads.
            /// </summary>
            internal byte revision;
            internal byte sbz1;
            internal short control;
            internal IntPtr owner;
            internal IntPtr group;
            internal IntPtr sACL;
            internal IntPtr dACL;
        }
        #endregion

        #region API declarations
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool InitializeSecurityDescriptor([In] ref SecurityDescriptor pSecurityDescriptor, int dwRevision);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetSecurityDescriptorDacl([In] ref SecurityDescriptor pSecurityDescriptor, bool bDaclPresent, IntPtr pDacl, bool bDaclDefaulted);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int SetEvent(IntPtr handle);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int ResetEvent(IntPtr handle);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int PulseEvent(IntPtr handle);
        /// <summary>
        /// It returns 0 when the handle is signaled and -1 (0xFFFFFFFF) on failure; a timeout of -1
        /// means wait with no limit.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int WaitForSingleObject(IntPtr handle, int milliseconds);

        /// <summary>
        /// The array is marshalled as a native array of handles. With bWaitAll false the result is
        /// the position of the signaled handle in that array; with bWaitAll true a success returns
        /// 0; a failure returns -1.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int WaitForMultipleObjects(int nCount, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt)] IntPtr[] lpHandles,
                bool bWaitAll, int dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int CloseHandle(IntPtr hEvent);

        #endregion

        /// <summary>
        /// Each slot holds a boxed IntPtr handle or null. Closing an event sets its slot to null
        /// and never removes it, so every index already handed out keeps pointing at the same slot
        /// until Dispose clears the list. The list is also the lock object for every method.
        /// </summary>
        private ArrayList handleList = new ArrayList();
        private const int ERROR_ALREADY_EXISTS = 183;
        public NativeEventHandler()
        {
        }

        /// <summary>
        /// Creates an event that can be used to define a critical section
        /// </summary>
        /// <param name="name">name of the event</param>
        /// <param name="bManualReset">true for manual: SetEvent/ResetEvent, false for auto: Pulse only</param>
        /// <param name="bInitialState">initial state of the event. True to set the event</param>
        /// <returns>index of event in event array to retrieve the handle; -1 if the event was not created</returns>
        public int CreateEvent(string name, bool bManualReset, bool bInitialState)
        {
            // Only backslashes after the optional prefix are replaced, because Windows reserves
            // the backslash in object names for the namespace. The prefix match ignores case and
            // is rebuilt in canonical form, so "global\a\b" becomes "Global\a_b". An empty or null
            // name skips this step and creates an unnamed event.
            if (!String.IsNullOrEmpty(name))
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
                    nameWithoutPrefix = nameWithoutPrefix.Replace(@"\", "_");
                    name = GlobalPrefix + nameWithoutPrefix;

                }
                else if (localPrefixIndex != -1)//"Local\" prefix is found
                {
                    String nameWithoutPrefix = name.Substring(LocalPrefix.Length);
                    nameWithoutPrefix = nameWithoutPrefix.Replace(@"\", "_");
                    name = LocalPrefix + nameWithoutPrefix;

                }
                else//Prefix notFound
                {
                    // Without a prefix every backslash becomes an underscore, so "a\b" becomes
                    // "a_b".
                    name = name.Replace(@"\", "_");
                }
            }

            int eventIndex = -1;
            IntPtr hEvent = IntPtr.Zero;
            SecurityAttributes sa = new SecurityAttributes();
            SecurityDescriptor securityDescriptor = new SecurityDescriptor();

            IntPtr pSecurityDescriptor = IntPtr.Zero;
            IntPtr pSecurityAttributes = IntPtr.Zero;

            try
            {
                pSecurityDescriptor = Marshal.AllocHGlobal(Marshal.SizeOf(securityDescriptor));
                pSecurityAttributes = Marshal.AllocHGlobal(Marshal.SizeOf(sa));

                sa.nLength = Marshal.SizeOf(sa);
                // Child processes inherit this handle, which differs from the NativeEvent wrapper.
                sa.bInheritHandle = true;
                sa.lpSecurityDescriptor = pSecurityDescriptor;

                if (!InitializeSecurityDescriptor(ref securityDescriptor, 1))
                {
                    throw new FailException("NativeEventHandler: InitializeSecurityDescriptor failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }

                // A DACL that is present but null tells Windows to allow any access to the object,
                // so other processes and sessions can open the named event.
                if (!SetSecurityDescriptorDacl(ref securityDescriptor, true, IntPtr.Zero, false))
                {
                    throw new FailException("NativeEventHandler: SetSecurityDescriptorDacl failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }

                // The descriptor is copied into its unmanaged buffer first, then the attributes,
                // whose lpSecurityDescriptor already points at that buffer. CreateEvent reads only
                // these unmanaged copies.
                Marshal.StructureToPtr(securityDescriptor, pSecurityDescriptor, false);
                Marshal.StructureToPtr(sa, pSecurityAttributes, false);

                // Because the first argument is an IntPtr, this call resolves to the kernel32
                // import and not to this method.
                hEvent = CreateEvent(pSecurityAttributes, bManualReset, bInitialState, name);
                if (hEvent == IntPtr.Zero)
                {
                    throw new FailException("NativeEventHandler: Could not create Event:" + name + ". Error Code: " + Marshal.GetLastWin32Error());
                }

            }
            finally
            {
                // The finally block frees both buffers on every path, including when one of the
                // FailExceptions above is thrown.
                if (pSecurityDescriptor != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityDescriptor);

                if (pSecurityAttributes != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityAttributes);
            }

            // A successful CreateEvent for a name that already exists returns a handle to the
            // existing event and sets this last error.
            if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)//the create event succeeded but the event already existed
            {
                lock (handleList)
                {
                    // If the same handle value is already in a slot, that slot is closed and its
                    // index is returned. Otherwise the handle is appended like a new event.
                    eventIndex = handleList.IndexOf(hEvent);

                    if (eventIndex >= 0)
                    {
                        CloseEvent(eventIndex);
                    }
                    else
                    {
                        eventIndex = handleList.Add(hEvent);
                    }
                }
            }
            else
            {
                lock (handleList)
                {
                    // ArrayList.Add returns the position of the new item, so the first event
                    // created gets index 0, the next gets 1, and so on.
                    eventIndex = handleList.Add(hEvent);
                }
            }

            return eventIndex;
        }

        /// <summary>
        /// Set the event so that threads waiting on the event will proceed
        /// </summary>
        /// <param name="index">the index of the event to set</param>
        public void SetEvent(int index)
        {
            try
            {
                // Checking before the lock avoids taking the lock after Dispose. The check is
                // repeated inside the lock because Dispose may run in between, and it clears the
                // list.
                if (!disposed)
                {
                    IntPtr hEvent = IntPtr.Zero;
                    lock (handleList)
                    {
                        if (!disposed)
                        {
                            // An index past the end makes the ArrayList indexer throw
                            // ArgumentOutOfRangeException, which the catch below rethrows with the
                            // caller's index. A closed slot is null and leaves hEvent zero, so the
                            // call is skipped.
                            if (handleList[index] != null)
                                hEvent = (IntPtr)(handleList[index]);
                        }
                    }
                    // The native call runs after the lock is released, so other threads can use
                    // the table meanwhile.
                    if (hEvent != IntPtr.Zero)
                    {
                        SetEvent(hEvent);
                    }
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range in NativeEventHandler.SetEvent: " + e.Message);
            }

        }

        /// <summary>
        /// Reset the event so that any new threads waiting on the event will block
        /// </summary>
        /// <param name="index">the index of the event to reset</param>
        public void ResetEvent(int index)
        {
            try
            {
                if (!disposed)
                {
                    IntPtr hEvent = IntPtr.Zero;
                    lock (handleList)
                    {
                        if (!disposed)
                        {
                            if (handleList[index] != null)
                                hEvent = (IntPtr)handleList[index];
                        }
                    }
                    if (hEvent != IntPtr.Zero)
                    {
                        ResetEvent(hEvent);
                    }
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range in NativeEventHandler.ResetEvent: " + e.Message);
            }

        }

        /// <summary>
        /// Pulse the event, only one waiting thread gets freed before the event is reset automatically
        /// </summary>
        /// <param name="index">the index of the event to pulse</param>
        public void PulseEvent(int index)
        {
            try
            {
                IntPtr hEvent = IntPtr.Zero;
                if (!disposed)
                {
                    lock (handleList)
                    {
                        if (!disposed)
                        {
                            if (handleList[index] != null)
                                hEvent = (IntPtr)handleList[index];
                        }
                    }
                    if (hEvent != IntPtr.Zero)
                    {
                        // The handle is read under the lock exactly as in SetEvent, and the pulse
                        // is made outside it.
                        PulseEvent(hEvent);
                    }
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range in NativeEventHandler.PulseEvent: " + e.Message);
            }
        }

        /// <summary>
        /// Wait for an event to occur
        /// </summary>
        /// <param name="index">the index of the event to that should be waited for</param>
        /// <returns>True when the specific event is received or false otherwise</returns>
        public bool WaitOne(int index)
        {
            try
            {
                int waitResult = -1;
                if (!disposed)
                {
                    IntPtr hEvent = IntPtr.Zero;
                    lock (handleList)
                    {
                        if (!disposed)
                        {
                            if (handleList[index] != null)
                                hEvent = (IntPtr)handleList[index];
                        }
                    }
                    if (hEvent != IntPtr.Zero)
                    {
                        // This wait has no time limit. It runs outside the lock so other threads
                        // can still reach SetEvent and release it.
                        waitResult = WaitForSingleObject(hEvent, -1);
                    }
                }
                // The method returns true only for a signaled result (0). It returns false after
                // Dispose, for a closed slot, and on WAIT_FAILED.
                return waitResult == 0;
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new ArgumentOutOfRangeException("index", index, "Argument out of range in NativeEventHandler.WaitOne: " + e.Message);
            }
        }

        /// <summary>
        /// Wait for any event to occur
        /// </summary>
        /// <returns>Index of the event that kicked in</returns>
        public int WaitAny()
        {
            // The result is the table index of the event that was signaled, or -1 if the table is
            // empty, the object is disposed or the wait failed.
            return WaitAll(false);
        }

        /// <summary>
        /// Wait for all event to occur
        /// </summary>
        /// <returns>True when all events to be waited for have occured</returns>
        public bool WaitAll()
        {
            // With every handle awaited, a success returns 0 and a failure returns -1, so the test
            // ">= 0" separates the two. An empty table also gives -1 and so returns false.
            return WaitAll(true) >= 0;
        }

        /// <summary>
        /// Live handles are packed into a dense array, because closed slots are null and the native
        /// wait cannot take gaps. slots records where each packed handle came from. For example, a
        /// table [h0, null, h2] packs to handleArray [h0, h2] with slots [0, 2], and x is 2.
        /// </summary>
        private int WaitAll(bool bWaitAll)
        {
            int waitResult = -1;
            IntPtr[] handleArray = null;
            int[] slots = null;

            int x = 0;
            if (!disposed)
            {
                int count = 0;
                lock (handleList)
                {
                    if (!disposed)
                    {
                        if (handleList.Count > 0)
                        {
                            count = handleList.Count;
                            handleArray = new IntPtr[count];
                            slots = new int[count];
                            for (int i = 0; i < count; i++)
                            {
                                if (handleList[i] != null)
                                {
                                    slots[x] = i; // the event list index of each handle passed
                                    handleArray[x] = (IntPtr)(handleList[i]);
                                    x++;
                                }
                            }
                        }
                    }
                }
                if (x > 0)
                {
                    // Only the first x entries are passed; the unused tail of handleArray stays
                    // zero. Windows caps this call at 64 handles, so more than 64 live events make
                    // it return -1.
                    waitResult = WaitForMultipleObjects(x, handleArray, bWaitAll, -1);
                    // The packed position is turned back into a table index. In the example above,
                    // a result of 1 becomes slots[1] = 2.
                    if (!bWaitAll && waitResult >= 0 && waitResult < x) waitResult = slots[waitResult];
                }
            }

            return waitResult;
        }
        /// <summary>
        /// The slot is set to null after its handle is closed, so the index stays reserved and
        /// later calls on it are silently skipped.
        /// </summary>
        public void CloseEvent(int index)
        {
            if (!disposed)
            {
                lock (handleList)
                {
                    if (!disposed)
                    {
                        try
                        {
                            if (handleList[index] != null)
                            {
                                IntPtr hEvent = (IntPtr)handleList[index];
                                CloseHandle(hEvent);
                                handleList[index] = null;
                            }
                        }
                        catch (ArgumentOutOfRangeException e)
                        {
                            throw new ArgumentOutOfRangeException("index", index, "Argument out of range in NativeEventHandler.CloseEvent: " + e.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// SuppressFinalize runs after the handles are closed, so the finalizer cannot close them a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~NativeEventHandler()
        {
            Dispose(false);
        }

        private bool disposed = false;
        /// <summary>
        /// This runs under the lock so that no other method can read a handle while it is being
        /// closed. Setting disposed inside the lock makes the re-checks in the other methods see
        /// it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                lock (handleList)
                {
                    int count = handleList.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (handleList[i] != null)
                        {
                            IntPtr hEvent = (IntPtr)handleList[i];
                            CloseHandle(hEvent);
                            handleList[i] = null;
                        }
                    }
                    // After Clear the old indexes no longer exist. The disposed flag makes every
                    // method return before it touches the list.
                    handleList.Clear();
                    disposed = true;
                }
            }
        }
    }
}
