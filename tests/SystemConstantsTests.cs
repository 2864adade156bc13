/*
 * Checks which paths and flags SystemConstants takes from the MIPTEMP and MIPSECURE environment
 * variables, and from a constants file named by ACP_CONSTANTS_LOCATION. Each test sets the
 * variables and runs a reader delegate inside a new AppDomain. The reader copies the values into
 * that domain's data slots, and the check reads them from outside. The domain is then unloaded and
 * the variables are restored.
 */
using System;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class SystemConstantsTests
    {
        [Fact]
        public void SystemConstants_TakesItsPathsFromMipTempAndItsFlagsFromTheEnvironment()
        {
            using (var dir = new TempFolder())
            {
                ReadInFreshDomain(dir.Path, "1", ReadSystemConstants, domain =>
                {
                    string sep = Path.DirectorySeparatorChar.ToString();
                    // tempPath is MIPTEMP itself. The logging path and the wall search path are
                    // built under it with the platform's separator, and the wall search path is
                    // followed by ";.".
                    Assert.Equal(dir.Path, domain.GetData("tempPath"));
                    Assert.Equal(dir.Path + sep + "acpLogging", domain.GetData("loggingPath"));
                    Assert.Equal(dir.Path + sep + "acpWall;.", domain.GetData("acpWallSearchPath"));
                    Assert.Equal("SetupRegistry.xml", domain.GetData("configurationFileName"));
                    Assert.Equal(dir.Path, domain.GetData("MIPTEMP"));
                    Assert.Equal(false, domain.GetData("BackDoors")); // MIPSECURE keeps the back doors shut
                });
            }
        }

        [Fact]
        public void SystemConstants_ReadsTheSettingsAfterAnOsLineOfThisOsFromTheConstantsFile()
        {
            using (var dir = new TempFolder())
            {
                // Writes a constants file whose os= line holds this platform's PlatformID name,
                // such as Win32NT, followed by the settings it governs. The environment variable
                // then points to that file.
                Environment.SetEnvironmentVariable("ACP_CONSTANTS_LOCATION", dir.File("SystemConstants.apf",
                    "os=" + Environment.OSVersion.Platform + "\nloggingPath=" + dir.Path + "\nacpWallSearchPath=wall\n"));
                try
                {
                    // MIPSECURE is cleared here, unlike the "1" of the first test, and the reader
                    // that opens the back doors is used.
                    ReadInFreshDomain(dir.Path, null, ReadSystemConstantsWithBackDoors, domain =>
                    {
                        Assert.Equal(dir.Path, domain.GetData("loggingPath"));
                        Assert.Equal("wall", domain.GetData("acpWallSearchPath"));
                    });
                }
                finally
                {
                    // The variable is cleared in finally, so the file path does not leak into
                    // other tests even when an assertion fails.
                    Environment.SetEnvironmentVariable("ACP_CONSTANTS_LOCATION", null);
                }
            }
        }

        /// <summary>SystemConstants is set up once per application domain, so it is read in a fresh one.</summary>
        private static void ReadInFreshDomain(string mipTemp, string mipSecure, CrossAppDomainDelegate read, Action<AppDomain> check)
        {
            // The previous values are kept so that finally can restore them after the domain is
            // gone.
            string oldTemp = Environment.GetEnvironmentVariable("MIPTEMP");
            string oldSecure = Environment.GetEnvironmentVariable("MIPSECURE");
            Environment.SetEnvironmentVariable("MIPTEMP", mipTemp);
            Environment.SetEnvironmentVariable("MIPSECURE", mipSecure);
            // ApplicationBase is the folder of this test assembly, so the new domain can load it
            // and run the delegate's methods.
            AppDomain domain = AppDomain.CreateDomain("SystemConstantsTests", null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(SystemConstantsTests).Assembly.Location) });
            try
            {
                // The delegate runs inside the new domain. Its SystemConstants statics are
                // separate from this domain's, so results come back only through SetData and
                // GetData.
                domain.DoCallBack(read);
                check(domain);
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MIPTEMP", oldTemp);
                Environment.SetEnvironmentVariable("MIPSECURE", oldSecure);
            }
        }

        /// <summary>The constants file is read only with the back doors open, i.e. when the platform's test assembly loads: its name is resolved to this assembly.</summary>
        private static void ReadSystemConstantsWithBackDoors()
        {
            // The handler returns null for any other name, which leaves normal resolution to go
            // on. It must be installed before ReadSystemConstants first touches SystemConstants.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                args.Name.StartsWith("Zentevik.EvvaVex.Private.Tests.Base.Alpha.Component,") ? typeof(SystemConstantsTests).Assembly : null;
            ReadSystemConstants();
        }

        private static void ReadSystemConstants()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            // Reading the first static member sets SystemConstants up in this domain.
            domain.SetData("tempPath", SystemConstants.tempPath);
            domain.SetData("loggingPath", SystemConstants.loggingPath);
            domain.SetData("acpWallSearchPath", SystemConstants.acpWallSearchPath);
            domain.SetData("configurationFileName", SystemConstants.configurationFileName);
            domain.SetData("MIPTEMP", Environment.GetEnvironmentVariable("MIPTEMP"));
            // The flag is set to true and then read back. The first test's false shows that the
            // setting does not take effect while MIPSECURE is set.
            SystemConstants.BackDoors = true;
            domain.SetData("BackDoors", SystemConstants.BackDoors);
        }
    }
}
