/*
 * Checks that CreateRepositoryDefinition returns the Memory repository when the configured file
 * holds one with the ID MemoryRepository, and null otherwise. It also checks that
 * IsMemoryRepository accepts the result and rejects null. The configuration file is switched
 * through the shared Factory configuration access layer, and the class is in the "Configuration"
 * test collection with other tests that change that setting.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Configuration")]
    public class MemoryRepositoryUtilTests
    {
        /// <summary>
        /// Builds a configuration with system Sys1, which holds a DBRepository and a Memory-type
        /// repository whose ID is given; only that ID differs between the two files.
        /// </summary>
        private static string Configuration(string repositoryId) =>
            "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='System'><Attribute Name='SystemID'><Value>Sys1</Value></Attribute><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='DBRepository'>" +
            "<Attribute Name='RepositoryID'><Value>PatientsRepository</Value></Attribute></DataObject>" +
            "<DataObject Kind='PersistentDataObject' Type='Repository'>" +
            "<Attribute Name='RepositoryID'><Value>" + repositoryId + "</Value></Attribute>" +
            "<Attribute Name='RepositoryType'><Value>Memory</Value></Attribute></DataObject>" +
            "</Children></DataObject></Children></DataObject>";

        [Fact]
        public void CreateRepositoryDefinition_ReturnsTheConfiguredMemoryRepository()
        {
            using (var dir = new TempFolder())
            {
                Factory.ConfigurationAccessLayer.ConfigurationRepositoryFile = dir.File("with.xml", Configuration("MemoryRepository"));
                IRepositoryDefinition memory = MemoryRepositoryUtil.CreateRepositoryDefinition();
                // Switching files between the two calls shows that each call reads the file
                // current at that moment.
                Factory.ConfigurationAccessLayer.ConfigurationRepositoryFile = dir.File("without.xml", Configuration("Other"));
                IRepositoryDefinition none = MemoryRepositoryUtil.CreateRepositoryDefinition();

                Assert.Equal("MemoryRepository", memory.RepositoryID);
                Assert.Equal("Memory", memory.RepositoryType);
                Assert.True(MemoryRepositoryUtil.IsMemoryRepository(memory));
                Assert.Null(none);
                Assert.False(MemoryRepositoryUtil.IsMemoryRepository(null));
            }
        }
    }
}
