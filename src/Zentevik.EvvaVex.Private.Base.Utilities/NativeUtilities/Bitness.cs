using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// Enum type that captures a process's bitness--either 32/64 bit.
	/// </summary>
	public enum Bitness { Bitness32, Bitness64 }
}
