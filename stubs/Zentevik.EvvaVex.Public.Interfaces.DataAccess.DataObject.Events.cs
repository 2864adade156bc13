// Stand-in for the platform's data-object change events and related data-object interfaces
// (namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject): only the members this library calls.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject
{
    /// <summary>Raised when attributes of a data object were added, removed or changed.</summary>
    /// <param name="dataObject">The data object that changed.</param>
    /// <param name="tags">The tags of the attributes concerned.</param>
    /// <param name="values">The attribute values concerned (one per tag).</param>
    public delegate void DataAttributeEventHandler(IDataObject dataObject, uint[] tags, IDataAttributeValue[] values);

    /// <summary>Raised when nested data objects of a data object were added, removed or changed.</summary>
    /// <param name="dataObject">The data object that changed.</param>
    /// <param name="tags">The tags of the nested-object attributes concerned.</param>
    /// <param name="nestedObjects">The nested objects concerned (one array per tag).</param>
    public delegate void NestedDataObjectEventHandler(IDataObject dataObject, uint[] tags, IDataObject[][] nestedObjects);

    /// <summary>Change events of an active (change-reporting) data object.</summary>
    public partial interface IActiveDataObjectEvents
    {
        event DataAttributeEventHandler DataAttributeAdded;
        event DataAttributeEventHandler DataAttributeRemoved;
        event DataAttributeEventHandler DataAttributeChanged;

        event DataAttributeEventHandler DataAttributeTransientAdded;
        event DataAttributeEventHandler DataAttributeTransientRemoved;
        event DataAttributeEventHandler DataAttributeTransientChanged;

        event NestedDataObjectEventHandler NestedDataObjectAdded;
        event NestedDataObjectEventHandler NestedDataObjectRemoved;
        event NestedDataObjectEventHandler NestedDataObjectChanged;

        event NestedDataObjectEventHandler NestedDataObjectTransientAdded;
        event NestedDataObjectEventHandler NestedDataObjectTransientRemoved;
        event NestedDataObjectEventHandler NestedDataObjectTransientChanged;
    }

    /// <summary>An attribute value that can be set to "no value".</summary>
    public partial interface IDataAttributeModifyValue
    {
        void SetNoValue();
    }
}
