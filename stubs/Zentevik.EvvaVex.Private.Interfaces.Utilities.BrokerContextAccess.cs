// Stand-in for the platform's IBrokerContext (namespace Zentevik.EvvaVex.Private.Interfaces.Utilities):
// only the members this library calls.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities
{
    /// <summary>An object that creates its parts through a named broker context.</summary>
    public partial interface IBrokerContext
    {
        /// <summary>Name of the broker context used (null: the default context).</summary>
        string BrokerContext { get; set; }
    }
}
