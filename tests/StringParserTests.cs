/*
 * Checks that StringParser splits a string into parts and converts each part to the element type
 * asked for. It splits at the separator characters it is given, or at white space when none are
 * set. A 0x hex prefix is accepted for Int16, UInt16 and Int32, while UInt32 and Int64 reject it
 * with FormatException. A value out of the type's range throws OverflowException.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class StringParserTests
    {
        [Fact]
        public void StringParser_SplitsAtTheSeparatorsAndConvertsEachPart()
        {
            StringParser parser = new StringParser("1\\-2\\0x1F");
            // With backslash as the only separator, "0x1F" stays one part and parses as 31.
            // GetStringArray returns the parts unconverted.
            parser.Separators = new char[] { '\\' };

            Assert.Equal(new short[] { 1, -2, 0x1F }, parser.GetInt16Array());
            Assert.Equal(new int[] { 1, -2, 0x1F }, parser.GetInt32Array());
            Assert.Equal(new string[] { "1", "-2", "0x1F" }, parser.GetStringArray());
        }

        [Fact]
        public void StringParser_WithoutSeparatorsSplitsAtWhiteSpace()
        {
            Assert.Equal(new byte[] { 0, 255 }, new StringParser("0 255").GetByteArray());
            // A tab counts as white space, and lowercase "0xff" parses as 255.
            Assert.Equal(new ushort[] { 65535, 0xFF }, new StringParser("65535\t0xff").GetUInt16Array());
            Assert.Equal(new uint[] { 4294967295u }, new StringParser("4294967295").GetUInt32Array());
            Assert.Equal(new long[] { -9000000000L, 1L }, new StringParser("-9000000000 1").GetInt64Array());
            Assert.Equal(new float[] { 1.5f, -2f }, new StringParser("1.5 -2").GetSingleArray());
            Assert.Equal(new double[] { 0.25, 1e3 }, new StringParser("0.25 1e3").GetDoubleArray());
        }

        [Fact]
        public void StringParser_HexIsOnlyAcceptedForInt16UInt16AndInt32()
        {
            Assert.Throws<FormatException>(() => new StringParser("0x10").GetUInt32Array());
            Assert.Throws<FormatException>(() => new StringParser("0x10").GetInt64Array());
            // 70000 is above Int16.MaxValue, which is 32767.
            Assert.Throws<OverflowException>(() => new StringParser("70000").GetInt16Array());
        }
    }
}
