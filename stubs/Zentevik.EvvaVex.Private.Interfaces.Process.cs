// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Process:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Process
{
    public partial interface IDICOM2PIIMProcessor
    {
    }

    /// <summary>Creates components by UCL, alias, class name or COM class id.</summary>
    public partial interface IFactory
    {
        object CreateInstance(string ucl);
        object CreateInstanceViaClassBroker(string ucl);
        object CreateInstanceViaProcessBroker(string alias);
        object CreateInstanceViaReflection(string className);
        object CreateInstanceViaCom(string comClassID);
        object CreateInstanceViaComInProcess(string comClassID);
        object CreateInstanceViaComOutOfProcess(string comClassID);
    }

    public partial interface IPIIM2DICOMProcessor
    {
    }

}
