using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
    /// <summary>
    /// Writes messages to the debug output of Sysinternals Process Monitor, so that they show
    /// between the file and registry events it records. Process Monitor receives them through its
    /// logger device, which exists only while it runs; without it the messages are dropped.
    /// </summary>
    public static class ProcMon
    {
        #region Constants

        /// <summary>
        /// The logger device of Process Monitor.
        /// </summary>
        private const string DeviceName = @"\\.\Global\ProcmonDebugLogger";

        /// <summary>
        /// IOCTL_EXTERNAL_LOG_DEBUGOUT = CTL_CODE(FILE_DEVICE_PROCMON_LOG 0x9535, 0x81, METHOD_BUFFERED, FILE_WRITE_ACCESS).
        /// </summary>
        private const uint IoctlExternalLogDebugOut = (0x9535U << 16) | (0x2U << 14) | (0x81U << 2);

        /// <summary>
        /// Process Monitor takes at most this many bytes (UTF-16) of a message.
        /// </summary>
        private const int MaxMessageBytes = 4094;

        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_READ_WRITE_DELETE = 0x00000007;
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        #endregion

        #region API declarations

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, byte[] lpInBuffer, uint nInBufferSize,
                                                   IntPtr lpOutBuffer, uint nOutBufferSize, out uint lpBytesReturned, IntPtr lpOverlapped);

        #endregion

        #region Fields

        private static readonly object deviceLock = new object();

        /// <summary>
        /// The open logger device, or IntPtr.Zero.
        /// </summary>
        private static IntPtr device = IntPtr.Zero;

        /// <summary>
        /// Set when this system has no such native calls at all; nothing is tried again.
        /// </summary>
        private static bool unavailable;

        #endregion

        #region Methods

        /// <summary>
        /// Writes a message to the debug output of Process Monitor, when it runs.
        /// Messages longer than Process Monitor takes are cut.
        /// </summary>
        /// <param name="message">The message</param>
        public static void LogDebugOut(string message)
        {
            if (message == null)
            {
                return;
            }
            byte[] bytes = Encoding.Unicode.GetBytes(message);
            int length = Math.Min(bytes.Length, MaxMessageBytes);
            lock (deviceLock)
            {
                if (unavailable)
                {
                    return;
                }
                try
                {
                    if (device == IntPtr.Zero)
                    {
                        IntPtr handle = Win32Native.CreateFile(DeviceName, GENERIC_WRITE, FILE_SHARE_READ_WRITE_DELETE, IntPtr.Zero,
                                                               Win32Native.OPEN_EXISTING, Win32Native.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
                        if (handle == InvalidHandleValue || handle == IntPtr.Zero)
                        {
                            // Process Monitor does not run (now)
                            return;
                        }
                        device = handle;
                    }
                    uint bytesReturned;
                    if (!DeviceIoControl(device, IoctlExternalLogDebugOut, bytes, (uint)length, IntPtr.Zero, 0, out bytesReturned, IntPtr.Zero))
                    {
                        // Process Monitor has stopped: open the device again next time
                        Win32Native.CloseHandle(device);
                        device = IntPtr.Zero;
                    }
                }
                catch (DllNotFoundException)
                {
                    unavailable = true;
                }
                catch (EntryPointNotFoundException)
                {
                    unavailable = true;
                }
            }
        }

        #endregion
    }
}
