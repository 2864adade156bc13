namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// A process's architecture can either be x86, or x64
	/// </summary>
	public enum CPUType { x86, x64 }
}
