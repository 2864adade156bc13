using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities
{
	/// <summary>
	/// The folders of the installation: where the binaries are and where temporary files go.
	/// </summary>
	/// <remarks>
	/// The install folder of a product version is held in the environment variable
	/// <see cref="InstallPathEnvironmentVar"/> followed by the version (e.g. EVVAVEX_INSTALLPATH_10.1.1.2);
	/// it is set by the installer, or by the assembly loader for the version it loads first.
	/// Without it, the install folder is the folder this assembly was loaded from.
	/// </remarks>
	public static class NativeConfiguration
	{
		#region Constants

		/// <summary>
		/// Environment variable that holds the temporary folder.
		/// </summary>
		private const string TempPathEnvironmentVar = "MIPTEMP";

		/// <summary>
		/// Sub folder of the install folder with the 64 bit binaries, when the process runs as 32 bit.
		/// </summary>
		private const string X64SubFolder = "x64";

		/// <summary>
		/// Sub folder of the install folder with the 32 bit binaries, when the process runs as 64 bit.
		/// </summary>
		private const string X86SubFolder = "x86";

		#endregion

		#region Properties

		/// <summary>
		/// Prefix of the environment variables that hold the install folder of a product version;
		/// the version follows the prefix.
		/// </summary>
		public static string InstallPathEnvironmentVar
		{
			get
			{
				return "EVVAVEX_INSTALLPATH_";
			}
		}

		/// <summary>
		/// The install folder of the running product version (without a trailing separator).
		/// </summary>
		public static string InstallDir
		{
			get
			{
				Assembly thisAssembly = typeof(NativeConfiguration).Assembly;
				string installDir = PlatformUtil.GetEnvironmentString(InstallPathEnvironmentVar + thisAssembly.GetName().Version);
				if (string.IsNullOrEmpty(installDir))
				{
					string location = thisAssembly.Location;
					installDir = string.IsNullOrEmpty(location) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(location);
				}
				return installDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			}
		}

		/// <summary>
		/// The folder of the 64 bit binaries: the install folder for a 64 bit process, else its sub folder x64.
		/// </summary>
		public static string InstallPathX64
		{
			get
			{
				return IntPtr.Size == 8 ? InstallDir : Path.Combine(InstallDir, X64SubFolder);
			}
		}

		/// <summary>
		/// The folder of the 32 bit binaries: the install folder for a 32 bit process, else its sub folder x86.
		/// </summary>
		public static string InstallPathX86
		{
			get
			{
				return IntPtr.Size == 4 ? InstallDir : Path.Combine(InstallDir, X86SubFolder);
			}
		}

		/// <summary>
		/// The install folders known to this process: each environment variable whose name starts
		/// with <see cref="InstallPathEnvironmentVar"/> (key) with its folder (value), ordered by name.
		/// </summary>
		public static IList<KeyValuePair<string, string>> InstallPaths
		{
			get
			{
				List<KeyValuePair<string, string>> installPaths = new List<KeyValuePair<string, string>>();
				foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
				{
					string name = (string)variable.Key;
					if (name.StartsWith(InstallPathEnvironmentVar, StringComparison.OrdinalIgnoreCase))
					{
						installPaths.Add(new KeyValuePair<string, string>(name, (string)variable.Value));
					}
				}
				installPaths.Sort(delegate(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
				{
					return string.Compare(x.Key, y.Key, StringComparison.OrdinalIgnoreCase);
				});
				return installPaths;
			}
		}

		/// <summary>
		/// The folder for temporary files: the environment variable MIPTEMP (set at start-up from the
		/// system constants), else the temporary folder of the user.
		/// </summary>
		public static string MipTempPath
		{
			get
			{
				string tempPath = PlatformUtil.GetEnvironmentString(TempPathEnvironmentVar);
				if (string.IsNullOrEmpty(tempPath))
				{
					tempPath = Path.GetTempPath();
				}
				return tempPath;
			}
		}

		#endregion
	}
}
