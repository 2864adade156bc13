/*
 * ValueToByteConverter lays integer, double and byte views over the same bytes; the test writes
 * through one view, swaps the bytes in place, and reads the result through another view.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ValueToByteConverterTests
    {
        [Fact]
        public void ValueToByteConverter_SwapsTheBytesOfTheOverlaidValue()
        {
            ValueToByteConverter converter = new ValueToByteConverter();

            // Clears all eight bytes first, so nothing from earlier writes is left in the bytes
            // that the narrower views do not write.
            converter.AsInt64 = 0;
            converter.AsUInt16 = 0x1234;
            Assert.Equal(0x34, converter.AsBytes.B1);   // little endian
            converter.AsBytes.Swap2();
            Assert.Equal((ushort)0x3412, converter.AsUInt16);

            converter.AsUInt32 = 0x11223344u;
            converter.AsBytes.Swap4();
            // Swap4 reverses the four low bytes: 11 22 33 44 becomes 44 33 22 11.
            Assert.Equal(0x44332211u, converter.AsUInt32);

            converter.AsDouble = 1.0;
            converter.AsBytes.Swap8();
            // 1.0 as an IEEE double is 0x3FF0000000000000; with its eight bytes reversed, the
            // Int64 view reads 0x000000000000F03F.
            Assert.Equal(0x000000000000F03FL, converter.AsInt64);
            converter.AsBytes.Swap8();
            // A second Swap8 restores the original order, so the double is 1.0 again.
            Assert.Equal(1.0, converter.AsDouble);
        }
    }
}
