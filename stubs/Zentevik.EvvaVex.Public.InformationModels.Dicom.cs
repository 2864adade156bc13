// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.InformationModels.Dicom:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.InformationModels.Dicom
{
    /// <summary>Tags of the DICOM network configuration attributes (DICOM UIDs where DICOM defines them).</summary>
    public static partial class DICOMTags
    {
        /// <summary>DICOM network configuration attribute AE_TITLE_ADMIN_STATUS_RETIRED.</summary>
        public const uint AE_TITLE_ADMIN_STATUS_RETIRED = 0x30011300u;

        /// <summary>DICOM network configuration attribute APPLICATION_ASSOCIATION_ROLE.</summary>
        public const uint APPLICATION_ASSOCIATION_ROLE = 0x30011301u;

        /// <summary>DICOM network configuration attribute AUTOIMPORT_DOMAIN.</summary>
        public const uint AUTOIMPORT_DOMAIN = 0x30011302u;

        /// <summary>DICOM network configuration attribute AUTO_ACK_RECOVERY.</summary>
        public const uint AUTO_ACK_RECOVERY = 0x30011303u;

        /// <summary>DICOM network configuration attribute AUTO_CREATE.</summary>
        public const uint AUTO_CREATE = 0x30011304u;

        /// <summary>DICOM network configuration attribute AUTO_CREATE_AE_TITLE.</summary>
        public const uint AUTO_CREATE_AE_TITLE = 0x30011305u;

        /// <summary>DICOM network configuration attribute AUTO_DELETE_TMP_FILE.</summary>
        public const uint AUTO_DELETE_TMP_FILE = 0x30011306u;

        /// <summary>DICOM network configuration attribute BULK_ARCHIVE_EXTENTION_RETIRED.</summary>
        public const uint BULK_ARCHIVE_EXTENTION_RETIRED = 0x30011307u;

        /// <summary>DICOM network configuration attribute CHECK_FT_HASH.</summary>
        public const uint CHECK_FT_HASH = 0x30011308u;

        /// <summary>DICOM network configuration attribute CHECK_REQUESTED_PROCEDURE_ID.</summary>
        public const uint CHECK_REQUESTED_PROCEDURE_ID = 0x30011309u;

        /// <summary>DICOM network configuration attribute CLEANUP_PROCESSING_ERRORS.</summary>
        public const uint CLEANUP_PROCESSING_ERRORS = 0x3001130Au;

        /// <summary>DICOM network configuration attribute CLIENT_CFG_PRIORITY_RETIRED.</summary>
        public const uint CLIENT_CFG_PRIORITY_RETIRED = 0x3001130Bu;

        /// <summary>DICOM network configuration attribute COERCE_CS.</summary>
        public const uint COERCE_CS = 0x3001130Cu;

        /// <summary>DICOM network configuration attribute COMMUNICATION_DELAY.</summary>
        public const uint COMMUNICATION_DELAY = 0x3001130Du;

        /// <summary>DICOM network configuration attribute COMMUNICATION_DELAY_WARNING.</summary>
        public const uint COMMUNICATION_DELAY_WARNING = 0x3001130Eu;

        /// <summary>DICOM network configuration attribute CONFIG_REQUEST_URL_RETIRED.</summary>
        public const uint CONFIG_REQUEST_URL_RETIRED = 0x3001130Fu;

        /// <summary>DICOM network configuration attribute DATAELEMENT_CONVERSION.</summary>
        public const uint DATAELEMENT_CONVERSION = 0x30011310u;

        /// <summary>DICOM network configuration attribute EXACT_AE_TITLE_MATCH.</summary>
        public const uint EXACT_AE_TITLE_MATCH = 0x30011311u;

        /// <summary>DICOM network configuration attribute HIDDEN.</summary>
        public const uint HIDDEN = 0x30011312u;

        /// <summary>DICOM network configuration attribute HOW_TO_HANDLE_FOREIGN_SOP_UID.</summary>
        public const uint HOW_TO_HANDLE_FOREIGN_SOP_UID = 0x30011313u;

        /// <summary>DICOM network configuration attribute IMAGE_EXCHANGE_FROM_THIS_REPOSITORY_ENABLED.</summary>
        public const uint IMAGE_EXCHANGE_FROM_THIS_REPOSITORY_ENABLED = 0x30011314u;

        /// <summary>DICOM network configuration attribute IMAGE_EXCHANGE_TO_THIS_REPOSITORY_ENABLED.</summary>
        public const uint IMAGE_EXCHANGE_TO_THIS_REPOSITORY_ENABLED = 0x30011315u;

        /// <summary>DICOM network configuration attribute INCLUDE_AE_TITLE_PATH.</summary>
        public const uint INCLUDE_AE_TITLE_PATH = 0x30011316u;

        /// <summary>DICOM network configuration attribute LOCATION_UID_RETIRED.</summary>
        public const uint LOCATION_UID_RETIRED = 0x30011317u;

        /// <summary>DICOM network configuration attribute MATCH_IP_ADDRESS.</summary>
        public const uint MATCH_IP_ADDRESS = 0x30011318u;

        /// <summary>DICOM network configuration attribute NAME.</summary>
        public const uint NAME = 0x30011319u;

        /// <summary>DICOM network configuration attribute NON_PERSISTENT_FOREIGN_SOPS.</summary>
        public const uint NON_PERSISTENT_FOREIGN_SOPS = 0x3001131Au;

        /// <summary>DICOM network configuration attribute PERFORM_CONFIG_REQUEST_RETIRED.</summary>
        public const uint PERFORM_CONFIG_REQUEST_RETIRED = 0x3001131Bu;

        /// <summary>DICOM network configuration attribute POSTPROCESSING_FAILURE_REJECT.</summary>
        public const uint POSTPROCESSING_FAILURE_REJECT = 0x3001131Cu;

        /// <summary>DICOM network configuration attribute PREFERRED_SOP_TX_TUPLE.</summary>
        public const uint PREFERRED_SOP_TX_TUPLE = 0x3001131Du;

        /// <summary>DICOM network configuration attribute PREFIX_OR_SUFFIX_RETIRED.</summary>
        public const uint PREFIX_OR_SUFFIX_RETIRED = 0x3001131Eu;

        /// <summary>DICOM network configuration attribute QUERY_RESULT_NUMBER_LIMIT.</summary>
        public const uint QUERY_RESULT_NUMBER_LIMIT = 0x3001131Fu;

        /// <summary>DICOM network configuration attribute RECONNECT_TIME_MINIMUM.</summary>
        public const uint RECONNECT_TIME_MINIMUM = 0x30011320u;

        /// <summary>DICOM network configuration attribute REHOME_DUPLICATES_ARCHIVED.</summary>
        public const uint REHOME_DUPLICATES_ARCHIVED = 0x30011321u;

        /// <summary>DICOM network configuration attribute REINSERT_ON_DELETE_RETIRED.</summary>
        public const uint REINSERT_ON_DELETE_RETIRED = 0x30011322u;

        /// <summary>DICOM network configuration attribute REJECT_INVALID_HIERARCHY.</summary>
        public const uint REJECT_INVALID_HIERARCHY = 0x30011323u;

        /// <summary>DICOM network configuration attribute REJECT_SOP_PROCESSING_FAILURE.</summary>
        public const uint REJECT_SOP_PROCESSING_FAILURE = 0x30011324u;

        /// <summary>DICOM network configuration attribute REMOVE_SOP_OBJECT_FROM_MWL.</summary>
        public const uint REMOVE_SOP_OBJECT_FROM_MWL = 0x30011325u;

        /// <summary>DICOM network configuration attribute REPOSITORY_COMPOSITE.</summary>
        public const uint REPOSITORY_COMPOSITE = 0x30011326u;

        /// <summary>DICOM network configuration attribute RETENTION_MINIMUM.</summary>
        public const uint RETENTION_MINIMUM = 0x30011327u;

        /// <summary>DICOM network configuration attribute RETRIEVE_SOP_NO_TRANSFORMATIONS.</summary>
        public const uint RETRIEVE_SOP_NO_TRANSFORMATIONS = 0x30011328u;

        /// <summary>DICOM network configuration attribute SERVER_CFG_PRIORITY_RETIRED.</summary>
        public const uint SERVER_CFG_PRIORITY_RETIRED = 0x30011329u;

        /// <summary>DICOM network configuration attribute SHARE_CP_RETIRED.</summary>
        public const uint SHARE_CP_RETIRED = 0x3001132Au;

        /// <summary>(0008,0016) SOP Class UID.</summary>
        public const uint SOP_CLASS_UID = 0x00080016u;

        /// <summary>DICOM network configuration attribute SOP_COMPLETION_TIMEOUT.</summary>
        public const uint SOP_COMPLETION_TIMEOUT = 0x3001132Bu;

        /// <summary>DICOM network configuration attribute STRICT_SIZE_CHECK.</summary>
        public const uint STRICT_SIZE_CHECK = 0x3001132Cu;

        /// <summary>DICOM network configuration attribute TIMEOUTS.</summary>
        public const uint TIMEOUTS = 0x3001132Du;

        /// <summary>DICOM network configuration attribute TIMEOUT_MARGIN.</summary>
        public const uint TIMEOUT_MARGIN = 0x3001132Eu;

        /// <summary>(0002,0010) Transfer Syntax UID.</summary>
        public const uint TRANSFER_SYNTAX_UID = 0x00020010u;

        /// <summary>DICOM network configuration attribute TRUSTED_REPOSITORY_ENABLED.</summary>
        public const uint TRUSTED_REPOSITORY_ENABLED = 0x3001132Fu;

        /// <summary>DICOM network configuration attribute USE_IOCM_QUALITY_RETIRED.</summary>
        public const uint USE_IOCM_QUALITY_RETIRED = 0x30011330u;

        /// <summary>DICOM network configuration attribute USE_REAL_SOP_UID.</summary>
        public const uint USE_REAL_SOP_UID = 0x30011331u;

        /// <summary>DICOM network configuration attribute VERIFY_STORED_FILE.</summary>
        public const uint VERIFY_STORED_FILE = 0x30011332u;

        /// <summary>DICOM network configuration attribute VIRTUAL_CONFIG_MAPPING_RETIRED.</summary>
        public const uint VIRTUAL_CONFIG_MAPPING_RETIRED = 0x30011333u;

        /// <summary>DICOM network configuration attribute VOLATILE_ASSOCIATION_RETIRED.</summary>
        public const uint VOLATILE_ASSOCIATION_RETIRED = 0x30011334u;

        /// <summary>DICOM network configuration attribute VOLATILE_CRITERIA_RETIRED.</summary>
        public const uint VOLATILE_CRITERIA_RETIRED = 0x30011335u;

        /// <summary>DICOM network configuration attribute VOLATILE_RETIRED.</summary>
        public const uint VOLATILE_RETIRED = 0x30011336u;
    }

    /// <summary>Tags of private transfer-setting attributes.</summary>
    public static partial class PrivateTags
    {
        /// <summary>Filter overlays when transferring.</summary>
        public const uint ENABLE_OVERLAY_FILTER = 0x30011380u;

        /// <summary>Filter overlays of secondary capture image storage objects.</summary>
        public const uint ENABLE_OVERLAY_FILTER_FOR_SECONDARY_CAPTURE_IMAGE_STORAGE = 0x30011381u;

        /// <summary>Filter overlays of images.</summary>
        public const uint ENABLE_OVERLAY_FILTER_FOR_IMAGES = 0x30011382u;

        /// <summary>Group objects when transferring.</summary>
        public const uint GROUPING_ENABLED = 0x30011383u;
    }

    /// <summary>DICOM UID constants.</summary>
    public static partial class DICOMUIDConstants
    {
        /// <summary>Transfer syntaxes proposed by default as SCU: explicit VR little endian, implicit VR little endian.</summary>
        public static readonly string[] DefaultSCUTransferSyntaxes = new string[]
        {
            "1.2.840.10008.1.2.1",
            "1.2.840.10008.1.2",
        };

        /// <summary>Transfer syntaxes accepted by default as SCP: explicit VR little endian, explicit VR big endian, implicit VR little endian.</summary>
        public static readonly string[] DefaultSCPTransferSyntaxes = new string[]
        {
            "1.2.840.10008.1.2.1",
            "1.2.840.10008.1.2.2",
            "1.2.840.10008.1.2",
        };
    }

    /// <summary>DICOM SOP class constants.</summary>
    public static partial class DICOMSOPConstants
    {
        private static readonly string[] multiframeSecondaryCaptureSopClasses = new string[]
        {
            "1.2.840.10008.5.1.4.1.1.7.1",
            "1.2.840.10008.5.1.4.1.1.7.2",
            "1.2.840.10008.5.1.4.1.1.7.3",
            "1.2.840.10008.5.1.4.1.1.7.4",
        };

        /// <summary>All storage SOP classes the platform accepts by default.</summary>
        public static readonly string[] dicomAllACPSOPs = new string[]
        {
            "1.2.840.10008.5.1.4.1.1.1",
            "1.2.840.10008.5.1.4.1.1.1.1",
            "1.2.840.10008.5.1.4.1.1.2",
            "1.2.840.10008.5.1.4.1.1.2.1",
            "1.2.840.10008.5.1.4.1.1.4",
            "1.2.840.10008.5.1.4.1.1.4.1",
            "1.2.840.10008.5.1.4.1.1.4.2",
            "1.2.840.10008.5.1.4.1.1.6.1",
            "1.2.840.10008.5.1.4.1.1.7",
            "1.2.840.10008.5.1.4.1.1.7.1",
            "1.2.840.10008.5.1.4.1.1.7.2",
            "1.2.840.10008.5.1.4.1.1.7.3",
            "1.2.840.10008.5.1.4.1.1.7.4",
            "1.2.840.10008.5.1.4.1.1.11.1",
            "1.2.840.10008.5.1.4.1.1.12.1",
            "1.2.840.10008.5.1.4.1.1.12.2",
            "1.2.840.10008.5.1.4.1.1.20",
            "1.2.840.10008.5.1.4.1.1.128",
            "1.2.840.10008.5.1.4.1.1.481.1",
        };

        /// <summary>True for the multi-frame secondary capture SOP classes.</summary>
        public static bool IsSCMultiframeSopClass(string sopClassUid)
        {
            return System.Array.IndexOf(multiframeSecondaryCaptureSopClasses, sopClassUid) >= 0;
        }
    }
}
