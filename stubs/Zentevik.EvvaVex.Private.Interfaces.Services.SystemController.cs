// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Services.SystemController:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Services.SystemController
{
    /// <summary>The system controller's registration of components (reached as a remoting proxy).</summary>
    public partial interface IRegisterComponent
    {
        void RegisterComponent(object component, object context);
    }
}
