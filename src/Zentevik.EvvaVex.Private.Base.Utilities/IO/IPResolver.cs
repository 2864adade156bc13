using System;
using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;
using System.Net.NetworkInformation;

namespace Zentevik.EvvaVex.Private.Base.Utilities.IO
{
    /// <summary>
    /// All resolve return value.
    /// </summary>
    public enum IPResolveResult : uint
    {
        /// <summary>	Success. </summary>
        Success = 0,
        /// <summary>	Invalid hostname type. </summary>
        InvalidHostName = 1,

        /// <summary>	Type of the interface is not supported. </summary>
        InterfaceNotSupported = 2,
        /// <summary>	Unknown type. </summary>
        Unknown = 3
    }

}
