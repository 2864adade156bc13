using System;
using System.IO;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>Test steps: what the log file (<see cref="LogUtility.LogFile"/>) got during a test.</summary>
    internal static class LogSteps
    {
        /// <summary>The log file's length now; 0 while there is none.</summary>
        public static long Length()
        {
            // With no file yet this answers 0, so a later Since(0) reads all the file gets from
            // then on.
            return File.Exists(LogUtility.LogFile) ? new FileInfo(LogUtility.LogFile).Length : 0;
        }

        /// <summary>What the log file got since it was <paramref name="offset"/> bytes long.</summary>
        public static string Since(long offset)
        {
            if (!File.Exists(LogUtility.LogFile))
            {
                return "";
            }
            // ReadWrite sharing keeps this open from failing while the logger still holds the file
            // for writing.
            using (var stream = new FileStream(LogUtility.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // An offset beyond a shorter file is clamped to its end, giving an empty string.
                stream.Seek(Math.Min(offset, stream.Length), SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
