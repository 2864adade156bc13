/*
 * Checks ResourceUtil's search for a named resource. It looks first in the entries of a versioned
 * resource-path variable, which may be folders or assembly files, then in a versioned install
 * folder, then in assemblies. Because the library fixes its view of the environment in statics,
 * the lookups run in a fresh application domain with the variables set before it is created and
 * removed after it is unloaded. The file also checks the path helpers and StreamUtil's stream
 * copy.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ResourceUtilTests
    {
        [Fact]
        public void ResourceUtil_FindsResourcesInTheEnvironmentFoldersThenTheInstallFolderThenTheAssemblies()
        {
            using (var dir = new TempFolder())
            {
                // The same-named file sits in both folders, so its text shows which folder wins.
                // The install-only file shows that the install folder is searched when the
                // resource folder lacks a name.
                string resourceDir = Directory.CreateDirectory(Path.Combine(dir.Path, "res")).FullName;
                string installDir = Directory.CreateDirectory(Path.Combine(dir.Path, "install")).FullName;
                File.WriteAllText(Path.Combine(resourceDir, "both.txt"), "from res");
                File.WriteAllText(Path.Combine(installDir, "both.txt"), "from install");
                File.WriteAllText(Path.Combine(installDir, "only.txt"), "install only");
                // The library's own file is put into the resource path below, so an entry there
                // can name an assembly as well as a folder.
                string library = typeof(ResourceUtil).Assembly.Location;

                // Arguments are name and value pairs. The resource-path name carries a fixed
                // version suffix and the install-path name the running assembly's version.
                string[] found = RunInNewDomain(Find,
                    ResourceUtil.resourcePathEnvironmentVar + "_10.1.1.2", resourceDir + ";" + library,
                    NativeConfiguration.InstallPathEnvironmentVar + typeof(NativeConfiguration).Assembly.GetName().Version, installDir);

                // A found resource reads as its text, a bar and its base path. A name found
                // nowhere reads as 'null|null', since no location comes back either.
                Assert.Equal(string.Join("\n", new[]
                {
                    "from res|" + resourceDir,
                    "install only|" + installDir,
                    "BrokerDefinitions.apf|" + library,
                    "Texts.txt|Zentevik.EvvaVex.Platform.Stubs.dll",
                    "null|null",
                    resourceDir,
                    "null|null",
                    installDir,
                }), string.Join("\n", found));
            }
        }

        /// <summary>
        /// Runs inside the new domain, so every lookup sees only the variables set for it. The last
        /// entry reads PATH, whose first item is expected to be the install folder.
        /// </summary>
        private static string[] Find()
        {
            return new[]
            {
                Read("both.txt"),
                Read("only.txt"),
                Read("BrokerDefinitions.apf").Contains("BrokerDefinitions.xml") ? "BrokerDefinitions.apf|" + Located("BrokerDefinitions.apf") : "apf not read",
                Read("Texts.txt").Length > 0 ? "Texts.txt|" + Path.GetFileName(Located("Texts.txt")) : "Texts.txt empty",
                Read("nowhere.txt", typeof(ResourceUtilTests).Assembly),
                ResourceUtil.GetResourceBaseLocation("both.txt").TrimEnd(Path.DirectorySeparatorChar),
                // found nowhere and no fallback given: the information models' assembly (here the stand-ins) is asked last
                Read("nowhere.txt"),
                Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator)[0],
            };
        }

        private static string Located(string name)
        {
            ResourceBaseLocation location;
            ResourceUtil.GetResourceAsStream(name, null, false, out location).Close();
            return location.Path;
        }

        /// <summary>
        /// Returns the text, a bar and the base path with a folder's trailing separator trimmed.
        /// When no stream comes back it returns 'null|' followed by the location's path, or 'null'
        /// when there is no location.
        /// </summary>
        private static string Read(string name, Assembly fallback = null)
        {
            ResourceBaseLocation location;
            using (System.IO.Stream stream = ResourceUtil.GetResourceAsStream(name, fallback, false, out location))
            {
                if (stream == null)
                {
                    return "null|" + (location == null ? "null" : location.Path);
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd() + "|" + location.Path.TrimEnd(Path.DirectorySeparatorChar);
                }
            }
        }

        /// <summary>Runs the static <paramref name="job"/> in a new application domain, so that the library's statics (e.g. ResourceUtil's view of the given environment) start afresh; the environment is restored after.</summary>
        internal static string[] RunInNewDomain(Func<string[]> job, params string[] variables)
        {
            // PATH is saved because the lookup in the new domain puts the install folder in front
            // of it. Environment variables belong to the whole process, not to one domain.
            string path = Environment.GetEnvironmentVariable("PATH");
            for (int i = 0; i < variables.Length; i += 2)
            {
                // The array must hold an even count, read as name then value.
                Environment.SetEnvironmentVariable(variables[i], variables[i + 1]);
            }
            // Copying the current domain's setup lets the new domain load the same assemblies.
            AppDomain domain = AppDomain.CreateDomain("resources", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The job crosses into the domain as stored data. The string array it returns
                // comes back the same way under 'result'.
                domain.SetData("job", job);
                domain.DoCallBack(RunJob);
                return (string[])domain.GetData("result");
            }
            finally
            {
                // The domain is unloaded before the variables are removed. Setting a variable to
                // null deletes it.
                AppDomain.Unload(domain);
                for (int i = 0; i < variables.Length; i += 2)
                {
                    Environment.SetEnvironmentVariable(variables[i], null);
                }
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>
        /// Executes in the new domain: it fetches the stored job, calls it and stores the array for
        /// the caller to read.
        /// </summary>
        private static void RunJob()
        {
            AppDomain.CurrentDomain.SetData("result", ((Func<string[]>)AppDomain.CurrentDomain.GetData("job"))());
        }

        [Fact]
        public void FilePaths_AreJoinedAndCutWithTheSeparatorOfThisSystem()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("c.txt", "c");
                Assert.Equal(file, ResourceUtil.ConcatDirAndFileName(dir.Path, "c.txt"));
                using (System.IO.Stream stream = ResourceBaseDir.GetStreamFromPath(dir.Path, "c.txt"))
                {
                    Assert.NotNull(stream);
                }
                Assert.Equal(dir.Path, ResourceUtil.GetFileDir(file));
                // GetFileDir also cuts at a backslash, whatever the system's own separator is.
                Assert.Equal(dir.Path, ResourceUtil.GetFileDir(dir.Path + "\\c.txt"));
            }
        }

        [Fact]
        public void StreamUtil_CopiesTheWholeStreamFromItsStartInBlocks()
        {
            var bytes = new byte[40000];
            // A fixed seed gives the same 40000 bytes on every run.
            new Random(7).NextBytes(bytes);
            using (var input = new MemoryStream(bytes))
            using (var output = new StreamOnByteArray(16))
            {
                // Starting at position 123 shows the copy rewinds to the beginning. The 16 given
                // to the output is far below the data size.
                input.Position = 123;
                StreamUtil.StreamToByteOutputStream(input, output);
                Assert.Equal(bytes, output.WrittenBytes);
            }
        }
    }
}
