/*
 * Non-generic static accessors each return the single shared ArrayCacheLargeEnough<T> instance for
 * one element type, so every caller of that type draws from the same size-class stacks without
 * naming the generic type.
 */
using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	public static class ObjectArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<object> Cache
		{
			get { return ArrayCacheLargeEnough<object>.Cache; }
		}
	}
	
	
	public static class StringArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<string> Cache
		{
			get { return ArrayCacheLargeEnough<string>.Cache; }
		}
	}
	
	
	public static class IntPtrArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<IntPtr> Cache
		{
			get { return ArrayCacheLargeEnough<IntPtr>.Cache; }
		}
	}
	
	
	/// <summary>
	/// An int request for 100 elements is served from the 128-element stack, the smallest
	/// predefined power of two not below it.
	/// </summary>
	public static class Int32ArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<int> Cache
		{
			get { return ArrayCacheLargeEnough<int>.Cache; }
		}
	}
	
	
	public static class UInt32ArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<uint> Cache
		{
			get { return ArrayCacheLargeEnough<uint>.Cache; }
		}
	}
	
	
	public static class Int16ArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<short> Cache
		{
			get { return ArrayCacheLargeEnough<short>.Cache; }
		}
	}
	
	
	public static class UInt16ArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<ushort> Cache
		{
			get { return ArrayCacheLargeEnough<ushort>.Cache; }
		}
	}
	
	
	/// <summary>
	/// Byte requests above 524288 elements are rounded up to a multiple of 262144 instead, so
	/// 600000 becomes 786432.
	/// </summary>
	public static class ByteArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<byte> Cache
		{
			get { return ArrayCacheLargeEnough<byte>.Cache; }
		}
	}
	
	
	public static class CharArrayCacheLargeEnough
	{
		public static ArrayCacheLargeEnough<char> Cache
		{
			get { return ArrayCacheLargeEnough<char>.Cache; }
		}
	}
}
