using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Configuration")]
    public class RepositoryUtilTests
    {
        private static string Repository(string type, string id, string subPath) =>
            "<DataObject Kind='PersistentDataObject' Type='" + type + "'>" +
            "<Attribute Name='RepositoryID'><Value>" + id + "</Value></Attribute>" +
            (subPath == null ? "" : "<Attribute Tag='30011024' PMSVR='STRING'><Value>" + subPath + "</Value></Attribute>") +
            "</DataObject>";

        [Fact]
        public void RepositoryUtil_ClassifiesConfiguredRepositoriesAndGrantsAccessBySpeed()
        {
            using (var dir = new TempFolder())
            {
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                    "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                    Repository("RelationalDBRepository", "Db", null) +
                    Repository("DICOMNetworkRepository", "Net", null) +
                    Repository("DICOMFileRepository", "Disk", dir.Path) +
                    Repository("DICOMUSBRepository", "Usb", dir.Path) +
                    "</Children></DataObject></Children></DataObject>"));

                Assert.Equal(RepositoryType.Database, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Db")));
                Assert.Equal(RepositoryType.Network, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Net")));
                Assert.Equal(RepositoryType.MagneticDisk, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Disk")));
                Assert.Equal(RepositoryType.DicomFile, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Usb")));
                Assert.Equal(RepositorySpeed.Fast, RepositoryUtil.GetRepositorySpeedFromConfig(cal.GetRepositoryDefinition("Db")));
                Assert.Equal(RepositorySpeed.Slow, RepositoryUtil.GetRepositorySpeedFromConfig(cal.GetRepositoryDefinition("Net")));

                Assert.True(RepositoryUtil.IsCopyAllowed(RepositoryType.Network, RepositoryType.Database));
                Assert.False(RepositoryUtil.IsCopyAllowed(RepositoryType.Network, RepositoryType.MagneticDisk));
                Assert.True(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Frame, RepositorySpeed.Medium, true));
                Assert.False(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Frame, RepositorySpeed.Medium, false));
                Assert.True(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Instances, RepositorySpeed.Slow, true));

                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
