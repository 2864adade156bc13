// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.InformationModels:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.InformationModels
{
    /// <summary>
    /// PMS value representation codes by the name of the value kind, as the configuration code passes
    /// them to SetAttributeValue/SetString (INTEGER is the Int32 code 5, STRING the String code 15,
    /// ITEM the data object code 19; OB is used for the string arrays of SOP/transfer-syntax pairs: 16).
    /// </summary>
    public static partial class PMSRepresentation
    {
        public const int INTEGER = (int)PmsRepresentation.INT32;
        public const int STRING = (int)PmsRepresentation.STRING;
        public const int OB = (int)PmsRepresentation.STRING_ARRAY;
        public const int ITEM = (int)PmsRepresentation.DATA_OBJECT;
    }
}
