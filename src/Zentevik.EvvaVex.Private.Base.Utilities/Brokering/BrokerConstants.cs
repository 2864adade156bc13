using Zentevik.EvvaVex.Public.Exceptions.Filing;
using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Types.Extension.PrivateBase.Utilities;
using Zentevik.EvvaVex.Public.Utilities.Filing;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// BrokerConstants are very central in the design of the broker model
    /// </summary>
    public static class BrokerConstants
    {
        #region Constants

        /// <summary>
        /// Each prefixed context below is this prefix plus an unprefixed name, e.g. "PMS_" +
        /// "DICOM_DVD" gives "PMS_DICOM_DVD". They are written out as literals rather than built
        /// from this constant, so changing the prefix means editing each of them. Every constant
        /// here is a public const, so its value is copied into callers at compile time and other
        /// assemblies must be rebuilt to see a change.
        /// </summary>
        public const string pmsPrefix = "PMS_";

        /// <summary>
        /// Context names are plain string keys. Apart from the public context at the end, they are
        /// upper case with words joined by underscores. Nothing in this class checks that two
        /// constants hold different values, so a new name must not repeat an existing one.
        /// </summary>
        public const string defaultContext = "DEFAULT";
        /// <summary>
        /// Unlike DICOM, ACRNEMA and EVDB, this context has no PMS_ counterpart in this class.
        /// </summary>
        public const string performersContext = "PERFORMERS";

        /// <summary>
        /// DICOM context
        /// </summary>
        public const string dicomContext = "DICOM";

        /// <summary>
        /// ACRNEMA context
        /// </summary>
        public const string acrnemaContext = "ACRNEMA";

        /// <summary>
        /// Generic EVDB context 
        /// for specific implementations like 
        /// DICOM_EVDB, FILE_EVDB etc.,
        /// </summary>
        public const string evdbContext = "EVDB";

        /// <summary>
        /// Database context
        /// </summary>
        public const string dbContext = "DB";

        /// <summary>
        /// External context
        /// </summary>
        public const string externalContext = "EXTERNAL";

        /// <summary>
        /// Decorator context
        /// </summary>
        public const string decoratorContext = "DECORATOR";
       
        /// <summary>
        /// This is the text of decoratorContext with a leading "TEST_". The two are separate keys,
        /// so selecting one never selects the other.
        /// </summary>
        public const string testDecoratorContext = "TEST_DECORATOR";

        /// <summary>
        /// Configuration context
        /// </summary>
        public const string configContext = "CONFIG";

        /// <summary>
        /// Multiformat context
        /// </summary>
        public const string multiFormatContext = "MULTIFORMAT";

        /// <summary>
        /// Streamer context
        /// </summary>
        public const string streamerContext = "STREAMER";

        /// <summary>
        /// Field Service Tool context
        /// </summary>
        public const string fieldServiceContext = "FIELD_SERVICE";

        /// <summary>
        /// MPPS Test Context
        /// </summary>
        public const string mppsTestContext = "MPPS_TEST";

        /// <summary>
        /// MPPS xml file context
        /// </summary>
        public const string mppsFileContext = "MPPS_FILE";

        /// <summary>
        /// In memory repository context
        /// </summary>
        public const string inMemoryRepContext = "INMEMORY_REP";

        /// <summary>
        /// In memory internet repository context
        /// </summary>
        public const string inMemoryRepINetContext = "INMEMORY_REP_INET";

        /// <summary>
        /// File context
        /// </summary>
        public const string fileContext = "FILE";

        /// <summary>
        /// PIIM file repository context
        /// </summary>
        public const string piimFileRepContext = "PIIM_FILE_REP";

        /// <summary>
        /// Auditing context
        /// </summary>
        public const string auditContext = "AUDIT";

        /// <summary>
        /// Mpps cookie context
        /// </summary>
        public const string mppsCookieContext = "MPPS_COOKIE";

        /// <summary>
        /// Field Service Print context
        /// </summary>
        public const string fieldServicePrintContext = "FIELD_SERVICE_PRINT";

        #region Prefixed Context

        /// <summary>
        /// Prefixed DICOM context
        /// </summary>
        public const string pmsDicomContext = "PMS_DICOM";

        /// <summary>
        /// Prefixed DICOM-DVD context 
        /// </summary>
        public const string pmsDicomDvdContext = "PMS_DICOM_DVD";

        /// <summary>
        /// Prefixed DICOM-CD context
        /// </summary>
        public const string pmsDicomCdContext = "PMS_DICOM_CD";

        /// <summary>
        /// Prefixed DICOM-MOD context
        /// </summary>
        public const string pmsDicomModContext = "PMS_DICOM_MOD";

        /// <summary>
        /// Prefixed DICOM-FILE context
        /// </summary>
        public const string pmsDicomFileContext = "PMS_DICOM_FILE";

        /// <summary>
        /// Prefixed DICOM RIS-SCU context
        /// </summary>
        public const string pmsDicomRisScuContext = "PMS_DICOM_RIS_SCU";

        /// <summary>
        /// Prefixed DICOM MPPS context
        /// </summary>
        public const string pmsDicomMppsContext = "PMS_DICOM_MPPS";

        /// <summary>
        /// Prefixed DICOM-SCU Context
        /// </summary>
        public const string pmsDicomScuContext = "PMS_DICOM_SCU";

        /// <summary>
        /// Prefixed DICOM-SCP Context
        /// </summary>
        public const string pmsDicomScpContext = "PMS_DICOM_SCP";

        /// <summary>
        /// Prefixed ACRNEMA MOD context
        /// </summary>
        public const string pmsAcrnemaModContext = "PMS_ACRNEMA_MOD";

        /// <summary>
        /// Prefixed EVDB context 
        /// for specific implementations like 
        /// DICOM_EVDB, FILE_EVDB etc.,
        /// </summary>
        public const string pmsEvdbContext = "PMS_EVDB";

        /// <summary>
        /// Prefixed DICOM-REMOVABLE-MEDIA context
        /// </summary>
        public const string pmsDicomRemovableMediaContext = "PMS_DICOM_REMOVABLE_MEDIA";

        /// <summary>
        /// Prefixed DICOM-VIRTUAL-MEDIA context
        /// </summary>
        public const string pmsDicomVRContext = "PMS_DICOM_VIRTUAL_MEDIA";

        /// <summary>
        /// Prefixed DAISTAR-MEDIA context
        /// </summary>
        public const string pmsDAIStarMediaContext = "PMS_DAISTAR_MEDIA";

        #endregion

        #region Dicom Context
        /// <summary>
        /// DAISTAR_MEDIA context
        /// </summary>
        public const string dicomDAIStarMediaContext = "DAISTAR_MEDIA";

        /// <summary>
        /// DICOM-MEDIA Context
        /// </summary>
        public const string dicomMediaContext = "DICOM_MEDIA";

        /// <summary>
        /// DICOM-DVD context 
        /// </summary>
        public const string dicomDvdContext = "DICOM_DVD";

        /// <summary>
        /// DICOM-CD context
        /// </summary>
        public const string dicomCdContext = "DICOM_CD";

        /// <summary>
        /// DICOM-MOD Context
        /// </summary>
        public const string dicomModContext = "DICOM_MOD";

        /// <summary>
        /// DICOM-FILE context
        /// </summary>
        public const string dicomFileContext = "DICOM_FILE";

        /// <summary>
        /// DICOM-EXTFILE context
        /// </summary>
        public const string dicomExtFileContext = "DICOM_EXTFILE";

        /// <summary>
        /// DICOM-USB context
        /// </summary>
        public const string dicomUsbContext = "DICOM_USB";

        /// <summary>
        /// DICOM-RIS-SCU Context
        /// </summary>
        public const string dicomRisScuContext = "DICOM_RIS_SCU";

        /// <summary>
        /// DICOM-PRINT context
        /// </summary>
        public const string dicomPrintContext = "DICOM_PRINT";

        /// <summary>
        /// DICOM-SCU Context
        /// </summary>
        public const string dicomScuContext = "DICOM_SCU";

        /// <summary>
        /// DICOM-SCP Context
        /// </summary>
        public const string dicomScpContext = "DICOM_SCP";

        /// <summary>
        /// ACRNEMA-MOD Context
        /// </summary>
        public const string acrnemaModContext = "ACRNEMA_MOD";

        /// <summary>
        /// DICOM-REMOVABLE-MEDIA Context
        /// </summary>
        public const string dicomRemovableMediaContext = "DICOM_REMOVABLE_MEDIA";

        /// <summary>
        /// DICOM-VIRTUAL-MEDIA context
        /// </summary>
        public const string dicomVRContext = "DICOM_VIRTUAL_MEDIA";
        #endregion

        #region Multiformat Format Context
        /// <summary>
        /// Multiformat TIFF image Context
        /// </summary>
        public const string multiFormatTiffContext = "MULTIFORMAT_TIFF";

        /// <summary>
        /// Multiformat JPEG image Context
        /// </summary>
        public const string multiFormatJpegContext = "MULTIFORMAT_JPEG";

        /// <summary>
        /// Multiformat PNG image Context
        /// </summary>
        public const string multiFormatPngContext = "MULTIFORMAT_PNG";

        /// <summary>
        /// Multiformat GIF image Context
        /// </summary>
        public const string multiFormatGifContext = "MULTIFORMAT_GIF";

        /// <summary>
        /// Multiformat BMP image Context
        /// </summary>
        public const string multiFormatBmpContext = "MULTIFORMAT_BMP";

        /// <summary>
        /// Multiformat AVI Context
        /// </summary>
        public const string multiFormatAviContext = "MULTIFORMAT_AVI";

        /// <summary>
        /// Multiformat PDF Context
        /// </summary>
        public const string multiFormatPdfContext = "MULTIFORMAT_PDF";

        /// <summary>
        /// Multiformat Embedded document Context
        /// </summary>
        public const string multiFormatEmbeddedDocumentContext = "MULTIFORMAT_EMBEDDED_DOCUMENT";
        #endregion

        #region Streamer context
        /// <summary>
        /// XML Streamer context
        /// </summary>
        public const string xmlStreamerContext = "XML_STREAMER";

        /// <summary>
        /// BINARY Streamer context
        /// </summary>
        public const string binaryStreamerContext = "BINARY_STREAMER";

        /// <summary>
        /// Syslog TCP streamer context
        /// </summary>
        public const string syslogTcpContext = "SYSLOG_TCP";

        /// <summary>
        /// Syslog UDP streamer context
        /// </summary>
        public const string syslogUdpContext = "SYSLOG_UDP";
        #endregion

        #region License Context
        /// <summary>
        /// FLEXLM_BASED LICENSE MANAGER context
        /// </summary>
        public const string flexlmBasedLicenseManager = "FLEXLM_BASED_LICENSE_MANAGER";
        #endregion

        #region IRC context
        /// <summary>
        /// IRC context
        /// </summary>
        public const string ircContext = "IRC";
        #endregion

    	#region Data Handler context
		/// <summary>
		/// This value uses a hyphen, not an underscore, so it matches only when written exactly as
		/// "DATAHANDLER-TEST". Joining the words with '_' gives a different key.
		/// </summary>
		public const string dataHandlerTestContext = "DATAHANDLER-TEST";
		#endregion

        #region Public context
        /// <summary>
        /// This value is mixed case and contains a dot, unlike the other contexts, so a
        /// case-sensitive comparison needs this exact spelling.
        /// </summary>
        public const string evvaVexPublicContext = "EvvaVex.Public";
        #endregion

		#endregion Constants
    }
}
