// Stand-in for the platform's data-object streamers (the classes that the Broker's STREAMER,
// XML_STREAMER and BINARY_STREAMER contexts name): a text, an XML and a binary form of data objects
// that read back into equal objects. Written against the data-object interfaces only; objects are
// read back through the caller's IDataObjectFactory or, without one, created the way the platform
// does: by their alias from the Broker's DEFAULT context. Also the DICOM dump printer that the DEFAULT
// context's alias IDICOMObjectPrintWriter names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream
{
    using Stream = System.IO.Stream;

    #region Streamed form of a data object

    /// <summary>
    /// One data object as it is streamed: its kind (the interface it implements), type, ROID,
    /// attributes and, for hierarchies, children. All three forms write and read this.
    /// </summary>
    internal sealed class StreamedObject
    {
        /// <summary>Kind of a plain data object.</summary>
        internal const string PlainKind = "DataObject";

        /// <summary>Kind of a hierarchical data object.</summary>
        internal const string HierarchicalKind = "HierarchicalDataObject";

        /// <summary>Kind of a persistent data object.</summary>
        internal const string PersistentKind = "PersistentDataObject";

        internal string Kind;
        internal string Type;
        internal string Roid;
        internal readonly List<StreamedAttribute> Attributes = new List<StreamedAttribute>();

        /// <summary>The children, or null when they were not streamed.</summary>
        internal List<StreamedObject> Children;
    }

    /// <summary>One attribute as it is streamed.</summary>
    internal sealed class StreamedAttribute
    {
        internal uint Tag;
        internal string Name;
        internal int PmsVR;
        internal int DicomVR;
        internal bool HasValue;

        /// <summary>The value elements in invariant text form (numbers, strings, ROIDs).</summary>
        internal string[] Elements;

        /// <summary>The value of a byte array or bulk data attribute.</summary>
        internal byte[] Bytes;

        /// <summary>The nested objects of a data object (array) attribute.</summary>
        internal List<StreamedObject> Objects;

        /// <summary>Whether the value is held in <see cref="Bytes"/>.</summary>
        internal static bool IsBytes(int pmsVR)
        {
            return pmsVR == (int)PmsRepresentation.BYTE_ARRAY || pmsVR == (int)PmsRepresentation.BULK_DATA
                || pmsVR == (int)PmsRepresentation.BYTE_ARRAY_BINARY;
        }

        /// <summary>Whether the value is held in <see cref="Objects"/>.</summary>
        internal static bool IsObjects(int pmsVR)
        {
            return pmsVR == (int)PmsRepresentation.DATA_OBJECT || pmsVR == (int)PmsRepresentation.DATA_OBJECT_ARRAY;
        }

        /// <summary>The name of a PMS value representation (its code if it has none).</summary>
        internal static string PmsName(int pmsVR)
        {
            return ((PmsRepresentation)pmsVR).ToString();
        }

        /// <summary>The PMS value representation of a name written by <see cref="PmsName"/>.</summary>
        internal static int ParsePms(string name)
        {
            return (int)(PmsRepresentation)Enum.Parse(typeof(PmsRepresentation), name);
        }
    }

    #endregion

    #region Common streamer

    /// <summary>
    /// What the three streamers share: their settings, taking data objects apart into their streamed
    /// form and building data objects from it.
    /// </summary>
    public abstract class DataObjectStreamer : IDataObjectInputStream, IDataObjectInputStreamCtl,
        IDataObjectOutputStreamCtl, IDataObjectOutputStreamSettings, IPkgDataObjectOutputStreamCtl, IStreamSettings
    {
        #region Settings

        private bool writingBulkValues = true;

        /// <summary>Text written instead of a string value while filtering is on.</summary>
        private const string FilteredText = "{Filtered}";

        /// <summary>The dictionary: gives attribute names when writing and types when reading.</summary>
        public IDataDictionary Dictionary { internal get; set; }

        /// <summary>Creates the objects read; null: created by alias from the Broker's DEFAULT context.</summary>
        public IDataObjectFactory DataObjectFactory { internal get; set; }

        /// <summary>Whether bulk data attributes are written and read.</summary>
        public bool IsStreamingIBulkData { internal get; set; } = true;

        /// <summary>Whether byte values are written in hex (else base64).</summary>
        public bool IsUsingHexForBulk { internal get; set; } = true;

        /// <summary>Whether attribute names (from the dictionary) are written.</summary>
        public bool IsWritingAttributeNames { internal get; set; }

        /// <summary>Whether the DICOM value representation is written.</summary>
        public bool IsWritingDICOMRepresentation { internal get; set; } = true;

        /// <summary>Whether the PMS value representation is written.</summary>
        public bool IsWritingRepresentation { internal get; set; } = true;

        /// <summary>Whether the tag numbers are written.</summary>
        public bool IsWritingTagNumber { internal get; set; } = true;

        /// <summary>Whether string values are hidden (for log output).</summary>
        public bool Filtering { internal get; set; }

        /// <summary>Whether the values of bulk data attributes are written.</summary>
        public void WriteBulkValues(bool writeBulkValues)
        {
            writingBulkValues = writeBulkValues;
        }

        #endregion

        #region IDataObjectOutputStream / IDataObjectInputStream

        /// <summary>Writes the object with its attributes (and its ROID, if it has one).</summary>
        public void WriteDataObject(Stream outStream, IDataObject dataObject)
        {
            Write(outStream, new List<StreamedObject> { ToStreamed(dataObject, false) }, false);
        }

        /// <summary>Writes the object with its attributes and all its descendants.</summary>
        public void WriteHierarchicalDataObject(Stream outStream, IHierarchicalDataObject dataObject)
        {
            Write(outStream, new List<StreamedObject> { ToStreamed(dataObject, true) }, false);
        }

        /// <summary>Writes the object with its ROID, attributes and all its descendants.</summary>
        public void WritePersistentDataObject(Stream outStream, IPersistentDataObject dataObject)
        {
            Write(outStream, new List<StreamedObject> { ToStreamed(dataObject, true) }, false);
        }

        /// <summary>Reads one object.</summary>
        public IDataObject ReadDataObject(Stream stream)
        {
            return Build(ReadOne(stream));
        }

        /// <summary>Reads one object, which must be persistent.</summary>
        public IPersistentDataObject ReadPersistentDataObject(Stream stream)
        {
            IDataObject dataObject = ReadDataObject(stream);
            IPersistentDataObject persistent = dataObject as IPersistentDataObject;
            if (dataObject != null && persistent == null)
            {
                throw new FailException("Data object of type " + dataObject.Type + " is not a persistent data object");
            }
            return persistent;
        }

        /// <summary>Reads one object, which must be hierarchical.</summary>
        public IHierarchicalDataObject ReadHierarchicalDataObject(Stream stream)
        {
            return AsHierarchical(ReadDataObject(stream));
        }

        #endregion

        #region Form (implemented per streamer)

        /// <summary>Writes objects to the stream (as an array: a list that reads back as one).</summary>
        private protected abstract void Write(Stream stream, List<StreamedObject> objects, bool asArray);

        /// <summary>Reads the next object from the stream, or null at its end.</summary>
        private protected abstract StreamedObject ReadOne(Stream stream);

        #endregion

        #region Taking data objects apart

        /// <summary>The streamed form of a data object (with children if asked and it has any).</summary>
        internal StreamedObject ToStreamed(IDataObject dataObject, bool withChildren)
        {
            if (dataObject == null)
            {
                throw new FailException("No data object to stream");
            }
            StreamedObject streamed = new StreamedObject();
            streamed.Type = dataObject.Type;
            IPersistentDataObject persistent = dataObject as IPersistentDataObject;
            IHierarchicalDataObject hierarchical = dataObject as IHierarchicalDataObject;
            streamed.Kind = persistent != null ? StreamedObject.PersistentKind
                : hierarchical != null ? StreamedObject.HierarchicalKind : StreamedObject.PlainKind;
            if (persistent != null)
            {
                streamed.Roid = persistent.ROID;
            }
            foreach (IDataAttribute attribute in dataObject.Attributes)
            {
                if (attribute.PMSRepresentation == (int)PmsRepresentation.BULK_DATA && !(IsStreamingIBulkData && writingBulkValues))
                {
                    continue;
                }
                streamed.Attributes.Add(ToStreamed(dataObject, attribute));
            }
            if (withChildren && hierarchical != null && hierarchical.Children != null)
            {
                streamed.Children = new List<StreamedObject>();
                foreach (IDataObject child in hierarchical.Children)
                {
                    streamed.Children.Add(ToStreamed(child, true));
                }
            }
            return streamed;
        }

        private StreamedAttribute ToStreamed(IDataObject dataObject, IDataAttribute attribute)
        {
            StreamedAttribute streamed = new StreamedAttribute();
            streamed.Tag = attribute.Tag;
            streamed.PmsVR = attribute.PMSRepresentation;
            streamed.DicomVR = attribute.DICOMRepresentation;
            if (IsWritingAttributeNames && Dictionary != null && Dictionary.HasAttributeDefinition(attribute.Tag))
            {
                streamed.Name = Dictionary.GetAttributeDefinition(attribute.Tag).Name;
            }
            IDataAttributeValue value = attribute.Value;
            streamed.HasValue = value != null;
            if (value == null)
            {
                return streamed;
            }
            IDataObjectReadAccess access = (IDataObjectReadAccess)dataObject;
            uint tag = attribute.Tag;
            switch ((PmsRepresentation)streamed.PmsVR)
            {
                case PmsRepresentation.BYTE_ARRAY:
                case PmsRepresentation.BYTE_ARRAY_BINARY:
                    streamed.Bytes = access.GetByte(tag);
                    break;
                case PmsRepresentation.BULK_DATA:
                    streamed.Bytes = GetBulkBytes((IBulkData)value);
                    break;
                case PmsRepresentation.INT16:
                case PmsRepresentation.INT16_ARRAY:
                    streamed.Elements = ToText(access.GetInt16(tag));
                    break;
                case PmsRepresentation.UINT16:
                case PmsRepresentation.UINT16_ARRAY:
                    streamed.Elements = ToText(access.GetUInt16(tag));
                    break;
                case PmsRepresentation.INT32:
                case PmsRepresentation.INT32_ARRAY:
                    streamed.Elements = ToText(access.GetInt32(tag));
                    break;
                case PmsRepresentation.UINT32:
                case PmsRepresentation.UINT32_ARRAY:
                    streamed.Elements = ToText(access.GetUInt32(tag));
                    break;
                case PmsRepresentation.INT64:
                case PmsRepresentation.INT64_ARRAY:
                    streamed.Elements = ToText(access.GetInt64(tag));
                    break;
                case PmsRepresentation.SINGLE:
                case PmsRepresentation.SINGLE_ARRAY:
                    streamed.Elements = ToText(access.GetSingle(tag));
                    break;
                case PmsRepresentation.DOUBLE:
                case PmsRepresentation.DOUBLE_ARRAY:
                    streamed.Elements = ToText(access.GetDouble(tag));
                    break;
                case PmsRepresentation.STRING:
                case PmsRepresentation.STRING_ARRAY:
                    streamed.Elements = (string[])access.GetString(tag).Clone();
                    if (Filtering)
                    {
                        for (int i = 0; i < streamed.Elements.Length; i++)
                        {
                            streamed.Elements[i] = FilteredText;
                        }
                    }
                    break;
                case PmsRepresentation.DATA_ROID:
                case PmsRepresentation.DATA_ROID_ARRAY:
                    streamed.Elements = access.GetDataROID(tag);
                    break;
                case PmsRepresentation.DATA_OBJECT:
                case PmsRepresentation.DATA_OBJECT_ARRAY:
                    streamed.Objects = new List<StreamedObject>();
                    foreach (IDataObject nested in access.GetDataObject(tag))
                    {
                        streamed.Objects.Add(ToStreamed(nested, false));
                    }
                    break;
                default:
                    throw new FailException("Cannot stream attribute " + tag.ToString("X8") + " of PMS VR " + streamed.PmsVR);
            }
            return streamed;
        }

        /// <summary>Numbers as invariant text (floating point numbers in round-trip form).</summary>
        private static string[] ToText<T>(T[] values) where T : IFormattable
        {
            string format = typeof(T) == typeof(float) || typeof(T) == typeof(double) ? "R" : null;
            return Array.ConvertAll(values, v => v.ToString(format, CultureInfo.InvariantCulture));
        }

        /// <summary>The numbers of invariant text written by <see cref="ToText"/>.</summary>
        private static T[] Parse<T>(string[] elements)
        {
            return Array.ConvertAll(elements, s => (T)System.Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture));
        }

        /// <summary>The bytes of bulk data (all bulk data here is held in memory, with random access).</summary>
        private static byte[] GetBulkBytes(IBulkData bulkData)
        {
            byte[] bytes = new byte[bulkData.Size];
            ((IBulkDataRandomAccess)bulkData).GetBulkSegment(0, bulkData.Size, ref bytes, 0);
            return bytes;
        }

        #endregion

        #region Building data objects

        /// <summary>The data object of a streamed form (null for null).</summary>
        internal IDataObject Build(StreamedObject streamed)
        {
            if (streamed == null)
            {
                return null;
            }
            IDataObject dataObject = Create(streamed);
            if (streamed.Roid != null)
            {
                IPersistentDataObjectInit roidInit = dataObject as IPersistentDataObjectInit;
                if (roidInit == null)
                {
                    throw new FailException("No interface to set the ROID of a " + streamed.Type);
                }
                roidInit.ROID = streamed.Roid;
            }
            foreach (StreamedAttribute attribute in streamed.Attributes)
            {
                if (attribute.PmsVR == (int)PmsRepresentation.BULK_DATA && !IsStreamingIBulkData)
                {
                    continue;
                }
                SetAttribute(dataObject, attribute);
            }
            if (streamed.Children != null)
            {
                foreach (StreamedObject streamedChild in streamed.Children)
                {
                    IHierarchicalDataObjectModify child = (IHierarchicalDataObjectModify)Build(streamedChild);
                    ((IHierarchicalDataObjectModify)dataObject).AddChild(child);
                    child.Parent = (IHierarchicalDataObject)dataObject;
                }
            }
            return dataObject;
        }

        /// <summary>A new, empty data object of the streamed kind and type.</summary>
        private IDataObject Create(StreamedObject streamed)
        {
            if (DataObjectFactory != null)
            {
                return DataObjectFactory.CreateDataObject(streamed.Type);
            }
            string alias = streamed.Kind == StreamedObject.PlainKind ? "IDataObject"
                : streamed.Kind == StreamedObject.HierarchicalKind ? "IHierarchicalDataObjectModify" : "IPersistentDataObject";
            IDataObject dataObject = (IDataObject)DefaultBroker.CreateInstance(alias);
            IPkgDataObject pkgDataObject = dataObject as IPkgDataObject;
            if (pkgDataObject != null)
            {
                pkgDataObject.Init(streamed.Type, Dictionary);
            }
            else
            {
                dataObject.Init(streamed.Type);
            }
            return dataObject;
        }

        private static IBroker DefaultBroker
        {
            get { return BrokerUtilities.GetBroker("DEFAULT"); }
        }

        private void SetAttribute(IDataObject dataObject, StreamedAttribute attribute)
        {
            uint tag = attribute.Tag;
            int pms = attribute.PmsVR;
            int dicom = attribute.DicomVR;
            if (!attribute.HasValue)
            {
                dataObject.SetAttributeNoValue(tag, pms, dicom);
                return;
            }
            IDataObjectWriteAccess access = (IDataObjectWriteAccess)dataObject;
            string[] e = attribute.Elements;
            switch ((PmsRepresentation)pms)
            {
                case PmsRepresentation.BYTE_ARRAY:
                case PmsRepresentation.BYTE_ARRAY_BINARY:
                    access.SetByte(tag, pms, dicom, attribute.Bytes);
                    break;
                case PmsRepresentation.BULK_DATA:
                    IBulkData bulkData = (IBulkData)DefaultBroker.CreateInstance("IBulkData");
                    ((IBulkDataMemory)bulkData).Init(attribute.Bytes);
                    access.SetBulkData(tag, pms, dicom, new IBulkData[] { bulkData });
                    break;
                case PmsRepresentation.INT16:
                case PmsRepresentation.INT16_ARRAY:
                    access.SetInt16(tag, pms, dicom, Parse<short>(e));
                    break;
                case PmsRepresentation.UINT16:
                case PmsRepresentation.UINT16_ARRAY:
                    access.SetUInt16(tag, pms, dicom, Parse<ushort>(e));
                    break;
                case PmsRepresentation.INT32:
                case PmsRepresentation.INT32_ARRAY:
                    access.SetInt32(tag, pms, dicom, Parse<int>(e));
                    break;
                case PmsRepresentation.UINT32:
                case PmsRepresentation.UINT32_ARRAY:
                    access.SetUInt32(tag, pms, dicom, Parse<uint>(e));
                    break;
                case PmsRepresentation.INT64:
                case PmsRepresentation.INT64_ARRAY:
                    access.SetInt64(tag, pms, dicom, Parse<long>(e));
                    break;
                case PmsRepresentation.SINGLE:
                case PmsRepresentation.SINGLE_ARRAY:
                    access.SetSingle(tag, pms, dicom, Parse<float>(e));
                    break;
                case PmsRepresentation.DOUBLE:
                case PmsRepresentation.DOUBLE_ARRAY:
                    access.SetDouble(tag, pms, dicom, Parse<double>(e));
                    break;
                case PmsRepresentation.STRING:
                case PmsRepresentation.STRING_ARRAY:
                    access.SetString(tag, pms, dicom, e);
                    break;
                case PmsRepresentation.DATA_ROID:
                case PmsRepresentation.DATA_ROID_ARRAY:
                    access.SetDataROID(tag, pms, dicom, e);
                    break;
                case PmsRepresentation.DATA_OBJECT:
                case PmsRepresentation.DATA_OBJECT_ARRAY:
                    access.SetDataObject(tag, pms, dicom, attribute.Objects.ConvertAll(o => Build(o)).ToArray());
                    break;
                default:
                    throw new FailException("Cannot read attribute " + tag.ToString("X8") + " of PMS VR " + pms);
            }
        }

        /// <summary>A new data object array holding the objects.</summary>
        internal static IDataObjectArray ToArray(List<IDataObject> objects)
        {
            IDataObjectArray array = (IDataObjectArray)DefaultBroker.CreateInstance("IDataObjectArray");
            array.Init(objects.Count);
            if (objects.Count > 0)
            {
                array.SetElementsRange(0, objects.Count - 1, objects.ToArray());
            }
            return array;
        }

        /// <summary>The object as hierarchical data object; an error if it is none.</summary>
        internal static IHierarchicalDataObject AsHierarchical(IDataObject dataObject)
        {
            IHierarchicalDataObject hierarchical = dataObject as IHierarchicalDataObject;
            if (dataObject != null && hierarchical == null)
            {
                throw new FailException("Data object of type " + dataObject.Type + " is not a hierarchical data object");
            }
            return hierarchical;
        }

        /// <summary>The tag and representations of an attribute written without them (minimal output): from the dictionary.</summary>
        internal void CompleteFromDictionary(StreamedAttribute attribute, bool hasTag, bool hasPms)
        {
            if (hasTag && hasPms)
            {
                return;
            }
            IDataAttributeDefinition definition = null;
            if (Dictionary != null)
            {
                if (hasTag)
                {
                    definition = Dictionary.GetAttributeDefinition(attribute.Tag);
                }
                else
                {
                    foreach (IDataAttributeDefinition candidate in Dictionary.AllAttributeDefinitions)
                    {
                        if (candidate.Name == attribute.Name)
                        {
                            definition = candidate;
                            break;
                        }
                    }
                }
            }
            if (definition == null)
            {
                throw new FailException("Attribute " + (attribute.Name ?? attribute.Tag.ToString("X8")) + " has no tag or representation and no definition in the dictionary");
            }
            attribute.Tag = definition.Tag;
            if (!hasPms)
            {
                attribute.PmsVR = definition.Representation;
                attribute.DicomVR = definition.DICOMRepresentation;
            }
        }

        #endregion

        #region Byte values as text

        /// <summary>Bytes as text: hex or, without <see cref="IsUsingHexForBulk"/>, base64 (marked "base64:").</summary>
        internal string BytesToText(byte[] bytes)
        {
            if (!IsUsingHexForBulk)
            {
                return "base64:" + System.Convert.ToBase64String(bytes);
            }
            StringBuilder text = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                text.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return text.ToString();
        }

        /// <summary>The bytes of text written by <see cref="BytesToText"/>.</summary>
        internal static byte[] TextToBytes(string text)
        {
            if (text.StartsWith("base64:", StringComparison.Ordinal))
            {
                return System.Convert.FromBase64String(text.Substring(7));
            }
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }

        #endregion
    }

    /// <summary>
    /// A streamer of a textual form: also writes to text writers and reads from text readers, and
    /// writes and reads arrays of data objects.
    /// </summary>
    public abstract class DataObjectTextualStreamer : DataObjectStreamer, IDataObjectOutputTextWriter, IDataObjectInputTextReader,
        IDataObjectArrayStreamWriter, IDataObjectArrayStreamReader
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>Writes the object with its attributes.</summary>
        public void WriteDataObject(TextWriter writer, IDataObject dataObject)
        {
            Write(writer, new List<StreamedObject> { ToStreamed(dataObject, false) }, false);
        }

        /// <summary>Reads one object, with its descendants if they were written.</summary>
        public IDataObject ReadHierarchicalDataObject(TextReader reader)
        {
            return AsHierarchical(Build(ReadOne(reader)));
        }

        /// <summary>The object (with its descendants if asked) as a string, names from the dictionary if there is one.</summary>
        internal string WriteToString(IDataObject dataObject, IDataDictionary dictionary, bool withChildren)
        {
            Dictionary = dictionary;
            IsWritingAttributeNames = dictionary != null;
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            Write(writer, new List<StreamedObject> { ToStreamed(dataObject, withChildren) }, false);
            return writer.ToString();
        }

        /// <summary>The object of a string written by <see cref="WriteToString"/> (null for an empty one).</summary>
        internal IDataObject ReadFromString(string text, IDataDictionary dictionary)
        {
            Dictionary = dictionary;
            return Build(ReadOne(new StringReader(text)));
        }

        /// <summary>Writes the objects as one array.</summary>
        public void WriteDataObjectArray(Stream outStream, IDataObjectArray dataObjects)
        {
            Write(outStream, ToStreamed(dataObjects), true);
        }

        /// <summary>Writes the objects as one array.</summary>
        public void WriteDataObjectArray(TextWriter writer, IDataObjectArray dataObjects)
        {
            Write(writer, ToStreamed(dataObjects), true);
        }

        /// <summary>The streamed forms of the objects of the array.</summary>
        private List<StreamedObject> ToStreamed(IDataObjectArray dataObjects)
        {
            List<StreamedObject> objects = new List<StreamedObject>();
            for (int i = 0; i < dataObjects.NrOfElements; i++)
            {
                objects.Add(ToStreamed(dataObjects.get_Element(i), false));
            }
            return objects;
        }

        /// <summary>Reads an array written by <see cref="WriteDataObjectArray(Stream, IDataObjectArray)"/>.</summary>
        public IDataObjectArray ReadDataObjectArray(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Utf8, true, 4096, true))
            {
                return ToArray(ReadArray(reader).ConvertAll(o => Build(o)));
            }
        }

        /// <summary>Writes objects to the text writer.</summary>
        private protected abstract void Write(TextWriter writer, List<StreamedObject> objects, bool asArray);

        /// <summary>Reads one object from the text reader, or null if there is none.</summary>
        private protected abstract StreamedObject ReadOne(TextReader reader);

        /// <summary>Reads an array of objects from the text reader.</summary>
        private protected abstract List<StreamedObject> ReadArray(TextReader reader);

        private protected override void Write(Stream stream, List<StreamedObject> objects, bool asArray)
        {
            using (StreamWriter writer = new StreamWriter(stream, Utf8, 4096, true))
            {
                Write(writer, objects, asArray);
            }
        }

        private protected override StreamedObject ReadOne(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Utf8, true, 4096, true))
            {
                return ReadOne(reader);
            }
        }
    }

    #endregion

    #region Text form

    /// <summary>
    /// The text form of data objects (Broker context STREAMER), one item a line, e.g.
    /// <code>
    /// PersistentDataObject "Patient" ROID "1.2.3"
    /// {
    ///     (0010,0010) PatientName STRING 12 = [ "Doe^John" ]
    ///     (0010,0030) - STRING 4 -
    ///     (0008,1115) ReferencedSeriesSequence DATA_OBJECT_ARRAY 17 = [
    ///         DataObject "ReferencedSeries"
    ///         {
    ///         }
    ///     ]
    ///     CHILDREN [
    ///     ]
    /// }
    /// </code>
    /// An attribute line holds tag, name ("-": none), PMS VR, DICOM VR and "-" (no value) or "=" and its
    /// values in brackets; an array of objects is a sequence of objects.
    /// </summary>
    public class DataObjectTextStreamer : DataObjectTextualStreamer
    {
        private const string Children = "CHILDREN";
        private const string Roid = "ROID";
        private const string None = "-";

        #region Writing

        private protected override void Write(TextWriter writer, List<StreamedObject> objects, bool asArray)
        {
            foreach (StreamedObject streamed in objects)
            {
                WriteObject(writer, streamed, 0);
            }
            writer.Flush();
        }

        private void WriteObject(TextWriter writer, StreamedObject streamed, int depth)
        {
            string indent = new string(' ', 4 * depth);
            writer.Write(indent + streamed.Kind + " " + Quote(streamed.Type));
            if (streamed.Roid != null)
            {
                writer.Write(" " + Roid + " " + Quote(streamed.Roid));
            }
            writer.WriteLine();
            writer.WriteLine(indent + "{");
            foreach (StreamedAttribute attribute in streamed.Attributes)
            {
                WriteAttribute(writer, attribute, depth + 1);
            }
            if (streamed.Children != null)
            {
                writer.WriteLine(indent + "    " + Children + " [");
                foreach (StreamedObject child in streamed.Children)
                {
                    WriteObject(writer, child, depth + 2);
                }
                writer.WriteLine(indent + "    ]");
            }
            writer.WriteLine(indent + "}");
        }

        private void WriteAttribute(TextWriter writer, StreamedAttribute attribute, int depth)
        {
            string indent = new string(' ', 4 * depth);
            writer.Write(indent + Tag.ToString(attribute.Tag) + " "
                + (attribute.Name ?? None) + " " + StreamedAttribute.PmsName(attribute.PmsVR) + " "
                + attribute.DicomVR.ToString(CultureInfo.InvariantCulture));
            if (!attribute.HasValue)
            {
                writer.WriteLine(" " + None);
            }
            else if (attribute.Objects != null)
            {
                writer.WriteLine(" = [");
                foreach (StreamedObject nested in attribute.Objects)
                {
                    WriteObject(writer, nested, depth + 1);
                }
                writer.WriteLine(indent + "]");
            }
            else
            {
                writer.Write(" = [");
                if (attribute.Bytes != null)
                {
                    writer.Write(" " + Quote(BytesToText(attribute.Bytes)));
                }
                else
                {
                    foreach (string element in attribute.Elements)
                    {
                        writer.Write(" " + Quote(element));
                    }
                }
                writer.WriteLine(" ]");
            }
        }

        /// <summary>A string in double quotes, with \ escapes for quotes, backslashes and control characters.</summary>
        private static string Quote(string text)
        {
            StringBuilder quoted = new StringBuilder(text.Length + 2);
            quoted.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': quoted.Append("\\\""); break;
                    case '\\': quoted.Append("\\\\"); break;
                    case '\n': quoted.Append("\\n"); break;
                    case '\r': quoted.Append("\\r"); break;
                    case '\t': quoted.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            quoted.Append("\\u" + ((int)c).ToString("X4"));
                        }
                        else
                        {
                            quoted.Append(c);
                        }
                        break;
                }
            }
            quoted.Append('"');
            return quoted.ToString();
        }

        #endregion

        #region Reading

        private protected override StreamedObject ReadOne(TextReader reader)
        {
            Tokens tokens = new Tokens(reader);
            return tokens.AtEnd ? null : ReadObject(tokens);
        }

        private protected override List<StreamedObject> ReadArray(TextReader reader)
        {
            Tokens tokens = new Tokens(reader);
            List<StreamedObject> objects = new List<StreamedObject>();
            while (!tokens.AtEnd)
            {
                objects.Add(ReadObject(tokens));
            }
            return objects;
        }

        private StreamedObject ReadObject(Tokens tokens)
        {
            StreamedObject streamed = new StreamedObject();
            streamed.Kind = tokens.Word();
            if (streamed.Kind != StreamedObject.PlainKind && streamed.Kind != StreamedObject.HierarchicalKind
                && streamed.Kind != StreamedObject.PersistentKind)
            {
                throw new FailException("Data object expected instead of " + streamed.Kind);
            }
            streamed.Type = tokens.String();
            if (tokens.IsWord(Roid))
            {
                tokens.Word();
                streamed.Roid = tokens.String();
            }
            tokens.Expect("{");
            while (!tokens.IsWord("}"))
            {
                if (tokens.IsWord(Children))
                {
                    tokens.Word();
                    tokens.Expect("[");
                    streamed.Children = new List<StreamedObject>();
                    while (!tokens.IsWord("]"))
                    {
                        streamed.Children.Add(ReadObject(tokens));
                    }
                    tokens.Word();
                }
                else
                {
                    streamed.Attributes.Add(ReadAttribute(tokens));
                }
            }
            tokens.Word();
            return streamed;
        }

        private StreamedAttribute ReadAttribute(Tokens tokens)
        {
            StreamedAttribute attribute = new StreamedAttribute();
            string tag = tokens.Word();
            if (tag.Length != 11 || tag[0] != '(' || tag[5] != ',' || tag[10] != ')')
            {
                throw new FailException("Attribute tag (gggg,eeee) expected instead of " + tag);
            }
            attribute.Tag = (uint.Parse(tag.Substring(1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture) << 16)
                | uint.Parse(tag.Substring(6, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            string name = tokens.Word();
            attribute.Name = name == None ? null : name;
            attribute.PmsVR = StreamedAttribute.ParsePms(tokens.Word());
            attribute.DicomVR = int.Parse(tokens.Word(), CultureInfo.InvariantCulture);
            string marker = tokens.Word();
            attribute.HasValue = marker == "=";
            if (!attribute.HasValue)
            {
                if (marker != None)
                {
                    throw new FailException("'=' or '-' expected after attribute " + tag + " instead of " + marker);
                }
                return attribute;
            }
            tokens.Expect("[");
            if (StreamedAttribute.IsObjects(attribute.PmsVR))
            {
                attribute.Objects = new List<StreamedObject>();
                while (!tokens.IsWord("]"))
                {
                    attribute.Objects.Add(ReadObject(tokens));
                }
            }
            else
            {
                List<string> elements = new List<string>();
                while (!tokens.IsWord("]"))
                {
                    elements.Add(tokens.String());
                }
                if (StreamedAttribute.IsBytes(attribute.PmsVR))
                {
                    attribute.Bytes = elements.Count == 0 ? new byte[0] : TextToBytes(elements[0]);
                }
                else
                {
                    attribute.Elements = elements.ToArray();
                }
            }
            tokens.Word();
            return attribute;
        }

        /// <summary>The tokens of the text form: words (split at white space) and quoted strings.</summary>
        private sealed class Tokens
        {
            private readonly TextReader reader;
            private string text;
            private bool quoted;
            private bool atEnd;

            internal Tokens(TextReader reader)
            {
                this.reader = reader;
                Next();
            }

            internal bool AtEnd
            {
                get { return atEnd; }
            }

            internal bool IsWord(string word)
            {
                return !atEnd && !quoted && text == word;
            }

            internal void Expect(string word)
            {
                if (!IsWord(word))
                {
                    throw new FailException("'" + word + "' expected instead of " + (atEnd ? "the end" : text));
                }
                Next();
            }

            internal string Word()
            {
                if (atEnd || quoted)
                {
                    throw new FailException("Word expected instead of " + (atEnd ? "the end" : "\"" + text + "\""));
                }
                string word = text;
                Next();
                return word;
            }

            internal string String()
            {
                if (atEnd || !quoted)
                {
                    throw new FailException("Quoted string expected instead of " + (atEnd ? "the end" : text));
                }
                string value = text;
                Next();
                return value;
            }

            private void Next()
            {
                int c = reader.Read();
                while (c >= 0 && char.IsWhiteSpace((char)c))
                {
                    c = reader.Read();
                }
                atEnd = c < 0;
                quoted = c == '"';
                StringBuilder token = new StringBuilder();
                if (quoted)
                {
                    for (c = reader.Read(); c != '"'; c = reader.Read())
                    {
                        if (c < 0)
                        {
                            throw new FailException("Unterminated string " + token);
                        }
                        if (c == '\\')
                        {
                            c = reader.Read();
                            switch (c)
                            {
                                case 'n': token.Append('\n'); break;
                                case 'r': token.Append('\r'); break;
                                case 't': token.Append('\t'); break;
                                case 'u':
                                    char[] hex = new char[4];
                                    reader.ReadBlock(hex, 0, 4);
                                    token.Append((char)int.Parse(new string(hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                                    break;
                                default: token.Append((char)c); break;
                            }
                        }
                        else
                        {
                            token.Append((char)c);
                        }
                    }
                }
                else
                {
                    while (c >= 0 && !char.IsWhiteSpace((char)c))
                    {
                        token.Append((char)c);
                        c = reader.Read();
                    }
                }
                text = token.ToString();
            }
        }

        #endregion
    }

    #endregion

    #region XML form

    /// <summary>
    /// The XML form of data objects (Broker context XML_STREAMER), e.g.
    /// <code>
    /// &lt;DataObject Kind="PersistentDataObject" Type="Patient" ROID="1.2.3"&gt;
    ///   &lt;Attribute Tag="00100010" Name="PatientName" PMSVR="STRING" DICOMVR="12"&gt;&lt;Value&gt;Doe^John&lt;/Value&gt;&lt;/Attribute&gt;
    ///   &lt;Attribute Tag="00100030" PMSVR="STRING" DICOMVR="4" NoValue="true" /&gt;
    ///   &lt;Attribute Tag="00081115" PMSVR="DATA_OBJECT_ARRAY" DICOMVR="17"&gt;&lt;DataObject .../&gt;&lt;/Attribute&gt;
    ///   &lt;Children&gt;&lt;DataObject .../&gt;&lt;/Children&gt;
    /// &lt;/DataObject&gt;
    /// </code>
    /// An array of objects is a DataObjects element. Optionally with a stylesheet instruction and an
    /// internal DTD. Minimal output leaves out tags and representations; they are then read from the dictionary.
    /// </summary>
    public class DataObjectXMLStreamer : DataObjectTextualStreamer, IDataObjectOutputXMLWriter
    {
        private const string ObjectElement = "DataObject";
        private const string ArrayElement = "DataObjects";
        private const string AttributeElement = "Attribute";
        private const string ValueElement = "Value";
        private const string ChildrenElement = "Children";

        /// <summary>The internal DTD written with <see cref="IsWritingDTD"/>.</summary>
        private const string Dtd =
            "<!ELEMENT DataObjects (DataObject*)>" +
            "<!ELEMENT DataObject (Attribute*, Children?)>" +
            "<!ATTLIST DataObject Kind CDATA #REQUIRED Type CDATA #REQUIRED ROID CDATA #IMPLIED>" +
            "<!ELEMENT Attribute (Value*, DataObject*)>" +
            "<!ATTLIST Attribute Tag CDATA #IMPLIED Name CDATA #IMPLIED PMSVR CDATA #IMPLIED DICOMVR CDATA #IMPLIED NoValue CDATA #IMPLIED>" +
            "<!ELEMENT Value (#PCDATA)>" +
            "<!ELEMENT Children (DataObject*)>";

        /// <summary>The stylesheet named in an xml-stylesheet instruction, or null for none.</summary>
        public string StyleSheet { internal get; set; }

        /// <summary>Whether an internal DTD is written.</summary>
        public bool IsWritingDTD { internal get; set; }

        #region Writing

        private protected override void Write(TextWriter writer, List<StreamedObject> objects, bool asArray)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CloseOutput = false;
            settings.OmitXmlDeclaration = writer is StringWriter;
            using (XmlWriter xml = XmlWriter.Create(writer, settings))
            {
                xml.WriteStartDocument();
                if (StyleSheet != null)
                {
                    xml.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + StyleSheet + "\"");
                }
                if (IsWritingDTD)
                {
                    xml.WriteDocType(asArray ? ArrayElement : ObjectElement, null, null, Dtd);
                }
                if (asArray)
                {
                    xml.WriteStartElement(ArrayElement);
                }
                foreach (StreamedObject streamed in objects)
                {
                    WriteObject(xml, streamed);
                }
                if (asArray)
                {
                    xml.WriteEndElement();
                }
                xml.WriteEndDocument();
            }
            writer.Flush();
        }

        private void WriteObject(XmlWriter xml, StreamedObject streamed)
        {
            xml.WriteStartElement(ObjectElement);
            xml.WriteAttributeString("Kind", streamed.Kind);
            xml.WriteAttributeString("Type", streamed.Type);
            if (streamed.Roid != null)
            {
                xml.WriteAttributeString("ROID", streamed.Roid);
            }
            foreach (StreamedAttribute attribute in streamed.Attributes)
            {
                WriteAttribute(xml, attribute);
            }
            if (streamed.Children != null)
            {
                xml.WriteStartElement(ChildrenElement);
                foreach (StreamedObject child in streamed.Children)
                {
                    WriteObject(xml, child);
                }
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        private void WriteAttribute(XmlWriter xml, StreamedAttribute attribute)
        {
            xml.WriteStartElement(AttributeElement);
            if (IsWritingTagNumber || attribute.Name == null)
            {
                xml.WriteAttributeString("Tag", attribute.Tag.ToString("X8", CultureInfo.InvariantCulture));
            }
            if (attribute.Name != null)
            {
                xml.WriteAttributeString("Name", attribute.Name);
            }
            if (IsWritingRepresentation)
            {
                xml.WriteAttributeString("PMSVR", StreamedAttribute.PmsName(attribute.PmsVR));
                if (IsWritingDICOMRepresentation)
                {
                    xml.WriteAttributeString("DICOMVR", attribute.DicomVR.ToString(CultureInfo.InvariantCulture));
                }
            }
            if (!attribute.HasValue)
            {
                xml.WriteAttributeString("NoValue", "true");
            }
            else if (attribute.Objects != null)
            {
                foreach (StreamedObject nested in attribute.Objects)
                {
                    WriteObject(xml, nested);
                }
            }
            else if (attribute.Bytes != null)
            {
                xml.WriteElementString(ValueElement, BytesToText(attribute.Bytes));
            }
            else
            {
                foreach (string element in attribute.Elements)
                {
                    xml.WriteElementString(ValueElement, element);
                }
            }
            xml.WriteEndElement();
        }

        #endregion

        #region Reading

        private protected override StreamedObject ReadOne(TextReader reader)
        {
            XmlElement root = Load(reader);
            if (root == null)
            {
                return null;
            }
            if (root.Name != ObjectElement)
            {
                throw new FailException("Element " + ObjectElement + " expected instead of " + root.Name);
            }
            return ReadObject(root);
        }

        private protected override List<StreamedObject> ReadArray(TextReader reader)
        {
            XmlElement root = Load(reader);
            List<StreamedObject> objects = new List<StreamedObject>();
            if (root != null)
            {
                if (root.Name != ArrayElement)
                {
                    throw new FailException("Element " + ArrayElement + " expected instead of " + root.Name);
                }
                foreach (XmlElement element in Elements(root, ObjectElement))
                {
                    objects.Add(ReadObject(element));
                }
            }
            return objects;
        }

        private static XmlElement Load(TextReader reader)
        {
            string text = reader.ReadToEnd();
            if (text.Trim().Length == 0)
            {
                return null;
            }
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            using (XmlReader xml = XmlReader.Create(new StringReader(text), settings))
            {
                document.Load(xml);
            }
            return document.DocumentElement;
        }

        private static List<XmlElement> Elements(XmlElement parent, string name)
        {
            List<XmlElement> elements = new List<XmlElement>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && node.Name == name)
                {
                    elements.Add((XmlElement)node);
                }
            }
            return elements;
        }

        private static string Attribute(XmlElement element, string name)
        {
            XmlAttribute attribute = element.GetAttributeNode(name);
            return attribute == null ? null : attribute.Value;
        }

        private StreamedObject ReadObject(XmlElement element)
        {
            StreamedObject streamed = new StreamedObject();
            streamed.Kind = Attribute(element, "Kind") ?? StreamedObject.PlainKind;
            streamed.Type = Attribute(element, "Type");
            streamed.Roid = Attribute(element, "ROID");
            foreach (XmlElement attributeElement in Elements(element, AttributeElement))
            {
                streamed.Attributes.Add(ReadAttribute(attributeElement));
            }
            foreach (XmlElement children in Elements(element, ChildrenElement))
            {
                streamed.Children = new List<StreamedObject>();
                foreach (XmlElement child in Elements(children, ObjectElement))
                {
                    streamed.Children.Add(ReadObject(child));
                }
            }
            return streamed;
        }

        private StreamedAttribute ReadAttribute(XmlElement element)
        {
            StreamedAttribute attribute = new StreamedAttribute();
            string tag = Attribute(element, "Tag");
            string pms = Attribute(element, "PMSVR");
            string dicom = Attribute(element, "DICOMVR");
            attribute.Name = Attribute(element, "Name");
            if (tag != null)
            {
                attribute.Tag = uint.Parse(tag, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            attribute.DicomVR = -1;
            if (pms != null)
            {
                attribute.PmsVR = StreamedAttribute.ParsePms(pms);
            }
            CompleteFromDictionary(attribute, tag != null, pms != null);
            if (dicom != null)
            {
                attribute.DicomVR = int.Parse(dicom, CultureInfo.InvariantCulture);
            }
            attribute.HasValue = Attribute(element, "NoValue") != "true";
            if (!attribute.HasValue)
            {
                return attribute;
            }
            if (StreamedAttribute.IsObjects(attribute.PmsVR))
            {
                attribute.Objects = Elements(element, ObjectElement).ConvertAll(ReadObject);
            }
            else
            {
                string[] elements = Elements(element, ValueElement).ConvertAll(v => v.InnerText).ToArray();
                if (StreamedAttribute.IsBytes(attribute.PmsVR))
                {
                    attribute.Bytes = elements.Length == 0 ? new byte[0] : TextToBytes(elements[0]);
                }
                else
                {
                    attribute.Elements = elements;
                }
            }
            return attribute;
        }

        #endregion
    }

    #endregion

    #region DICOM print form

    /// <summary>
    /// Prints a data object the way a DICOM dump shows it (Broker alias IDICOMObjectPrintWriter): one line
    /// per attribute, "(gggg,eeee) value", values separated by '\', byte values in hex, the items of a
    /// nested object attribute below it, indented and marked with '&gt;'.
    /// </summary>
    public class DICOMObjectPrintWriter : Zentevik.EvvaVex.Private.Interfaces.Dicom.IDICOMObjectPrintWriter
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly DataObjectTextStreamer streamer = new DataObjectTextStreamer();

        /// <summary>Appends the attributes of the data object (and of its nested objects).</summary>
        public void PrintDataObject(IDataObject dataObject)
        {
            Print(streamer.ToStreamed(dataObject, false), 0);
        }

        /// <summary>The text printed so far.</summary>
        public string AsString()
        {
            return text.ToString();
        }

        private void Print(StreamedObject streamed, int depth)
        {
            string indent = new string('>', depth);
            foreach (StreamedAttribute attribute in streamed.Attributes)
            {
                text.Append(indent + Tag.ToString(attribute.Tag) + " ");
                if (!attribute.HasValue)
                {
                    text.AppendLine("(no value)");
                }
                else if (attribute.Objects != null)
                {
                    text.AppendLine("(" + attribute.Objects.Count + " items)");
                    foreach (StreamedObject item in attribute.Objects)
                    {
                        Print(item, depth + 1);
                    }
                }
                else
                {
                    text.AppendLine(attribute.Bytes != null ? streamer.BytesToText(attribute.Bytes) : string.Join("\\", attribute.Elements));
                }
            }
        }
    }

    #endregion

    #region Binary form

    /// <summary>
    /// The binary form of data objects (Broker context BINARY_STREAMER): objects follow each other in
    /// the stream, each as kind, type, ROID, attributes (tag, PMS and DICOM VR, value) and children,
    /// written with a <see cref="BinaryWriter"/>.
    /// </summary>
    public class DataObjectBinaryStreamer : DataObjectStreamer
    {
        /// <summary>Marks the start of each object.</summary>
        private const uint Magic = 0x44414F42; // "DAOB"

        private protected override void Write(Stream stream, List<StreamedObject> objects, bool asArray)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                foreach (StreamedObject streamed in objects)
                {
                    WriteObject(writer, streamed);
                }
            }
        }

        private static void WriteObject(BinaryWriter writer, StreamedObject streamed)
        {
            writer.Write(Magic);
            writer.Write(streamed.Kind);
            writer.Write(streamed.Type ?? string.Empty);
            writer.Write(streamed.Roid != null);
            if (streamed.Roid != null)
            {
                writer.Write(streamed.Roid);
            }
            writer.Write(streamed.Attributes.Count);
            foreach (StreamedAttribute attribute in streamed.Attributes)
            {
                writer.Write(attribute.Tag);
                writer.Write(attribute.PmsVR);
                writer.Write(attribute.DicomVR);
                writer.Write(attribute.HasValue);
                if (!attribute.HasValue)
                {
                    continue;
                }
                if (attribute.Objects != null)
                {
                    writer.Write(attribute.Objects.Count);
                    foreach (StreamedObject nested in attribute.Objects)
                    {
                        WriteObject(writer, nested);
                    }
                }
                else if (attribute.Bytes != null)
                {
                    writer.Write(attribute.Bytes.Length);
                    writer.Write(attribute.Bytes);
                }
                else
                {
                    writer.Write(attribute.Elements.Length);
                    foreach (string element in attribute.Elements)
                    {
                        writer.Write(element);
                    }
                }
            }
            writer.Write(streamed.Children == null ? -1 : streamed.Children.Count);
            if (streamed.Children != null)
            {
                foreach (StreamedObject child in streamed.Children)
                {
                    WriteObject(writer, child);
                }
            }
        }

        private protected override StreamedObject ReadOne(Stream stream)
        {
            if (stream.CanSeek && stream.Position >= stream.Length)
            {
                return null;
            }
            using (BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                return ReadObject(reader);
            }
        }

        private static StreamedObject ReadObject(BinaryReader reader)
        {
            if (reader.ReadUInt32() != Magic)
            {
                throw new FailException("Not a data object in binary form");
            }
            StreamedObject streamed = new StreamedObject();
            streamed.Kind = reader.ReadString();
            streamed.Type = reader.ReadString();
            if (reader.ReadBoolean())
            {
                streamed.Roid = reader.ReadString();
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                StreamedAttribute attribute = new StreamedAttribute();
                attribute.Tag = reader.ReadUInt32();
                attribute.PmsVR = reader.ReadInt32();
                attribute.DicomVR = reader.ReadInt32();
                attribute.HasValue = reader.ReadBoolean();
                if (attribute.HasValue)
                {
                    int length = reader.ReadInt32();
                    if (StreamedAttribute.IsObjects(attribute.PmsVR))
                    {
                        attribute.Objects = new List<StreamedObject>();
                        for (int j = 0; j < length; j++)
                        {
                            attribute.Objects.Add(ReadObject(reader));
                        }
                    }
                    else if (StreamedAttribute.IsBytes(attribute.PmsVR))
                    {
                        attribute.Bytes = reader.ReadBytes(length);
                    }
                    else
                    {
                        attribute.Elements = new string[length];
                        for (int j = 0; j < length; j++)
                        {
                            attribute.Elements[j] = reader.ReadString();
                        }
                    }
                }
                streamed.Attributes.Add(attribute);
            }
            int children = reader.ReadInt32();
            if (children >= 0)
            {
                streamed.Children = new List<StreamedObject>();
                for (int i = 0; i < children; i++)
                {
                    streamed.Children.Add(ReadObject(reader));
                }
            }
            return streamed;
        }
    }

    #endregion
}
