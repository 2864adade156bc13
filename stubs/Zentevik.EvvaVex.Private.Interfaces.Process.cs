// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Process:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Process
{
    public partial interface IDICOM2PIIMProcessor
    {
    }

    public partial interface IFactory
    {
    }

    public partial interface IPIIM2DICOMProcessor
    {
    }

}
