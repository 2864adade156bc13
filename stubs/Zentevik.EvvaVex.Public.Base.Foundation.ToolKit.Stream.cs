// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream:
// only the members this library calls, declared in the shape its callers use.
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Stream
{
    /// <summary>Converts data objects to and from the platform's text form.</summary>
    public static class DataObjectTextStream
    {
        public static IDataObject ReadDataObjectFromTextString(string textString, IDataDictionary dictionary, bool skipBulk)
        {
            DataObjectTextStreamer streamer = new DataObjectTextStreamer();
            streamer.IsStreamingIBulkData = !skipBulk;
            return streamer.ReadFromString(textString, dictionary);
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextString(string textString, IDataDictionary dictionary)
        {
            return DataObjectStreamer.AsHierarchical(new DataObjectTextStreamer().ReadFromString(textString, dictionary));
        }

        public static string WriteDataObjectToTextString(IDataObject dataObject, IDataDictionary dictionary)
        {
            return new DataObjectTextStreamer().WriteToString(dataObject, dictionary, false);
        }

        public static string WriteHierarchicalDataObjectToTextString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
        {
            return new DataObjectTextStreamer().WriteToString(dataObject, dictionary, true);
        }

        public static string WritePersistentDataObjectToTextString(IPersistentDataObject dataObject, IDataDictionary dictionary)
        {
            return new DataObjectTextStreamer().WriteToString(dataObject, dictionary, true);
        }
    }

    /// <summary>Converts data objects to and from the platform's XML form.</summary>
    public static class DataObjectXMLStream
    {
        private static DataObjectXMLStreamer XmlStreamer(string stylesheet)
        {
            DataObjectXMLStreamer streamer = new DataObjectXMLStreamer();
            streamer.StyleSheet = stylesheet;
            return streamer;
        }

        public static IDataObject ReadDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            return new DataObjectXMLStreamer().ReadFromString(xmlString, dictionary);
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            return DataObjectStreamer.AsHierarchical(new DataObjectXMLStreamer().ReadFromString(xmlString, dictionary));
        }

        public static string WriteDataObjectToXMLString(IDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            return XmlStreamer(stylesheet).WriteToString(dataObject, dictionary, false);
        }

        public static string WriteHierarchicalDataObjectToXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            return XmlStreamer(stylesheet).WriteToString(dataObject, dictionary, true);
        }

        public static string WritePersistentDataObjectToXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            return XmlStreamer(stylesheet).WriteToString(dataObject, dictionary, true);
        }
    }
}
