/*
 * Builds a byte image of a user name and its group names, exposes it as a named read-only file
 * mapping through Win32Native, and checks that AccountInfo reads the interactive user's name and
 * groups back from it. The mapping exists only while both handles are open, so every AccountInfo
 * call runs inside the try block and the handles are closed in finally.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AccountInfoTests
    {
        // The platform's logged-on-user service shares this layout as the file mapping "LoggedOnUserAccountInfo":
        // the user name in 520 wide chars, the group count (UInt32), then each group name in 520 wide chars.
        private static byte[] SharedUserInfo(string user, params string[] groups)
        {
            // Each name field is 520 UTF-16 chars, so 1040 bytes. For two groups the image is 1040
            // + 4 + 2 * 1040 = 3124 bytes, and the bytes after a shorter name stay zero.
            var data = new byte[1040 + 4 + groups.Length * 1040];
            Encoding.Unicode.GetBytes(user).CopyTo(data, 0);
            BitConverter.GetBytes((uint)groups.Length).CopyTo(data, 1040);
            for (int i = 0; i < groups.Length; i++)
            {
                // Group i starts after the user name and the 4-byte count, so group 0 is at 1044
                // and group 1 at 2084.
                Encoding.Unicode.GetBytes(groups[i]).CopyTo(data, 1044 + i * 1040);
            }
            return data;
        }

        [Fact]
        public void AccountInfo_ReadsTheInteractiveUserFromTheSharedMapping()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("InteractiveUserInfo.dat");
                File.WriteAllBytes(file, SharedUserInfo("alice", "Users", "Operators"));
                IntPtr hFile = Win32Native.CreateFile(file, Win32Native.GENERIC_READ, Win32Native.FILE_SHARE_READ, IntPtr.Zero,
                                                      Win32Native.OPEN_EXISTING, Win32Native.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
                IntPtr hMap = Win32Native.CreateFileMapping(hFile, IntPtr.Zero, Win32Native.ProtectionLevel.PAGE_READONLY, 0, 0, "LoggedOnUserAccountInfo");
                try
                {
                    Assert.NotEqual(IntPtr.Zero, hMap);
                    Assert.Equal("alice", AccountInfo.InteractiveUserName);
                    Assert.Equal(new[] { "Users", "Operators" }, AccountInfo.InteractiveUserGroups());
                    // The lower-case "operators" still matches the stored "Operators", so
                    // membership is tested without regard to case.
                    Assert.True(AccountInfo.IsInteractiveUserMemberOf("operators"));
                    Assert.False(AccountInfo.IsInteractiveUserMemberOf("Administrators"));
                }
                finally
                {
                    Win32Native.CloseHandle(hMap);
                    Win32Native.CloseHandle(hFile);
                }
            }
        }
    }
}
