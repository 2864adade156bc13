using System;
using System.Text;
using System.Globalization;
using Zentevik.EvvaVex.Public.Exceptions;
using System.Runtime.Serialization;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities {
	/// <summary>
	/// A data and time string. It should follow the format YYYYMMDDHHMMSS.FFFFFF+ZZZZ
	/// where YYYYMMDD is the date in the day of the year (where 1 to 31 is the range 
	/// of values for DD), HHMMSS is the time (24-hour clock where 01 to 23 is
	/// the range)), FFFFFF is the date/time fraction of a second and ZZZZ is the 
	/// time zone offset in hours and minutes from Greenwich Mean Time. 
	/// The range of values for YYYY in a year and MM in a month are obvious.
	/// ^[0-9]{4}(0[1-9]|1[012])((0[1-9]|[12][0-9]|3[01]))(([01][0-9]|2[0-3])([0-6][0-9])?([0-6][0-9])?(\.[0-9]{1,6})?((\+|\-)[0-1][0-9]|2[0-3][0-5][0-9])?)?$
	/// </summary>
	[Serializable,System.Diagnostics.DebuggerDisplay("DateTimeUtil {dateTimeString}")]
	public sealed class DateTimeUtil : ISerializable {

		#region Fields

		private const string fullFormatString = "yyyyMMddHHmmssfff";
		/// <summary>
		/// DicomDateTimeFormats
		/// </summary>
		public static readonly String[] DicomDateTimeFormats = new string[] {
			"yyyy",
			"yyyyMM",
			"yyyyMMdd",
			"yyyyMMddHH",
			"yyyyMMddHHmm",
			"yyyyMMddHHmmss",
			"yyyyMMddHHmmss.",
			"yyyyMMddHHmmss.f",
			"yyyyMMddHHmmss.ff",
			"yyyyMMddHHmmss.fff",
			"yyyyMMddHHmmss.ffff",
			"yyyyMMddHHmmss.fffff",
			"yyyyMMddHHmmss.ffffff",
			"yyyyzzz",
			"yyyyMMzzz",
			"yyyyMMddzzz",
			"yyyyMMddHHzzz",
			"yyyyMMddHHmmzzz",
			"yyyyMMddHHmmsszzz",
			"yyyyMMddHHmmss.zzz",
			"yyyyMMddHHmmss.fzzz",
			"yyyyMMddHHmmss.ffzzz",
			"yyyyMMddHHmmss.fffzzz",
			"yyyyMMddHHmmss.ffffzzz",
			"yyyyMMddHHmmss.fffffzzz",
			"yyyyMMddHHmmss.ffffffzzz"
		};

		/// <summary>
		/// DicomTimeFormats
		/// </summary>
		public static readonly String[] DicomTimeFormats = new string[] {
			"HH",
			"HHmm",
			"HHmmss",
			"HHmmss.f",
			"HHmmss.ff",
			"HHmmss.fff",
			"HHmmss.ffff",
			"HHmmss.fffff",
			"HHmmss.ffffff",

			"HH:mm",
			"HH:mm:ss",
			"HH:mm:ss.f",
			"HH:mm:ss.ff",
			"HH:mm:ss.fff",
			"HH:mm:ss.ffff",
			"HH:mm:ss.fffff",
			"HH:mm:ss.ffffff"
		};

		/// <summary>
		/// DicomDateFormats
		/// </summary>
		public static readonly String[] DicomDateFormats = new string[] {
			"yyyyMMdd",
			"yyyy.MM.dd"
		};

		private string dateTimeString;
		[NonSerialized] private long dateTimeLong = -1;
        [NonSerialized] private long elapsedTime = -1;
		#endregion


		#region Properties
        /// <summary>
        ///  Elapsed time in miliseconds since 1970|01|01 01:00:00.000
        /// </summary>
        public long Time{
		    get{
                if( elapsedTime == -1 ){
                    DateTime date = DateTimeStringToDateTime(dateTimeString);

                    elapsedTime = date.Ticks;
                    elapsedTime /= TimeSpan.TicksPerMillisecond;
                    elapsedTime -= 62135600400000L;
	            }
                 return elapsedTime;   
            }
		}
		#endregion

		/// <summary>
		/// Static constructor
		/// </summary>
		static DateTimeUtil() {
			fullFormatProvider = new DateTimeFormatInfo();
			fullFormatProvider.FullDateTimePattern = fullFormatString;
		}

		static DateTimeFormatInfo fullFormatProvider = null;

		/// <summary>
		/// Constructor.
		/// SYS.BUS.CRE.070
		/// </summary>
		/// <param name="dateTime">dateString</param>
		public DateTimeUtil(string dateTime) {
			// Argument Validation
			if(!DateTimeUtil.IsCorrectDateTime(dateTime)) {
				throw new System.ArgumentException("Invalid DateTime: " + dateTime);
			}

			this.dateTimeString = dateTime;
		}

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="serializationInfo">The SerializationInfo.</param>
		/// <param name="context">The StreamingContext.</param>
		public DateTimeUtil(SerializationInfo serializationInfo, StreamingContext context) {
			// serializationInfo not null
			if(serializationInfo!=null) {
				this.dateTimeString = serializationInfo.GetString("dateTimeString");
				this.dateTimeLong = -1;
                this.elapsedTime = -1;
			}
			else {
				throw new System.ArgumentNullException("serializationInfo");
			}
		}

		/// <summary>
		/// Converts a sting with DICOM DateTime format to a .Net DateTime.
		/// DICOM and .Net DateTime formats are slightly different.
		/// </summary>
		/// <param name="dateTime">DICOM DateTime string</param>
		/// <returns>Corresponding .Net DateTime</returns>
		public static DateTime DateTimeStringToDateTime(string dateTime)
		{
			try {
				return DateTime.ParseExact(dateTime, DicomDateTimeFormats, CultureInfo.InvariantCulture,
										   DateTimeStyles.AllowTrailingWhite);
			}
			catch(System.ArgumentNullException e) {
				throw new FailException("DateTime is NULL", e);
			}
			catch(System.FormatException e) {
				throw new FailException("InvalidFormat: " + dateTime, e);
			}
		}

		/// <summary>
		/// Checks if a string ONLY contains a YYYYMMDDHHMMSS.FFFFFF+ZZZZ date.
		/// </summary>
		/// <param name="dateTime">String containing DateTime</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectDateTime( string dateTime ){
			bool isCorrect = true;

			try{
				DateTime temp;
				isCorrect = DateTime.TryParseExact(dateTime, DicomDateTimeFormats, CultureInfo.InvariantCulture,
												   DateTimeStyles.AllowTrailingWhite, out temp);
			} catch(System.ArgumentNullException) {
				isCorrect =  false;
			} catch(System.FormatException) {
				isCorrect =  false;
			}
			return isCorrect;
		}

		/// <summary>
		/// Checks if a string ONLY contains a DateTime/Date/Time in that format.
		/// </summary>
		/// <param name="dateTime">String containing DateTime</param>
		/// <param name="format">format</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectDateTime( string dateTime, string format ){
			if (String.IsNullOrEmpty(dateTime) || String.IsNullOrEmpty(format))
				return false;
			bool isCorrect = true;
			try {
				DateTime temp;
				isCorrect = DateTime.TryParseExact(dateTime, format, CultureInfo.InvariantCulture,
												   DateTimeStyles.AllowTrailingWhite, out temp);
			}
			catch(System.ArgumentNullException) {
				isCorrect =  false;
			}
			catch(System.FormatException) {
				isCorrect =  false;
			}
			return isCorrect;
		}


		/// <summary>
		/// Checks if a string ONLY contains a Date DateTime/Date/Time in that format.
		/// </summary>
		/// <param name="date">String containing Date</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectDate( string date ){
			bool isCorrect = true;
			// Periods used as a separator are now supported.
			// Check for normal DICOM format first
			isCorrect = DateTimeUtil.IsCorrectDate(date,"yyyyMMdd");
			// If it fails, try again with periods
			if (!isCorrect)
			{
				isCorrect = DateTimeUtil.IsCorrectDate(date, "yyyy.MM.dd");
			}
			return isCorrect;
		}

		/// <summary>
		/// Checks if a string ONLY contains a DateTime/Date/Time in that format.
		/// </summary>
		/// <param name="date">String containing Date</param>
		/// <param name="format">format</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectDate( string date, string format ){
			if (String.IsNullOrEmpty(date) || String.IsNullOrEmpty(format))
				return false;
			bool isCorrect = true;
			try {
				DateTime temp;
				isCorrect = DateTime.TryParseExact(date, format, CultureInfo.InvariantCulture,
												   DateTimeStyles.AllowTrailingWhite, out temp);
			}
			catch(System.ArgumentNullException){
				isCorrect =  false;
			}
			catch(System.FormatException){
				isCorrect =  false;
			}
			return isCorrect;
		}
		/// <summary>
		/// Converts Date in YYYY.MM.DD and DICOM format to DICOM YYYYMMDD without 
		/// extra separators
		/// </summary>
		/// <param name="date">A DICOM Date (YYYYMMDD and YYYY.MM.DD)</param>
		/// <returns>DICOM Date YYYYMMDD</returns>
		public static string ConvertDate( string date ){
			// if there is a dot just remove it, otherwise just return it

			String date2 = date.Replace(".", "");

			if(DateTimeUtil.IsCorrectDate(date2)) {
				return date2;
			}
			if (LogEvent.dateTime.isOn)
			{
				Log.LogInfo(LogEvent.dateTime, "Incorrect date: " + date);
			}
			return date;
		}

		/// <summary>
		/// Checks if a string ONLY contains a DateTime/Date/Time in that format.
		/// Precondition: time.Length > 0
		/// Postcondition: none
		/// </summary>
		/// <param name="time">String containing Time</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectTime( string time ){
			bool isCorrect = true;
			try {
				DateTime temp;
				isCorrect = DateTime.TryParseExact(time, DicomTimeFormats, CultureInfo.InvariantCulture,
												   DateTimeStyles.AllowTrailingWhite, out temp);
			} catch(System.ArgumentNullException) {
				isCorrect =  false;
			} catch(System.FormatException) {
				isCorrect =  false;
			}
			return isCorrect;
		}

		/// <summary>
		/// Checks if a string ONLY contains a DateTime/Date/Time in that format.
		/// </summary>
		/// <param name="time">String containing DateTime</param>
		/// <param name="format">format</param>
		/// <returns>true if yes, false otherwise.</returns>
		public static bool IsCorrectTime( string time, string format ){
			bool isCorrect = true;
			try {
				DateTime temp;
				isCorrect = DateTime.TryParseExact(time, format, CultureInfo.InvariantCulture,
												   DateTimeStyles.AllowTrailingWhite, out temp);
			}
			catch(System.ArgumentNullException) {
				isCorrect =  false;
			}
			catch(System.FormatException) {
				isCorrect =  false;
			}

			return isCorrect;
		}

		/// <summary>
		/// Converts Time in HH:MM:SS and DICOM format to DICOM HHMMSS without 
		/// extra separators
		/// </summary>
		/// <param name="time">A DICOM Time (HHMMSS and HH:MM:SS)</param>
		/// <returns>DICOM Time HHMMSS</returns>
		public static string ConvertTime( string time ){
			if(DateTimeUtil.IsCorrectTime(time)) {
				return time.Replace(":", "");
			}
			if (LogEvent.dateTime.isOn)
			{
				Log.LogInfo(LogEvent.dateTime, "Incorrect time: " + time);
			}
			return time;
		}

		/// <summary>
		/// Gets system's time - YYYYMMDDHHMMSS
		/// </summary>
		/// <returns></returns>
		public static string Now(){
			// SYS.BUS.CRE.070  
			return DateTime.Now.ToString("yyyyMMddHHmmss");
		}

		/// <summary>
		/// Gets system's time in milliseconds - YYYYMMDDHHMMSS.FFFFFF
		/// </summary>
		/// <returns></returns>
		public static string NowInMilliSeconds(){
			// SYS.BUS.CRE.070  
			return DateTime.Now.ToString("yyyyMMddHHmmss.ffffff");
		}

		/// <summary>
		/// Gets current system time in UTC - YYYYMMDDHHMMSS
		/// </summary>
		/// <returns></returns>
		public static string UtcNow(){
			// SYS.BUS.CRE.070  
			return DateTime.UtcNow.ToString("yyyyMMddHHmmss");
		}

		/// <summary>
		/// Gets current system time in UTC in milliseconds - YYYYMMDDHHMMSS.FFFFFF
		/// </summary>
		/// <returns></returns>
		public static string UtcNowInMilliSeconds(){
			// SYS.BUS.CRE.070  
			return DateTime.UtcNow.ToString("yyyyMMddHHmmss.ffffff");
		}

		/// <summary>
		/// Strips off UTC offset from the DateTime
		/// </summary>
		/// <param name="dateTime">DateTime</param>
		/// <returns>DateTime without UTC offset</returns>
		public static string StripOffUtcOffset(string dateTime){
			string dt = dateTime;
			if(!String.IsNullOrEmpty(dateTime)){
				int pos = dateTime.IndexOfAny(new char[]{'+', '-'});
				if( pos > 0 ){
					dt = dateTime.Substring(0, pos);
				}
			}
			return dt;
		}

		/// <summary>
		/// Returns the DateTimeUtil object in a string form.
		/// </summary>
		/// <returns>string form of the DateTimeUtil object.</returns>
		public override string ToString(){
			return this.dateTimeString;
		}

		/// <summary>
		/// Returns the DateTimeUtil object as a comparable long.
		/// This is YYYYMMDDHHMMssFFF (all digits in date).
		/// </summary>
		/// <returns></returns>
		public long LongValue(){
			if( this.dateTimeLong == -1 ){
				this.dateTimeLong = DateTimeStringToLong(this.dateTimeString);
			}
			return this.dateTimeLong;
		}

		/// <summary>
		/// Adds seconds to date/time string and returns new DateTimeUtil object.
		/// </summary>
		/// <param name="seconds">Seconds to add</param>
		/// <returns>DateTimeUtil object</returns>
		public DateTimeUtil AddSeconds(int seconds){
            DateTime dt = DateTimeUtil.DateTimeStringToDateTime(dateTimeString);
			dt = dt.AddSeconds(seconds);
			int ms = 0;
			if (dateTimeString.Length > 18){
				ms = int.Parse((dateTimeString + "00").Substring(18, 3), CultureInfo.InvariantCulture);
			}
			DateTimeUtil dtBase = new DateTimeUtil(DateTimeUtil.DateTimeToDateTimeString(dt, ms));
			return dtBase;
		}

		/// <summary>
		/// Gets time difference in milliseconds between two given times in 
		/// format YYYYMMDDHHMMSS+FFFFFF
		/// </summary>
		/// <param name="ptime1">First time</param>
		/// <param name="ptime2">Second time</param>
		/// <returns>Time difference in milliseconds</returns>
		public static long GetTimeDiff(long ptime1, long ptime2){
			long timediff = 1000;

			DateTime time1 = DateTime.ParseExact(ptime1.ToString(), fullFormatString, fullFormatProvider, DateTimeStyles.AllowTrailingWhite|DateTimeStyles.AssumeLocal);
			DateTime time2 = DateTime.ParseExact(ptime2.ToString(), fullFormatString, fullFormatProvider, DateTimeStyles.AllowTrailingWhite|DateTimeStyles.AssumeLocal);

			TimeSpan spanday = (time2 - time1);
			if(Math.Abs(spanday.TotalDays) <= 1) {
				timediff = (long)Math.Abs(spanday.TotalMilliseconds);
			} else {
				DateTime calcTime;
				// The two times took place in different days, so don't dare to calculate the difference in hours and minutes.
				// Take the difference in the ms and add up the total ms until midnight.
				if(time1.CompareTo(time2) > 0) {
					calcTime = new DateTime(time1.Year, time1.Month, time1.Day, 23, 59, 59, 999);
					spanday = calcTime - time1;
				} else {
					calcTime = new DateTime(time2.Year, time2.Month, time2.Day, 23, 59, 59, 999);
					spanday = calcTime - time2;
				}
				timediff = (long)spanday.TotalMilliseconds + 1; // a tick is 100 ns, but DICOM only goes to 6 digits (us).
				if(timediff>24*60*60*1000) {
					Log.LogWarning(LogEvent.dateTime, "DateTime.GetTimeDiff() > 24 hours: " +
						Math.Abs(spanday.TotalMilliseconds) + " = GetTimeDiff(" + ptime1 + "," + ptime2 + ")"
						);
					timediff = 1000;
				}
			}
			return timediff;
		}

		/// <summary>
		/// Converts .Net DateTime to a DICOM DateTime object.
		/// </summary>
		/// <param name="dateTime">.Net DateTime object.</param>
		/// <returns>Corresponding DICOM DateTime object.</returns>
		public static string DateTimeToDateTimeString(DateTime dateTime, int us){
			const string DOT = ".";
			StringBuilder dateBuilder = new StringBuilder (22);
			int Year = dateTime.Year;
			int Month = dateTime.Month;
			int Day = dateTime.Day;
			int Hour = dateTime.Hour;
			int Minute = dateTime.Minute;
			int Second= dateTime.Second;
			int Millisecond = dateTime.Millisecond;
			dateBuilder.Append(Year.ToString("0000", CultureInfo.InvariantCulture));
			dateBuilder.Append(Month.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Day.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Hour.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Minute.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Second.ToString("00", CultureInfo.InvariantCulture));

			if (Millisecond != 0 || us != 0) {
				dateBuilder.Append(DOT);
				dateBuilder.Append(Millisecond.ToString("000", CultureInfo.InvariantCulture));
				dateBuilder.Append(us.ToString("000", CultureInfo.InvariantCulture));
			} else {
				dateBuilder.Append(".000000");
			}

			return (dateBuilder.ToString());
		}

		/// <summary>
		/// Converts .Net DateTime to a DICOM DateString object.
		/// </summary>
		/// <param name="dateTime">.Net DateTime object.</param>
		/// <returns>Corresponding DICOM DateString object.</returns>
		public static string DateTimeToDateString(DateTime dateTime) {
			StringBuilder dateBuilder = new StringBuilder(22);
			int Year = dateTime.Year;
			int Month = dateTime.Month;
			int Day = dateTime.Day;
			dateBuilder.Append(Year.ToString("0000", CultureInfo.InvariantCulture));
			dateBuilder.Append(Month.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Day.ToString("00", CultureInfo.InvariantCulture));
			return (dateBuilder.ToString());
		}

		/// <summary>
		/// Converts .Net DateTime to a DICOM TimeString object.
		/// </summary>
		/// <param name="dateTime">.Net DateTime object.</param>
		/// <returns>Corresponding DICOM TimeString object.</returns>
		public static string DateTimeToTimeString(DateTime dateTime, int us) {
			const string DOT = ".";
			StringBuilder dateBuilder = new StringBuilder(22);
			int Hour = dateTime.Hour;
			int Minute = dateTime.Minute;
			int Second = dateTime.Second;
			int Millisecond = dateTime.Millisecond;
			dateBuilder.Append(Hour.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Minute.ToString("00", CultureInfo.InvariantCulture));
			dateBuilder.Append(Second.ToString("00", CultureInfo.InvariantCulture));

			if (Millisecond != 0 || us != 0) {
				dateBuilder.Append(DOT);
				dateBuilder.Append(Millisecond.ToString("000", CultureInfo.InvariantCulture));
				dateBuilder.Append(us.ToString("000", CultureInfo.InvariantCulture));
			} else {
				dateBuilder.Append(".000000");
			}

			return (dateBuilder.ToString());
		}


		/// <summary>
		/// Converts separate date and time strings into DateTime object.
		/// </summary>
		/// <param name="dateString">Date string</param>
		/// <param name="timeString">Time string</param>
		/// <returns>A .Net DateTime object</returns>
		public static DateTime DateAndTimeStringToDateTime(string dateString, string timeString) {
			DateTime time;
			if(string.IsNullOrEmpty(timeString)) {
				time = DateTime.MinValue;
			}else{
				time=DateTime.ParseExact(timeString, DicomTimeFormats, CultureInfo.InvariantCulture,
										 DateTimeStyles.AllowTrailingWhite);
			}
			DateTime date;
			if(string.IsNullOrEmpty(dateString)) {
				date = DateTime.MinValue;
			}else{
				date = DateTimeStringToDateTime(dateString);
			}
			return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
		}

		// Helper methods ------------------------------------------------------------------------

		/// <summary>
		/// Converts a DICOM DateTime to a long with YYYYMMDDHHMMSSFFF format.
		/// </summary>
		/// <param name="dtString">DICOM DateTime String</param>
		/// <returns>Long with YYYYMMDDHHMMSSFFF format</returns>
		private static long DateTimeStringToLong(string dtString){
			StringBuilder sb = new StringBuilder();
			dtString = StripOffUtcOffset(dtString);
			sb.Append(dtString.PadRight(14, '0').Substring(0,14));
			if (dtString.Length <= 15){
				sb.Append("000");
			}else{
				sb.Append((dtString + "00").Substring(15,3));
			}
			return long.Parse(sb.ToString(), CultureInfo.InvariantCulture);
		}

		#region ISerializable Members

		/// <summary>
		/// Overriden function in ISerializable interface.
		/// </summary>
		/// <param name="info">The System.Runtime.Serialization.SerializationInfo.</param>
		/// <param name="context">The System.Runtime.Serialization.StreamingContext.</param>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			info.AddValue("dateTimeString", this.dateTimeString);
		}

		#endregion
	}
}
