namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// Occurs when status progress is reported.
	/// </summary>
	public delegate void StatusEventHandlerEx(string itemName, short percentage);
}
