namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// The PMS value representation codes: the kind of value an attribute of a data object
	/// stores (<c>IDataAttribute.PMSRepresentation</c>, <c>IDataAttributeDefinition.Representation</c>).
	/// </summary>
	/// <remarks>
	/// These are the codes the platform's data objects report, so every table of PMS value
	/// representations in this library (the VR switches of <see cref="DataObjectProxy"/>,
	/// <see cref="CompareUtil"/> and <see cref="DataObjectToConciseXMLStreamer"/>, and
	/// <see cref="VR"/>) agrees with them. Single values have odd codes, the matching arrays
	/// the next even code. The codes are constants because they are used as case labels.
	/// </remarks>
	public static class PMSValueRep
	{
		#region Value representation codes
		/// <summary>No (or an unknown) value representation.</summary>
		public const int None = -1;
		/// <summary>Array of bytes.</summary>
		public const int ByteArray = 0;
		/// <summary>Signed 16 bit integer.</summary>
		public const int Int16 = 1;
		/// <summary>Array of signed 16 bit integers.</summary>
		public const int Int16Array = 2;
		/// <summary>Unsigned 16 bit integer.</summary>
		public const int UInt16 = 3;
		/// <summary>Array of unsigned 16 bit integers.</summary>
		public const int UInt16Array = 4;
		/// <summary>Signed 32 bit integer.</summary>
		public const int Int32 = 5;
		/// <summary>Array of signed 32 bit integers.</summary>
		public const int Int32Array = 6;
		/// <summary>Unsigned 32 bit integer.</summary>
		public const int UInt32 = 7;
		/// <summary>Array of unsigned 32 bit integers.</summary>
		public const int UInt32Array = 8;
		/// <summary>Signed 64 bit integer.</summary>
		public const int Int64 = 9;
		/// <summary>Array of signed 64 bit integers.</summary>
		public const int Int64Array = 10;
		/// <summary>Single precision floating point number.</summary>
		public const int Single = 11;
		/// <summary>Array of single precision floating point numbers.</summary>
		public const int SingleArray = 12;
		/// <summary>Double precision floating point number.</summary>
		public const int Double = 13;
		/// <summary>Array of double precision floating point numbers.</summary>
		public const int DoubleArray = 14;
		/// <summary>Character string.</summary>
		public const int String = 15;
		/// <summary>Array of character strings.</summary>
		public const int StringArray = 16;
		/// <summary>Reference (ROID) to a persistent data object.</summary>
		public const int DataROID = 17;
		/// <summary>Array of references (ROIDs) to persistent data objects.</summary>
		public const int DataROIDArray = 18;
		/// <summary>Nested data object.</summary>
		public const int DataObject = 19;
		/// <summary>Array of nested data objects (sequence).</summary>
		public const int DataObjectArray = 20;
		/// <summary>Bulk data (e.g. pixel data).</summary>
		public const int BulkData = 21;
		/// <summary>Array of bytes that is only streamed in binary form.</summary>
		public const int ByteArrayForBinary = 22;
		/// <summary>A value of a kind the data object does not know.</summary>
		public const int UnknownObject = 23;
		#endregion
	}
}
