#region Using Directives

using System;
using Zentevik.EvvaVex.Private.Base.Utilities.Caching;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	using Convert = System.Convert;

	/// <summary>
	/// This class separated a string into different parts in an array. This is used for getting
	/// elements of an array as a different type. For instance, probing from an 120 byte array
	/// does not result in a uint[30] parameter. Use this "StringParser" to do it.
	/// </summary>
	public sealed class StringParser
	{
		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="s">The string to parse.</param>
		public StringParser(string s)
		{
			// The string is split only when a Get method runs, so Separators can still be set
			// after construction.
			sourceString = s;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets/Sets the string separators.
		/// </summary>
		public char[] Separators
		{
			get { return separators; }
			// A null value makes String.Split split on white space.
			set { separators = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns an array of bytes based on this string.
		/// </summary>
		/// <returns>The byte array based on this string.</returns>
		public byte[] GetByteArray()
		{
			// Split keeps empty segments, so "1,,2" yields an empty middle entry and Convert
			// throws FormatException. A null source string throws in Parse.
			this.Parse();

			byte[] bytes = new byte[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				// Decimal text only, read with the current culture. Values outside 0..255 throw
				// OverflowException.
				bytes[i] = Convert.ToByte(stringArray[i]);
			}

			return bytes;

		}

		/// <summary>
		/// Returns an array of signed 16 bit integers based on this string.
		/// </summary>
		/// <returns>The Int16 array based on this string.</returns>
		public short[] GetInt16Array()
		{
			this.Parse();

			short[] ints = new short[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				// A segment containing lowercase "0x" is read as base 16 and wraps into the signed
				// range, for example "0xFFFF" gives -1 and "0x7FFF" gives 32767.
				if (stringArray[i].IndexOf("0x") >= 0)
				{
					ints[i] = Convert.ToInt16(stringArray[i], 16);
				}
				else
				{
					ints[i] = Convert.ToInt16(stringArray[i]);
				}
				
			}

			return ints;
		}

		/// <summary>
		/// Returns an array of unsigned 16 bit integers based on this string.
		/// </summary>
		/// <returns>The UInt16 array based on this string.</returns>
		public ushort[] GetUInt16Array()
		{
			this.Parse();

			ushort[] uInts = new ushort[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				if (stringArray[i].IndexOf("0x") >= 0)
				{
					uInts[i] = Convert.ToUInt16(stringArray[i], 16);
				}
				else
				{
					uInts[i] = Convert.ToUInt16(stringArray[i]);
				}
			}

			return uInts;
		}

		/// <summary>
		/// Returns an array of signed 32 bit integers based on this string.
		/// </summary>
		/// <returns>The Int32 array based on this string.</returns>
		public int[] GetInt32Array()
		{
			this.Parse();

			int[] ints = new int[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				if (stringArray[i].IndexOf("0x") >= 0)
				{
					ints[i] = Convert.ToInt32(stringArray[i], 16);
				}
				else
				{
					ints[i] = Convert.ToInt32(stringArray[i]);
				}
			}

			return ints;
		}

		/// <summary>
		/// Returns an array of unsigned 32 bit integers based on this string.
		/// </summary>
		/// <returns>The UInt32 array based on this string.</returns>
		public uint[] GetUInt32Array()
		{
			this.Parse();

			uint[] uInts = new uint[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				// Unlike the signed 16 and 32 bit readers, this accepts decimal text only. A "0x"
				// segment throws FormatException.
				uInts[i] = Convert.ToUInt32(stringArray[i]);
			}

			return uInts;
		}

		/// <summary>
		/// Returns an array of signed 64 bit integers based on this string.
		/// </summary>
		/// <returns>The Int64 array based on this string.</returns>
		public long[] GetInt64Array()
		{
			this.Parse();

			long[] longs = new long[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				longs[i] = Convert.ToInt64(stringArray[i]);
			}

			return longs;
		}

		/// <summary>
		/// Returns an array of floats based on this string.
		/// </summary>
		/// <returns>The float array based on this string.</returns>
		public float[] GetSingleArray()
		{
			this.Parse();

			float[] floats = new float[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				// The invariant culture makes '.' the decimal point whatever the user locale. The
				// double is then rounded to the nearest float.
				floats[i] = (float)Convert.ToDouble(stringArray[i], System.Globalization.CultureInfo.InvariantCulture);
			}

			return floats;
		}

		/// <summary>
		/// Returns an array of doubles based on this string.
		/// </summary>
		/// <returns>The double array based on this string.</returns>
		public double[] GetDoubleArray()
		{
			this.Parse();

			double[] doubles = new double[stringArray.Length];
			for (int i = 0; i < stringArray.Length; i++)
			{
				doubles[i] = Convert.ToDouble(stringArray[i], System.Globalization.CultureInfo.InvariantCulture);
			}

			return doubles;
		}

		/// <summary>
		/// Returns an string array of the string segments.
		/// </summary>
		/// <returns>A string array of the string segments.</returns>
		public string[] GetStringArray()
		{
			this.Parse();
			for (int i = 0; i != stringArray.Length; i++)
			{
				// The returned array is this parser's own field and is replaced on the next Get
				// call.
				stringArray[i] = StringCache.Cache(stringArray[i]);
			}
			return stringArray;
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Runs on every Get call, so a change to Separators between calls takes effect.
		/// </summary>
		private void Parse()
		{
			stringArray = sourceString.Split(separators);
		}

		private string sourceString;
		private char[] separators;
		private string[] stringArray;

		#endregion
	}
}
