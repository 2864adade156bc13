// Stand-in for the platform's data-object toolkit (namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess):
// only the members this library calls, done for real on the data-object interfaces (copying, moving and
// setting in DataObjectCopy).
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess
{
    /// <summary>Helpers that work on data objects through their interfaces.</summary>
    public static partial class DataObjectToolkit
    {
        #region Lookup

        /// <summary>The value of the attribute, or null if the object is null or the attribute absent.</summary>
        public static IDataAttributeValue GetAttributeValue(IDataObject dataObject, uint tag)
        {
            if (dataObject == null || !dataObject.HasAttribute(tag))
            {
                return null;
            }
            return dataObject.GetAttributeValue(tag);
        }

        /// <summary>
        /// The stored value representations of an attribute (-1 when absent).
        /// </summary>
        /// <returns>The attribute, or null if absent.</returns>
        public static IDataAttribute GetStoredVRInformation(IDataObject dataObject, uint tag, out int pmsVR, out int dicomVR)
        {
            pmsVR = (int)PmsRepresentation.UNDEFINED;
            dicomVR = -1;
            IDataAttribute attribute = (dataObject != null && dataObject.HasAttribute(tag)) ? dataObject.GetAttribute(tag) : null;
            if (attribute != null)
            {
                pmsVR = attribute.PMSRepresentation;
                dicomVR = attribute.DICOMRepresentation;
            }
            return attribute;
        }

        /// <summary>
        /// Adds the data object, and every data object nested in it (depth first), that has the tag
        /// to the collection; with findFirstOnly, stops at the first one found.
        /// </summary>
        public static void FindTagInNestedDataObjects(IDataObject dataObject, uint tag, IList collection, bool findFirstOnly)
        {
            FindInNested(dataObject, tag, collection, findFirstOnly);
        }

        /// <summary>The data object or its nearest ancestor that has the tag, or null.</summary>
        public static IDataObject FindTagInHierarchy(IDataObject dataObject, uint tag)
        {
            return FindTag(dataObject, tag, true);
        }

        /// <summary>The data object or its nearest ancestor that has the tag, or null.</summary>
        public static IDataObject FindTag(IDataObject dataObject, uint tag)
        {
            return FindTag(dataObject, tag, true);
        }

        /// <summary>
        /// The data object if it has the tag; else, with up, its nearest ancestor that has it,
        /// without up, the first nested data object (depth first) that has it; null if none.
        /// </summary>
        public static IDataObject FindTag(IDataObject dataObject, uint tag, bool up)
        {
            if (up)
            {
                while (dataObject != null && !dataObject.HasAttribute(tag))
                {
                    IHierarchicalDataObject hierarchical = dataObject as IHierarchicalDataObject;
                    dataObject = hierarchical != null ? hierarchical.Parent : null;
                }
                return dataObject;
            }
            IList found = new ArrayList(1);
            FindInNested(dataObject, tag, found, true);
            return found.Count > 0 ? (IDataObject)found[0] : null;
        }

        /// <summary>Depth first search of nested data objects; returns true when done (first found).</summary>
        private static bool FindInNested(IDataObject dataObject, uint tag, IList collection, bool findFirstOnly)
        {
            if (dataObject == null)
            {
                return false;
            }
            if (dataObject.HasAttribute(tag))
            {
                collection.Add(dataObject);
                if (findFirstOnly)
                {
                    return true;
                }
            }
            uint[] tags = dataObject.AttributeTags;
            if (tags == null)
            {
                return false;
            }
            foreach (uint attributeTag in tags)
            {
                IDataAttributeValue value = dataObject.GetAttributeValue(attributeTag);
                IDataObject nested = value as IDataObject;
                if (nested != null && FindInNested(nested, tag, collection, findFirstOnly))
                {
                    return true;
                }
                IDataObjectArray nestedArray = value as IDataObjectArray;
                if (nestedArray != null)
                {
                    for (int i = 0; i < nestedArray.NrOfElements; i++)
                    {
                        if (FindInNested(nestedArray[i], tag, collection, findFirstOnly))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region Text

        /// <summary>
        /// The value as text: scalars as they are, arrays as their elements separated by "\",
        /// data objects as their type; numbers in the invariant or the current culture; null if no value.
        /// </summary>
        public static string GetStringRepresentationOfValue(PmsRepresentation pmsRepresentation, IDataAttributeValue value, bool isInvariantCulture)
        {
            if (value == null)
            {
                return null;
            }
            IFormatProvider format = isInvariantCulture ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture;
            switch (pmsRepresentation)
            {
                case PmsRepresentation.STRING: return ((IString)value).Value;
                case PmsRepresentation.DATA_ROID: return ((IDataROID)value).Value;
                case PmsRepresentation.INT16: return ((IInt16)value).Value.ToString(format);
                case PmsRepresentation.UINT16: return ((IUInt16)value).Value.ToString(format);
                case PmsRepresentation.INT32: return ((IInt32)value).Value.ToString(format);
                case PmsRepresentation.UINT32: return ((IUInt32)value).Value.ToString(format);
                case PmsRepresentation.INT64: return ((IInt64)value).Value.ToString(format);
                case PmsRepresentation.SINGLE: return ((ISingle)value).Value.ToString(format);
                case PmsRepresentation.DOUBLE: return ((IDouble)value).Value.ToString(format);
                case PmsRepresentation.DATA_OBJECT: return ((IDataObject)value).Type;
                case PmsRepresentation.STRING_ARRAY: return Join(((IStringArray)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.DATA_ROID_ARRAY: return Join(((IDataROIDArray)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.INT16_ARRAY: return Join(((IInt16Array)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.UINT16_ARRAY: return Join(((IUInt16Array)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.INT32_ARRAY: return Join(((IInt32Array)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.UINT32_ARRAY: return Join(((IUInt32Array)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.INT64_ARRAY: return Join(((IInt64Array)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.SINGLE_ARRAY: return Join(((ISingleArray)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.DOUBLE_ARRAY: return Join(((IDoubleArray)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.BYTE_ARRAY:
                case PmsRepresentation.BYTE_ARRAY_BINARY: return Join(((IByteArray)value).GetElementsRange(0, value.NrOfElements - 1), format);
                case PmsRepresentation.DATA_OBJECT_ARRAY:
                    {
                        IDataObject[] objects = ((IDataObjectArray)value).GetElementsRange(0, value.NrOfElements - 1);
                        string[] types = new string[objects == null ? 0 : objects.Length];
                        for (int i = 0; i < types.Length; i++)
                        {
                            types[i] = objects[i] == null ? null : objects[i].Type;
                        }
                        return Join(types, format);
                    }
                default: return value.ToString();
            }
        }

        /// <summary>The elements as text, separated by "\".</summary>
        private static string Join(Array elements, IFormatProvider format)
        {
            if (elements == null)
            {
                return string.Empty;
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < elements.Length; i++)
            {
                if (i > 0)
                {
                    text.Append('\\');
                }
                object element = elements.GetValue(i);
                IFormattable formattable = element as IFormattable;
                text.Append(formattable != null ? formattable.ToString(null, format) : Convert.ToString(element, format));
            }
            return text.ToString();
        }

        #endregion

        #region Copy, move and set (done by DataObjectCopy)

        /// <summary>Moves (or copies) an attribute to another tag of another object.</summary>
        public static void MoveDataAttribute(uint fromTag, IDataObject fromDataObject, uint toTag, IDataObject toDataObject, bool removeOriginal)
        {
            DataObjectCopy.MoveDataAttribute(fromTag, fromDataObject, toTag, toDataObject, removeOriginal);
        }

        /// <summary>Deep copy of a data object, made in the broker context.</summary>
        public static IDataObject CopyDataObject(IDataObject dataObject, IDataDictionary dataDictionary, string brokerContext)
        {
            return DataObjectCopy.CopyDataObject(dataObject, dataDictionary, brokerContext);
        }

        /// <summary>Deep copy of a data object, read through its read access.</summary>
        public static IDataObject CopyDataObjectViaReadAccess(IDataObject dataObject, IDataDictionary dataDictionary, string brokerContext)
        {
            return DataObjectCopy.CopyDataObjectViaReadAccess(dataObject, dataDictionary, brokerContext);
        }

        /// <summary>Deep copy of a data object, made by the factory.</summary>
        public static IDataObject CopyDataObjectViaFactory(IDataObject dataObject, IDataDictionary dataDictionary, IDataObjectFactory dataObjectFactory)
        {
            return DataObjectCopy.CopyDataObjectViaFactory(dataObject, dataDictionary, dataObjectFactory);
        }

        /// <summary>Copies the attributes with the tags from the read access to the write access.</summary>
        public static void CopyAttributesViaReadAccess(IDataObjectReadAccess readAccess, IDataObjectWriteAccess writeAccess, IDataObjectAttributeModify modify, uint[] tags, IDataDictionary dataDictionary, string brokerContext)
        {
            DataObjectCopy.CopyAttributesViaReadAccess(readAccess, writeAccess, modify, tags, dataDictionary, brokerContext);
        }

        /// <summary>Copies one attribute, deep for nested data objects.</summary>
        public static void CopyDataObjectAttribute(IDataObject fromDataObject, uint tag, int pmsVR, int dicomVR, IDataObject toDataObject, IDataObjectAttributeModify modify, IDataDictionary dataDictionary, string brokerContext)
        {
            DataObjectCopy.CopyDataObjectAttribute(fromDataObject, tag, pmsVR, dicomVR, toDataObject, modify, dataDictionary, brokerContext);
        }

        /// <summary>Copies one attribute with the given value representations.</summary>
        public static void CopyAttribute(IDataObject fromDataObject, uint tag, int pmsVR, int dicomVR, IDataObject toDataObject, IDataObjectAttributeModify modify)
        {
            DataObjectCopy.CopyAttribute(fromDataObject, tag, pmsVR, dicomVR, toDataObject, modify);
        }

        /// <summary>Sets an attribute value (nested data objects made by the factory).</summary>
        public static void SetAttribute(IDataObjectWriteAccess dataObject, uint tag, int pmsVR, IDataAttributeValue value, IDataObjectFactory dataObjectFactory)
        {
            DataObjectCopy.SetAttribute(dataObject, tag, pmsVR, -1, value, dataObjectFactory, null);
        }

        /// <summary>Sets an attribute value with its DICOM value representation.</summary>
        public static void SetAttribute(IDataObjectWriteAccess dataObject, uint tag, int pmsVR, int dicomVR, IDataAttributeValue value, IDataObjectFactory dataObjectFactory, IDataDictionary dataDictionary)
        {
            DataObjectCopy.SetAttribute(dataObject, tag, pmsVR, dicomVR, value, dataObjectFactory, dataDictionary);
        }

        #endregion
    }
}
