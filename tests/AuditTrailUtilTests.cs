/*
 * Points the process's configuration access layer at generated configuration files and checks what
 * AuditTrailUtil derives from them. This covers whether auditing is on and of which type, whether
 * the local node is an archive, how remote nodes and media are described, and how records reach
 * the audit trail component. It also checks the defaults for absent values, the error raised only
 * when a system is required, and how a medium's ID is chosen. Every test that changes the shared
 * access layer puts the shipped file back in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Audit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Audit;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// The "Configuration" collection keeps these tests from running alongside other tests of that
    /// collection, which also change the shared configuration.
    /// </summary>
    [Collection("Configuration")]
    public class AuditTrailUtilTests
    {
        /// <summary>
        /// Audit dictionary tags for a remote node's IP address, host name and AE title, and for a
        /// record's event outcome.
        /// </summary>
        private const uint RemoteIp = 0x30016003, RemoteHost = 0x30016002, RemoteAe = 0x30016001, EventOutcomeIndicator = 0x3001605A;

        /// <summary>
        /// Tag of the RepositoryID attribute in the configuration dictionary.
        /// </summary>
        private const uint RepositoryId = 0x30011059;

        /// <summary>What the platform hands in for a removable medium: a repository that tells its volume label and carries its configuration.</summary>
        private sealed class MediaRepository : IDataRepository, IGetVolumeLabel, IConfiguration
        {
            /// <summary>
            /// The delegate is called on every read of VolumeLabel, so a test can make the label
            /// empty, null or throwing.
            /// </summary>
            private readonly Func<string> volumeLabel;

            public MediaRepository(Func<string> volumeLabel, IDataObject configuration)
            {
                this.volumeLabel = volumeLabel;
                ConfigurationData = configuration;
            }

            public string VolumeLabel => volumeLabel();

            public IDataObject ConfigurationData { get; private set; }

            /// <summary>
            /// Init replaces the configuration given to the constructor.
            /// </summary>
            public void Init(IDataObject configuration) => ConfigurationData = configuration;

            /// <summary>
            /// Not needed by these tests: connecting throws NotSupportedException.
            /// </summary>
            public IDataRepositoryConnection ConnectToRepository() => throw new NotSupportedException();
        }

        /// <summary>A configuration with one system (its audit settings) and two DICOM nodes, this one an archive.</summary>
        internal static string Configuration(string enabled, string type) =>
            "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='LocalDefaults'>" +
            "<Attribute Name='LocalSystemID'><Value>Sys1</Value></Attribute>" +
            "<Attribute Name='LocalDICOMRepositoryID'><Value>Here</Value></Attribute></DataObject>" +
            (type == null ? "" :
            "<DataObject Kind='PersistentDataObject' Type='System'>" +
            "<Attribute Name='SystemID'><Value>Sys1</Value></Attribute>" +
            "<Attribute Name='AuditTrailEnabled'><Value>" + enabled + "</Value></Attribute>" +
            "<Attribute Name='AuditTrailType'><Value>" + type + "</Value></Attribute><Children>" +
            "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
            "<Attribute Name='RepositoryID'><Value>Here</Value></Attribute>" +
            "<Attribute Name='AETitle'><Value>HERE_AE</Value></Attribute>" +
            "<Attribute Name='IsArchive'><Value>true</Value></Attribute></DataObject>" +
            "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
            "<Attribute Name='RepositoryID'><Value>There</Value></Attribute>" +
            "<Attribute Name='AETitle'><Value>THERE_AE</Value></Attribute>" +
            "<Attribute Name='HostName'><Value>there</Value></Attribute>" +
            "<Attribute Name='IPAddress'><Value>127.0.0.1</Value></Attribute></DataObject>" +
            "</Children></DataObject>") +
            "</Children></DataObject>";

        /// <summary>
        /// Makes the process's configuration access layer (the one AuditTrailUtil keeps) use a configuration
        /// file of that text (null: the shipped one); returns that access layer.
        /// </summary>
        private static ConfigurationAccessLayer Use(TempFolder dir, string name, string configuration)
        {
            // With a null configuration the name is used as it stands, so "SetupRegistry.xml"
            // names the shipped file. Otherwise the text goes into a file of that name in the
            // temporary folder, and that file is used.
            Factory.ConfigurationAccessLayer.ConfigurationRepositoryFile = configuration == null ? name : dir.File(name, configuration);
            return Factory.ConfigurationAccessLayer;
        }

        [Fact]
        public void AuditTrailUtil_ReadsTheAuditConfigurationDescribesRemoteNodesAndAuditsToTheComponent()
        {
            using (var dir = new TempFolder())
            {
                try
                {
                    // A BSD-type configuration with auditing enabled.
                    ConfigurationAccessLayer cal = Use(dir, "bsd.xml", Configuration("TRUE", "BSD"));
                    AuditTrailUtil.InitAuditTrailConfig(true);
                    Assert.True(AuditTrailUtil.IsAuditEnabled);
                    Assert.True(AuditTrailUtil.IsAuditTypeBSD);
                    // The local repository "Here" is marked IsArchive in the configuration.
                    Assert.True(AuditTrailUtil.LocalNodeIsArchive);
                    // The local host name is the machine's DNS host name, not a configured value.
                    Assert.Equal(Dns.GetHostName(), AuditTrailUtil.LocalNodeHostName);

                    IDataObject there = cal.GetDICOMNetworkRepository("THERE_AE");
                    Assert.Equal("Network", AuditTrailUtil.GetMediaType(there));
                    // The repository's type, DICOMNetworkRepository, maps to
                    // "BeginStoringInstancesObject".
                    Assert.Equal("BeginStoringInstancesObject", AuditTrailUtil.GetAuditObjectType(there.Type));
                    IDataObject remote = AuditTrailUtil.CreateRemoteNodeObject(there);
                    Assert.Equal("RemoteNodeType", remote.Type);
                    Assert.Equal(new[] { "127.0.0.1", "there", "THERE_AE" },
                        new[] { RemoteIp, RemoteHost, RemoteAe }.Select(tag => DAIUtil.GetStringValue(remote, tag)));
                    // a node without an IP address cannot be described
                    Assert.Null(AuditTrailUtil.CreateRemoteNodeObject(cal.LocalDICOMNetworkRepository));

                    // the records go to the platform's audit trail component, in order
                    IAuditTrail trail = AuditTrailUtil.CreateAuditTrailComponent();
                    // Two separate records of the same type, so the order check below can tell
                    // them apart.
                    IDataObject[] records = { AuditTrailUtil.CreateAuditDataObject("IHEYr4"), AuditTrailUtil.CreateAuditDataObject("IHEYr4") };
                    AuditTrailUtil.Audit(trail, records);
                    // The component created here is an InMemoryAuditTrail, which keeps what it
                    // receives.
                    Assert.Equal(records, ((InMemoryAuditTrail)trail).Records.Cast<IDataObject>());

                    // an ATNA configuration with the audit trail off
                    Use(dir, "atna.xml", Configuration("FALSE", "ATNA"));
                    AuditTrailUtil.InitAuditTrailConfig(true);
                    // Both flags are read after reinitialising: auditing is disabled, and ATNA is
                    // not BSD.
                    Assert.Equal((false, false), (AuditTrailUtil.IsAuditEnabled, AuditTrailUtil.IsAuditTypeBSD));
                }
                finally
                {
                    Use(dir, "SetupRegistry.xml", null);
                }
            }
        }

        [Fact]
        public void AuditTrailUtil_FallsBackOnDefaultsSkipsRefusedRecordsAndFailsOnlyWhenAskedWithoutASystem()
        {
            // a record the component refuses is logged and skipped; the others are audited
            IAuditTrail trail = AuditTrailUtil.CreateAuditTrailComponent();
            IDataObject record = AuditTrailUtil.CreateAuditDataObject("IHEYr4");
            // The first entry is a remote node object, not an audit record, and the component
            // refuses it. The record after it still reaches the trail.
            AuditTrailUtil.Audit(trail, new[] { AuditTrailUtil.CreateRemoteNodeObject("AE", "127.0.0.1", null), record });
            Assert.Equal(new[] { record }, ((InMemoryAuditTrail)trail).Records.Cast<IDataObject>());

            // values that are absent or of another kind give the default
            IDataObject node = AuditTrailUtil.CreateRemoteNodeObject("AE", "127.0.0.1", null);
            // The node was made without a host name, so the default is returned. A null object
            // also gives the default.
            Assert.Equal("none", AuditTrailUtil.GetStringValue(node, RemoteHost, "none"));
            Assert.Equal("none", AuditTrailUtil.GetStringValue(null, RemoteHost, "none"));
            DataItemsFactoryUtil.SetIInt32((IDataObjectWriteAccess)record, EventOutcomeIndicator, 4);
            // The record holds 4. The node has no such attribute, so the default 7 comes back.
            Assert.Equal(4, AuditTrailUtil.GetIntValue(record, EventOutcomeIndicator, DAIDictionaryUtil.AuditDictionary, 7));
            Assert.Equal(7, AuditTrailUtil.GetIntValue(node, EventOutcomeIndicator, DAIDictionaryUtil.AuditDictionary, 7));
            // A remote node object has no media type, and a file repository type has no audit
            // object type. A null repository has no media ID.
            Assert.Null(AuditTrailUtil.GetMediaType(node));
            Assert.Null(AuditTrailUtil.GetAuditObjectType("DICOMFileRepository"));
            Assert.Null(AuditTrailUtil.GetMediaID(null));

            // a configuration without a system: an error only when asked for
            using (var dir = new TempFolder())
            {
                try
                {
                    Use(dir, "nosystem.xml", Configuration(null, null));
                    // Without a required system, reinitialising succeeds. With true, the missing
                    // system raises FailException.
                    AuditTrailUtil.InitAuditTrailConfig(false);
                    Assert.Throws<FailException>(() => AuditTrailUtil.InitAuditTrailConfig(true));
                }
                finally
                {
                    Use(dir, "SetupRegistry.xml", null);
                }
            }
        }

        [Fact]
        public void GetMediaID_GivesTheVolumeLabelElseTheConfiguredRepositoryID()
        {
            // A USB repository configuration with a RepositoryID, made from the configuration
            // dictionary. Its type gives the media type "Media".
            IDataObject usb = DataItemsFactoryUtil.CreateDataObject("DICOMUSBRepository", DAIDictionaryUtil.ConfigDictionary, DataItemsFactoryUtil.DefaultContext);
            DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)usb, RepositoryId, "USB_1");
            Assert.Equal("Media", AuditTrailUtil.GetMediaType(usb));

            // The volume label is used when it can be read and is not empty.
            Assert.Equal("VOL1", AuditTrailUtil.GetMediaID(new MediaRepository(() => "VOL1", usb)));
            // no label, or a volume that cannot be read: the repository's configured ID
            Assert.Equal("USB_1", AuditTrailUtil.GetMediaID(new MediaRepository(() => "", usb)));
            // An IOException while reading the label also falls back to the RepositoryID.
            Assert.Equal("USB_1", AuditTrailUtil.GetMediaID(new MediaRepository(() => throw new IOException("no medium"), usb)));
            // neither
            IDataObject unnamed = DataItemsFactoryUtil.CreateDataObject("DICOMUSBRepository", DAIDictionaryUtil.ConfigDictionary, DataItemsFactoryUtil.DefaultContext);
            // A null label and no RepositoryID give null.
            Assert.Null(AuditTrailUtil.GetMediaID(new MediaRepository(() => null, unnamed)));
        }
    }
}
