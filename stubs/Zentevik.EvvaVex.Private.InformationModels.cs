// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.InformationModels:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.InformationModels
{
    public partial interface IPkgDataDictionaryFactory
    {
    }

}
