/*
 * Writes rows of strings with CsvWriter, then checks both the exact file text and that CsvReader
 * gives the same rows back.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CsvWriterTests
    {
        [Fact]
        public void CsvWriter_QuotesOnlyFieldsHoldingSeparatorQuoteOrNewLineAndReadsBackTheSame()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("out.csv");
                var rows = new List<List<string>>
                {
                    new List<string> { "plain", "a,b", "say \"hi\"" },
                    new List<string> { "two\nlines", "" },
                };
                using (var writer = new CsvWriter<List<string>>(file))
                {
                    writer.WriteAll(rows);
                }

                // Only fields holding a comma, a quote or a line feed are quoted, and inner quotes
                // are doubled. Records end in a bare line feed, and the empty last field leaves a
                // trailing comma.
                Assert.Equal("plain,\"a,b\",\"say \"\"hi\"\"\"\n\"two\nlines\",\n", File.ReadAllText(file));
                using (var reader = new CsvReader<List<string>>(file))
                {
                    Assert.Equal(rows, reader.ReadAll());
                }
            }
        }
    }
}
