// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections.Generic
{
    /// <summary>A set that keeps its elements in insertion order.</summary>
    public partial interface IOrderedSet<T> : System.Collections.Generic.IList<T>
    {
    }

    /// <summary>A set of values (no duplicates).</summary>
    public partial interface ISet<T> : System.Collections.Generic.ICollection<T>
    {
    }

}
