// Stand-in for the platform's in-memory data objects and data attributes (the classes that the broker
// definitions name for IDataObject, IHierarchicalDataObject(Modify), IPersistentDataObject, IDataAttribute
// and DataObjectFactory.InMemory): only the members this library calls.
// A data object keeps its attributes by tag in insertion order; each attribute keeps its PMS and DICOM
// value representation. The dictionary an object is given (Init(type, dictionary)) supplies the
// representations a writer leaves undefined (-1) and the super types for IsKindOfType; without one,
// the object knows only what was stored in it.
// A data object reports the changes of its attributes, of the nested objects it holds and of its
// context objects through the events that change-notifying proxies listen to; between Enter and
// Leave (a transient state) it reports them as transient changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Types;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess.InMemory
{
    #region Data object

    /// <summary>
    /// A data object held in memory: a type name and attributes keyed by tag, in insertion order.
    /// It is also the value of a data object attribute, and the creator of the in-memory classes.
    /// </summary>
    public class InMemoryDataObject : IDataObject, IDataObjectReadAccess, IDataObjectWriteAccess,
        IDataObjectAttributeModify, IDataObjectModify, IDataObjectDictionaryAccess, IGetDataDictionary,
        ISetDictionary, IPkgDataObject, IDataObjectCreate, IDataAttributeValue,
        IActiveDataObjectEvents, IContextEvents, IContextAccess, ITransientState
    {
        #region Fields

        private const int Undefined = -1;

        private string type;
        private IDataDictionary dictionary;
        private readonly List<InMemoryDataAttribute> attributes = new List<InMemoryDataAttribute>();
        private readonly Dictionary<uint, InMemoryDataAttribute> byTag = new Dictionary<uint, InMemoryDataAttribute>();

        #endregion

        #region Type and dictionary

        /// <summary>The object type name, null until Init.</summary>
        public string Type
        {
            get { return type; }
        }

        /// <summary>The dictionary of the object type, or null.</summary>
        public IDataDictionary Dictionary
        {
            get { return dictionary; }
            set { dictionary = value; }
        }

        /// <summary>Sets the type; the attributes are removed.</summary>
        public void Init(string objectType)
        {
            type = objectType;
            foreach (InMemoryDataAttribute attribute in attributes)
            {
                Unwatch(NestedObjectsOf(attribute.Value));
            }
            attributes.Clear();
            byTag.Clear();
        }

        /// <summary>Sets the type and the dictionary; the attributes are removed.</summary>
        public void Init(string objectType, IDataDictionary dataDictionary)
        {
            dictionary = dataDictionary;
            Init(objectType);
        }

        /// <summary>Makes room for that many attributes.</summary>
        public void EnsureCapacity(int nrOfAttributes)
        {
            if (attributes.Capacity < nrOfAttributes)
            {
                attributes.Capacity = nrOfAttributes;
            }
        }

        /// <summary>Whether the type is the given type or, by the dictionary, one of its sub types.</summary>
        public bool IsKindOfType(string objectType)
        {
            if (objectType == null || type == null)
            {
                return false;
            }
            if (type == objectType)
            {
                return true;
            }
            IDataObjectTypeDefinition definition = ObjectTypeDefinition;
            while (definition != null)
            {
                if (definition.Name == objectType)
                {
                    return true;
                }
                definition = definition.Super;
            }
            return false;
        }

        /// <summary>The dictionary's definition of the type (nested types included), or null.</summary>
        public IDataObjectTypeDefinition ObjectTypeDefinition
        {
            get
            {
                if (dictionary == null || type == null)
                {
                    return null;
                }
                IDataObjectTypeDefinition definition = dictionary.GetObjectTypeDefinition(type);
                IGetNestedObjectTypeDefinition nested = dictionary as IGetNestedObjectTypeDefinition;
                if (definition == null && nested != null && nested.HasNestedObjectTypeDefinition(type))
                {
                    definition = nested.GetNestedObjectTypeDefinition(type);
                }
                return definition;
            }
        }

        #endregion

        #region Attributes

        public int NumberOfAttributes
        {
            get { return attributes.Count; }
        }

        /// <summary>The tags present, in insertion order (a new array).</summary>
        public uint[] AttributeTags
        {
            get
            {
                uint[] tags = new uint[attributes.Count];
                for (int i = 0; i < tags.Length; i++)
                {
                    tags[i] = attributes[i].Tag;
                }
                return tags;
            }
        }

        /// <summary>The attributes present, in insertion order (a new list).</summary>
        public IList Attributes
        {
            get { return new ArrayList(attributes); }
        }

        public bool HasAttribute(uint tag)
        {
            return byTag.ContainsKey(tag);
        }

        public IDataAttribute GetAttribute(uint tag)
        {
            InMemoryDataAttribute attribute;
            return byTag.TryGetValue(tag, out attribute) ? attribute : null;
        }

        public IDataAttributeValue GetAttributeValue(uint tag)
        {
            InMemoryDataAttribute attribute;
            return byTag.TryGetValue(tag, out attribute) ? attribute.Value : null;
        }

        public void RemoveTag(uint tag)
        {
            InMemoryDataAttribute attribute;
            if (byTag.TryGetValue(tag, out attribute))
            {
                byTag.Remove(tag);
                attributes.Remove(attribute);
                Report(Change.Removed, tag, attribute.Value, null);
            }
        }

        /// <summary>Adds (or replaces) the attribute, taking its tag, representations and a copy of its value.</summary>
        public void AddAttribute(IDataAttribute attribute)
        {
            Store(attribute.Tag, attribute.PMSRepresentation, attribute.DICOMRepresentation, CopyValue(attribute.Value));
        }

        public void SetAttributeNoValue(uint tag, int pmsVR, int dicomVR)
        {
            Store(tag, pmsVR, dicomVR, null);
        }

        /// <summary>
        /// Sets the attribute to the value: a nested data object is held as it is, another value is copied.
        /// An undefined PMS representation is taken from the dictionary or the kind of value.
        /// </summary>
        public void SetAttributeValue(uint tag, int pmsVR, int dicomVR, IDataAttributeValue value)
        {
            if (pmsVR == Undefined)
            {
                pmsVR = DefinedPmsVR(tag);
            }
            if (pmsVR == Undefined)
            {
                pmsVR = RepresentationOf(value);
            }
            Store(tag, pmsVR, dicomVR, CopyValue(value));
        }

        public void SetAttributeValue(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, IDataAttributeValue value)
        {
            SetAttributeValue(tag, (int)valueType, (int)dicomVR, value);
        }

        /// <summary>Stores the attribute; representations left undefined are taken from the dictionary.</summary>
        private void Store(uint tag, int pmsVR, int dicomVR, IDataAttributeValue value)
        {
            IDataAttributeDefinition definition = AttributeDefinitionOf(tag);
            InMemoryDataAttribute attribute;
            bool added = !byTag.TryGetValue(tag, out attribute);
            if (added)
            {
                attribute = new InMemoryDataAttribute();
                attribute.Init(tag);
                byTag[tag] = attribute;
                attributes.Add(attribute);
            }
            IDataAttributeValue old = attribute.Value;
            attribute.SetDefined(pmsVR, dicomVR, value, definition);
            Report(added ? Change.Added : Change.Changed, tag, old, value);
        }

        /// <summary>A copy of an in-memory value; a data object (or another kind of value) as it is.</summary>
        internal static IDataAttributeValue CopyValue(IDataAttributeValue value)
        {
            InMemoryValue inMemory = value as InMemoryValue;
            return inMemory != null ? inMemory.Copy() : value;
        }

        /// <summary>The PMS representation of a kind of value, -1 if unknown.</summary>
        private static int RepresentationOf(IDataAttributeValue value)
        {
            InMemoryValue inMemory = value as InMemoryValue;
            if (inMemory != null)
            {
                return (int)inMemory.Representation;
            }
            return value is IDataObject ? (int)PmsRepresentation.DATA_OBJECT : Undefined;
        }

        #endregion

        #region Dictionary access

        /// <summary>The definition of the attribute (stored with it, else the dictionary's), or null.</summary>
        public IDataAttributeDefinition GetAttributeDefinition(uint tag)
        {
            InMemoryDataAttribute attribute;
            if (byTag.TryGetValue(tag, out attribute) && attribute.AttributeDefinition != null)
            {
                return attribute.AttributeDefinition;
            }
            return AttributeDefinitionOf(tag);
        }

        /// <summary>The stored PMS representation if present, else the dictionary's, else -1.</summary>
        public int GetPMSRepresentation(uint tag)
        {
            InMemoryDataAttribute attribute;
            if (byTag.TryGetValue(tag, out attribute))
            {
                return attribute.PMSRepresentation;
            }
            return DefinedPmsVR(tag);
        }

        /// <summary>The stored DICOM representation if present, else the dictionary's, else -1.</summary>
        public int GetDICOMRepresentation(uint tag)
        {
            InMemoryDataAttribute attribute;
            if (byTag.TryGetValue(tag, out attribute))
            {
                return attribute.DICOMRepresentation;
            }
            IDataAttributeDefinition definition = AttributeDefinitionOf(tag);
            return definition != null ? definition.DICOMRepresentation : Undefined;
        }

        /// <summary>The attribute name from the dictionary, else the tag as "(gggg,eeee)".</summary>
        public string GetName(uint tag)
        {
            IDataAttributeDefinition definition = GetAttributeDefinition(tag);
            return definition != null ? definition.Name : DataAccess.Tag.ToString(tag);
        }

        private IDataAttributeDefinition AttributeDefinitionOf(uint tag)
        {
            return dictionary != null ? dictionary.GetAttributeDefinition(tag) : null;
        }

        private int DefinedPmsVR(uint tag)
        {
            IDataAttributeDefinition definition = AttributeDefinitionOf(tag);
            return definition != null ? definition.Representation : Undefined;
        }

        #endregion

        #region Typed read access

        public byte[] GetByte(uint tag) { return Read<byte>(tag, PmsRepresentation.BYTE_ARRAY, PmsRepresentation.BYTE_ARRAY_BINARY); }
        public short[] GetInt16(uint tag) { return Read<short>(tag, PmsRepresentation.INT16, PmsRepresentation.INT16_ARRAY); }
        public ushort[] GetUInt16(uint tag) { return Read<ushort>(tag, PmsRepresentation.UINT16, PmsRepresentation.UINT16_ARRAY); }
        public int[] GetInt32(uint tag) { return Read<int>(tag, PmsRepresentation.INT32, PmsRepresentation.INT32_ARRAY); }
        public uint[] GetUInt32(uint tag) { return Read<uint>(tag, PmsRepresentation.UINT32, PmsRepresentation.UINT32_ARRAY); }
        public long[] GetInt64(uint tag) { return Read<long>(tag, PmsRepresentation.INT64, PmsRepresentation.INT64_ARRAY); }
        public float[] GetSingle(uint tag) { return Read<float>(tag, PmsRepresentation.SINGLE, PmsRepresentation.SINGLE_ARRAY); }
        public double[] GetDouble(uint tag) { return Read<double>(tag, PmsRepresentation.DOUBLE, PmsRepresentation.DOUBLE_ARRAY); }
        public string[] GetString(uint tag) { return Read<string>(tag, PmsRepresentation.STRING, PmsRepresentation.STRING_ARRAY); }
        public string[] GetDataROID(uint tag) { return Read<string>(tag, PmsRepresentation.DATA_ROID, PmsRepresentation.DATA_ROID_ARRAY); }

        /// <summary>The nested data object(s) of the tag; null if absent or without value.</summary>
        public IDataObject[] GetDataObject(uint tag)
        {
            IDataAttributeValue value = GetAttributeValue(tag);
            if (value == null)
            {
                return null;
            }
            IDataObject[] nested = NestedObjectsOf(value);
            if (nested == null)
            {
                throw WrongKind(tag, value, "data objects");
            }
            return nested;
        }

        /// <summary>The bulk data of the tag; null if absent or without value.</summary>
        public IBulkData[] GetBulkData(uint tag)
        {
            IDataAttributeValue value = GetAttributeValue(tag);
            if (value == null)
            {
                return null;
            }
            IBulkData bulk = value as IBulkData;
            if (bulk == null)
            {
                throw WrongKind(tag, value, "bulk data");
            }
            return new IBulkData[] { bulk };
        }

        /// <summary>
        /// The elements of a value of one of the two representations; null if absent or without value;
        /// FailException for another kind of value.
        /// </summary>
        private T[] Read<T>(uint tag, PmsRepresentation single, PmsRepresentation array)
        {
            IDataAttributeValue value = GetAttributeValue(tag);
            if (value == null)
            {
                return null;
            }
            InMemoryValue inMemory = value as InMemoryValue;
            PmsRepresentation kind = inMemory != null ? inMemory.Representation : PmsRepresentation.UNDEFINED;
            bool bytes = single == PmsRepresentation.BYTE_ARRAY;
            if (inMemory == null || (kind != single && kind != array && !(bytes && kind == PmsRepresentation.BULK_DATA)))
            {
                throw WrongKind(tag, value, single.ToString());
            }
            return (T[])inMemory.Elements;
        }

        private FailException WrongKind(uint tag, IDataAttributeValue value, string wanted)
        {
            return new FailException("Attribute " + DataAccess.Tag.ToString(tag) + " of " + type + " holds a " + value.GetType().Name + ", not " + wanted);
        }

        #endregion

        #region Typed write access

        public void SetByte(uint tag, int pmsVR, int dicomVR, byte[] values)
        {
            Write<byte, InMemoryByteArray, InMemoryByteArray>(tag, pmsVR, dicomVR, values, PmsRepresentation.BYTE_ARRAY_BINARY, PmsRepresentation.BYTE_ARRAY);
        }

        public void SetInt16(uint tag, int pmsVR, int dicomVR, short[] values)
        {
            Write<short, InMemoryInt16, InMemoryInt16Array>(tag, pmsVR, dicomVR, values, PmsRepresentation.INT16, PmsRepresentation.INT16_ARRAY);
        }

        public void SetUInt16(uint tag, int pmsVR, int dicomVR, ushort[] values)
        {
            Write<ushort, InMemoryUInt16, InMemoryUInt16Array>(tag, pmsVR, dicomVR, values, PmsRepresentation.UINT16, PmsRepresentation.UINT16_ARRAY);
        }

        public void SetInt32(uint tag, int pmsVR, int dicomVR, int[] values)
        {
            Write<int, InMemoryInt32, InMemoryInt32Array>(tag, pmsVR, dicomVR, values, PmsRepresentation.INT32, PmsRepresentation.INT32_ARRAY);
        }

        public void SetUInt32(uint tag, int pmsVR, int dicomVR, uint[] values)
        {
            Write<uint, InMemoryUInt32, InMemoryUInt32Array>(tag, pmsVR, dicomVR, values, PmsRepresentation.UINT32, PmsRepresentation.UINT32_ARRAY);
        }

        public void SetInt64(uint tag, int pmsVR, int dicomVR, long[] values)
        {
            Write<long, InMemoryInt64, InMemoryInt64Array>(tag, pmsVR, dicomVR, values, PmsRepresentation.INT64, PmsRepresentation.INT64_ARRAY);
        }

        public void SetSingle(uint tag, int pmsVR, int dicomVR, float[] values)
        {
            Write<float, InMemorySingle, InMemorySingleArray>(tag, pmsVR, dicomVR, values, PmsRepresentation.SINGLE, PmsRepresentation.SINGLE_ARRAY);
        }

        public void SetDouble(uint tag, int pmsVR, int dicomVR, double[] values)
        {
            Write<double, InMemoryDouble, InMemoryDoubleArray>(tag, pmsVR, dicomVR, values, PmsRepresentation.DOUBLE, PmsRepresentation.DOUBLE_ARRAY);
        }

        public void SetString(uint tag, int pmsVR, int dicomVR, string[] values)
        {
            Write<string, InMemoryString, InMemoryStringArray>(tag, pmsVR, dicomVR, values, PmsRepresentation.STRING, PmsRepresentation.STRING_ARRAY);
        }

        public void SetDataROID(uint tag, int pmsVR, int dicomVR, string[] values)
        {
            Write<string, InMemoryDataROID, InMemoryDataROIDArray>(tag, pmsVR, dicomVR, values, PmsRepresentation.DATA_ROID, PmsRepresentation.DATA_ROID_ARRAY);
        }

        public void SetString(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, string[] values)
        {
            SetString(tag, (int)valueType, (int)dicomVR, values);
        }

        public void SetUInt32(uint tag, ValueRepresentation dicomVR, AttributeValueType valueType, uint[] values)
        {
            SetUInt32(tag, (int)valueType, (int)dicomVR, values);
        }

        /// <summary>
        /// Sets nested data objects (held, not copied): one object for the data object representation,
        /// a sequence for the array representation (or, undefined, for other than one object).
        /// </summary>
        public void SetDataObject(uint tag, int pmsVR, int dicomVR, IDataObject[] values)
        {
            if (pmsVR == Undefined)
            {
                pmsVR = DefinedPmsVR(tag);
            }
            if (values == null)
            {
                Store(tag, pmsVR, dicomVR, null);
                return;
            }
            if (pmsVR == Undefined)
            {
                pmsVR = values.Length == 1 ? (int)PmsRepresentation.DATA_OBJECT : (int)PmsRepresentation.DATA_OBJECT_ARRAY;
            }
            if (pmsVR == (int)PmsRepresentation.DATA_OBJECT)
            {
                if (values.Length > 1)
                {
                    throw new FailException("Attribute " + DataAccess.Tag.ToString(tag) + ": one data object expected, got " + values.Length);
                }
                Store(tag, pmsVR, dicomVR, values.Length == 0 ? null : (IDataAttributeValue)values[0]);
                return;
            }
            if (pmsVR != (int)PmsRepresentation.DATA_OBJECT_ARRAY)
            {
                throw new FailException("Attribute " + DataAccess.Tag.ToString(tag) + ": PMS representation " + pmsVR + " does not hold data objects");
            }
            InMemoryDataObjectArray array = new InMemoryDataObjectArray();
            array.SetElements(values);
            Store(tag, pmsVR, dicomVR, array);
        }

        /// <summary>Sets bulk data (the one value given is held as it is).</summary>
        public void SetBulkData(uint tag, int pmsVR, int dicomVR, IBulkData[] values)
        {
            if (values != null && values.Length > 1)
            {
                throw new FailException("Attribute " + DataAccess.Tag.ToString(tag) + ": one bulk data value expected, got " + values.Length);
            }
            Store(tag, pmsVR == Undefined ? (int)PmsRepresentation.BULK_DATA : pmsVR, dicomVR,
                (values == null || values.Length == 0) ? null : values[0]);
        }

        /// <summary>
        /// Stores values as a single value (the single representation) or an array (the array representation);
        /// an undefined representation is taken from the dictionary, else from the number of values.
        /// </summary>
        private void Write<T, TSingle, TArray>(uint tag, int pmsVR, int dicomVR, T[] values, PmsRepresentation single, PmsRepresentation array)
            where TSingle : InMemoryValue, new()
            where TArray : InMemoryArray<T>, new()
        {
            if (pmsVR == Undefined)
            {
                pmsVR = DefinedPmsVR(tag);
            }
            if (values == null)
            {
                Store(tag, pmsVR, dicomVR, null);
                return;
            }
            if (pmsVR == Undefined)
            {
                pmsVR = (int)(values.Length == 1 && typeof(TSingle) != typeof(TArray) ? single : array);
            }
            if (pmsVR == (int)array || (typeof(TSingle) == typeof(TArray) && pmsVR == (int)single))
            {
                TArray arrayValue = new TArray();
                arrayValue.SetElements(values);
                Store(tag, pmsVR, dicomVR, arrayValue);
                return;
            }
            if (pmsVR != (int)single)
            {
                throw new FailException("Attribute " + DataAccess.Tag.ToString(tag) + ": PMS representation " + pmsVR + " does not hold " + typeof(T).Name + " values");
            }
            if (values.Length > 1)
            {
                throw new FailException("Attribute " + DataAccess.Tag.ToString(tag) + ": one value expected, got " + values.Length);
            }
            InMemoryScalar<T> singleValue = (InMemoryScalar<T>)(InMemoryValue)new TSingle();
            if (values.Length == 1)
            {
                singleValue.Value = values[0];
            }
            Store(tag, pmsVR, dicomVR, singleValue);
        }

        #endregion

        #region As attribute value

        /// <summary>A data object is one value.</summary>
        public int NrOfElements
        {
            get { return 1; }
        }

        /// <summary>Takes type, dictionary and (copies of the) attributes of another data object; null empties it.</summary>
        void IDataAttributeValue.InitFrom(IDataAttributeValue source)
        {
            if (source != null && !(source is IDataObject))
            {
                throw new FailException("A data object cannot take the value of a " + source.GetType().Name);
            }
            InitFromDataObject((IDataObject)source);
        }

        /// <summary>Takes type, dictionary and (copies of the) attributes of another data object; null empties it.</summary>
        protected void InitFromDataObject(IDataObject source)
        {
            if (source == null)
            {
                Init(type);
                return;
            }
            IGetDataDictionary withDictionary = source as IGetDataDictionary;
            Init(source.Type, withDictionary != null ? withDictionary.Dictionary : dictionary);
            foreach (uint tag in source.AttributeTags)
            {
                IDataAttribute attribute = source.GetAttribute(tag);
                Store(tag, attribute.PMSRepresentation, attribute.DICOMRepresentation, CopyValue(attribute.Value));
            }
        }

        /// <summary>
        /// Compares with another data object: by type, then attribute by attribute in tag order
        /// (a missing attribute is less); Error for another kind of value.
        /// </summary>
        public CompareResult Compare(IDataAttributeValue other)
        {
            IDataObject that = other as IDataObject;
            if (that == null)
            {
                return CompareResult.Error;
            }
            int byType = string.CompareOrdinal(type, that.Type);
            if (byType != 0)
            {
                return byType < 0 ? CompareResult.Less : CompareResult.Greater;
            }
            SortedSet<uint> tags = new SortedSet<uint>(AttributeTags);
            tags.UnionWith(that.AttributeTags);
            foreach (uint tag in tags)
            {
                if (!HasAttribute(tag))
                {
                    return CompareResult.Less;
                }
                if (!that.HasAttribute(tag))
                {
                    return CompareResult.Greater;
                }
                IDataAttributeValue mine = GetAttributeValue(tag);
                IDataAttributeValue theirs = that.GetAttributeValue(tag);
                if (mine == null || theirs == null)
                {
                    if (mine != theirs)
                    {
                        return mine == null ? CompareResult.Less : CompareResult.Greater;
                    }
                    continue;
                }
                CompareResult result = mine.Compare(theirs);
                if (result != CompareResult.Equal)
                {
                    return result;
                }
            }
            return CompareResult.Equal;
        }

        #endregion

        #region Change events, transient state and context objects

        /// <summary>What happened to an attribute, a nested object or a context object.</summary>
        private enum Change
        {
            Added,
            Removed,
            Changed
        }

        public event DataAttributeEventHandler DataAttributeAdded;
        public event DataAttributeEventHandler DataAttributeRemoved;
        public event DataAttributeEventHandler DataAttributeChanged;
        public event DataAttributeEventHandler DataAttributeTransientAdded;
        public event DataAttributeEventHandler DataAttributeTransientRemoved;
        public event DataAttributeEventHandler DataAttributeTransientChanged;
        public event NestedDataObjectEventHandler NestedDataObjectAdded;
        public event NestedDataObjectEventHandler NestedDataObjectRemoved;
        public event NestedDataObjectEventHandler NestedDataObjectChanged;
        public event NestedDataObjectEventHandler NestedDataObjectTransientAdded;
        public event NestedDataObjectEventHandler NestedDataObjectTransientRemoved;
        public event NestedDataObjectEventHandler NestedDataObjectTransientChanged;
        public event ContextObjectEventHandler ContextObjectAdded;
        public event ContextObjectEventHandler ContextObjectRemoved;
        public event ContextObjectEventHandler ContextObjectChanged;

        /// <summary>
        /// Raised after any change of the attributes or of a nested object held (true: reported as transient);
        /// the objects that hold this one listen to it.
        /// </summary>
        private event Action<InMemoryDataObject, bool> ContentChanged;

        private int transientLevel;
        private bool reporting;
        private readonly List<object> contextObjects = new List<object>();

        /// <summary>Enters a transient state: changes are reported as transient until the matching Leave.</summary>
        public void Enter()
        {
            transientLevel++;
        }

        /// <summary>Leaves one level of transient state.</summary>
        public void Leave()
        {
            if (transientLevel > 0)
            {
                transientLevel--;
            }
        }

        /// <summary>The number of context slots (the highest slot set, plus one).</summary>
        public int Count
        {
            get { return contextObjects.Count; }
        }

        /// <summary>The context object of the slot, null if none.</summary>
        public object get_ContextObject(uint index)
        {
            return index < (uint)contextObjects.Count ? contextObjects[(int)index] : null;
        }

        /// <summary>Sets the context object of the slot (null: removes it) and reports the change.</summary>
        public void set_ContextObject(uint index, object contextObject)
        {
            object old = get_ContextObject(index);
            if (contextObject != null)
            {
                while ((uint)contextObjects.Count <= index)
                {
                    contextObjects.Add(null);
                }
            }
            if (index < (uint)contextObjects.Count)
            {
                contextObjects[(int)index] = contextObject;
            }
            ContextObjectEventHandler handler = old == null
                ? (contextObject == null ? null : ContextObjectAdded)
                : (contextObject == null ? ContextObjectRemoved : (old == contextObject ? null : ContextObjectChanged));
            if (handler != null)
            {
                handler(this, new uint[] { index }, new object[] { contextObject ?? old });
            }
        }

        /// <summary>
        /// Reports a change of the attribute: the attribute event, a nested-object event when the old or new
        /// value holds data objects, then the holders of this object. Nested objects of the new value are
        /// watched for their own changes, those of the old value no longer.
        /// </summary>
        private void Report(Change change, uint tag, IDataAttributeValue old, IDataAttributeValue value)
        {
            IDataObject[] oldNested = NestedObjectsOf(old);
            IDataObject[] newNested = NestedObjectsOf(value);
            Unwatch(oldNested);
            Watch(newNested);
            bool transient = transientLevel > 0;
            DataAttributeEventHandler attributeHandler;
            switch (change)
            {
                case Change.Added: attributeHandler = transient ? DataAttributeTransientAdded : DataAttributeAdded; break;
                case Change.Removed: attributeHandler = transient ? DataAttributeTransientRemoved : DataAttributeRemoved; break;
                default: attributeHandler = transient ? DataAttributeTransientChanged : DataAttributeChanged; break;
            }
            if (attributeHandler != null)
            {
                attributeHandler(this, new uint[] { tag }, new IDataAttributeValue[] { change == Change.Removed ? old : value });
            }
            if (oldNested != null || newNested != null)
            {
                NestedDataObjectEventHandler nestedHandler;
                if (oldNested == null)
                {
                    nestedHandler = transient ? NestedDataObjectTransientAdded : NestedDataObjectAdded;
                }
                else if (newNested == null)
                {
                    nestedHandler = transient ? NestedDataObjectTransientRemoved : NestedDataObjectRemoved;
                }
                else
                {
                    nestedHandler = transient ? NestedDataObjectTransientChanged : NestedDataObjectChanged;
                }
                if (nestedHandler != null)
                {
                    nestedHandler(this, new uint[] { tag }, new IDataObject[][] { newNested ?? oldNested });
                }
            }
            ReportToHolders(transient);
        }

        /// <summary>Tells the objects that hold this one that its content changed.</summary>
        private void ReportToHolders(bool transient)
        {
            Action<InMemoryDataObject, bool> holders = ContentChanged;
            if (holders != null && !reporting)
            {
                reporting = true;
                try
                {
                    holders(this, transient);
                }
                finally
                {
                    reporting = false;
                }
            }
        }

        /// <summary>The content of a nested object held here changed: a nested-object change of the tags holding it.</summary>
        private void NestedContentChanged(InMemoryDataObject nested, bool transient)
        {
            List<uint> tags = new List<uint>();
            List<IDataObject[]> held = new List<IDataObject[]>();
            foreach (InMemoryDataAttribute attribute in attributes)
            {
                IDataObject[] objects = NestedObjectsOf(attribute.Value);
                if (objects != null && Array.IndexOf(objects, nested) >= 0)
                {
                    tags.Add(attribute.Tag);
                    held.Add(objects);
                }
            }
            if (tags.Count == 0)
            {
                return;
            }
            transient = transient || transientLevel > 0;
            NestedDataObjectEventHandler handler = transient ? NestedDataObjectTransientChanged : NestedDataObjectChanged;
            if (handler != null)
            {
                handler(this, tags.ToArray(), held.ToArray());
            }
            ReportToHolders(transient);
        }

        /// <summary>The data objects a value holds, null if it holds none.</summary>
        internal static IDataObject[] NestedObjectsOf(IDataAttributeValue value)
        {
            IDataObject nested = value as IDataObject;
            if (nested != null)
            {
                return new IDataObject[] { nested };
            }
            InMemoryDataObjectArray array = value as InMemoryDataObjectArray;
            return array != null ? (IDataObject[])array.Elements : null;
        }

        /// <summary>Listens to the content changes of the in-memory objects among the nested objects (null: none).</summary>
        private void Watch(IDataObject[] nestedObjects)
        {
            foreach (IDataObject nested in nestedObjects ?? new IDataObject[0])
            {
                InMemoryDataObject inMemory = nested as InMemoryDataObject;
                if (inMemory != null)
                {
                    inMemory.ContentChanged += NestedContentChanged;
                }
            }
        }

        /// <summary>Stops listening to the content changes of the in-memory objects among the nested objects (null: none).</summary>
        private void Unwatch(IDataObject[] nestedObjects)
        {
            foreach (IDataObject nested in nestedObjects ?? new IDataObject[0])
            {
                InMemoryDataObject inMemory = nested as InMemoryDataObject;
                if (inMemory != null)
                {
                    inMemory.ContentChanged -= NestedContentChanged;
                }
            }
        }

        #endregion

        #region Creation of the in-memory classes

        public IPersistentDataObject CreateIPersistentDataObject() { return new InMemoryPersistentDataObject(); }
        public IHierarchicalDataObject CreateIHierarchicalDataObject() { return new InMemoryHierarchicalDataObject(); }
        public IHierarchicalDataObjectModify CreateIHierarchicalDataObjectModify() { return new InMemoryHierarchicalDataObject(); }
        public IDataObject CreateIDataObject() { return new InMemoryDataObject(); }
        public IDataAttribute CreateIDataAttribute() { return new InMemoryDataAttribute(); }

        #endregion

        /// <summary>The type and the attributes as "Type{(gggg,eeee)=value, ...}".</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append(type).Append('{');
            for (int i = 0; i < attributes.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(", ");
                }
                text.Append(attributes[i]);
            }
            return text.Append('}').ToString();
        }
    }

    /// <summary>An in-memory data object with a parent and children.</summary>
    public class InMemoryHierarchicalDataObject : InMemoryDataObject, IHierarchicalDataObjectModify
    {
        private readonly List<IHierarchicalDataObject> children = new List<IHierarchicalDataObject>();

        /// <summary>The parent, or null; setting it does not change the parent's children.</summary>
        public IHierarchicalDataObject Parent { get; set; }

        /// <summary>The children in the order added (a new list).</summary>
        public IList Children
        {
            get { return new ArrayList(children); }
        }

        /// <summary>The children of the type or a sub type.</summary>
        public IList GetChildrenOfType(string objectType)
        {
            ArrayList result = new ArrayList();
            foreach (IHierarchicalDataObject child in children)
            {
                if (child.IsKindOfType(objectType))
                {
                    result.Add(child);
                }
            }
            return result;
        }

        /// <summary>Adds the child and makes this object its parent.</summary>
        public void AddChild(IHierarchicalDataObject child)
        {
            children.Add(child);
            SetParent(child, this);
        }

        /// <summary>Removes the child; it has no parent any more.</summary>
        internal void RemoveChild(IHierarchicalDataObject child)
        {
            children.Remove(child);
            SetParent(child, null);
        }

        /// <summary>Gives the child (if it takes one) the parent.</summary>
        private static void SetParent(IHierarchicalDataObject child, IHierarchicalDataObject parent)
        {
            IHierarchicalDataObjectModify modify = child as IHierarchicalDataObjectModify;
            if (modify != null)
            {
                modify.Parent = parent;
            }
        }

        /// <summary>Takes type, dictionary and (copies of the) attributes of the data object.</summary>
        public void InitFrom(IDataObject dataObject)
        {
            InitFromDataObject(dataObject);
        }
    }

    /// <summary>An in-memory hierarchical data object with a repository object id (ROID).</summary>
    public class InMemoryPersistentDataObject : InMemoryHierarchicalDataObject, IPersistentDataObject, IPersistentDataObjectInit
    {
        /// <summary>The ROID, null until set.</summary>
        public string ROID { get; set; }

        /// <summary>An in-memory object belongs to no repository.</summary>
        public virtual void Save()
        {
            throw new NotSupportedException("An in-memory data object (" + Type + ", ROID " + ROID + ") has no repository to be saved to.");
        }
    }

    /// <summary>Creates in-memory persistent data objects of a type (broker alias DataObjectFactory.InMemory).</summary>
    public class InMemoryDataObjectFactory : IDataObjectFactory
    {
        public IDataObject CreateDataObject(string objectType)
        {
            InMemoryPersistentDataObject dataObject = new InMemoryPersistentDataObject();
            dataObject.Init(objectType);
            return dataObject;
        }
    }

    #endregion

    #region Data attribute

    /// <summary>
    /// An attribute: tag, PMS and DICOM value representation, value (null: none) and the dictionary's
    /// definition of the tag. It also creates the in-memory attribute values.
    /// </summary>
    public class InMemoryDataAttribute : IDataAttribute, IPkgDataAttribute, IDataAttributeCreate
    {
        private uint tag;
        private int pmsRepresentation = -1;
        private int dicomRepresentation = -1;
        private IDataAttributeValue value;
        private IDataAttributeDefinition definition;

        public uint Tag
        {
            get { return tag; }
        }

        public int PMSRepresentation
        {
            get { return pmsRepresentation; }
            set { pmsRepresentation = value; }
        }

        public int DICOMRepresentation
        {
            get { return dicomRepresentation; }
            set { dicomRepresentation = value; }
        }

        public IDataAttributeValue Value
        {
            get { return value; }
        }

        public IDataAttributeDefinition AttributeDefinition
        {
            get { return definition; }
        }

        /// <summary>Number of value elements; 0 without value.</summary>
        public int NrOfElements
        {
            get { return value == null ? 0 : value.NrOfElements; }
        }

        /// <summary>The nested data object(s); null for other values.</summary>
        public IDataObject[] DataObject
        {
            get { return InMemoryDataObject.NestedObjectsOf(value); }
        }

        /// <summary>Sets the tag; representations undefined, no value.</summary>
        public void Init(uint tag)
        {
            Set(-1, -1, null, null);
            this.tag = tag;
        }

        /// <summary>Sets the tag with the dictionary's definition and representations.</summary>
        public void Init(uint tag, IDataDictionary dictionary)
        {
            SetDefined(-1, -1, null, dictionary != null ? dictionary.GetAttributeDefinition(tag) : null);
            this.tag = tag;
        }

        /// <summary>Takes tag, representations, definition and a copy of the value of another attribute.</summary>
        public void InitFrom(IDataAttribute source)
        {
            IPkgDataAttribute pkg = source as IPkgDataAttribute;
            Set(source.PMSRepresentation, source.DICOMRepresentation, InMemoryDataObject.CopyValue(source.Value), pkg != null ? pkg.AttributeDefinition : null);
            tag = source.Tag;
        }

        /// <summary>Sets representations, value and definition; representations left undefined (-1) are taken from the definition.</summary>
        internal void SetDefined(int pmsVR, int dicomVR, IDataAttributeValue newValue, IDataAttributeDefinition newDefinition)
        {
            if (newDefinition != null)
            {
                if (pmsVR == -1)
                {
                    pmsVR = newDefinition.Representation;
                }
                if (dicomVR == -1)
                {
                    dicomVR = newDefinition.DICOMRepresentation;
                }
            }
            Set(pmsVR, dicomVR, newValue, newDefinition);
        }

        private void Set(int pmsVR, int dicomVR, IDataAttributeValue newValue, IDataAttributeDefinition newDefinition)
        {
            pmsRepresentation = pmsVR;
            dicomRepresentation = dicomVR;
            value = newValue;
            definition = newDefinition;
        }

        /// <summary>"(gggg,eeee)=value".</summary>
        public override string ToString()
        {
            return DataAccess.Tag.ToString(tag) + "=" + (value == null ? "" : value.ToString());
        }

        #region Creation of the in-memory values

        public IString CreateIString() { return new InMemoryString(); }
        public IInt16 CreateIInt16() { return new InMemoryInt16(); }
        public IUInt16 CreateIUInt16() { return new InMemoryUInt16(); }
        public IInt32 CreateIInt32() { return new InMemoryInt32(); }
        public IUInt32 CreateIUInt32() { return new InMemoryUInt32(); }
        public IInt64 CreateIInt64() { return new InMemoryInt64(); }
        public ISingle CreateISingle() { return new InMemorySingle(); }
        public IDouble CreateIDouble() { return new InMemoryDouble(); }
        public IDataROID CreateIDataROID() { return new InMemoryDataROID(); }
        public IStringArray CreateIStringArray() { return new InMemoryStringArray(); }
        public IInt16Array CreateIInt16Array() { return new InMemoryInt16Array(); }
        public IUInt16Array CreateIUInt16Array() { return new InMemoryUInt16Array(); }
        public IInt32Array CreateIInt32Array() { return new InMemoryInt32Array(); }
        public IUInt32Array CreateIUInt32Array() { return new InMemoryUInt32Array(); }
        public IInt64Array CreateIInt64Array() { return new InMemoryInt64Array(); }
        public ISingleArray CreateISingleArray() { return new InMemorySingleArray(); }
        public IDoubleArray CreateIDoubleArray() { return new InMemoryDoubleArray(); }
        public IDataROIDArray CreateIDataROIDArray() { return new InMemoryDataROIDArray(); }
        public IByteArray CreateIByteArray() { return new InMemoryByteArray(); }
        public IDataObjectArray CreateIDataObjectArray() { return new InMemoryDataObjectArray(); }
        public IBulkData CreateIBulkData() { return new InMemoryBulkData(); }

        #endregion
    }

    #endregion
}
