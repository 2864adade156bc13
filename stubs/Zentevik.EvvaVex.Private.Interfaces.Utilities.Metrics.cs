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

    /// <summary>
    /// Stand-in for the platform's CPU usage component (broker alias "ICPUUsage"): the CPU times
    /// of the current process, read from <see cref="System.Diagnostics.Process"/>.</summary>
    public sealed class CpuUsage : ICpuUsage
    {
        /// <summary>Time spent in the kernel, in milliseconds.</summary>
        public double CurrentKernelTime
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().PrivilegedProcessorTime.TotalMilliseconds; }
        }

        /// <summary>Total CPU time (user and kernel), in milliseconds.</summary>
        public double CurrentCpuTime
        {
            get { return System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime.TotalMilliseconds; }
        }
    }

}
