using System;
using System.Globalization;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Checks and names PMS and DICOM value representations (VRs).
    /// </summary>
    /// <remarks>
    /// PMS VRs are the codes of <see cref="PMSValueRep"/>, DICOM VRs those of <see cref="DICOMValueRep"/>;
    /// -1 is undefined in both.
    /// </remarks>
    public static class VRStringUtil
    {
        #region Types

        /// <summary>
        /// The PMS value representations, named after the DICOM VR they hold.
        /// </summary>
        public enum pmsVR
        {
            /// <summary>Byte array.</summary>
            PmsVrByteArray = PMSValueRep.ByteArray,

            /// <summary>Signed short (Int16).</summary>
            PmsVrSS = PMSValueRep.Int16,

            /// <summary>Signed short array.</summary>
            PmsVrSSArray = PMSValueRep.Int16Array,

            /// <summary>Unsigned short (UInt16).</summary>
            PmsVrUS = PMSValueRep.UInt16,

            /// <summary>Unsigned short array.</summary>
            PmsVrUSArray = PMSValueRep.UInt16Array,

            /// <summary>Signed long (Int32).</summary>
            PmsVrSL = PMSValueRep.Int32,

            /// <summary>Signed long array.</summary>
            PmsVrSLArray = PMSValueRep.Int32Array,

            /// <summary>Unsigned long (UInt32).</summary>
            PmsVrUL = PMSValueRep.UInt32,

            /// <summary>Unsigned long array.</summary>
            PmsVrULArray = PMSValueRep.UInt32Array,

            /// <summary>64 bit integer (Int64).</summary>
            PmsVrISQ = PMSValueRep.Int64,

            /// <summary>64 bit integer array.</summary>
            PmsVrISQArray = PMSValueRep.Int64Array,

            /// <summary>Floating point single.</summary>
            PmsVrFL = PMSValueRep.Single,

            /// <summary>Floating point single array.</summary>
            PmsVrFLArray = PMSValueRep.SingleArray,

            /// <summary>Floating point double.</summary>
            PmsVrFD = PMSValueRep.Double,

            /// <summary>Floating point double array.</summary>
            PmsVrFDArray = PMSValueRep.DoubleArray,

            /// <summary>String.</summary>
            PmsVrString = PMSValueRep.String,

            /// <summary>String array.</summary>
            PmsVrStringArray = PMSValueRep.StringArray,

            /// <summary>Reference to a persistent object (ROID), e.g. of an audit trail.</summary>
            PmsVrAudit = PMSValueRep.DataROID,

            /// <summary>Array of references to persistent objects.</summary>
            PmsVrAuditArray = PMSValueRep.DataROIDArray,

            /// <summary>Nested data object.</summary>
            PmsVrDataObject = PMSValueRep.DataObject,

            /// <summary>Array of nested data objects.</summary>
            PmsVrDataObjectArray = PMSValueRep.DataObjectArray,

            /// <summary>Bulk data (pixel data).</summary>
            PmsVrPixelMatic = PMSValueRep.BulkData,

            /// <summary>Binary only byte array.</summary>
            PmsVrBinary = PMSValueRep.ByteArrayForBinary
        }

        #endregion

        #region Fields

        /// <summary>
        /// Names of the PMS VRs (ByteArray ... ByteArrayForBinary), indexed by their code: the names
        /// of the <see cref="PMSValueRep"/> constants.
        /// </summary>
        private static readonly string[] pmsVrNames = NamesByCode(typeof(PMSValueRep), PMSValueRep.ByteArrayForBinary);

        /// <summary>
        /// Names of the DICOM VRs (AE ... OF), indexed by their code: the names of the
        /// <see cref="DICOMValueRep"/> constants.
        /// </summary>
        private static readonly string[] dicomVrNames = NamesByCode(typeof(DICOMValueRep), DICOMValueRep.OF);

        /// <summary>
        /// Meaning of the DICOM VRs, indexed by their code.
        /// </summary>
        private static readonly string[] dicomVrDefinitions = new string[]
            {
                "Application Entity", "Age String", "Attribute Tag", "Code String", "Date",
                "Decimal String", "Date Time", "Floating Point Single", "Floating Point Double",
                "Integer String", "Long String", "Long Text", "Other Byte String", "Other Word String",
                "Person Name", "Short String", "Signed Long", "Sequence of Items", "Signed Short",
                "Short Text", "Time", "Unique Identifier (UID)", "Unsigned Long", "Unknown",
                "Unsigned Short", "Unlimited Text", "Other Float String"
            };

        #endregion

        #region Names

        /// <summary>
        /// Gets the names of the integer constants of a class of VR codes, indexed by their code.
        /// </summary>
        /// <param name="codes">The class of VR codes.</param>
        /// <param name="lastCode">The highest code that is named; codes below 0 are not named.</param>
        /// <returns>The name of each code 0 ... <paramref name="lastCode"/>.</returns>
        private static string[] NamesByCode(Type codes, int lastCode)
        {
            string[] names = new string[lastCode + 1];
            foreach (FieldInfo field in codes.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                int code = (int)field.GetRawConstantValue();
                if ((code >= 0) && (code <= lastCode))
                {
                    names[code] = field.Name;
                }
            }
            return names;
        }

        #endregion

        #region PMS VR

        /// <summary>
        /// Checks a PMS value representation.
        /// </summary>
        /// <param name="vr">The PMS VR code.</param>
        /// <param name="mandatory">True if the VR must be defined; false if undefined (-1) is accepted too.</param>
        /// <returns>True if the code is a PMS VR (or undefined and not mandatory).</returns>
        public static bool IsValidPmsvR(int vr, bool mandatory)
        {
            if (vr == PMSValueRep.None)
            {
                return !mandatory;
            }
            return (vr >= 0) && (vr < pmsVrNames.Length);
        }

        /// <summary>
        /// Gets the name of a PMS value representation.
        /// </summary>
        /// <param name="vr">The PMS VR code.</param>
        /// <returns>The name (e.g. "StringArray"), "Undefined" for -1, or the code itself if unknown.</returns>
        public static string PmsVrString(int vr)
        {
            if (vr == PMSValueRep.None)
            {
                return "Undefined";
            }
            if ((vr >= 0) && (vr < pmsVrNames.Length))
            {
                return pmsVrNames[vr];
            }
            return "Unknown PMS VR " + vr.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Checks whether a PMS value representation conflicts with the one of a definition.
        /// </summary>
        /// <param name="vr">The PMS VR that is used.</param>
        /// <param name="definedVr">The PMS VR of the attribute definition.</param>
        /// <returns>True if both are defined and differ.</returns>
        public static bool ConflictingPmsVR(int vr, int definedVr)
        {
            return (vr != PMSValueRep.None) && (definedVr != PMSValueRep.None) && (vr != definedVr);
        }

        #endregion

        #region DICOM VR

        /// <summary>
        /// Checks a DICOM value representation.
        /// </summary>
        /// <param name="vr">The DICOM VR code.</param>
        /// <param name="mandatory">True if the VR must be defined; false if undefined (-1) is accepted too.</param>
        /// <returns>True if the code is a DICOM VR (or undefined and not mandatory).</returns>
        public static bool IsValidDicomVr(int vr, bool mandatory)
        {
            if (vr == DICOMValueRep.None)
            {
                return !mandatory;
            }
            return (vr >= 0) && (vr < dicomVrNames.Length);
        }

        /// <summary>
        /// Gets the name of a DICOM value representation.
        /// </summary>
        /// <param name="vr">The DICOM VR code.</param>
        /// <returns>The two letter name (e.g. "SQ"), "Undefined" for -1, or the code itself if unknown.</returns>
        public static string DicomVrString(int vr)
        {
            if (vr == DICOMValueRep.None)
            {
                return "Undefined";
            }
            if ((vr >= 0) && (vr < dicomVrNames.Length))
            {
                return dicomVrNames[vr];
            }
            return "Unknown DICOM VR " + vr.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the name and meaning of a DICOM value representation.
        /// </summary>
        /// <param name="vr">The DICOM VR code.</param>
        /// <returns>E.g. "SQ (Sequence of Items)"; for an undefined or unknown code as <see cref="DicomVrString"/>.</returns>
        public static string DicomVrDefinitionString(int vr)
        {
            if ((vr >= 0) && (vr < dicomVrDefinitions.Length))
            {
                return dicomVrNames[vr] + " (" + dicomVrDefinitions[vr] + ")";
            }
            return DicomVrString(vr);
        }

        /// <summary>
        /// Checks whether a DICOM value representation conflicts with the one of a definition.
        /// </summary>
        /// <param name="vr">The DICOM VR that is used.</param>
        /// <param name="definedVr">The DICOM VR of the attribute definition.</param>
        /// <returns>True if both are defined and differ.</returns>
        public static bool ConflictingDicomVR(int vr, int definedVr)
        {
            return (vr != DICOMValueRep.None) && (definedVr != DICOMValueRep.None) && (vr != definedVr);
        }

        #endregion
    }
}
