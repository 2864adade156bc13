/*
 * Converts arrays between signed and unsigned element types of the same width (sbyte/byte,
 * short/ushort, int/uint) by keeping each element's bits, and times several ways of doing the
 * sbyte-to-byte case. Each type pair has several public forms: an offset/count form, a
 * long-argument form that narrows with checked casts and forwards, a count form and a whole-array
 * form. At or above a per-width element threshold they call Buffer.BlockCopy with byte offsets;
 * below it they cast element by element, and both paths give the same values. The private variants
 * and Main form a benchmark that prints per-call nanoseconds for growing array lengths.
 */
using System;using System.Collections.Generic;using System.Text;using System.Runtime.InteropServices;using System.Diagnostics
;namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities { public class Copy { private const int
BlockCopyTresholdByte = 24;private const int BlockCopyTresholdInt32 = 32;private const int BlockCopyTresholdInt16 = 28;
/// <summary>
/// For sbyte to byte the element size is one byte, so offsets and count pass to BlockCopy unchanged
/// once count reaches 24. Shorter runs go through the loop, where the unchecked cast keeps the bit
/// pattern, so -1 becomes 255 and 127 stays 127, exactly as the raw byte copy would. Both paths
/// throw if the range runs past either array.
/// </summary>
public static void SBytesToBytes(sbyte[] source, int sourceOffset, byte[] dest, int destOffset, int count) { if (count >=
BlockCopyTresholdByte) { Buffer.BlockCopy(source, sourceOffset, dest, destOffset, count); return; } for (int i = 0; i <
count; i++) { dest[destOffset + i] = (byte)source[sourceOffset + i]; } } public static void SBytesToBytes(sbyte[] source,
long sourceOffset, byte[] dest, long destOffset, long count) { checked { SBytesToBytes(source, (int)sourceOffset, dest, (int)
destOffset, (int) count); } } public static void SBytesToBytes(sbyte[] source, byte[] dest, int count) { if
(source.Length >= BlockCopyTresholdByte) { Buffer.BlockCopy(source, 0, dest, 0, count); return; } for (int i = 0; i < count;
i++) { dest[i] = (byte)source[i]; } } public static void SBytesToBytes(sbyte[] source, byte[] dest, long count) {
// Narrows count with a checked cast, so a value outside int range throws OverflowException instead
// of wrapping, then forwards with zero offsets. The whole-array form that follows copies
// source.Length elements, so dest must be at least that long.
SBytesToBytes(source, 0, dest, 0, checked((int)count)); } public static void SBytesToBytes(sbyte[] source, byte[] dest) {
// The threshold is tested against the source length because the whole array is copied: a
// 30-element source goes through one 30-byte BlockCopy, a 10-element one through the loop.
if (source.Length >= BlockCopyTresholdByte) { Buffer.BlockCopy(source, 0, dest, 0, source.Length); return; } for (int i = 0;
i < source.Length; i++) { dest[i] = (byte)source[i]; } } public static void BytesToSBytes(byte[] source, int sourceOffset,
sbyte[] dest, int destOffset, int count) { if (count >= BlockCopyTresholdByte) { Buffer.BlockCopy(source, sourceOffset, dest,
destOffset, count); return; } for (int i = 0; i < count; i++) { dest[destOffset + i] = (sbyte)source[sourceOffset + i]; } }
/// <summary>
/// Every narrowing inside the checked block throws OverflowException if an offset or count lies
/// outside int range, so oversized long arguments fail before any copying rather than wrapping to
/// wrong positions.
/// </summary>
public static void BytesToSBytes(byte[] source, long sourceOffset, sbyte[] dest, long destOffset, long count) { checked {
// The count form declared here chooses its path from source.Length, not count, while still copying
// only count elements.
BytesToSBytes(source, (int)sourceOffset, dest, (int)destOffset, (int) count); } } public static void BytesToSBytes(byte[] source,
sbyte[] dest, int count) { if (source.Length >= BlockCopyTresholdByte) { Buffer.BlockCopy(source, 0, dest, 0, count); return;
} for (int i = 0; i < count; i++) { dest[i] = (sbyte)source[i]; } } public static void BytesToSBytes(byte[] source, sbyte[]
dest, long count) { BytesToSBytes(source, 0, dest, 0, checked((int)count)); } public static void BytesToSBytes(byte[]
source, sbyte[] dest) { if (source.Length >= BlockCopyTresholdByte) { Buffer.BlockCopy(source, 0, dest, 0, source.Length);
// The 16-bit forms switch to BlockCopy at 28 elements and scale every element index by 2, since
// BlockCopy counts bytes.
return; } for (int i = 0; i < source.Length; i++) { dest[i] = (sbyte)source[i]; } } public static void Int16sToUInt16s(short[]
source, int sourceOffset, ushort[] dest, int destOffset, int count) { if (count >= BlockCopyTresholdInt16) {
// Example: sourceOffset 3, destOffset 0, count 30 copies source bytes 6 through 65 (60 bytes) to
// dest bytes 0 through 59, the same as moving elements 3 through 32 to 0 through 29.
Buffer.BlockCopy(source, 2 * sourceOffset, dest, 2 * destOffset, 2 * count); return; } for (int i = 0; i < count; i++) { dest[destOffset
+ i] = (ushort)source[sourceOffset + i]; } } public static void Int16sToUInt16s(short[] source, long sourceOffset, ushort[]
dest, long destOffset, long count) { checked { Int16sToUInt16s(source, (int)sourceOffset, dest, (int)destOffset, (int) count);
} } public static void Int16sToUInt16s(short[] source, ushort[] dest, int count) { if (source.Length >=
BlockCopyTresholdInt16) { Buffer.BlockCopy(source, 0, dest, 0, 2 * count); return; } for (int i = 0; i < count; i++) {
// A count outside int range throws OverflowException at the checked cast in the body below;
// otherwise the offset form does the work.
dest[i] = (ushort)source[i]; } } public static void Int16sToUInt16s(short[] source, ushort[] dest, long count) {
Int16sToUInt16s(source, 0, dest, 0, checked((int)count)); } public static void Int16sToUInt16s(short[] source, ushort[]
dest) { if (source.Length >= BlockCopyTresholdInt16) { Buffer.BlockCopy(source, 0, dest, 0, 2 * source.Length); return; } for
(int i = 0; i < source.Length; i++) { dest[i] = (ushort)source[i]; } } public static void UInt16sToInt16s(ushort[] source,
int sourceOffset, short[] dest, int destOffset, int count) { if (count >= BlockCopyTresholdInt16) { Buffer.BlockCopy(source,
2 * sourceOffset, dest, 2 * destOffset, 2 * count); return; } for (int i = 0; i < count; i++) { dest[destOffset + i] = (short)source
[sourceOffset + i]; } } public static void UInt16sToInt16s(ushort[] source, long sourceOffset, short[] dest, long destOffset,
long count) { checked { UInt16sToInt16s(source, (int)sourceOffset, dest, (int)destOffset, (int) count); } } public static void
UInt16sToInt16s(ushort[] source, short[] dest, int count) { if (source.Length >= BlockCopyTresholdInt16) { Buffer.BlockCopy
(source, 0, dest, 0, 2 * count); return; } for (int i = 0; i < count; i++) { dest[i] = (short)source[i]; } } public static void
UInt16sToInt16s(ushort[] source, short[] dest, long count) { UInt16sToInt16s(source, 0, dest, 0, checked((int)count));
} public static void UInt16sToInt16s(ushort[] source, short[] dest) { if (source.Length >= BlockCopyTresholdInt16) {
// Whole-array form: 2 * source.Length bytes are copied, so dest must hold at least as many
// elements as source. An empty source copies nothing on either path.
Buffer.BlockCopy(source, 0, dest, 0, 2 * source.Length); return; } for (int i = 0; i < source.Length; i++) { dest[i] = (short)
source[i]; } } public static void UInt32sToInt32s(uint[] source, int sourceOffset, int[] dest, int destOffset, int count) { if
(count >= BlockCopyTresholdInt32) { Buffer.BlockCopy(source, 4 * sourceOffset, dest, 4 * destOffset, 4 * count); return; } for (int i =
0; i < count; i++) { dest[destOffset + i] = (int)source[sourceOffset + i]; } } public static void UInt32sToInt32s(uint[] source,
long sourceOffset, int[] dest, long destOffset, long count) { checked { UInt32sToInt32s(source, (int)sourceOffset, dest, (int)
destOffset, (int) count); } } public static void UInt32sToInt32s(uint[] source, int[] dest, int count) { if (source.Length >=
BlockCopyTresholdInt32) { Buffer.BlockCopy(source, 0, dest, 0, 4 * count); return; } for (int i = 0; i < count; i++) { dest[i]
= (int)source[i]; } } public static void UInt32sToInt32s(uint[] source, int[] dest, long count) { UInt32sToInt32s(source, 0,
dest, 0, checked((int)count)); } public static void UInt32sToInt32s(uint[] source, int[] dest) { if (source.Length >=
BlockCopyTresholdInt32) { Buffer.BlockCopy(source, 0, dest, 0, 4 * source.Length); return; } for (int i = 0; i < source.Length;
i++) { dest[i] = (int)source[i]; } } public static void Int32sToUInt32s(int[] source, int sourceOffset, uint[] dest, int
destOffset, int count) { if (count >= BlockCopyTresholdInt32) { Buffer.BlockCopy(source, 4 * sourceOffset, dest, 4 * destOffset,
4 * count); return; } for (int i = 0; i < count; i++) { dest[destOffset + i] = (uint)source[sourceOffset
+ i]; } } public static void Int32sToUInt32s(int[] source, long sourceOffset, uint[] dest, long destOffset, long count) {
// Each of the three narrowings is checked, so any offset or count outside int range throws before
// the 32-bit copy runs. That copy uses a 32-element threshold and a byte scale of 4.
checked { Int32sToUInt32s(source, (int) sourceOffset, dest, (int) destOffset, (int) count); } } public static void
Int32sToUInt32s(int[] source, uint[] dest, int count) { if (source.Length >= BlockCopyTresholdInt32) { Buffer.BlockCopy
(source, 0, dest, 0, 4 * count); return; } for (int i = 0; i < count; i++) { dest[i] = (uint)source[i]; } } public static void
Int32sToUInt32s(int[] source, uint[] dest, long count) { Int32sToUInt32s(source, 0, dest, 0, checked((int)count)); }
public static void Int32sToUInt32s(int[] source, uint[] dest) { if (source.Length >= BlockCopyTresholdInt32) {
// 40 ints pass the 32-element threshold and go as one 160-byte block. 10 ints go through the loop,
// where the unchecked cast maps -1 to 4294967295 just as the raw copy does.
Buffer.BlockCopy(source, 0, dest, 0, 4 * source.Length); return; } for (int i = 0; i < source.Length; i++)
{ dest[i] = (uint)source[i]; } } private static void SBytesToBytesBlockCopy(sbyte[] sbytes, byte[] bytes) {
// The private SBytesToBytes variants here are the candidates Main times; each converts the whole
// sbytes array into bytes, which must be at least as long. This one uses BlockCopy for every
// length.
Buffer.BlockCopy(sbytes, 0, bytes, 0, sbytes.Length); } private static void SBytesToBytesNaiveLoop(sbyte[] sbytes, byte[]
bytes) { for (int i = 0; i < sbytes.Length; i++) { bytes[i] = (byte)sbytes[i]; } } private static void SBytesToBytesHybrid(sbyte[]
sbytes, byte[] bytes) { if (sbytes.Length >= BlockCopyTresholdInt32) { Buffer.BlockCopy(sbytes, 0, bytes, 0, sbytes.Length);
// The switch variant unrolls lengths 0 to 32. It jumps to the case equal to the length, where case
// n copies index n - 1 and then falls to case n - 1, so every element is written exactly once from
// the top down. For length 3: case 3 copies [2], case 2 copies [1], case 1 copies [0] and breaks.
// Lengths above 32 reach default and use BlockCopy. The hybrid variant just above, unlike the
// public byte forms, splits at the 32-element Int32 threshold.
return; } for (int i = 0; i < sbytes.Length; i++) { bytes[i] = (byte)sbytes[i]; } } private static void SBytesToBytesHybridSwitch
(sbyte[] sbytes, byte[] bytes) { switch (sbytes.Length) { case 32: bytes[31] = (byte)sbytes[31]; goto case 31; case 31:
bytes[30] = (byte)sbytes[30]; goto case 30; case 30: bytes[29] = (byte)sbytes[29]; goto case 29; case 29:
bytes[BlockCopyTresholdInt16] = (byte)sbytes[BlockCopyTresholdInt16]; goto case 28; case 28: bytes[27] = (byte)sbytes[27];
// Cases 29 and 25 index with BlockCopyTresholdInt16 (28) and BlockCopyTresholdByte (24). Those
// slots copy elements 28 and 24 only while the constants keep those values, so changing a
// threshold would change which element those cases copy.
goto case 27; case 27: bytes[26] = (byte)sbytes[26]; goto case 26; case 26: bytes[25] = (byte)sbytes[25]; goto case 25; case
25: bytes[BlockCopyTresholdByte] = (byte)sbytes[BlockCopyTresholdByte]; goto case 24; case 24: bytes[23] = (byte)sbytes[23];
goto case 23; case 23: bytes[22] = (byte)sbytes[22]; goto case 22; case 22: bytes[21] = (byte)sbytes[21]; goto case 21; case
21: bytes[20] = (byte)sbytes[20]; goto case 20; case 20: bytes[19] = (byte)sbytes[19]; goto case 19; case 19: bytes[18] =
(byte)sbytes[18]; goto case 18; case 18: bytes[17] = (byte)sbytes[17]; goto case 17; case 17: bytes[16] = (byte)sbytes[16];
goto case 16; case 16: bytes[15] = (byte)sbytes[15]; goto case 15; case 15: bytes[14] = (byte)sbytes[14]; goto case 14; case
14: bytes[13] = (byte)sbytes[13]; goto case 13; case 13: bytes[12] = (byte)sbytes[12]; goto case 12; case 12: bytes[11] =
(byte)sbytes[11]; goto case 11; case 11: bytes[10] = (byte)sbytes[10]; goto case 10; case 10: bytes[9] = (byte)sbytes[9];
goto case 9; case 9: bytes[8] = (byte)sbytes[8]; goto case 8; case 8: bytes[7] = (byte)sbytes[7]; goto case 7; case 7:
bytes[6] = (byte)sbytes[6]; goto case 6; case 6: bytes[5] = (byte)sbytes[5]; goto case 5; case 5: bytes[4] = (byte)sbytes[4];
// Case 1 ends the chain at index 0 and case 0 copies nothing, so an empty array is handled without
// touching either buffer.
goto case 4; case 4: bytes[3] = (byte)sbytes[3]; goto case 3; case 3: bytes[2] = (byte)sbytes[2]; goto case 2; case 2:
bytes[1] = (byte)sbytes[1]; goto case 1; case 1: bytes[0] = (byte)sbytes[0]; break; case 0: break; default:
Buffer.BlockCopy(sbytes, 0, bytes, 0, sbytes.Length); break; } } private static void SBytesToBytesMarshalCopy(sbyte[] sbytes,
byte[] buffer) { GCHandle handle = GCHandle.Alloc(sbytes,
GCHandleType.Pinned); Marshal.Copy(new IntPtr(handle.AddrOfPinnedObject().ToInt64()), buffer, 0, sbytes.Length); handle.Free();
} private static void Int32sToUInt32sBlockCopy(int[] ints, uint[] uints) { Buffer.BlockCopy(ints, 0, uints, 0, 4 * ints.Length);
} private static void Int32sToUInt32sNaiveLoop(int[] ints, uint[] uints) { for (int i = 0; i < ints.Length; i++) { uints[i] =
(uint)ints[i]; } } private static void Int32sToUInt32sHybrid(int[] ints, uint[] uints) { if (ints.Length >= BlockCopyTresholdInt32)
{ Buffer.BlockCopy(ints, 0, uints, 0, 4 * ints.Length); return; } for (int i = 0; i < ints.Length; i++) { uints[i] = (uint)ints
[i]; } } private static void Main() { Console.WriteLine("Timing SByte[] to Byte[] copy operations "); Console.WriteLine(
"Abbreviations:"); Console.WriteLine("  N = ArrayLength"); Console.WriteLine("  A = System.Buffer.BlockCopy"); Console.WriteLine
("  B = Naive Loop"); Console.WriteLine("  C = System.Marshal.Copy"); Console.WriteLine("  D = Hybrid BlockCopy/Naive"); Console.
WriteLine("  E = Hybrid BlockCopy/Switch"); Console.WriteLine("  (all times in nanoseconds)"); Console.WriteLine(); Console.
WriteLine("{0,10} || {1,10} | {2,10} | {3,10} | {4,10} | {5,10} |", "N", "A", "B", "C", "D", "E"); Console.WriteLine(
"-----------++------------+------------+------------+------------+------------+"); int iterations = 10000000; int arrayLength = 2;
// Each size gets a fresh pair of equal-length arrays, and GC.Collect runs first so garbage left
// from the previous size is collected before its timings start.
while (arrayLength < 66000) { GC.Collect(); sbyte[] sbytes = new sbyte[arrayLength]; byte[] bytes = new byte[sbytes.Length]; DateTime
start;TimeSpan copyBlockCopy;start = DateTime.Now;for (int i = 0; i < iterations; i++) SBytesToBytesBlockCopy(sbytes, bytes);
// Each method is timed by subtracting DateTime.Now readings taken around a loop of iterations
// calls on the same pair of arrays, so each figure is an average over the whole batch.
copyBlockCopy = DateTime.Now - start;TimeSpan copyNaive;start = DateTime.Now;for (int i = 0; i < iterations; i++)
SBytesToBytesNaiveLoop(sbytes, bytes);copyNaive = DateTime.Now - start;TimeSpan copyMarshal;start = DateTime.Now;for (int i = 0; i
< iterations; i++) SBytesToBytesMarshalCopy(sbytes, bytes);copyMarshal = DateTime.Now - start;TimeSpan copyHybrid;start =
DateTime.Now;for (int i = 0; i < iterations; i++) SBytesToBytesHybrid(sbytes, bytes);copyHybrid = DateTime.Now - start;
TimeSpan copyHybridSwitch;start = DateTime.Now;for (int i = 0; i < iterations; i++) SBytesToBytesHybridSwitch(sbytes, bytes);
// Per-call nanoseconds are 1,000,000 * TotalMilliseconds / iterations. For example, 500 ms over
// 10,000,000 calls prints 50.
copyHybridSwitch = DateTime.Now - start;Console.WriteLine("{0,10} || {1,10:f0} | {2,10:f0} | {3,10:f0} | {4,10:f0} | {5,10:f0} |",
arrayLength, 1000000.0 * copyBlockCopy.TotalMilliseconds / iterations, 1000000.0 * copyNaive.TotalMilliseconds / iterations,
1000000.0 * copyMarshal.TotalMilliseconds / iterations, 1000000.0 * copyHybrid.TotalMilliseconds / iterations, 1000000.0 *
copyHybridSwitch.TotalMilliseconds / iterations);if (arrayLength < 32) arrayLength++;else { arrayLength = 2 * arrayLength;
// Lengths step by one from 2 to 32, then double while iterations halve with integer division. 32
// becomes 64 at 5,000,000 iterations, and so on up to 65536 at 4882 iterations; the next doubling,
// to 131072, ends the loop.
iterations = iterations / 2; } } } } }
