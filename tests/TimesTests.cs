/*
 * Measures a 120 ms busy loop with Times and TimeSpans and checks the elapsed, CPU and kernel
 * times and that Add and Subtract work field by field.
 */
using System.Diagnostics;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Metrics;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TimesTests
    {
        [Fact]
        public void TillNow_MeasuresElapsedAndCpuTimeFromTheFactorysCpuUsage()
        {
            Times from = Times.Now();
            // The process has already used CPU time before the measurement starts.
            Assert.True(from.CPUTime > 0);
            Stopwatch watch = Stopwatch.StartNew();
            // A busy loop, unlike a sleep, makes CPU time grow along with wall time.
            while (watch.ElapsedMilliseconds < 120)
            {
                // keep the processor busy
            }

            TimeSpans spent = TimeSpans.TillNow(from);
            Assert.InRange(spent.Time, 100, 10000);
            // The lower bound of 50 of the 120 busy ms allows for time spent off the processor.
            Assert.InRange(spent.CPUTime, 50, 10000);
            Assert.InRange(spent.KernelTime, 0, spent.CPUTime);

            TimeSpans twice = spent.Add(spent);
            Assert.Equal(2 * spent.Time, twice.Time);
            Assert.Equal(2 * spent.CPUTime, twice.CPUTime);
            // Subtracting the same span twice from its double gives zero.
            Assert.Equal(0, twice.Subtract(spent).Subtract(spent).CPUTime);
        }
    }
}
