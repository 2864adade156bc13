/*
 * Reads a CSV line into a CsvRow, reads its cells as typed values through CsvValue, changes some
 * with SetValue, and writes the row back with CsvWriter to compare the exact text. The second test
 * shows which cell texts each type refuses with FormatException. It also shows that types outside
 * the supported set raise ArgumentException, and what an empty cell gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CsvValueTests
    {
        [Fact]
        public void CsvValue_ReadsAndWritesTypedCellsOfTheRowsACsvFileHolds()
        {
            using (var dir = new TempFolder())
            {
                // The first cell is quoted because its comma groups thousands rather than
                // separating fields, and the line ends in an empty fifth field.
                string file = dir.File("typed.csv", "\"-1,234\",v2.1.3,true,2024-02-29T13:05:07.250,\n");
                CsvRow row;
                using (var reader = new CsvReader<CsvRow>(file))
                {
                    row = reader.ReadRecord();
                }

                Assert.Equal(-1234, row.Value(0).GetValue<int>());
                Assert.Equal(new Version(2, 1, 3), row.Value(1).GetValue<Version>());
                // Next steps from cell 1 to the following cell of the same row, here the true in
                // cell 2.
                Assert.True(row.Value(1).Next.GetValue<bool>());
                Assert.Equal(new DateTime(2024, 2, 29, 13, 5, 7, 250), row.Value(3).GetValue<DateTime>());
                Assert.True(row.Value(4).IsEmpty);
                // Index 9 lies past the five cells, yet it reads as empty instead of throwing.
                Assert.True(row.Value(9).IsEmpty);
                Assert.Equal(SupportedType.UInt64, CsvValue.Supported(typeof(ulong)));
                Assert.Equal(SupportedType.None, CsvValue.Supported(typeof(decimal)));

                row.Value(0).SetValue(1234567u);
                row.Value(1).SetValue(2.5);
                row.Value(2).SetValue(false);
                row.Value(4).SetValue<string>(null);
                using (var writer = new CsvWriter<CsvRow>(dir.File("out.csv")))
                {
                    writer.WriteRecord(row);
                }
                // The output shows the write formats: digit groups for the unsigned number, two
                // decimals for the double, False for the boolean, and milliseconds kept on the
                // timestamp. The null string writes as an empty last field.
                Assert.Equal("\"1,234,567\",2.50,False,2024-02-29T13:05:07.250,\n", File.ReadAllText(dir.File("out.csv")));
            }
        }

        [Fact]
        public void CsvValue_RefusesCellsNotInTheirTypesFormatAndUnsupportedTypes()
        {
            var row = new CsvRow { "12x", "2.1", "v1", "yes", "-5", "" };
            Assert.Throws<FormatException>(() => row.Value(0).GetValue<long>());
            Assert.Throws<FormatException>(() => row.Value(1).GetValue<Version>());
            Assert.Throws<FormatException>(() => row.Value(2).GetValue<Version>());
            Assert.Throws<FormatException>(() => row.Value(3).GetValue<bool>());
            Assert.Throws<FormatException>(() => row.Value(4).GetValue<uint>());
            Assert.Throws<ArgumentException>(() => row.Value(0).GetValue<decimal>());
            Assert.Throws<ArgumentException>(() => row.Value(0).SetValue(1.5m));
            // An empty cell reads as the default, false or a zero Version, instead of failing like
            // the malformed texts above.
            Assert.False(row.Value(5).GetValue<bool>());
            Assert.Equal(new Version(), row.Value(5).GetValue<Version>());
            Assert.Null(row.Value(0).Previous);
        }
    }
}
