// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Dicom.Access:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Dicom.Access
{
    public partial interface IDICOMAssociateDescriptor
    {
        /// <summary>The AE title of the called application entity.</summary>
        string CalledAETitle { get; }

        /// <summary>The TCP/IP address (URL) of the peer.</summary>
        string TCPIPAddressURL { get; }

        /// <summary>The host name of the peer.</summary>
        string PeerHostName { get; }
    }

}
