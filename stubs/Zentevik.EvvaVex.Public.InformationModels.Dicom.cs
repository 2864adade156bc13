// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.InformationModels.Dicom:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.InformationModels.Dicom
{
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
