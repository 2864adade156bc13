using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;

using System;
using System.Runtime.Remoting;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// RemoveTargetDelegate is raised if connection with the server is broken
    /// </summary> 
    /// <param name="sender">The sender.</param>
    public delegate void RemoveTargetDelegate(object sender, Delegate target);
}
