/*
 * Tests the static ConfigUtil helpers on configurations built as XML strings. They read single,
 * boolean and array values behind a flag: with false, a missing value gives null or false, and
 * with true, a missing or ill-typed value raises FailException. They also look up values in parent
 * objects, classify nodes and their broker contexts, and turn SOP/transfer-syntax pairs into lists
 * or maps. The internal builders Attribute, Pair and Repository produce the data-object XML the
 * configuration reader accepts, and ComposeConfigSettingsTests reuses them.
 */
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Configuration")]
    public class ConfigUtilTests
    {
        [Fact]
        public void ConfigUtil_ReadsValuesClassifiesNodesAndMapsSops()
        {
            using (var dir = new TempFolder())
            {
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(
                    dir.File("SetupRegistry.xml", ConfigurationAccessLayerTests.Configuration));
                IDataObject here = cal.GetRepositoryDefinition("Here");

                // There counts as an archive node and Here does not; an ID with no node gives
                // false rather than an error.
                Assert.True(ConfigUtil.IsArchiveNode("There"));
                Assert.False(ConfigUtil.IsArchiveNode("Here"));
                Assert.False(ConfigUtil.IsArchiveNode("Nowhere"));
                // With the flag true a missing value throws, as the IPAddress read below shows.
                Assert.Equal("HERE_AE", ConfigUtil.GetConfigStringValue(here, AETitle.Value, true));
                // Walks up from Here to its System parent and reads Sys1 there.
                Assert.Equal("Sys1", ConfigUtil.GetStringValueInParent(here, "System", 805376101u, true));
                // Here has no LocalDefaults parent; with the flag false that gives null.
                Assert.Null(ConfigUtil.GetStringValueInParent(here, "LocalDefaults", 805376101u, false));
                Assert.Throws<FailException>(() => ConfigUtil.GetConfigStringValue(here, IPAddress.Value, true));
                // The node type maps to a broker context: a DICOMNetworkRepository gives DICOM_SCU
                // natively and PMS_DICOM_SCU for the PMS variant.
                Assert.Equal("DICOM_SCU", ConfigUtil.DetermineNativeBrokerContext(here));
                Assert.Equal("PMS_DICOM_SCU", ConfigUtil.DeterminePMSBrokerContext(here));
                foreach (var (type, context) in new[] { ("DICOMUSBRepository", "DICOM_USB"), ("DICOMMODRepository", "DICOM_MOD"), ("ACRNemaMODRepository", "ACRNEMA_MOD") })
                {
                    // Each object holds only default values and differs from the others only in
                    // its type, which is enough to pick its context.
                    Assert.Equal(context, ConfigUtil.DetermineNativeBrokerContext(DataItemsFactoryUtil.CreateDataObject(type, cal.Dictionary, "DEFAULT")));
                }

                // The first two pairs both list 1.2.4, so its list holds both transfer-syntax
                // arrays in pair order. The third pair has no SOPs and adds nothing to 1.2.5,
                // which keeps a single entry.
                Dictionary<string, IList<string[]>> map = ConfigUtil.BuildSopToTxsMap(
                    new[] { new[] { "1.2.4", "1.2.5" }, new[] { "1.2.4" }, null },
                    new[] { new[] { "TX1", "TX2" }, new[] { "TX3" }, new[] { "TX4" } });
                Assert.Equal(new[] { "TX1", "TX2" }, map["1.2.4"][0]);
                Assert.Equal(new[] { "TX3" }, map["1.2.4"][1]);
                Assert.Single(map["1.2.5"]);

                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }

        /// <summary>
        /// Emits one tagged attribute with a Value element per value; with no values the attribute
        /// is empty.
        /// </summary>
        internal static string Attribute(string tag, string vr, params string[] values) =>
            "<Attribute Tag='" + tag + "' PMSVR='" + vr + "'>" + string.Concat(System.Array.ConvertAll(values, v => "<Value>" + v + "</Value>")) + "</Attribute>";

        /// <summary>
        /// A null SOP or transfer-syntax array leaves that attribute out, giving a pair without
        /// that list.
        /// </summary>
        internal static string Pair(string sopsTag, string[] sops, string txsTag, string[] txs) =>
            "<DataObject Kind='DataObject' Type='SopTxPair'>" +
            (sops == null ? "" : Attribute(sopsTag, "STRING_ARRAY", sops)) +
            (txs == null ? "" : Attribute(txsTag, "STRING_ARRAY", txs)) + "</DataObject>";

        /// <summary>
        /// Wraps the given attribute XML in a DICOMNetworkRepository whose RepositoryID is id.
        /// </summary>
        internal static string Repository(string id, string attributes) =>
            "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
            "<Attribute Name='RepositoryID'><Value>" + id + "</Value></Attribute>" + attributes + "</DataObject>";

        [Fact]
        public void ConfigUtil_ReadsTypedValuesSopPairsCharacterSetsAndTlsSettings()
        {
            using (var dir = new TempFolder())
            {
                try
                {
                    // Four nodes sit under one System that carries character sets. Pairs uses pair
                    // objects, OldStyle keeps flat lists, Mixed has both, and Plain has only an
                    // unreadable boolean.
                    ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                        "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                        "<DataObject Kind='PersistentDataObject' Type='System'>" +
                        Attribute("00080005", "STRING_ARRAY", "ISO_IR 100", "ISO_IR 192") + "<Children>" +
                        Repository("Pairs",
                            Attribute("30011032", "STRING", "true") + Attribute("30011090", "INT32_ARRAY", "3", "-4", "5") +
                            "<Attribute Tag='300110B8' PMSVR='DATA_OBJECT_ARRAY'>" +
                            Pair("30011021", new[] { "S1", "S2" }, "30011019", new[] { "T1" }) +
                            Pair("30011021", new[] { "S2", "S3" }, "30011019", null) +
                            "</Attribute>" +
                            Attribute("300110A1", "STRING", "TRUE") + Attribute("300110A2", "STRING", "true") + Attribute("300110A3", "STRING", "cert.pem")) +
                        Repository("OldStyle",
                            Attribute("30011021", "STRING_ARRAY", "S7") + Attribute("00080005", "STRING_ARRAY", "ISO 2022 IR 6") +
                            Attribute("300110A1", "STRING", "true") + Attribute("30011480", "STRING", "false")) +
                        Repository("Mixed",
                            "<Attribute Tag='300110B8' PMSVR='DATA_OBJECT_ARRAY'>" + Pair("30011021", new[] { "S1" }, "30011019", new[] { "T1" }) + "</Attribute>" +
                            Attribute("30011019", "STRING_ARRAY", "T9") +
                            Attribute("300110A1", "STRING", "true") + Attribute("300110A2", "STRING", "true") + Attribute("30011480", "STRING", "false")) +
                        Repository("Plain", Attribute("300110A1", "STRING", "maybe")) +
                        "</Children></DataObject></Children></DataObject>"));
                    IDataObject pairs = cal.GetRepositoryDefinition("Pairs");
                    IDataObject oldStyle = cal.GetRepositoryDefinition("OldStyle");
                    IDataObject mixed = cal.GetRepositoryDefinition("Mixed");
                    IDataObject plain = cal.GetRepositoryDefinition("Plain");

                    // The string "true" reads as true; Plain lacks the attribute and, with the
                    // flag false, gives false.
                    Assert.True(ConfigUtil.GetConfigBooleanValue(pairs, 0x30011032u, true));
                    Assert.False(ConfigUtil.GetConfigBooleanValue(plain, 0x30011032u, false));
                    // INT32_ARRAY values come back as numbers, negatives included. A missing one
                    // with false gives null, and reading a STRING attribute as an array with true
                    // throws.
                    Assert.Equal(new[] { 3, -4, 5 }, ConfigUtil.GetConfigLongArrayValue(pairs, 0x30011090u, true));
                    Assert.Null(ConfigUtil.GetConfigLongArrayValue(plain, 0x30011090u, false));
                    Assert.Throws<FailException>(() => ConfigUtil.GetConfigLongArrayValue(pairs, 0x30011032u, true));

                    // the SOPs of all pairs, each once; without pairs the object's own list
                    Assert.Equal(new[] { "S1", "S2", "S3" }, ConfigUtil.AllSopsInPairs(pairs, 0x300110B8u, 0x30011021u));
                    // OldStyle has no pair array, so its own flat SOP list is returned.
                    Assert.Equal(new[] { "S7" }, ConfigUtil.AllSopsInPairs(oldStyle, 0x300110B8u, 0x30011021u));
                    // No pair carries 30011022 and the node has no such list, so the result is
                    // null rather than empty.
                    Assert.Null(ConfigUtil.AllSopsInPairs(pairs, 0x300110B8u, 0x30011022u));

                    // a pair without transfer syntaxes takes the defaults, or fails when that is fatal
                    string[] defaultTxs = { "D1" };
                    // Pair one keeps T1; pair two has no transfer syntaxes and gets defaultTxs.
                    ConfigUtil.SopTxExtract(pairs, 0x300110B8u, 0x30011021u, 0x30011019u, out string[][] sops, out string[][] txs, null, defaultTxs, false);
                    Assert.Equal(new[] { new[] { "S1", "S2" }, new[] { "S2", "S3" } }, sops);
                    Assert.Equal(new[] { new[] { "T1" }, defaultTxs }, txs);
                    // The same call with the fatal flag true throws on the pair without transfer
                    // syntaxes.
                    Assert.Throws<FailException>(() => ConfigUtil.SopTxExtract(pairs, 0x300110B8u, 0x30011021u, 0x30011019u, out sops, out txs, null, defaultTxs, true));
                    // the old style: the object's own lists as one pair
                    ConfigUtil.SopTxExtract(oldStyle, 0x300110B8u, 0x30011021u, 0x30011019u, out sops, out txs, null, defaultTxs, false);
                    // OldStyle's flat SOP list becomes one pair, and with no flat transfer
                    // syntaxes it takes the defaults.
                    Assert.Equal(new[] { new[] { "S7" } }, sops);
                    Assert.Equal(new[] { defaultTxs }, txs);
                    // Mixed has both pairs and a flat transfer-syntax list; that combination
                    // throws even with the flag false.
                    Assert.Throws<FailException>(() => ConfigUtil.SopTxExtract(mixed, 0x300110B8u, 0x30011021u, 0x30011019u, out sops, out txs, null, defaultTxs, false));

                    // the node's own character sets, else the nearest parent's
                    Assert.Equal(new[] { "ISO 2022 IR 6" }, ConfigUtil.GetCharacterSetPreferences(oldStyle));
                    // Pairs has no character sets of its own, so the System's two come back in
                    // their order.
                    Assert.Equal(new[] { "ISO_IR 100", "ISO_IR 192" }, ConfigUtil.GetCharacterSetPreferences(pairs));

                    Assert.True(ConfigUtil.GetTLSSecureInfo(pairs, out string certificate, out bool encryption, out bool authentication));
                    // "TRUE" and "true" both read as true.
                    Assert.Equal(("cert.pem", true, true), (certificate, encryption, authentication));
                    Assert.True(ConfigUtil.GetTLSSecureInfo(oldStyle, out certificate, out encryption, out authentication));
                    // OldStyle's 300110A1 is "true", yet together with its 30011480 "false" the
                    // call still succeeds, with an empty certificate and both flags false.
                    Assert.Equal(("", false, false), (certificate, encryption, authentication));
                    // Nowhere has no node, so a null definition goes in and false comes out.
                    Assert.False(ConfigUtil.GetTLSSecureInfo(cal.GetRepositoryDefinition("Nowhere"), out certificate, out encryption, out authentication));
                    // Mixed sets 300110A1 and 300110A2 to true alongside 30011480 "false", which
                    // throws. Plain's "maybe" is not a boolean and throws as well.
                    Assert.Throws<FailException>(() => ConfigUtil.GetTLSSecureInfo(mixed, out certificate, out encryption, out authentication));
                    Assert.Throws<FailException>(() => ConfigUtil.GetTLSSecureInfo(plain, out certificate, out encryption, out authentication));

                    Assert.Equal("Everyone", ConfigUtil.EveryOne);
                }
                finally
                {
                    // Restores the shipped configuration even when an assertion fails.
                    ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
                }
            }
        }
    }
}
