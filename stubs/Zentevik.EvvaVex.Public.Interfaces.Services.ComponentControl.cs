// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Services.ComponentControl
{
    /// <summary>The life-cycle state of a controlled component.</summary>
    public enum ComponentState
    {
        CREATED = 0,
        INITIALIZED = 1,
        ACTIVATED = 2,
    }
}
