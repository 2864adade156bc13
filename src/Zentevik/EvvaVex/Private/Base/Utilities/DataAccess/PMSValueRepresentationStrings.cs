namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Names belonging to the PMS value representations.
    /// </summary>
    public static class PMSValueRepresentationStrings
    {
        /// <summary>
        /// The broker alias (the interface name) of the attribute value class of each PMS value
        /// representation, indexed by its code (<see cref="PMSValueRep"/>, <see cref="VRStringUtil.pmsVR"/>).
        /// </summary>
        public static readonly string[] pmsVRInterfaceStrings = new string[]
            {
                "IByteArray",       // PMSValueRep.ByteArray
                "IInt16",           // PMSValueRep.Int16
                "IInt16Array",      // PMSValueRep.Int16Array
                "IUInt16",          // PMSValueRep.UInt16
                "IUInt16Array",     // PMSValueRep.UInt16Array
                "IInt32",           // PMSValueRep.Int32
                "IInt32Array",      // PMSValueRep.Int32Array
                "IUInt32",          // PMSValueRep.UInt32
                "IUInt32Array",     // PMSValueRep.UInt32Array
                "IInt64",           // PMSValueRep.Int64
                "IInt64Array",      // PMSValueRep.Int64Array
                "ISingle",          // PMSValueRep.Single
                "ISingleArray",     // PMSValueRep.SingleArray
                "IDouble",          // PMSValueRep.Double
                "IDoubleArray",     // PMSValueRep.DoubleArray
                "IString",          // PMSValueRep.String
                "IStringArray",     // PMSValueRep.StringArray
                "IDataROID",        // PMSValueRep.DataROID
                "IDataROIDArray",   // PMSValueRep.DataROIDArray
                "IDataObject",      // PMSValueRep.DataObject
                "IDataObjectArray", // PMSValueRep.DataObjectArray
                "IBulkData",        // PMSValueRep.BulkData
                "IByteArray"        // PMSValueRep.ByteArrayForBinary
            };
    }
}
