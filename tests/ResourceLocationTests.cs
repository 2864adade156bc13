/*
 * Checks ResourceLocation, which pairs a base location with a relative name and opens the content
 * as a stream on request. Two kinds of base are covered: ResourceBaseDir for a folder and
 * ResourceBaseAssembly for an assembly's embedded resources. A name missing under either base
 * gives a null stream. The test also checks the folder path form, the ToString text and the Secure
 * flag of each base.
 */
using System;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ResourceLocationTests
    {
        /// <summary>
        /// Reads a location's whole content as text, or returns null when no stream comes back.
        /// Each call takes its own stream and disposes it.
        /// </summary>
        private static string Read(ResourceLocation location)
        {
            using (System.IO.Stream stream = location.ResourceAsStream)
            {
                return stream == null ? null : new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void ResourceLocation_ReopensAFileOrAnAssemblyResourceFromItsBaseLocation()
        {
            using (var dir = new TempFolder())
            {
                Directory.CreateDirectory(Path.Combine(dir.Path, "sub"));
                File.WriteAllText(Path.Combine(dir.Path, "sub", "a.txt"), "in the folder");

                // a folder: the path is normalised to end in a separator; files under it are found by relative name
                var folder = new ResourceBaseDir(dir.Path);
                Assert.Equal(new DirectoryInfo(dir.Path).FullName + Path.DirectorySeparatorChar, folder.Path);
                Assert.False(folder.Secure);
                var inFolder = new ResourceLocation(folder, "sub/a.txt");
                Assert.Equal("in the folder", Read(inFolder));
                // Reading a second time shows that ResourceAsStream opens a fresh stream on each
                // access instead of handing back one already read to its end.
                Assert.Equal("in the folder", Read(inFolder));
                // ToString joins the base's text and the relative name with a dot.
                Assert.Equal(folder + ".sub/a.txt", inFolder.ToString());
                Assert.Null(Read(new ResourceLocation(folder, "sub/none.txt")));
                // a relative folder that is neither here nor in the install folder
                Assert.Throws<SystemException>(() => new ResourceBaseDir("no-such-folder-" + Guid.NewGuid().ToString("N")));

                // an assembly: found as the fallback of ResourceUtil, reopened by name; secure only when signed with a trusted key
                ResourceBaseLocation found;
                // The stream is closed at once, because only the base location returned through
                // the out parameter is needed.
                ResourceUtil.GetResourceAsStream("ConfigRepositoryInitParameters.txt", typeof(ResourceUtil).Assembly, false, out found).Close();
                Assert.IsType<ResourceBaseAssembly>(found);
                var inAssembly = new ResourceLocation(found, "ConfigRepositoryInitParameters.txt");
                // FileName gives back the relative name as it was passed.
                Assert.Equal("ConfigRepositoryInitParameters.txt", inAssembly.FileName);
                Assert.StartsWith("TestLoggingRepository", Read(inAssembly));
                // A name the assembly does not embed yields a null stream rather than an
                // exception.
                Assert.Null(Read(new ResourceLocation(new ResourceBaseAssembly(typeof(ResourceUtil).Assembly), "none.txt")));
                Assert.False(new ResourceBaseAssembly(typeof(ResourceUtil).Assembly).Secure);
                // The core library's assembly reports Secure, unlike the library under test.
                Assert.True(new ResourceBaseAssembly(typeof(object).Assembly).Secure);
                // For an assembly base, Path is the assembly's file location.
                Assert.Equal(typeof(object).Assembly.Location, new ResourceBaseAssembly(typeof(object).Assembly).Path);
            }
        }
    }
}
