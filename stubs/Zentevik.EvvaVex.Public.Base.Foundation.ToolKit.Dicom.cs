// Stand-in for the platform's DICOM toolkit (UID generator): only the members this library calls.
using System;
using System.Text;
using System.Threading;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dicom
{
    /// <summary>
    /// Generates unique DICOM UIDs below the implementation class UID root:
    /// root "." serial digits "." UTC time stamp "." process id "." counter, at most 64 characters.
    /// </summary>
    public static class DicomUIDGenerator
    {
        private const int MaxUidLength = 64;
        private static readonly object sync = new object();
        private static string prefix;
        private static long counter;

        /// <summary>True once <see cref="Init"/> has been called.</summary>
        public static bool Initialized
        {
            get { lock (sync) { return prefix != null; } }
        }

        /// <summary>A new unique UID; throws when not initialized.</summary>
        public static string DicomUID
        {
            get
            {
                string root;
                lock (sync)
                {
                    root = prefix;
                }
                if (root == null)
                {
                    throw new InvalidOperationException("DicomUIDGenerator is not initialized");
                }
                long n = Interlocked.Increment(ref counter);
                string uid = root + "." + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + "." +
                             System.Diagnostics.Process.GetCurrentProcess().Id + "." + n;
                if (uid.Length > MaxUidLength)
                {
                    throw new InvalidOperationException("UID root '" + root + "' leaves no room for a unique UID of at most 64 characters");
                }
                return uid;
            }
        }

        /// <summary>Sets the UID root from the implementation class UID and the equipment serial number (may be null).</summary>
        public static void Init(string implementationClassUID, string equipmentDeviceSerialNumber)
        {
            if (string.IsNullOrEmpty(implementationClassUID))
            {
                throw new ArgumentException("implementationClassUID is empty", "implementationClassUID");
            }
            StringBuilder digits = new StringBuilder();
            if (equipmentDeviceSerialNumber != null)
            {
                foreach (char c in equipmentDeviceSerialNumber)
                {
                    if (c >= '0' && c <= '9')
                    {
                        digits.Append(c);
                    }
                }
            }
            string root = implementationClassUID.TrimEnd('.');
            if (digits.Length > 0)
            {
                root += "." + digits.ToString().TrimStart('0');
                root = root.TrimEnd('.');
            }
            lock (sync)
            {
                prefix = root;
            }
        }
    }
}
