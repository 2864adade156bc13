using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	/// <summary>
	/// Helper class that stores the data about timespans of wall-clock and CPU-time.
	/// </summary>
    public class TimeSpans
    {
		private long time;    // timespan in milliseconds
		private long kernel;  // CPU timespan of process (kernel mode only) in milliseconds
        private long cpu;     // CPU timespan of process (user + kernel mode) in milliseconds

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
        /// Initializes member varibles <c>time</c>, <c>kernel</c> and <c>cpu</c> to zero.
		/// </summary>
        public TimeSpans()
		{
			// Add and Subtract start from this constructor and then set all three fields.
			this.time = 0;
			this.kernel = 0;
            this.cpu = 0;
        }

        /// <summary>
        /// Initializes member varibles <c>time</c>, <c>kernel</c> and <c>cpu</c> by difference betwwen
        /// from and to time instance.
        /// </summary>
        public TimeSpans(Times from, Times to)
        {
            // Later to minus earlier from gives positive spans. kernel and cpu are zero on both
            // sides when Times had no ICpuUsage, so those spans are zero too.
            this.time = to.Time - from.Time;
            this.kernel = to.KernelTime - from.KernelTime;
            this.cpu = to.CPUTime - from.CPUTime;
        }

        /// <summary>
        /// Initializes member varibles <c>time</c>, <c>kernel</c> and <c>cpu</c> by difference betwwen
        /// from time instance and current time instance.
        /// </summary>
        public static TimeSpans TillNow(Times from)
        {
            // The end reading is taken at the moment of this call.
            return new TimeSpans(from, Times.Now());
        }

        /// <summary>
        /// Adds two timespans and returns a refenrece to a new TimeSpan instance.
        /// </summary>
        public virtual TimeSpans Add(TimeSpans timeSpans)
        {
            // Returns a new instance; neither operand changes. Fields of the argument are read
            // directly, so a null argument throws NullReferenceException.
            TimeSpans result = new TimeSpans();
            result.time = this.time + timeSpans.time;
            result.cpu = this.cpu + timeSpans.cpu;
            result.kernel = this.kernel + timeSpans.kernel;

            return result;
        }

        /// <summary>
        /// Subtracts two timespans and returns a refenrece to a new TimeSpan instance.
        /// </summary>
        public virtual TimeSpans Subtract(TimeSpans timeSpans)
        {
            TimeSpans result = new TimeSpans();
            result.time = this.time - timeSpans.time;
            result.cpu = this.cpu - timeSpans.cpu;
            result.kernel = this.kernel - timeSpans.kernel;

            return result;
        }

		/// <summary>
		/// Converts the timespans represented by this instance to a <c>string</c>.
		/// </summary>
        public override string ToString()
        {
            // Same layout as Times.ToString.
            return "time: " + time + " ms" + "  kernel time: " + kernel + " ms" + "  cpu time: " + cpu + " ms";
        }
    }
}
