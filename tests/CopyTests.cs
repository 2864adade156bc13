/*
 * Round-trips values between signed and unsigned arrays of 8, 16 and 32 bits through the Copy
 * helpers. Each element must keep its bit pattern, as an unchecked cast would. Runs of 3 and 40
 * elements are both tried, using overloads that take offsets and counts as int or long.
 */
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CopyTests
    {
        [Fact]
        public void Copy_ReinterpretsSignedAndUnsignedArraysElementByElementForShortAndLongRuns()
        {
            foreach (int n in new[] { 3, 40 })
            {
                // Even indexes are negated, so the data mixes negative and positive values; index
                // 2 gives -2, which reads as 254 in the byte array.
                sbyte[] sbytes = Enumerable.Range(0, n).Select(i => (sbyte)(i % 2 == 0 ? -i : i)).ToArray();
                byte[] bytes = new byte[n];
                Copy.SBytesToBytes(sbytes, bytes);
                Assert.Equal(sbytes.Select(v => unchecked((byte)v)), bytes);
                sbyte[] back = new sbyte[n + 1];
                // Copies n elements from bytes[0] into back starting at index 1, so back[0] stays
                // zero and is skipped before comparing.
                Copy.BytesToSBytes(bytes, 0, back, 1, n);
                Assert.Equal(sbytes, back.Skip(1));

                short[] shorts = sbytes.Select(v => (short)(v * 1000)).ToArray();
                ushort[] ushorts = new ushort[n];
                Copy.Int16sToUInt16s(shorts, ushorts, n);
                short[] shortsBack = new short[n];
                Copy.UInt16sToInt16s(ushorts, 0L, shortsBack, 0L, (long)n);
                Assert.Equal(shorts, shortsBack);
                Assert.Equal(unchecked((ushort)shorts[2]), ushorts[2]);

                int[] ints = sbytes.Select(v => v * 100000).ToArray();
                uint[] uints = new uint[n];
                Copy.Int32sToUInt32s(ints, uints);
                int[] intsBack = new int[n];
                Copy.UInt32sToInt32s(uints, intsBack, (long)n);
                Assert.Equal(ints, intsBack);
                Assert.Equal(unchecked((uint)ints[2]), uints[2]);
            }
        }
    }
}
