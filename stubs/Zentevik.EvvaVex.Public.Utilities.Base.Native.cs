// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Public.Utilities.Base.Native:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Public.Utilities.Base.Native
{
    /// <summary>High resolution timer. Stand-in: backed by System.Diagnostics.Stopwatch.</summary>
    public class HighPerformanceTimer
    {
        /// <summary>Current tick count.</summary>
        public long Now
        {
            get { return System.Diagnostics.Stopwatch.GetTimestamp(); }
        }

        /// <summary>Ticks per second.</summary>
        public long Frequency
        {
            get { return System.Diagnostics.Stopwatch.Frequency; }
        }
    }
}
