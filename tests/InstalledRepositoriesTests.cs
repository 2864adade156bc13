using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// Tests in one collection never run in parallel, and this test switches the configuration for
    /// the whole process.
    /// </summary>
    [Collection("Configuration")]
    public class InstalledRepositoriesTests
    {
        [Fact]
        public void GetInstalledRepositories_AsksTheSqlServerOfEachConfiguredDatabaseAndPassesOnItsFailure()
        {
            using (var dir = new TempFolder())
            {
                // The finally below restores the default configuration, even when an assertion
                // fails.
                try
                {
                    // a relational database repository on a SQL server reached by named pipes, which this platform has not
                    // (a TCP server name fails here too, but only after the code's 10 s connection timeout)
                    ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                        "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                        "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                        "<DataObject Kind='PersistentDataObject' Type='RelationalDBRepository'>" +
                        "<Attribute Name='RepositoryID'><Value>PatientsRepository</Value></Attribute>" +
                        "<Attribute Name='RepositoryType'><Value>RelationalDBRepository</Value></Attribute>" +
                        "<Attribute Tag='300F0001' PMSVR='STRING'><Value>PatientsRepository</Value></Attribute>" +
                        "<Attribute Tag='300F0002' PMSVR='STRING'><Value>np:DbServer</Value></Attribute>" +
                        "</DataObject></Children></DataObject></Children></DataObject>"));

                    // the server's failure to connect is logged and passed on to the caller
                    PlatformNotSupportedException seen = Assert.Throws<PlatformNotSupportedException>(() => InstalledRepositories.GetInstalledRepositories());
                    // The exception that reaches the caller is the server's own failure, not a
                    // wrapped one.
                    Assert.Contains("named pipes", seen.Message);

                    // a configuration without databases asks no server
                    ConfigurationAccessLayerTests.UseConfiguration(dir.File("NoDatabase.xml", ConfigurationAccessLayerTests.Configuration));
                    // No database entry means no connection attempt, so the result is empty
                    // instead of an exception.
                    Assert.Empty(InstalledRepositories.GetInstalledRepositories());
                }
                finally
                {
                    // Other tests in the collection rely on the default configuration being back
                    // in place.
                    ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
                }
            }
        }
    }
}
