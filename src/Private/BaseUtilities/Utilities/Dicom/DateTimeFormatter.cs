#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Interfaces.Viewing.ResourceManager;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
	/// <summary>
	/// Static utility class nstigated to format dicom dates and times.
	/// </summary>
	public static class DateTimeFormatter
	{
		#region Public Fields
		/// <summary>
		/// Minimum value for a dicom date.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1720", Justification="DICOM term")]
		public static readonly string MinValueDicomDate = "00010101";
		#endregion

		#region Public Methods
		/// <summary>
		/// Formats a dicom date time based on the default resource manager culture.
		/// </summary>
		/// <param name="dicomDateTime">Date time string in DICOM format.</param>
		/// <returns>A string corresponding to the DICOM datetime in the default culture format.</returns>
		public static string DicomDateTimeToString(string dicomDateTime)
		{
			// Empty input, unparseable input, and a value that parses to exactly DateTime.MinValue
			// all give an empty string.
			string result = string.Empty;
			if (!String.IsNullOrEmpty(dicomDateTime))
			{
				DateTime dateTime = DicomDateTimeToDateTime(dicomDateTime);
				if (!dateTime.Equals(DateTime.MinValue))
				{
					// No pattern is given, so the culture's general "G" pattern, date plus long
					// time, is used.
					result = dateTime.ToString(ResourceManagerCulture.DateTimeFormat);
				}
			}

			return result;
		}

		/// <summary>
		/// Formats dicom date based on the default resource manager culture.
		/// </summary>
		/// <param name="dicomDate">Date string in DICOM format.</param>
		/// <param name="shortFormat">True to use short date format, false to use long date format</param>
		/// <returns>A string corresponding to the DICOM date in the default culture format.</returns>
		public static string DicomDateToString(string dicomDate, bool shortFormat)
		{
			string result = string.Empty;
			if (!String.IsNullOrEmpty(dicomDate))
			{
				DateTime dateTime = DicomDateToDateTime(dicomDate);
				if (!dateTime.Equals(DateTime.MinValue))
				{
					if (shortFormat)
					{
                          result = dateTime.ToString(ResourceManagerCulture.DateTimeFormat.ShortDatePattern, ResourceManagerCulture);
					}
					else
					{
						result = dateTime.ToString(ResourceManagerCulture.DateTimeFormat.LongDatePattern, ResourceManagerCulture);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Formats dicom date based on the default resource manager culture.
		/// </summary>
		/// <param name="dicomDate">Date string in DICOM format.</param>
		/// <returns>A string corresponding to the DICOM date in the default culture format.</returns>
		public static string DicomDateToString(string dicomDate)
		{
			return DicomDateToString(dicomDate, true);
		}

        /// <summary>
        /// Formats dicom time based on the default resource manager culture.
        /// </summary>
        /// <param name="dicomTime">Time string in DICOM format.</param>
        /// <returns>A string corresponding to the DICOM time in the default culture format.</returns>
        public static string DicomTimeToString(string dicomTime)
        {
            return DicomTimeToString(dicomTime, true);
        }

		/// <summary>
		/// Formats dicom time based on the default resource manager culture.
		/// </summary>
		/// <param name="dicomTime">Time string in DICOM format.</param>
		/// <param name="shortFormat">True to use short format time, false to use long time format</param>
		/// <returns>A string corresponding to the DICOM time in the default culture format.</returns>
		public static string DicomTimeToString(string dicomTime, bool shortFormat)
		{
			string result = string.Empty;
			if (!String.IsNullOrEmpty(dicomTime))
			{
				DateTime dateTime = DicomTimeToDateTime(dicomTime);
				if (!dateTime.Equals(DateTime.MinValue))
				{
					if (shortFormat)
					{
                        result = dateTime.ToString(ResourceManagerCulture.DateTimeFormat.ShortTimePattern, ResourceManagerCulture);
					}
					else
					{
						result = dateTime.ToString(ResourceManagerCulture.DateTimeFormat.LongTimePattern, ResourceManagerCulture);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Converts a DicomDateTime to the corresponding DateTime value;
		/// </summary>
		/// <param name="dicomDateTime">The date time to convert.</param>
		/// <returns>The equivalent DateTime value.</returns>
		public static DateTime DicomDateTimeToDateTime(string dicomDateTime)
		{
			DateTime value = DateTime.MinValue;
			if (!String.IsNullOrEmpty(dicomDateTime))
			{
				dicomDateTime = DateTimeUtil.StripOffUtcOffset(dicomDateTime);
				// DateTimeUtil.DicomDateTimeFormats must match the string as left after the offset
				// is removed.
				value = Convert(dicomDateTime, DateTimeUtil.DicomDateTimeFormats);
			}

			return value;
		}
		
		/// <summary>
		/// Converts a DateTime to a DICOM date.
		/// </summary>
		/// <param name="dateTime">The date time to convert.</param>
		/// <returns>The DICOM date.</returns>
		public static string DateTimeToDicomDate(DateTime dateTime)
		{
			// The invariant culture keeps Gregorian digits whatever the thread culture. Output is
			// always eight digits.
			return dateTime.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Converts a DateTime to a DICOM time.
		/// </summary>
		/// <param name="dateTime">The date time to convert.</param>
		/// <returns>The DICOM time.</returns>
		public static string DateTimeToDicomTime(DateTime dateTime)
		{
			// Always six fraction digits, with the seventh tick digit dropped, for example
			// 14:05:09.1234567 becomes "140509.123456".
			return dateTime.ToString("HHmmss.ffffff", DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Converts a DateTime to a DICOM date and time.
		/// </summary>
		/// <param name="dateTime">The date time to convert.</param>
		/// <returns>The DICOM time.</returns>
		public static string DateTimeToDicomDateTime(DateTime dateTime)
		{
			// No UTC offset is written.
			return dateTime.ToString("yyyyMMddHHmmss.ffffff", DateTimeFormatInfo.InvariantInfo);
		}
		

		/// <summary>
		/// Converts a DicomDate to the corresponding DateTime value;
		/// </summary>
		/// <param name="dicomDate">The date to convert.</param>
		/// <returns>The equivalent DateTime value.</returns>
		public static DateTime DicomDateToDateTime(string dicomDate)
		{
		    DateTime value = DateTime.MinValue;
		    if (!String.IsNullOrEmpty(dicomDate))
		    {
		    	value = Convert(dicomDate, DateTimeUtil.DicomDateFormats);
		    }

			return value;
		}


		/// <summary>
		/// Converts a DicomTime to a DateTime Object;
		/// </summary>
		/// <param name="dicomTime">The time to convert.</param>
		/// <returns>The equivalent DateTime value.</returns>
		public static DateTime DicomTimeToDateTime(string dicomTime)
		{
			DateTime value = DateTime.MinValue;
			if (!String.IsNullOrEmpty(dicomTime))
			{
				// On success the date part is the current date, because time-only parsing defaults
				// to today. Success therefore never yields MinValue.
				value = Convert(dicomTime, DateTimeUtil.DicomTimeFormats);
			}

			return value;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Failure is reported as DateTime.MinValue, which callers treat as "no value".
		/// MinValueDicomDate "00010101" parses to MinValue too, so it formats as empty.
		/// </summary>
		private static DateTime Convert(string dicomDateTime, string[] fromFormat)
		{
			DateTime value = DateTime.MinValue;


			try
			{
				// May leave the resulting DateTime value to MinValue if it gets an Exception
				DateTime.TryParseExact(dicomDateTime,
				                       fromFormat,
				                       CultureInfo.InvariantCulture,
				                       DateTimeStyles.AllowTrailingWhite,
				                       out value);
			}
			catch (ArgumentException)
			{
				// Should never happen
				value = DateTime.MinValue;
			}

			return value;
		}

		#endregion

		#region Private Properties
		private static CultureInfo ResourceManagerCulture
		{
			get
			{
				// Resolved through the "DEFAULT" broker on every call, so a culture change applies
				// to the next format call. Without that broker, every formatting method fails.
				IBroker broker = Zentevik.EvvaVex.Public.Utilities.Base.BrokerUtilities.GetBroker("DEFAULT");
				IResourceManager resourceManager = (IResourceManager)broker.CreateInstanceFromCache("ResourceManager");
				return resourceManager.Culture;
			}
		}
		#endregion

	}
}
