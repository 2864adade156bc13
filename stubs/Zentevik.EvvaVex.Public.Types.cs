// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Types
{
    /// <summary>DICOM value representations; the values are the DICOM VR codes the data objects store.</summary>
    public enum ValueRepresentation
    {
        SQ = 17,
        UI = 21,
        UL = 22,
    }

    /// <summary>The kind of value an attribute holds; the values are the PMS value representation codes.</summary>
    public enum AttributeValueType
    {
        UInt32 = (int)PmsRepresentation.UINT32,
        String = (int)PmsRepresentation.STRING,
        DataObject = (int)PmsRepresentation.DATA_OBJECT,
    }
}
