using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Stream DataObject, HierarchicalDataObject or PersistentDataObject to XML file concisely.
    /// </summary>
    [CLSCompliant(false)]
    public class DataObjectToConciseXMLStreamer : IDataObjectOutputStreamCtl, IStreamSettings
    {
        private enum AttributeName
        {
            ROID,
        }

        private XmlDocument xmlDoc = null;                          // The XML Document for in-memory streaming

        private bool streamChildren = false;                        // Stream children ?
        private bool streamROID = false;                            // Stream ROID if persistent data object?
        private IDataObject rootDataObject = null;                  // Root data object (e.g. document)

        private bool writeAttName = false;                          // Write attribute names if dictionary not null
        private bool writeDICOMRep = false;                         // Write attribute DICOM representations?
        private bool streamBulkData = false;                        // Stream bulk data?
        /// <summary>
        /// Compared against both the exact type name and IsKindOfType, so derived types also stop
        /// the descent.
        /// </summary>
        private string lowestObjectType = null;                     // Where to stop streaming, if not null (Type name)

        private ICompareSort compareSort  = (ICompareSort) Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker.CreateInstance("ICompareSort", "DEFAULT");
        /// <summary>
        /// A null dictionary makes every attribute write throw a FailException.
        /// </summary>
        private IDataDictionary dataDictionary = DAIDictionaryUtil.PIIMDictionary;     // Dictionary to get Tags & reps. Should be set explicitly.

        private bool writeHex = true;                               // Output in hex or in DICOM string representation?
        private bool writeTagNumber = true;                         // Write tag numbers?
        private bool writePMSRep = true;                            // Write PMS representation?

        /// <summary>
        /// Constructor
        /// </summary>
        public DataObjectToConciseXMLStreamer() { }

        /// <summary>
        /// The generated XML Doc 
        /// </summary>
        public XmlDocument XMLDoc
        {
            // Null until the first write, then the document from the most recent write.
            get { return xmlDoc; }
        }

        /// <summary>
        /// The dictionary to get Tags, VRs and Names from. Should be set explicitly.
        /// </summary>
        public IDataDictionary Dictionary
        {
            get { return dataDictionary; }
            set { dataDictionary = value; }
        }


        /// <summary>
        /// Should we use hex for bulk data of not?
        /// </summary>
        public bool IsUsingHexForBulk
        {
            get { return writeHex; }
            set { writeHex = value; }
        }

        /// <summary>
        /// Whether writing attribute names.
        /// Needs IDataObject.Dictionary to be non-null, since
        /// we need to get attribute name from the dictionary
        /// to stream to "human readable" format.
        /// </summary>
        public bool IsWritingAttributeNames
        {
            get { return writeAttName; }
            set { writeAttName = value; }
        }

        /// <summary>
        /// Write DICOM representation if available
        /// </summary>
        public bool IsWritingDICOMRepresentation
        {
            get { return writeDICOMRep; }
            set { writeDICOMRep = value; }
        }

        /// <summary>
        /// Write tag numbers?
        /// </summary>
        public bool IsWritingTagNumber
        {
            get { return writeTagNumber; }
            set { writeTagNumber = value; }
        }

        /// <summary>
        /// Write PMSRepresentation?
        /// </summary>
        public bool IsWritingRepresentation
        {
            get { return writePMSRep; }
            set { writePMSRep = value; }
        }

        /// <summary>
        /// Do we need to stream bulk data?
        /// </summary>
        public bool IsStreamingIBulkData
        {
            get { return streamBulkData; }
            set { streamBulkData = value; }
        }


        /// <summary>
        /// Where to stop streaming on the lowest level.
        /// </summary>
        public string LowestObjectType
        {
            get { return lowestObjectType; }
            set { lowestObjectType = value; }
        }

        #region Private methods

        /// <summary>
        /// Create a XML document
        /// </summary>
        private void CreateXMLDocument()
        {
            xmlDoc = new XmlDocument();
            // Create the xml declaration section
            xmlDoc.InsertAfter(xmlDoc.CreateXmlDeclaration("1.0", null, null), null);

        }

        /// <summary>
        /// Output a data object in depth-first order, with parent node is 'parent'.
        /// </summary>
        /// <param name="parent">parent object. For the root object, its value is 'NULL'</param>
        /// <param name="dataObject">a to-be-output data object</param>
        private void OutputDataObject(XmlNode parent, IDataObject dataObject)
        {
            // hasMore decides whether children are visited. It becomes true when a ROID is written
            // or when children are to be streamed.
            bool hasMore = false;      // Whether some other element in this data object to be streamed
            // E.g. children & ROID - If anything else to stream, that means
            // some container should be formed, so each of the output items
            // is clearly arranged, instead of being mingled together

            // 1. Create an element holding a DataObject
            XmlElement domElement = xmlDoc.CreateElement(dataObject.Type);
            // A null parent marks the root. InsertBefore with a null reference node appends the
            // element to the end of the document's children, which places it after the XML
            // declaration.
            if (parent == null)
            {
                // Insert the XML root element BEFORE DataObject, so <?xml declaration is BEFORE DataObject
                xmlDoc.InsertBefore(domElement, null);
            }
            else
            {
                parent.AppendChild(domElement);
            }

            string roidStr = null;                                  // The ROID string, to which an iDataObject may be mapped

            // 2. Output ROID, if necessary
            if (streamROID && dataObject is IPersistentDataObject)
            {
                roidStr = ((IPersistentDataObject)dataObject).ROID;
                if (roidStr == null)
                {
                    // A placeholder keeps the ROID attribute present on every persistent object
                    // even when it has no ROID.
                    roidStr = "Unknown ROID";
                }

                // The enum member's name, "ROID", is used as the XML attribute name.
                domElement.SetAttribute(AttributeName.ROID.ToString(), roidStr);

                hasMore = true;     // Already output some, that means more exist
            }

            // 3. Check whether stream children
            if (streamChildren && dataObject is IHierarchicalDataObject)
            {
                hasMore = true;     // Since there exists objects from IHierarchicalDataObject.Children
            }

            // 4. Handle children objects
            if (hasMore)
            {
                // 4.1 While meeting a leaf node or lowest object type node, required by caller,
                //     stop going down further
                //     Explanation:
                //            (1) dataObject.Type != lowestObjectType: There are instances
                //                where first root data object type is lower than the "lowestTypeObject"
                //                it is OK to check lower to higher than to check higher to lower

                if (dataObject.Type != lowestObjectType &&
                     (lowestObjectType == null || !dataObject.IsKindOfType(lowestObjectType)))
                {
                    // 4.2 Get the children list of the dataObject
                    IHierarchicalDataObject hDataObject = (IHierarchicalDataObject)dataObject;
                    // Reached only when this object is neither of lowestObjectType nor a kind of
                    // it. When lowestObjectType is null, every level is descended. An object at
                    // the lowest type still gets its own element and attributes; only its children
                    // are skipped.
                    IList children = hDataObject.Children;

                    // 4.3 For each child, recursively output their contents
                    // Use "ascending" index instead of "descending" index
                    for (int i = 0; i < children.Count; i++)
                    {
                        // Children are written in ascending index order and recursively, before
                        // this object's attributes.
                        OutputDataObject(domElement, (IDataObject)(children[i]));
                    }
                }  // lowestObjectType != null ...
            } // hasMore - for children/Hierarchy/ROID


            // 7. Output Attributes, AFTER children nodes to avoid being screen cluttered
            // Since this is at the innermost part of the recursion
            IList attList = dataObject.Attributes;

            // 7.1 For each attribute, output their contents
            for (int i = attList.Count - 1; i >= 0; i--)
            {
                // Attributes are visited from last to first, so their elements appear in reverse
                // list order and after all child-object elements.
                OutputDataAttribute(domElement, (IDataAttribute)(attList[i]));
            }
        }

        /// <summary>
        /// Output a data attribute in depth-first order, e.g, for a DICOM sequence.
        /// </summary>
        /// <param name="parent">parent object. For the root object, its value is 'NULL'</param>
        /// <param name="dataAttribute">a to-be-output data attribute</param>
        private void OutputDataAttribute(XmlNode parent, IDataAttribute dataAttribute)
        {
            int vr = dataAttribute.PMSRepresentation;
            // We may chose not to stream bulk data
            if (!streamBulkData  && vr == PMSValueRep.BulkData)
            {
                return;
            }

            // The attribute name is needed from the dictionary
            if (dataDictionary == null)
            {
                // Thrown for every written attribute whatever IsWritingAttributeNames says,
                // because the dictionary name is always used as the element name.
                throw new FailException("Dictionary must be set before writing attribute names");
            }

            uint tag = dataAttribute.Tag;
            string attName = null;
            IDataAttributeDefinition attDefinition =DAIDictionaryUtil.GetAttributeDefinition(tag, dataDictionary);
            if (attDefinition != null)
            {
                attName = attDefinition.Name;
            }
            if (String.IsNullOrEmpty(attName))
            {
                // A tag with no definition or an empty name aborts the whole write. Elements
                // already built stay in xmlDoc.
                throw new FailException("Attribute name is not available");
            }

            // CreateElement throws XmlException if the name is not a valid XML name. The same
            // applies to dataObject.Type for object elements.
            XmlElement domElement = xmlDoc.CreateElement(attName);
            parent.AppendChild(domElement);

            IDataAttributeValue attValue = dataAttribute.Value;

            // Now, value level
            if (attValue==null)
            {
                // A null value is written as the literal text "(null)", the same as a string
                // attribute whose value is "(null)".
                domElement.AppendChild(xmlDoc.CreateTextNode("(null)"));
                return;
            }

            switch (vr)
            {
                case PMSValueRep.DataObject:
                    {
                        // Nested objects inside attributes are written with the same streamROID
                        // and streamChildren settings as the current write.
                        OutputDataObject(domElement, (IDataObject)attValue);
                    }
                    break;
                case PMSValueRep.DataObjectArray:
                    {
                        IDataObjectArray objectArray = (IDataObjectArray)attValue;
                        // The element count comes from the value itself, and each element becomes
                        // its own object element under this attribute element.
                        for (int i = 0; i < attValue.NrOfElements; i++)
                        {
                            OutputDataObject(domElement, objectArray.get_Element(i));
                        }
                    }
                    break;
                case PMSValueRep.String:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IString)attValue).Value));
                    break;
                case PMSValueRep.Int16:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IInt16)attValue).Value.ToString()));
                    break;
                case PMSValueRep.UInt16:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IUInt16)attValue).Value.ToString()));
                    break;
                case PMSValueRep.Int32:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IInt32)attValue).Value.ToString()));
                    break;
                case PMSValueRep.UInt32:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IUInt32)attValue).Value.ToString()));
                    break;
                case PMSValueRep.Int64:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IInt64)attValue).Value.ToString()));
                    break;
                case PMSValueRep.Single:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((ISingle)attValue).Value.ToString()));
                    break;
                case PMSValueRep.Double:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IDouble)attValue).Value.ToString()));
                    break;
                case PMSValueRep.DataROID:
                    domElement.AppendChild(xmlDoc.CreateTextNode(((IDataROID)attValue).Value.ToString()));
                    break;
                case PMSValueRep.Int16Array:
                case PMSValueRep.UInt16Array:
                case PMSValueRep.Int32Array:
                case PMSValueRep.UInt32Array:
                case PMSValueRep.Int64Array:
                case PMSValueRep.SingleArray:
                case PMSValueRep.DoubleArray:
                case PMSValueRep.StringArray:
                case PMSValueRep.DataROIDArray:
                    domElement.AppendChild(xmlDoc.CreateTextNode(GetStringValue(vr, attValue)));
                    break;
                case PMSValueRep.ByteArray: // drop into
                case PMSValueRep.ByteArrayForBinary:
                    {
                        int size = attValue.NrOfElements;
                        byte[] vs;
                        // GetElementsRange is given the last index, size - 1, and this guard keeps
                        // that index from being -1. For example, 4 elements ask for indexes 0..3.
                        if (size > 0)
                        {
                            vs = ((IByteArray)attValue).GetElementsRange(0, size - 1);
                        }
                        else
                        {
                            vs = new byte[0];
                        }

                        // Byte arrays are written as hex in CDATA, whatever IsUsingHexForBulk
                        // says. For example, {0x0A, 0xFF} becomes "0AFF".
                        domElement.AppendChild(xmlDoc.CreateCDataSection(GetStringValue(vs, vs.Length)));
                    }
                    break;
                case PMSValueRep.BulkData:
                    WriteBulkData(domElement, (IBulkData)attValue);
                    break;
                default:
                    // Any other representation falls back to the value's own ToString().
                    domElement.AppendChild(xmlDoc.CreateTextNode(attValue.ToString()));
                    break;
            } //  switch(vr)
        } // Output Attribute

        /// <summary>
        /// Write bulk data 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="bulkData"></param>
        private void WriteBulkData(XmlNode parent, IBulkData bulkData)
        {
            if (bulkData is IBulkDataRandomAccess)
            {
                IBulkDataRandomAccess randomAccess = (IBulkDataRandomAccess)bulkData;
                byte[] bulk = new byte[bulkData.Size];
                randomAccess.GetBulkSegment(0, bulkData.Size, ref bulk, 0);
                // The checked cast throws OverflowException when Size exceeds int.MaxValue, so a
                // random-access bulk value is written whole only while it fits in one int-sized
                // array.
                parent.AppendChild(xmlDoc.CreateCDataSection(GetStringValue(bulk, checked((int)bulkData.Size))));
            }
            else if (bulkData is IBulkDataStreamAccess)
            {
                byte[] bulkSegment = null;
                long segmentSize = bulkData.Size;
                long originalSize = segmentSize;
                bool foundAMatch = false;
                // Halves the buffer after each failed allocation until one succeeds. For example,
                // a Size of 1000 tries 1000, 500, 250, and so on down to 1, and throws once the
                // size reaches 0. A Size of 0 allocates an empty buffer at once and writes no
                // sections.
                while (!foundAMatch)
                {
                    try
                    {
                        bulkSegment = new byte[segmentSize];
                        foundAMatch = true;
                    }
                    catch (Exception e)
                    {
                        segmentSize = segmentSize/2;
                        if (segmentSize == 0)
                        {
                            throw new FailException("Memory allocation fails", e);
                        }
                    }
                }

                IBulkDataStreamAccess streamAccess = (IBulkDataStreamAccess)bulkData;
                long total = 0;
                while (total < originalSize)
                {
                    bool fEnd;
                    long cnt = streamAccess.ReadNext(bulkSegment.Length, bulkSegment.Length, ref bulkSegment, total, out fEnd);
                    total += cnt;
                    // Each read becomes its own CDATA section, so a reader must join the sibling
                    // CDATA sections in order to get the full hex stream.
                    parent.AppendChild(xmlDoc.CreateCDataSection(GetStringValue(bulkSegment, bulkSegment.Length)));
                }
            }
            else if (bulkData is IBulkDataAccess)
            {
                IBulkDataAccess bulkAccess = (IBulkDataAccess)bulkData;
                byte[] bulk = new byte[bulkAccess.Size];
                bulkAccess.GetBulk(bulkAccess.Size, ref bulk);
                parent.AppendChild(xmlDoc.CreateCDataSection(GetStringValue(bulk, checked((int)bulkData.Size))));
            }
            else
            {
                throw new FailException("No IBulkData interface available");
            }
        }

        /// <summary>
        /// Get string value of byte array tha represent bulk
        /// </summary>
        /// <param name="byteArray">byte array</param>
        /// <param name="size">number of bytes</param>
        /// <returns>string representation</returns>
        private static string GetStringValue(byte[] byteArray, int size)
        {
            StringBuilder retVal = new StringBuilder(String.Empty);

            for (int i = 0; i < size; i++)
            {
                // "X2" gives two uppercase hex digits per byte, so the result is 2 * size
                // characters long. Only the first size bytes of the array are read.
                retVal.Append(byteArray[i].ToString("X2"));
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Get string value of an array attribute value
        /// </summary>
        /// <param name="pmsVR">PMS Representation from PMSRepresentation....</param>
        /// <param name="attValue">Attribute value</param>
        /// <returns>String representation of a value</returns>
        private static string GetStringValue(int pmsVR, IDataAttributeValue attValue)
        {
            // Elements are joined by single spaces with no trailing space. For example, an
            // Int32Array {1, 2, 3} gives "1 2 3", and an empty array gives "".
            StringBuilder retVal = new StringBuilder(String.Empty);

            for (int i = 0; i < attValue.NrOfElements; i++)
            {
                string newString = String.Empty;
                switch (pmsVR)
                {
                    case PMSValueRep.Int16Array:
                        newString = ((IInt16Array)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.UInt16Array:
                        newString = ((IUInt16Array)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.Int32Array:
                        newString = ((IInt32Array)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.UInt32Array:
                        newString = ((IUInt32Array)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.Int64Array:
                        newString = ((IInt64Array)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.SingleArray:
                        newString = ((ISingleArray)attValue).get_Element(i).ToString();
                        break;
                    case PMSValueRep.DoubleArray:
                        newString = ((IDoubleArray)attValue)[i].ToString();
                        break;
                    case PMSValueRep.StringArray:
                        newString = ((IStringArray)attValue).get_Element(i);
                        break;
                    case PMSValueRep.DataROIDArray:
                        newString = ((IDataROIDArray)attValue).get_Element(i).ToString();
                        break;
                }

                if (i != attValue.NrOfElements - 1)
                {
                    retVal.Append(newString + " ");
                }
                else
                {
                    retVal.Append(newString);
                }
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Some post processing such as binary object element, and Xpointer assignment could be done:
        /// (1) Find any instance of IXMLContextExecutor and run IXMLContextExecutor.Execute(xmlDoc);
        /// </summary>
        private void PostProcessing()
        {
            if (rootDataObject == null)
            {
                return;
            }

            IContextAccess contextAccess = rootDataObject as IContextAccess;
            if (contextAccess == null)
            {
                return;
            }

            // Try the most likely context object first
            if (contextAccess.get_ContextObject(3u) is IXMLContextExecutor)
            {
                ((IXMLContextExecutor)contextAccess.get_ContextObject(3u)).Execute(xmlDoc);
                return;
            }

            // If not found there, then iterate through
            for (uint i = 0; i < (uint)contextAccess.Count; i++)
            {
                if (contextAccess.get_ContextObject(i) is IXMLContextExecutor)
                {
                    ((IXMLContextExecutor)contextAccess.get_ContextObject(i)).Execute(xmlDoc);
                }
            }
        }


        /// <summary>
        /// Convert MemoryStream to XML string line
        /// </summary>
        /// <returns></returns>
        private string ToXMLString()
        {
            MemoryStream memStream = new MemoryStream();
            xmlDoc.Save(memStream);
            memStream.Flush();

            UTF8Encoding encoding = new UTF8Encoding();
            // Decodes the saved bytes as UTF-8. The declaration names no encoding, and XML
            // defaults to UTF-8.
            string str = new string(encoding.GetChars(memStream.ToArray()));
            memStream.Close();
            return str;
        }

        #endregion

        #region IDataObjectOutputStream Members

        #region Simple Data Object Stream Methods

        /// <summary>
        /// Write out a DataObject in XML format to an output Stream
        /// </summary>
        /// <param name="outStream">XML file output stream</param>
        /// <param name="dataObject">A data object.</param>
        public void WriteDataObject(System.IO.Stream outStream, IDataObject dataObject)
        {
            // Every write overwrites rootDataObject, xmlDoc and the streaming flags, so an
            // instance handles one write at a time and each write replaces the previous XMLDoc.
            rootDataObject = dataObject;
            CreateXMLDocument();

            // Both flags must be reset here because they persist from an earlier call on this
            // instance. With both false only the root element, its attributes and any objects
            // nested in attributes are written.
            streamROID = streamChildren = false;
            OutputDataObject(null, dataObject);

            PostProcessing();

            // Saved only after PostProcessing, so executor changes are included.
            xmlDoc.Save(outStream);
        }

        /// <summary>
        /// Write out a Data Object in XML format to an string. The line may be quite long.
        /// </summary>
        /// <param name="dataObject">A data object.</param>
        /// <returns>XML string, to be put onto the same line</returns>
        public string WriteDataObject(IDataObject dataObject)
        {
            rootDataObject = dataObject;
            CreateXMLDocument();

            streamROID = streamChildren = false;
            OutputDataObject(null, dataObject);

            PostProcessing();
            return ToXMLString();
        }

        /// <summary>
        /// Write out a Data Object in XML format to an output Stream, including children
        /// recursively.
        /// </summary>
        /// <param name="outStream">XML file output stream</param>
        /// <param name="dataObject">A data object.</param>
        public void WriteHierarchicalDataObject(System.IO.Stream outStream, IHierarchicalDataObject dataObject)
        {
            rootDataObject = dataObject;
            CreateXMLDocument();

            streamROID = false;
            // Children are streamed but ROIDs are not.
            streamChildren = true;
            OutputDataObject(null, dataObject);
            PostProcessing();

            xmlDoc.Save(outStream);
        }

        /// <summary>
        /// Write out a Data Object in XML format to an XML string, including children
        /// recursively. Line may be quite long.
        /// </summary>
        /// <param name="dataObject">A data object.</param>
        /// <returns>XML string, to be put onto the same line</returns>
        public string WriteHierarchicalDataObject(IHierarchicalDataObject dataObject)
        {
            rootDataObject = dataObject;
            CreateXMLDocument();

            streamROID = false;
            streamChildren = true;
            OutputDataObject(null, dataObject);

            PostProcessing();
            return ToXMLString();
        }

        /// <summary>
        /// Write out a Data Object in XML format to an output XML stream, including ROID and children
        /// recursively.
        /// </summary>
        /// <param name="outStream">XML file output stream</param>
        /// <param name="dataObject">A data object.</param>
        public void WritePersistentDataObject(System.IO.Stream outStream, IPersistentDataObject dataObject)
        {
            rootDataObject = dataObject;
            CreateXMLDocument();

            // Both ROIDs and children are streamed.
            streamROID = streamChildren = true;
            OutputDataObject(null, dataObject);

            PostProcessing();
            xmlDoc.Save(outStream);
        }

        /// <summary>
        /// Write out a Data Object in XML format to an XML string, including ROID and children
        /// recursively.
        /// </summary>
        /// <param name="dataObject">A data object.</param>
        /// <returns>XML string, to be put onto the same line. May be quite long.</returns>
        public string WritePersistentDataObject(IPersistentDataObject dataObject)
        {
            rootDataObject = dataObject;
            CreateXMLDocument();

            streamROID = streamChildren = true;
            OutputDataObject(null, dataObject);

            PostProcessing();
            return ToXMLString();
        }
        #endregion // of IDataObjectOutputXML

        #endregion

    } // DataObjectToConciseXMLStreamer
}
