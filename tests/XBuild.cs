using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Resources;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Test helper: a temporary folder, deleted on dispose, its .resx files, and runs of Debian's xbuild, the MSBuild tasks' host here.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The random suffix gives each test its own folder, so concurrent tests never share
            // files.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evvavex-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        /// <summary>
        /// Returns the full path. Text is written only when given, so a call with no text just
        /// names a file for other code to create.
        /// </summary>
        public string File(string name, string text = null)
        {
            string file = System.IO.Path.Combine(Path, name);
            if (text != null)
            {
                System.IO.File.WriteAllText(file, text);
            }
            return file;
        }

        /// <summary>Writes a .resx file named <paramref name="name"/> holding the given string resources.</summary>
        public void WriteResx(string name, params (string Key, string Value)[] resources)
        {
            using (var writer = new ResXResourceWriter(File(name)))
            {
                foreach (var resource in resources)
                {
                    writer.AddResource(resource.Key, resource.Value);
                }
            }
        }

        /// <summary>Reads the .resx file named <paramref name="name"/> into a dictionary; each value must be a <typeparamref name="T"/>.</summary>
        public Dictionary<string, T> ReadResx<T>(string name)
        {
            var values = new Dictionary<string, T>();
            using (var reader = new ResXResourceReader(File(name)))
            {
                foreach (DictionaryEntry entry in reader)
                {
                    values[(string)entry.Key] = (T)entry.Value;
                }
            }
            return values;
        }

        /// <summary>Writes a project that loads <paramref name="taskType"/> from the library and runs <paramref name="targetBody"/>; returns xbuild's exit code and output.</summary>
        public int XBuild(Type taskType, string targetBody, out string output)
        {
            // The task is loaded by full type name from the assembly file under test, so xbuild
            // runs the code just built.
            string project = File("test.proj",
                "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\" DefaultTargets=\"Run\">" +
                "<UsingTask TaskName=\"" + taskType.FullName + "\" AssemblyFile=\"" + taskType.Assembly.Location + "\" />" +
                "<Target Name=\"Run\">" + targetBody + "</Target></Project>");
            // Relative paths in targetBody resolve against this folder.
            var start = new ProcessStartInfo("xbuild", "/nologo \"" + project + "\"")
            {
                WorkingDirectory = Path,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                // Both streams are read to the end before WaitForExit, so a full output pipe
                // cannot keep the child from exiting.
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public void Dispose()
        {
            // Only an IOException is ignored, for example a file still held open. In that case the
            // folder may stay behind.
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
