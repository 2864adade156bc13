/*
 * Tests the table that maps log originator ids to namespaces and back. One test loads the built-in
 * table from the resource and checks that each LogEvent class resolves to its own namespace.
 * Another reads originator files from an install folder named by an environment variable, in a
 * fresh domain. A third adds files and streams directly, with and without their events. Unknown
 * ids give null and unknown namespaces give -1.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class LogOriginatorIdsTests
    {
        [Fact]
        public void LoadedOriginatorsMapIdsToNamespacesAndBack()
        {
            // -1 is the answer for a namespace with no id, checked here before anything is loaded.
            Assert.Equal(-1, LogOriginatorIds.GetOriginatorId("No.Such.Namespace"));
            LogOriginatorIds.LoadOriginatorsFromResource();

            Assert.Equal("Zentevik.EvvaVex.Private.Base.Utilities.Brokering", LogOriginatorIds.GetNameSpace(70054));
            Assert.Equal(70060, LogOriginatorIds.GetOriginatorId("Zentevik.EvvaVex.Private.Base.Utilities.Metrics"));
            Assert.Null(LogOriginatorIds.GetNameSpace(12345));

            // every LogEvent class of the library is listed under its own originator id
            Assert.Equal("Zentevik.EvvaVex.Private.Base.Utilities.Stream", LogOriginatorIds.GetNameSpace(70061));
            // Finds every class named LogEvent that derives from BaseLogEvent and takes its first
            // static field holding a BaseLogEvent; that event's OriginatorId must map back to the
            // class's namespace.
            foreach (Type type in typeof(BaseLogEvent).Assembly.GetTypes().Where(t => t.Name == "LogEvent" && t.IsSubclassOf(typeof(BaseLogEvent))))
            {
                FieldInfo field = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).First(f => typeof(BaseLogEvent).IsAssignableFrom(f.FieldType));
                Assert.Equal(type.Namespace, LogOriginatorIds.GetNameSpace(((BaseLogEvent)field.GetValue(null)).OriginatorId));
            }
        }

        [Fact]
        public void LoadedOriginatorsStay_AndInitReadsTheInstalledOriginatorFiles()
        {
            // first use of the namespace table after loading, in a fresh domain: the loaded ids stay
            Assert.Equal(new[] { "70060", "Zentevik.EvvaVex.Private.Base.Utilities.Brokering" }, ResourceUtilTests.RunInNewDomain(LoadThenLookUp));

            using (var dir = new TempFolder())
            {
                // Init looks for originator files under Logging/Resolver/Originators beneath the
                // install folder, and the expected LogOriginatorIdsNames is this folder joined
                // with the pattern *.xml.
                string originators = Directory.CreateDirectory(Path.Combine(dir.Path, "Logging", "Resolver", "Originators")).FullName;
                File.WriteAllText(Path.Combine(originators, "mine.xml"), "<Originators><Originator ID=\"99603\" Namespace=\"Tests.Installed\" /></Originators>");
                // The last two arguments name an environment variable, built from the install-path
                // prefix plus this assembly's version, and give it the temporary folder as its
                // value.
                Assert.Equal(new[] { Path.Combine(originators, "*.xml"), "Tests.Installed" }, ResourceUtilTests.RunInNewDomain(InitFromInstallDir,
                    NativeUtilities.NativeConfiguration.InstallPathEnvironmentVar + typeof(LogOriginatorIds).Assembly.GetName().Version, dir.Path));
            }
        }

        private static string[] LoadThenLookUp()
        {
            LogOriginatorIds.LoadOriginatorsFromResource();
            return new[] { LogOriginatorIds.GetOriginatorId("Zentevik.EvvaVex.Private.Base.Utilities.Metrics").ToString(), LogOriginatorIds.GetNameSpace(70054) };
        }

        private static string[] InitFromInstallDir()
        {
            // After Init, LogOriginatorIdsNames reports the file pattern it read, and 99603
            // resolves to the installed file's namespace.
            LogOriginatorIds.Init();
            return new[] { LogOriginatorIds.LogOriginatorIdsNames, LogOriginatorIds.GetNameSpace(99603) };
        }

        [Fact]
        public void AddOriginators_MapsTheIdsOfAnOriginatorFileAndRegistersItsEvents()
        {
            Assert.Equal(-1, LogOriginatorIds.GetOriginatorId("Tests.OriginatorFile"));
            using (var dir = new TempFolder())
            {
                // two events with one id: the second registration is reported, so the events were loaded
                string file = dir.File("originators.xml",
                    "<Originators><Originator ID=\"99601\" Namespace=\"Tests.OriginatorFile\">"
                    + "<Event ID=\"1\" EventName=\"first\" /><Event ID=\"1\" EventName=\"second\" />"
                    + "</Originator></Originators>");
                // ExceptionString is cleared first, so only the report from this load is searched.
                BaseLogEvent.ExceptionString = string.Empty;
                // The true argument loads the file's events as well, and the two events with ID 1
                // produce the "redefined" report.
                LogOriginatorIds.AddOriginators(new FileInfo(file), true);

                Assert.Equal("Tests.OriginatorFile", LogOriginatorIds.GetNameSpace(99601));
                Assert.Equal(99601, LogOriginatorIds.GetOriginatorId("Tests.OriginatorFile"));
                Assert.Contains("99601.1 'first' redefined as 'second'", BaseLogEvent.ExceptionString);
            }

            // from a stream without its events; an id already mapped is refused
            BaseLogEvent.ExceptionString = string.Empty;
            // Lowercase element names are read too, and false skips the events, so the duplicate
            // ID 1 gives no report.
            LogOriginatorIds.AddOriginators(new MemoryStream(Encoding.UTF8.GetBytes(
                "<originators><originator ID=\"99602\" Namespace=\"Tests.OriginatorStream\">"
                + "<event ID=\"1\" EventName=\"a\" /><event ID=\"1\" EventName=\"b\" /></originator></originators>")), false);
            Assert.Equal(99602, LogOriginatorIds.GetOriginatorId("Tests.OriginatorStream"));
            Assert.Equal(string.Empty, BaseLogEvent.ExceptionString);
            // Mapping 99602 again, under another namespace, must throw exactly a SystemException.
            Assert.Throws<System.SystemException>(() => LogOriginatorIds.AddOriginators(new MemoryStream(Encoding.UTF8.GetBytes(
                "<Originators><Originator ID=\"99602\" Namespace=\"Tests.Other\" /></Originators>")), false));
        }
    }
}
