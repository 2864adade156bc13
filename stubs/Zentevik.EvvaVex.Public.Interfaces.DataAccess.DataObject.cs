// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
    /// <summary>Result of comparing two values or objects.</summary>
    public enum CompareResult
    {
        Less = -1,
        Equal = 0,
        Greater = 1,
        Error = 2,
        NotAvailable = 3,
    }

    public partial interface IByteArray
    {
    }

    public partial interface IDataAttribute
    {
    }

    public partial interface IDataAttributeValue
    {
    }

    public partial interface IDataObject
    {
    }

    public partial interface IDataObjectArray
    {
    }

    public partial interface IDataObjectAttributeModify
    {
    }

    public partial interface IDataObjectDictionaryAccess
    {
    }

    public partial interface IDataObjectFactory
    {
    }

    public partial interface IDataObjectModify
    {
    }

    public partial interface IDataObjectReadAccess
    {
    }

    public partial interface IDataObjectWriteAccess
    {
    }

    public partial interface IDataROID
    {
    }

    public partial interface IDataROIDArray
    {
    }

    public partial interface IDouble
    {
    }

    public partial interface IDoubleArray
    {
    }

    public partial interface IHierarchicalDataObject
    {
    }

    public partial interface IHierarchicalDataObjectModify
    {
    }

    public partial interface IInt16
    {
    }

    public partial interface IInt16Array
    {
    }

    public partial interface IInt32
    {
    }

    public partial interface IInt32Array
    {
    }

    public partial interface IInt64
    {
    }

    public partial interface IInt64Array
    {
    }

    public partial interface IPersistentDataObject
    {
    }

    public partial interface ISerializedDataObject
    {
    }

    public partial interface ISingle
    {
    }

    public partial interface ISingleArray
    {
    }

    public partial interface IString
    {
    }

    public partial interface IStringArray
    {
    }

    public partial interface IUInt16
    {
    }

    public partial interface IUInt16Array
    {
    }

    public partial interface IUInt32
    {
    }

    public partial interface IUInt32Array
    {
    }

}
