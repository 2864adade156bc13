using System;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// Finds resources embedded in assemblies.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// Opens a resource embedded in an assembly. The name is matched with the manifest
		/// resource names of the assembly: exactly, else ignoring case, else as the end of a
		/// manifest name that has a namespace or folder prefix (folder separators of the name
		/// taken as dots, as the compiler names embedded files).
		/// </summary>
		/// <param name="assembly">The assembly that holds the resource</param>
		/// <param name="name">The name or file name of the resource</param>
		/// <param name="realName">The manifest name of the resource found, or null</param>
		/// <returns>The stream of the resource, or null when the assembly has no such resource</returns>
		public static System.IO.Stream GetManifestResourceStream(Assembly assembly, string name, out string realName)
		{
			realName = null;
			if (assembly == null || string.IsNullOrEmpty(name))
			{
				return null;
			}
			string[] manifestNames = assembly.GetManifestResourceNames();
			realName = Array.Find(manifestNames, delegate(string manifestName)
			{
				return string.Equals(manifestName, name, StringComparison.Ordinal);
			});
			if (realName == null)
			{
				realName = Array.Find(manifestNames, delegate(string manifestName)
				{
					return string.Equals(manifestName, name, StringComparison.OrdinalIgnoreCase);
				});
			}
			if (realName == null)
			{
				string dottedSuffix = "." + name.Replace('\\', '.').Replace('/', '.').TrimStart('.');
				realName = Array.Find(manifestNames, delegate(string manifestName)
				{
					return manifestName.EndsWith(dottedSuffix, StringComparison.OrdinalIgnoreCase);
				});
			}
			return realName == null ? null : assembly.GetManifestResourceStream(realName);
		}
	}
}
