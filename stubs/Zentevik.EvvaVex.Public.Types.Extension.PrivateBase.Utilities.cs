// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Types.Extension.PrivateBase.Utilities:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Types.Extension.PrivateBase.Utilities
{
    /// <summary>Keeps this namespace present; the library imports it.</summary>
    internal static class NamespaceMarker
    {
    }
}
