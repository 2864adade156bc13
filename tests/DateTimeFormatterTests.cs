/*
 * DateTimeFormatter turns DICOM date, time and datetime strings into display text in the thread's
 * current UI culture, and turns DateTime values back into DICOM strings. The first test switches
 * the UI culture to German and restores it in finally, so that a failed assertion does not change
 * the culture for other tests.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DateTimeFormatterTests
    {
        [Fact]
        public void DateTimeFormatter_ShowsDicomValuesInTheResourceManagersCulture()
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                // The short form is the default, and passing false gives the long written-out
                // date.
                Assert.Equal("29.02.2024", DateTimeFormatter.DicomDateToString("20240229"));
                Assert.Equal("Donnerstag, 29. Februar 2024", DateTimeFormatter.DicomDateToString("20240229", false));
                // By default the time shows hours and minutes only, and the seconds and fraction
                // are dropped.
                Assert.Equal("13:05", DateTimeFormatter.DicomTimeToString("130507.5"));
                Assert.Equal("13:05:07", DateTimeFormatter.DicomTimeToString("130507.5", false));
                // The +0100 offset is not applied: the result is the plain clock time 13:05:07
                // formatted in the culture.
                Assert.Equal(new DateTime(2024, 2, 29, 13, 5, 7).ToString(new CultureInfo("de-DE").DateTimeFormat),
                    DateTimeFormatter.DicomDateTimeToString("20240229130507+0100"));
                // 2023 has no 29 February, so the date gives an empty string, as a null time does.
                Assert.Equal("", DateTimeFormatter.DicomDateToString("20230229"));
                Assert.Equal("", DateTimeFormatter.DicomTimeToString(null));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void DateTimeFormatter_WritesDicomValuesThatReadBackTheSame()
        {
            var moment = new DateTime(2024, 2, 29, 13, 5, 7, 250);
            Assert.Equal("20240229", DateTimeFormatter.DateTimeToDicomDate(moment));
            // 250 milliseconds are written with six fraction digits.
            Assert.Equal("130507.250000", DateTimeFormatter.DateTimeToDicomTime(moment));
            Assert.Equal("20240229130507.250000", DateTimeFormatter.DateTimeToDicomDateTime(moment));
            Assert.Equal(moment, DateTimeFormatter.DicomDateTimeToDateTime(DateTimeFormatter.DateTimeToDicomDateTime(moment)));
            // The dotted date form is read as well.
            Assert.Equal(moment.Date, DateTimeFormatter.DicomDateToDateTime("2024.02.29"));
            // "24" is not a valid hour, so the result is DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, DateTimeFormatter.DicomTimeToDateTime("24"));
        }
    }
}
