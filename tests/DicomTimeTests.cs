/*
 * DicomTime reads DICOM times with or without colons, with missing minutes or seconds, and with
 * fractions. Like DicomDate, it can be formatted, converted with System.Convert and sorted.
 */
using System;
using System.Globalization;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DicomTimeTests
    {
        [Fact]
        public void DicomTime_ReadsPartialAndFractionalTimesInBothFormsAndRefusesInvalidOnes()
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            // Missing seconds and fraction become zero.
            Assert.Equal("13:05:00.000", new DicomTime("1305").ToString("HH:mm:ss.fff", invariant));
            // The fraction .25 is read as 250 milliseconds.
            Assert.Equal("13:05:07.250", new DicomTime("130507.25").ToString("HH:mm:ss.fff", invariant));
            Assert.Equal("13:05:07.250", new DicomTime("13:05:07.25").ToString("HH:mm:ss.fff", invariant));
            // The converted string has no colons and always six fraction digits.
            Assert.Equal("130507.250000", System.Convert.ToString(new DicomTime("13:05:07.25"), invariant));
            // Hour 25 and a non-digit character both leave the value at DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, System.Convert.ToDateTime(new DicomTime("2500"), invariant));
            Assert.Equal(DateTime.MinValue, System.Convert.ToDateTime(new DicomTime("13x"), invariant));
        }

        [Fact]
        public void DicomTimes_SortFromEarlyToLate()
        {
            var times = new[] { new DicomTime("1305"), new DicomTime("0800"), new DicomTime("2359") };
            // Sorting follows the time of day: 08:00, then 13:05, then 23:59.
            Array.Sort(times);
            Assert.Equal(new[] { "080000", "130500", "235900" }, Array.ConvertAll(times, t => t.ToString("HHmmss", CultureInfo.InvariantCulture)));
        }
    }
}
