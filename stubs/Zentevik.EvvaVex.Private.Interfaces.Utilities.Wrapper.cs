// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper
{
    /// <summary>Creates one wrapper instance.</summary>
    public delegate object CreateObjectInstance();

    /// <summary>Generates .NET wrappers for COM objects.</summary>
    public partial interface IWrapperGenerator
    {
        CreateObjectInstance GetWrapperFor(object comObject, string wrapperTypeHint);
    }

    /// <summary>Marks a .NET wrapper around a (COM) object.</summary>
    public partial interface IDotnetWrapper
    {
    }

}
