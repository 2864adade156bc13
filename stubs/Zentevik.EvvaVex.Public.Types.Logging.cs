// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types.Logging:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Types.Logging
{
    /// <summary>Keeps this namespace present; the library imports it.</summary>
    internal static class NamespaceMarker
    {
    }
}
