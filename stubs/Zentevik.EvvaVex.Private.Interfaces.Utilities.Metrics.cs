// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics
{
    /// <summary>A source of diagnostic text shown in the cockpit.</summary>
    public partial interface ICockpitInfoProvider
    {
        string ShortName { get; }
        string LongName { get; }
        bool HasDetails { get; }
        bool CanReset { get; }
        string Info(bool details);
        void Reset();
    }

    /// <summary>CPU time used by the current process, in milliseconds.</summary>
    public partial interface ICpuUsage
    {
        double CurrentKernelTime { get; }
        double CurrentCpuTime { get; }
    }

}
