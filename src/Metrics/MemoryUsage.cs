using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	public class MemoryUsage
	{
		private const double oneMB = 1024.0 * 1024.0;

		private double memoryUsage;

		/// <summary>
		/// "Measures" the total memory on creation, records result immediately and
		/// guarantees result does not get delayed by garbage collection.
		/// </summary>
		/// <param name="forceGarbageCollection">
		/// if true, the whole memory heap is collected first (may be slow, use once)
		/// </param>
		public MemoryUsage(bool forceGarbageCollection)
		{
			// The reading is taken once, here. Later calls return this snapshot, never a fresh
			// value.
			memoryUsage = GC.GetTotalMemory(forceGarbageCollection) / oneMB;
		}

		/// <summary>
		/// returns memory usage
		/// </summary>
		/// <returns>memory usage in MB</returns>
		public virtual double GetMemoryUsage()
		{
			return memoryUsage;
		}

		/// <summary>
		/// Returns a String containing the Memory usage.
		/// </summary>
		/// <returns>A string with the result.</returns>
		public override string ToString()
		{
			// This prints the raw double in MB with no unit and no rounding.
			return "memory usage: " + memoryUsage;
		}
	}
}
