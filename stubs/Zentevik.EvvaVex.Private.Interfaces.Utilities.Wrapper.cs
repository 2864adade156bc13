// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Wrapper
{
    public partial interface IWrapperGenerator
    {
    }

}
