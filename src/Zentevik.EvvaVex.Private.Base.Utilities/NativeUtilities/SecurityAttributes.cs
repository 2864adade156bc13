/*
 * Lays out the Win32 SECURITY_ATTRIBUTES and SECURITY_DESCRIPTOR fields in declared order, so
 * reordering fields breaks native interop.
 */
using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	internal struct SecurityAttributes 
	{
		/// <summary>
		/// Win32 expects the struct's size in bytes here.
		/// </summary>
		internal int nLength;

		internal IntPtr lpSecurityDescriptor;

		internal bool bInheritHandle;
	}

	internal struct SecurityDescriptor 	
	{
		internal byte revision;

		internal byte sbz1;

		internal short control;

		internal IntPtr owner;

		internal IntPtr group;

		internal IntPtr sACL;

		internal IntPtr dACL;
	}
}
