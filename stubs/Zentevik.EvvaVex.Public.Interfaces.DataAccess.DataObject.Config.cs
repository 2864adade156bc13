// Stand-in for the platform's data-object interfaces, the parts the configuration and multi-frame code calls: only the members this library calls.
using Zentevik.EvvaVex.Public.Types;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
    /// <summary>Creates attribute values (e.g. for query expressions) of a PMS value representation.</summary>
    public partial interface IDataAttributeValueFactory
    {
        /// <summary>A new, empty value of the PMS representation for the attribute <paramref name="tag"/> of <paramref name="objectType"/> (may be null).</summary>
        IDataAttributeValue CreateDataAttributeValue(int pmsRepresentation, uint tag, string objectType);
    }

    public partial interface IPersistentDataObject
    {
        /// <summary>Writes the object back to its repository.</summary>
        void Save();
    }

    public partial interface IDataObjectWriteAccess
    {
        /// <summary>Sets a string attribute given by its DICOM VR and the kind of its value.</summary>
        void SetString(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, string[] values);

        /// <summary>Sets an unsigned 32 bit attribute given by its DICOM VR and the kind of its value.</summary>
        void SetUInt32(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, uint[] values);
    }

    public partial interface IDataObjectAttributeModify
    {
        /// <summary>Sets an attribute value given by its DICOM VR and the kind of its value.</summary>
        void SetAttributeValue(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, IDataAttributeValue value);
    }
}
