using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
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

                Assert.True(ConfigUtil.IsArchiveNode("There"));
                Assert.False(ConfigUtil.IsArchiveNode("Here"));
                Assert.False(ConfigUtil.IsArchiveNode("Nowhere"));
                Assert.Equal("HERE_AE", ConfigUtil.GetConfigStringValue(here, AETitle.Value, true));
                Assert.Equal("Sys1", ConfigUtil.GetStringValueInParent(here, "System", 805376101u, true));
                Assert.Null(ConfigUtil.GetStringValueInParent(here, "LocalDefaults", 805376101u, false));
                Assert.Throws<FailException>(() => ConfigUtil.GetConfigStringValue(here, IPAddress.Value, true));
                Assert.Equal("DICOM_SCU", ConfigUtil.DetermineNativeBrokerContext(here));
                Assert.Equal("PMS_DICOM_SCU", ConfigUtil.DeterminePMSBrokerContext(here));

                Dictionary<string, IList<string[]>> map = ConfigUtil.BuildSopToTxsMap(
                    new[] { new[] { "1.2.4", "1.2.5" }, new[] { "1.2.4" }, null },
                    new[] { new[] { "TX1", "TX2" }, new[] { "TX3" }, new[] { "TX4" } });
                Assert.Equal(new[] { "TX1", "TX2" }, map["1.2.4"][0]);
                Assert.Equal(new[] { "TX3" }, map["1.2.4"][1]);
                Assert.Single(map["1.2.5"]);

                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
