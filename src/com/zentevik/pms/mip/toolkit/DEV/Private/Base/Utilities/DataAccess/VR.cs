namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Kinds of attribute values, named after the DICOM value representations they hold,
    /// with the PMS value representation code (<see cref="PMSValueRep"/>) that stores them.
    /// </summary>
    /// <remarks>
    /// A stored PMS value representation can be cast to this type and back
    /// (see <see cref="DataObjectAssist"/>), so each member has the code of
    /// <see cref="PMSValueRep"/> that holds values of its kind.
    /// </remarks>
    internal enum VR
    {
        /// <summary>No value representation given.</summary>
        xUnspecified = PMSValueRep.None,
        /// <summary>Bytes.</summary>
        xByte = PMSValueRep.ByteArray,
        /// <summary>Signed short (SS).</summary>
        xSS = PMSValueRep.Int16,
        /// <summary>Unsigned short (US).</summary>
        xUS = PMSValueRep.UInt16,
        /// <summary>Other word string (OW): 16 bit words.</summary>
        xOtherWord = PMSValueRep.UInt16Array,
        /// <summary>Signed long (SL).</summary>
        xSL = PMSValueRep.Int32,
        /// <summary>Unsigned long (UL).</summary>
        xUL = PMSValueRep.UInt32,
        /// <summary>Attribute tag (AT): 32 bit tag numbers.</summary>
        xAT = PMSValueRep.UInt32Array,
        /// <summary>Floating point single (FL).</summary>
        xFL = PMSValueRep.Single,
        /// <summary>Floating point double (FD).</summary>
        xFD = PMSValueRep.Double,
        /// <summary>Decimal string (DS): decimal numbers.</summary>
        xDecimalString = PMSValueRep.DoubleArray,
        /// <summary>Short string (SH).</summary>
        xShortString = PMSValueRep.String,
        /// <summary>Long string (LO): multiple strings.</summary>
        xLongString = PMSValueRep.StringArray,
        /// <summary>A nested data set.</summary>
        xDataSet = PMSValueRep.DataObject,
        /// <summary>Items of a sequence.</summary>
        xItem = PMSValueRep.DataObjectArray,
        /// <summary>Lookup table data, held as bulk data.</summary>
        xLUT = PMSValueRep.BulkData,
        /// <summary>Other byte string (OB).</summary>
        xOtherByte = PMSValueRep.ByteArrayForBinary,
        /// <summary>Unknown (UN).</summary>
        xUnknown = PMSValueRep.UnknownObject,
    }
}
