using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class EVTokenizerTests
    {
        [Fact]
        public void EVTokenizer_SplitsWordsNumbersQuotedStringsDelimitersAndLines()
        {
            var tok = new EVTokenizer();
            tok.Init(new StringReader("size = 12.5 // note\nname \"a \\\"b\\\" \\101\\n\";"));
            tok.QuoteChar('"');
            tok.SlashSlashComments(true);
            tok.EolIsSignificant(true);

            Assert.Equal(EVTokenizer.TT_WORD, tok.NextToken());
            Assert.Equal("size", tok.Sval);
            Assert.True(tok.AcceptNextTokenSimple('='));
            Assert.Equal(EVTokenizer.TT_NUMBER, tok.NextToken());
            Assert.Equal(12.5, tok.Nval);
            Assert.Equal(EVTokenizer.EOL, tok.NextToken());
            Assert.Equal(2, tok.Lineno());
            Assert.True(tok.AcceptNextTokenString("name"));
            Assert.Equal('"', tok.NextToken());
            Assert.Equal("a \"b\" A\n", tok.Sval);
            Assert.Equal(';', tok.PeekToken());
            Assert.True(tok.AcceptNextTokenSimple(';'));
            Assert.Equal(EVTokenizer.TT_EOF, tok.NextToken());
        }
    }
}
