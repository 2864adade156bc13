namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
	/// <summary>
	/// Tag format
	/// </summary>
	public enum TagFormat
	{
		/// <summary>
		/// No values are assigned, so Short is 0 and Long is 1.
		/// </summary>
		Short,
		Long
	}

}
