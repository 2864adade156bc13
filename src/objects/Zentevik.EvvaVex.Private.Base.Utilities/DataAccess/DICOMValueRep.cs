namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// The DICOM value representation codes an attribute of a data object carries besides its
	/// PMS value representation (<c>IDataAttribute.DICOMRepresentation</c>,
	/// <c>IDataAttributeDefinition.DICOMRepresentation</c>).
	/// </summary>
	/// <remarks>
	/// The codes number the DICOM value representations in alphabetical order of the
	/// classic set (AE = 0 ... UT = 25), with OF added after them, as the platform's data
	/// objects report them; <see cref="CompareUtil"/> relies on DA = 4, DT = 6 and TM = 20.
	/// The codes are constants because they are used as case labels.
	/// </remarks>
	public static class DICOMValueRep
	{
		#region Value representation codes
		/// <summary>No (or an unknown) DICOM value representation.</summary>
		public const int None = -1;
		/// <summary>Application Entity.</summary>
		public const int AE = 0;
		/// <summary>Age String.</summary>
		public const int AS = 1;
		/// <summary>Attribute Tag.</summary>
		public const int AT = 2;
		/// <summary>Code String.</summary>
		public const int CS = 3;
		/// <summary>Date.</summary>
		public const int DA = 4;
		/// <summary>Decimal String.</summary>
		public const int DS = 5;
		/// <summary>Date Time.</summary>
		public const int DT = 6;
		/// <summary>Floating Point Single.</summary>
		public const int FL = 7;
		/// <summary>Floating Point Double.</summary>
		public const int FD = 8;
		/// <summary>Integer String.</summary>
		public const int IS = 9;
		/// <summary>Long String.</summary>
		public const int LO = 10;
		/// <summary>Long Text.</summary>
		public const int LT = 11;
		/// <summary>Other Byte String.</summary>
		public const int OB = 12;
		/// <summary>Other Word String.</summary>
		public const int OW = 13;
		/// <summary>Person Name.</summary>
		public const int PN = 14;
		/// <summary>Short String.</summary>
		public const int SH = 15;
		/// <summary>Signed Long.</summary>
		public const int SL = 16;
		/// <summary>Sequence of Items.</summary>
		public const int SQ = 17;
		/// <summary>Signed Short.</summary>
		public const int SS = 18;
		/// <summary>Short Text.</summary>
		public const int ST = 19;
		/// <summary>Time.</summary>
		public const int TM = 20;
		/// <summary>Unique Identifier (UID).</summary>
		public const int UI = 21;
		/// <summary>Unsigned Long.</summary>
		public const int UL = 22;
		/// <summary>Unknown.</summary>
		public const int UN = 23;
		/// <summary>Unsigned Short.</summary>
		public const int US = 24;
		/// <summary>Unlimited Text.</summary>
		public const int UT = 25;
		/// <summary>Other Float String.</summary>
		public const int OF = 26;
		#endregion
	}
}
