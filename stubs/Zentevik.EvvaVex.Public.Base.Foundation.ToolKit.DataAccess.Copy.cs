// Stand-in for the platform's data-object toolkit: the copying, moving and setting of data objects and
// attributes that DataObjectToolkit's members do, on the data-object interfaces. New data objects are made
// in the broker context asked for (BrokerUtilities, the aliases IPersistentDataObject, IHierarchicalDataObject(Modify),
// IDataObject) or by the factory given.
using System;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess
{
    /// <summary>The copy, move and set work of <see cref="DataObjectToolkit"/>.</summary>
    internal static class DataObjectCopy
    {
        private const int Undefined = -1;

        #region New objects

        /// <summary>
        /// A new, empty data object of the most specific kind of the original (persistent, hierarchical,
        /// plain) made in the broker context, with the original's type, the dictionary (given, else the
        /// original's) and ROID.
        /// </summary>
        internal static IDataObject NewLike(IDataObject original, IDataDictionary dictionary, string brokerContext)
        {
            string alias = original is IPersistentDataObject ? "IPersistentDataObject"
                : original is IHierarchicalDataObjectModify ? "IHierarchicalDataObjectModify"
                : original is IHierarchicalDataObject ? "IHierarchicalDataObject"
                : "IDataObject";
            IDataObject copy = (IDataObject)BrokerUtilities.GetBroker(brokerContext).CreateInstance(alias);
            InitLike(original, copy, dictionary);
            return copy;
        }

        /// <summary>Gives the copy the original's type, the dictionary (given, else the original's) and ROID.</summary>
        internal static void InitLike(IDataObject original, IDataObject copy, IDataDictionary dictionary)
        {
            IPkgDataObject pkg = copy as IPkgDataObject;
            if (pkg != null)
            {
                pkg.Init(original.Type, DictionaryOf(original, dictionary));
            }
            else
            {
                copy.Init(original.Type);
            }
            CopyRoid(original, copy);
        }

        /// <summary>The dictionary given, else the original's (or null).</summary>
        private static IDataDictionary DictionaryOf(IDataObject original, IDataDictionary dictionary)
        {
            IGetDataDictionary withDictionary = original as IGetDataDictionary;
            return dictionary == null && withDictionary != null ? withDictionary.Dictionary : dictionary;
        }

        /// <summary>Gives the copy (if it takes one) the ROID of the original (if it has one).</summary>
        private static void CopyRoid(IDataObject original, IDataObject copy)
        {
            IPersistentDataObjectInit roid = copy as IPersistentDataObjectInit;
            if (roid != null && original is IPersistentDataObject)
            {
                roid.ROID = ((IPersistentDataObject)original).ROID;
            }
        }

        #endregion

        #region Deep copies

        /// <summary>Deep copy: nested data objects are copied too (in the same broker context).</summary>
        internal static IDataObject CopyDataObject(IDataObject dataObject, IDataDictionary dictionary, string brokerContext)
        {
            if (dataObject == null)
            {
                return null;
            }
            IDataObject copy = NewLike(dataObject, dictionary, brokerContext);
            CopyAttributesDeep(dataObject, copy, dictionary, null, brokerContext);
            return copy;
        }

        /// <summary>Deep copy into a data object made by the factory.</summary>
        internal static IDataObject CopyDataObjectViaFactory(IDataObject dataObject, IDataDictionary dictionary, IDataObjectFactory factory)
        {
            if (dataObject == null)
            {
                return null;
            }
            IDataObject copy = factory.CreateDataObject(dataObject.Type);
            dictionary = DictionaryOf(dataObject, dictionary);
            if (copy is ISetDictionary && dictionary != null)
            {
                ((ISetDictionary)copy).Dictionary = dictionary;
            }
            CopyRoid(dataObject, copy);
            CopyAttributesDeep(dataObject, copy, dictionary, factory, null);
            return copy;
        }

        /// <summary>Copies every attribute with its stored representations, nested data objects deep (see <see cref="DeepValue"/>).</summary>
        private static void CopyAttributesDeep(IDataObject from, IDataObject to, IDataDictionary dictionary, IDataObjectFactory factory, string brokerContext)
        {
            foreach (uint tag in from.AttributeTags)
            {
                int pmsVR;
                int dicomVR;
                DataObjectToolkit.GetStoredVRInformation(from, tag, out pmsVR, out dicomVR);
                Set(to, null, tag, pmsVR, dicomVR, DeepValue(from.GetAttributeValue(tag), dictionary, factory, brokerContext));
            }
        }

        /// <summary>Deep copy read through the original's read access and written through the copy's write access.</summary>
        internal static IDataObject CopyDataObjectViaReadAccess(IDataObject dataObject, IDataDictionary dictionary, string brokerContext)
        {
            if (dataObject == null)
            {
                return null;
            }
            IDataObject copy = NewLike(dataObject, dictionary, brokerContext);
            CopyAttributesViaReadAccess((IDataObjectReadAccess)dataObject, (IDataObjectWriteAccess)copy,
                copy as IDataObjectAttributeModify, null, dictionary, brokerContext);
            return copy;
        }

        /// <summary>
        /// Copies the attributes with the tags (null: all of the source) by their stored representation,
        /// through typed reads and writes; nested data objects are copied deep.
        /// </summary>
        internal static void CopyAttributesViaReadAccess(IDataObjectReadAccess readAccess, IDataObjectWriteAccess writeAccess,
            IDataObjectAttributeModify modify, uint[] tags, IDataDictionary dictionary, string brokerContext)
        {
            IDataObject source = (IDataObject)readAccess;
            if (tags == null)
            {
                tags = source.AttributeTags;
            }
            foreach (uint tag in tags)
            {
                if (!source.HasAttribute(tag))
                {
                    continue;
                }
                int pmsVR;
                int dicomVR;
                DataObjectToolkit.GetStoredVRInformation(source, tag, out pmsVR, out dicomVR);
                if (source.GetAttributeValue(tag) == null)
                {
                    if (modify != null)
                    {
                        modify.SetAttributeNoValue(tag, pmsVR, dicomVR);
                    }
                    else
                    {
                        ((IDataObject)writeAccess).SetAttributeNoValue(tag, pmsVR, dicomVR);
                    }
                    continue;
                }
                switch ((PmsRepresentation)pmsVR)
                {
                    case PmsRepresentation.BYTE_ARRAY:
                    case PmsRepresentation.BYTE_ARRAY_BINARY:
                        writeAccess.SetByte(tag, pmsVR, dicomVR, readAccess.GetByte(tag));
                        break;
                    case PmsRepresentation.INT16:
                    case PmsRepresentation.INT16_ARRAY:
                        writeAccess.SetInt16(tag, pmsVR, dicomVR, readAccess.GetInt16(tag));
                        break;
                    case PmsRepresentation.UINT16:
                    case PmsRepresentation.UINT16_ARRAY:
                        writeAccess.SetUInt16(tag, pmsVR, dicomVR, readAccess.GetUInt16(tag));
                        break;
                    case PmsRepresentation.INT32:
                    case PmsRepresentation.INT32_ARRAY:
                        writeAccess.SetInt32(tag, pmsVR, dicomVR, readAccess.GetInt32(tag));
                        break;
                    case PmsRepresentation.UINT32:
                    case PmsRepresentation.UINT32_ARRAY:
                        writeAccess.SetUInt32(tag, pmsVR, dicomVR, readAccess.GetUInt32(tag));
                        break;
                    case PmsRepresentation.INT64:
                    case PmsRepresentation.INT64_ARRAY:
                        writeAccess.SetInt64(tag, pmsVR, dicomVR, readAccess.GetInt64(tag));
                        break;
                    case PmsRepresentation.SINGLE:
                    case PmsRepresentation.SINGLE_ARRAY:
                        writeAccess.SetSingle(tag, pmsVR, dicomVR, readAccess.GetSingle(tag));
                        break;
                    case PmsRepresentation.DOUBLE:
                    case PmsRepresentation.DOUBLE_ARRAY:
                        writeAccess.SetDouble(tag, pmsVR, dicomVR, readAccess.GetDouble(tag));
                        break;
                    case PmsRepresentation.STRING:
                    case PmsRepresentation.STRING_ARRAY:
                        writeAccess.SetString(tag, pmsVR, dicomVR, readAccess.GetString(tag));
                        break;
                    case PmsRepresentation.DATA_ROID:
                    case PmsRepresentation.DATA_ROID_ARRAY:
                        writeAccess.SetDataROID(tag, pmsVR, dicomVR, readAccess.GetDataROID(tag));
                        break;
                    case PmsRepresentation.BULK_DATA:
                        writeAccess.SetBulkData(tag, pmsVR, dicomVR, readAccess.GetBulkData(tag));
                        break;
                    case PmsRepresentation.DATA_OBJECT:
                    case PmsRepresentation.DATA_OBJECT_ARRAY:
                        {
                            IDataObject[] nested = readAccess.GetDataObject(tag);
                            IDataObject[] copies = new IDataObject[nested.Length];
                            for (int i = 0; i < nested.Length; i++)
                            {
                                copies[i] = CopyDataObjectViaReadAccess(nested[i], dictionary, brokerContext);
                            }
                            writeAccess.SetDataObject(tag, pmsVR, dicomVR, copies);
                            break;
                        }
                    default:
                        throw new FailException("Attribute " + Tag.ToString(tag) + " has no known PMS representation (" + pmsVR + ") to be copied by");
                }
            }
        }

        /// <summary>
        /// Copies one attribute (representations undefined: the stored ones), nested data objects deep,
        /// through modify if given, else through the target object.
        /// </summary>
        internal static void CopyDataObjectAttribute(IDataObject from, uint tag, int pmsVR, int dicomVR, IDataObject to,
            IDataObjectAttributeModify modify, IDataDictionary dictionary, string brokerContext)
        {
            if (from == null || !from.HasAttribute(tag))
            {
                return;
            }
            int storedPmsVR;
            int storedDicomVR;
            DataObjectToolkit.GetStoredVRInformation(from, tag, out storedPmsVR, out storedDicomVR);
            Set(to, modify, tag, pmsVR == Undefined ? storedPmsVR : pmsVR, dicomVR == Undefined ? storedDicomVR : dicomVR,
                DeepValue(from.GetAttributeValue(tag), dictionary, null, brokerContext));
        }

        /// <summary>The value with its nested data objects copied deep (by the factory if given, else in the broker context).</summary>
        private static IDataAttributeValue DeepValue(IDataAttributeValue value, IDataDictionary dictionary, IDataObjectFactory factory, string brokerContext)
        {
            IDataObject nested = value as IDataObject;
            if (nested != null)
            {
                return (IDataAttributeValue)CopyNested(nested, dictionary, factory, brokerContext);
            }
            IDataObjectArray array = value as IDataObjectArray;
            if (array == null)
            {
                return value;
            }
            IDataObject[] copies = array.GetElementsRange(0, array.NrOfElements - 1);
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = CopyNested(copies[i], dictionary, factory, brokerContext);
            }
            IDataObjectArray copy = (IDataObjectArray)Activator.CreateInstance(array.GetType());
            copy.Init(copies.Length);
            if (copies.Length > 0)
            {
                copy.SetElementsRange(0, copies.Length - 1, copies);
            }
            return copy;
        }

        private static IDataObject CopyNested(IDataObject nested, IDataDictionary dictionary, IDataObjectFactory factory, string brokerContext)
        {
            if (nested == null)
            {
                return null;
            }
            return factory != null ? CopyDataObjectViaFactory(nested, dictionary, factory) : CopyDataObject(nested, dictionary, brokerContext);
        }

        #endregion

        #region Shallow copies, moves and sets

        /// <summary>Copies one attribute with the given representations; nested data objects are shared.</summary>
        internal static void CopyAttribute(IDataObject from, uint tag, int pmsVR, int dicomVR, IDataObject to, IDataObjectAttributeModify modify)
        {
            if (from == null || !from.HasAttribute(tag))
            {
                return;
            }
            Set(to, modify, tag, pmsVR, dicomVR, from.GetAttributeValue(tag));
        }

        /// <summary>Moves (removeOriginal) or copies an attribute to another tag and/or object; nested data objects are shared.</summary>
        internal static void MoveDataAttribute(uint fromTag, IDataObject from, uint toTag, IDataObject to, bool removeOriginal)
        {
            if (from == null || to == null || !from.HasAttribute(fromTag) || (from == to && fromTag == toTag))
            {
                return;
            }
            int pmsVR;
            int dicomVR;
            DataObjectToolkit.GetStoredVRInformation(from, fromTag, out pmsVR, out dicomVR);
            Set(to, null, toTag, pmsVR, dicomVR, from.GetAttributeValue(fromTag));
            if (removeOriginal)
            {
                from.RemoveTag(fromTag);
            }
        }

        /// <summary>
        /// Sets the value (null: present without value); with a factory, nested data objects are first copied
        /// into objects the factory makes. Written as a value where the target allows it, else through its typed writes.
        /// </summary>
        internal static void SetAttribute(IDataObjectWriteAccess dataObject, uint tag, int pmsVR, int dicomVR,
            IDataAttributeValue value, IDataObjectFactory factory, IDataDictionary dictionary)
        {
            if (factory != null)
            {
                value = DeepValue(value, dictionary, factory, null);
            }
            if (dataObject is IDataObjectAttributeModify || dataObject is IDataObject)
            {
                Set(dataObject as IDataObject, dataObject as IDataObjectAttributeModify, tag, pmsVR, dicomVR, value);
                return;
            }
            WriteTyped(dataObject, tag, pmsVR, dicomVR, value);
        }

        /// <summary>Sets a value through modify if given, else through the object.</summary>
        private static void Set(IDataObject to, IDataObjectAttributeModify modify, uint tag, int pmsVR, int dicomVR, IDataAttributeValue value)
        {
            if (modify == null)
            {
                modify = to as IDataObjectAttributeModify;
            }
            if (modify != null)
            {
                if (value == null)
                {
                    modify.SetAttributeNoValue(tag, pmsVR, dicomVR);
                }
                else
                {
                    modify.SetAttributeValue(tag, pmsVR, dicomVR, value);
                }
            }
            else if (value == null)
            {
                to.SetAttributeNoValue(tag, pmsVR, dicomVR);
            }
            else
            {
                to.SetAttributeValue(tag, pmsVR, dicomVR, value);
            }
        }

        /// <summary>Writes a value through the typed writes of its PMS representation.</summary>
        private static void WriteTyped(IDataObjectWriteAccess w, uint tag, int pmsVR, int dicomVR, IDataAttributeValue value)
        {
            switch ((PmsRepresentation)pmsVR)
            {
                case PmsRepresentation.STRING: w.SetString(tag, pmsVR, dicomVR, new string[] { ((IString)value).Value }); break;
                case PmsRepresentation.STRING_ARRAY: w.SetString(tag, pmsVR, dicomVR, ((IStringArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.DATA_ROID: w.SetDataROID(tag, pmsVR, dicomVR, new string[] { ((IDataROID)value).Value }); break;
                case PmsRepresentation.DATA_ROID_ARRAY: w.SetDataROID(tag, pmsVR, dicomVR, ((IDataROIDArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.INT16: w.SetInt16(tag, pmsVR, dicomVR, new short[] { ((IInt16)value).Value }); break;
                case PmsRepresentation.INT16_ARRAY: w.SetInt16(tag, pmsVR, dicomVR, ((IInt16Array)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.UINT16: w.SetUInt16(tag, pmsVR, dicomVR, new ushort[] { ((IUInt16)value).Value }); break;
                case PmsRepresentation.UINT16_ARRAY: w.SetUInt16(tag, pmsVR, dicomVR, ((IUInt16Array)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.INT32: w.SetInt32(tag, pmsVR, dicomVR, new int[] { ((IInt32)value).Value }); break;
                case PmsRepresentation.INT32_ARRAY: w.SetInt32(tag, pmsVR, dicomVR, ((IInt32Array)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.UINT32: w.SetUInt32(tag, pmsVR, dicomVR, new uint[] { ((IUInt32)value).Value }); break;
                case PmsRepresentation.UINT32_ARRAY: w.SetUInt32(tag, pmsVR, dicomVR, ((IUInt32Array)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.INT64: w.SetInt64(tag, pmsVR, dicomVR, new long[] { ((IInt64)value).Value }); break;
                case PmsRepresentation.INT64_ARRAY: w.SetInt64(tag, pmsVR, dicomVR, ((IInt64Array)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.SINGLE: w.SetSingle(tag, pmsVR, dicomVR, new float[] { ((ISingle)value).Value }); break;
                case PmsRepresentation.SINGLE_ARRAY: w.SetSingle(tag, pmsVR, dicomVR, ((ISingleArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.DOUBLE: w.SetDouble(tag, pmsVR, dicomVR, new double[] { ((IDouble)value).Value }); break;
                case PmsRepresentation.DOUBLE_ARRAY: w.SetDouble(tag, pmsVR, dicomVR, ((IDoubleArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.BYTE_ARRAY:
                case PmsRepresentation.BYTE_ARRAY_BINARY: w.SetByte(tag, pmsVR, dicomVR, ((IByteArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                case PmsRepresentation.BULK_DATA: w.SetBulkData(tag, pmsVR, dicomVR, new IBulkData[] { (IBulkData)value }); break;
                case PmsRepresentation.DATA_OBJECT: w.SetDataObject(tag, pmsVR, dicomVR, new IDataObject[] { (IDataObject)value }); break;
                case PmsRepresentation.DATA_OBJECT_ARRAY: w.SetDataObject(tag, pmsVR, dicomVR, ((IDataObjectArray)value).GetElementsRange(0, value.NrOfElements - 1)); break;
                default: throw new FailException("Attribute " + Tag.ToString(tag) + ": no typed write for PMS representation " + pmsVR);
            }
        }

        #endregion
    }
}
