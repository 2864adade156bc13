namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	/// <summary>
	/// Tags of the DICOM composition configuration: the object conversions that
	/// describe how data objects of a type are stored as, or retrieved from, DICOM objects
	/// (see <see cref="ConfigDICOMCompositionAccess"/>).
	/// </summary>
	public static class DICOMObject
	{
		/// <summary>
		/// The sequence of object conversion entries in the store (3001,1078) or
		/// retrieve (3001,1079) conversion object.
		/// </summary>
		public const uint ObjectConversionEntry = 0x3001107Bu;

		/// <summary>
		/// The object type an object conversion entry applies to (string).
		/// </summary>
		public const uint ObjectConversionType = 0x3001107Cu;
	}
}
