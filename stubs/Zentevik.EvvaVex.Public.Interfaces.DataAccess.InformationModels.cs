// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels:
// only the members this library calls, declared in the shape its callers use.
using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels
{
    /// <summary>
    /// Structural representations an attribute definition reports in its Representation
    /// (the PMS codes of a data object array and of a single data object).
    /// </summary>
    public enum Representation
    {
        EmbeddedDataObject = (int)PmsRepresentation.DATA_OBJECT,
        Sequence = (int)PmsRepresentation.DATA_OBJECT_ARRAY,
    }

}
