/*
 * Copies the library holding IHEYr4 into a temporary folder and runs AuditSchemaSerializer.exe on
 * that copy in a separate process. It then checks that a serializer assembly was written beside
 * the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Audit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AuditSchemaSerializerTests
    {
        [Fact]
        public void Main_WritesTheSerializerAssemblyBesideTheGivenAssembly()
        {
            using (var dir = new TempFolder())
            {
                string library = dir.File(Path.GetFileName(typeof(IHEYr4).Assembly.Location));
                File.Copy(typeof(IHEYr4).Assembly.Location, library);
                // Run as its own process: inside this one the library is already loaded from elsewhere.
                var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuditSchemaSerializer.exe"),
                    "/assembly:\"" + library + "\" /type:" + typeof(IHEYr4).FullName) { UseShellExecute = false, WorkingDirectory = dir.Path };
                using (Process process = Process.Start(start))
                {
                    // The run may take up to two minutes (120000 ms), and exit code 0 means
                    // success.
                    Assert.True(process.WaitForExit(120000));
                    Assert.Equal(0, process.ExitCode);
                }

                // The output is named after the input file with ".AuditSerializers.dll" appended.
                // It holds the generated IHEYr4Serializer in the namespace that
                // XmlSerializer-generated assemblies use.
                Type serializer = System.Reflection.Assembly.LoadFile(dir.File(Path.GetFileNameWithoutExtension(library) + ".AuditSerializers.dll"))
                    .GetType("Microsoft.Xml.Serialization.GeneratedAssembly.IHEYr4Serializer");
                Assert.NotNull(serializer);
            }
        }
    }
}
