/*
 * A resource location pairs a file name with a base location and asks that base for a stream each
 * time ResourceAsStream is read. A base is either an assembly, searched through its manifest
 * resources and reported as secure by the bootstrapping signature check, or a directory, opened
 * from disk and never reported as secure. Both bases log a debug message when the resource is
 * found.
 */
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using System.IO;
using System.Reflection;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Stream {
	
	public class ResourceLocation {
		ResourceBaseLocation location;
		string fileName;

		/// <summary>
		/// A directory base opens a new FileStream on every read, or returns null if the file is
		/// absent, and the caller must close that stream.
		/// </summary>
		public virtual System.IO.Stream ResourceAsStream {
			get {
				return this.location.GetResourceAsStream(this.fileName);
			}
		}

		public virtual string FileName {
			get {
				return this.fileName;
			}
		}

		public ResourceLocation(ResourceBaseLocation theLocation, string theFileName) {
			this.location = theLocation;
			this.fileName = theFileName;
		}

		public override string ToString() {
			// The text joins the base location's description and the file name with a dot.
			return location.ToString() + "." + fileName;
		}
	}

	public abstract class ResourceBaseLocation {
		public abstract string Path { get; }
		public abstract bool Secure { get; }
		public abstract System.IO.Stream GetResourceAsStream(string fileName);
	}

	public class ResourceBaseAssembly : ResourceBaseLocation {
		Assembly assembly;
		public override string Path {
			get {
				return assembly.Location;
			}
		}

		/// <summary>
		/// Recomputed on each access by the bootstrapping check on this assembly.
		/// </summary>
		public override bool Secure {
			get {
				return BootStrapping.EvvaVex.IsIntegerSigned(assembly);
			}
		}

		public ResourceBaseAssembly(Assembly theAssembly) {
			assembly = theAssembly;
		}

		public override System.IO.Stream GetResourceAsStream(string fileName) {
			return GetStreamFromAssembly(assembly, fileName);
		}

		public static System.IO.Stream GetStreamFromAssembly(Assembly assembly, string fileName) {
			string realName;
			System.IO.Stream result = NativeUtilities.Resources.GetManifestResourceStream(assembly, fileName, out realName);
			// Logs only when a stream was found and resource logging is enabled; realName is the
			// resolved manifest name reported by the lookup.
			if(result != null && LogEvent.resource.isOn) {
				Log.LogDebug(LogEvent.resource,"Found resource " + fileName + " in assembly: " + assembly.Location + " resource name: " + realName + ".");
			}
			return result;
		}

		public override string ToString() {
			return base.ToString()	+ "+" + assembly.Location;
		}
	}

	public class ResourceBaseDir : ResourceBaseLocation {
		string path;

		public override string Path {
			get {
				return path;
			}
		}

		public override bool Secure {
			get {
				return false;
			}
		}

		/// <summary>
		/// An existing directory is used as given. A missing relative directory is retried under
		/// the install directory, and if it is still missing the constructor logs a fatal error and
		/// throws. With install directory "C:\App", a missing "res" becomes "C:\App\res\". A null
		/// or empty argument is stored unchanged, without a trailing separator.
		/// </summary>
		public ResourceBaseDir(string theDir) {
			this.path = theDir;
			DirectoryInfo resourceFile = null;
			
			if(string.IsNullOrEmpty(theDir) == false) {
				if(!Directory.Exists(theDir)) {	// relative path is relative to our exe
					if(!System.IO.Path.IsPathRooted(theDir)) {
						theDir = System.IO.Path.Combine(NativeUtilities.NativeConfiguration.InstallDir, theDir);
					}
					if(!Directory.Exists(theDir)) {
						string msg = theDir + " is not an existing directory.";
						Log.LogFatalError(LogEvent.resource, msg);
						throw new System.SystemException(msg);
					}
				}
				resourceFile = new DirectoryInfo(theDir);
			}

			if(resourceFile != null) {	// normalize base path
				path = resourceFile.FullName + System.IO.Path.DirectorySeparatorChar;
			}
		}

		public override System.IO.Stream GetResourceAsStream(string fileName) {	
			return GetStreamFromPath(path, fileName);
		}

		public static System.IO.Stream GetStreamFromPath(string path, string fileName) {
			string fullname = ResourceUtil.ConcatDirAndFileName(path, fileName);

			// A colon at index 2 or later is rejected: "C:\res\a:b" yields null, while "C:\res\a"
			// passes because its only colon is at index 1.
			if(fullname.IndexOf(':', 2) > 1)
				return null;		// not a valid file path
	
			FileStream filestream = null;
			// Every exception is logged at debug level and turned into a null result, so a missing
			// file and an unreadable file look the same to the caller.
			try {
				if(File.Exists(fullname)) {		// some file name will cause ':' colon problem.
					if(LogEvent.resource.isOn) {
						Log.LogDebug(LogEvent.resource,"Found resource " + fileName + " in file name: " + fullname + ".");
					}
					filestream = File.OpenRead(fullname);
				}
			}
			catch(System.Exception ex) {
				if(LogEvent.resource.isOn) {
					Log.LogDebug(LogEvent.resource,"Exception when searching " + fileName + " from " + path + "." + ex.Message, ex);
				}
				// file not found ignore
			}
			return filestream;
		}

		public override string ToString() {
			return base.ToString() + "+" + path;
		}
	}
}
