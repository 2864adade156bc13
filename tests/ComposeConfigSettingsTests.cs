/*
 * Exercises ComposeConfigSettings against throwaway configuration files. Each test writes a
 * SetupRegistry.xml into a TempFolder and switches the process to it through
 * ConfigurationAccessLayerTests.UseConfiguration. It then initialises a composer with the access
 * layer's dictionary and composes the settings of a local and a remote node. The first test
 * composes the SCU side and checks the transfer defaults; the second composes the SCP side and
 * traces how the SOP/transfer-syntax pairs and timing values of the two nodes are merged. Both
 * switch back to the shipped SetupRegistry.xml before the temporary folder is deleted, because the
 * configuration is process-wide state shared by the whole Configuration collection.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.InformationModels.Dicom;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Joins the collection whose tests run one at a time, since each test replaces the process's
    /// configuration file.
    /// </summary>
    [Collection("Configuration")]
    public class ComposeConfigSettingsTests
    {
        [Fact]
        public void ComposeConfigSettings_ComposesTheSettingsOfALocalAndARemoteNode()
        {
            using (var dir = new TempFolder())
            {
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(
                    dir.File("SetupRegistry.xml", ConfigurationAccessLayerTests.Configuration));
                var compose = new ComposeConfigSettings();
                // Init receives the dictionary of the configuration just switched to; both tests
                // call it before any Compose method.
                compose.Init(cal.Dictionary);

                // Composes for the local node as SCU toward the node There, with a list of one SOP
                // class as the third argument.
                IDataObject settings = compose.ComposeDICOMNetworkSCURepositories(
                    cal.LocalDICOMNetworkRepository, cal.GetRepositoryDefinition("There"), new[] { "1.2.840.10008.5.1.4.1.1.4" });
                // Transfer settings neither node configures take their defaults.
                IDataObject toRemote = (IDataObject)settings.GetAttributeValue(DICOMTags.IMAGE_EXCHANGE_TO_THIS_REPOSITORY_ENABLED);
                Assert.Equal("TransferSettings", toRemote.Type);
                Assert.Equal("FALSE", DAIUtil.GetStringValue(toRemote, DICOMTags.STRICT_SIZE_CHECK));
                Assert.Equal("TRUE", DAIUtil.GetStringValue(toRemote, DICOMTags.CHECK_FT_HASH));
                Assert.NotNull(settings.GetAttributeValue(DICOMTags.REPOSITORY_COMPOSITE));
                // With a null local node the SCP compose fails with
                // ConfigComposeSettingsException.
                Assert.Throws<ConfigComposeSettingsException>(() => compose.ComposeDICOMNetworkSCPRepositories(null, cal.LocalDICOMNetworkRepository, null));

                // Switches back to the shipped file while the temporary one still exists, so the
                // process is not left on a file the TempFolder is about to delete.
                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }

        [Fact]
        public void ComposeConfigSettings_ScpComposeIntersectsTheLocalScpPairsWithTheRemoteScuPairs()
        {
            using (var dir = new TempFolder())
            {
                // The finally block restores the shipped configuration even when an assertion
                // fails part way.
                try
                {
                    // the local node as SCP: two pairs; the remote node as SCU asks for S1, S3 and S9 in T2 or T3
                    ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                        "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                        "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                        ConfigUtilTests.Repository("Here", "<Attribute Tag='300110B9' PMSVR='DATA_OBJECT_ARRAY'>" +
                            ConfigUtilTests.Pair("30011022", new[] { "S1", "S2" }, "30011020", new[] { "T1", "T2" }) +
                            ConfigUtilTests.Pair("30011022", new[] { "S3" }, "30011020", new[] { "T3" }) + "</Attribute>" +
                            ConfigUtilTests.Attribute("3001130D", "INT32", "30") + ConfigUtilTests.Attribute("3001132E", "INT32", "0") +
                            ConfigUtilTests.Attribute("30011320", "INT32", "20")) +
                        ConfigUtilTests.Repository("There", "<Attribute Tag='300110B8' PMSVR='DATA_OBJECT_ARRAY'>" +
                            ConfigUtilTests.Pair("30011021", new[] { "S1", "S3", "S9" }, "30011019", new[] { "T2", "T3" }) + "</Attribute>" +
                            ConfigUtilTests.Attribute("3001130D", "INT32", "45") + ConfigUtilTests.Attribute("3001132E", "INT32", "5") +
                            ConfigUtilTests.Attribute("30011320", "INT32", "10")) +
                        "</Children></DataObject></Children></DataObject>"));
                    var compose = new ComposeConfigSettings();
                    compose.Init(cal.Dictionary);

                    // The SOP argument is null here, so the tuples below follow only from the
                    // pairs of the two nodes.
                    IDataObject settings = compose.ComposeDICOMNetworkSCPRepositories(
                        cal.GetRepositoryDefinition("Here"), cal.GetRepositoryDefinition("There"), null);
                    var tuples = (IDataObjectArray)settings.GetAttributeValue(DICOMTags.PREFERRED_SOP_TX_TUPLE);
                    // Local pair one allows S1 and S2 in T1 or T2, and pair two allows S3 in T3;
                    // the remote asks for S1, S3 and S9 in T2 or T3. S1 keeps only T2 and S3 keeps
                    // T3. S2 is not asked for and S9 has no local pair, so two tuples remain, in
                    // local pair order.
                    Assert.Equal(2, tuples.NrOfElements);
                    Assert.Equal(new[] { "S1" }, DAIUtil.GetStringArrayValue(tuples[0], DICOMTags.SOP_CLASS_UID));
                    Assert.Equal(new[] { "T2" }, DAIUtil.GetStringArrayValue(tuples[0], DICOMTags.TRANSFER_SYNTAX_UID));
                    Assert.Equal(new[] { "S3" }, DAIUtil.GetStringArrayValue(tuples[1], DICOMTags.SOP_CLASS_UID));
                    Assert.Equal(new[] { "T3" }, DAIUtil.GetStringArrayValue(tuples[1], DICOMTags.TRANSFER_SYNTAX_UID));
                    // the smaller value that is not 0
                    Assert.Equal(30, DAIUtil.GetIntegerValue(settings, DICOMTags.COMMUNICATION_DELAY));
                    // The three INT32 attributes are 30/45, 0/5 and 20/10 on Here/There. The 0 is
                    // passed over, so 5 is taken for the second, and 10 is smaller than 20 for the
                    // third.
                    Assert.Equal(5, DAIUtil.GetIntegerValue(settings, DICOMTags.TIMEOUT_MARGIN));
                    Assert.Equal(10, DAIUtil.GetIntegerValue(settings, DICOMTags.RECONNECT_TIME_MINIMUM));

                    string[][] localSops = { new[] { "S1", "S2" }, new[] { "S3" } };
                    string[][] localTxs = { new[] { "T1", "T2" }, new[] { "T3" } };
                    // remote pairs the local ones allow as they are are taken unchanged
                    string[][] remoteSops = { new[] { "S2" } };
                    string[][] remoteTxs = { new[] { "T1" } };
                    // S2 in T1 fits inside local pair one as given, so the very same remote arrays
                    // come back, not new ones.
                    compose.IntersectCapabilities(localSops, localTxs, remoteSops, remoteTxs, out string[][] sops, out string[][] txs);
                    Assert.Same(remoteSops, sops);
                    Assert.Same(remoteTxs, txs);
                    // a remote pair without SOPs offers its transfer syntaxes for every local SOP
                    compose.IntersectCapabilities(localSops, localTxs, new string[][] { null }, new[] { new[] { "T1" } }, out sops, out txs);
                    Assert.Equal(new[] { new[] { "S1" }, new[] { "S2" } }, sops);
                    Assert.Equal(new[] { new[] { "T1" }, new[] { "T1" } }, txs);
                }
                finally
                {
                    // Restores the shipped configuration whatever the outcome, for the next test
                    // in the collection.
                    ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
                }
            }
        }
    }
}
