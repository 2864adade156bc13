using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class FileUtilTests
    {
        [Fact]
        public void FullAccess_GrantsEveryoneFullControlOnStreamsFilesAndFolders_AsFarAsTheSystemKeepsAcls()
        {
            // WorldSid is the Everyone group.
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // This reads explicit rules only, not inherited ones; Single fails unless the template
            // holds exactly one.
            FileSystemAccessRule fileRule = FileUtil.FileSecurityForEveryoneWithFullControl
                .GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>().Single();
            Assert.Equal(everyone, fileRule.IdentityReference);
            Assert.Equal(FileSystemRights.FullControl, fileRule.FileSystemRights);
            Assert.Equal(AccessControlType.Allow, fileRule.AccessControlType);
            FileSystemAccessRule dirRule = FileUtil.DirSecurityForEveryoneWithFullControl
                .GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>().Single();
            Assert.Equal(everyone, dirRule.IdentityReference);
            Assert.Equal(FileSystemRights.FullControl, dirRule.FileSystemRights);
            // The folder rule must reach both subfolders and files inside.
            Assert.Equal(InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, dirRule.InheritanceFlags);

            using (var dir = new TempFolder())
            {
                string file = dir.File("full.txt");
                using (FileStream stream = FileUtil.GetFullAccessStreamForWrite(file))
                {
                    stream.Write(new byte[] { (byte)'a', (byte)'b', (byte)'c', (byte)'d' }, 0, 4);
                    // Flush makes the four bytes reach the file, so the second stream sees a
                    // length of 4.
                    stream.Flush();
                    // The reader must allow ReadWrite sharing because the full-access stream still
                    // holds the file open for writing.
                    using (var reader = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        Assert.Equal(4, reader.Length);   // shared for reading...
                    }
                    // ...but not for writing
                    Assert.Throws<IOException>(() => new FileStream(file, FileMode.Open, FileAccess.Write, FileShare.ReadWrite));
                }
                // FileMode.Open keeps the contents and starts at position 0, so the single byte
                // overwrites 'a' and the next read returns 'b'.
                using (FileStream stream = FileUtil.GetFullAccessStreamForWrite(file, FileMode.Open, 16))
                {
                    stream.Write(new byte[] { (byte)'X' }, 0, 1);
                    Assert.Equal((byte)'b', stream.ReadByte());   // full control reads as well
                }
                // "abcd" with 'X' written at 0 gives "Xbcd". Nothing was truncated.
                Assert.Equal("Xbcd", File.ReadAllText(file));

                // Mono keeps no ACLs (File.GetAccessControl throws): the code logs that and goes on; a missing file is skipped.
                long logged = LogSteps.Length();
                // A missing file is skipped before any ACL call, so nothing is logged for it.
                FileUtil.SetFullAccessForFile(dir.File("missing.txt"));
                Assert.DoesNotContain("Unable to set full access", LogSteps.Since(logged));
                FileUtil.SetFullAccessForFile(file);
                // The message shows the failure was caught and logged, not thrown to the caller.
                Assert.Contains("Unable to set full access for file : System.PlatformNotSupportedException", LogSteps.Since(logged));
                Assert.Equal("Xbcd", File.ReadAllText(file));
            }
        }
    }
}
