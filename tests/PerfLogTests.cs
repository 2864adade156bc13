/*
 * Checks that the PerfLog loggers write begin, end and event records under their own performance
 * events and keep statistics for the cockpit. The static constructor initialises the bootstrap and
 * turns on statistics and events 70010.5 to 70010.9 before PerfLog is first used. TraceLines keeps
 * only traced lines containing the run's GUID, so lines from other tests are ignored. The class
 * joins the "Logging settings" collection, so xUnit does not run it in parallel with other members
 * of that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Logging settings")]
    public class PerfLogTests
    {
        /// <summary>Collects the lines written to System.Diagnostics.Trace (where the LogWriterInt stand-in writes) that hold a marker.</summary>
        private sealed class TraceLines : TraceListener
        {
            /// <summary>
            /// Only messages containing this text are kept.
            /// </summary>
            private readonly string marker;
            internal readonly List<string> lines = new List<string>();

            internal TraceLines(string marker)
            {
                this.marker = marker;
                // Registering here and removing in Dispose ties the capture to the using block
                // around each test.
                Trace.Listeners.Add(this);
            }

            public override void Write(string message)
            {
                // Write is routed to WriteLine so both go through the same filter. A message split
                // over several Write calls is matched piece by piece.
                WriteLine(message);
            }

            public override void WriteLine(string message)
            {
                if (message != null && message.Contains(marker))
                {
                    // Additions are locked because a listener can be called from several threads
                    // at once.
                    lock (lines)
                    {
                        lines.Add(message);
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                Trace.Listeners.Remove(this);
                base.Dispose(disposing);
            }
        }

        /// <summary>Switches the performance log events on (70010.5-9: system, process, service, application, component) before PerfLog starts, with its statistics.</summary>
        static PerfLogTests()
        {
            // Asserting the result makes a failed setup fail here rather than in a later, less
            // clear assertion.
            Assert.True(BootStrap.Init());
            Wall.RootGetCreateWall("PerfLog").Put("Statistics", true);
            Wall logging = Wall.RootGetCreateWall("Logging");
            for (int id = 5; id <= 9; id++)
            {
                logging.Put("70010." + id, true);
            }
            BaseLogEvent.TouchAllLogEvent = true;
        }

        [Fact]
        public void Loggers_WriteBeginEndAndEventRecords_AndKeepStatisticsForTheCockpit()
        {
            string run = Guid.NewGuid().ToString("N");
            using (var trace = new TraceLines(run))
            {
                // ActionBegin returns the Stopwatch that ActionEnd needs, and the end record
                // carries "Elapsed: ", so each End must receive the watch from its Begin.
                Stopwatch watch = PerfLog.Application.ActionBegin(null, "App" + run, PerfLog.Application.Action.Create, "window", false);
                PerfLog.Application.ActionEnd(null, watch, "App" + run, PerfLog.Application.Action.Create, "window");
                PerfLog.Component.Event(null, "Comp" + run, "Connected");
                watch = PerfLog.Process.ActionBegin("Proc" + run, PerfLog.Process.Action.Register, "pid", false);
                PerfLog.Process.ActionEnd(watch, "Proc" + run, PerfLog.Process.Action.Register, "pid");
                PerfLog.Service.Event(null, "Svc" + run, PerfLog.Service.Action.Start);
                PerfLog.System.Event("Sys" + run, PerfLog.System.Action.Start);
                PerfLog.ScenarioBegin("Scn" + run);
                PerfLog.ScenarioEnd("Scn" + run);

                // A record holds the event id, then $> for a begin, $< for an end or $= for a
                // single event, then the activity, the name and the action. The Create action is
                // written as CreateApplication.
                Assert.Contains(trace.lines, l => l.Contains(" 70010.8 $> SCENARIO_ACTIVITY App" + run + " CreateApplication window"));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.8 $< SCENARIO_ACTIVITY App" + run + " CreateApplication window") && l.Contains("Elapsed: "));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.9 $= SCENARIO_ACTIVITY Comp" + run + " Connected @@"));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.6 $> SCENARIO_ACTIVITY Proc" + run + " RegisterProcess pid"));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.7 $= SCENARIO_ACTIVITY Svc" + run + " StartService @@"));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.5 $= SCENARIO_ACTIVITY Sys" + run + " StartSystem @@"));
                // Scenario records come under 70010.11 and carry only the scenario name.
                Assert.Contains(trace.lines, l => l.Contains(" 70010.11 $> SCENARIO Scn" + run));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.11 $< SCENARIO Scn" + run));
            }

            // Statistics are found by the provider's short name; Single fails if no provider, or
            // more than one, is registered as PerfLog.
            string statistics = PublishedCockpitInfoProviders.GetAllProviders().Single(p => p.ShortName == "PerfLog").Info(false);
            Assert.Contains("; Begin; App" + run + "; CreateApplication; window", statistics);
            Assert.Contains("; Event; Comp" + run + "; Connected", statistics);
            // The scenario end is listed with System as its source, and End is padded to the width
            // of Begin and Event.
            Assert.Contains("; End  ; System; ScenarioEnd; Scn" + run, statistics);
        }

        [Fact]
        public void ContextLoggers_WriteUnderTheirOwnPerformanceEvent()
        {
            string run = Guid.NewGuid().ToString("N");
            using (var trace = new TraceLines(run))
            {
                // Each ContextLogger writes under its owning logger's event: 6 for process, 7 for
                // service, 9 for component.
                PerfLog.Process.ContextLogger.Event(null, "Proc" + run, "Ready");
                PerfLog.Service.ContextLogger.Event(null, "Svc" + run, "Ready");
                PerfLog.Component.ContextLogger.Event(null, "Comp" + run, "Ready");

                Assert.Contains(trace.lines, l => l.Contains(" 70010.6 $= SCENARIO_ACTIVITY Proc" + run));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.7 $= SCENARIO_ACTIVITY Svc" + run));
                Assert.Contains(trace.lines, l => l.Contains(" 70010.9 $= SCENARIO_ACTIVITY Comp" + run));
            }
        }
    }
}
