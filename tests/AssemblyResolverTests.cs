/*
 * Saves an empty dynamic assembly carrying the library's version into a temporary install folder
 * and its x64 subfolder. It then points the versioned install-path environment variable at that
 * folder and checks that AssemblyResolver supplies the assembly once the runtime fails to find it.
 * The variable's earlier value, possibly null, is put back in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AssemblyResolverTests
    {
        [Fact]
        public void RegisterForAssemblyResolution_LoadsAMissingAssemblyOfThisVersionFromTheInstallFolder()
        {
            Version version = typeof(AssemblyResolver).Assembly.GetName().Version;
            // The variable name ends with the library's version, so each version has its own
            // install folder.
            string installVariable = NativeConfiguration.InstallPathEnvironmentVar + version;
            string installDir = Environment.GetEnvironmentVariable(installVariable);
            using (var dir = new TempFolder())
            {
                // an assembly of the library's version that the runtime cannot find by itself
                var probeName = new AssemblyName("ResolverProbe" + Guid.NewGuid().ToString("N")) { Version = version };
                // AssemblyBuilderAccess.Save writes the assembly into dir.Path. The GUID in its
                // name keeps any earlier load in this process from satisfying the request.
                AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(probeName, AssemblyBuilderAccess.Save, dir.Path);
                builder.DefineDynamicModule(probeName.Name, probeName.Name + ".dll");
                builder.Save(probeName.Name + ".dll");
                string x64Dir = Path.Combine(dir.Path, "x64");
                Directory.CreateDirectory(x64Dir);
                File.Copy(dir.File(probeName.Name + ".dll"), Path.Combine(x64Dir, probeName.Name + ".dll"));
                Environment.SetEnvironmentVariable(installVariable, dir.Path);
                try
                {
                    Assert.True(AssemblyResolver.RegisterForAssemblyResolution());
                    // Registering a second time also returns true.
                    Assert.True(AssemblyResolver.RegisterForAssemblyResolution());

                    Assembly resolved = Assembly.Load(probeName.Name + ", Version=" + version + ", Culture=neutral, PublicKeyToken=null");
                    Assert.Equal(probeName.Name, resolved.GetName().Name);
                    // The assembly is loaded from the x64 subfolder, which is the path
                    // NativeConfiguration.InstallPathX64 gives for this install folder.
                    Assert.Equal(Path.GetFullPath(NativeConfiguration.InstallPathX64), Path.GetDirectoryName(resolved.Location));

                    // another version is left to the runtime, which does not find it
                    Assert.Throws<FileNotFoundException>(() => Assembly.Load("ResolverProbeOther, Version=9.8.7.6, Culture=neutral, PublicKeyToken=null"));
                }
                finally
                {
                    Environment.SetEnvironmentVariable(installVariable, installDir);
                }
            }
        }
    }
}
