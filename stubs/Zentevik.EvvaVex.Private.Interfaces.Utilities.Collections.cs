// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections
{
    /// <summary>A pool of arrays of one element type, reached without knowing that type.</summary>
    public partial interface IArrayCache
    {
        Array Alloc(int size);
        void Free(ref Array array);
        void Resize(ref Array array, int size);
    }

    public partial interface ISelection<T>
    {
    }

    public partial interface ISelectionReactivation
    {
    }

}
