/*
 * Builds Windows access-control descriptors that grant the Everyone (world) SID full control, and
 * applies them to files and write streams. Every stream helper funnels into the four-argument
 * overload, which opens the file with that descriptor; the shorter overloads default to
 * FileShare.Read and a 4096-byte buffer. SetFullAccessForFile instead reads an existing file's
 * ACL, adds the rule and writes it back, logging rather than throwing when that fails.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
    public static class FileUtil
    {
        /// <summary>
        /// Each get builds a new FileSecurity, so a caller can change the returned object without
        /// affecting later callers.
        /// </summary>
        public static FileSecurity FileSecurityForEveryoneWithFullControl
        {
            get
            {
                FileSecurity fileSecurity = new FileSecurity();
                // WorldSid is the Everyone group; a well-known world SID needs no domain SID,
                // hence null.
                SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                FileSystemRights rights = FileSystemRights.FullControl;

                FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(identity,
                    rights,
                    AccessControlType.Allow);
                // SetAccessRule replaces any existing allow rule for the same identity rather than
                // adding a second one.
                fileSecurity.SetAccessRule(fileSystemAccessRule);
                return fileSecurity;
            }
        }

        public static DirectorySecurity DirSecurityForEveryoneWithFullControl
        {
            get
            {
                DirectorySecurity dirSecurity = new DirectorySecurity();
                SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // The ContainerInherit and ObjectInherit flags make subdirectories and files
                // created inside inherit the rule; PropagationFlags.None also applies it to the
                // directory itself.
                dirSecurity.SetAccessRule(new FileSystemAccessRule(identity,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                return dirSecurity;
            }
        }

        public static FileStream GetFullAccessStreamForWrite(string fileName)
        {
            // FileMode.Create truncates an existing file to zero length; FileShare.Read lets other
            // handles read while this stream writes.
            return GetFullAccessStreamForWrite(fileName, FileMode.Create, FileShare.Read, 1024 * 4);
        }
        public static FileStream GetFullAccessStreamForWrite(string fileName, FileMode fileMode, FileShare fileShare, int bufferSize)
        {
            // The handle is requested with FullControl rights, and the file is opened with the
            // Everyone full-control descriptor.
            return new FileStream(fileName, fileMode, FileSystemRights.FullControl, fileShare, bufferSize, FileOptions.None, FileSecurityForEveryoneWithFullControl);
        }
        public static FileStream GetFullAccessStreamForWrite(string fileName, FileMode fileMode, int bufferSize)
        {
            return GetFullAccessStreamForWrite(fileName, fileMode, FileShare.Read, bufferSize);
        }
        public static FileStream GetFullAccessStreamForWrite(string fileName, FileMode fileMode)
        {
            return GetFullAccessStreamForWrite(fileName, fileMode, FileShare.Read, 1024 * 4);
        }

        public static void SetFullAccessForFile(string fileName)
        {
            // A missing file is skipped without any log entry.
            if (File.Exists(fileName))
            {
                try
                {
                    FileSecurity fs = File.GetAccessControl(fileName);
                    SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    FileSystemRights rights = FileSystemRights.FullControl;
                    FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(identity,
                        rights,
                        AccessControlType.Allow);

                    // AddAccessRule merges with the rules already on the file, so existing entries
                    // are kept.
                    fs.AddAccessRule(fileSystemAccessRule);
                    File.SetAccessControl(fileName, fs);
                }
                catch (Exception exception)
                {
                    // Any failure, such as lacking rights to change the ACL, is logged under the
                    // fileUtil event and swallowed, so the caller gets no signal.
                    Log.LogInfoAlways(LogEvent.fileUtil, "Unable to set full access for file : " + exception.GetType().ToString(), exception);
                }
            }
        }
    }
}
