// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Log.Service:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Log.Service
{
    /// <summary>Kind of a log entry.</summary>
    public enum EventType
    {
        Informative = 0,
    }
}
