/*
 * Non-generic static accessors each return the single shared ArraySizeOneCache<T> instance for
 * int, string, bool or byte, so callers need not name the generic type.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
	public static class Int32ArraySizeOneCache
	{
		public static ArraySizeOneCache<int> Cache
		{
			get { return ArraySizeOneCache<int>.Cache; }
		}
	}
	
	
	/// <summary>
	/// String is a class type, so freed size-one arrays are cleared before being pushed back on the
	/// stack.
	/// </summary>
	public static class StringArraySizeOneCache
	{
		public static ArraySizeOneCache<string> Cache
		{
			get { return ArraySizeOneCache<string>.Cache; }
		}
	}
	
	
	public static class BooleanArraySizeOneCache
	{
		public static ArraySizeOneCache<bool> Cache
		{
			get { return ArraySizeOneCache<bool>.Cache; }
		}
	}
	
	
	public static class ByteArraySizeOneCache
	{
		public static ArraySizeOneCache<byte> Cache
		{
			get { return ArraySizeOneCache<byte>.Cache; }
		}
	}
}
