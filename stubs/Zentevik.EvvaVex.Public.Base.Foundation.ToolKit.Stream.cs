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
            throw new NotImplementedException("stand-in: read a data object from its text form");
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromTextString(string textString, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: read a hierarchical data object from its text form");
        }

        public static string WriteDataObjectToTextString(IDataObject dataObject, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: write a data object in text form");
        }

        public static string WriteHierarchicalDataObjectToTextString(IHierarchicalDataObject dataObject, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: write a hierarchical data object in text form");
        }

        public static string WritePersistentDataObjectToTextString(IPersistentDataObject dataObject, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: write a persistent data object in text form");
        }
    }

    /// <summary>Converts data objects to and from the platform's XML form.</summary>
    public static class DataObjectXMLStream
    {
        public static IDataObject ReadDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: read a data object from its XML form");
        }

        public static IHierarchicalDataObject ReadHierarchicalDataObjectFromXMLString(string xmlString, IDataDictionary dictionary)
        {
            throw new NotImplementedException("stand-in: read a hierarchical data object from its XML form");
        }

        public static string WriteDataObjectToXMLString(IDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            throw new NotImplementedException("stand-in: write a data object in XML form");
        }

        public static string WriteHierarchicalDataObjectToXMLString(IHierarchicalDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            throw new NotImplementedException("stand-in: write a hierarchical data object in XML form");
        }

        public static string WritePersistentDataObjectToXMLString(IPersistentDataObject dataObject, IDataDictionary dictionary, string stylesheet)
        {
            throw new NotImplementedException("stand-in: write a persistent data object in XML form");
        }
    }
}
