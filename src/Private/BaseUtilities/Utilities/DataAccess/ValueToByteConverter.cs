/*
 * Lets a value be written through one typed field and read back through another, or as its raw
 * bytes, because every field starts at offset zero of the same storage.
 */
using System.Runtime.InteropServices;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Overlays value types on the same memory so their raw bytes can be read and swapped.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public sealed class ValueToByteConverter
	{
		[FieldOffset(0)]
		public Bytes AsBytes;
		[FieldOffset(0)]
		public char AsChar;
		[FieldOffset(0)]
		public short AsInt16;
		[FieldOffset(0)]
		public ushort AsUInt16;
		[FieldOffset(0)]
		public int AsInt32;
		[FieldOffset(0)]
		public uint AsUInt32;
		[FieldOffset(0)]
		public long AsInt64;
		[FieldOffset(0)]
		public float AsFloat;
		[FieldOffset(0)]
		public double AsDouble;

		/// <summary>
		/// Packed to eight consecutive bytes so that B1 to B8 line up with the bytes of the widest
		/// overlaid value.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct Bytes
		{
			public byte B1;
			public byte B2;
			public byte B3;
			public byte B4;
			public byte B5;
			public byte B6;
			public byte B7;
			public byte B8;

			/// <summary>
			/// The swaps reverse byte order in place on the converter's field. Setting AsUInt16 to
			/// 0x1234 and calling AsBytes.Swap2() makes AsUInt16 read 0x3412.
			/// </summary>
			public void Swap2()
			{
				byte tmp = this.B1;
				this.B1 = this.B2;
				this.B2 = tmp;
			}
			public void Swap4()
			{
				byte tmp = this.B1;
				this.B1 = this.B4;
				this.B4 = tmp;
				tmp = this.B2;
				this.B2 = this.B3;
				this.B3 = tmp;
			}
			public void Swap8()
			{
				byte tmp = this.B1;
				this.B1 = this.B8;
				this.B8 = tmp;
				tmp = this.B2;
				this.B2 = this.B7;
				this.B7 = tmp;
				tmp = this.B3;
				this.B3 = this.B6;
				this.B6 = tmp;
				tmp = this.B4;
				this.B4 = this.B5;
				this.B5 = tmp;
			}
		}
	}
}
