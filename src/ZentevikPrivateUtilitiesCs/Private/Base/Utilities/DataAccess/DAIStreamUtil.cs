/*
 * Converts data objects to and from text and byte streams. Reader and writer instances come from
 * named brokers ("STREAMER", "XML_STREAMER", "BINARY_STREAMER") and are configured through their
 * control interfaces before use. Text output picks a dictionary for attribute names and returns
 * either the streamed text or a fixed error message. File reading tries the file system first,
 * then an embedded resource, and picks the streamer by extension; failures are logged and rethrown
 * as FailException. GetBinaryData records the broker context and alias that GetDataObject later
 * uses to choose a matching reader.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Types.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Public.Interfaces.Log;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Streamer;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    public static class DAIStreamUtil
    {
        public static string StreamDataObject(
     IDataObject parameters
     )
        {
            // Filtering is on unless SystemConstants.BackDoors is set, and the output is plain
            // text with no stylesheet.
            return StreamDataObject(parameters, /* xml */ false, /* filter */ !SystemConstants.BackDoors, /* stylesheet */ null);
        }
        /// <summary>
        /// Wrapper around the DAIStream to produce a string from a data object
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static string StreamDataObject(
            IDataObject parameters,
            bool xml,
            bool filter,
            string stylesheet
            )
        {

            // A null object yields the four-character text "null", not a null reference.
            if (parameters == null)
                return "null";

            IDataObjectOutputTextWriter writer;

            // The xml flag only selects the broker context; both branches request the same alias,
            // and the direct cast throws before the try block if the broker returns another type.
            if (xml)
                writer = (IDataObjectOutputTextWriter)Broker.GetBroker("XML_STREAMER").CreateInstance("IDataObjectOutputTextWriter");
            else
                writer = (IDataObjectOutputTextWriter)Broker.GetBroker("STREAMER").CreateInstance("IDataObjectOutputTextWriter");

            // The writer must also implement the output control interface, because this direct
            // cast throws otherwise.
            IDataObjectOutputStreamCtl controller = (IDataObjectOutputStreamCtl)writer;

            // if we're an IGetDataDictionary, we'll try to use our dictionary. If that
            // doesn't exist, we'll try to use the multi-dictionary...if that doesn't
            // exist, we won't use names at all.
            IDataDictionary dictionary = null;
            IGetDataDictionary ggetter = parameters as IGetDataDictionary;
            if (ggetter != null)
                dictionary = ggetter.Dictionary;
            // Lookup order is the object's own dictionary, then PIMMultiDictionary; attribute
            // names are written only when one of these is found.
            if (dictionary == null)
                dictionary = DAIDictionaryUtil.PIMMultiDictionary;
            // fall through if dictionary is still null...
            if (dictionary == null)
                controller.IsWritingAttributeNames = false;
            else
            {
                controller.Dictionary = dictionary;
                controller.IsWritingAttributeNames = true;
            }

            // Hex for bulk values is set on every writer, but the bulk and filter options apply
            // only to writers that also implement IPkgDataObjectOutputStreamCtl.
            controller.IsUsingHexForBulk = true;
            IPkgDataObjectOutputStreamCtl bulkController =
                writer as IPkgDataObjectOutputStreamCtl;
            if (bulkController != null)
            {
                bulkController.WriteBulkValues(false);
                // This is the only place the filter argument is used, so writers without the
                // package control interface ignore it.
                bulkController.Filtering = filter;
            }

            IDataObjectOutputXMLWriter xmlWriter = writer as IDataObjectOutputXMLWriter;
            if (xmlWriter != null)
            {
                // The stylesheet, possibly null, reaches only XML writers; plain text writers
                // never see it.
                xmlWriter.StyleSheet = stylesheet;
            }


            // 512 is only the starting capacity; the builder grows as the writer appends.
            StringBuilder sb = new StringBuilder(512);
            TextWriter textWriter = new StringWriter(sb);
            try
            {
                // Any exception here is logged as a warning and swallowed, so the caller gets the
                // fixed error text instead of partial output.
                writer.WriteDataObject(textWriter, parameters);
            }
            catch (Exception t)
            {
                Log.LogWarning(LogEvent.unknown, "Error streaming data object", t);
                return "Error streaming data object";
            }
            finally
            {
                // Runs on both the success and error paths; the StringBuilder stays readable after
                // the StringWriter is disposed, so the return below still works.
                textWriter.Dispose();
            }
            return sb.ToString();
        }
        /// <summary>
        /// Wrapper around the DAIStream to produce a string from a data object
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static string StreamDataObject(
            IDataObject parameters, bool xml, bool filter)
        {
            // Same as the four-argument form with a null stylesheet.
            return StreamDataObject(parameters, xml, filter, null);
        }
        public static IPersistentDataObject ReadFromFile(string fileName,
                                               IDataDictionary dataDictionary,
                                               IDataObjectFactory dataObjectFactory,
                                               Assembly fallback // Fallback for resources
                                                                // (embedded resources)
                                               )
        {
            System.IO.Stream stream;
            string resourceLoc = null;
            //
            // Try the following sequence:
            // 1) Access the file
            // 2) Access the embedded resource with exactly that name
            // 3) Access the embeddded resource in that file location in the output dir
            // 4) Access the embeddded resource in the working dir
            //
            try
            {
                // When the file opens, its full path becomes resourceLoc, which the log and error
                // messages below use.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                resourceLoc = new FileInfo(fileName).FullName;
            }
            catch (System.IO.IOException e) when (e is System.IO.FileNotFoundException || e is System.IO.DirectoryNotFoundException)
            {
                // Only missing-file and missing-directory errors fall back to resources; any other
                // exception from the open propagates unchanged.
                if (LogEvent.fileAccess.isOn)
                    Log.LogInfo(LogEvent.fileAccess, "File not found" + fileName, e);
                // Backslashes become forward slashes for the resource lookup, so "cfg\a.apf" is
                // searched as "cfg/a.apf".
                stream = ResourceUtil.GetResourceAsStream(fileName.Replace('\\', '/'), fallback);
                if (stream == null)
                {
                    // ThrowLogFailException always throws, so no null stream reaches the read
                    // below.
                    ThrowLogFailException("Resource: " + fileName + " not found");
                }
                else
                    resourceLoc = ResourceUtil.GetResourceBaseLocation(fileName.Replace('\\', '/'));

            }

            IPersistentDataObject persistent = null;
            try
            {
                if (LogEvent.fileAccess.isOn)
                    Log.LogInfo(LogEvent.fileAccess, "Accessing file " + resourceLoc);

                string brokerContext;
                // The ".apf" check is case-sensitive, so a name ending in ".APF" or ".xml" goes to
                // XML_STREAMER.
                if (fileName.EndsWith(".apf"))
                    brokerContext = "STREAMER";
                else
                    brokerContext = "XML_STREAMER";
                IDataObjectInputStream instream = (IDataObjectInputStream)Broker.GetBroker(brokerContext).CreateInstance("IDataObjectInputStream");

                // Dictionary and factory are set before reading and may be null; the direct cast
                // throws if the reader lacks the control interface.
                IDataObjectInputStreamCtl streamCtrl = (IDataObjectInputStreamCtl)instream;
                streamCtrl.Dictionary = dataDictionary;
                streamCtrl.DataObjectFactory = dataObjectFactory;

                persistent = instream.ReadPersistentDataObject(stream);
            }
            catch (Exception e)
            {
                // Any read error is logged and rethrown as a FailException that wraps the
                // original, so the method never returns null from a failed read.
                ThrowLogFailException("Error in accessing resource: " + resourceLoc, e);
            }
            finally
            {
                // The stream is closed on every path; if closing throws after a read failure, that
                // FailException replaces the read one.
                try
                {
                    if (stream != null)
                        stream.Close();
                }
                catch (Exception e)
                {
                    ThrowLogFailException("Error in closing input stream: " + resourceLoc, e);
                }
            }
            return persistent;
        }

        /// <summary>
        /// Read a data object from a BinaryDataObject
        /// </summary>
        /// <param name="binaryDataObject"></param>
        /// <param name="factory"></param>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        public static IDataObject GetDataObject(
            BinaryDataObject binaryDataObject,
            IDataObjectFactory factory,
            IDataDictionary dictionary
            )
        {
            if (binaryDataObject == null)
                return null;

            MemoryStream stream = new MemoryStream(binaryDataObject.ByteBuffer);
            IDataObject readDataObject = null;

            Broker broker;
            // A null context or alias falls back to "BINARY_STREAMER" and
            // "IDataObjectInputStream", the same values GetBinaryData records.
            string context = binaryDataObject.BrokerContext;
            if (context != null)
                broker = Broker.GetBroker(context);
            else
                broker = Broker.GetBroker("BINARY_STREAMER");
            // A missing broker or an instance that is not an input stream gives a null result
            // rather than an exception.
            if (broker != null)
            {
                string alias = "IDataObjectInputStream";
                string brokeralias = binaryDataObject.BrokerAlias;
                if (brokeralias != null)
                    alias = brokeralias;
                IDataObjectInputStream instream = broker.CreateInstance(alias) as IDataObjectInputStream;

                if (instream != null)
                {
                    IDataObjectInputStreamCtl streamCtrl = instream as IDataObjectInputStreamCtl;
                    // Unlike ReadFromFile, the control interface is optional here; without it the
                    // reader runs with its own dictionary and factory.
                    if (streamCtrl != null)
                    {
                        streamCtrl.Dictionary = dictionary;
                        streamCtrl.DataObjectFactory = factory;
                    }
                    readDataObject = instream.ReadDataObject(stream);
                }
            }

            return readDataObject;
        }

        /// <summary>
        /// Read a data object from a BinaryDataObject
        /// </summary>
        /// <param name="binaryDataObject"></param>
        /// <returns></returns>
        public static IDataObject GetDataObject(
            BinaryDataObject binaryDataObject
            )
        {
            // The null factory and dictionary are handed to the reader's control interface as they
            // are.
            return DAIStreamUtil.GetDataObject(
                binaryDataObject,
                /* factory */ null,
                /* dictionary */ null);
        }

        /// <summary>
        /// Extract serialized data and stick it into a BinaryDataObject
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public static BinaryDataObject GetBinaryData(
            IDataObject dataObject
            )
        {
            // Stays null when the broker or output stream is unavailable, and callers receive that
            // null.
            BinaryDataObject binaryDataObject = null;

            Broker broker = Broker.GetBroker("BINARY_STREAMER");
            if (broker != null)
            {
                IDataObjectOutputStream outstream = broker.CreateInstance
                    ("IDataObjectOutputStream") as IDataObjectOutputStream;
                if (outstream != null)
                {
                    MemoryStream stream = new MemoryStream();
                    outstream.WriteDataObject(stream, dataObject);
                    // ToArray copies only the written bytes, so the buffer is exactly as long as
                    // the serialized object.
                    byte[] buffer = stream.ToArray();
                    binaryDataObject = new BinaryDataObject();
                    binaryDataObject.ByteBuffer = buffer;
                    // These two values let GetDataObject create the reader that matches this
                    // writer.
                    binaryDataObject.BrokerContext = "BINARY_STREAMER";
                    binaryDataObject.BrokerAlias = "IDataObjectInputStream";
                }
            }

            return binaryDataObject;
        }


        #region Exceptions
        /// <summary>
        /// Logs under repositoryAdministration as a user-recoverable error and returns the
        /// exception without throwing it, wrapping t as the inner exception when one is given.
        /// </summary>
        private static FailException LogFailException(string msg, Exception t)
        {
            Log.LogUserRecoverableError(LogEvent.repositoryAdministration, msg, t);
            if (t != null)
                return new FailException(msg, t);
            else
                return new FailException(msg);
        }

        private static void ThrowLogFailException(string msg)
        {
            ThrowLogFailException(msg, null);
        }

        /// <summary>
        /// Always throws, which is why the callers above can treat a call as the end of that path.
        /// </summary>
        private static void ThrowLogFailException(string msg, Exception t)
        {
            throw LogFailException(msg, t);
        }
        #endregion
    }
}
