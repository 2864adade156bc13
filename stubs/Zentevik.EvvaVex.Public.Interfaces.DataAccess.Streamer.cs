// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer:
// only the members this library calls, declared in the shape its callers use.
using System;
using System.IO;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Streamer
{
    /// <summary>Common streaming switch: whether bulk data is streamed too.</summary>
    public partial interface IStreamSettings
    {
        bool IsStreamingIBulkData { set; }
    }

    /// <summary>Reads data objects from a stream.</summary>
    public partial interface IDataObjectInputStream
    {
        bool IsStreamingIBulkData { set; }

        IDataDictionary Dictionary { set; }

        IDataObject ReadDataObject(Stream stream);

        IPersistentDataObject ReadPersistentDataObject(Stream stream);

        IHierarchicalDataObject ReadHierarchicalDataObject(Stream stream);
    }

    /// <summary>Settings of a data object input stream.</summary>
    public partial interface IDataObjectInputStreamCtl
    {
        IDataDictionary Dictionary { set; }

        IDataObjectFactory DataObjectFactory { set; }
    }

    /// <summary>Reads an array of data objects from a stream.</summary>
    public partial interface IDataObjectArrayStreamReader
    {
        IDataObjectArray ReadDataObjectArray(Stream stream);
    }

    /// <summary>Reads data objects from a text reader.</summary>
    public partial interface IDataObjectInputTextReader
    {
        IDataDictionary Dictionary { set; }

        IDataObject ReadHierarchicalDataObject(TextReader reader);
    }

    /// <summary>Writes data objects to a stream.</summary>
    public partial interface IDataObjectOutputStream
    {
        void WriteDataObject(Stream outStream, IDataObject dataObject);

        void WriteHierarchicalDataObject(Stream outStream, IHierarchicalDataObject dataObject);

        void WritePersistentDataObject(Stream outStream, IPersistentDataObject dataObject);
    }

    /// <summary>Settings of a data object output stream.</summary>
    public partial interface IDataObjectOutputStreamCtl : IDataObjectOutputStream
    {
        IDataDictionary Dictionary { set; }

        bool IsUsingHexForBulk { set; }

        bool IsWritingAttributeNames { set; }

        bool IsWritingDICOMRepresentation { set; }
    }

    /// <summary>Further settings of a data object output stream.</summary>
    public partial interface IDataObjectOutputStreamSettings
    {
        bool IsWritingRepresentation { set; }

        bool IsWritingTagNumber { set; }
    }

    /// <summary>Settings of an XML data object writer.</summary>
    public partial interface IDataObjectOutputXMLWriter
    {
        string StyleSheet { set; }

        bool IsWritingDTD { set; }
    }

    /// <summary>Writes data objects to a text writer.</summary>
    public partial interface IDataObjectOutputTextWriter
    {
        void WriteDataObject(TextWriter writer, IDataObject dataObject);
    }

    /// <summary>Writes an array of data objects.</summary>
    public partial interface IDataObjectArrayStreamWriter
    {
        void WriteDataObjectArray(Stream outStream, IDataObjectArray dataObjects);

        void WriteDataObjectArray(TextWriter writer, IDataObjectArray dataObjects);
    }
}
