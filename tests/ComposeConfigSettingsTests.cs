using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.InformationModels.Dicom;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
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
                compose.Init(cal.Dictionary);

                IDataObject settings = compose.ComposeDICOMNetworkSCURepositories(
                    cal.LocalDICOMNetworkRepository, cal.GetRepositoryDefinition("There"), new[] { "1.2.840.10008.5.1.4.1.1.4" });
                // Transfer settings neither node configures take their defaults.
                IDataObject toRemote = (IDataObject)settings.GetAttributeValue(DICOMTags.IMAGE_EXCHANGE_TO_THIS_REPOSITORY_ENABLED);
                Assert.Equal("TransferSettings", toRemote.Type);
                Assert.Equal("FALSE", DAIUtil.GetStringValue(toRemote, DICOMTags.STRICT_SIZE_CHECK));
                Assert.Equal("TRUE", DAIUtil.GetStringValue(toRemote, DICOMTags.CHECK_FT_HASH));
                Assert.NotNull(settings.GetAttributeValue(DICOMTags.REPOSITORY_COMPOSITE));
                Assert.Throws<ConfigComposeSettingsException>(() => compose.ComposeDICOMNetworkSCPRepositories(null, cal.LocalDICOMNetworkRepository, null));

                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
