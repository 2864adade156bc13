/*
 * Converts data objects (plain, persistent, hierarchical and arrays of them) to and from text,
 * XML, concise XML and binary forms, reading from and writing to streams, files, embedded
 * resources and strings. Most methods either delegate to DataObjectTextStream or
 * DataObjectXMLStream, or get a streamer from a keyed broker (STREAMER, XML_STREAMER or
 * BINARY_STREAMER), give it a dictionary and flags, and then read or write. Concise XML streamers
 * are constructed directly instead. Methods that take a path or resource name open and close their
 * own stream, while methods that take a Stream leave it open for the caller. XML file and string
 * readers ask XMLFileTypeDetector first and send Schema-typed content down the concise path. The
 * binary chain methods write an object's ancestors root-first and relink them when reading back.
 */
#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Xsl;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Base;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Interfaces.Dicom;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    using Stream = System.IO.Stream;

    /// <summary>
    /// Utility class for transferring DataObjects and streams thereof.
    /// Manages instances of appropriate streamers.
    /// </summary>
    public static class StreamerUtil
    {
        #region Stream processing methods

        /// <summary>
        /// Opens the path read-only with FileMode.Open, so a missing or unreadable file raises the
        /// FileStream exception to the calling reader before any parsing starts. All file-based
        /// readers in this class open their input here and close it themselves after parsing.
        /// </summary>
        private static Stream GetStreamForInput(String fileURL)
        {
            Stream strm = null;

            strm = new FileStream(fileURL, FileMode.Open, FileAccess.Read);

            return strm;
        }
        
        
        /// <summary>
        /// Output counterpart used by every file writer here and by the public GetOutputStream. The
        /// stream comes from FileUtil.GetFullAccessStreamForWrite. The writers in this class flush
        /// and close it in their finally blocks.
        /// </summary>
        private static Stream GetStreamForOutput(String fileURL)
        {
            Stream strm = null;

            strm = Zentevik.EvvaVex.Private.Base.Utilities.IO.FileUtil.GetFullAccessStreamForWrite(fileURL);

            return strm;
        }
        #endregion

        #region DataObject conversions to/from Streams (various formats)
        #region Text format

        /// <summary>
        /// Passes skipBulk false, so the streamer ends up with IsStreamingIBulkData true and bulk
        /// data is read along with the object.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextStream(Stream stream, IDataDictionary dictionary)
        {
            return ReadDataObjectFromTextStream(stream, dictionary, false);
        }

        /// <summary>
        /// Same default as the single-object overload: skipBulk false, so bulk data is streamed.
        /// </summary>
        public static IDataObjectArray ReadDataObjectsFromTextStream(Stream stream, IDataDictionary dictionary)
        {
            return ReadDataObjectsFromTextStream(stream, dictionary, false);
        }

        /// <summary>
        /// Parses one data object in text format with a streamer from the STREAMER broker. A null
        /// stream returns null before the broker is consulted. The stream is left open; the file
        /// and resource variants close it after this returns.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextStream(Stream stream, IDataDictionary dictionary, bool skipBulk)
        {
            IDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectInputStream = (IDataObjectInputStream)(StreamerBroker.CreateInstance("IDataObjectInputStream"));
                // The flag is the inverse of skipBulk. Passing skipBulk true turns bulk streaming
                // off, so the object comes back without its bulk payload.
                dataObjectInputStream.IsStreamingIBulkData = !skipBulk;

                // A null dictionary is replaced by Dictionary.CompleteMultiDictionary. The text,
                // XML and concise streamers built in this class repeat this fallback, so callers
                // may pass null when they have no narrower dictionary.
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectInputStream.Dictionary = dictionary;
                dataObject = dataObjectInputStream.ReadDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Array form of the text stream reader. It has the same null-stream, bulk-flag and
        /// dictionary handling, but it returns the whole array the stream holds.
        /// </summary>
        public static IDataObjectArray ReadDataObjectsFromTextStream(Stream stream, IDataDictionary dictionary, bool skipBulk)
        {
            IDataObjectArray dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectInputStream = (IDataObjectInputStream)(StreamerBroker.CreateInstance("IDataObjectInputStream"));
                dataObjectInputStream.IsStreamingIBulkData = !skipBulk;

                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectInputStream.Dictionary = dictionary;
                // The explicit cast to IDataObjectArrayStreamReader throws InvalidCastException if
                // the brokered text streamer lacks array reading. The single-object reader needs
                // no such cast.
                dataObject = ((IDataObjectArrayStreamReader)dataObjectInputStream).ReadDataObjectArray(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Parsing is left to DataObjectTextStream; this overload passes skipBulk false, so bulk
        /// data is kept.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextString(string textString, IDataDictionary dictionary)
        {
            return DataObjectTextStream.ReadDataObjectFromTextString(textString, dictionary, false);
        }

        /// <summary>
        /// The same delegation, with the caller choosing whether bulk data is skipped.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextString(string textString, IDataDictionary dictionary, bool skipBulk)
        {
            return DataObjectTextStream.ReadDataObjectFromTextString(textString, dictionary, skipBulk);
        }

        public static IDataObject ReadDataObjectFromTextResource(String resourceName, IDataDictionary dictionary, Assembly assembly)
        {
            return ReadDataObjectFromTextResource(resourceName, dictionary, assembly, false);
        }

        /// <summary>
        /// Loads an embedded resource from the given assembly through ResourceUtil and parses it as
        /// text. A null resource name, or a null stream from ResourceUtil, gives a null result
        /// without parsing.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextResource(String resourceName, IDataDictionary dictionary, Assembly assembly, bool skipBulk)
        {
            IDataObject dataObject = null;
            if (resourceName != null)
            {
                Stream inputStream = ResourceUtil.GetResourceAsStream(resourceName, assembly);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectFromTextStream(inputStream, dictionary, skipBulk);
                    // The resource stream is closed here because the stream-level reader leaves
                    // its input open.
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        public static IDataObject ReadDataObjectFromTextFile(String url, IDataDictionary dictionary)
        {
            return ReadDataObjectFromTextFile(url, dictionary, false);
        }

        public static IDataObjectArray ReadDataObjectsFromTextFile(String url, IDataDictionary dictionary)
        {
            return ReadDataObjectsFromTextFile(url, dictionary, false);
        }

        /// <summary>
        /// File variant of the single-object text reader. It opens the path read-only, parses it
        /// with the text streamer, then closes the file. A null url returns null without touching
        /// the file system.
        /// </summary>
        public static IDataObject ReadDataObjectFromTextFile(String url, IDataDictionary dictionary, bool skipBulk)
        {
            IDataObject dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectFromTextStream(inputStream, dictionary, skipBulk);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        /// <summary>
        /// Array counterpart of the text file reader. It opens the file, reads every object into an
        /// IDataObjectArray through the array-capable text streamer, then closes the file.
        /// </summary>
        public static IDataObjectArray ReadDataObjectsFromTextFile(String url, IDataDictionary dictionary, bool skipBulk)
        {
            IDataObjectArray dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectsFromTextStream(inputStream, dictionary, skipBulk);
                    inputStream.Close();
                }
            }
            return dataObject;
        }
        #endregion

        #region XML format

        /// <summary>
        /// Reads a persistent data object with a streamer from the XML_STREAMER broker.
        /// ReadPersistentDataObjectFromTextStream below differs only in taking its streamer from
        /// the STREAMER broker. No bulk flag is set, so the streamer's own default applies.
        /// </summary>
        public static IPersistentDataObject ReadPersistentDataObjectFromXMLStream(Stream stream, IDataDictionary dictionary)
        {
            IPersistentDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectXMLInputStream = (IDataObjectInputStream)(XmlStreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadPersistentDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Text-format persistent reader. It has the same shape as the XML one but gets its
        /// streamer from the STREAMER broker.
        /// </summary>
        public static IPersistentDataObject ReadPersistentDataObjectFromTextStream(Stream stream, IDataDictionary dictionary)
        {
            IPersistentDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectTextInputStream = (IDataObjectInputStream)(StreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectTextInputStream.Dictionary = dictionary;
                dataObject = dataObjectTextInputStream.ReadPersistentDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Single-object XML stream reader. Its streamer comes from the XML_STREAMER broker, and
        /// the stream stays open for the caller.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLStream(Stream stream, IDataDictionary dictionary)
        {
            IDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectXMLInputStream = (IDataObjectInputStream)(XmlStreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Array XML stream reader. Like the text array reader, it depends on the brokered streamer
        /// also implementing IDataObjectArrayStreamReader.
        /// </summary>
        public static IDataObjectArray ReadDataObjectsFromXMLStream(Stream stream, IDataDictionary dictionary)
        {
            IDataObjectArray dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectXMLInputStream = (IDataObjectInputStream)(XmlStreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = ((IDataObjectArrayStreamReader)dataObjectXMLInputStream).ReadDataObjectArray(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Reached only from ReadDataObjectFromXMLString when the detector reports Schema. It
        /// builds ConciseXMLToDataObjectStreamer directly instead of asking a broker, and hands it
        /// both the XML text and baseUri.
        /// </summary>
        private static IDataObject ReadDataObjectFromConciseXMLString(string xmlString, string baseUri, IDataDictionary dictionary)
        {
            IDataObject dataObject = null;
            if (xmlString != null)
            {
                ConciseXMLToDataObjectStreamer dataObjectXMLInputStream = new ConciseXMLToDataObjectStreamer();

                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadDataObject(xmlString, baseUri);
            }
            return dataObject;
        }

        /// <summary>
        /// Shortcut with no baseUri; the detector and readers receive null for it.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            return ReadDataObjectFromXMLString(xmlString, null, dictionary);
        }

        /// <summary>
        /// Null and empty strings both return null, because IsNullOrEmpty guards the whole body.
        /// Otherwise XMLFileTypeDetector classifies the text with baseUri. A Schema result goes to
        /// the concise reader; any other result goes to DataObjectXMLStream with the dictionary
        /// passed unchanged.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLString(string xmlString, string baseUri, IDataDictionary dictionary)
        {
            IDataObject dataObject = null;
            if (!string.IsNullOrEmpty(xmlString))
            {
                if (XMLFileTypeDetector.GetXMLStringType(xmlString, baseUri) == XMLFileTypeDetector.XMLFileType.Schema)
                {
                    return ReadDataObjectFromConciseXMLString(xmlString, baseUri, dictionary);
                }
                dataObject = DataObjectXMLStream.ReadDataObjectFromXMLString(xmlString, dictionary);
            }
            return dataObject;
        }

        /// <summary>
        /// Embedded-resource XML reader. It returns null for a null name or a missing resource, and
        /// closes the resource stream after parsing.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLResource(String resourceName, IDataDictionary dictionary, Assembly assembly)
        {
            IDataObject dataObject = null;
            if (resourceName != null)
            {
                Stream inputStream = ResourceUtil.GetResourceAsStream(resourceName, assembly);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectFromXMLStream(inputStream, dictionary);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        /// <summary>
        /// Persistent-object version of the resource reader. It parses through the XML_STREAMER
        /// streamer and closes the resource stream afterwards.
        /// </summary>
        public static IPersistentDataObject ReadPersistentDataObjectFromXMLResource(String resourceName, IDataDictionary dictionary, Assembly assembly)
        {
            IPersistentDataObject dataObject = null;
            if (resourceName != null)
            {
                Stream inputStream = ResourceUtil.GetResourceAsStream(resourceName, assembly);
                if (inputStream != null)
                {
                    dataObject = ReadPersistentDataObjectFromXMLStream(inputStream, dictionary);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        /// <summary>
        /// Shortcut with a null baseUri, so type detection runs on the file alone.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLFile(String url, IDataDictionary dictionary)
        {
            return ReadDataObjectFromXMLFile(url, null, dictionary);
        }

        public static IDataObjectArray ReadDataObjectsFromXMLFile(String url, IDataDictionary dictionary)
        {
            return ReadDataObjectsFromXMLFile(url, null, dictionary);
        }

        /// <summary>
        /// The file is classified before anything else. Schema files go to the concise file reader;
        /// all others are opened read-only, parsed with the XML_STREAMER streamer and closed.
        /// </summary>
        public static IDataObject ReadDataObjectFromXMLFile(String url, string baseUri, IDataDictionary dictionary)
        {
            if (XMLFileTypeDetector.GetFileType(url, baseUri) == XMLFileTypeDetector.XMLFileType.Schema)
            {
                return ReadDataObjectFromConciseXMLFile(url, baseUri, dictionary);
            }
            IDataObject dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectFromXMLStream(inputStream, dictionary);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        /// <summary>
        /// Unlike the single-object XML file reader, this array reader does no Schema detection and
        /// always parses with the brokered XML streamer.
        /// </summary>
        public static IDataObjectArray ReadDataObjectsFromXMLFile(String url, string baseUri, IDataDictionary dictionary)
        {
            IDataObjectArray dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadDataObjectsFromXMLStream(inputStream, dictionary);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        public static IDataObject ReadDataObjectFromConciseXMLFile(String url, IDataDictionary dictionary)
        {
            return ReadDataObjectFromConciseXMLFile(url, null, dictionary);
        }

        /// <summary>
        /// Concise-XML stream reader. It uses a directly constructed ConciseXMLToDataObjectStreamer
        /// with the usual dictionary fallback and leaves the stream open.
        /// </summary>
        public static IDataObject ReadDataObjectFromConciseXMLStream(Stream stream, IDataDictionary dictionary)
        {
            IDataObject dataObject = null;
            if (stream != null)
            {
                ConciseXMLToDataObjectStreamer dataObjectXMLInputStream = new ConciseXMLToDataObjectStreamer();

                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// The using block disposes the file stream whether or not the concise parse throws.
        /// </summary>
        public static IDataObject ReadDataObjectFromConciseXMLFile(string url, string baseUri, IDataDictionary dictionary)
        {
            IDataObject dataObject = null;
            if (url != null)
            {
                using (Stream inputStream = GetStreamForInput(url))
                {
                    if (inputStream != null)
                    {
                        dataObject = ReadDataObjectFromConciseXMLStream(inputStream, dictionary);
                    }
                }
            }
            return dataObject;
        }
        #endregion

        #region HierarchicalDataObject
        /// <summary>
        /// Reads a hierarchical object from a TextReader using the IDataObjectInputTextReader
        /// instance from the STREAMER broker. The result is cast explicitly, so a read that returns
        /// a non-hierarchical object throws InvalidCastException.
        /// </summary>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextReader(TextReader reader, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (reader != null)
            {
                IDataObjectInputTextReader dataObjectInputTextReader = (IDataObjectInputTextReader)(StreamerBroker.CreateInstance("IDataObjectInputTextReader"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectInputTextReader.Dictionary = dictionary;
                dataObject = (IHierarchicalDataObject)(dataObjectInputTextReader.ReadHierarchicalDataObject(reader));
            }
            return dataObject;
        }

        /// <summary>
        /// Stream-based hierarchical text reader. It has the same broker and dictionary handling as
        /// the flat text reader but calls ReadHierarchicalDataObject.
        /// </summary>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextStream(Stream stream, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectInputStream = (IDataObjectInputStream)(StreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectInputStream.Dictionary = dictionary;
                dataObject = dataObjectInputStream.ReadHierarchicalDataObject(stream);
            }
            return dataObject;
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextString(String textString, IDataDictionary dictionary)
        {
            return DataObjectTextStream.ReadHierarchicalDataObjectFromTextString(textString, dictionary);
        }

        /// <summary>
        /// The declared return type is IDataObject although the value is hierarchical, so callers
        /// that need Parent or children have to cast.
        /// </summary>
        public static IDataObject ReadHierarchicalDataObjectFromTextFile(String url, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadHierarchicalDataObjectFromTextStream(inputStream, dictionary);
                    inputStream.Close();
                }
            }
            return dataObject;
        }

        /// <summary>
        /// Hierarchical XML stream reader with a streamer from the XML_STREAMER broker. The stream
        /// stays open for the caller.
        /// </summary>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLStream(Stream stream, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (stream != null)
            {
                IDataObjectInputStream dataObjectXMLInputStream = (IDataObjectInputStream)(XmlStreamerBroker.CreateInstance("IDataObjectInputStream"));
                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadHierarchicalDataObject(stream);
            }
            return dataObject;
        }

        /// <summary>
        /// Concise counterpart used by ReadHierarchicalDataObjectFromXMLString for Schema-typed
        /// text. The streamer is constructed directly and reads the object from the XML text.
        /// </summary>
        private static IHierarchicalDataObject ReadHierarchicalDataObjectFromConciseXMLString(string xmlString, string baseUri, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (xmlString != null)
            {
                ConciseXMLToDataObjectStreamer dataObjectXMLInputStream = new ConciseXMLToDataObjectStreamer();

                if (dictionary == null)
                {
                    dictionary = Dictionary.CompleteMultiDictionary;
                }
                dataObjectXMLInputStream.Dictionary = dictionary;
                dataObject = dataObjectXMLInputStream.ReadHierarchicalDataObject(xmlString);
            }
            return dataObject;
        }

        /// <summary>
        /// Reached from ReadHierarchicalDataObjectFromXMLFile for Schema files. The cast to
        /// FileStream matches what GetStreamForInput creates, and the using block disposes the file
        /// even if parsing throws.
        /// </summary>
        private static IHierarchicalDataObject ReadHierarchicalDataObjectFromConciseXMLFile(string url, string baseUri, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (url != null)
            {
                using (FileStream inputStream = (FileStream)GetStreamForInput(url))
                {
                    if (inputStream == null) return null;
                    ConciseXMLToDataObjectStreamer dataObjectXMLInputStream = new ConciseXMLToDataObjectStreamer();
                    if (dictionary == null)
                    {
                        dictionary = Dictionary.CompleteMultiDictionary;
                    }
                    dataObjectXMLInputStream.Dictionary = dictionary;
                    dataObject = dataObjectXMLInputStream.ReadHierarchicalDataObject(inputStream);

                    //dataObjectXMLInputStream.ReadHierarchicalDataObject(inputStream, baseUri);
                }
            }
            return dataObject;
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLFile(string url, IDataDictionary dictionary)
        {
            return ReadHierarchicalDataObjectFromXMLFile(url, null, dictionary);
        }

        /// <summary>
        /// Detects the file type first, as the flat XML file reader does. Schema files take the
        /// concise path; others are parsed with the brokered XML streamer.
        /// </summary>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLFile(String url, string baseUri, IDataDictionary dictionary)
        {
            if (XMLFileTypeDetector.GetFileType(url, baseUri) == XMLFileTypeDetector.XMLFileType.Schema)
            {
                return ReadHierarchicalDataObjectFromConciseXMLFile(url, baseUri, dictionary);
            }
            IHierarchicalDataObject dataObject = null;
            if (url != null)
            {
                Stream inputStream = GetStreamForInput(url);
                if (inputStream != null)
                {
                    dataObject = ReadHierarchicalDataObjectFromXMLStream(inputStream, dictionary);
                }
                inputStream.Close();
            }
            return dataObject;
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            return ReadHierarchicalDataObjectFromXMLString(xmlString, null, dictionary);
        }

        /// <summary>
        /// Null or empty input returns null. Schema-typed text goes to the concise reader, and
        /// everything else goes to DataObjectXMLStream.
        /// </summary>
        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLString(string xmlString, string baseUri, IDataDictionary dictionary)
        {
            IHierarchicalDataObject dataObject = null;
            if (!string.IsNullOrEmpty(xmlString))
            {
                if (XMLFileTypeDetector.GetXMLStringType(xmlString, baseUri) == XMLFileTypeDetector.XMLFileType.Schema)
                {
                    return ReadHierarchicalDataObjectFromConciseXMLString(xmlString, baseUri, dictionary);
                }
                dataObject = DataObjectXMLStream.ReadHierarchicalDataObjectFromXMLString(xmlString, dictionary);
            }
            return dataObject;
        }
        #endregion 
        #endregion

        #region DataObject string contents persistence
        /// <summary>
        /// Public access to the output-stream helper. The caller owns the returned stream and must
        /// flush and close it.
        /// </summary>
        public static Stream GetOutputStream(String fileURL)
        {
            return GetStreamForOutput(fileURL);
        }

        #region XML format
        /// <summary>
        /// Each of these properties looks up its broker by key every time it is read, and nothing
        /// is cached in this class. The three keys select the XML, text and binary streamer
        /// families.
        /// </summary>
        private static IBroker XmlStreamerBroker { get { return BrokerUtilities.GetBroker("XML_STREAMER"); } }
        private static IBroker StreamerBroker { get { return BrokerUtilities.GetBroker("STREAMER"); } }
        private static IBroker BinaryStreamerBroker { get { return BrokerUtilities.GetBroker("BINARY_STREAMER"); } }

        /// <summary>
        /// Builds the XML writer behind every brokered XML file writer in this class. It applies
        /// the dictionary fallback, hex bulk, attribute names, DICOM representation as
        /// streamDicomVR says, and the stylesheet, which may be null. The stylesheet cast is
        /// explicit, so a brokered streamer without IDataObjectOutputXMLWriter fails here with
        /// InvalidCastException.
        /// </summary>
        private static IDataObjectOutputStream GetXMLOutputStreamer(IDataDictionary dictionary, String stylesheet, bool streamDicomVR)
        {
            IDataDictionary tempDictionary;
            if (dictionary == null)
            {
                tempDictionary = Dictionary.CompleteMultiDictionary;
            }
            else
            {
                tempDictionary = dictionary;
            }
            IDataObjectOutputStream dataObjectXMLOutputStream = (IDataObjectOutputStream)(XmlStreamerBroker.CreateInstance("IDataObjectOutputStream"));
            IDataObjectOutputStreamCtl streamCtl = ((IDataObjectOutputStreamCtl)dataObjectXMLOutputStream);
            streamCtl.Dictionary = tempDictionary;
            // Bulk values in XML output from this builder are written as hexadecimal.
            streamCtl.IsUsingHexForBulk = true;
            streamCtl.IsWritingAttributeNames = true;
            streamCtl.IsWritingDICOMRepresentation = streamDicomVR;
            ((IDataObjectOutputXMLWriter)dataObjectXMLOutputStream).StyleSheet = stylesheet;
            return dataObjectXMLOutputStream;
        }

        /// <summary>
        /// Text-writer version of the XML builder, used only by WriteDataObjectRootPathToXMLString.
        /// It sets the same hex and attribute-name flags but leaves the DICOM representation flag
        /// at the streamer's default.
        /// </summary>
        private static IDataObjectOutputTextWriter GetXMLOutputTextWriter(IDataDictionary dictionary, String stylesheet)
        {
            IDataDictionary tempDictionary;
            if (dictionary == null)
            {
                tempDictionary = Dictionary.CompleteMultiDictionary;
            }
            else
            {
                tempDictionary = dictionary;
            }
            IDataObjectOutputTextWriter dataObjectXMLWriter = (IDataObjectOutputTextWriter)(XmlStreamerBroker.CreateInstance("IDataObjectOutputTextWriter"));
            IDataObjectOutputStreamCtl streamCtl = ((IDataObjectOutputStreamCtl)dataObjectXMLWriter);
            streamCtl.Dictionary = tempDictionary;
            streamCtl.IsUsingHexForBulk = true;
            streamCtl.IsWritingAttributeNames = true;
            ((IDataObjectOutputXMLWriter)dataObjectXMLWriter).StyleSheet = stylesheet;
            return dataObjectXMLWriter;
        }

        /// <summary>
        /// Builds the concise XML writer by constructing DataObjectToConciseXMLStreamer directly.
        /// That is why the casts back to this concrete type in the concise string writers always
        /// succeed. No stylesheet is applied.
        /// </summary>
        private static IDataObjectOutputStream GetConciseXMLOutputStreamer(IDataDictionary dictionary)
        {
            IDataDictionary tempDictionary;
            if (dictionary == null)
            {
                tempDictionary = Dictionary.CompleteMultiDictionary;
            }
            else
            {
                tempDictionary = dictionary;
            }
            IDataObjectOutputStream dataObjectXMLOutputStream = new DataObjectToConciseXMLStreamer();
            IDataObjectOutputStreamCtl streamCtl = ((IDataObjectOutputStreamCtl)dataObjectXMLOutputStream);
            streamCtl.Dictionary = tempDictionary;
            streamCtl.IsUsingHexForBulk = true;
            streamCtl.IsWritingAttributeNames = true;
            return dataObjectXMLOutputStream;
        }
        #endregion

        #region Text format
        /// <summary>
        /// Text output builder used by the text array writer and the text root-path writer. Its
        /// streamer comes from the STREAMER broker, with hex bulk, attribute names and
        /// representation switched on. Bulk value writing is switched off through
        /// WriteBulkValues(false).
        /// </summary>
        private static IDataObjectOutputTextWriter GetTextOutputStreamer(IDataDictionary dictionary)
        {
            IDataDictionary tempDictionary;
            if (dictionary == null)
            {
                tempDictionary = Dictionary.CompleteMultiDictionary;
            }
            else
            {
                tempDictionary = dictionary;
            }
            IDataObjectOutputTextWriter dataObjectTextOutputStream = (IDataObjectOutputTextWriter)(StreamerBroker.CreateInstance("IDataObjectOutputTextWriter"));
            IDataObjectOutputStreamCtl streamCtl = ((IDataObjectOutputStreamCtl)dataObjectTextOutputStream);
            streamCtl.Dictionary = tempDictionary;
            streamCtl.IsUsingHexForBulk = true;
            streamCtl.IsWritingAttributeNames = true;
            ((IDataObjectOutputStreamSettings)dataObjectTextOutputStream).IsWritingRepresentation = true;
            ((IPkgDataObjectOutputStreamCtl)dataObjectTextOutputStream).WriteBulkValues(false);
            return dataObjectTextOutputStream;
        }
        #endregion
        #endregion

        #region HierarchicalDataObject IResource persistence

        #region XML format

        /// <summary>
        /// Default overload: null stylesheet, writeDTD false and streamDicomVR false, reached
        /// through the chain of overloads below.
        /// </summary>
        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url)
        {
            WriteHierarchicalDataObjectToXMLFile(dataObject, dictionary, url, null);
        }

        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet)
        {
            WriteHierarchicalDataObjectToXMLFile(dataObject, dictionary, url, stylesheet, false);
        }

        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url, bool writeDTD)
        {
            WriteHierarchicalDataObjectToXMLFile(dataObject, dictionary, url, null, writeDTD);
        }

        /// <summary>
        /// Fills in streamDicomVR false and forwards to the full hierarchical XML writer.
        /// </summary>
        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool writeDTD)
        {
            WriteHierarchicalDataObjectToXMLFile(dataObject, dictionary, url, stylesheet, writeDTD, false);
        }

        /// <summary>
        /// Configures the XML streamer, then sets DTD writing only when the streamer implements the
        /// XML writer interface. It then opens the output file and writes. The finally block
        /// flushes and closes the file even when the write throws, so a failed write still releases
        /// the handle and leaves whatever was written.
        /// </summary>
        public static void WriteHierarchicalDataObjectToXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool writeDTD, bool streamDicomVR)
        {
            IDataObjectOutputStream outputStream = GetXMLOutputStreamer(dictionary, stylesheet, streamDicomVR);
            if (outputStream is IDataObjectOutputXMLWriter)
            {
                ((IDataObjectOutputXMLWriter)outputStream).IsWritingDTD = writeDTD;
            }
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    outputStream.WriteHierarchicalDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Concise XML file writer for hierarchical objects. It uses the concise builder and
        /// follows the same open, write, then flush-and-close-in-finally sequence.
        /// </summary>
        public static void WriteHierarchicalDataObjectToConciseXMLFile(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String url)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    dataObjectXMLWriterHelper.WriteHierarchicalDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }
        #endregion
        #endregion

        #region DataObject IResource persistence
        #region XML format

        /// <summary>
        /// Shortest overload of the flat XML file writer; the stylesheet defaults to null.
        /// </summary>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url)
        {
            WriteDataObjectToXMLFile(dataObject, dictionary, url, null);
        }

        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet)
        {
            WriteDataObjectToXMLFile(dataObject, dictionary, url, stylesheet, false);
        }

        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url, bool writeDTD)
        {
            WriteDataObjectToXMLFile(dataObject, dictionary, url, null, writeDTD);
        }

        /// <summary>
        /// Forwards with streamBulk and streamDicomVR both false, so bulk data is not streamed by
        /// default.
        /// </summary>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool writeDTD)
        {
            WriteDataObjectToXMLFile(dataObject, dictionary, url, stylesheet, writeDTD, false, false);
        }

        /// <summary>
        /// Full flat XML file writer. streamBulk reaches IsStreamingIBulkData only when the
        /// streamer implements IStreamSettings; otherwise the flag has no effect. The file is
        /// flushed and closed in finally.
        /// </summary>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool writeDTD, bool streamBulk, bool streamDicomVR)
        {
            IDataObjectOutputStream outputStream = GetXMLOutputStreamer(dictionary, stylesheet, streamDicomVR);
            if (outputStream is IDataObjectOutputXMLWriter)
            {
                ((IDataObjectOutputXMLWriter)outputStream).IsWritingDTD = writeDTD;
            }
            if (outputStream is IStreamSettings)
            {
                IStreamSettings streamSettings = (IStreamSettings)outputStream;
                streamSettings.IsStreamingIBulkData = streamBulk;
            }
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    outputStream.WriteDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Six arguments ending in two bools bind to this overload, not to the seven-parameter
        /// writer, so the fifth argument means minimalOutput here and not writeDTD. When
        /// minimalOutput is true, the DTD, representation and tag numbers are switched off. When it
        /// is false, the builder's defaults stay. DICOM representation is always false.
        /// </summary>
        public static void WriteDataObjectToXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool minimalOutput, bool streamBulk)
        {
            IDataObjectOutputStream outputStream = GetXMLOutputStreamer(dictionary, stylesheet, false);
            if (minimalOutput)
            {
                if (outputStream is IDataObjectOutputXMLWriter)
                {
                    ((IDataObjectOutputXMLWriter)outputStream).IsWritingDTD = false;
                }
                if (outputStream is IDataObjectOutputStreamSettings)
                {
                    IDataObjectOutputStreamSettings outputStreamSettings = (IDataObjectOutputStreamSettings)outputStream;
                    outputStreamSettings.IsWritingRepresentation = false;
                    outputStreamSettings.IsWritingTagNumber = false;
                }
            }
            if (outputStream is IStreamSettings)
            {
                IStreamSettings streamSettings = (IStreamSettings)outputStream;
                streamSettings.IsStreamingIBulkData = streamBulk;
            }
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    outputStream.WriteDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Array XML file writer with a null stylesheet and the other options off.
        /// </summary>
        public static void WriteDataObjectsToXMLFile(IDataObjectArray dataObjects, IDataDictionary dictionary, String url)
        {
            WriteDataObjectsToXMLFile(dataObjects, dictionary, url, null);
        }

        public static void WriteDataObjectsToXMLFile(IDataObjectArray dataObjects, IDataDictionary dictionary, String url, String stylesheet)
        {
            WriteDataObjectsToXMLFile(dataObjects, dictionary, url, stylesheet, false, false);
        }

        public static void WriteDataObjectsToXMLFile(IDataObjectArray dataObjects, IDataDictionary dictionary, String url, String stylesheet, bool minimalOutput)
        {
            WriteDataObjectsToXMLFile(dataObjects, dictionary, url, stylesheet, minimalOutput, false);
        }

        /// <summary>
        /// Forwards with streamDicomVR false to the full array writer.
        /// </summary>
        public static void WriteDataObjectsToXMLFile(IDataObjectArray dataObjects, IDataDictionary dictionary, String url, String stylesheet, bool minimalOutput, bool streamBulk)
        {
            WriteDataObjectsToXMLFile(dataObjects, dictionary, url, stylesheet, minimalOutput, streamBulk, false);
        }

        /// <summary>
        /// Array form of the minimal-output writer. It applies the same DTD, representation,
        /// tag-number and bulk settings, and it writes through the IDataObjectArrayStreamWriter
        /// view obtained with an as cast.
        /// </summary>
        public static void WriteDataObjectsToXMLFile(IDataObjectArray dataObjects, IDataDictionary dictionary, String url, String stylesheet, bool minimalOutput, bool streamBulk, bool streamDicomVR)
        {
            IDataObjectArrayStreamWriter outputStream = GetXMLOutputStreamer(dictionary, stylesheet, streamDicomVR) as IDataObjectArrayStreamWriter;
            if (minimalOutput)
            {
                if (outputStream is IDataObjectOutputXMLWriter)
                {
                    ((IDataObjectOutputXMLWriter)outputStream).IsWritingDTD = false;
                }
                if (outputStream is IDataObjectOutputStreamSettings)
                {
                    IDataObjectOutputStreamSettings outputStreamSettings = (IDataObjectOutputStreamSettings)outputStream;
                    outputStreamSettings.IsWritingRepresentation = false;
                    outputStreamSettings.IsWritingTagNumber = false;
                }
            }
            if (outputStream is IStreamSettings)
            {
                IStreamSettings streamSettings = (IStreamSettings)outputStream;
                streamSettings.IsStreamingIBulkData = streamBulk;
            }
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    outputStream.WriteDataObjectArray(outFileStream, dataObjects);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Concise XML file writer for a single flat object. It has the same open, write, flush and
        /// close sequence as the other file writers.
        /// </summary>
        public static void WriteDataObjectToConciseXMLFile(IDataObject dataObject, IDataDictionary dictionary, String url)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    dataObjectXMLWriterHelper.WriteDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Delegates to DataObjectXMLStream with no stylesheet.
        /// </summary>
        public static String WriteHierarchicalDataObjectToXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectXMLStream.WriteHierarchicalDataObjectToXMLString(dataObject, dictionary, null);
        }

        public static String WriteHierarchicalDataObjectToXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary, String stylesheet)
        {
            return DataObjectXMLStream.WriteHierarchicalDataObjectToXMLString(dataObject, dictionary, stylesheet);
        }

        /// <summary>
        /// The concrete concise streamer returns the text directly, so no stream or StringWriter is
        /// needed here.
        /// </summary>
        public static String WriteHierarchicalDataObjectToConciseXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            string conciseXMLString = null;
            conciseXMLString = ((DataObjectToConciseXMLStreamer)dataObjectXMLWriterHelper).WriteHierarchicalDataObject(dataObject);
            return conciseXMLString;
        }
        public static String WriteDataObjectToXMLString(IDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectXMLStream.WriteDataObjectToXMLString(dataObject, dictionary, null);
        }

        public static String WriteDataObjectToXMLString(IDataObject dataObject, IDataDictionary dictionary, String stylesheet)
        {
            return DataObjectXMLStream.WriteDataObjectToXMLString(dataObject, dictionary, stylesheet);
        }

        /// <summary>
        /// Flat-object version of the concise string writer, using the same cast to the concrete
        /// streamer.
        /// </summary>
        public static String WriteDataObjectToConciseXMLString(IDataObject dataObject, IDataDictionary dictionary)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            string conciseXMLString = null;
            conciseXMLString = ((DataObjectToConciseXMLStreamer)dataObjectXMLWriterHelper).WriteDataObject(dataObject);
            return conciseXMLString;
        }

        /// <summary>
        /// Serialises the chain of ancestors of a hierarchical object as consecutive XML pieces,
        /// stopping below the first ancestor whose kind is "Root". The argument must be an
        /// IHierarchicalDataObject, or the explicit cast throws InvalidCastException.
        /// </summary>
        public static String WriteDataObjectRootPathToXMLString(IDataObject dataObject, IDataDictionary dictionary)
        {
            IDataObjectOutputTextWriter writerHelper = GetXMLOutputTextWriter(dictionary, null);

            List<IDataObject> tobeSerializedDataObject = new List<IDataObject>();
            IHierarchicalDataObject traversal = (IHierarchicalDataObject)dataObject;
            // Example: for a chain Root > A > B > C with C passed in, the loop inserts C, then B,
            // then A at index 0 and stops at Root, giving [A, B, C]. If no ancestor has kind Root,
            // the walk continues until Parent is null and includes every ancestor.
            while (traversal != null && !traversal.IsKindOfType("Root"))
            {
                // Inserting at index 0 keeps the list in ancestor-first order without a later
                // reverse.
                tobeSerializedDataObject.Insert(0, traversal);
                traversal = traversal.Parent;
            }

            // 512 is only the starting capacity; the builder grows as text is added.
            StringBuilder sb = new StringBuilder(512);

            // Disposing the StringWriter does not clear the StringBuilder, so ToString after the
            // block still returns everything that was written.
            using (TextWriter textWriter = new StringWriter(sb))
            {
                foreach (IDataObject writerObject in tobeSerializedDataObject)
                {
                    // One WriteDataObject call per path element, appended in list order into the
                    // same writer.
                    writerHelper.WriteDataObject(textWriter, writerObject);
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Text format
        /// <summary>
        /// Delegates hierarchical text output to DataObjectTextStream with the dictionary as given.
        /// </summary>
        public static String WriteHierarchicalDataObjectToTextString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectTextStream.WriteHierarchicalDataObjectToTextString(dataObject, dictionary);
        }

        public static String WriteDataObjectToTextString(IDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectTextStream.WriteDataObjectToTextString(dataObject, dictionary);
        }

        /// <summary>
        /// Returns null when the text output streamer does not implement
        /// IDataObjectArrayStreamWriter. Otherwise it returns the text the array writer produced
        /// into the StringBuilder.
        /// </summary>
        public static String WriteDataObjectsToTextString(IDataObjectArray dataObjects, IDataDictionary dictionary)
        {
            String stringRepresentation = null;
            IDataObjectArrayStreamWriter arrayWriter = GetTextOutputStreamer(dictionary) as IDataObjectArrayStreamWriter;
            if (arrayWriter != null)
            {
                StringBuilder sb = new StringBuilder(512);
                using (TextWriter textWriter = new StringWriter(sb))
                {
                    arrayWriter.WriteDataObjectArray(textWriter, dataObjects);
                }
                stringRepresentation = sb.ToString();
            }
            return stringRepresentation;
        }

            /// <summary>
            /// Text counterpart of the XML root-path writer. The walk is the same and stops below
            /// "Root", but output goes through the text output streamer, so representation is
            /// written and bulk values are not.
            /// </summary>
            public static String WriteDataObjectRootPathToTextString(IDataObject dataObject, IDataDictionary dictionary)
            {
                List<IDataObject> tobeSerializedDataObject = new List<IDataObject>();
                IHierarchicalDataObject traversal = (IHierarchicalDataObject)dataObject;
                while (traversal != null && !traversal.IsKindOfType("Root"))
                {
                    tobeSerializedDataObject.Insert(0, traversal);
                    traversal = traversal.Parent;
                }

                IDataObjectOutputTextWriter writerHelper = GetTextOutputStreamer(dictionary);

                StringBuilder sb = new StringBuilder(512);

                using (TextWriter textWriter = new StringWriter(sb))
                {
                    foreach (IDataObject writerObject in tobeSerializedDataObject)
                    {
                        writerHelper.WriteDataObject(textWriter, writerObject);
                    }
                }
                return sb.ToString();
            }

        /// <summary>
        /// Chooses the output by format name. Null or "text" selects text output, "dicom" selects
        /// the brokered print writer and "xml" selects XML. Equals is ordinal and case-sensitive,
        /// so "XML" or "Text" fall through to the FailException.
        /// </summary>
        public static string WriteDataObjectToString(IDataObject dataObject, IDataDictionary dictionary, string format)
        {
            if (format == null || format.Equals("text"))
            {
                return WriteDataObjectToTextString(dataObject, dictionary);
            }
            else if (format.Equals("dicom"))
            {
                // The print writer comes from the broker returned for a null key, not from one of
                // the streamer brokers, and it is not given a dictionary.
                IDICOMObjectPrintWriter printWriter = (IDICOMObjectPrintWriter) Broker.GetBroker(null).CreateInstance("IDICOMObjectPrintWriter");
                printWriter.PrintDataObject(dataObject);
                return printWriter.AsString();
            }
            else if (format.Equals("xml"))
            {
                return WriteDataObjectToXMLString(dataObject, dictionary);
            }
            else
            {
                throw new FailException("Unrecognized format: " +format);
            }
        }
        #endregion
        #endregion

        #region PersistentDataObject IResource persistence
        #region XML format

        /// <summary>
        /// Persistent XML file writer with a null stylesheet.
        /// </summary>
        public static void WritePersistentDataObjectToXMLFile(IPersistentDataObject dataObject, IDataDictionary dictionary, String url)
        {
            WritePersistentDataObjectToXMLFile(dataObject, dictionary, url, null);
        }

        public static void WritePersistentDataObjectToXMLFile(IPersistentDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet)
        {
            WritePersistentDataObjectToXMLFile(dataObject, dictionary, url, stylesheet, false);
        }

        /// <summary>
        /// No DTD or bulk options are exposed here, so the XML builder's defaults apply apart from
        /// the stylesheet and streamDicomVr. The file is flushed and closed in finally.
        /// </summary>
        public static void WritePersistentDataObjectToXMLFile(IPersistentDataObject dataObject, IDataDictionary dictionary, String url, String stylesheet, bool streamDicomVr)
        {
            IDataObjectOutputStream outputStream = GetXMLOutputStreamer(dictionary, stylesheet, streamDicomVr);
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    outputStream.WritePersistentDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }

        /// <summary>
        /// Concise XML file writer for persistent objects, following the same open, write, flush
        /// and close pattern.
        /// </summary>
        public static void WritePersistentDataObjectToConciseXMLFile(IPersistentDataObject dataObject, IDataDictionary dictionary, String url)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            Stream outFileStream = GetStreamForOutput(url);
            if (outFileStream != null)
            {
                try
                {
                    dataObjectXMLWriterHelper.WritePersistentDataObject(outFileStream, dataObject);
                }
                finally
                {
                    outFileStream.Flush();
                    outFileStream.Close();
                }
            }
        }
        #endregion

        #region Text format

        /// <summary>
        /// Delegates persistent text output to DataObjectTextStream.
        /// </summary>
        public static String WritePersistentDataObjectToTextString(IPersistentDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectTextStream.WritePersistentDataObjectToTextString(dataObject, dictionary);
        }

        public static String WritePersistentDataObjectToXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary)
        {
            return DataObjectXMLStream.WritePersistentDataObjectToXMLString(dataObject, dictionary, null);
        }

        public static String WritePersistentDataObjectToXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary, String stylesheet)
        {
            return DataObjectXMLStream.WritePersistentDataObjectToXMLString(dataObject, dictionary, stylesheet);
        }
        /// <summary>
        /// Persistent-object concise string writer. It relies on the concise builder always
        /// producing DataObjectToConciseXMLStreamer.
        /// </summary>
        public static String WritePersistentDataObjectToConciseXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary)
        {
            IDataObjectOutputStream dataObjectXMLWriterHelper = GetConciseXMLOutputStreamer(dictionary);
            string conciseXMLString = null;
            conciseXMLString = ((DataObjectToConciseXMLStreamer)dataObjectXMLWriterHelper).WritePersistentDataObject(dataObject);
            return conciseXMLString;
        }
        #endregion
        #endregion


        #region HierarchicalDataObject to BinaryStream for storing in the SDS

        /// <summary>
        /// Writes the data object and all its parents recursively to the stream.  THe stream must be large enough
        /// to hold all of the data.
        /// </summary>
        /// <remarks>
        /// Symmetric to ReadDataObjectWithParentsFromBinaryStream
        /// </remarks>
        /// <param name="stream"></param>
        /// <param name="dataObject"></param>
	    public static void WriteDataObjectWithParentsToBinaryStream(Stream stream, IDataObject dataObject)
	    {
            // Collects the object and all its ancestors, child first, by following Parent until it
            // is null. Unlike the root-path writers there is no "Root" stop, so the topmost
            // ancestor is included.
            List<IDataObject> listOfParentsAndFinalChild = new List<IDataObject>();
            IHierarchicalDataObject dataHead = dataObject as IHierarchicalDataObject;

            // Put all data objects into a list, so we can write
            // them to the stream in reverse order
            while (dataObject != null)
            {
                // Each object in the chain must implement IHierarchicalDataObject for its Parent
                // to be read.
                dataHead = dataObject as IHierarchicalDataObject;
                IDataObject parent = dataHead.Parent;
                listOfParentsAndFinalChild.Add(dataObject);
                dataObject = parent;
            }

            // A writer is requested from the BINARY_STREAMER broker. Unlike the text and XML
            // streamers, it is not given a dictionary.
            IDataObjectOutputStream writer = (IDataObjectOutputStream)BinaryStreamerBroker.CreateInstance("IDataObjectOutputStream");

            // Write them out
            for(int count = listOfParentsAndFinalChild.Count-1; count >= 0; count--)
            {
                // Iterating from the end writes the topmost ancestor first and the original object
                // last. Example: a chain R > P > C is collected as [C, P, R] and written R, P, C,
                // which puts the root at index 0 when read back. The stream is neither flushed nor
                // closed here.
                writer.WriteDataObject(stream, listOfParentsAndFinalChild[count]);
            }
	    }

        /// <summary>
        /// Reads the data object from the stream, and all of its parents recursively. 
        /// </summary>
        /// <remarks>
        /// Symmetric to WriteDataObjectWithParentsToBinaryStream
        /// </remarks>
        /// <param name="stream">The stream to read from.  It is read from its beginning to its end.</param>
        /// <returns>The data object that was read from the stream.  All parents will be reconnected to this 
        /// object, there will be no siblings.</returns>
	    static public IDataObject ReadDataObjectWithParentsFromBinaryStream(Stream stream)
	    {
            List<IDataObject> listOfParentsAndFinalChild = new List<IDataObject>();

            // Seeking to the start requires a seekable stream, since Seek and Length throw
            // NotSupportedException otherwise. Any data before the current position is read again.
            stream.Seek(0, SeekOrigin.Begin);

            IDataObjectInputStream reader = (IDataObjectInputStream)BinaryStreamerBroker.CreateInstance("IDataObjectInputStream");

            // Objects are read one after another until Position equals Length. The list ends up in
            // written order, with the root first and the original object last.
            while (stream.Position != stream.Length)
            {
                IDataObject dataObject = reader.ReadDataObject(stream);
                listOfParentsAndFinalChild.Add(dataObject);
                
            }

            // Relinks the list into a parent chain and returns the deepest object. The caller gets
            // the object originally written, with its ancestors attached.
            IHierarchicalDataObject retVal = CreateTreeFromList(listOfParentsAndFinalChild);
            return retVal;
	    }

        /// <summary>
        /// Creates a tree given a list of iDataObjects that make up a horizontal chain.  The
        /// 0 element of the list must be the root.
        /// </summary>
        /// <param name="list">The list to convert to a tree</param>
        /// <returns>The last element of the list, connected to all of its parents</returns>
        private static IHierarchicalDataObject CreateTreeFromList(List<IDataObject> list)
        {
            IHierarchicalDataObject retVal = null;
            IHierarchicalDataObject previous = null;
            IHierarchicalDataObject current = null;
            
            // Starts at the last index, the deepest object, which becomes retVal. An empty list
            // gives count -1, skips both the first block and the loop, and returns null.
            int count = list.Count - 1;
            if(count >= 0 && list[count] != null)
            {
                current = CreateHierarchicalDataObjectFromDataObject(list[count]);
                retVal = current;
            }
            count--;

            
            for (; count >= 0; count--)
            {
                IDataObject tempCurrent = list[count];
    
                // Null entries are skipped, and the next non-null element is linked to the last
                // non-null one processed. If the last element is null, retVal stays null even
                // though earlier elements are still linked to each other.
                if (tempCurrent != null)
                {
                    // Each earlier element becomes the parent of the current one and then takes
                    // its place, so links are built upward. Trace for [R, P, C]: C is created and
                    // returned; P becomes C's parent; then R becomes P's parent.
                    previous = CreateHierarchicalDataObjectFromDataObject(tempCurrent);
                    SetParentChildRelationship(previous, current);
                    current = previous;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Assigns child to parent, and parent to child
        /// </summary>
        private static void SetParentChildRelationship(IHierarchicalDataObject parent, IHierarchicalDataObject child)
        {
            // Sets both directions of the link and does nothing if either side is null. The casts
            // to IHierarchicalDataObjectModify throw InvalidCastException if the object does not
            // implement it.
            if (child != null && parent != null)
            {
                ((IHierarchicalDataObjectModify)parent).AddChild(child);
                ((IHierarchicalDataObjectModify)child).Parent= parent;
            }
        }

        /// <summary>
        /// Create a new IHierarchicalDataObject from a dataObject.  This will create an IHierarchicalDataObject
        /// (possibly the right type). 
        /// </summary>
        /// <returns>Returns the created IHierarchicalDataObject</returns>
        private static IHierarchicalDataObject CreateHierarchicalDataObjectFromDataObject(IDataObject dataObject)
        {
            // An object that is already hierarchical is returned as the same reference, so the
            // objects read from the stream are linked in place. Any other object is wrapped in a
            // new factory-created hierarchical object filled through InitFrom.
            IHierarchicalDataObject retVal = dataObject as IHierarchicalDataObject;
            if (retVal == null)
            {
                retVal = DataItemsFactoryUtil.CreateIHierarchicalDataObject(null);
                retVal.InitFrom(dataObject);
            }
            return retVal;
        }


        #endregion
    }
}
