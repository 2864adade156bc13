// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types.DataAccess.DataObject:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Types.DataAccess.DataObject
{
    /// <summary>
    /// A data object in binary streamed form, with the broker context and alias of the
    /// input stream that reads it back.
    /// </summary>
    [Serializable]
    public class BinaryDataObject
    {
        /// <summary>The streamed bytes.</summary>
        public byte[] ByteBuffer { get; set; }

        /// <summary>Broker context of the streamer that reads the bytes back.</summary>
        public string BrokerContext { get; set; }

        /// <summary>Broker alias of the input stream that reads the bytes back.</summary>
        public string BrokerAlias { get; set; }
    }
}
