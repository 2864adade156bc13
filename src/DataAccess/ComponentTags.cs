namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Tags of the component attributes of data objects that are addressed by name.
	/// </summary>
	public static class ComponentTags
	{
		/// <summary>
		/// (1001,100F) The MR multi-frame sequence: the single-frame image objects of an
		/// MR multi-frame image, also the MF image object of a series (see <see cref="MultiFrameUtils"/>).
		/// </summary>
		public const uint MRMRMultiFrameSequence = 0x1001100Fu;
	}
}
