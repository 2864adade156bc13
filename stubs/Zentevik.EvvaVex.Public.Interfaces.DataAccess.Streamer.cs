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
        bool IsStreamingIBulkData { get; set; }
    }

    /// <summary>Reads data objects from a stream.</summary>
    public partial interface IDataObjectInputStream
    {
        bool IsStreamingIBulkData { get; set; }

        IDataDictionary Dictionary { get; set; }

        IDataObject ReadDataObject(Stream stream);

        IPersistentDataObject ReadPersistentDataObject(Stream stream);

        IHierarchicalDataObject ReadHierarchicalDataObject(Stream stream);
    }

    /// <summary>Settings of a data object input stream.</summary>
    public partial interface IDataObjectInputStreamCtl
    {
        IDataDictionary Dictionary { get; set; }

        IDataObjectFactory DataObjectFactory { get; set; }
    }

    /// <summary>Reads an array of data objects from a stream.</summary>
    public partial interface IDataObjectArrayStreamReader
    {
        IDataObjectArray ReadDataObjectArray(Stream stream);
    }

    /// <summary>Reads data objects from a text reader.</summary>
    public partial interface IDataObjectInputTextReader
    {
        IDataDictionary Dictionary { get; set; }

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
        IDataDictionary Dictionary { get; set; }

        bool IsUsingHexForBulk { get; set; }

        bool IsWritingAttributeNames { get; set; }

        bool IsWritingDICOMRepresentation { get; set; }
    }

    /// <summary>Further settings of a data object output stream.</summary>
    public partial interface IDataObjectOutputStreamSettings
    {
        bool IsWritingRepresentation { get; set; }

        bool IsWritingTagNumber { get; set; }
    }

    /// <summary>Settings of an XML data object writer.</summary>
    public partial interface IDataObjectOutputXMLWriter
    {
        string StyleSheet { get; set; }

        bool IsWritingDTD { get; set; }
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
