/*
 * Checks VMInfo's memory figures against the SystemInfo cockpit provider's text, and checks the
 * process info that LogInfo writes to the log.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class VMInfoTests
    {
        /// <summary>
        /// Finds a line that begins, after any spaces, with the name followed by spaces, a number
        /// and a space, and returns that number; Multiline lets ^ match at the start of every line.
        /// The name goes into the pattern unescaped, so it must not hold regex special characters.
        /// </summary>
        private static ulong Value(string info, string name)
        {
            Match m = Regex.Match(info, @"^\s*" + name + @"\s+(\d+)\s", RegexOptions.Multiline);
            Assert.True(m.Success, name + " missing in:\n" + info);
            return ulong.Parse(m.Groups[1].Value);
        }

        [Fact]
        public void VMInfo_SystemInfoProviderReportsTheMachinesMemoryAndProcessors()
        {
            Assert.True(VMInfo.GetVirtualMemoryTotal(out ulong total));
            Assert.True(VMInfo.GetVirtualMemoryAvailable(out ulong available));
            // Available memory must be at least 1 and at most the total.
            Assert.InRange(available, 1UL, total);

            string info = PublishedCockpitInfoProviders.GetAllProviders().Single(p => p.ShortName == "SystemInfo").Info(false);

            Assert.Equal((ulong)Environment.SystemPageSize, Value(info, "PageSize"));
            Assert.True(Value(info, "MaxApplicationAddress") > Value(info, "MinApplicationAddress"), info);
            Assert.InRange(Value(info, "NumberOfProcessors"), 1UL, 4096UL);
            Assert.InRange(Value(info, "AvailPhys"), 1UL, Value(info, "TotalPhys"));
            // The provider's TotalVirtual line must match GetVirtualMemoryTotal.
            Assert.Equal(total, Value(info, "TotalVirtual"));
        }

        [Fact]
        public void LogInfo_LogsTheBuildInfoAndTheSettingsOfTheProcess()
        {
            Assert.True(BootStrap.Init());
            long start = LogSteps.Length();

            VMInfo.LogInfo();

            // Only the log text written after the position noted before LogInfo is checked.
            string logged = LogSteps.Since(start);
            // The text is cut at "Started process" so that the ^ anchor in the pattern below
            // starts at the info block.
            string info = logged.Substring(logged.IndexOf("Started process     : ", StringComparison.Ordinal));
            // the log service writes each entry as one line: the line breaks of the text become spaces
            Assert.Matches(@"^Started process     : \S+\s+Product              : Zentevik\.EvvaVex\.Private\.Base\.Utilities\s+Product version      : 10\.1\.1\.2\s", info);
            Assert.Contains("Check Public keys    : False", info);
            // The line separator is logged as the hex codes of its characters, two digits each:
            // "0A" for "\n", "0D0A" for "\r\n".
            Assert.Contains("Line separator       : " + string.Concat(Environment.NewLine.Select(c => ((int)c).ToString("X2"))), info);
            Assert.Contains("Process bit-size     : " + IntPtr.Size * 8, info);

            // EnvInfo lists each variable as NAME=value followed by a line break.
            Assert.Contains("PATH=" + Environment.GetEnvironmentVariable("PATH") + Environment.NewLine, VMInfo.EnvInfo);
        }
    }
}
