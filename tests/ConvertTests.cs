/*
 * Tests the Convert helpers in both directions. Bytes and integers are formatted as hex text, and
 * invariant-culture number text with surrounding spaces or a leading plus is parsed. The second
 * test covers how fractions, group separators, extra points and overflow are refused.
 */
using System.Text;
using Xunit;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ConvertTests
    {
        [Fact]
        public void Convert_WritesHexAndReadsInvariantNumbersWithAnOptionalPlus()
        {
            var text = new StringBuilder();
            // Both calls append to one builder: 0xA7 with the flag set comes out as 0xA7, and 12
            // with the flag clear comes out as 12 followed by a space.
            Convert.ByteToString(0xA7, true, text);
            Convert.ByteToString(12, false, text);
            Assert.Equal("0xA712 ", text.ToString());

            // The width is a minimum digit count filled with zeros in lowercase, so 255 at width 4
            // gives 00ff. 0x12345 needs five digits, more than 2, so nothing is cut. -1 prints as
            // its 32-bit two's-complement form.
            Assert.Equal("0x00ff", Convert.ToHexString(255, 4, true));
            Assert.Equal("12345", Convert.ToHexString(0x12345, 2, false));
            Assert.Equal("0xffffffff", Convert.ToHexString(-1, 0, true));

            Assert.Equal(-2.5, Convert.StringToDouble(" -2.5 "));
            Assert.Equal(42, Convert.StringToInt(" +42"));
            Assert.Equal(1L << 40, Convert.StringToLong("1099511627776"));
            // The text is parsed as a double first, so the exponent form +1e3 gives 1000, and -3.0
            // passes because it has no fraction.
            Assert.Equal(-3, Convert.StringOfDoubleToInt("-3.0"));
            Assert.Equal(1000, Convert.StringOfDoubleToInt("+1e3"));
        }

        [Fact]
        public void Convert_RefusesFractionsAndMalformedNumbers()
        {
            var e = Assert.Throws<FailException>(() => Convert.StringOfDoubleToInt("2.5"));
            Assert.Equal("2.5 is not integral", e.Message);
            Assert.Throws<System.FormatException>(() => Convert.StringToInt("4,2"));
            Assert.Throws<System.FormatException>(() => Convert.StringToDouble("1.2.3"));
            Assert.Throws<System.OverflowException>(() => Convert.StringToInt("2147483648"));
        }
    }
}
