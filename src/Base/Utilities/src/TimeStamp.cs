using System;
using System.Diagnostics;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// Time stamps with a finer resolution than the system clock: the system time taken at a
    /// synchronisation point plus the time elapsed since then, measured by the high resolution
    /// performance counter (<see cref="Stopwatch"/>).
    ///</summary>
    ///<remarks>
    /// The system clock itself only advances every 10-16 ms on Windows, which makes it useless for
    /// timing traces such as "HH:mm:ss.fff". The stamps are resynchronised with the system clock
    /// every <see cref="SynchronisationInterval"/>, so changes of the system time are followed.
    ///</remarks>
    public static class TimeStamp
    {
        #region Fields

        ///<summary>
        /// Time after which the stamps are resynchronised with the system clock.
        ///</summary>
        private static readonly TimeSpan SynchronisationInterval = TimeSpan.FromSeconds(10);

        ///<summary>
        /// The synchronisation interval in performance counter ticks.
        ///</summary>
        private static readonly long synchronisationCounterTicks = (long)(SynchronisationInterval.TotalSeconds * Stopwatch.Frequency);

        ///<summary>
        /// The current synchronisation point; replaced as a whole, so readers always see a consistent pair.
        ///</summary>
        private static SynchronisationPoint synchronisationPoint = new SynchronisationPoint();

        #endregion

        #region Properties

        ///<summary>
        /// The current date and time, expressed as the local time.
        ///</summary>
        public static DateTime Now
        {
            get { return UtcNow.ToLocalTime(); }
        }

        ///<summary>
        /// The current date and time, expressed as Coordinated Universal Time (UTC).
        ///</summary>
        public static DateTime UtcNow
        {
            get
            {
                long counter = Stopwatch.GetTimestamp();
                SynchronisationPoint point = synchronisationPoint;
                long elapsedCounterTicks = counter - point.Counter;
                if (elapsedCounterTicks < 0 || elapsedCounterTicks >= synchronisationCounterTicks)
                {
                    point = new SynchronisationPoint();
                    synchronisationPoint = point;
                    elapsedCounterTicks = counter - point.Counter;
                    if (elapsedCounterTicks < 0)
                    {
                        elapsedCounterTicks = 0;
                    }
                }
                long elapsedTicks = (long)(elapsedCounterTicks * ((double)TimeSpan.TicksPerSecond / Stopwatch.Frequency));
                return point.Utc.AddTicks(elapsedTicks);
            }
        }

        #endregion

        #region SynchronisationPoint

        ///<summary>
        /// A system time and the performance counter value read at the same moment.
        ///</summary>
        private sealed class SynchronisationPoint
        {
            internal readonly DateTime Utc;
            internal readonly long Counter;

            internal SynchronisationPoint()
            {
                Utc = DateTime.UtcNow;
                Counter = Stopwatch.GetTimestamp();
            }
        }

        #endregion
    }
}
