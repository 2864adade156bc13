// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Interfaces.Log:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.Log
{
    public partial interface ILogging
    {
        /// <summary>Stores one log entry, already formatted as a line, in the repository.</summary>
        void Write(string entry);
    }

}
