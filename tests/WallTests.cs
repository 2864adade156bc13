/*
 * Checks that WallLoader, with BackDoors on, reads the Wall file in the current directory into the
 * root Wall, and that the other .apf file in that folder is not read.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel; this test changes process-wide
    /// state, namely the current directory and SystemConstants.BackDoors.
    /// </summary>
    [Collection("Logging settings")]
    public class WallTests
    {
        [Fact]
        public void WallLoader_ReadsAcpWallFilesWhenBackDoorsAreOn()
        {
            Assert.True(BootStrap.Init());
            using (var dir = new TempFolder())
            {
                // Each entry is a name, a type and a value; a Wall entry holds entries between
                // braces that become a sub-wall, which the Ratio lookup under WallTestsSub reads
                // back as 0.5.
                dir.File("test-acpwall.apf",
                    "# wall of WallTests\n" +
                    "WallTestsName string 'from file'\n" +
                    "WallTestsCount int 7\n" +
                    "WallTestsSub Wall {\n" +
                    "  Ratio double 0.5\n" +
                    "}\n" +
                    "WallTestsAfter long 12345678901\n");
                dir.File("other.apf", "WallTestsIgnored string x\n");

                string cwd = Environment.CurrentDirectory;
                // Both settings are process-wide, so they are restored in the finally block even
                // if Init throws.
                bool backDoors = SystemConstants.BackDoors;
                try
                {
                    // the search path of the Wall files ends with ".", the current directory
                    Environment.CurrentDirectory = dir.Path;
                    SystemConstants.BackDoors = true;
                    WallLoader.Init();
                }
                finally
                {
                    SystemConstants.BackDoors = backDoors;
                    Environment.CurrentDirectory = cwd;
                }

                Assert.Equal("from file", Wall.RootGetString("WallTestsName", null));
                Assert.Equal(7, Wall.RootGetInt("WallTestsCount", 0));
                Assert.Equal(0.5, Wall.RootGetDouble("WallTestsSub", "Ratio", 0));
                // 12345678901 is too large for an int, so the file's long type has to be kept.
                Assert.Equal(12345678901L, Wall.RootGetLong("WallTestsAfter", 0));
                // Written to other.apf, so it must not be in the root Wall.
                Assert.Null(Wall.RootGetString("WallTestsIgnored", null));
            }
        }
    }
}
