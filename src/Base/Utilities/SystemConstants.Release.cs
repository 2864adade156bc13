namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	public static partial class SystemConstants
	{
		/// <summary>
		/// The release of the platform, as used in the versions of its assembly names
		/// ("Version=10.1.1.2") and in the names of the IPC ports that the processes of
		/// one release share (e.g. "WellKnownCockpitInfoPublisherPort" + ReleaseVersion).
		/// </summary>
		public const string ReleaseVersion = "10.1.1.2";
	}
}
