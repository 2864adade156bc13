/*
 * DateTimeUtil wraps a DICOM datetime string and offers second arithmetic, numeric forms, validity
 * checks and separator removal. LongValue packs yyyyMMddHHmmss followed by three millisecond
 * digits into one long. GetTimeDiff compares two such longs, and Time gives milliseconds as a
 * long, so differences of Time are durations.
 */
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DateTimeUtilTests
    {
        [Fact]
        public void AddSeconds_KeepsTheFractionAndCarriesIntoTheMinutes()
        {
            // Adding 61 seconds to 12:00:00 gives 12:01:01, and the six fraction digits are kept
            // unchanged.
            Assert.Equal("20200101120101.123456", new DateTimeUtil("20200101120000.123456").AddSeconds(61).ToString());
            // A four-digit fraction comes back padded to six digits: .1234 becomes .123400.
            Assert.Equal("20200101120001.123400", new DateTimeUtil("20200101120000.1234").AddSeconds(1).ToString());
        }

        [Fact]
        public void LongValue_GivesMillisecondDigitsForEveryValidLength()
        {
            // Only the first three fraction digits count: .123456 gives 123.
            Assert.Equal(20200101120000123L, new DateTimeUtil("20200101120000.123456").LongValue());
            // A one-digit fraction is scaled: .5 gives 500 milliseconds.
            Assert.Equal(20200101120000500L, new DateTimeUtil("20200101120000.5").LongValue());
            // A date without a time fills the time and millisecond digits with zeros.
            Assert.Equal(20200101000000000L, new DateTimeUtil("20200101").LongValue());
            // a UTC offset is no part of the digits
            Assert.Equal(20200101120000000L, new DateTimeUtil("20200101120000+0100").LongValue());
            Assert.Equal(20200101000000000L, new DateTimeUtil("20200101-0500").LongValue());
        }

        [Fact]
        public void NowStrings_AreDicomDateTimesOfSecondsOrMicroseconds()
        {
            foreach (string now in new[] { DateTimeUtil.Now(), DateTimeUtil.UtcNow() })
            {
                // Now and UtcNow have exactly 14 digits and no fraction.
                Assert.Matches(@"^\d{14}$", now);
                Assert.True(DateTimeUtil.IsCorrectDateTime(now));
            }
            foreach (string now in new[] { DateTimeUtil.NowInMilliSeconds(), DateTimeUtil.UtcNowInMilliSeconds() })
            {
                Assert.Matches(@"^\d{14}\.\d{6}$", now);
                // The microsecond forms read back unchanged through a DateTimeUtil.
                Assert.Equal(now, new DateTimeUtil(now).ToString());
            }
        }

        [Fact]
        public void IsCorrectDateTime_AcceptsEachDicomLengthAndConvertDateAndTimeDropTheSeparatorsOfValidValuesOnly()
        {
            // Partial values, a trailing dot, a trailing space and a UTC offset on any of these
            // are all accepted.
            foreach (string valid in new[] { "2020", "202002", "20200229", "2020022923", "202002292359", "20200229235959", "20200229235959.", "20200229235959.1", "20200229235959.123456", "20200229 ", "20200229+0100", "2020+0100", "20200229235959+0100", "20200229235959.123456-0500" })
            {
                Assert.True(DateTimeUtil.IsCorrectDateTime(valid), valid);
            }
            // These are rejected: too short, 2019-02-29 (not a leap year), month 13, hour 24,
            // seven fraction digits and hyphen separators.
            foreach (string invalid in new[] { null, "", "20", "2020022", "20190229", "20201301", "20200229245959", "20200229235959.1234567", "2020-02-29" })
            {
                Assert.False(DateTimeUtil.IsCorrectDateTime(invalid), invalid);
            }
            // With an explicit format, that format is used for the check; a null format gives
            // false.
            Assert.True(DateTimeUtil.IsCorrectDateTime("2020/02/29", "yyyy/MM/dd"));
            Assert.False(DateTimeUtil.IsCorrectDateTime("20200229", null));

            // ConvertDate removes the dots only when the result is a valid date. "2019.02.29" is
            // not valid, so it comes back as given.
            Assert.Equal("20200229", DateTimeUtil.ConvertDate("2020.02.29"));
            Assert.Equal("20200229", DateTimeUtil.ConvertDate("20200229"));
            Assert.Equal("2019.02.29", DateTimeUtil.ConvertDate("2019.02.29"));
            // ConvertTime removes the colons and keeps the fraction. "25:00" is no valid time and
            // is returned unchanged.
            Assert.Equal("123015.5", DateTimeUtil.ConvertTime("12:30:15.5"));
            Assert.Equal("1230", DateTimeUtil.ConvertTime("12:30"));
            Assert.Equal("25:00", DateTimeUtil.ConvertTime("25:00"));
        }

        [Fact]
        public void GetTimeDiff_GivesTheMillisecondsWithinADayAndTheRestOfTheLaterDayOtherwise_TimeCountsMilliseconds()
        {
            long noon = new DateTimeUtil("20200101120000").LongValue();
            long later = new DateTimeUtil("20200101120001.5").LongValue();
            // The result is the same 1500 milliseconds whichever argument comes first.
            Assert.Equal(1500, DateTimeUtil.GetTimeDiff(noon, later));
            Assert.Equal(1500, DateTimeUtil.GetTimeDiff(later, noon));
            // From noon to the next midnight the result is the full 12 hours.
            Assert.Equal(12 * 3600 * 1000, DateTimeUtil.GetTimeDiff(noon, new DateTimeUtil("20200102000000").LongValue()));
            // days apart: only the time from the later value to its midnight
            long evening = new DateTimeUtil("20200105230000").LongValue();
            // 23:00 on 5 January lies days after noon on 1 January, so only the hour to its
            // midnight is counted, in either argument order.
            Assert.Equal(3600 * 1000, DateTimeUtil.GetTimeDiff(noon, evening));
            Assert.Equal(3600 * 1000, DateTimeUtil.GetTimeDiff(evening, noon));

            Assert.Equal(1500, new DateTimeUtil("20200101120001.5").Time - new DateTimeUtil("20200101120000").Time);
            // One calendar day is 86,400,000 milliseconds of Time.
            Assert.Equal(86400000L, new DateTimeUtil("19700102").Time - new DateTimeUtil("19700101").Time);
            // counted from 1970-01-01 01:00 (the code subtracts one hour more than the Unix epoch)
            Assert.Equal(0L, new DateTimeUtil("19700101010000").Time);
        }
    }
}
