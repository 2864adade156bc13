/*
 * Reads and writes one cell of a CSV row as a typed value. A CsvValue holds a shared string list
 * and an index, and each typed property parses or formats the string at that position with
 * invariant-culture number, date and version formats. GetValue and SetValue pick the matching
 * property through a static table from CLR type to SupportedType, which the static constructor
 * fills once. Previous and Next create new views over the same list, so a write through any view
 * is seen by all of them. Parse failures end in FormatError, which always throws a
 * FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream.Csv
{
	/// <summary>
	/// A CSV row-value with supporting formatters, 
	/// sharing a the CsvRow string list.
	/// </summary>
	public class CsvValue
	{
		/// <summary>
		/// Thousands grouping with no decimals: with the invariant culture 1234567 is written as
		/// "1,234,567", and the AllowThousands styles accept that text when it is read back.
		/// </summary>
		private const string integerFormat = "#,##0";
		private const NumberStyles integerNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands;
		/// <summary>
		/// Same as the signed style but without AllowLeadingSign, so a cell such as "-5" fails to
		/// parse and the UInt32 and UInt64 getters raise a FormatException.
		/// </summary>
		private const NumberStyles unsignedIntegerNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands;

		// supporting floating point formats
		private const string floatFormat = "#,##0.00";
		/// <summary>
		/// Values are written with floatFormat, which rounds to two decimals: 3.14159 is stored as
		/// "3.14", so a Double or Single read back keeps only that precision. This style does not
		/// allow exponent notation.
		/// </summary>
		private const NumberStyles floatNumberStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands;

		// unified alignment to be cultural independent
		private static readonly Dictionary<Type, SupportedType> supportedTypes = new Dictionary<Type, SupportedType>(13);
		private static readonly CultureInfo culture = CultureInfo.InvariantCulture;
		/// <summary>
		/// The invariant sortable pattern plus milliseconds, yyyy-MM-ddTHH:mm:ss.fff, with no
		/// time-zone part. The getter parses only this exact pattern.
		/// </summary>
		private static readonly string dateTimeFormat = culture.DateTimeFormat.SortableDateTimePattern + ".fff";
		private static readonly string[] dateTimeFormats = new[] { dateTimeFormat };
		private static readonly char[] versionSeperator = new[] { '.' };

		/// <summary>
		/// Registers the ten types that GetValue and SetValue accept. Any other type maps to the
		/// default SupportedType value.
		/// </summary>
		static CsvValue()
		{
			supportedTypes[typeof (Int32)]   = SupportedType.Int32;
			supportedTypes[typeof (UInt32)]  = SupportedType.UInt32;
			supportedTypes[typeof (Int64)]   = SupportedType.Int64;
			supportedTypes[typeof (UInt64)]  = SupportedType.UInt64;
			supportedTypes[typeof (Double)]  = SupportedType.Double;
			supportedTypes[typeof (Single)]  = SupportedType.Single;
			supportedTypes[typeof (Version)] = SupportedType.Version;
			supportedTypes[typeof (DateTime)]= SupportedType.DateTime;
			supportedTypes[typeof (String)]  = SupportedType.String;
			supportedTypes[typeof (bool)]    = SupportedType.Bool;
		}

		public static SupportedType Supported(Type type)
		{
			SupportedType supportedType;
			// TryGetValue leaves supportedType at default(SupportedType) when the type is not
			// registered, and that value is returned as is.
			supportedTypes.TryGetValue(type, out supportedType);
			return supportedType;
		}
		
		internal CsvValue(IList<string> access, int index)
		{
			this.access = access;
			this.index  = index;
		}

		public bool IsEmpty
		{
			get
			{
				// The index may lie past the end of the list, since Next never checks bounds. Such
				// a cell counts as empty instead of throwing.
				if (index >= access.Count)
					return true;
				
				return String.IsNullOrEmpty(access[index]);
			}
		}

		public int Index
		{
			get { return index; }
		}

		public CsvValue Previous
		{
			// Index 0 has no predecessor, so null is returned there.
			get { return index > 0 ? new CsvValue(access, index-1) : null; }
		}

		public CsvValue Next
		{
			// No upper bound is checked here. IsEmpty reports a cell past the end as empty, while
			// the typed properties index the list directly.
			get { return new CsvValue(access, index+1); }
		}

		public T GetValue<T>()
		{
			Type type = typeof(T);
			SupportedType supportedType = Supported(type);
			// Each case reads through the typed property and boxes the result, then unboxes it to
			// T, which matches because T chose the case.
			switch (supportedType)
			{
			case SupportedType.None:     throw new ArgumentException("Unsupported type: '" + type.FullName + "'");
			case SupportedType.Int32:    return (T)(object)(Int32);
			case SupportedType.UInt32:   return (T)(object)(UInt32);
			case SupportedType.Int64:    return (T)(object)(Int64);
			case SupportedType.UInt64:   return (T)(object)(UInt64);
			case SupportedType.Double:   return (T)(object)(Double);
			case SupportedType.Single:   return (T)(object)(Single);
			case SupportedType.Version:  return (T)(object)(Version);
			case SupportedType.DateTime: return (T)(object)(DateTime);
			case SupportedType.String:   return (T)(object)(String);
			case SupportedType.Bool:     return (T)(object)(Boolean);
			}

			throw new ArgumentException("Missing supported type entry for: '" + type.FullName + "'");
		}

		public void SetValue<T>(T value)
		{
			// Null, including a null Version or string, clears the cell to an empty string.
			if (null == (object)value)
			{
				String = String.Empty;
				return;
			}

			// The runtime type picks the case, so SetValue<object>(5) still stores 5 through Int32
			// rather than failing on typeof(object).
			Type type = value.GetType();
			SupportedType supportedType = Supported(type);
			switch (supportedType)
			{
			case SupportedType.None:     throw new ArgumentException("Unsupported type: '" + type.FullName + "'", "value");
			case SupportedType.Int32:    Int32    = (Int32)   (object)value; break;
			case SupportedType.UInt32:   UInt32   = (UInt32)  (object)value; break;
			case SupportedType.Int64:    Int64    = (long)    (object)value; break;
			case SupportedType.UInt64:   UInt64   = (ulong)   (object)value; break;
			case SupportedType.Double:   Double   = (double)  (object)value; break;
			case SupportedType.Single:   Single   = (float)   (object)value; break;
			case SupportedType.Version:  Version  = (Version) (object)value; break;
			case SupportedType.DateTime: DateTime = (DateTime)(object)value; break;
			case SupportedType.String:   String   = (string)  (object)value; break;
			case SupportedType.Bool:     Boolean  = (bool)    (object)value; break;

			default: throw new ArgumentException("Missing supported type entry for: '" + type.FullName + "'", "value");
			}
		}

		#region -- private --

		private readonly IList<string> access;
		private readonly int index;

		#endregion

		#region -- public formatted representation --

		/// <summary>
		/// Simple string conversion
		/// </summary>
		public string String
		{
			get
			{
				string val = access[index];
				return val;
			}
			set
			{
				// Null is stored as an empty string so that cells written here never hold null.
				if (value == null)
				{
					access[index] = string.Empty;
					return;
				}

				access[index] = value;
			}
		}
		
		/// <summary>
		/// Floating point number support
		/// </summary>
		public double Double
		{
			get
			{
				string s = access[index];
				double value;
				// FormatError always throws, so value is returned only after a successful parse.
				if (!Double.TryParse(s, floatNumberStyle, culture, out value))
					FormatError(s, floatFormat, "Double");

				return value;
			}
			set
			{
				access[index] = value.ToString(floatFormat, culture);
			}
		}
		
		/// <summary>
		/// Floating point number support
		/// </summary>
		public float Single
		{
			get
			{
				string s = access[index];
				float value;
				if (!float.TryParse(s, floatNumberStyle, culture, out value))
					FormatError(s, floatFormat, "Single");

				return value;
			}
			set
			{
				access[index] = value.ToString(floatFormat, culture);
			}
		}

		/// <summary>
		/// Signed, 32-bit integer number support
		/// </summary>
		public Int32 Int32
		{
			get
			{
				string s = access[index];
				int value;
				if (!int.TryParse(s, integerNumberStyle, culture, out value))
					FormatError(s, integerFormat, "Int32");

				return value;
			}
			set
			{
				access[index] = value.ToString(integerFormat, culture);
			}
		}
		
		/// <summary>
		/// Unsigned, 32-bit integer number support
		/// </summary>
		public UInt32 UInt32
		{
			get
			{
				string s = access[index];
				uint value;
				if (!uint.TryParse(s, unsignedIntegerNumberStyle, culture, out value))
					FormatError(s, integerFormat, "UInt32");

				return value;
			}
			set
			{
				access[index] = value.ToString(integerFormat, culture);
			}
		}
		
		/// <summary>
		/// Signed, 64-bit integer number support
		/// </summary>
		public Int64 Int64
		{
			get
			{
				string s = access[index];
				long value;
				if (!Int64.TryParse(s, integerNumberStyle, culture, out value))
					FormatError(s, integerFormat, "Int64");

				return value;
			}
			set
			{
				access[index] = value.ToString(integerFormat, culture);
			}
		}

		/// <summary>
		/// boolean value support
		/// </summary>
		public bool Boolean
		{
			get
			{
				string s = access[index];

				// The comparison is done in upper case, so "true", "TRUE" and "True" all match
				// bool.ToString().
				bool isTrue  = string.CompareOrdinal(s.ToUpper(), true.ToString().ToUpper())  == 0;
				bool isFalse = string.CompareOrdinal(s.ToUpper(), false.ToString().ToUpper()) == 0;
				bool isEmpty = string.IsNullOrEmpty(s);

				if (!isTrue && !isFalse && !isEmpty)
					FormatError(s, "True or False (any casing)", "Boolean");

				// An empty cell passes the check above and reads as false.
				return isTrue;
			}
			set
			{
				// Writes "True" or "False", which the getter accepts in any casing.
				access[index] = value ? true.ToString() : false.ToString();
			}
		}
		
		/// <summary>
		/// Unsigned, 64-bit integer number support
		/// </summary>
		public UInt64 UInt64
		{
			get
			{
				string s = access[index];
				ulong value;
				if (!UInt64.TryParse(s, unsignedIntegerNumberStyle, culture, out value))
					FormatError(s, integerFormat, "UInt64");

				return value;
			}
			set
			{
				access[index] = value.ToString(integerFormat, culture);
			}
		}
		
		/// <summary>
		/// Sortable DateTime format with milliseconds
		/// </summary>
		public DateTime DateTime
		{
			get
			{
				string s = access[index];
				DateTime value;

				// AssumeLocal marks the parsed value as local time because the stored text carries
				// no zone. The setter writes the value's clock time without converting it.
				if (!DateTime.TryParseExact(s, dateTimeFormats, culture, DateTimeStyles.AssumeLocal, out value))
					FormatError(s, dateTimeFormat, "DateTime");

				return value;
			}
			set
			{
				access[index] = value.ToString(dateTimeFormat, culture);
			}
		}
		
		/// <summary>
		/// Version format with optional builds, 'vMajor.Minor.Build?.Revision?'
		/// </summary>
		public Version Version
		{
			get
			{
				Version version;
				string s = access[index];

				// remove the prefix in the string
				if (!string.IsNullOrEmpty(s))
				{
					// FormatError throws here, so the Substring below runs only for text that
					// starts with 'v'.
					if(s[0] != 'v')
					{
						// cannot deserialize version without v pre
						FormatError(s, "'v''major'.'minor'.'build'.'revision'", "Version");
					}
					s = s.Substring(1); // remove v
				}
				else
				{
					// An empty cell reads as new Version(), that is version 0.0, not null.
					return new Version();
				}
				string[] versions = s.Split(versionSeperator);
				// Despite its name, failed is true only while every part parses: it starts true
				// and is ANDed with each TryParse result, so !failed below means a parse error or
				// a wrong part count.
				bool failed = true;

				// need to have at least major & minor
				if (versions.Length >= 2 && versions.Length <= 4)
				{
					// parse as much as we can
					int major, minor, build, revision;
					// Example: "v1.2.3" loses its 'v' and splits into {"1","2","3"}, which gives
					// build 3 and revision -1, so Version(1,2,3) is built below.
					failed &= Int32.TryParse(versions[0], out major);
					failed &= Int32.TryParse(versions[1], out minor);
					if (versions.Length > 2)
					{
						failed &= Int32.TryParse(versions[2], out build);
					}
					else
					{
						// -1 marks a missing part, matching how Version reports an undefined Build
						// or Revision, and selects the shorter constructor below.
						build = -1;
					}
					if (versions.Length > 3)
					{
						failed &= Int32.TryParse(versions[3], out revision);
					}
					else
					{
						revision = -1;
					}

					// construct as many as we can
					if(revision < 0 )
					{
						if(build < 0)
						{
							// revision & build not defined
							version = new Version(major, minor);
						}
						else
						{
							// revision not defined
							version = new Version(major, minor, build);
						}
					}
					else
					{
						// all defined
						version = new Version(major, minor, build, revision);
					}
				}
				else
				{
					// One part, or more than four, is rejected: failed is set false so the check
					// below throws.
					failed = false;
					version = null;
				}

				if (!failed)
				{
					FormatError(s, "'v''major'.'minor'.'build'.'revision'", "Version");
				}
				return version;
			}
			set
			{
				string s;
				if (value == null)
				{
					s = String.Empty;
				}
				else
				{
					int major = value.Major;
					int minor = value.Minor;
					int build = value.Build;
					int revision = value.Revision;

					if (revision < 0)
					{
						if (build < 0)
						{
							s = string.Format("v{0}.{1}", major, minor);
						}
						else
						{
							s = string.Format("v{0}.{1}.{2}", major, minor, build);
						}
					}
					else
					{
						s = string.Format("v{0}.{1}.{2}.{3}", major, minor, build, revision);
					}
				}
				access[index] = s;
			}
		}

		/// <summary>
		/// Always throws a FormatException naming the cell text, the expected format and the target
		/// type. Callers rely on it never returning.
		/// </summary>
		private static void FormatError(string value, string format, string type)
		{
			throw new FormatException(value + "' is not of format '" + format + " (" + type + ")");
		}

		#endregion
	}
}
