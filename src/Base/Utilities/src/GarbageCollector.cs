using System;
using System.Collections.Generic;
using System.Threading;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Log = Zentevik.EvvaVex.Private.Base.Utilities.Logging.Log;

namespace Zentevik.EvvaVex.Private.Base.Utilities
{
    ///<summary>
    /// Keeps the caches of the process in check and hints the runtime when a garbage collection pays off.
    ///</summary>
    ///<remarks>
    /// <para>
    /// Caches register themselves with <see cref="AddCleanupClass"/> (an <see cref="ICleanup"/>) or with the
    /// <see cref="CleanupCache"/> event. Once <see cref="StartPeriodicGC"/> was called, a timer calls every
    /// registered cleanup class each <see cref="CleanupPeriod"/> in <see cref="CleanupMode.inUse"/> mode.
    /// When someone calls <see cref="ActSoon"/> (e.g. after running out of memory), the next cleanup runs
    /// within <see cref="ActSoonDelay"/>, in <see cref="CleanupMode.inLoad"/> mode, and also raises
    /// <see cref="CleanupCache"/>.
    /// </para>
    /// <para>
    /// The cleanup classes return a hint of how much they released (in KB, or released arrays divided by
    /// <see cref="ArrayToGcHintRatio"/>). These hints are summed by <see cref="SuggestGC(long)"/>; when the
    /// sum reaches <see cref="GcHintThreshold"/> a garbage collection is done.
    /// </para>
    ///</remarks>
    public static class GarbageCollector
    {
        #region Constants

        ///<summary>
        /// The number of released cached arrays that counts as one unit of garbage collection hint.
        ///</summary>
        public const int ArrayToGcHintRatio = 16;

        ///<summary>
        /// The sum of hints (about the KB released) at which a garbage collection is done.
        ///</summary>
        private const long GcHintThreshold = 4096;

        ///<summary>
        /// The time between two periodic cleanups.
        ///</summary>
        private static readonly TimeSpan CleanupPeriod = TimeSpan.FromSeconds(60);

        ///<summary>
        /// The time after which a cleanup asked for by <see cref="ActSoon"/> runs.
        ///</summary>
        private static readonly TimeSpan ActSoonDelay = TimeSpan.FromSeconds(1);

        #endregion

        #region Fields

        ///<summary>
        /// Lock for the static state.
        ///</summary>
        private static readonly object syncRoot = new object();

        ///<summary>
        /// The registered cleanup classes.
        ///</summary>
        private static readonly List<ICleanup> cleanupClasses = new List<ICleanup>(11);

        ///<summary>
        /// The timer of the periodic cleanup; null until <see cref="StartPeriodicGC"/>.
        ///</summary>
        private static Timer periodicTimer;

        ///<summary>
        /// True when <see cref="ActSoon"/> was called after the last cleanup.
        ///</summary>
        private static bool actSoonRequested;

        ///<summary>
        /// The sum of the hints since the last garbage collection.
        ///</summary>
        private static long pendingHints;

        ///<summary>
        /// 1 while a cleanup runs: a timer tick that arrives meanwhile is skipped.
        ///</summary>
        private static int cleanupRunning;

        #endregion

        #region Events

        ///<summary>
        /// Raised when caches should be dropped because the process is under memory load
        /// (a cleanup after <see cref="ActSoon"/>).
        ///</summary>
        public static event EventHandler CleanupCache;

        #endregion

        #region Public methods

        ///<summary>
        /// Starts the periodic cleanup of the registered caches; calling it again has no effect.
        ///</summary>
        public static void StartPeriodicGC()
        {
            lock (syncRoot)
            {
                if (periodicTimer != null)
                {
                    return;
                }
                TimeSpan firstDue = actSoonRequested ? ActSoonDelay : CleanupPeriod;
                periodicTimer = new Timer(OnTimer, null, firstDue, CleanupPeriod);
            }
        }

        ///<summary>
        /// Registers a cache that is cleaned up periodically.
        ///</summary>
        ///<param name="cleanup">The cache</param>
        public static void AddCleanupClass(ICleanup cleanup)
        {
            if (cleanup == null)
            {
                throw new ArgumentNullException("cleanup");
            }
            lock (syncRoot)
            {
                if (!cleanupClasses.Contains(cleanup))
                {
                    cleanupClasses.Add(cleanup);
                }
            }
        }

        ///<summary>
        /// Asks for a cleanup under load soon, instead of at the end of the current period.
        ///</summary>
        public static void ActSoon()
        {
            lock (syncRoot)
            {
                actSoonRequested = true;
                if (periodicTimer != null)
                {
                    periodicTimer.Change(ActSoonDelay, CleanupPeriod);
                }
            }
        }

        ///<summary>
        /// Collects the garbage now and waits for the finalizers it made runnable.
        ///</summary>
        public static void SuggestGC()
        {
            Interlocked.Exchange(ref pendingHints, 0);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        ///<summary>
        /// Adds a hint of how much was released; collects the garbage when the hints since the
        /// last collection reach <see cref="GcHintThreshold"/>.
        ///</summary>
        ///<param name="releasedHint">About the KB that became garbage</param>
        public static void SuggestGC(long releasedHint)
        {
            if (releasedHint <= 0)
            {
                return;
            }
            if (Interlocked.Add(ref pendingHints, releasedHint) >= GcHintThreshold)
            {
                SuggestGC();
            }
        }

        #endregion

        #region Private methods

        ///<summary>
        /// Timer callback: one cleanup of all registered caches.
        ///</summary>
        private static void OnTimer(object state)
        {
            if (Interlocked.CompareExchange(ref cleanupRunning, 1, 0) != 0)
            {
                return;
            }
            try
            {
                Cleanup();
            }
            finally
            {
                Interlocked.Exchange(ref cleanupRunning, 0);
            }
        }

        ///<summary>
        /// Calls every registered cache, in load mode (and raising <see cref="CleanupCache"/>) when
        /// <see cref="ActSoon"/> was called, and passes what they released on to <see cref="SuggestGC(long)"/>.
        ///</summary>
        private static void Cleanup()
        {
            ICleanup[] toClean;
            bool underLoad;
            lock (syncRoot)
            {
                toClean = cleanupClasses.ToArray();
                underLoad = actSoonRequested;
                actSoonRequested = false;
            }

            CleanupMode mode = underLoad ? CleanupMode.inLoad : CleanupMode.inUse;
            long released = 0;
            foreach (ICleanup cleanup in toClean)
            {
                try
                {
                    released += cleanup.Cleanup(mode);
                }
                catch (Exception e)
                {
                    Log.LogInfoAlways(LogEvent.unknown, "Exception during cleanup of " + cleanup.GetType().FullName, e);
                }
            }

            if (underLoad)
            {
                EventHandler handler = CleanupCache;
                if (handler != null)
                {
                    try
                    {
                        handler(null, EventArgs.Empty);
                    }
                    catch (Exception e)
                    {
                        Log.LogInfoAlways(LogEvent.unknown, "Exception in a CleanupCache handler", e);
                    }
                }
            }

            SuggestGC(released);
        }

        #endregion
    }
}
