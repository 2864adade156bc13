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
            // SystemConstants is set up once per application domain, so it is read in a fresh one.
            using (var dir = new TempFolder())
            {
                string oldTemp = Environment.GetEnvironmentVariable("MIPTEMP");
                string oldSecure = Environment.GetEnvironmentVariable("MIPSECURE");
                Environment.SetEnvironmentVariable("MIPTEMP", dir.Path);
                Environment.SetEnvironmentVariable("MIPSECURE", "1");
                AppDomain domain = AppDomain.CreateDomain("SystemConstantsTests", null,
                    new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(SystemConstantsTests).Assembly.Location) });
                try
                {
                    domain.DoCallBack(ReadSystemConstants);
                    string sep = Path.DirectorySeparatorChar.ToString();
                    Assert.Equal(dir.Path, domain.GetData("tempPath"));
                    Assert.Equal(dir.Path + sep + "acpLogging", domain.GetData("loggingPath"));
                    Assert.Equal(dir.Path + sep + "acpWall;.", domain.GetData("acpWallSearchPath"));
                    Assert.Equal("SetupRegistry.xml", domain.GetData("configurationFileName"));
                    Assert.Equal(dir.Path, domain.GetData("MIPTEMP"));
                    Assert.Equal(false, domain.GetData("BackDoors")); // MIPSECURE keeps the back doors shut
                }
                finally
                {
                    AppDomain.Unload(domain);
                    Environment.SetEnvironmentVariable("MIPTEMP", oldTemp);
                    Environment.SetEnvironmentVariable("MIPSECURE", oldSecure);
                }
            }
        }

        private static void ReadSystemConstants()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            domain.SetData("tempPath", SystemConstants.tempPath);
            domain.SetData("loggingPath", SystemConstants.loggingPath);
            domain.SetData("acpWallSearchPath", SystemConstants.acpWallSearchPath);
            domain.SetData("configurationFileName", SystemConstants.configurationFileName);
            domain.SetData("MIPTEMP", Environment.GetEnvironmentVariable("MIPTEMP"));
            SystemConstants.BackDoors = true;
            domain.SetData("BackDoors", SystemConstants.BackDoors);
        }
    }
}
