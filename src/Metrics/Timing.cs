/*
 * Collects repeated timings of a code section from Start/Stop pairs: wall-clock time always, and
 * CPU and kernel time only while the timing log event is on. Stop folds each interval into running
 * minimum, maximum and total values and counts the samples. ToString returns the total elapsed
 * time, and when timing is on it also logs a comma-separated statistics line with averages.
 */
using System;
using System.Text;
using System.Diagnostics;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{

	public sealed class Timing
	{

		private const String COMMA = ",";
		private const String ELAPSED = "Elapsed ";
		private const String MS = " ms";
		private const String HEADER1 = "Samples,Elapsed,CPU,kernel";
		private const String HEADER2 = ",minElapsed, maxElapsed, avgElapsed";
		private const String HEADER3 = ",minCPU,maxCPU,avgCPU";
		private const String HEADER4 = ",minKernel,maxKernel,avgKernel";

		private long startTime = -1;
		private long startKernel;
		private long startCPU;
		private long samples;
		private long minTime = -1;
		private long maxTime = -1;
		private long minCPU;
		private long minKernel;
		private long maxKernel;
		private long maxCPU;
		private long totalTime;
		private long totalKernel;
		private long totalCPU;

		/// <summary>
		/// These helpers truncate TotalMilliseconds to whole milliseconds, so very short sections
		/// can measure as 0.
		/// </summary>
		public static long CurrentKernelTime()
		{
			return (long) Process.GetCurrentProcess().PrivilegedProcessorTime.TotalMilliseconds;
		}

		public static long CurrentUserTime()
		{
			return (long) Process.GetCurrentProcess().UserProcessorTime.TotalMilliseconds;
		}

		public static long CurrentCpuTime()
		{
			return (long) Process.GetCurrentProcess().TotalProcessorTime.TotalMilliseconds;
		}

		public Timing()
		{
		}

		/// <summary>
		/// The CPU and kernel min and max are not cleared here. The first Stop after a reset
		/// reseeds them, since samples is back to 0.
		/// </summary>
		public void Reset()
		{
			startTime = -1;
			samples = 0;
			minTime = -1;
			maxTime = -1;
			totalTime = 0;
			totalKernel = 0;
			totalCPU = 0;
		}

		/// <summary>
		/// Wall-clock time is kept in whole milliseconds from DateTime.Now. The process CPU figures
		/// are read only when the timing log event is on, and Stop likewise uses them only then.
		/// </summary>
		public void Start()
		{
			startTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            			if (LogEvent.timing.isOn)
			{
				startKernel = CurrentKernelTime();
				startCPU = CurrentCpuTime();
			}
		}

		/// <summary>
		/// A Stop without a matching Start is ignored because startTime is -1. Setting it back to
		/// -1 at the end keeps a second Stop from counting the same interval twice.
		/// </summary>
		public void Stop()
		{

			if (startTime != -1)
			{
				long eT = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
				if (LogEvent.timing.isOn)
				{
					long kT;
					long cT = CurrentCpuTime();
					long cD = cT - startCPU;
					long kD;

					kT = CurrentKernelTime();
					kD = kT - startKernel;

					// The first sample seeds min, max and total directly, since the min and max
					// fields hold no earlier measurement.
					if (samples == 0)
					{
						minCPU = cD;
						maxCPU = cD;
						totalCPU = cD;
						minKernel = kD;
						maxKernel = kD;
						totalKernel = kD;
					}
					else
					{
						if (cD < minCPU)
						{
							minCPU = cD;
						}
						if (cD > maxCPU)
						{
							maxCPU = cD;
						}
						totalCPU += cD;
						if (kD < minKernel)
						{
							minKernel = kD;
						}
						if (kD > maxKernel)
						{
							maxKernel = kD;
						}
						totalKernel += kD;
					}
				}

				long d = eT - startTime;

				if (samples == 0)
				{
					minTime = d;
					maxTime = d;
					totalTime = d;
				}
				else
				{
					if (d < minTime)
					{
						minTime = d;
					}
					if (d > maxTime)
					{
						maxTime = d;
					}
					totalTime += d;
				}

				samples++;
				startTime = -1;
			}
		}

		public void StopStart()
		{
			Stop();
			Start();
		}

		/// <summary>
		/// Also logs the statistics line as a side effect. With two or more samples it adds min,
		/// max and integer averages: a total of 1000 ms over 3 samples averages 333.
		/// </summary>
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(ELAPSED);
			sb.Append(totalTime);
			sb.Append(MS);
			String retval = sb.ToString();

			if (!LogEvent.timing.isOn)
			{
				return retval;
			}

			sb = new StringBuilder();
			sb.Append(SystemConstants.eol);
			sb.Append(HEADER1);
			if (samples > 1)
			{
				sb.Append(HEADER2);
				sb.Append(HEADER3);
				sb.Append(HEADER4);
			}
			sb.Append(SystemConstants.eol);
			sb.Append(samples);
			sb.Append(COMMA);
			sb.Append(totalTime);
			sb.Append(COMMA);
			sb.Append(totalCPU);
			sb.Append(COMMA);
			sb.Append(totalKernel);

			if (samples > 1)
			{
				sb.Append(COMMA);
				sb.Append(minTime);
				sb.Append(COMMA);
				sb.Append(maxTime);
				long avgMs = totalTime / samples;
				sb.Append(COMMA);
				sb.Append(avgMs);

				sb.Append(COMMA);
				sb.Append(minCPU);
				sb.Append(COMMA);
				sb.Append(maxCPU);
				long avgCPU = totalCPU / samples;
				sb.Append(COMMA);
				sb.Append(avgCPU);

				sb.Append(COMMA);
				sb.Append(minKernel);
				sb.Append(COMMA);
				sb.Append(maxKernel);
				long avgKernel = totalKernel / samples;
				sb.Append(COMMA);
				sb.Append(avgKernel);
			}
			Log.LogStatistics(LogEvent.timing, sb.ToString());

			return retval;
		}
	}
}
