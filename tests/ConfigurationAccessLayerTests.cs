/*
 * Tests the ConfigurationAccessLayer both on configuration files written to temporary folders and
 * on the shipped SetupRegistry.xml. UseConfiguration is the shared switch: it sets the file on the
 * Factory's access layer and returns ConfigurationAccessLayer.Instance. As a result, every test
 * class in the Configuration collection reads the same process-wide configuration and must switch
 * back to the shipped file when done. The tests cover lookups of systems, nodes and performers,
 * storing and deleting objects in the file, and the failure on a file that does not exist.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>The tests that switch the process's configuration file run one at a time.</summary>
    [CollectionDefinition("Configuration", DisableParallelization = true)]
    public class ConfigurationCollection
    {
    }

    [Collection("Configuration")]
    public class ConfigurationAccessLayerTests
    {
        /// <summary>A configuration in the repository's data-object XML form: one system, two DICOM nodes.</summary>
        internal const string Configuration =
            "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='LocalDefaults'>" +
            "<Attribute Name='LocalSystemID'><Value>Sys1</Value></Attribute>" +
            "<Attribute Name='LocalDICOMRepositoryID'><Value>Here</Value></Attribute></DataObject>" +
            "<DataObject Kind='PersistentDataObject' Type='System'>" +
            "<Attribute Name='SystemID'><Value>Sys1</Value></Attribute>" +
            "<Attribute Name='ImplementationClassUID'><Value>1.2.3</Value></Attribute><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
            "<Attribute Name='RepositoryID'><Value>Here</Value></Attribute>" +
            "<Attribute Name='RepositoryType'><Value>DICOMNetworkRepository</Value></Attribute>" +
            "<Attribute Name='AETitle'><Value>HERE_AE</Value></Attribute>" +
            "<Attribute Name='HostName'><Value>localhost</Value></Attribute>" +
            "<Attribute Name='ServicePort'><Value>104</Value></Attribute></DataObject>" +
            "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
            "<Attribute Name='RepositoryID'><Value>There</Value></Attribute>" +
            "<Attribute Name='RepositoryType'><Value>DICOMNetworkRepository</Value></Attribute>" +
            "<Attribute Name='AETitle'><Value>THERE_AE</Value></Attribute>" +
            "<Attribute Name='IPAddress'><Value>127.0.0.1</Value></Attribute>" +
            "<Attribute Tag='30011032' PMSVR='STRING'><Value>true</Value></Attribute>" +
            "<Attribute Name='ServicePort'><Value>11112</Value></Attribute></DataObject>" +
            "</Children></DataObject></Children></DataObject>";

        /// <summary>Makes the process (and the Broker's access layer) use the configuration file; returns a new access layer on it.</summary>
        internal static ConfigurationAccessLayer UseConfiguration(string file)
        {
            // Setting the file here switches the configuration for the whole process; a file that
            // does not exist throws FailException and the configuration in use stays.
            Factory.ConfigurationAccessLayer.ConfigurationRepositoryFile = file;
            // Instance then reads the switched file; the performer test shows that NewInstance
            // returns this same object.
            return ConfigurationAccessLayer.Instance;
        }

        [Fact]
        public void ConfigurationAccessLayer_QueriesStoresAndDeletesInTheConfigurationFile()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("SetupRegistry.xml", Configuration);
                ConfigurationAccessLayer cal = UseConfiguration(file);

                // LocalSystem is the System object, whose attribute 805376101 holds Sys1.
                Assert.Equal("Sys1", DAIUtil.GetStringValue(cal.LocalSystem, 805376101u));
                Assert.Equal("1.2.3", ((IString)cal.GetSystemAttribute(0x00020012u, true)).Value);
                // Here is the local node, the one LocalDefaults names in LocalDICOMRepositoryID.
                Assert.Equal("Here", DAIUtil.GetStringValue(cal.LocalDICOMNetworkRepository, RepositoryID.Value));
                Assert.Equal("There", DAIUtil.GetStringValue(cal.GetDICOMNetworkRepository("THERE_AE"), RepositoryID.Value));
                // Host localhost with no IP and port 104 matches Here.
                Assert.Equal("Here", DAIUtil.GetStringValue(cal.GetDICOMNetworkRepository("localhost", null, 104u), RepositoryID.Value));
                // Port 11113 matches neither node (Here uses 104 and There 11112), so the result
                // is null although the host and the IP each match a node.
                Assert.Null(cal.GetDICOMNetworkRepository("localhost", "127.0.0.1", 11113u));
                // The remote list leaves out the local node, so only There remains, of the two
                // nodes counted below.
                Assert.Single(cal.RemoteDICOMNetworkRepositories);
                Assert.Equal(2, cal.GetRepositoryDefsOfType("DICOMNetworkRepository").Count);
                Assert.Null(cal.GetRepositoryDefinition("Nowhere"));

                // A new repository stored under the system is written to the file; deleting it removes it again.
                IDataObject added = DataItemsFactoryUtil.CreateDataObject("DICOMNetworkRepository");
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)added, RepositoryID.Value, "Added");
                IPersistentDataObject system = (IPersistentDataObject)cal.LocalSystem;
                // Storing under the System writes the file at once, as the read of the file just
                // after shows.
                cal.StoreObject(added, system, out IPersistentDataObject stored);
                Assert.Contains("Added", File.ReadAllText(file));
                // After the cache is cleared, Instance reads the file again, and the re-read
                // object keeps the ROID given at store time.
                cal.ClearCache();
                IPersistentDataObject reread = (IPersistentDataObject)ConfigurationAccessLayer.Instance.GetRepositoryDefinition("Added");
                Assert.Equal(stored.ROID, reread.ROID);
                // Deleting removes the object from the file and from later lookups.
                cal.DeleteObject(reread);
                Assert.DoesNotContain("Added", File.ReadAllText(file));
                Assert.Null(cal.GetRepositoryDefinition("Added"));

                UseConfiguration("SetupRegistry.xml");
            }
        }

        [Fact]
        public void ConfigurationRepositoryFile_ThatDoesNotExistFailsAndTheStartTakesTheShippedConfiguration()
        {
            try
            {
                // Starts from the shipped configuration, which defines RemoteDICOMNode, so the
                // check after the failed switch can find it.
                UseConfiguration("SetupRegistry.xml");
                // a misspelt name is no configuration; only the start's default name stands for the shipped one
                Assert.Throws<FailException>(() => UseConfiguration("SetupRegistyr.xml"));
                // the configuration in use stays in use
                Assert.NotNull(Factory.ConfigurationAccessLayer.GetRepositoryDefinition("RemoteDICOMNode"));
            }
            finally
            {
                // Re-initialises the repository before the shipped file is selected, then checks
                // that its LocalSystem carries the ID LocalSystem.
                ConfigurationAccessLayer.InitializeConfigRepository();
                Assert.Equal("LocalSystem", DAIUtil.GetStringValue(UseConfiguration("SetupRegistry.xml").LocalSystem, 805376101u));
            }
        }

        [Fact]
        public void ConfigurationAccessLayer_FindsPerformersByIdAndType()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("SetupRegistry.xml",
                    "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='System'>" +
                    "<Attribute Name='SystemID'><Value>Sys1</Value></Attribute><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='Performer'>" +
                    "<Attribute Name='PerformerID'><Value>P1</Value></Attribute>" +
                    "<Attribute Name='PerformerType'><Value>Printer</Value></Attribute></DataObject>" +
                    "<DataObject Kind='PersistentDataObject' Type='DICOMSCPPerformer'>" +
                    "<Attribute Name='PerformerID'><Value>SCP1</Value></Attribute>" +
                    "<Attribute Name='PerformerType'><Value>DICOMSCP</Value></Attribute></DataObject>" +
                    "</Children></DataObject></Children></DataObject>");
                try
                {
                    // The file is switched first, so the singleton taken below already reads the
                    // performer configuration.
                    UseConfiguration(file);
                    // the Broker's singleton access layer, the one the configuration was switched through
                    ConfigurationAccessLayer cal = ConfigurationAccessLayer.NewInstance();
                    Assert.Same(cal, ConfigurationAccessLayer.NewInstance());

                    // The object type is the data object's Type, not its PerformerType value.
                    Assert.Equal("DICOMSCPPerformer", cal.GetPerformerObjectType("SCP1").Type);
                    Assert.Null(cal.GetPerformerObjectType("Nobody"));
                    // By type, the match is on PerformerType: Printer finds P1, while Scanner
                    // matches nothing.
                    Assert.Equal("P1", DAIUtil.GetStringValue(cal.GetPerformerOfType("Printer"), PerformerID.Value));
                    Assert.Null(cal.GetPerformerOfType("Scanner"));
                    // One entry per performer: Performer and DICOMSCPPerformer.
                    Assert.Equal(2, cal.PerformerObjectTypes.Count);

                    Assert.Equal("Configuration", cal.Root.Type);
                }
                finally
                {
                    // Switches back to the shipped file before the temporary folder is removed.
                    UseConfiguration("SetupRegistry.xml");
                }
            }
        }
    }
}
