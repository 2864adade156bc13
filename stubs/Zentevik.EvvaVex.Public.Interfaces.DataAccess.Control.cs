// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Control:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.Control
{
    /// <summary>Keeps this namespace present; the library imports it.</summary>
    internal static class NamespaceMarker
    {
    }
}
