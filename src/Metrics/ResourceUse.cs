/*
 * Records process memory and timing figures at chosen step counts of a caller's loop and turns
 * them into a text report. A caller starts with FirstSnapshot, calls Snapshot on each step, and
 * then asks for a report through ReportString, ReportToConsole or ReportToLog, each of which first
 * closes the series with EndSnapshot. A snapshot is taken only once the step count reaches the
 * next threshold, so the list holds a sparse series of SnapshotData rows. CreateReport walks that
 * list for each enabled group. It prints raw deltas, per-step deltas against the previous row and
 * the first row, and one start-to-end average.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Zentevik.EvvaVex.Public.Utilities.Base.Native;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
    /// <summary>
    /// Measures the resource usage (memory and time) of the current process over a number of steps.
    /// </summary>
    public sealed class ResourceUse
    {
        // code run at class load time
        static Wall myWall = Wall.RootGetWall("ResourceUse");
        /// <summary>
        /// These defaults are read from myWall once, when the class is first used, with the
        /// fallbacks shown here. Each instance copies them into its own fields below, so the
        /// properties change only that instance.
        /// </summary>
        static bool defaultShowMemoryManagedHeap = Wall.GetBoolean(myWall, "showMemoryManagedHeap", true);
        static bool defaultShowMemoryPrivate = Wall.GetBoolean(myWall, "showMemoryPrivate", true);
        static bool defaultShowMemoryVirtual = Wall.GetBoolean(myWall, "showMemoryVirtual", true);
        static bool defaultShowTimeElapsed = Wall.GetBoolean(myWall, "showTimeElapsed", true);
        static bool defaultShowTimeCpu = Wall.GetBoolean(myWall, "showTimeCpu", true);
        static bool defaultShowTimeHighPerf = Wall.GetBoolean(myWall, "showTimeHighPerf", true);
        /// <summary>
        /// nrIntervals and intervalSteps are two ways to set the snapshot spacing: FirstSnapshot
        /// derives intervalSteps from nrIntervals when it gets a positive step estimate, otherwise
        /// the fixed intervalSteps is used.
        /// </summary>
        static int defaultNrIntervals = Wall.GetInt(myWall, "nrIntervals", 10);
        static int defaultIntervalSteps = Wall.GetInt(myWall, "intervalSteps", 100);

        // instance specifics
        bool showMemoryManagedHeap = defaultShowMemoryManagedHeap;
        bool showMemoryPrivate = defaultShowMemoryPrivate;
        bool showMemoryVirtual = defaultShowMemoryVirtual;
        bool showTimeElapsed = defaultShowTimeElapsed;
        bool showTimeCpu = defaultShowTimeCpu;
        bool showTimeHighPerf = defaultShowTimeHighPerf;
        int nrIntervals = defaultNrIntervals;
        int intervalSteps = defaultIntervalSteps;
        /// <summary>
        /// The Process object caches its figures, so AddSnapshot calls Refresh before each read.
        /// hpt supplies both the raw counter stored in highPerfTicks and the Frequency that turns
        /// it into seconds.
        /// </summary>
        Process myProcess = Process.GetCurrentProcess();
        HighPerformanceTimer hpt = new HighPerformanceTimer();
        /// <summary>
        /// After FirstSnapshot, index 0 holds its row, which is the base for every "against start"
        /// figure in the report.
        /// </summary>
        List<SnapshotData> snapshots = new List<SnapshotData>(20);

        string trackerId;
        string stepName;
        /// <summary>
        /// nextSnapShotStep is the threshold Snapshot waits for, and lastStep is the most recent
        /// step seen. markedLast stops EndSnapshot from adding a closing row more than once.
        /// </summary>
        int nextSnapShotStep;
        int lastStep;
        bool markedLast;

        #region Public Interface

        public ResourceUse(string trackerId, string stepName)
        {
            this.trackerId = trackerId;
            this.stepName = stepName;
        }

        public bool ShowMemoryManagedHeap
        {
            get { return this.showMemoryManagedHeap; }
            set { this.showMemoryManagedHeap = value; }
        }

        public bool ShowMemoryPrivate
        {
            get { return this.showMemoryPrivate; }
            set { this.showMemoryPrivate = value; }
        }

        public bool ShowMemoryVirtual
        {
            get { return this.showMemoryVirtual; }
            set { this.showMemoryVirtual = value; }
        }

        public bool ShowTimeElapsed
        {
            get { return this.showTimeElapsed; }
            set { this.showTimeElapsed = value; }
        }

        public bool ShowTimeCpu
        {
            get { return this.showTimeCpu; }
            set { this.showTimeCpu = value; }
        }

        public bool ShowTimeHighPerf
        {
            get { return this.showTimeHighPerf; }
            set { this.showTimeHighPerf = value; }
        }

        public int NrIntervals
        {
            get { return this.nrIntervals; }
            set { this.nrIntervals = value; }
        }

        /// <summary>
        /// Zero or negative values are ignored, since such a spacing would not move the next
        /// threshold past the current step.
        /// </summary>
        public int IntervalSteps
        {
            get { return this.intervalSteps; }
            set { 
                if( value > 0 )
                    this.intervalSteps = value; 
            }
        }

        /// <summary>
        /// Ceiling division spreads estimatedSteps over nrIntervals: 1000 steps and 10 intervals
        /// give 100, while 1005 give (1005 + 9) / 10 = 101. Clearing the list lets one instance
        /// measure several runs in turn, and the first row at firstStep gives every later figure
        /// its base.
        /// </summary>
        public void FirstSnapshot(int firstStep, int estimatedSteps)
        {
            if (estimatedSteps > 0 && nrIntervals > 0)
                this.intervalSteps = (estimatedSteps + nrIntervals - 1) / nrIntervals;

            this.nextSnapShotStep = firstStep + intervalSteps;

            if (snapshots.Count > 0)
                snapshots.Clear();

            this.lastStep = firstStep;
            this.markedLast = false;
            AddSnapshot(firstStep);
        }

        /// <summary>
        /// Each call records the step for EndSnapshot, but a row is added only when the step
        /// reaches the threshold. The next threshold is counted from the step actually reached:
        /// with intervalSteps 100 and a threshold of 100, a call at step 250 adds a row at 250 and
        /// moves the threshold to 350.
        /// </summary>
        public void Snapshot(int currentStep)
        {
            this.lastStep = currentStep;

            if (currentStep >= nextSnapShotStep)
            {
                AddSnapshot(currentStep);
                nextSnapShotStep = currentStep + intervalSteps;
            }
        }

        /// <summary>
        /// Adds a closing row for the last step seen if it lies beyond the last stored row, so a
        /// run that ends between thresholds still reports its tail. Because of markedLast, later
        /// reports reuse that row instead of adding another. This method reads the last stored row,
        /// so FirstSnapshot must come first.
        /// </summary>
        public void EndSnapshot()
        {
            if (!markedLast)
            {
                this.markedLast = true;
                if (lastStep > 0 && lastStep > snapshots[snapshots.Count - 1].stepCount)
                    AddSnapshot(lastStep);
            }
        }

        /// <summary>
        /// Closes the series before building the text, so every report form includes the final
        /// step.
        /// </summary>
        public String ReportString()
        {
            EndSnapshot();
            return CreateReport();
        }

        public void ReportToConsole()
        {
            Console.WriteLine(ReportString());
        }

        public void ReportToLog(BaseLogEvent logEvent)
        {
            Log.LogInfo(logEvent, ReportString());
        }

        #endregion

        /// <summary>
        /// Only the enabled figures are read, and the others keep their default values in the row.
        /// GC.GetTotalMemory(false) returns the managed heap size without forcing a collection.
        /// </summary>
        private void AddSnapshot(int currentStep)
        {
            myProcess.Refresh();
            SnapshotData snapshotData = new SnapshotData();
            snapshotData.stepCount = currentStep;

            if (showMemoryManagedHeap)
                snapshotData.managedHeap = GC.GetTotalMemory(false);
            if (showMemoryPrivate)
                snapshotData.privateMemory = myProcess.PrivateMemorySize64;
            if (showMemoryVirtual)
                snapshotData.virtualMemory = myProcess.VirtualMemorySize64;
            if (showTimeElapsed)
                snapshotData.timestamp = DateTime.UtcNow;
            if (showTimeCpu)
                snapshotData.cpuTime = myProcess.TotalProcessorTime;
            if (showTimeHighPerf)
                snapshotData.highPerfTicks = hpt.Now;

            snapshots.Add(snapshotData);
        }

        /// <summary>
        /// Memory sections start at row 0, which prints only absolute values. Time sections start
        /// at row 1 because a single timestamp has no duration.
        /// </summary>
        private String CreateReport()
        {
            StringBuilder report = new StringBuilder(5000);
            report.Append("ResourceUse during ").AppendLine(trackerId);

            if (showMemoryManagedHeap || showMemoryPrivate || showMemoryVirtual)
            {
                report.AppendLine("  incremental memory snapshot data:");
                for (int ix = 0; ix < snapshots.Count; ix++)
                    AddMemoryInfo(report, ix);

                report.Append("  normalised incremental average memory delta per ").Append(stepName).AppendLine(" (and against start):");
                for (int ix = 0; ix < snapshots.Count; ix++)
                    AddMemoryInfoNormalised(report, ix);

                report.Append("  total normalised start-end average memory delta per ").Append(stepName).AppendLine(":");
                AddMemoryInfoTotal(report);
            }

            if (showTimeElapsed || showTimeCpu || showTimeHighPerf)
            {
                report.AppendLine("  incremental time snapshot data:");
                for (int ix = 1; ix < snapshots.Count; ix++)
                    AddTimeInfo(report, ix);

                report.Append("  normalised incremental average time per ").Append(stepName).AppendLine(" (and against start):");
                for (int ix = 1; ix < snapshots.Count; ix++)
                    AddTimeInfoNormalised(report, ix);

                report.Append("  total normalised start-end average time per ").Append(stepName).AppendLine(":");
                AddTimeInfoTotal(report);
            }

            return report.ToString();
        }

        private static void AddFormattedDelta(StringBuilder info, long current, long previous)
        {
            AddFormattedDelta(info, current, previous, 1);
        }

        /// <summary>
        /// Integer division truncates toward zero, so a rise of 1000 bytes over 3 steps prints as
        /// 333 bytes per step. The sign is written separately and only the magnitude goes to
        /// Format.ByteKbMbGb. A zero result prints as "+0".
        /// </summary>
        private static void AddFormattedDelta(StringBuilder info, long current, long previous, int nrSteps)
        {
            long delta = (current - previous) / nrSteps;

            if (delta > 0)
                info.Append("+" + Format.ByteKbMbGb(delta));
            else if (delta < 0)
                info.Append("-" + Format.ByteKbMbGb(-delta));
            else
                info.Append("+0");
        }

        /// <summary>
        /// A negative previous or deltaBase means omit. The row shows the absolute value, then
        /// inside parentheses the change since the previous row and the change since the first row,
        /// separated by "; " when both are present.
        /// </summary>
        private static void AddMemoryInfo(StringBuilder info, String whatMemory, long current, long previous, long deltaBase)
        {
            info.Append(whatMemory).Append(Format.ByteKbMbGb(current));

            bool showPrevious = previous >= 0;
            bool showDelta = deltaBase >= 0;

            if (showPrevious || showDelta)
            {
                info.Append(" (");
                if (showPrevious)
                    AddFormattedDelta(info, current, previous);
                if (showDelta)
                {
                    if (showPrevious)
                        info.Append("; ");
                    AddFormattedDelta(info, current, deltaBase);
                }
                info.Append(")");
            }

            info.Append(";");
        }

        /// <summary>
        /// Uses the same -1 convention, and in addition a delta is shown only when its step count
        /// is positive. The first delta is divided by previousSteps and the parenthesised one by
        /// baseSteps, and no absolute value is printed.
        /// </summary>
        private static void AddMemoryInfoNormalised(StringBuilder info, String whatMemory, long current, long previous, long deltaBase, int previousSteps, int baseSteps)
        {
            info.Append(whatMemory);

            bool showPrevious = (previous >= 0 && previousSteps > 0);
            bool showDelta = (deltaBase >= 0 && baseSteps > 0);

            if (showPrevious)
                AddFormattedDelta(info, current, previous, previousSteps);

            if (showDelta)
            {
                info.Append(" (");
                AddFormattedDelta(info, current, deltaBase, baseSteps);
                info.Append(")");
            }

            info.Append(";");
        }

        /// <summary>
        /// Row 0 gets no deltas. Row 1 gets no start delta because its previous row already is the
        /// first row, so the same difference would print twice.
        /// </summary>
        private void AddMemoryInfo(StringBuilder info, int entry)
        {
            info.AppendFormat("{0,9}:", snapshots[entry].stepCount);

            SnapshotData current = snapshots[entry];
            SnapshotData previous = (entry > 0) ? snapshots[entry - 1] : null;
            SnapshotData sampleBase = (entry > 1) ? snapshots[0] : null;

            if (showMemoryManagedHeap)
                AddMemoryInfo(info, " managedHeap: ", current.managedHeap, (previous != null) ? previous.managedHeap : -1, (sampleBase != null) ? sampleBase.managedHeap : -1);

            if (showMemoryPrivate)
                AddMemoryInfo(info, " private: ", current.privateMemory, (previous != null) ? previous.privateMemory : -1, (sampleBase != null) ? sampleBase.privateMemory : -1);

            if (showMemoryVirtual)
                AddMemoryInfo(info, " virtual: ", current.virtualMemory, (previous != null) ? previous.virtualMemory : -1, (sampleBase != null) ? sampleBase.virtualMemory : -1);

            info.AppendLine();
        }

        /// <summary>
        /// Row 0 is skipped because it has no earlier row to divide over. For rows at steps 0, 100
        /// and 250, the row at 250 divides by 150 for the previous delta and by 250 for the start
        /// delta.
        /// </summary>
        private void AddMemoryInfoNormalised(StringBuilder info, int entry)
        {
            if (entry == 0)
                return;

            info.AppendFormat("{0,9}:", snapshots[entry].stepCount);

            SnapshotData current = snapshots[entry];
            SnapshotData previous = snapshots[entry - 1];
            SnapshotData sampleBase = snapshots[0];

            int previousSteps = current.stepCount - previous.stepCount;
            int baseSteps = current.stepCount - sampleBase.stepCount;

            if (showMemoryManagedHeap)
                AddMemoryInfoNormalised(info, " managedHeap: ", current.managedHeap, (previous != null) ? previous.managedHeap : -1, (sampleBase != null) ? sampleBase.managedHeap : -1, previousSteps, baseSteps);

            if (showMemoryPrivate)
                AddMemoryInfoNormalised(info, " private: ", current.privateMemory, (previous != null) ? previous.privateMemory : -1, (sampleBase != null) ? sampleBase.privateMemory : -1, previousSteps, baseSteps);

            if (showMemoryVirtual)
                AddMemoryInfoNormalised(info, " virtual: ", current.virtualMemory, (previous != null) ? previous.virtualMemory : -1, (sampleBase != null) ? sampleBase.virtualMemory : -1, previousSteps, baseSteps);

            info.AppendLine();
        }

        /// <summary>
        /// Needs at least two rows and prints the whole run's step count. For each memory figure it
        /// divides the first-to-last change by that count. The first row is passed in the previous
        /// slot, and the start slot is disabled with -1.
        /// </summary>
        private void AddMemoryInfoTotal(StringBuilder info)
        {
            if (snapshots.Count <= 1)
                return;

            SnapshotData current = snapshots[snapshots.Count - 1];
            SnapshotData sampleBase = snapshots[0];
            int baseSteps = current.stepCount - sampleBase.stepCount;

            info.AppendFormat("{0,9} avg:", baseSteps);

            if (showMemoryManagedHeap)
                AddMemoryInfoNormalised(info, " managedHeap: ", current.managedHeap, sampleBase.managedHeap, -1, baseSteps, -1);

            if (showMemoryPrivate)
                AddMemoryInfoNormalised(info, " private: ", current.privateMemory, sampleBase.privateMemory, -1, baseSteps, -1);

            if (showMemoryVirtual)
                AddMemoryInfoNormalised(info, " virtual: ", current.virtualMemory, sampleBase.virtualMemory, -1, baseSteps, -1);

            info.AppendLine();
        }

        /// <summary>
        /// frequency converts raw counts into seconds: with TimeSpan.TicksPerSecond of 10,000,000,
        /// a difference of 25,000,000 ticks is 2.5 s. The time since the first row comes first in
        /// brackets, then the time since the previous row.
        /// </summary>
        private static void AddTimeInfo(StringBuilder info, String whatTime, long frequency, long current, long previous, long deltaBase)
        {
            double deltaCurrent = (double)(current - previous) / (double)frequency;
            double deltaTotal = (double)(current - deltaBase) / (double)frequency;

            info.Append(whatTime).Append("[").Append(Format.SecMsecNsec(deltaTotal)).Append("] ").Append(Format.SecMsecNsec(deltaCurrent)).Append(";");
        }

        /// <summary>
        /// Both durations are divided by their step counts in floating point, so 2.5 s over 100
        /// steps prints as 0.025 s. Here the per-interval value comes first and the since-start
        /// value follows in parentheses.
        /// </summary>
        private static void AddTimeInfoNormalised(StringBuilder info, String whatTime, long frequency, long current, long previous, long deltaBase, int previousSteps, int baseSteps)
        {
            double deltaCurrent = (double)(current - previous) / (double)frequency;
            double deltaTotal = (double)(current - deltaBase) / (double)frequency;
            deltaCurrent /= previousSteps;
            deltaTotal /= baseSteps;

            info.Append(whatTime).Append(Format.SecMsecNsec(deltaCurrent)).Append(" (").Append(Format.SecMsecNsec(deltaTotal)).Append(");");
        }

        private static void AddTimeInfoNormalised(StringBuilder info, String whatTime, long frequency, long current, long start, int steps)
        {
            double deltaCurrent = (double)(current - start) / (double)frequency;
            deltaCurrent /= steps;

            info.Append(whatTime).Append(Format.SecMsecNsec(deltaCurrent)).Append(";");
        }

        /// <summary>
        /// DateTime ticks and processor-time ticks both use TimeSpan.TicksPerSecond, while the
        /// high-performance counter uses hpt.Frequency.
        /// </summary>
        private void AddTimeInfo(StringBuilder info, int entry)
        {
            if (entry <= 0)
                return;

            info.AppendFormat("{0,9}:", snapshots[entry].stepCount);

            SnapshotData current = snapshots[entry];
            SnapshotData previous = snapshots[entry - 1];
            SnapshotData sampleBase = snapshots[0];

            if (showTimeElapsed)
                AddTimeInfo(info, " elapsed: ", TimeSpan.TicksPerSecond, current.timestamp.Ticks, previous.timestamp.Ticks, sampleBase.timestamp.Ticks);

            if (showTimeCpu)
                AddTimeInfo(info, " cpu: ", TimeSpan.TicksPerSecond, current.cpuTime.Ticks, previous.cpuTime.Ticks, sampleBase.cpuTime.Ticks);

            if (showTimeHighPerf)
                AddTimeInfo(info, " hptElapsed: ", hpt.Frequency, current.highPerfTicks, previous.highPerfTicks, sampleBase.highPerfTicks);

            info.AppendLine();
        }

        private void AddTimeInfoNormalised(StringBuilder info, int entry)
        {
            if (entry <= 0)
                return;

            info.AppendFormat("{0,9}:", snapshots[entry].stepCount);

            SnapshotData current = snapshots[entry];
            SnapshotData previous = snapshots[entry - 1];
            SnapshotData sampleBase = snapshots[0];

            int previousSteps = current.stepCount - previous.stepCount;
            int baseSteps = current.stepCount - sampleBase.stepCount;

            if (showTimeElapsed)
                AddTimeInfoNormalised(info, " elapsed: ", TimeSpan.TicksPerSecond, current.timestamp.Ticks, previous.timestamp.Ticks, sampleBase.timestamp.Ticks, previousSteps, baseSteps);

            if (showTimeCpu)
                AddTimeInfoNormalised(info, " cpu: ", TimeSpan.TicksPerSecond, current.cpuTime.Ticks, previous.cpuTime.Ticks, sampleBase.cpuTime.Ticks, previousSteps, baseSteps);

            if (showTimeHighPerf)
                AddTimeInfoNormalised(info, " hptElapsed: ", hpt.Frequency, current.highPerfTicks, previous.highPerfTicks, sampleBase.highPerfTicks, previousSteps, baseSteps);

            info.AppendLine();
        }

        /// <summary>
        /// Mirrors AddMemoryInfoTotal for the clocks: one line dividing each first-to-last duration
        /// by the total step count, printed only with at least two rows.
        /// </summary>
        private void AddTimeInfoTotal(StringBuilder info)
        {
            if (snapshots.Count <= 1)
                return;

            SnapshotData current = snapshots[snapshots.Count - 1];
            SnapshotData sampleBase = snapshots[0];

            int baseSteps = current.stepCount - sampleBase.stepCount;

            info.AppendFormat("{0,9} avg:", baseSteps);

            if (showTimeElapsed)
                AddTimeInfoNormalised(info, " elapsed: ", TimeSpan.TicksPerSecond, current.timestamp.Ticks, sampleBase.timestamp.Ticks, baseSteps);

            if (showTimeCpu)
                AddTimeInfoNormalised(info, " cpu: ", TimeSpan.TicksPerSecond, current.cpuTime.Ticks, sampleBase.cpuTime.Ticks, baseSteps);

            if (showTimeHighPerf)
                AddTimeInfoNormalised(info, " hptElapsed: ", hpt.Frequency, current.highPerfTicks, sampleBase.highPerfTicks, baseSteps);

            info.AppendLine();
        }

        /// <summary>
        /// One snapshot row. Each figure is filled only when its show flag was set at snapshot
        /// time, and stepCount is the caller's step at which the row was taken.
        /// </summary>
        private class SnapshotData
        {
            internal long managedHeap;
            internal long privateMemory;
            internal long virtualMemory;
            internal long highPerfTicks;
            internal DateTime timestamp;
            internal TimeSpan cpuTime;
            internal int stepCount;
        }
    }
}
