namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream
{
	using System;
	using System.IO;
	using System.Reflection;

	using System.Collections;
	using System.Collections.Generic;
	using System.Text;

	using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
	using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
	using Zentevik.EvvaVex.Private.InformationModels;
	using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
	using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
	using Zentevik.EvvaVex.Private.Base.Utilities.Config;

	public static class ResourceUtil
	{
		/// <summary>
		/// A 64-bit process (IntPtr.Size 8) reads a different variable name than a 32-bit one.
		/// </summary>
		public static string resourcePathEnvironmentVar
		{
			get
			{
				if (IntPtr.Size == 8)
				{
					return "RESOURCE_PATH_x64";
				}
				else
				{
					return "RESOURCE_PATH";
				}
			}
		}

		/// <summary>
		/// Separator for the internal joined list only. The PATH update below uses
		/// Path.PathSeparator instead.
		/// </summary>
		private const char pathSeparator = ';';

		/// <summary>
		/// Built once in the static constructor. The array order is the search order used by
		/// GetResourceAsStream.
		/// </summary>
		private static ResourceBaseLocation[] resourceBaseLocations;

		// resourcePath = Resource paths (dir. of file, assembly file, full path to dir)* separated with ';', into list resourceLocations
		// install dir. (where executables are)
		static ResourceUtil() {
			// Order of sources: in assembly mode, the assembly location and then the install dir.
			// Otherwise, the suffixed environment variable, then the unsuffixed one when BackDoors
			// is set, then the install dir.
			StringBuilder aResourcePath = new StringBuilder(256);
			// environment var. = the dir. where the installer wrote (immutable between executable runs)
			string installDir = NativeConfiguration.InstallDir;
			if (BootStrapSettings.RetrieveFromAssembly)
			{
				if (BootStrapSettings.AssemblyToRetrieveFrom != null)
				{
					aResourcePath.Append(BootStrapSettings.AssemblyToRetrieveFrom.Location);
					aResourcePath.Append(ResourceUtil.pathSeparator);
				}
				ResourceUtil.AddToPath(aResourcePath, installDir);
			}
			else
			{
				// The variable name gets a fixed suffix, so it differs from the plain name read
				// under BackDoors.
				string resourcePathKey = ResourceUtil.resourcePathEnvironmentVar + "_10.1.1.2";
				string envResourcePath = Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.PlatformUtil.GetEnvironmentString(resourcePathKey);
				ResourceUtil.AddToPath(aResourcePath, envResourcePath);
				if (SystemConstants.BackDoors)
				{
					envResourcePath = Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.PlatformUtil.GetEnvironmentString(ResourceUtil.resourcePathEnvironmentVar);
					ResourceUtil.AddToPath(aResourcePath, envResourcePath);
				}
				ResourceUtil.AddToPath(aResourcePath, installDir);
				string existingPath = Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.PlatformUtil.GetEnvironmentString("PATH");
				// Prepending makes the install dir win over every other PATH entry of this
				// process.
				existingPath = installDir + Path.PathSeparator + existingPath;
				// this line is key to enable finding of dll's, to be used by platform/unmanaged code (in .NET, the PATH will also be used by managed code loader)
				PlatformUtil.SetEnvironmentString("PATH", existingPath);
			}
			// AddToPath always leaves a trailing ';', so the last part is empty and is mapped to
			// null below.
			string[] aResourcePathParts = aResourcePath.ToString().Split(ResourceUtil.pathSeparator);
			for (int i = 0; i < aResourcePathParts.Length; i++)
			{
				string aPathPart = aResourcePathParts[i];
				if (aPathPart.Length == 0)
				{
					aPathPart = null;
				}
				else
				{
					// An existing directory becomes a full path with a trailing separator, and an
					// existing file becomes a full path. Anything else, or a path that throws, is
					// dropped as null.
					try
					{
						DirectoryInfo dirInfo = new DirectoryInfo(aPathPart);
						if (dirInfo.Exists)
						{
							aPathPart = dirInfo.FullName;
							if (aPathPart[aPathPart.Length - 1] != Path.DirectorySeparatorChar)
							{
								aPathPart += Path.DirectorySeparatorChar;
							}
						}
						else
						{
							FileInfo fileInfo = new FileInfo(aPathPart);
							if (fileInfo.Exists)
							{
								aPathPart = fileInfo.FullName;
							}
							else
							{
								aPathPart = null;
							}
						}
					}
					catch (Exception ex)
					{
						if (LogEvent.resource.isOn) 
						{
							Log.LogDebug(LogEvent.resource, "Not a valid path '" + aPathPart + "', " + ex.Message);
						}
						aPathPart = null;
					}
				}
				aResourcePathParts[i] = aPathPart;
			}
			// Null parts are skipped, so the array holds only entries that existed when it was
			// built, in their original order.
			ArrayList resourceLocations = new ArrayList(aResourcePathParts.Length);
			Dictionary<string, string> locationMap = new Dictionary<string, string>(aResourcePathParts.Length, StringComparer.Ordinal);
			for (int j = 0; j < aResourcePathParts.Length; j++)
			{
				string aResource = aResourcePathParts[j];
				if (aResource != null)
				{
					ResourceUtil.AddLocation(aResource, resourceLocations, locationMap);
				}
			}
			int nr = resourceLocations.Count;
			resourceBaseLocations = new ResourceBaseLocation[nr];
			for (int j = 0; j < nr; j++) 
			{
				object anEntry = resourceLocations[j];
				resourceBaseLocations[j] = (ResourceBaseLocation) anEntry;
			}

			if (LogEvent.resource.isOn) 
			{
				Log.LogDebug(LogEvent.resource, "Resource locations:");
				for (int k = 0; k < resourceBaseLocations.Length; k++)
				{
					Log.LogDebug(LogEvent.resource, resourceBaseLocations[k].ToString());
				}
			}
		}

        private static void AddToPath(StringBuilder path, string part)
        {
            if (!string.IsNullOrEmpty(part))
            {
                path.Append(part);
                path.Append(ResourceUtil.pathSeparator);
            }
        }

		private static void AddLocation(string resource, ArrayList resourceLocations, Dictionary<string, string> resourceLocationsMap)
		{
			if (resourceLocationsMap.ContainsKey(resource))
			{
				return;
			}
			// A directory becomes a ResourceBaseDir. Anything else is treated as an assembly file,
			// and if it cannot be loaded it is logged and left out.
			DirectoryInfo aResourceDir = new DirectoryInfo(resource);
			if (aResourceDir.Exists)
			{
				ResourceUtil.AddResourceDir(resource, resourceLocations, resourceLocationsMap);
			}
			else
			{
				// we know also files can be written as "resource"'s (in the future there might be more extensions)
				ResourceUtil.AddResourceAssembly(resource, resourceLocations, resourceLocationsMap);
			}
		}

		private static void AddResourceAssembly(string file, ArrayList resourceLocations, Dictionary<string, string> resourceLocationsMap)
		{
			try
			{
				Assembly assem = AssemblyUtil.LoadFrom(file);
				resourceLocations.Add(new ResourceBaseAssembly(assem));
			}
			catch (Exception ex)
			{
				if (LogEvent.resource.isOn) 
				{
					Log.LogDebug(LogEvent.resource, "Could not load assembly '" + file + "', " + ex.Message);
				}
			}
		}

		private static void AddResourceDir(string dir, ArrayList resourceLocations, Dictionary<string, string> resourceLocationsMap)
		{
			resourceLocations.Add(new ResourceBaseDir(dir));
		}

		#region File operations
		/// <summary>
		/// Both kinds of separator are accepted. On Windows, "a/b\c.txt" gives "a\b". A null
		/// filePath throws.
		/// </summary>
		public static string GetFileDir(string filePath)
		{
			string fileDir = null;
			// To be able to cut both Windows (\) and *nix (/) based paths
			filePath = filePath.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
			int pos = filePath.LastIndexOf(Path.DirectorySeparatorChar);
			if (pos >= 0) 
			{
				fileDir = filePath.Substring(0, pos);
			} 
			else 
			{
				// This covers a bare name such as "c.txt"; "/c.txt" also gives "" because pos is
				// 0.
				fileDir = ""; // This file is in the rootdir of the fileSystem
			}
			return fileDir;
		}

		/// <summary>
		/// When no separator is found, pos is -1 and the whole string is returned. "a/b/c.txt"
		/// gives "c.txt", and "a/" gives "".
		/// </summary>
		public static string GetFileName(string filePath)
		{
			string fileName = null;
			// To be able to cut both Windows (\) and *nix (/) based paths
			filePath = filePath.Replace('/', '\\');
			int pos = filePath.LastIndexOf('\\');
			if (pos < filePath.Length) 
			{
				fileName = filePath.Substring(pos+1, filePath.Length - (pos+1));
			} 
			else 
			{
				fileName = filePath;
			}
			return fileName;
		}
		public static bool IsAbsolute(string fileName)
		{
			if (fileName == null || fileName.Length == 0)
			{
				return false;
			}
			// no good way to check this for all types of possible absolute filenames (like relative to root dir of certain network connection)
			bool isAbsolute = fileName.StartsWith("\\") || fileName.StartsWith("/") || fileName.IndexOf(":\\") == 1;
			return isAbsolute;
		}

        /// <summary>
        /// Concatenates a dir and a fileName together.
        /// Used as pipe lining.
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ConcatDirAndFileName(string dir, string fileName) 
        {
                // A separator is added only if dir ends with neither kind. ("a","b") gives "a\b"
                // on Windows, and ("a/","b") gives "a/b".
                if (!dir.EndsWith("\\") && !dir.EndsWith("/")) 
                {
                        dir += Path.DirectorySeparatorChar;
                }
                return dir + fileName;            
        }
		#endregion File operations

		#region create stream from resource string	
		
		#region Warning - use a different function.
		/// <summary>
		/// Please use GetResourceAsStream(string fileName, Assembly fallback) or GetResourceAsStream(string fileName, Assembly fallback, bool secure)
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static Stream GetResourceAsStream(string path)
		{
			// A relative path is resolved against the install dir, not the current directory.
			if (!Path.IsPathRooted(path))
			{
				path = Path.Combine(Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities.NativeConfiguration.InstallDir, path);
			}
			
			Stream stream = null;

			// Any exception while opening is swallowed and null is returned, so a missing file and
			// an unreadable one look the same to the caller.
			try
			{
				FileInfo fileInfo = new FileInfo(path);
				if (File.Exists(fileInfo.FullName) || Directory.Exists(fileInfo.FullName))
				{
					stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
				}
				else
				{
					return null;
				}
			}
			catch (Exception)
			{            
				stream = null;
			}
			return stream;
		}
		#endregion Warning - use a different function.

		public static Stream GetResourceAsStream(string fileName, Assembly fallback)
		{
			ResourceBaseLocation foundLocation;
			// Secure mode defaults to SystemConstants.ResourcesFromDll.
			return ResourceUtil.GetResourceAsStream(fileName, fallback, Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.ResourcesFromDll, out foundLocation);
		}

	    /// <summary>
	    /// Retrieves a stream on the resource file indicated.
	    /// </summary>
	    /// <param name="fileName">The resource file name to be retrieved.</param>
	    /// <param name="fallback">A resource package that should be used when the resource was not found elsewhere.</param>
	    /// <param name="secure">If secure is true, local files which are not located in resource package(s) are not retieved.</param>
	    /// <returns>A stream on the resource, or null if it cannot be found.</returns>
	    public static Stream GetResourceAsStream(string fileName, Assembly fallback, bool secure)
	    {
            ResourceBaseLocation foundLocation;
            return GetResourceAsStream(fileName, fallback, secure, out foundLocation);
	    }

		public static Stream GetResourceAsStream(string fileName, Assembly fallback, out ResourceBaseLocation foundBaseLocation)
		{
			return ResourceUtil.GetResourceAsStream(fileName, fallback, Zentevik.EvvaVex.Private.Base.Utilities.Config.SystemConstants.ResourcesFromDll, out foundBaseLocation);
		}

		/// <summary>
		/// Search order: a rooted file name directly (only when not secure), then each base
		/// location in array order, then the fallback assembly. The caller owns the returned stream
		/// and must close it.
		/// </summary>
		public static Stream GetResourceAsStream(string fileName, Assembly fallback, bool secure, out ResourceBaseLocation foundBaseLocation) 
		{
			Stream stream = null;
			foundBaseLocation = null;
	    if(!secure && Path.IsPathRooted(fileName))
	    {
			if(File.Exists(fileName))
			{
				stream = File.OpenRead(fileName);
		    }		
			if (stream != null) 
			{
				if (LogEvent.resource.isOn) 
				{
					Log.LogDebug(LogEvent.resource, "Found resource " + fileName + ".");
				}
				// A directly opened rooted file is reported with an empty base path.
				foundBaseLocation = new ResourceBaseDir("");
			}
	    }
		if ( stream == null) 
		{
			for (int i = 0; i < resourceBaseLocations.Length; i++) 
			{
				ResourceBaseLocation loc = resourceBaseLocations[i];
				// In secure mode, only locations marked Secure are searched.
				if (!secure || loc.Secure) 
				{
					stream = loc.GetResourceAsStream(fileName);
					if ( stream != null) 
					{
						foundBaseLocation = loc;
						break;
					}
				}
			}
		}
		if (stream == null) 
		{
			Assembly aFallback;
			if (fallback == null) 
			{
				// fallback is not specified, we take this assembly, or the one defined in the dll
				aFallback = InfoModelResourceLocator.assembly;  // InfoModelResourceLocator defined in Zentevik.EvvaVex.Private.InformationModels
				stream = ResourceBaseAssembly.GetStreamFromAssembly(aFallback, fileName);
				if (stream == null)
				{
				// try reflection to see if "possibly" other assembly have different InfoModelResourceLocator (always trying to stay acyclic dependency between assemblies)
					Type aType = AssemblyUtil.GetType("Zentevik.EvvaVex.Private.InformationModels.InfoModelResourceLocator");
					aFallback = aType.Assembly;
					stream = ResourceBaseAssembly.GetStreamFromAssembly(aFallback, fileName);
				}
			}
			else 
			{
				aFallback = fallback;
				stream = ResourceBaseAssembly.GetStreamFromAssembly(aFallback, fileName);
			}

			if (stream != null)
			{
				foundBaseLocation = new ResourceBaseAssembly(aFallback);
			}
		}

		if (stream == null)
		{
			foundBaseLocation = null;
		}

		if (stream == null) 
		{
			// The message goes to the resource event even when only resourceNotFound is on.
			if (LogEvent.resource.isOn || LogEvent.resourceNotFound.isOn) 
			{
				Log.LogInfo(LogEvent.resource, "Resource " + fileName + " not found.");
			}
		}
		return stream;  
	}

		#endregion create stream from resource string

	  /// <summary>
	  /// Given a file name, this function retrieves the base location of thsi file.
	  /// Returns null if the resource cannot be found.
	  /// </summary>
	  /// <param name="fileName">The file name (or e.g. a folder name) to get the resource base location for.</param>
		public static string GetResourceBaseLocation(string fileName)
		{
			ResourceBaseLocation location;
			// The stream is opened only to learn where the file lives and is closed at once. The
			// result is null when nothing is found.
			Stream stream = ResourceUtil.GetResourceAsStream(fileName, null, out location);
			if (stream != null) 
			{
				stream.Close();
			}
			string baseDir = null;
			if (location != null)
			{
				baseDir = location.Path;
			}
			return baseDir;
		}
	}
	
	
	/// <summary>
	/// Utility for copying streams
	/// </summary>
	public class StreamUtil
	{
		public static void StreamToByteOutputStream(Stream input, Zentevik.EvvaVex.Private.Interfaces.Utilities.IO.IByteOutputStream output)
		{

			// Example: 16384 = 4 * 4096 bytes per read.
			const int size = 16384; // (= 1024 * 4) * 4;

			byte[] buffer = new byte[size];

			// Copying always starts from the beginning, not from the current position, so the
			// input must be seekable.
			input.Position = 0;

			int length = input.Read(buffer, 0, buffer.Length);

			while (length > 0)
			{

				output.WriteBytes(length, 0, buffer);

				length = input.Read(buffer, 0, buffer.Length);

			}
			
		}
	}
}
