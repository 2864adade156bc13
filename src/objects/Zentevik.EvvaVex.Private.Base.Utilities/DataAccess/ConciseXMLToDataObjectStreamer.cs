/*
 * Builds a tree of data objects from an XML document in which each element's TagType attribute
 * decides what it becomes: a data object, an attribute value set on the current object, or an
 * Array or CHILDREN container. ReadDataObject loads the input into an XmlDocument under the
 * invariant culture. ParseXML then walks the elements depth-first, pushing container state on a
 * stack and popping it when a later element at the same or a shallower depth arrives, so
 * ReadIDataAttribute can attach the finished container to its owner. The current node, tag type,
 * attribute values, data object and array are fields shared by all these methods, so one instance
 * handles one read at a time. A dictionary, when set, resolves attribute tags by name and checks
 * the declared value representations.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Globalization;
using System.Threading;
using System.Xml;
using System.Xml.Schema;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Types;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Reads data objects from their concise XML representation.
	/// </summary>
	public sealed class ConciseXMLToDataObjectStreamer : IDataObjectFactory, Zentevik.EvvaVex.Private.Interfaces.Utilities.IBrokerContext
	{
		/// <summary>
		/// Fills the name-to-value lookup tables used while parsing and makes this instance its own
		/// factory.
		/// </summary>
		public ConciseXMLToDataObjectStreamer()
		{
			if (DEBUG)
			{
				Log.LogInfo(LogEvent.unknown,"XMLToDataObjectConverter()");
			}
			// Maps each DataObjectAttributeType name to its value, so an XML attribute such as
			// Group finds its slot in curAttributeValues.
			Array dataObjectAttributeTypes = Enum.GetValues(typeof(DataObjectAttributeType));
			for (int i=0; i < dataObjectAttributeTypes.Length; i++)
			{
				DataObjectAttributeType attributeType = (DataObjectAttributeType)dataObjectAttributeTypes.GetValue(i);
				attributeTypeTable.Add(attributeType.ToString(), attributeType);
			}
			// Maps each TagType name to its value; a TagType attribute with any other text gets
			// null from this table, and the enum cast in FillAttributeValues then throws.
			Array tagTypes = Enum.GetValues(typeof(TagType));
			for (int i=0; i < tagTypes.Length; i++)
			{
				TagType tagType = (TagType)tagTypes.GetValue(i);
				tagTypeTable.Add(tagType.ToString(), tagType);
			}
			PMSVRTypeTable.Add("None", PMSValueRep.None);
			PMSVRTypeTable.Add("ByteArray", PMSValueRep.ByteArray);
			PMSVRTypeTable.Add("Int16", PMSValueRep.Int16);
			PMSVRTypeTable.Add("Int16Array", PMSValueRep.Int16Array);
			PMSVRTypeTable.Add("UInt16", PMSValueRep.UInt16);
			PMSVRTypeTable.Add("UInt16Array", PMSValueRep.UInt16Array);
			PMSVRTypeTable.Add("Int32", PMSValueRep.Int32);
			PMSVRTypeTable.Add("Int32Array", PMSValueRep.Int32Array);
			PMSVRTypeTable.Add("UInt32", PMSValueRep.UInt32);
			PMSVRTypeTable.Add("UInt32Array", PMSValueRep.UInt32Array);
			PMSVRTypeTable.Add("Int64", PMSValueRep.Int64);
			PMSVRTypeTable.Add("Int64Array", PMSValueRep.Int64Array);
			PMSVRTypeTable.Add("Single", PMSValueRep.Single);
			PMSVRTypeTable.Add("SingleArray", PMSValueRep.SingleArray);
			PMSVRTypeTable.Add("Double", PMSValueRep.Double);
			PMSVRTypeTable.Add("DoubleArray", PMSValueRep.DoubleArray);
			PMSVRTypeTable.Add("String", PMSValueRep.String);
			PMSVRTypeTable.Add("StringArray", PMSValueRep.StringArray);
			PMSVRTypeTable.Add("DataROID", PMSValueRep.DataROID);
			PMSVRTypeTable.Add("DataROIDArray", PMSValueRep.DataROIDArray);
			PMSVRTypeTable.Add("DataObject", PMSValueRep.DataObject);
			PMSVRTypeTable.Add("DataObjectArray", PMSValueRep.DataObjectArray);
			PMSVRTypeTable.Add("BulkData", PMSValueRep.BulkData);
			PMSVRTypeTable.Add("ByteArrayForBinary", PMSValueRep.ByteArrayForBinary);
			PMSVRTypeTable.Add("UnknownObject", PMSValueRep.UnknownObject);
			// These codes are not single representations; they only appear as expected values from
			// a definition, where CheckPMSVR accepts a set of them, e.g. 1001 accepts UInt16 or
			// Int16.
			PMSVRTypeTable.Add("Int16OrByteArray", 1000); // 1000, 1001, 1002, 1003 are user defined codes.
			PMSVRTypeTable.Add("UInt16OrInt16", 1001);
			PMSVRTypeTable.Add("UInt16OrInt16Array", 1002);
			PMSVRTypeTable.Add("Wildcard", 1003);
			// The IPMS-prefixed names map to the same values as the plain names, so either
			// spelling in a PMSVR attribute reads the same.
			PMSVRTypeTable.Add("IPMSByteArray", PMSValueRep.ByteArray);
			PMSVRTypeTable.Add("IPMSShort", PMSValueRep.Int16);
			PMSVRTypeTable.Add("IPMSShortArray", PMSValueRep.Int16Array);
			PMSVRTypeTable.Add("IPMSUnsignedShort", PMSValueRep.UInt16);
			PMSVRTypeTable.Add("IPMSUnsignedShortArray", PMSValueRep.UInt16Array);
			PMSVRTypeTable.Add("IPMSLong", PMSValueRep.Int32);
			PMSVRTypeTable.Add("IPMSLongArray", PMSValueRep.Int32Array);
			PMSVRTypeTable.Add("IPMSUnsignedLong", PMSValueRep.UInt32);
			PMSVRTypeTable.Add("IPMSUnsignedLongArray", PMSValueRep.UInt32Array);
			PMSVRTypeTable.Add("IPMSHyper", PMSValueRep.Int64);
			PMSVRTypeTable.Add("IPMSHyperArray", PMSValueRep.Int64Array);
			PMSVRTypeTable.Add("IPMSFloat", PMSValueRep.Single);
			PMSVRTypeTable.Add("IPMSFloatArray", PMSValueRep.SingleArray);
			PMSVRTypeTable.Add("IPMSDouble", PMSValueRep.Double);
			PMSVRTypeTable.Add("IPMSDoubleArray", PMSValueRep.DoubleArray);
			PMSVRTypeTable.Add("IPMSString", PMSValueRep.String);
			PMSVRTypeTable.Add("IPMSStringArray", PMSValueRep.StringArray);
			PMSVRTypeTable.Add("IPMSDataROID", PMSValueRep.DataROID);
			PMSVRTypeTable.Add("IPMSDataROIDArray", PMSValueRep.DataROIDArray);
			PMSVRTypeTable.Add("IPMSDataObject", PMSValueRep.DataObject);
			PMSVRTypeTable.Add("IPMSDataObjectArray", PMSValueRep.DataObjectArray);
			PMSVRTypeTable.Add("IPMSBulkData", PMSValueRep.BulkData);
			PMSVRTypeTable.Add("IPMSByteArrayForBinary", PMSValueRep.ByteArrayForBinary);
			// Two-letter DICOM value representation codes mapped to DICOMValueRep values; the
			// combination codes below are checked by CheckDICOMVR.
			DICOMVRTypeTable.Add("None", DICOMValueRep.None);
			DICOMVRTypeTable.Add("AE", DICOMValueRep.AE);
			DICOMVRTypeTable.Add("AS", DICOMValueRep.AS);
			DICOMVRTypeTable.Add("AT", DICOMValueRep.AT);
			DICOMVRTypeTable.Add("CS", DICOMValueRep.CS);
			DICOMVRTypeTable.Add("DA", DICOMValueRep.DA);
			DICOMVRTypeTable.Add("DS", DICOMValueRep.DS);
			DICOMVRTypeTable.Add("DT", DICOMValueRep.DT);
			DICOMVRTypeTable.Add("FL", DICOMValueRep.FL);
			DICOMVRTypeTable.Add("FD", DICOMValueRep.FD);
			DICOMVRTypeTable.Add("IS", DICOMValueRep.IS);
			DICOMVRTypeTable.Add("LO", DICOMValueRep.LO);
			DICOMVRTypeTable.Add("LT", DICOMValueRep.LT);
			DICOMVRTypeTable.Add("OB", DICOMValueRep.OB);
			DICOMVRTypeTable.Add("OW", DICOMValueRep.OW);
			DICOMVRTypeTable.Add("PN", DICOMValueRep.PN);
			DICOMVRTypeTable.Add("SH", DICOMValueRep.SH);
			DICOMVRTypeTable.Add("SL", DICOMValueRep.SL);
			DICOMVRTypeTable.Add("SQ", DICOMValueRep.SQ);
			DICOMVRTypeTable.Add("SS", DICOMValueRep.SS);
			DICOMVRTypeTable.Add("ST", DICOMValueRep.ST);
			DICOMVRTypeTable.Add("TM", DICOMValueRep.TM);
			DICOMVRTypeTable.Add("UI", DICOMValueRep.UI);
			DICOMVRTypeTable.Add("UL", DICOMValueRep.UL);
			DICOMVRTypeTable.Add("UN", DICOMValueRep.UN);
			DICOMVRTypeTable.Add("US", DICOMValueRep.US);
			DICOMVRTypeTable.Add("UT", DICOMValueRep.UT);
			DICOMVRTypeTable.Add("OF", DICOMValueRep.OF);
			DICOMVRTypeTable.Add("OW_OB", 1000); // 1000, 1001, 1002, 1003 are user defined codes.
			DICOMVRTypeTable.Add("US_SS", 1001);
			DICOMVRTypeTable.Add("US_SS_OW", 1002);
			DICOMVRTypeTable.Add("Wildcard", 1003);
			xmlDataObjectStack = new System.Collections.Stack();
			// With itself as factory, CreateDataObject goes through this class's own
			// CreateDataObject(string) until a caller sets another factory.
			factory = this;
		}//XMLToDataObjectConverter()	Constructor

		///////////////////////// set accessor methods /////////////////////////

		public IDataDictionary Dictionary
		{
			// The name list and name-to-definition table are built lazily from the dictionary, so
			// they are dropped here and rebuilt from the new one on next use.
			set
			{
				dictionary = value;
				nestedDataObjects = null;
				nameToAttrDef = null;
			}
			get
			{
				// Only this getter falls back to PIIMDictionary; the reading code uses the field,
				// so a null field there skips dictionary checks.
				if (dictionary == null)
				{
					return DAIDictionaryUtil.PIIMDictionary;
				}
				return dictionary;
			}
		} //Dictionary

		public IDataObjectFactory DataObjectfactory
		{
			get{ return factory;}
			// Setting null restores this instance, so factory is never null.
			set 
			{
				factory = value;
				if (factory == null)
					factory = this;
			}
		}//set_Factory

		/// <summary>
		/// Given both to the reader settings and to the validating reader; when null, the reader is
		/// created with default settings.
		/// </summary>
		public XmlResolver XmlResolver
		{
			get;
			set;
		}

		/////////////////////////// utility methods ///////////////////////////

		public IDataObject CreateDataObject(string dataObjectType)
		{
			// Uses the dictionary field, which may be null, and the current broker's context name.
			return DataItemsFactoryUtil.CreateDataObject(dataObjectType, dictionary, broker.ContextName);
		}
		/// <summary>
		/// Gives each load a fresh document and clears the per-read cursor fields before parsing
		/// starts.
		/// </summary>
		private void Initialize()
		{
			xmlDoc = new XmlDocument();
			rootDataObject = null;
			curAttributeValues = null;
			curDataObject = null;
			curDataObjectArray = null;
		}
		/// <summary>
		/// Validation problems are only logged, so an invalid document still loads.
		/// </summary>
		private void ValidationErrorHandler(Object sender, System.Xml.Schema.ValidationEventArgs e)
		{
			Log.LogInfo(LogEvent.unknown,e.Message);
		}
		/// <summary>
		/// rootDataObject is kept so the caller of the cleanup can still return it.
		/// </summary>
		private void CleanUp()
		{
			xmlDoc = null;
			xmlDataObjectStack.Clear();
			curAttributeValues = null;
			curDataObject = null;
			curDataObjectArray = null;
		}

		public IDataObject ReadDataObject(System.IO.Stream stream)
		{
			return ReadDataObject(stream, null);
		}
		public IDataObject ReadDataObject(System.IO.Stream stream, string baseUri)
		{
			// The caller's culture is saved so it can be put back on every path that leaves the
			// read.
			Thread currentThread = Thread.CurrentThread;
			CultureInfo sysSetCulture = currentThread.CurrentCulture;

			// Make the culture invariant while reading
			currentThread.CurrentCulture = CultureInfo.InvariantCulture;

			XmlReader xmlr = null;
			XmlReaderSettings settings = null;
			// Without a resolver the settings stay null and XmlReader.Create uses its defaults.
			if (XmlResolver != null)
			{
				settings = new System.Xml.XmlReaderSettings();
				settings.XmlResolver = XmlResolver;
			}
			if (baseUri != null)
			{
				// Appends a trailing backslash to the base URI, e.g. C:\data becomes C:\data\.
				if (baseUri.Substring(baseUri.Length - 1, 1) != "\\")
				{
					baseUri = baseUri + "\\";
				}
				xmlr = XmlReader.Create(stream, settings, baseUri);
			}
			else
			{
				xmlr = XmlReader.Create(stream, settings);
			}
			// A load failure returns null with the culture restored; on success the private
			// ReadDataObject restores the culture in its own finally.
			try
			{
				LoadXMLDocument(xmlr);
			}
			catch (Exception)
			{
				// Restore culture
				currentThread.CurrentCulture = sysSetCulture;

				// Must return null and not let the exception propagate.
				return null;
			}
			finally
			{
				// The reader is closed whether the load succeeded or not.
				xmlr.Close();   // Close/dispose reader
			}
			
			return ReadDataObject(sysSetCulture);
		}

		public IDataObject ReadDataObject(string str)
		{
			return ReadDataObject(str, null);
		}

		/// <summary>
		/// Wraps the reader so validation errors reach ValidationErrorHandler; Initialize must run
		/// before Load so xmlDoc exists.
		/// </summary>
		private void LoadXMLDocument(XmlReader xmlReader)
		{
			XmlValidatingReader validatingReader = new XmlValidatingReader(xmlReader);
			validatingReader.ValidationEventHandler += new ValidationEventHandler(ValidationErrorHandler);
			validatingReader.XmlResolver = XmlResolver;
			Initialize();
			try
			{
				xmlDoc.Load(validatingReader);
			}
			finally
			{
				validatingReader.Close();
			}
		}

		/// <summary>
		/// Walks the loaded document from its root element at depth 0 and returns the data object
		/// created there, or null when the root element is not a data object.
		/// </summary>
		private IDataObject ReadDataObject(CultureInfo sysSetCulture)
		{
			try
			{
				ParseXML(xmlDoc.DocumentElement, 0);
				// Containers that are the last children of their parent never see a later element
				// to close them, so each one left on the stack is popped and attached here.
				while (xmlDataObjectStack.Count != 0)
				{
					PopState();
					tagContent = "";
					ReadIDataAttribute();
				}//while 
			}//try
			catch (Exception e)
			{
				// Any parse error is rethrown as a FailException; the finally still clears state
				// and restores the culture.
				ThrowWarn(e.Message,null, e);
			}
			finally
			{
				CleanUp();
				// Restore culture
				Thread.CurrentThread.CurrentCulture = sysSetCulture;
			}
			return rootDataObject;
		}//readDataObject

		/// <summary>
		/// Converts an XML document to an PersistentDataObject. Useful when streaming from
		/// disk.
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		public IHierarchicalDataObject ReadPersistentDataObject(FileStream stream) 
		{  
			// A null result from a failed load fails the type check and ends in a FailException;
			// the as cast yields null when the object is persistent but not hierarchical.
			IDataObject dataObject = ReadDataObject(stream);       
			if (dataObject is IPersistentDataObject)
			{
				return dataObject as IHierarchicalDataObject;
			}
			else
			{
				throw Warn("Data object is not a PersistentDataObject", dataObject);
			}        
		}//readPersistentDataObject

		public IHierarchicalDataObject ReadHierarchicalDataObject(FileStream stream) 
		{  
			return ReadHierarchicalDataObject(stream, null);       
		}//ReadHierarchicalDataObject

		public IHierarchicalDataObject ReadHierarchicalDataObject(FileStream stream, string baseUri) 
		{  
			// Same check as the persistent readers, but requires IHierarchicalDataObject.
			IDataObject dataObject = ReadDataObject(stream, baseUri);       
			if (dataObject is IHierarchicalDataObject)
			{
				return dataObject as IHierarchicalDataObject;
			}
			else
			{
				throw Warn("Data object is not a HierarchicalDataObject", dataObject);
			}        

		} //ReadHierarchicalDataObject

		public IHierarchicalDataObject ReadPersistentDataObject(FileStream stream, string baseUri) 
		{  
			// Same as the single-argument overload, with a base URI passed to the reader.
			IDataObject dataObject = ReadDataObject(stream, baseUri);       
			if (dataObject is IPersistentDataObject)
			{
				return dataObject as IHierarchicalDataObject;
			}
			else
			{
				throw Warn("Data object is not a PersistentDataObject", dataObject);
			}        
		}//readPersistentDataObject

		public IHierarchicalDataObject ReadHierarchicalDataObject(string str) 
		{  
			return ReadHierarchicalDataObject(str, null);       
		}//ReadHierarchicalDataObject

		public IHierarchicalDataObject ReadHierarchicalDataObject(string str, string baseUri) 
		{  
			// Same type check applied to a document given as a string.
			IDataObject dataObject = ReadDataObject(str, baseUri);       
			if (dataObject is IHierarchicalDataObject)
			{
				return dataObject as IHierarchicalDataObject;
			}
			else
			{
				throw Warn("Data object is not a HierarchicalDataObject", dataObject);
			}        
		}//readPersistentDataObject

		public IHierarchicalDataObject ReadPersistentDataObject(string str) 
		{  
			return ReadPersistentDataObject(str, null);       
		}//readPersistentDataObject

		public IHierarchicalDataObject ReadPersistentDataObject(string str, string baseUri) 
		{  
			// Same persistent check applied to a document given as a string.
			IDataObject dataObject = ReadDataObject(str, baseUri);       
			if (dataObject is IPersistentDataObject)
			{
				return dataObject as IHierarchicalDataObject;
			}
			else
			{
				throw Warn("Data object is not a PersistentDataObject", dataObject);
			}        
		}//readPersistentDataObject

		public IDataObject ReadDataObject(string str, string baseUri)
		{
			// Encodes the string as UTF-8 bytes and reads them through a memory stream, which is
			// closed after the read.
			UTF8Encoding encoding=new UTF8Encoding();
			byte[] bytes=encoding.GetBytes(str);
			MemoryStream sourceStream = new MemoryStream(bytes);
			IDataObject doj = ReadDataObject(sourceStream);
			sourceStream.Close();
			return doj;
		}//ReadDataObject

		//////////////////////////// utility methods ///////////////////////////
		private static string ParsePIValue(string tag, string target)
		{
			string value = string.Empty;

			int valueStart = target.IndexOf(tag);
			if (valueStart < 0) {return value;}
			valueStart = target.IndexOf("\"",valueStart+1);
			if (valueStart < 0) {return value;}
			int valueEnd = target.IndexOf("\"",valueStart+1);
			if (valueEnd < 0) {return value;}
			value = target.Substring(valueStart+1, valueEnd-valueStart-1);
			return value;
		}

		/// <summary>
		/// Parses an XML element and its children into data objects.
		/// </summary>
		/// <param name="node"></param>
		/// <param name="depth"></param>
		private void ParseXML(XmlNode node,int depth)
		{
			// Text, comments and other non-element nodes are skipped; an Attribute element reads
			// its own text directly.
			if (node.NodeType != XmlNodeType.Element) return;

			//Parse the xmlnode based on TagType
			curNode = node;

			// Each stacked container whose depth is at least this element's depth is complete,
			// because the walk has moved to a sibling or beyond. For example, an Array at depth 1
			// with items at depth 2 is popped when the next depth-1 element arrives, and
			// ReadIDataAttribute stores its collected objects on the owner.
			if (xmlDataObjectStack.Count != 0) 
			{
				XMLDataObjectState peeked = (XMLDataObjectState) xmlDataObjectStack.Peek();
				while (peeked.depth >= depth) 
				{
					tagContent = "";
					PopState ();
					ReadIDataAttribute ();
					if (xmlDataObjectStack.Count != 0) 
					{
						peeked = (XMLDataObjectState) xmlDataObjectStack.Peek ();
						// After a pop, the enclosing container's array and parent are restored so
						// the following elements attach to it.
						curDataObjectArray = peeked.dataObjectArray;
						curParentOfCHILDREN = peeked.parentOfCHILDREN;
					}
					else
					{
						// Zero out depth for state of an empty stack
						peeked.depth = 0;
					}
				} //while (peeked.depth)
			} //if (xmlDataObjectStack.Count != 0) 
			// Elements are expected to carry a TagType attribute; without one, curTagType keeps
			// the value from the element before.
			FillAttributeValues();
			switch(curTagType)
			{
				case TagType.DataObject:
				case TagType.PersistentDataObject:
				case TagType.HierarchicalDataObject:
					// The element at depth 0 becomes the object returned by the read.
					curDataObject = CreateDataObject();
					if (depth == 0) 
					{
						rootDataObject = curDataObject;
						//fill context with the namespaces
						IContextAccess ctxAccess = rootDataObject as IContextAccess;
						// Each attribute on the root element except TagType is registered on the
						// root's context under key 3: xmlns declarations by name and value, others
						// by local name, namespace URI and value.
						if (ctxAccess != null)
						{	
							for (int i = 0; i < xmlDoc.DocumentElement.Attributes.Count; i++)
							{
								XmlAttribute attr = xmlDoc.DocumentElement.Attributes[i];
								if (attr.Name == "TagType")//added this since tagtype is a builtin attribute for ots.
								{
									continue;
								}
								else if (attr.NamespaceURI == "http://www.w3.org/2000/xmlns/")
								{
									ctxAccess.set_ContextObject(3u, new NamespaceExecutor(attr.Name,attr.Value));
								}
								else
								{
									ctxAccess.set_ContextObject(3u, new NamespaceExecutor(attr.LocalName,attr.NamespaceURI,attr.Value));
								}
							}
						}
						// Document-level processing instructions with this target supply a Name
						// and a Precision; with a non-empty name, a hex conversion executor is
						// registered at the next free context index, the current Count.
						XmlNodeList pis = xmlDoc.SelectNodes("processing-instruction()");
						for (int i=0;i<pis.Count;i++)
						{
							XmlNode pi = pis[i];
							if (pi.Name == "OpenEyeDataObjectStreamer")
							{
								String name = String.Empty;
								uint precision = 0;
								name = ParsePIValue("Name", pi.Value);
								string precisionStr = ParsePIValue("Precision", pi.Value);
								// A non-numeric precision makes ToUInt32 throw, which the read
								// turns into a FailException.
								precision = string.IsNullOrEmpty(precisionStr) ? 0 : System.Convert.ToUInt32(precisionStr);
								if (!string.IsNullOrEmpty(name) && ctxAccess != null)
								{
									// A missing or zero precision defaults to 4.
									if (precision == 0)
									{
										precision = 4;
									}
									ctxAccess.set_ContextObject((uint)ctxAccess.Count, new HexConversionExecutor(name,precision));
								}


							}
						}
					}

					if (curTagType == TagType.PersistentDataObject)
					{
						// Persistent objects take their ROID from the ROID attribute; the value is
						// passed through PatientAnonymization before it is put in the error
						// message.
						string roid = curAttributeValues[(int)DataObjectAttributeType.ROID];
						if (curDataObject is IPersistentDataObjectInit)
						{
							((IPersistentDataObjectInit)curDataObject).ROID = roid;
						}
						else
						{
							throw Warn("No interface to set ROID" + PatientAnonymization.AnonymizePatientInfoForDeployment(roid), curDataObject);
						}
					}
	
					//In the case of an array of objects
					if (curDataObjectArray != null)
					{
						curDataObjectArray.Add(curDataObject);
					}
					//This is the case of a declared datatype containing the curDataObject
					else if (curParentOfCHILDREN != null)
					{
						try
						{
							((IHierarchicalDataObjectModify)curParentOfCHILDREN).AddChild((IHierarchicalDataObject)curDataObject);
							((IHierarchicalDataObjectModify)curDataObject).Parent = curParentOfCHILDREN;
						}
						catch(Exception e)
						{
							ThrowWarn("Could not add child" + e.Message, curDataObject, e);
						}
					}
					break;
			case TagType.Attribute:
					// The value is the element's text only when its sole child is text or
					// significant whitespace, otherwise empty; tagContent is never null here, so
					// SetValue parses it.
					tagContent = string.Empty;
					if (curNode.ChildNodes.Count == 1)
					{
						if (curNode.FirstChild.NodeType == XmlNodeType.Text ||
							curNode.FirstChild.NodeType == XmlNodeType.SignificantWhitespace)
						{
							tagContent = curNode.FirstChild.Value;
						}
					}
			
					ReadIDataAttribute();

					break;
				case TagType.Array:
					// Clearing the parent sends the nested objects into the new list; the pushed
					// depth decides when the container closes.
					curParentOfCHILDREN = null;
					curDataObjectArray = new ArrayList();
					PushState(depth);

					break;
				case TagType.CHILDREN:
					// The current data object becomes the parent of the nested objects; the cast
					// throws if it is not hierarchical.
					curDataObjectArray = null;
					curParentOfCHILDREN = (IHierarchicalDataObject)curDataObject;
					PushState(depth);

					break;
				default:
					break;
			} //switch(curTagType)
			// Children of an Attribute element are not walked because their text was already read;
			// all other elements recurse one level deeper.
			if (curTagType != TagType.Attribute)
			{
				for (int i=0; i<node.ChildNodes.Count; i++) 
				{
					ParseXML(node.ChildNodes[i], depth+1);
				}
			}
		}//parseXML

	
		/// <summary>
		/// Names the broker used to create objects; it starts as the DEFAULT broker and the setter
		/// replaces it by name.
		/// </summary>
		public string BrokerContext
		{
			get
			{
				if (broker != null)
				{
					return broker.ContextName;
				}
				else
				{
					return null;
				}
			}
			set 
			{
				broker = Broker.GetBroker(value);
			}
		}

		/// <summary>
		/// Builds a fresh value array indexed by DataObjectAttributeType; XML attributes whose
		/// names are not in the table are ignored.
		/// </summary>
		public void FillAttributeValues () 
		{
			curAttributeValues = new string[attributeTypeTable.Count];
			if (curNode.Attributes.Count != 0) 
			{
				foreach(System.Xml.XmlAttribute attribute in curNode.Attributes)
				{        
					if ( attribute.Name.Equals("TagType") )
					{
						curTagType = (TagType)tagTypeTable[attribute.Value];
					}
					else
					{
						object attrType = attributeTypeTable[attribute.Name];
						if (attrType != null)
							curAttributeValues[(int)(DataObjectAttributeType)attrType] = attribute.Value;
					}
				}

				// Runs only when the element has attributes: Attribute and Array take their Name
				// from the element name, plain DataObject takes its ObjectType from it, and
				// persistent or hierarchical objects need an explicit ObjectType attribute.
				switch(curTagType)
				{
				case TagType.Attribute:
				case TagType.Array:
					curAttributeValues[(int)DataObjectAttributeType.Name] = curNode.Name;
					break;
				case TagType.DataObject:
					curAttributeValues[(int)DataObjectAttributeType.ObjectType] = curNode.Name;
					break;
				} //switch(curTagType)
			} //if (curNode.attributes.length > 0)
		}//FillAttributeValues()

		/// <summary>
		/// Stores a snapshot of the cursor fields plus the container's depth, which ParseXML
		/// compares to decide when to close it.
		/// </summary>
		private void PushState(int depth)
		{
			XMLDataObjectState pushed = new XMLDataObjectState();

			pushed.tagType = (int)curTagType;
			pushed.attributeValues = curAttributeValues;
			pushed.dataObjectArray = curDataObjectArray;
			pushed.dataObject = curDataObject;
			pushed.depth = depth;
			pushed.parentOfCHILDREN = curParentOfCHILDREN;
			xmlDataObjectStack.Push(pushed);
		}//pushState

		/// <summary>
		/// Restores the cursor fields from the snapshot; does nothing on an empty stack.
		/// </summary>
		private void PopState()
		{
			if (xmlDataObjectStack.Count == 0) return;
			XMLDataObjectState popped = (XMLDataObjectState) xmlDataObjectStack.Pop();

			curDataObject = popped.dataObject;
			curAttributeValues = popped.attributeValues;
			curDataObjectArray = popped.dataObjectArray;
			curTagType = (TagType)popped.tagType;
			curParentOfCHILDREN = popped.parentOfCHILDREN;
		}//popState

		/// <summary>
		/// Without a dictionary every type goes to the factory. With one, defined types go to the
		/// factory; otherwise a list of nested object type names, taken once from the definitions
		/// of DataObject and DataObjectArray attributes, decides the path. A type in neither is
		/// logged and, when this instance is the factory, created with no dictionary.
		/// </summary>
		private IDataObject CreateDataObject()
		{
			string objectType=curAttributeValues[(int)DataObjectAttributeType.ObjectType];
			if (dictionary == null)
			{
				return factory.CreateDataObject(objectType);
			}
			else
			{
				if (dictionary.HasObjectTypeDefinition(objectType))
				{
					return factory.CreateDataObject(objectType);
				}
				else 
				{
					if (nestedDataObjects == null)
					{
						IList attrDefs = dictionary.AllAttributeDefinitions;
						nestedDataObjects = new ArrayList(attrDefs.Count);
						foreach (IDataAttributeDefinition attrDef in attrDefs)
						{
							int vRep = attrDef.Representation;
							if (vRep==PMSValueRep.DataObject || vRep==PMSValueRep.DataObjectArray)
							{
								IList nestedObjects = attrDef.NestedObjectTypeDefinitions;
								if (nestedObjects != null) 
								{
									foreach (IDataObjectTypeDefinition nestedObject in nestedObjects)
									{
										if (nestedObject!=null)
										{
											nestedDataObjects.Add(nestedObject.Name);
										}
									}
								}
							}
						}
					}
					if (!nestedDataObjects.Contains(objectType))
					{
						Log.LogInfo(LogEvent.unknown,"Object type " + objectType +  " not found in the dictionary. It is however being read.");
						if (factory == this)
						{
							return DataItemsFactoryUtil.CreateDataObject(objectType, null, broker.ContextName);
						}
					}
					return factory.CreateDataObject(objectType);
				}
			}
		} //CreateDataObject_()

		/// <summary>
		/// Reads an XML attribute containing data attribute information and stores this
		/// information in the current data item being read from the XML file.
		/// </summary>
		private void ReadIDataAttribute()
		{
			// A CHILDREN container has already linked its children, so closing it sets nothing.
			if (curTagType == TagType.CHILDREN)
			{
				return;
			}
			string name = curAttributeValues[(int)DataObjectAttributeType.Name];
			string groupStr = curAttributeValues[(int)DataObjectAttributeType.Group];
			string elementStr = curAttributeValues[(int)DataObjectAttributeType.Element];
			// Group and element are hex text, e.g. 0010 gives 16; a missing attribute gives 0.
			uint group = System.Convert.ToUInt32(groupStr,16);
			uint element = System.Convert.ToUInt32(elementStr,16);
			int tag = -1;

			
			//First attempt to determine the tag using the "tag" definition in the DDE
			tag = (int)Tag.GetTag(group,element);
			
			IDataAttributeDefinition attrDef = null;

			//If the tag cannot be determined using the information in the DDE
			// Then determine the tag using the information model dictionary
			if (tag == -1)
			{
				// The name-to-definition table is built once per dictionary; two definitions with
				// the same name make Hashtable.Add throw.
				if (dictionary != null)
				{
					if (nameToAttrDef == null)
					{
						IList attrDefs = dictionary.AllAttributeDefinitions;
						nameToAttrDef = new Hashtable();
						lock(nameToAttrDef)
						{
							foreach( IDataAttributeDefinition iattrDef in attrDefs)
							{
								nameToAttrDef.Add (iattrDef.Name, iattrDef);
							}
						}
					}
					attrDef = (IDataAttributeDefinition) nameToAttrDef[name];
				} // if (dictionary !=null)
				// With no dictionary or an unknown name, neither path gives a tag and the
				// attribute is rejected.
				if (attrDef == null)
				{
					throw  Warn("Could not determine the tag of the attribute: " + name, curDataObject);
				}
				tag = (int)attrDef.Tag;
			}
			else
			{
				// When the tag is known, the dictionary's name for it must equal the XML name
				// exactly, including case.
				attrDef = DAIDictionaryUtil.GetAttributeDefinition((uint)tag, dictionary);
				if (attrDef != null)
				{
					string attrName = attrDef.Name;
					if (string.Compare(attrName, name) != 0)
					{
						throw Warn("Expected Attribute Name " + attrName + " instead of " + name, curDataObject);
					}
				}
			}
			// Both representations are checked against the definition when there is one.
			int pmsVR = ReadPMSVR(attrDef, dictionary, tag);
			int dicomVR = ReadDICOMVR(attrDef, dictionary, tag);

			// Each tag may be set only once on an object; a repeat is rejected.
			if (curDataObject.HasAttribute((uint)tag))
			{
				throw Warn("Attribute already specified: " + name, curDataObject);
			}

			switch (pmsVR) 
			{
				case PMSValueRep.DataObject:
					// A single object attribute takes the first object of its closed Array
					// container; an empty container makes the index throw, which ends in a
					// FailException.
					if (curDataObjectArray != null)
					{
						IDataObject [] dataObjects=new IDataObject[1];
						dataObjects[0]=(IDataObject)curDataObjectArray[0];
						((IDataObjectWriteAccess) curDataObject).SetDataObject((uint)tag, pmsVR, dicomVR, dataObjects);
						return;
					}
					break;
				case PMSValueRep.DataObjectArray:
					// Copies the collected objects into an array of the same length and stores
					// them under the tag.
					if (curDataObjectArray != null)
					{
						IDataObject [] dataObjects= new IDataObject [curDataObjectArray.Count];
						for (int i=0; i<curDataObjectArray.Count; i++)
						{
							dataObjects[i] = (IDataObject)curDataObjectArray[i];
							((IDataObjectWriteAccess) curDataObject).SetDataObject((uint)tag, pmsVR, dicomVR, dataObjects);
						}
						return;
					}
					break;
				// Scalar, array, string and bulk values are parsed from tagContent; an object
				// attribute outside an Array container sets nothing.
				default:
					SetValue((uint)tag, pmsVR, dicomVR, curDataObject);
					break;
			}
		} //readAttribute_()

		/// <summary>
		/// Looks up the PMSVR attribute text, e.g. IPMSLong gives Int32; a missing or unknown name
		/// throws, and a definition, when present, must accept the value.
		/// </summary>
		private int ReadPMSVR(IDataAttributeDefinition attrDef, IDataDictionary dictionary, int tag)
		{
			string pmsVRStr  = curAttributeValues[(int)DataObjectAttributeType.PMSVR];
			object pmsVRo = PMSVRTypeTable[pmsVRStr];
			if (pmsVRo == null)
			{
				throw new FailException("Invalid PMSVR " + pmsVRStr + " for attribute " + DAIDictionaryUtil.GetTagName((uint)tag, dictionary));
			}
			int pmsVR = (int) pmsVRo;
			if (attrDef != null)
			{
				int expectedPMSVR = attrDef.Representation;
				if (!CheckPMSVR(pmsVR, expectedPMSVR))
				{
					string expectedPMSVRStr = PMSValueRepToString(expectedPMSVR);
					throw Warn("Expected PMSVR " + expectedPMSVR + "[" + expectedPMSVRStr + "] instead of " + pmsVR + "[" + pmsVRStr + "] for attribute " + DAIDictionaryUtil.GetTagName((uint)tag, dictionary),curDataObject);
				}
			}
			return pmsVR;
		}

		public static string PMSValueRepToString(int pmsValueRep)
		{
			return "NOT IMPLEMENTED YET";
		}

		public static string DICOMValueRepToString(int dicomValueRep)
		{
			return "NOT IMPLEMENTED YET";
		}
		/// <summary>
		/// The read value passes when it equals the expected one or belongs to the expected
		/// combination, e.g. expected 1000 accepts Int16Array or ByteArray; 1003 accepts anything.
		/// </summary>
		private static bool CheckPMSVR(int pmsVR, int expectedVR)
		{
			if (pmsVR == expectedVR) return true;
			switch (expectedVR)
			{
				case 1000: // Int16OrByteArray
					return (pmsVR == PMSValueRep.Int16Array || pmsVR == PMSValueRep.ByteArray);
				case 1001: // UInt16OrInt16
					return (pmsVR == PMSValueRep.UInt16 || pmsVR == PMSValueRep.Int16);
				case 1002: // UInt16OrInt16Array
					return (pmsVR == PMSValueRep.UInt16Array || pmsVR == PMSValueRep.Int16Array);
				case 1003: // Wildcard
					return true;
				default:
					return false;
			}
		}//check_PMS_VR_

		/// <summary>
		/// The DICOMVR attribute is optional: when absent the definition's value is used, or -1
		/// without a definition; when present it must be known and accepted by the definition.
		/// </summary>
		private int ReadDICOMVR(IDataAttributeDefinition attrDef, IDataDictionary dictionary, int tag)
		{
			string dicomVRStr = curAttributeValues[(int)DataObjectAttributeType.DICOMVR];
			int dicomVR = -1;
			if (!string.IsNullOrEmpty(dicomVRStr))
			{
				object dicomVRo = DICOMVRTypeTable[dicomVRStr];
				if (dicomVRo == null)
				{
					throw Warn("Invalid DICOMVR " + dicomVRStr + " for attribute " + DAIDictionaryUtil.GetTagName((uint)tag, dictionary),curDataObject);
				}
				dicomVR = (int) dicomVRo;
				if (attrDef != null)
				{
					int expectedDICOMVR = attrDef.DICOMRepresentation;
					if (!CheckDICOMVR(dicomVR, expectedDICOMVR))
					{
						string expectedDICOMVRStr = DICOMValueRepToString(expectedDICOMVR);
						throw Warn("Expected DICOMVR " + expectedDICOMVR + "[" + expectedDICOMVRStr + "] instead of " + dicomVR + "[" + dicomVRStr + "] for attribute " + DAIDictionaryUtil.GetTagName((uint)tag, dictionary),curDataObject);
					}
				}
			}
			else
			{
				if (attrDef != null)
				{
					dicomVR = attrDef.DICOMRepresentation;
				}
			}
			return dicomVR;
		}
		/// <summary>
		/// Same rule as CheckPMSVR; 1002 accepts US, SS or OW.
		/// </summary>
		private static bool CheckDICOMVR(int dicomVR, int expectedVR)
		{
			if (dicomVR == expectedVR) return true;
			switch (expectedVR)
			{
				case 1000: // OW_OB
					return (dicomVR == DICOMValueRep.OW || dicomVR == DICOMValueRep.OB);
				case 1001: // US_SS
					return (dicomVR == DICOMValueRep.US || dicomVR == DICOMValueRep.SS);
				case 1002: // US_SS_OW
					return (dicomVR == DICOMValueRep.US || dicomVR == DICOMValueRep.SS ||
						dicomVR == DICOMValueRep.OW);
				case 1003: // Wildcard
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Converts tagContent into the typed value for the tag and stores it on dataObject.
		/// </summary>
		private void SetValue(uint tag, int pmsVR, int dicomVR, IDataObject dataObject)
		{

			int vr = pmsVR;

			// A null tagContent stores the attribute with no value; a failure there is only
			// logged, since Warn's result is not thrown.
			if (tagContent == null)
			{
				if (DEBUG)
				{
					Log.LogInfo(LogEvent.unknown, "setAttributeNoValueValue(" + DAIDictionaryUtil.GetTagName(tag, dictionary));
				}
				try
				{
					((IDataObjectAttributeModify)curDataObject).SetAttributeNoValue(tag,vr,dicomVR);
				}
				catch (FailException e)
				{
					Warn("Error in setting NoValue: " +DAIDictionaryUtil.GetTagName(tag, dictionary)  + e.Message, dataObject);
				}
				return;
			}

			// Tokens are separated by space, tab or newline, e.g. 1 2<tab>3 for Int16Array gives
			// 1, 2, 3; scalar types use the same parse and keep their own VR code.
			StringParser strParser = new StringParser(tagContent);
			strParser.Separators = separators;
			try
			{
				switch (pmsVR)
				{
					case PMSValueRep.ByteArray:
						byte [] byteArray = strParser.GetByteArray();
						((IDataObjectWriteAccess)dataObject).SetByte(tag,vr, dicomVR, byteArray);
						break;
					case PMSValueRep.Int16:
					case PMSValueRep.Int16Array:
						short [] shortArray = strParser.GetInt16Array();
						((IDataObjectWriteAccess)dataObject).SetInt16(tag,vr,dicomVR,shortArray);
						break;
					case PMSValueRep.UInt16:
					case PMSValueRep.UInt16Array:
						ushort [] ushortArray = strParser.GetUInt16Array();
						((IDataObjectWriteAccess)dataObject).SetUInt16(tag,vr,dicomVR,ushortArray);
						break;
					case PMSValueRep.Int32:
					case PMSValueRep.Int32Array:
						int [] integerArray = strParser.GetInt32Array();
						((IDataObjectWriteAccess)dataObject).SetInt32(tag,vr,dicomVR,integerArray);
						break;
					case PMSValueRep.UInt32:
					case PMSValueRep.UInt32Array:
						uint [] uintArray = strParser.GetUInt32Array();
						((IDataObjectWriteAccess)dataObject).SetUInt32(tag,vr,dicomVR,uintArray);
						break;
					case PMSValueRep.Int64:
					case PMSValueRep.Int64Array:
						long [] longArray = strParser.GetInt64Array();
						((IDataObjectWriteAccess)dataObject).SetInt64(tag,vr,dicomVR,longArray);
						break;
					case PMSValueRep.Single:
					case PMSValueRep.SingleArray:
						float [] floatArray = strParser.GetSingleArray();
						((IDataObjectWriteAccess)dataObject).SetSingle(tag,vr,dicomVR,floatArray);
						break;
					case PMSValueRep.Double:
					case PMSValueRep.DoubleArray:
						double [] doubleArray = strParser.GetDoubleArray();
						((IDataObjectWriteAccess)dataObject).SetDouble(tag,vr,dicomVR,doubleArray);
						break;
					// A String keeps the whole content, spaces included, as one token, while
					// StringArray splits it.
					case PMSValueRep.String:
						string[] tokens = null; //some string tokens might be empty string "" and not null
						tokens= new System.String[] {tagContent};
						((IDataObjectWriteAccess)dataObject).SetString(tag, vr, dicomVR, tokens);
						break;
					case PMSValueRep.StringArray:
						tokens = strParser.GetStringArray();
						((IDataObjectWriteAccess)dataObject).SetString(tag,vr,dicomVR,tokens);
						break;
					case PMSValueRep.DataROID:
						tokens = new System.String[] {tagContent};
						((IDataObjectWriteAccess)dataObject).SetDataROID(tag,vr,dicomVR,tokens);
						break;
					case PMSValueRep.DataROIDArray:
						tokens = strParser.GetStringArray();
						((IDataObjectWriteAccess)dataObject).SetDataROID(tag,vr,dicomVR,tokens);
						break;
					// The parsed bytes initialize a bulk data instance from the broker and are
					// stored on the attribute as a byte value.
					case PMSValueRep.BulkData:
					{
						byteArray = strParser.GetByteArray();
						IBulkData b =(IBulkData) broker.CreateInstance("IBulkData");
						((IBulkDataMemory)b).Init(byteArray);
						// Also add the bytes to the attribute itself
						((IDataObjectWriteAccess)dataObject).SetByte(tag, vr, dicomVR, byteArray);
						break;
					}
					case PMSValueRep.ByteArrayForBinary:
					{
						byteArray = strParser.GetByteArray();
						((IDataObjectWriteAccess)dataObject).SetByte(tag,vr, dicomVR, byteArray);
						break;
					}
					default:
						// Thrown inside the try, so an unknown representation ends up as an
						// attribute with no value.
						throw Warn("Unknown PMSVR: " + pmsVR, dataObject);
				} 
			}
			catch(Exception)
			{
				// Any parse or set failure leaves the attribute present with no value instead of
				// ending the read; a failure of this fallback is only logged.
				try
				{
					((IDataObjectAttributeModify)dataObject).SetAttributeNoValue(tag,vr,dicomVR);
				}
				catch (FailException e)
				{
					Warn("Error in setting NoValue: " +DAIDictionaryUtil.GetTagName(tag, dictionary)  + e.Message, dataObject);
				}
			}
		} //setValue_()

		/// <summary>
		/// Makes a warning and returns a FailException
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="dataObject"></param>
		/// <returns></returns>
		private static FailException Warn(string msg, IDataObject dataObject)
		{
			// Returns the exception without throwing; callers either throw it or drop it, and
			// dropping it leaves only the log entry.
			return Warn(msg, dataObject, null);
		}

		private static FailException Warn(string msg, IDataObject dataObject, Exception e)
		{
			// The returned exception carries msg and, when given, the inner exception.
			StringBuilder buf = new StringBuilder(msg);
			if (dataObject != null)
			{
				buf.Append(SystemConstants.eol);
				buf.Append(DAIStreamUtil.StreamDataObject(dataObject));
			}

			Log.LogWarning(LogEvent.unknown, "XMLToDataObjectConverter()");
			if (e != null)
			{
				return new FailException(msg,e);
			}
			else
			{
				return new FailException(msg);
			}

		} //warn()


		/// <summary>
		/// Makes a warning and throws a FailException
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="dataObject"></param>
		/// <param name="e"></param>
		private static
			void ThrowWarn(string msg, IDataObject dataObject, Exception e)
		{
			// Lets a call site throw from a statement where a throw expression is not used.
			throw Warn(msg, dataObject, e);
		}
		/// <summary>
		/// The order sets each value's index in curAttributeValues, and the names must match the
		/// XML attribute names because the table is keyed by ToString.
		/// </summary>
		private enum DataObjectAttributeType
		{
			Name, 
			Group, 
			Element, 
			PMSVR, 
			DICOMVR, 
			ObjectType, 
			ROID
		};
		/// <summary>
		/// The names must match the TagType attribute text exactly, because lookup goes through
		/// ToString.
		/// </summary>
		public enum TagType
		{
			DataObject,
			Attribute,
			Array,
			PersistentDataObject,
			HierarchicalDataObject,
			CHILDREN
		};
		/// <summary>
		/// Token separators for values that hold several items.
		/// </summary>
		private static char [] separators = new char [] {' ',  '\t', '\n'};
		//Class members
		private XmlDocument xmlDoc;
		/// <summary>
		/// Holds one XMLDataObjectState per open Array or CHILDREN container.
		/// </summary>
		private Stack xmlDataObjectStack;
		private Hashtable attributeTypeTable = new Hashtable();
		private Hashtable tagTypeTable = new Hashtable();
		private TagType curTagType;

		private string [] curAttributeValues;
		private ArrayList curDataObjectArray;
		private IDataObject curDataObject;
		private IDataObject rootDataObject;
		/// <summary>
		/// Built on first use by name lookup and cleared when the dictionary changes.
		/// </summary>
		private Hashtable nameToAttrDef;
		/// <summary>
		/// The text of the Attribute element being read; set to empty before a closed container is
		/// processed.
		/// </summary>
		private string tagContent;
		/// <summary>
		/// Read once at construction, so later changes to the log setting do not affect this
		/// instance.
		/// </summary>
		private bool DEBUG = LogEvent.unknown.IsOn;
		private Broker broker = Broker.GetBroker("DEFAULT");
		private System.Xml.XmlNode curNode;

		/// <summary>
		/// The object receiving children while inside a CHILDREN container; null otherwise.
		/// </summary>
		private IHierarchicalDataObject curParentOfCHILDREN;
		/// <summary>
		/// Names of object types that appear only nested in attribute definitions; built once and
		/// cleared when the dictionary changes.
		/// </summary>
		private IList nestedDataObjects;
		private IDataDictionary dictionary;
		private IDataObjectFactory factory;

		private Hashtable PMSVRTypeTable = new Hashtable();
		private Hashtable DICOMVRTypeTable = new Hashtable();


	} //class ConciseXMLToDataObjectStreamer
} //namespace
