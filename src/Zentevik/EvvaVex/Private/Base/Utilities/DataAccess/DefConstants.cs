namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Value representation constants of the data access utilities: the PMS value representations
    /// (<c>PMSVR...</c>, from <see cref="PMSValueRep"/>) and the DICOM value representations
    /// (<c>DataVR...</c>, from <see cref="DICOMValueRep"/>).
    /// </summary>
    public static class DefConstants
    {
        #region PMS value representations

        /// <summary>Undefined PMS value representation.</summary>
        public const int PMSVRUndefined = PMSValueRep.None;

        /// <summary>PMS value representation of a byte array.</summary>
        public const int PMSVRByteArray = PMSValueRep.ByteArray;

        /// <summary>PMS value representation of a byte array that is binary only.</summary>
        public const int PMSVRByteArrayBinaryOnly = PMSValueRep.ByteArrayForBinary;

        /// <summary>PMS value representation of a signed 16 bit integer.</summary>
        public const int PMSVRInt16 = PMSValueRep.Int16;

        /// <summary>PMS value representation of an array of signed 16 bit integers.</summary>
        public const int PMSVRInt16Array = PMSValueRep.Int16Array;

        /// <summary>PMS value representation of an unsigned 16 bit integer.</summary>
        public const int PMSVRUInt16 = PMSValueRep.UInt16;

        /// <summary>PMS value representation of an array of unsigned 16 bit integers.</summary>
        public const int PMSVRUInt16Array = PMSValueRep.UInt16Array;

        /// <summary>PMS value representation of a signed 32 bit integer.</summary>
        public const int PMSVRInt32 = PMSValueRep.Int32;

        /// <summary>PMS value representation of an array of signed 32 bit integers.</summary>
        public const int PMSVRInt32Array = PMSValueRep.Int32Array;

        /// <summary>PMS value representation of an unsigned 32 bit integer.</summary>
        public const int PMSVRUInt32 = PMSValueRep.UInt32;

        /// <summary>PMS value representation of an array of unsigned 32 bit integers.</summary>
        public const int PMSVRUInt32Array = PMSValueRep.UInt32Array;

        /// <summary>PMS value representation of a signed 64 bit integer.</summary>
        public const int PMSVRInt64 = PMSValueRep.Int64;

        /// <summary>PMS value representation of an array of signed 64 bit integers.</summary>
        public const int PMSVRInt64Array = PMSValueRep.Int64Array;

        /// <summary>PMS value representation of a single.</summary>
        public const int PMSVRSingle = PMSValueRep.Single;

        /// <summary>PMS value representation of an array of singles.</summary>
        public const int PMSVRSingleArray = PMSValueRep.SingleArray;

        /// <summary>PMS value representation of a double.</summary>
        public const int PMSVRDouble = PMSValueRep.Double;

        /// <summary>PMS value representation of an array of doubles.</summary>
        public const int PMSVRDoubleArray = PMSValueRep.DoubleArray;

        /// <summary>PMS value representation of a string.</summary>
        public const int PMSVRString = PMSValueRep.String;

        /// <summary>PMS value representation of an array of strings.</summary>
        public const int PMSVRStringArray = PMSValueRep.StringArray;

        /// <summary>PMS value representation of a ROID.</summary>
        public const int PMSVRDataROID = PMSValueRep.DataROID;

        /// <summary>PMS value representation of an array of ROIDs.</summary>
        public const int PMSVRDataROIDArray = PMSValueRep.DataROIDArray;

        /// <summary>PMS value representation of a nested data object.</summary>
        public const int PMSVRDataObject = PMSValueRep.DataObject;

        /// <summary>PMS value representation of an array of nested data objects.</summary>
        public const int PMSVRDataObjectArray = PMSValueRep.DataObjectArray;

        /// <summary>PMS value representation of bulk data.</summary>
        public const int PMSVRBulkData = PMSValueRep.BulkData;

        #endregion

        #region DICOM value representations

        /// <summary>Undefined DICOM value representation.</summary>
        public const int DataVRUndefined = DICOMValueRep.None;

        /// <summary>DICOM value representation US (unsigned short).</summary>
        public const int DataVRUShort = DICOMValueRep.US;

        /// <summary>DICOM value representation UL (unsigned long).</summary>
        public const int DataVRUnsignedLong = DICOMValueRep.UL;

        /// <summary>DICOM value representation IS (integer string).</summary>
        public const int DataVRIntegerString = DICOMValueRep.IS;

        /// <summary>DICOM value representation DS (decimal string).</summary>
        public const int DataVRDecimalString = DICOMValueRep.DS;

        /// <summary>DICOM value representation FL (floating point single).</summary>
        public const int DataVRFloatingPointSingle = DICOMValueRep.FL;

        /// <summary>DICOM value representation FD (floating point double).</summary>
        public const int DataVRFloatingPointDouble = DICOMValueRep.FD;

        /// <summary>DICOM value representation SQ (sequence of items).</summary>
        public const int DataVRSequenceOfItems = DICOMValueRep.SQ;

        #endregion
    }
}
