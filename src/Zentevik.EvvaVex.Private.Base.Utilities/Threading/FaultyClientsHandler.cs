using System;
using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Utilities.Threading;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// Represents the handler for a faulty client
    /// </summary>
    public delegate void FaultyClientsHandler(Delegate clientMethod);
}
