/*
 * Writes a temporary SetupRegistry.xml describing one DICOM network repository with two
 * connection-plugin entries and loads it through ConfigurationAccessLayerTests.UseConfiguration.
 * It checks that PluginUtil.InitConnectionPlugin creates and initialises the classes listed for a
 * requested context, returns null when none is listed, and fails when a class cannot be loaded. It
 * also checks that DisposePlugins disposes the plugins. The test class shares the "Configuration"
 * collection because it replaces the active configuration.
 */
using System;
using System.Collections;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>A connection plugin that a test configuration names: remembers its initialisation and disposal.</summary>
    public class RecordingConnectionPlugin : IConnectionPlugin, IDisposable
    {
        public string Initialized;
        public bool Disposed;

        public void Initialize(string repositoryId, IDataRepository repository, IDataRepositoryConnection connection, string context)
        {
            // The repository id and context are stored as "Node@dicom_scu", so the test can see
            // exactly which arguments arrived.
            Initialized = repositoryId + "@" + context;
        }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    [Collection("Configuration")]
    public class PluginUtilTests
    {
        /// <summary>
        /// Builds one plugin entry holding a context string and the plugin class names as a string
        /// array.
        /// </summary>
        private static string Plugins(string context, string className) =>
            "<DataObject Kind='DataObject' Type='ConnectionPlugin'>" +
            "<Attribute Tag='300F0004' PMSVR='STRING'><Value>" + context + "</Value></Attribute>" +
            "<Attribute Tag='300F0005' PMSVR='STRING_ARRAY'><Value>" + className + "</Value></Attribute></DataObject>";

        [Fact]
        public void PluginUtil_CreatesInitialisesAndDisposesTheConfiguredPluginsOfAContext()
        {
            using (var dir = new TempFolder())
            {
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                    "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
                    "<Attribute Name='RepositoryID'><Value>Node</Value></Attribute>" +
                    "<Attribute Tag='300F0003' PMSVR='DATA_OBJECT_ARRAY'>" +
                    Plugins("DICOM_SCU", typeof(RecordingConnectionPlugin).FullName + ", " + typeof(RecordingConnectionPlugin).Assembly.GetName().Name) +
                    Plugins("BROKEN", "No.Such.Plugin") +
                    "</Attribute></DataObject></Children></DataObject></Children></DataObject>"));
                IDataObject node = cal.GetRepositoryDefinition("Node");

                // The context is matched without regard to case: "dicom_scu" finds the "DICOM_SCU"
                // entry. It is passed on to Initialize exactly as given.
                ArrayList plugins = PluginUtil.InitConnectionPlugin(node, "Node", null, null, "dicom_scu");
                RecordingConnectionPlugin plugin = Assert.IsType<RecordingConnectionPlugin>(Assert.Single(plugins));
                Assert.Equal("Node@dicom_scu", plugin.Initialized);
                // A context with no entry gives null, not an empty list.
                Assert.Null(PluginUtil.InitConnectionPlugin(node, "Node", null, null, "DICOM_FILE"));
                // An unloadable class name fails with error code 6 instead of being skipped.
                Assert.Equal(6, Assert.Throws<FailException>(() => PluginUtil.InitConnectionPlugin(node, "Node", null, null, "BROKEN")).ErrorCode);

                PluginUtil.DisposePlugins(plugins);
                Assert.True(plugin.Disposed);

                // Switching back to the default SetupRegistry.xml keeps later tests from reading
                // this test's temporary configuration.
                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
