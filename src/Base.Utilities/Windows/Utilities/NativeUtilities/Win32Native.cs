using System;
using System.Runtime.InteropServices;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
    /// <summary>
    /// Declarations of the Windows API for files and file mappings (kernel32).
    /// </summary>
    public static class Win32Native
    {
        #region Constants

        /// <summary>
        /// Read access (dwDesiredAccess of CreateFile).
        /// </summary>
        public const uint GENERIC_READ = 0x80000000;

        /// <summary>
        /// Others may read the file while it is open (dwShareMode of CreateFile).
        /// </summary>
        public const uint FILE_SHARE_READ = 0x00000001;

        /// <summary>
        /// Opens the file only if it exists (dwCreationDisposition of CreateFile).
        /// </summary>
        public const uint OPEN_EXISTING = 3;

        /// <summary>
        /// A file without other attributes (dwFlagsAndAttributes of CreateFile).
        /// </summary>
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        #endregion

        #region Enumerations

        /// <summary>
        /// Access to a file mapping object and its views.
        /// </summary>
        [Flags]
        public enum FileMap : uint
        {
            FILE_MAP_READ = 0x0004,
        }

        /// <summary>
        /// Page protection of a file mapping object.
        /// </summary>
        public enum ProtectionLevel : uint
        {
            PAGE_READONLY = 0x02,
        }

        #endregion

        #region API declarations

        /// <summary>
        /// Opens a named file mapping object; returns IntPtr.Zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "OpenFileMappingW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr OpenFileMapping(FileMap dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        /// <summary>
        /// Creates or opens a file; returns INVALID_HANDLE_VALUE (-1) on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
                                               uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// Creates or opens a named file mapping object for a file; returns IntPtr.Zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileMappingW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpFileMappingAttributes, ProtectionLevel flProtect,
                                                      uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", EntryPoint = "MapViewOfFile", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr MapViewOfFileNative(IntPtr hFileMappingObject, FileMap dwDesiredAccess, uint dwFileOffsetHigh,
                                                         uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        /// <summary>
        /// Unmaps a view of a file mapping.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        /// <summary>
        /// Closes a handle.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion

        #region Methods

        /// <summary>
        /// Maps a view of a file mapping into memory; returns IntPtr.Zero on failure.
        /// </summary>
        /// <param name="hFileMappingObject">The file mapping</param>
        /// <param name="dwDesiredAccess">Access to the view</param>
        /// <param name="dwFileOffsetHigh">High 32 bits of the file offset where the view begins</param>
        /// <param name="dwFileOffsetLow">Low 32 bits of the file offset where the view begins</param>
        /// <param name="dwNumberOfBytesToMap">Number of bytes to map; 0 maps up to the end of the mapping</param>
        /// <returns>The address of the view</returns>
        public static IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMap dwDesiredAccess, uint dwFileOffsetHigh,
                                           uint dwFileOffsetLow, uint dwNumberOfBytesToMap)
        {
            // the size is a SIZE_T: pointer sized
            return MapViewOfFileNative(hFileMappingObject, dwDesiredAccess, dwFileOffsetHigh, dwFileOffsetLow,
                                       new UIntPtr(dwNumberOfBytesToMap));
        }

        /// <summary>
        /// The error code of the last call of this class that failed, as saved by the runtime
        /// right after the call (the native GetLastError would be overwritten by the runtime's own calls).
        /// </summary>
        /// <returns>The Windows error code</returns>
        public static uint GetLastError()
        {
            return (uint)Marshal.GetLastWin32Error();
        }

        #endregion
    }
}
