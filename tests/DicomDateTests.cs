/*
 * DicomDate reads a DICOM date in its compact or dotted form and acts as a value that can be
 * formatted, converted with System.Convert and sorted.
 */
using System;
using System.Globalization;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DicomDateTests
    {
        [Fact]
        public void DicomDate_ReadsBothDicomDateFormsAndLeavesAnInvalidDateAtTheMinimum()
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            Assert.Equal("2024-02-29", new DicomDate("20240229").ToString("yyyy-MM-dd", invariant));
            Assert.Equal("2024-02-29", new DicomDate("2024.02.29").ToString("yyyy-MM-dd", invariant));
            // System.Convert gives the compact form even for a date read from the dotted form.
            Assert.Equal("20240229", System.Convert.ToString(new DicomDate("2024.02.29"), invariant));
            // A date that does not exist and an empty string both leave the value at
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, System.Convert.ToDateTime(new DicomDate("20230229"), invariant));
            Assert.Equal(DateTime.MinValue, System.Convert.ToDateTime(new DicomDate(""), invariant));
        }

        [Fact]
        public void DicomDates_SortFromEarlyToLate()
        {
            var dates = new[] { new DicomDate("20240229"), new DicomDate("19991231"), new DicomDate("20240301") };
            // Array.Sort uses DicomDate's own ordering, which gives calendar order here.
            Array.Sort(dates);
            Assert.Equal(new[] { "19991231", "20240229", "20240301" }, Array.ConvertAll(dates, d => d.ToString("yyyyMMdd", CultureInfo.InvariantCulture)));
        }
    }
}
