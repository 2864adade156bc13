// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Types
{
    /// <summary>DICOM value representations; the values are the DICOM VR codes the data objects store.</summary>
    public enum ValueRepresentation
    {
        AE = 0, AS = 1, AT = 2, CS = 3, DA = 4, DS = 5, DT = 6, FL = 7, FD = 8, IS = 9,
        LO = 10, LT = 11, OB = 12, OW = 13, PN = 14, SH = 15, SL = 16,
        SQ = 17,
        SS = 18, ST = 19, TM = 20,
        UI = 21,
        UL = 22,
        UN = 23, US = 24, UT = 25, OF = 26,
    }

    /// <summary>The kind of value an attribute holds; the values are the PMS value representation codes.</summary>
    public enum AttributeValueType
    {
        UInt32 = (int)PmsRepresentation.UINT32,
        String = (int)PmsRepresentation.STRING,
        DataObject = (int)PmsRepresentation.DATA_OBJECT,
    }
}
