/*
 * Writes CSV text to temporary files and reads it back through CsvReader, with each row as a list
 * of strings. The tests cover a changed separator and quote character, doubled quotes, quoted line
 * breaks and empty fields. They also cover the errors for text after a closing quote and for an
 * unclosed quote, and UTF-8 input without a byte order mark.
 */
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CsvReaderTests
    {
        [Fact]
        public void CsvReader_ReadsQuotedFieldsWithChosenSeparatorsAndSkipsTheEmptyLastLine()
        {
            using (var dir = new TempFolder())
            {
                // All three records end in CRLF, and the last terminator must not turn into a
                // fourth, empty row. The quoted third record holds a bare line feed that has to
                // stay inside the field.
                string file = dir.File("in.csv", "a;'b;c';'it''s'\r\n;x\r\n'multi\nline';\r\n");
                using (var reader = new CsvReader<List<string>>(file) { FieldSeperator = ';', QuoteCharacter = '\'' })
                {
                    IList<List<string>> rows = reader.ReadAll();

                    Assert.Equal(3, rows.Count);
                    Assert.Equal(new[] { "a", "b;c", "it's" }, rows[0]);
                    Assert.Equal(new[] { "", "x" }, rows[1]);
                    Assert.Equal(new[] { "multi\nline", "" }, rows[2]);
                }
            }
        }

        [Fact]
        public void CsvReader_FailsOnTextAfterAClosingQuoteAndOnAnUnclosedQuote()
        {
            using (var dir = new TempFolder())
            {
                using (var reader = new CsvReader<List<string>>(dir.File("bad.csv", "\"a\"b,c\n")))
                {
                    // The failure only surfaces while enumerating, when the b right after the
                    // closing quote is met.
                    var e = Assert.Throws<FailException>(() => { foreach (var row in reader) { } });
                    Assert.Contains("Unexpected Character: 'b'", e.Message);
                }
                using (var reader = new CsvReader<List<string>>(dir.File("open.csv", "x,\"abc")))
                {
                    // The quote opened in the second field never closes before the end of the
                    // file, so reading the record fails.
                    Assert.Throws<FailException>(() => reader.ReadRecord());
                }
            }
        }

        [Fact]
        public void CsvReader_ReadsUtf8TextWithoutByteOrderMark()
        {
            using (var dir = new TempFolder())
            {
                using (var reader = new CsvReader<List<string>>(dir.File("names.csv", "Müller,Zoë\n")))
                {
                    Assert.Equal(new[] { "Müller", "Zoë" }, reader.ReadRecord());
                }
            }
        }
    }
}
