// Stand-in for the platform's private data-object interfaces (the creation interfaces of the
// in-memory implementation and the package-internal initialisation of objects and attributes):
// only the members this library calls.
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject
{
    /// <summary>Creates the data objects and attributes of one implementation.</summary>
    public partial interface IDataObjectCreate
    {
        IPersistentDataObject CreateIPersistentDataObject();
        IHierarchicalDataObject CreateIHierarchicalDataObject();
        IHierarchicalDataObjectModify CreateIHierarchicalDataObjectModify();
        IDataObject CreateIDataObject();
        IDataAttribute CreateIDataAttribute();
    }

    /// <summary>Creates the (empty) attribute values of one implementation.</summary>
    public partial interface IDataAttributeCreate
    {
        IString CreateIString();
        IInt16 CreateIInt16();
        IUInt16 CreateIUInt16();
        IInt32 CreateIInt32();
        IUInt32 CreateIUInt32();
        IInt64 CreateIInt64();
        ISingle CreateISingle();
        IDouble CreateIDouble();
        IDataROID CreateIDataROID();
        IStringArray CreateIStringArray();
        IInt16Array CreateIInt16Array();
        IUInt16Array CreateIUInt16Array();
        IInt32Array CreateIInt32Array();
        IUInt32Array CreateIUInt32Array();
        IInt64Array CreateIInt64Array();
        ISingleArray CreateISingleArray();
        IDoubleArray CreateIDoubleArray();
        IDataROIDArray CreateIDataROIDArray();
        IByteArray CreateIByteArray();
        IDataObjectArray CreateIDataObjectArray();
        IBulkData CreateIBulkData();
    }

    /// <summary>Package-internal initialisation of a data object.</summary>
    public partial interface IPkgDataObject
    {
        /// <summary>Sets the object type, with the dictionary that defines it; the object is emptied.</summary>
        void Init(string objectType, IDataDictionary dictionary);

        /// <summary>Makes room for at least that many attributes.</summary>
        void EnsureCapacity(int nrOfAttributes);
    }

    /// <summary>Package-internal initialisation of a data attribute.</summary>
    public partial interface IPkgDataAttribute
    {
        /// <summary>Sets the tag; representations come from the dictionary's definition of the tag.</summary>
        void Init(uint tag, IDataDictionary dictionary);

        int PMSRepresentation { set; }
        int DICOMRepresentation { set; }

        /// <summary>The dictionary definition of the attribute, or null.</summary>
        IDataAttributeDefinition AttributeDefinition { get; }
    }

    /// <summary>Setting the dictionary of an object.</summary>
    public partial interface ISetDictionary
    {
        IDataDictionary Dictionary { set; }
    }

    /// <summary>Setting the ROID of a persistent data object.</summary>
    public partial interface IPersistentDataObjectInit
    {
        string ROID { set; }
    }
}
