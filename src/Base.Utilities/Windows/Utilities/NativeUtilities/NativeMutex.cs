/*
 * Creates or opens a named Windows mutex through kernel32 and wraps its handle. The constructor
 * rewrites the name, builds a security descriptor in unmanaged memory, calls CreateMutex and saves
 * the last error so that the second constructor can tell whether the mutex already existed.
 * WaitOne and ReleaseMutex act on the stored handle, and Dispose or the finalizer closes it.
 * MutexAlreadyExists is a static probe that only opens the mutex by name and then closes it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
    /// <summary>
    /// Encapsulates the functionality of a native Windows Mutex
    /// </summary>
    public class NativeMutex : IDisposable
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
        internal static extern IntPtr CreateMutex(IntPtr lpEventAttributes, bool bInitialOwned, string lpName);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern IntPtr OpenMutex([MarshalAs(UnmanagedType.I4)] int desiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string name);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int ReleaseMutex(IntPtr hMutex);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int WaitForSingleObject(IntPtr handle, int milliseconds);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int CloseHandle(IntPtr hMutex);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int GetLastError();

        #endregion

        private const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// WAIT_FAILED (0xFFFFFFFF) from WaitForSingleObject reads as -1 when it is taken as a
        /// signed int.
        /// </summary>
        private const int WAIT_FAILED = -1;
        private const int MUTEX_ALL_ACCESS = 0x1F0001;
        private IntPtr handle;
        /// <summary>
        /// This is the last Win32 error read right after CreateMutex; the second constructor uses
        /// it to compute createdNew.
        /// </summary>
        private int createError;

        /// <summary>
        /// This is 0 before creation succeeds or after Dispose has closed the handle.
        /// </summary>
        public long Handle
        {
            get
            {
                return ((IntPtr)handle).ToInt64();
            }
        }

        public NativeMutex(bool initiallyOwned, string name)
        {

            // Backslashes after an optional prefix become underscores, using the same rules as
            // NativeEventHandler.CreateEvent, so "Local\x\y" becomes "Local\x_y".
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
                    name = name.Replace(@"\", "_");
                }
            }


            SecurityAttributes sa = new SecurityAttributes();
            SecurityDescriptor securityDescriptor = new SecurityDescriptor();

            IntPtr pSecurityDescriptor = IntPtr.Zero;
            IntPtr pSecurityAttributes = IntPtr.Zero;

            try
            {
                pSecurityDescriptor = Marshal.AllocHGlobal(Marshal.SizeOf(securityDescriptor));
                pSecurityAttributes = Marshal.AllocHGlobal(Marshal.SizeOf(sa));

                sa.nLength = Marshal.SizeOf(sa);
                // Child processes can inherit this handle.
                sa.bInheritHandle = true;
                sa.lpSecurityDescriptor = pSecurityDescriptor;

                if (!InitializeSecurityDescriptor(ref securityDescriptor, 1))
                {
                    throw new FailException("NativeMutex: InitializeSecurityDescriptor failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }

                // A DACL that is present but null lets any process open the mutex with any access.
                if (!SetSecurityDescriptorDacl(ref securityDescriptor, true, IntPtr.Zero, false))
                {
                    throw new FailException("NativeMutex: SetSecurityDescriptorDacl failed. ErrorCode: " + Marshal.GetLastWin32Error());
                }

                Marshal.StructureToPtr(securityDescriptor, pSecurityDescriptor, false);
                Marshal.StructureToPtr(sa, pSecurityAttributes, false);
                handle = CreateMutex(pSecurityAttributes, initiallyOwned, name);
                // The error is read straight away, before any other call can overwrite it. When
                // the mutex already exists, Windows returns a handle to it, sets
                // ERROR_ALREADY_EXISTS and ignores initiallyOwned.
                createError = Marshal.GetLastWin32Error();

                if (handle == IntPtr.Zero)
                {
                    // The finally block below frees both buffers even when this or an earlier
                    // FailException is thrown.
                    throw new FailException("NativeMutex: Could not create Mutex: " + name + ". ErrorCode: " + Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (pSecurityDescriptor != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityDescriptor);

                if (pSecurityAttributes != IntPtr.Zero)
                    Marshal.FreeHGlobal(pSecurityAttributes);
            }
        }


        /// <summary>
        /// The chained constructor runs first and sets createError. createdNew is false only for
        /// ERROR_ALREADY_EXISTS (183), so any other value counts as newly created.
        /// </summary>
        public NativeMutex(bool initiallyOwned, string name, out bool createdNew):this(initiallyOwned,name)
        {
            createdNew = !(createError == ERROR_ALREADY_EXISTS);
        }
        ~NativeMutex()
        {
            Dispose(true);
        }

        public void Dispose()
        {
            Dispose(false);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The name is used as given, without the backslash rewriting the constructor does.
        /// OpenMutex returns zero when no mutex has that name, and the result depends only on
        /// whether the open succeeded.
        /// </summary>
        public static bool MutexAlreadyExists(string name)
        {
            IntPtr hMutex = OpenMutex(MUTEX_ALL_ACCESS, false, name);

            CloseHandle(hMutex);

            return (hMutex != IntPtr.Zero);
        }
        /// <summary>
        /// The wait has no time limit and returns true for any result other than WAIT_FAILED. It
        /// returns false without waiting when the handle is zero.
        /// </summary>
        public bool WaitOne()
        {
            int result = WAIT_FAILED;
            if (handle != IntPtr.Zero)
            {
                result = WaitForSingleObject(handle, -1);
            }
            return result != WAIT_FAILED;
        }
        /// <summary>
        /// ReleaseMutex returns nonzero on success. It fails when the calling thread does not own
        /// the mutex, and it returns false when the handle has been closed.
        /// </summary>
        public virtual bool ReleaseMutex()
        {
            int result = 0;
            if (handle != IntPtr.Zero)
            {
                result = ReleaseMutex(handle);
            }
            return result != 0;
        }
        /// <summary>
        /// Zeroing the handle after it is closed makes repeated calls do nothing and makes WaitOne
        /// and ReleaseMutex return false.
        /// </summary>
        private void Dispose(bool fromFinalize)
        {
            if (handle != IntPtr.Zero)
            {
                CloseHandle(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
