using System;
using System.Diagnostics;
using System.IO;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Test helper: a temporary folder, deleted on dispose, and runs of Debian's xbuild, the MSBuild tasks' host here.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evvavex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name, string text = null)
        {
            string file = System.IO.Path.Combine(Path, name);
            if (text != null)
            {
                System.IO.File.WriteAllText(file, text);
            }
            return file;
        }

        /// <summary>Writes a project that loads <paramref name="taskType"/> from the library and runs <paramref name="targetBody"/>; returns xbuild's exit code and output.</summary>
        public int XBuild(Type taskType, string targetBody, out string output)
        {
            string project = File("test.proj",
                "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\" DefaultTargets=\"Run\">" +
                "<UsingTask TaskName=\"" + taskType.FullName + "\" AssemblyFile=\"" + taskType.Assembly.Location + "\" />" +
                "<Target Name=\"Run\">" + targetBody + "</Target></Project>");
            var start = new ProcessStartInfo("xbuild", "/nologo \"" + project + "\"")
            {
                WorkingDirectory = Path,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
