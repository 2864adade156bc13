/*
 * Tests how TextStream reads tokens from StringReader input: keyword-equals values, line skipping,
 * delimiter search, end of input, and switching number parsing.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class TextStreamTests
    {
        [Fact]
        public void TextStream_ReadsKeywordValuesSkipsLinesAndFindsTokens()
        {
            var text = new TextStream();
            text.Init(new StringReader("width = 640 title = 'My view'\n/* skipped */ junk junk\nend ( x ) ; tail"));

            Assert.Equal(640, text.GetIntEquals("width"));
            Assert.Equal("My view", text.GetStringEquals("title"));
            // After the quoted title, the stream is at the end of the first line, so SkipLine
            // drops the whole second line, comment and junk included.
            Assert.True(text.IsEol);
            text.SkipLine();
            Assert.True(text.AcceptString("end"));
            Assert.True(text.FindDelimiter(')'));
            Assert.True(text.MoreTokens());
            // Tokens after ) are still unread here, and the 5-second limit turns an endless loop
            // at end of input into a failure.
            Assert.True(Task.Run(() => text.SkipLine()).Wait(5000), "SkipLine must stop at the end of input");
            Assert.False(text.MoreTokens());
        }

        [Fact]
        public void TextStream_ParsesDecimalsAgainOnceNumbersAreNoLongerTakenAsStrings()
        {
            var text = new TextStream();
            text.Init(new StringReader("1.5 .25"));

            text.ParseNumberAsString(true);
            Assert.True(text.AcceptString("1.5"));
            text.ParseNumberAsString(false);
            Assert.True(text.AcceptDouble(0.25));
        }
    }
}
