// Stand-in for the platform's data-object interfaces (data objects, their access interfaces,
// attributes and attribute values): only the members this library calls.
// PMS value representations (pmsVR) are the codes of PmsRepresentation; DICOM value
// representations (dicomVR) are DICOM VR codes, only stored and reported here; -1 means undefined.
using System.Collections;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Types;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
    #region Value representations

    /// <summary>
    /// The PMS value representations: the kind of value an attribute holds. These are the codes
    /// that data objects, attributes and attribute definitions report as their PMS representation.
    /// </summary>
    public enum PmsRepresentation
    {
        UNDEFINED = -1,
        BYTE_ARRAY = 0,
        INT16 = 1,
        INT16_ARRAY = 2,
        UINT16 = 3,
        UINT16_ARRAY = 4,
        INT32 = 5,
        INT32_ARRAY = 6,
        UINT32 = 7,
        UINT32_ARRAY = 8,
        INT64 = 9,
        INT64_ARRAY = 10,
        SINGLE = 11,
        SINGLE_ARRAY = 12,
        DOUBLE = 13,
        DOUBLE_ARRAY = 14,
        STRING = 15,
        STRING_ARRAY = 16,
        DATA_ROID = 17,
        DATA_ROID_ARRAY = 18,
        DATA_OBJECT = 19,
        DATA_OBJECT_ARRAY = 20,
        BULK_DATA = 21,
        BYTE_ARRAY_BINARY = 22,
    }

    #endregion

    #region Data objects

    /// <summary>A data object: a typed set of attributes, each identified by its tag.</summary>
    public partial interface IDataObject
    {
        /// <summary>The object type name (from the dictionary), e.g. "Patient".</summary>
        string Type { get; }

        /// <summary>Sets the object type; the object is emptied.</summary>
        void Init(string objectType);

        /// <summary>Whether the object type is the given type or one of its sub types.</summary>
        bool IsKindOfType(string objectType);

        /// <summary>The number of attributes present.</summary>
        int NumberOfAttributes { get; }

        /// <summary>The tags of the attributes present.</summary>
        uint[] AttributeTags { get; }

        /// <summary>The attributes present (<see cref="IDataAttribute"/>).</summary>
        IList Attributes { get; }

        /// <summary>Whether an attribute with the tag is present (with or without value).</summary>
        bool HasAttribute(uint tag);

        /// <summary>The attribute with the tag, or null if absent.</summary>
        IDataAttribute GetAttribute(uint tag);

        /// <summary>The value of the attribute with the tag, or null if absent or without value.</summary>
        IDataAttributeValue GetAttributeValue(uint tag);

        /// <summary>Removes the attribute with the tag, if present.</summary>
        void RemoveTag(uint tag);

        /// <summary>Sets the attribute with the tag present without a value.</summary>
        void SetAttributeNoValue(uint tag, int pmsVR, int dicomVR);

        /// <summary>Sets the attribute with the tag to the value.</summary>
        void SetAttributeValue(uint tag, int pmsVR, int dicomVR, IDataAttributeValue value);

        /// <summary>Sets the attribute with the tag to nested data objects.</summary>
        void SetDataObject(uint tag, int pmsVR, int dicomVR, IDataObject[] values);
    }

    /// <summary>Typed reading of attribute values: each returns all values of the tag (null if absent).</summary>
    public partial interface IDataObjectReadAccess
    {
        byte[] GetByte(uint tag);
        short[] GetInt16(uint tag);
        ushort[] GetUInt16(uint tag);
        int[] GetInt32(uint tag);
        uint[] GetUInt32(uint tag);
        long[] GetInt64(uint tag);
        float[] GetSingle(uint tag);
        double[] GetDouble(uint tag);
        string[] GetString(uint tag);
        string[] GetDataROID(uint tag);
        IDataObject[] GetDataObject(uint tag);
        IBulkData[] GetBulkData(uint tag);
    }

    /// <summary>Typed writing of attribute values, with their PMS and DICOM value representation.</summary>
    public partial interface IDataObjectWriteAccess
    {
        void SetByte(uint tag, int pmsVR, int dicomVR, byte[] values);
        void SetInt16(uint tag, int pmsVR, int dicomVR, short[] values);
        void SetUInt16(uint tag, int pmsVR, int dicomVR, ushort[] values);
        void SetInt32(uint tag, int pmsVR, int dicomVR, int[] values);
        void SetUInt32(uint tag, int pmsVR, int dicomVR, uint[] values);
        void SetInt64(uint tag, int pmsVR, int dicomVR, long[] values);
        void SetSingle(uint tag, int pmsVR, int dicomVR, float[] values);
        void SetDouble(uint tag, int pmsVR, int dicomVR, double[] values);
        void SetString(uint tag, int pmsVR, int dicomVR, string[] values);
        void SetDataROID(uint tag, int pmsVR, int dicomVR, string[] values);
        void SetDataObject(uint tag, int pmsVR, int dicomVR, IDataObject[] values);
        void SetBulkData(uint tag, int pmsVR, int dicomVR, IBulkData[] values);

        /// <summary>Sets a string attribute given by its DICOM VR and the kind of its value.</summary>
        void SetString(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, string[] values);

        /// <summary>Sets an unsigned 32 bit attribute given by its DICOM VR and the kind of its value.</summary>
        void SetUInt32(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, uint[] values);

        /// <summary>Removes the attribute with the tag, if present.</summary>
        void RemoveTag(uint tag);
    }

    /// <summary>Setting attributes as attribute values.</summary>
    public partial interface IDataObjectAttributeModify
    {
        void SetAttributeNoValue(uint tag, int pmsVR, int dicomVR);
        void SetAttributeValue(uint tag, int pmsVR, int dicomVR, IDataAttributeValue value);

        /// <summary>Sets an attribute value given by its DICOM VR and the kind of its value.</summary>
        void SetAttributeValue(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, IDataAttributeValue value);
    }

    /// <summary>Modifying the attribute set of a data object.</summary>
    public partial interface IDataObjectModify
    {
        void AddAttribute(IDataAttribute attribute);
        void RemoveTag(uint tag);
        IDataObject[] GetDataObject(uint tag);
    }

    /// <summary>Dictionary information about a data object and its attributes.</summary>
    public partial interface IDataObjectDictionaryAccess
    {
        IDataObjectTypeDefinition ObjectTypeDefinition { get; }
        IDataAttributeDefinition GetAttributeDefinition(uint tag);
        int GetPMSRepresentation(uint tag);
        int GetDICOMRepresentation(uint tag);
        string GetName(uint tag);
    }

    /// <summary>An object that knows the dictionary it was made with.</summary>
    public partial interface IGetDataDictionary
    {
        IDataDictionary Dictionary { get; }
    }

    /// <summary>A data object in a parent/children hierarchy.</summary>
    public partial interface IHierarchicalDataObject : IDataObject
    {
        /// <summary>The parent, or null for the top.</summary>
        IHierarchicalDataObject Parent { get; }

        /// <summary>The children (<see cref="IHierarchicalDataObject"/>).</summary>
        IList Children { get; }

        /// <summary>The children of the given type (or a sub type).</summary>
        IList GetChildrenOfType(string objectType);

        /// <summary>Takes type and attributes of the given data object.</summary>
        void InitFrom(IDataObject dataObject);
    }

    /// <summary>Building a hierarchy.</summary>
    public partial interface IHierarchicalDataObjectModify : IHierarchicalDataObject
    {
        new IHierarchicalDataObject Parent { get; set; }
        void AddChild(IHierarchicalDataObject child);
    }

    /// <summary>A data object stored in a repository, identified by its ROID.</summary>
    public partial interface IPersistentDataObject : IHierarchicalDataObject
    {
        string ROID { get; }

        /// <summary>Writes the object back to its repository.</summary>
        void Save();
    }

    /// <summary>Creates data objects of a type.</summary>
    public partial interface IDataObjectFactory
    {
        IDataObject CreateDataObject(string objectType);
    }

    /// <summary>Creates attribute values (e.g. for query expressions) of a PMS value representation.</summary>
    public partial interface IDataAttributeValueFactory
    {
        /// <summary>A new, empty value of the PMS representation for the attribute <paramref name="tag"/> of <paramref name="objectType"/> (may be null).</summary>
        IDataAttributeValue CreateDataAttributeValue(int pmsRepresentation, uint tag, string objectType);
    }

    #endregion

    #region Attributes and values

    /// <summary>One attribute: tag, value representations and value.</summary>
    public partial interface IDataAttribute
    {
        uint Tag { get; }
        int PMSRepresentation { get; }
        int DICOMRepresentation { get; }

        /// <summary>The value, or null if the attribute has no value.</summary>
        IDataAttributeValue Value { get; }

        /// <summary>Number of value elements (1 for a scalar, 0 without value).</summary>
        int NrOfElements { get; }

        /// <summary>The nested data objects of a data object (array) attribute.</summary>
        IDataObject[] DataObject { get; }

        void Init(uint tag);
        void InitFrom(IDataAttribute source);
    }

    /// <summary>A value of an attribute: a scalar, an array, a data object or bulk data.</summary>
    public partial interface IDataAttributeValue
    {
        /// <summary>Number of elements (1 for a scalar).</summary>
        int NrOfElements { get; }

        /// <summary>Takes the value of another value; null makes it empty.</summary>
        void InitFrom(IDataAttributeValue source);

        /// <summary>Compares with another value.</summary>
        CompareResult Compare(IDataAttributeValue other);
    }

    public partial interface IString : IDataAttributeValue { string Value { get; set; } }
    public partial interface IInt16 : IDataAttributeValue { short Value { get; set; } }
    public partial interface IUInt16 : IDataAttributeValue { ushort Value { get; set; } }
    public partial interface IInt32 : IDataAttributeValue { int Value { get; set; } }
    public partial interface IUInt32 : IDataAttributeValue { uint Value { get; set; } }
    public partial interface IInt64 : IDataAttributeValue { long Value { get; set; } }
    public partial interface ISingle : IDataAttributeValue { float Value { get; set; } }
    public partial interface IDouble : IDataAttributeValue { double Value { get; set; } }
    public partial interface IDataROID : IDataAttributeValue { string Value { get; set; } }

    // Array values: this[i], get_Element(i), GetElementsRange(first, last) and
    // SetElementsRange(first, last, values) (bounds inclusive), as far as the library calls them.

    public partial interface IByteArray : IDataAttributeValue
    {
        byte this[int index] { get; }
        byte[] GetElementsRange(int first, int last);
    }

    public partial interface IInt16Array : IDataAttributeValue
    {
        short this[int index] { get; }
        short get_Element(int index);
        short[] GetElementsRange(int first, int last);
    }

    public partial interface IUInt16Array : IDataAttributeValue
    {
        ushort this[int index] { get; }
        ushort get_Element(int index);
        ushort[] GetElementsRange(int first, int last);
    }

    public partial interface IInt32Array : IDataAttributeValue
    {
        int this[int index] { get; }
        int get_Element(int index);
        int[] GetElementsRange(int first, int last);
    }

    public partial interface IUInt32Array : IDataAttributeValue
    {
        uint this[int index] { get; }
        uint get_Element(int index);
        uint[] GetElementsRange(int first, int last);
    }

    public partial interface IInt64Array : IDataAttributeValue
    {
        long this[int index] { get; }
        long get_Element(int index);
        long[] GetElementsRange(int first, int last);
    }

    public partial interface ISingleArray : IDataAttributeValue
    {
        float this[int index] { get; }
        float get_Element(int index);
        float[] GetElementsRange(int first, int last);
    }

    public partial interface IDoubleArray : IDataAttributeValue
    {
        double this[int index] { get; }
        double[] GetElementsRange(int first, int last);
    }

    public partial interface IStringArray : IDataAttributeValue
    {
        string this[int index] { get; }
        string get_Element(int index);
        string[] GetElementsRange(int first, int last);
    }

    public partial interface IDataROIDArray : IDataAttributeValue
    {
        string this[int index] { get; }
        string get_Element(int index);
        string[] GetElementsRange(int first, int last);
    }

    public partial interface IDataObjectArray : IDataAttributeValue
    {
        void Init(int nrOfElements);
        IDataObject this[int index] { get; }
        IDataObject get_Element(int index);
        IDataObject[] GetElementsRange(int first, int last);
        void SetElementsRange(int first, int last, IDataObject[] values);
    }

    #endregion
}
