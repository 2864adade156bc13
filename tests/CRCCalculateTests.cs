/*
 * Checks each of the three CRC variants against its standard check value for the ASCII string
 * 123456789. The value is computed from a byte array, from text and from a file with the same
 * content, so all three inputs must agree.
 */
using System.IO;
using System.Text;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.CRC;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CRCCalculateTests
    {
        [Fact]
        public void CRCCalculate_GivesTheStandardCheckValuesForBytesTextAndFiles()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            using (var dir = new TempFolder())
            {
                string file = dir.File("check.txt", "123456789");
                foreach (var check in new[]
                {
                    (CRCCalculate.CRCAlgorithmTypes.CRC32, 0xCBF43926UL),
                    (CRCCalculate.CRCAlgorithmTypes.CRC16, 0xBB3DUL),
                    (CRCCalculate.CRCAlgorithmTypes.CRC_CCITT, 0x29B1UL),
                })
                {
                    // One calculator per algorithm serves all three kinds of input.
                    var crc = new CRCCalculate(check.Item1);
                    Assert.Equal(check.Item2, crc.CalculateCRCForBytes(data));
                    Assert.Equal(check.Item2, crc.CalculateCRCForText("123456789"));
                    Assert.Equal(check.Item2, crc.CalculateCRCForFile(file));
                }
            }
        }
    }
}
