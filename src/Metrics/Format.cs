/*
 * Turns a duration in seconds or an amount of bytes into a short string with a unit suffix.
 * SecMsecNsec chooses sec, millisec, microsec or nanosec by magnitude and prints three significant
 * digits. ByteKbMbGb steps by 1024 and prints four significant digits. Below 9 of the next unit,
 * it keeps the smaller unit unless the value is a whole multiple of the larger one.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Metrics
{
	public static class Format
	{
		public static string SecMsecNsec(double sec)
		{
			// Zero is caught here so it prints as "0 sec" and does not fall through to
			// nanoseconds. Negative values fail every lower-bound test and end up in nanoseconds.
			// For example, 0.0042 prints as "4.2 millisec".
			if (sec >= 1.0 || sec == 0.0)
			{
				return sec.ToString("g3") + " sec";
			}
			if (sec >= 0.001)
			{
				double msec = sec * 1000.0;
				return msec.ToString("g3") + " millisec";
			}
			if (sec >= 0.000001)
			{
				double microsec = sec * 1000000.0;
				// ReSharper disable once UseStringInterpolation
				return microsec.ToString("g3") + " microsec";
			}
			double nanosec = sec * 1000000000.0;
			// ReSharper disable once UseStringInterpolation
			return nanosec.ToString("g3") + " nanosec";
		}

		public static string ByteKbMbGb(long amountBytes)
		{
			double amountBytesDouble = amountBytes;
			if (amountBytesDouble < (1024))
			{
				return amountBytesDouble.ToString("g4") + " bytes";
			}
			// From 1024 up to just under 9 Kb, bytes are kept unless the value is an exact Kb
			// multiple. For example, 5000 gives "5000 bytes" and 5120 gives "5 Kb".
			if (amountBytesDouble < 9 * 1024
				&& ((long)(amountBytesDouble / 1024)) * 1024 != amountBytesDouble)
			{
				return amountBytesDouble.ToString("g4") + " bytes";
			}
			if (amountBytesDouble < 1024.0 * 1024.0)
			{
				double nrKbytes = amountBytesDouble / 1024.0;
				return nrKbytes.ToString("g4") + " Kb";
			}
			// Below 9 Mb, a value that is a whole number of Kb but not a whole number of Mb stays
			// in Kb. For example, 2621440 gives "2560 Kb", 3145728 gives "3 Mb", and 2621441 (not
			// a whole Kb) gives "2.5 Mb".
			if (amountBytesDouble < 9 * 1024.0 * 1024.0
				&& ((long)(amountBytesDouble / 1024.0 / 1024.0)) * 1024.0 * 1024.0 != amountBytesDouble
				&& ((long)(amountBytesDouble / 1024)) * 1024.0 == amountBytesDouble)
			{
				double nrKbytes = amountBytesDouble / 1024.0;
				return nrKbytes.ToString("g4") + " Kb";
			}
			if (amountBytesDouble < 1024.0 * 1024.0 * 1024.0)
			{
				double nrMbytes = amountBytesDouble / 1024.0 / 1024.0;
				return nrMbytes.ToString("g4") + " Mb";
			}
			if (amountBytesDouble < 9 * 1024.0 * 1024.0 * 1024.0
				&& ((long)(amountBytesDouble / 1024.0 / 1024.0 / 1024.0)) * 1024.0 * 1024.0 * 1024.0 != amountBytesDouble
				&& ((long)(amountBytesDouble / 1024.0 / 1024.0)) * 1024.0 * 1024.0 == amountBytesDouble)
			{
				double nrMbytes = amountBytesDouble / 1024.0 / 1024.0;
				return nrMbytes.ToString("g4") + " Mb";
			}
			{
				// Everything left over is shown in Gb, including amounts of 1024 Gb and more.
				double nrGbytes = amountBytesDouble / 1024.0 / 1024.0 / 1024.0;
				return nrGbytes.ToString("g4") + " Gb";
			}
		}
	}
}
