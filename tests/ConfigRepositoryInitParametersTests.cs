using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ConfigRepositoryInitParametersTests
    {
        /// <summary>
        /// Runs in an application domain of its own: the parameters are read once per domain, and this process's
        /// domain keeps those of the embedded file.
        /// </summary>
        public sealed class WithoutTheFile : MarshalByRefObject
        {
            /// <summary>
            /// Writes the registry key into a private store, points the bootstrap at an assembly
            /// without the file, and returns the four values as read in this domain.
            /// </summary>
            public string[] Run(string registryStore)
            {
                // Mono runs no module initializer in a new domain by itself: run TestSetup's here
                RuntimeHelpers.RunModuleConstructor(typeof(WithoutTheFile).Module.ModuleHandle);

                // Mono keeps HKEY_LOCAL_MACHINE in the folder MONO_REGISTRY_PATH names (read once per domain)
                string before = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryStore);
                try
                {
                    // These values stand in for the embedded file. No CLSID value is written, so
                    // ConfigCLSID falls back to its default.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PMS\MIP\ConfigRepository\InitParameters"))
                    {
                        key.SetValue("LogRepositoryCLSID", "RegistryLoggingRepository");
                        key.SetValue("ConfigurationFile", "RegistrySetup.xml");
                        key.SetValue("DataDictionaryIndexFile", "Dictionaries.idx");
                    }

                    // the parameters come from an assembly that has no ConfigRepositoryInitParameters.txt
                    BootStrapSettings.RetrieveFromAssembly = true;
                    BootStrapSettings.AssemblyToRetrieveFrom = typeof(Assert).Assembly;
                    return new[]
                    {
                        ConfigRepositoryInitParameters.LoggingCLSID,
                        ConfigRepositoryInitParameters.ConfigCLSID,
                        ConfigRepositoryInitParameters.ConfigurationFile,
                        ConfigRepositoryInitParameters.DataDictionaryIndexFile,
                    };
                }
                finally
                {
                    // Environment variables belong to the process, not the domain, so the old
                    // value is put back even when reading throws.
                    Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", before);
                }
            }
        }

        [Fact]
        public void ConfigRepositoryInitParameters_AreReadFromTheEmbeddedFile()
        {
            // SetupRegistry.xml comes only from the file (or the registry key, absent here), not from the defaults.
            Assert.Equal("TestLoggingRepository", ConfigRepositoryInitParameters.SimpleLoggingCLSID);
            Assert.Equal("ConfigDataRepository", ConfigRepositoryInitParameters.ConfigCLSID);
            Assert.Equal("SetupRegistry.xml", ConfigRepositoryInitParameters.ConfigurationFile);
            // The embedded file names no index file, and the value stays null.
            Assert.Null(ConfigRepositoryInitParameters.DataDictionaryIndexFile);
            Assert.Equal("LogConfig.xml", ConfigRepositoryInitParameters.LrcConfigFile);
        }

        [Fact]
        public void ConfigRepositoryInitParameters_WithoutTheFileComeFromTheRegistryKeyElseTheDefaults()
        {
            using (var dir = new TempFolder())
            {
                // The new domain takes the current setup, so it resolves the same assemblies.
                AppDomain domain = AppDomain.CreateDomain("initparameters", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    // Run executes in the new domain through a proxy; only the string array comes
                    // back.
                    var run = (WithoutTheFile)domain.CreateInstanceAndUnwrap(typeof(WithoutTheFile).Assembly.FullName, typeof(WithoutTheFile).FullName);
                    string[] seen = run.Run(dir.Path);

                    Assert.Equal("RegistryLoggingRepository", seen[0]);
                    // the key names no CLSID: the default
                    Assert.Equal("ConfigDataRepository", seen[1]);
                    Assert.Equal("RegistrySetup.xml", seen[2]);
                    Assert.Equal("Dictionaries.idx", seen[3]);
                }
                finally
                {
                    // Statics set in the other domain, such as BootStrapSettings, stay there and
                    // are released with it.
                    AppDomain.Unload(domain);
                }
            }
        }
    }
}
