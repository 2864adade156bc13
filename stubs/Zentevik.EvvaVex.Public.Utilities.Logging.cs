// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Utilities.Logging:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Utilities.Logging
{
    /// <summary>The parts of the system that log messages with predefined texts.</summary>
    public enum Originator
    {
        /// <summary>The network of the system.</summary>
        SystemNetwork = 1,
    }
}
