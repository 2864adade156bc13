/*
 * Tests RepositoryUtil and the repository extension methods against small configurations written
 * to a temporary SetupRegistry.xml through ConfigurationAccessLayerTests.UseConfiguration. The
 * nested types build repository clients whose definition and repository carry a configured data
 * object; one of them also answers usage settings by tag. Repository and AccessContext build the
 * XML of a repository entry and of its access context. Classification, speed and access rules are
 * read from the definitions, and the second test also reads the permissions a client grants. The
 * second test switches back to the shipped SetupRegistry.xml in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so these never overlap other classes
    /// in the "Configuration" collection that switch the configuration.
    /// </summary>
    [Collection("Configuration")]
    public class RepositoryUtilTests
    {
        /// <summary>The definition of a configured repository.</summary>
        private sealed class ConfiguredDefinition : IRepositoryDefinition
        {
            public ConfiguredDefinition(IDataObject definition)
            {
                Definition = definition;
            }

            /// <summary>
            /// RepositoryID reads the string value of the definition's RepositoryID attribute.
            /// RepositoryType is the data object's Type, such as "RelationalDBRepository".
            /// </summary>
            public string RepositoryID => DAIUtil.GetStringValue(Definition, Public.Base.Foundation.ToolKit.DataAccess.RepositoryID.Value);
            public string RepositoryType => Definition.Type;
            public IDataObject Definition { get; }
        }

        /// <summary>A repository that tells its configuration.</summary>
        private sealed class ConfiguredRepository : IDataRepository, IConfiguration
        {
            public ConfiguredRepository(IDataObject configuration)
            {
                ConfigurationData = configuration;
            }

            public IDataObject ConfigurationData { get; }
            /// <summary>
            /// Init and ConnectToRepository throw NotSupportedException, so these tests pass only
            /// while nothing under test calls them.
            /// </summary>
            public void Init(IDataObject configuration) => throw new NotSupportedException();
            public IDataRepositoryConnection ConnectToRepository() => throw new NotSupportedException();
        }

        /// <summary>A client of a configured repository; with usage settings, it also administers them.</summary>
        private class ConfiguredClient : IRepositoryClient
        {
            public ConfiguredClient(IDataObject definition)
            {
                // A null definition gives a client with neither definition nor repository, which
                // the tests use for a client of nothing configured.
                RepositoryDefinition = definition == null ? null : new ConfiguredDefinition(definition);
                DataRepository = definition == null ? null : new ConfiguredRepository(definition);
            }

            public IRepositoryDefinition RepositoryDefinition { get; }
            public IDataRepository DataRepository { get; }
            /// <summary>
            /// With no connection and no cache, the code under test can only judge the client from
            /// its definition and configuration.
            /// </summary>
            public IDataRepositoryConnection RepositoryConnection => null;
            public IRepositoryCache RepositoryCache => null;
        }

        /// <summary>
        /// Adds IRepositoryClientAdministration, through which the extension methods can read usage
        /// settings by tag.
        /// </summary>
        private sealed class AdministeredClient : ConfiguredClient, IRepositoryClientAdministration
        {
            private readonly Dictionary<uint, object> usageSettings;

            public AdministeredClient(IDataObject definition, Dictionary<uint, object> usageSettings) : base(definition)
            {
                this.usageSettings = usageSettings;
            }

            /// <summary>
            /// A tag missing from the dictionary reads as null, the "no setting" case.
            /// </summary>
            public object GetRepositoryUsageSettings(uint tag) => usageSettings.TryGetValue(tag, out object value) ? value : null;
        }

        /// <summary>
        /// Type becomes the repository type and RepositoryID the name the definition is looked up
        /// by. A non-null subPath adds a STRING attribute tagged 30011024; null leaves it out.
        /// </summary>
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
                // Disk and Usb get the temporary folder as their sub-path; Db and Net get none.
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                    "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                    Repository("RelationalDBRepository", "Db", null) +
                    Repository("DICOMNetworkRepository", "Net", null) +
                    Repository("DICOMFileRepository", "Disk", dir.Path) +
                    Repository("DICOMUSBRepository", "Usb", dir.Path) +
                    "</Children></DataObject></Children></DataObject>"));

                // Configured types map to classifications: RelationalDBRepository to Database,
                // DICOMNetworkRepository to Network, DICOMFileRepository to MagneticDisk and
                // DICOMUSBRepository to DicomFile.
                Assert.Equal(RepositoryType.Database, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Db")));
                Assert.Equal(RepositoryType.Network, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Net")));
                Assert.Equal(RepositoryType.MagneticDisk, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Disk")));
                Assert.Equal(RepositoryType.DicomFile, RepositoryUtil.GetRepositoryTypeFromConfig(cal.GetRepositoryDefinition("Usb")));
                Assert.Equal(RepositorySpeed.Fast, RepositoryUtil.GetRepositorySpeedFromConfig(cal.GetRepositoryDefinition("Db")));
                Assert.Equal(RepositorySpeed.Slow, RepositoryUtil.GetRepositorySpeedFromConfig(cal.GetRepositoryDefinition("Net")));

                // Copying from a network repository is allowed into the database but not onto a
                // magnetic disk.
                Assert.True(RepositoryUtil.IsCopyAllowed(RepositoryType.Network, RepositoryType.Database));
                Assert.False(RepositoryUtil.IsCopyAllowed(RepositoryType.Network, RepositoryType.MagneticDisk));
                // At medium speed, frame-level access follows the third argument: true allows it
                // and false refuses it. Instance level is allowed even at slow speed when the
                // argument is true.
                Assert.True(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Frame, RepositorySpeed.Medium, true));
                Assert.False(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Frame, RepositorySpeed.Medium, false));
                Assert.True(RepositoryUtil.IsAccessAllowed(ObjectTypeLevel.Instances, RepositorySpeed.Slow, true));

                // the shipped configuration's database is of the type the library looks databases up by
                Assert.Single(ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml").GetRepositoryDefsOfType(InstalledRepositories.relationalDbType));
                // The DEFAULT broker's client factory must list at least one definition that
                // GetRepositoryType classifies as a database.
                var factory = (IRepositoryClientFactory)BrokerUtilities.GetBroker("DEFAULT").CreateInstance("IRepositoryClientFactory");
                Assert.Contains(factory.RepositoryDefinitions().Cast<IRepositoryDefinition>(), d => d.GetRepositoryType() == RepositoryType.Database);
            }
        }
        /// <summary>
        /// Nests a LevelContext, holding the level list and an optional update value, inside an
        /// AccessKind. An optional transferDestination value sits beside the AccessKind in the
        /// AccessContext, and null leaves an optional attribute out.
        /// </summary>
        private static string AccessContext(string level, string update, string transferDestination) =>
            "<Attribute Tag='300114CE' PMSVR='DATA_OBJECT'><DataObject Kind='DataObject' Type='AccessContext'>" +
            "<Attribute Tag='300114CF' PMSVR='DATA_OBJECT'><DataObject Kind='DataObject' Type='AccessKind'>" +
            "<Attribute Tag='300114D0' PMSVR='DATA_OBJECT'><DataObject Kind='DataObject' Type='LevelContext'>" +
            "<Attribute Tag='300114CC' PMSVR='STRING'><Value>" + level + "</Value></Attribute>" +
            (update == null ? "" : "<Attribute Tag='300114CD' PMSVR='STRING'><Value>" + update + "</Value></Attribute>") +
            "</DataObject></Attribute></DataObject></Attribute>" +
            (transferDestination == null ? "" : "<Attribute Tag='300114C7' PMSVR='STRING'><Value>" + transferDestination + "</Value></Attribute>") +
            "</DataObject></Attribute>";

        [Fact]
        public void RepositoryUtil_TellsWhatAClientAllowsFromItsUsageSettingsAndConfiguration()
        {
            using (var dir = new TempFolder())
            {
                try
                {
                    // Replace puts the access context inside the entry, because the XML from
                    // Repository ends with its only "</DataObject>". Db gets levels "Study,Series"
                    // with update and transfer destination "FALSE"; Mod gets only the level
                    // "Instance"; Net gets no access context.
                    ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                        "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                        "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                        Repository("RelationalDBRepository", "Db", null).Replace("</DataObject>", AccessContext("Study,Series", "FALSE", "FALSE") + "</DataObject>") +
                        Repository("DICOMMODRepository", "Mod", null).Replace("</DataObject>", AccessContext("Instance", null, null) + "</DataObject>") +
                        Repository("DICOMNetworkRepository", "Net", null) +
                        "</Children></DataObject></Children></DataObject>"));
                    IDataObject db = cal.GetRepositoryDefinition("Db");
                    IDataObject mod = cal.GetRepositoryDefinition("Mod");
                    IDataObject net = cal.GetRepositoryDefinition("Net");

                    // usage settings "TRUE"/"FALSE" in any case; a client without them (or without a setting) allows everything
                    var administered = new AdministeredClient(db, new Dictionary<uint, object>
                    {
                        { 805377255u, "FALSE" }, { 805376069u, "true" }, { 805377224u, "False" },
                        { 805377231u, DAIUtil.GetDataObjectValue(DAIUtil.GetDataObjectValue(db, 805377230u), 805377231u) },
                    });
                    // 805377230u and 805377231u are 0x300114CE and 0x300114CF, the AccessContext
                    // and AccessKind tags, so the last usage setting hands over db's configured
                    // access kind. Of the other settings, "FALSE" and "False" refuse and "true"
                    // allows.
                    Assert.False(administered.IsDeleteAllowed());
                    Assert.True(administered.IsReadAllowed());
                    Assert.False(administered.IsTransferSource());
                    // With an empty dictionary every setting reads null, which allows everything.
                    var unset = new AdministeredClient(net, new Dictionary<uint, object>());
                    Assert.True(unset.IsDeleteAllowed() && unset.IsReadAllowed() && unset.IsTransferSource());
                    var plain = new ConfiguredClient(net);
                    Assert.True(plain.IsDeleteAllowed() && plain.IsReadAllowed() && plain.IsTransferSource());

                    // only a database repository is updated, unless its access kind says otherwise
                    Assert.True(new ConfiguredClient(db).SupportsUpdate());
                    // plain is on Net, not a database, so it supports no update.
                    Assert.False(plain.SupportsUpdate());
                    // A client with no definition supports update.
                    Assert.True(new ConfiguredClient(null).SupportsUpdate());
                    // The plain db client supports update, but this client on the same definition
                    // does not: here the update "FALSE" counts only when it arrives through the
                    // usage setting carrying the access kind.
                    Assert.False(administered.SupportsUpdate());

                    // Without usage settings, db's configured transfer destination "FALSE" already
                    // refuses it. Net, with no access context, and a client of nothing are
                    // destinations.
                    Assert.False(new ConfiguredClient(db).IsTransferDestination());
                    Assert.True(plain.IsTransferDestination());
                    Assert.True(new ConfiguredClient(null).IsTransferDestination());

                    // a query level restricts queries to the levels named; no level, no restriction
                    Assert.True(RepositoryUtil.SupportsQuery(db));
                    Assert.False(RepositoryUtil.SupportsQuery(mod));
                    Assert.True(RepositoryUtil.SupportsQuery(net));
                    Assert.True(RepositoryUtil.SupportsQuery(null));

                    // On a null definition, GetRepositoryType returns Unknown instead of throwing;
                    // as an extension method it can be called on null.
                    Assert.Equal(RepositoryType.Database, new ConfiguredDefinition(db).GetRepositoryType());
                    Assert.Equal(RepositoryType.DicomMod, new ConfiguredDefinition(mod).GetRepositoryType());
                    Assert.Equal(RepositoryType.Unknown, ((IRepositoryDefinition)null).GetRepositoryType());
                    // a data object of no repository client is taken to be the database's
                    IDataObject image = DataItemsFactoryUtil.CreateDataObject("MRImage", DAIDictionaryUtil.PIIMDictionary, "DEFAULT");
                    // A freshly created MRImage belongs to no repository client.
                    Assert.Equal(RepositoryType.Database, RepositoryUtil.GetRepositoryTypeFromData(image));

                    // Media, DicomMod and DicomFile are medium and MagneticDisk is fast. An
                    // Unknown type also counts as fast.
                    Assert.Equal(RepositorySpeed.Medium, RepositoryUtil.GetRepositorySpeed(RepositoryType.Media));
                    Assert.Equal(RepositorySpeed.Medium, RepositoryUtil.GetRepositorySpeed(RepositoryType.DicomMod));
                    Assert.Equal(RepositorySpeed.Medium, RepositoryUtil.GetRepositorySpeed(RepositoryType.DicomFile));
                    Assert.Equal(RepositorySpeed.Fast, RepositoryUtil.GetRepositorySpeed(RepositoryType.MagneticDisk));
                    Assert.Equal(RepositorySpeed.Fast, RepositoryUtil.GetRepositorySpeed(RepositoryType.Unknown));

                    // an object of no repository client is fast to reach: every level is accessible, it stays itself
                    IDataObject accessed = image;
                    // EnsureAccessLevel returns true and leaves the ref argument pointing to the
                    // same image.
                    Assert.True(RepositoryUtil.EnsureAccessLevel(ref accessed, false));
                    Assert.Same(image, accessed);
                }
                finally
                {
                    // Runs even when an assertion failed, so later tests in the collection read
                    // the shipped configuration rather than the temporary one.
                    ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
                }
            }
        }
    }
}
