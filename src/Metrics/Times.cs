using System;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{

	/// <summary>
    /// Helper class that stores the data about current wall-clock and CPU-time.
	/// </summary>
    public class Times
    {
		/// <summary>
		/// Set once by the static constructor; may stay null.
		/// </summary>
		private static ICpuUsage cpuUsage;

		private long time;    // current time in milliseconds
		private long kernel;  // current CPU time of process (kernel mode only) in milliseconds
        private long cpu;     // current CPU time of process (user + kernel mode) in milliseconds

        /// <summary>
        /// Accessor methods to instance varible time. (Invoked implicitly by clients).
        /// </summary>
        public virtual long Time
        {
            get { return time; }
        }

        /// <summary>
        /// Accessor methods to instance varible kernel. (Invoked implicitly by clients).
        /// </summary>
        public virtual long KernelTime
        {
            get { return kernel; }
        }

        /// <summary>
        /// Accessor methods to instance varible cpu. (Invoked implicitly by clients).
        /// </summary>
        public virtual long CPUTime
        {
            get { return cpu; }
        }

        /// <summary>
        /// Initializes member varibles <c>time</c>, <c>kernel</c> and <c>cpu</c>.
        /// </summary>
        private Times()
        {
            // Built from local time, so a difference of two Time values includes any change of the
            // local UTC offset between the readings.
            time = (DateTime.Now.Ticks - (new DateTime(1970, 1, 1)).Ticks) / TimeSpan.TicksPerMillisecond;

            // Without an ICpuUsage, kernel and cpu stay 0.
            if (cpuUsage != null)
            {
                kernel = (long)cpuUsage.CurrentKernelTime;
                cpu = (long)cpuUsage.CurrentCpuTime;
            }
        }

        /// <summary>
        /// Factory method that creates an class instance of typeof(Times).
        /// </summary>
        /// <returns>Returns typeof(Times) object.</returns>
        public static Times Now()
        {
            // Each call takes a fresh reading; the instance never changes afterwards.
            return new Times();
        }

        /// <summary>
        /// Converts the time, the kernel time or the CPU time represented by this instance to a <c>string</c>.
        /// </summary>
        /// <returns>A <c>string</c> that represents the time, the kernel time or the CPU time</returns>
        public override string ToString()
        {
            return "time: " + time + " ms" + "  kernel time: " + kernel + " ms" + "  cpu time: " + cpu + " ms";
        }

		static Times()
		{
			// Runs once before first use, so a missing provider is logged only once per process.
			cpuUsage = Factory.CreateICPUUsage();
			if (cpuUsage == null)
			{
				Log.LogDebug(LogEvent.timing, "ICpuUsage not found");
			}
		}
	}
}
