#region Using directives

using System;
using System.Globalization;

using Zentevik.EvvaVex.Private.Interfaces.Stable._101.DataAccess;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
	/// <summary>
	/// <para>Build in type wrapping the Dicom DA format for dates.</para>
	/// <para>It may be formatted using a DICOM compliant format;</para>
	/// <para>Or an extended format (for example: yyyy.MM.dd).</para>
	/// <para>Default format is DICOM DA.</para>
	/// <para>Use the <see cref="Format"/> property to choose the right format.</para>
	/// </summary>
	[Serializable]
	public class DicomDate : IFormattable, IComparable, IConvertible
	{
		#region Fields

		/// <summary>
		/// Stays MinValue for null, empty, or rejected input. Such instances compare equal to each
		/// other and earlier than any parsed date.
		/// </summary>
		DateTime dateTime = DateTime.MinValue;

		#endregion

		#region Static 

		/// <summary>
		/// Parsing accepts both the DICOM form and the dotted form, for example "20240305" and
		/// "2024.03.05".
		/// </summary>
		private static string[] dicomDateFormat = new string[] {"yyyyMMdd", "yyyy.MM.dd"};
       
		/// <summary>
		/// Format is static. Setting it changes IConvertible.ToString for every DicomDate in the
		/// process.
		/// </summary>
		private static string defaultFormat = dicomDateFormat[0];

		#endregion
		
		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="dicomDate">The DICOM date to store in this DicomDate.</param>
		public DicomDate(string dicomDate)
		{
			if (!string.IsNullOrEmpty(dicomDate) && DateTimeUtil.IsCorrectDate(dicomDate))
			{
				// Throws FormatException if IsCorrectDate accepts a string that neither pattern
				// matches.
				dateTime = DateTime.ParseExact(dicomDate,
				                               dicomDateFormat,
				                               CultureInfo.InvariantCulture,
				                               DateTimeStyles.AllowTrailingWhite);
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Specifies how DicomDate is going to be formatted in other classes (like ToString).
		/// </summary>
		static public string Format
		{
			get { return defaultFormat;}
			set	{	defaultFormat = value;	}
		}

		#endregion

		#region Public Methods

		#region Overridden Override Function inherited from IFormattable

		/// <summary>
		/// Returns a formatted string of the date according to the format specified by the IFormatProvider.
		/// </summary>
		/// <param name="format">The format string according to which DicomDate will be formatted</param>
		/// <param name="formatProvider">an IFormatProvider object retaining to the current culture</param>
		/// <returns>The formatted string</returns>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			// Ignores the static Format. A null format uses "G", which includes a time part.
			return (dateTime.ToString(format, formatProvider));
		}

		#endregion

		#region Overridden Override Function inherited from IComparable

		/// <summary>
		/// the method compare the DicomDate object with another object. If the
		/// other object is a DicomDate object, it compares the value of each. If
		/// the other object is not a DicomDate object, it throws an ArgumentException
		/// </summary>
		/// <param name="dicomDateObject">the object which will be compared to this one.</param>
		/// <returns>
		/// <para>A signed number indicating the relative values of the other object and this instance.</para>
		/// <para>Less than zero: This instance is earlier than the other object.</para>
		/// <para>Zero: This instance is the same as the object..</para>
		/// <para>Greater than zero: This instance is later than the other object.</para>
		/// </returns>
		public int CompareTo(object dicomDateObject)
		{
			// Any other type, including null, throws ArgumentException.
			if(dicomDateObject is DicomDate)
			{
				DateTime aDateTime = ((DicomDate)dicomDateObject).dateTime;
				return this.dateTime.CompareTo(aDateTime);
			}
			throw new ArgumentException("Object is not a DicomDate");
		}
		#endregion

		#region IConvertible Members

		/// <summary>
		/// Converts the wrapped date to an unsigned 64 bit integer.
		/// </summary>
		ulong IConvertible.ToUInt64(System.IFormatProvider provider)
		{
			// DateTime's IConvertible throws InvalidCastException for every numeric, bool and char
			// target, so all of these conversions throw.
			return ((IConvertible)this.dateTime).ToUInt64(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a signed byte.
		/// </summary>
		sbyte IConvertible.ToSByte(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToSByte(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a double.
		/// </summary>
		double IConvertible.ToDouble(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToDouble(provider);
		}

		/// <summary>
		/// Returns the wrapped date.
		/// </summary>
		DateTime IConvertible.ToDateTime(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToDateTime(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a float.
		/// </summary>
		float IConvertible.ToSingle(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToSingle(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a boolean.
		/// </summary>
		bool IConvertible.ToBoolean(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToBoolean(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a signed 32 bit integer.
		/// </summary>
		int IConvertible.ToInt32(System.IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToInt32(provider);
		}

		/// <summary>
		/// Converts the wrapped date to an unsigned 16 bit integer.
		/// </summary>
		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToUInt16(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a signed 16 bit integer.
		/// </summary>
		short IConvertible.ToInt16(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToInt16(provider);
		}

		/// <summary>
		/// Formats the wrapped date using the current <see cref="Format"/>.
		/// </summary>
		string IConvertible.ToString(IFormatProvider provider)
		{
			// The only conversion that uses the static Format.
			return this.dateTime.ToString(Format, provider);
		}

		/// <summary>
		/// Converts the wrapped date to a byte.
		/// </summary>
		byte IConvertible.ToByte(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToByte(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a char.
		/// </summary>
		char IConvertible.ToChar(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToChar(provider);
		}

		/// <summary>
		/// Converts the wrapped date to a signed 64 bit integer.
		/// </summary>
		long IConvertible.ToInt64(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToInt64(provider);
		}

		/// <summary>
		/// Returns the type code for this instance.
		/// </summary>
		TypeCode IConvertible.GetTypeCode()
		{
			// Returns TypeCode.DateTime, so Convert.ChangeType treats this object as a DateTime.
			return ((IConvertible)this.dateTime).GetTypeCode();
		}

		/// <summary>
		/// Converts the wrapped date to a decimal.
		/// </summary>
		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToDecimal(provider);
		}

		/// <summary>
		/// Converts the wrapped date to the given type.
		/// </summary>
		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			// Conversion to string here is handled by DateTime and does not use Format.
			return ((IConvertible)this.dateTime).ToType(conversionType, provider);
		}

		/// <summary>
		/// Converts the wrapped date to an unsigned 32 bit integer.
		/// </summary>
		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			return ((IConvertible)this.dateTime).ToUInt32(provider);
		}
        #endregion
        #endregion
	}
}
