using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ConfigRepositoryInitParametersTests
    {
        [Fact]
        public void ConfigRepositoryInitParameters_AreReadFromTheEmbeddedFile()
        {
            // SetupRegistry.xml comes only from the file (or the registry key, absent here), not from the defaults.
            Assert.Equal("TestLoggingRepository", ConfigRepositoryInitParameters.SimpleLoggingCLSID);
            Assert.Equal("ConfigDataRepository", ConfigRepositoryInitParameters.ConfigCLSID);
            Assert.Equal("SetupRegistry.xml", ConfigRepositoryInitParameters.ConfigurationFile);
            Assert.Null(ConfigRepositoryInitParameters.DataDictionaryIndexFile);
            Assert.Equal("LogConfig.xml", ConfigRepositoryInitParameters.LrcConfigFile);
        }
    }
}
