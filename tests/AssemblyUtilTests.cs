/*
 * Checks how AssemblyUtil finds types, namespaces, embedded resources and assemblies. It also
 * checks how AssemblyUtil reads and completes the comma-separated parts of an assembly's full
 * name.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AssemblyUtilTests
    {
        [Fact]
        public void AssemblyUtil_FindsTypesAndResourcesThroughTheEmbeddedItemLocations()
        {
            Assembly library = typeof(AssemblyUtil).Assembly;
            string libraryName = library.GetName().Name;

            Assert.Same(typeof(Factory), AssemblyUtil.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory"));
            // A type is found by its plain name, by its assembly-qualified name, and also when it
            // lives in the framework. An unknown name gives null rather than an exception.
            Assert.Same(typeof(Factory), AssemblyUtil.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Factory, " + library.FullName));
            Assert.Same(typeof(string), AssemblyUtil.GetType("System.String"));
            Assert.Null(AssemblyUtil.GetType("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Nonexisting"));
            Assert.Contains(AssemblyUtil.GetAssembliesForNamespace("Zentevik.EvvaVex.Private.Base.Utilities.Brokering"),
                name => AssemblyUtil.GetShortAssemblyName(name) == libraryName);

            // The resource is found by its file name alone, and a missing one gives null.
            using (System.IO.Stream stream = AssemblyUtil.GetResourceAsStream("BrokerDefinitions.apf"))
            using (var reader = new StreamReader(stream))
            {
                Assert.Contains("BrokerDefinitions.xml", reader.ReadToEnd());
            }
            Assert.Null(AssemblyUtil.GetResourceAsStream("Nonexisting.txt"));

            Assert.Same(library, AssemblyUtil.Load(library.FullName));
            Assert.Same(library, AssemblyUtil.LoadFrom(library.Location));
            // Load also accepts a file path, and all three ways return the same Assembly instance.
            Assert.Same(library, AssemblyUtil.Load(library.Location));
        }

        [Fact]
        public void NameParts_AreReadFromAFullAssemblyName_AndCompletedWithTheDefaultsOfThisLibrary()
        {
            const string full = "Some.Assembly, Version=10.1.1.2, Culture=neutral, PublicKeyToken=223d991ebf2e6ef5";
            Assert.Equal("Some.Assembly", AssemblyUtil.GetShortAssemblyName(full));
            Assert.Equal("10.1.1.2", AssemblyUtil.GetVersion(full));
            Assert.Equal("neutral", AssemblyUtil.GetCulture(full));
            Assert.Equal("223d991ebf2e6ef5", AssemblyUtil.GetPublicKeyToken(full));
            Assert.Null(AssemblyUtil.GetVersion("Some.Assembly"));
            Assert.Equal("Some.Assembly", AssemblyUtil.GetShortAssemblyName("Some.Assembly"));
            // a term inside the short name is no name part
            Assert.Null(AssemblyUtil.GetVersion("Zentevik.EvvaVex.VersionControl"));
            // A short name containing "Culture" does not hide the real Culture part that follows
            // it.
            Assert.Equal("neutral", AssemblyUtil.GetCulture("X.CultureSupport, Version=1.0.0.0, Culture=neutral"));

            // A name that already has all four parts is returned unchanged.
            Assert.Equal(full, AssemblyUtil.CompleteAssemblyName(full));
            // For a bare short name, Culture and PublicKeyToken are filled in from the executing
            // library's own values. The expected Version is the one of the full name above.
            Assert.Equal("Some.Assembly, Version=10.1.1.2, Culture=" + AssemblyUtil.ExecutingAssemblyCulture
                + ", PublicKeyToken=" + AssemblyUtil.ExecutingAssemblyPublicKeyToken, AssemblyUtil.CompleteAssemblyName("Some.Assembly"));
        }
    }
}
