namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
	using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
	using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
	using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
	using Zentevik.EvvaVex.Public.Services.ServiceToolkit.Logging;


	/// <summary>
	/// Util to load assemblies.
	/// </summary>
	public static class AssemblyUtil
	{
		/// <summary>
		/// Characters used to separate files within a path.
		/// </summary>
		private static readonly char[] directorySeparatorCharacters = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

		/// <summary>
		/// A map of assemblies loaded.
		/// </summary>
		private static Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>(301, StringComparer.Ordinal);

		/// <summary>
		/// Versions for which an assembly has been loaded by path.
		/// </summary>
		private static GenericSet<string> loadFromVersions = new GenericSet<string>(5 + 5 + 1, StringComparer.Ordinal);

		/// <summary>
		/// Locations.
		/// </summary>
		private static ItemLocations locations;

		/// <summary>
		/// The executingAssemblyPublicKeyToken.
		/// </summary>
		private static string executingAssemblyPublicKeyToken;

		/// <summary>
		/// The executingAssemblyCulture.
		/// </summary>
		private static string executingAssemblyCulture;

		/// <summary>
		/// Forces a static class constructor to be executed.
		/// </summary>
		/// <returns>Type.</returns>
		public static Type ForceStaticClassInit()
		{
			AppDomain appDomain = AppDomain.CurrentDomain;
			// The handler is attached before the snapshot below, so an assembly loaded while the
			// snapshot is taken still reaches the map through AssemblyLoaded.
			appDomain.AssemblyLoad += AssemblyLoaded;
			BootStrap.Init();

			if (locations == null)
			{
				lock (loadedAssemblies)
				{
					// Checked again under the lock so only one caller fills the map and builds
					// ItemLocations. Locations is assigned last, so a caller that sees it non-null
					// also sees the filled map.
					if (locations == null)
					{
						Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
						foreach (var assembly in assemblies)
						{
							// Keys are full display names. A duplicate full name just overwrites
							// the earlier entry.
							loadedAssemblies[assembly.FullName] = assembly;
						}

						locations = new ItemLocations(@"ItemLocations.xml");
					}
				}
			}

			return typeof(AssemblyUtil);
		}

		/// <summary>
		/// Assemblies loaded.
		/// </summary>
		/// <param name="s">Not used.</param>
		/// <param name="a">a.</param>
		private static void AssemblyLoaded(object s, AssemblyLoadEventArgs a)
		{
			if (a != null)
			{
				Assembly assembly = a.LoadedAssembly;
				if (assembly != null)
				{
					if (LogEvent.assemblyLoadStacks.IsOn)
					{
						Log.LogInfoAlways(LogEvent.assemblyLoadStacks, assembly.FullName + Environment.NewLine + ExceptionHelper.GetStackTraceFromCurrentThread());
					}

					// Load and LoadFrom read this map from other threads, so every access takes
					// the same lock.
					lock (loadedAssemblies)
					{
						loadedAssemblies[assembly.FullName] = assembly;
					}
				}
			}
		}

		/// <summary>
		/// Gets Locations.
		/// </summary>
		private static ItemLocations Locations
		{
			get
			{
				if (locations == null)
				{
					ForceStaticClassInit();
				}

				return locations;
			}
		}

		/// <summary>
		/// Gets the assemblies for namespace.
		/// </summary>
		/// <param name="namespaceName">Namespace.</param>
		/// <returns>List.</returns>
		internal static List<string> GetAssembliesForNamespace(string namespaceName)
		{
			return Locations.GetAssemblyListForNamespace(namespaceName);
		}

		/// <summary>
		/// Gets the assembly source dir.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <returns>String.</returns>
		internal static string GetAssemblySourceDir(Assembly assembly)
		{
			string destinationDir = null;

			// The Location of a GAC assembly is its GAC folder rather than the folder it was
			// deployed from, so that case falls through to the entry assembly.
			if (assembly != null && !assembly.GlobalAssemblyCache)
			{
				string path = assembly.Location;
				if (!string.IsNullOrEmpty(path))
				{
					destinationDir = Path.GetDirectoryName(path);
				}
			}

			if (string.IsNullOrEmpty(destinationDir))
			{
				Assembly exeAssembly = Assembly.GetEntryAssembly();
				if (exeAssembly != null && !exeAssembly.GlobalAssemblyCache)
				{
					string path = exeAssembly.Location;
					if (!string.IsNullOrEmpty(path))
					{
						destinationDir = Path.GetDirectoryName(path);
					}
				}
			}

			return destinationDir;
		}

		/// <summary>
		/// Loads the given assembly name.
		/// </summary>
		/// <param name="assemblyName">Name of the assembly.</param>
		/// <returns>Assembly.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Assembly Load(string assemblyName)
		{
			string orgAssemblyName = assemblyName;

			if (string.IsNullOrEmpty(assemblyName))
			{
				return null;
			}

			Assembly assembly;
			bool found;
			lock (loadedAssemblies)
			{
				found = loadedAssemblies.TryGetValue(assemblyName, out assembly);
			}

			if (found)
			{
				return assembly;
			}

			Stopwatch sw = null;

			// LoadFrom
			if (assemblyName.IndexOfAny(directorySeparatorCharacters) >= 0)
			{
				if (LogEvent.performance.IsOn)
				{
					sw = new Stopwatch();
					sw.Start();
				}

				assembly = LoadFrom(assemblyName);

				if (LogEvent.performance.IsOn)
				{
					sw.Stop();
					Log.LogInfo(LogEvent.performance, "Loading '" + assemblyName + "' took " + sw.Elapsed.TotalMilliseconds + "ms");
				}

				return assembly;
			}

			// Strips a trailing ".dll" only when it ends the string and is not the whole string,
			// so "Foo.dll" becomes "Foo".
			int index = assemblyName.LastIndexOf(".dll");
			if (index > 0 && index + 4 == assemblyName.Length)
			{
				assemblyName = assemblyName.Substring(0, index);
			}

			string publicKeyToken = GetPublicKeyToken(assemblyName);
			string culture = GetCulture(assemblyName);
			string version = GetVersion(assemblyName);

			// Load by assemblyName without culture, version, publicKey.
			if (publicKeyToken == null && culture == null && version == null)
			{
				publicKeyToken = ExecutingAssemblyPublicKeyToken;
				culture = ExecutingAssemblyCulture;
				version = "10.1.1.2";
				string fullName = assemblyName + ", Version=" + version + ", Culture=" + culture + ", PublicKeyToken=" + publicKeyToken;

				// Try and find one loaded with this new full name.
				assemblyName = fullName;
			}

			// RetryLoadByFullName
			lock (loadedAssemblies)
			{
				found = loadedAssemblies.TryGetValue(assemblyName, out assembly);
			}

			if (found)
			{
				lock (loadedAssemblies)
				{
					// Caches under the caller's original spelling as well, so the next call
					// returns from the first lookup without parsing.
					loadedAssemblies[orgAssemblyName] = assembly;
					loadedAssemblies[assembly.FullName] = assembly;
				}

				return assembly;
			}

			if (EvvaVex.ShouldPatchNunit())
			{
				EvvaVex.PatchNunitConsole(publicKeyToken);
			}

			AssemblyName name = new AssemblyName();
			// The short name is the text before the first comma. The expanded name above always
			// contains one.
			name.Name = assemblyName.Substring(0, assemblyName.IndexOf(','));
			if (version != null)
			{
				name.Version = new Version(version);
			}

			if (publicKeyToken != null)
			{
				name.SetPublicKeyToken(BootStrapping.EvvaVex.ToByteArray(publicKeyToken));
			}

			if (culture != null)
			{
				// "neutral" in a display name means the invariant culture, whose name is the empty
				// string.
				if (culture.Equals(@"neutral"))
				{
					name.CultureInfo = new System.Globalization.CultureInfo(string.Empty);
				}
				else
				{
					name.CultureInfo = new System.Globalization.CultureInfo(culture);
				}
			}

			if (LogEvent.performance.IsOn)
			{
				sw = new Stopwatch();
				sw.Start();
			}

			// Throws if the assembly cannot be found. In that case nothing is cached, so a later
			// call tries again.
			assembly = Assembly.Load(name);

			if (LogEvent.performance.IsOn)
			{
				sw.Stop();
				Log.LogInfo(LogEvent.performance, "Loading '" + assemblyName + "' took " + sw.Elapsed.TotalMilliseconds + "ms");
			}

			lock (loadedAssemblies)
			{
				loadedAssemblies[orgAssemblyName] = assembly;
				loadedAssemblies[assemblyName] = assembly;
				// The loaded assembly's full name can differ from the requested one, so both are
				// stored along with the original spelling.
				loadedAssemblies[assembly.FullName] = assembly;
			}

			return assembly;
		}

		/// <summary>
		/// Load assembly from specified directory.
		/// </summary>
		/// <param name="assemblyNamePath">Assembly namePath.</param>
		/// <returns>Assembly.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Assembly LoadFrom(string assemblyNamePath)
		{
			if (assemblyNamePath == null)
			{
				return null;
			}

			// Normalising to a full path lets relative and absolute spellings of the same file
			// share one cache key.
			assemblyNamePath = Path.GetFullPath(assemblyNamePath);

			Assembly assembly;
			lock (loadedAssemblies)
			{
				loadedAssemblies.TryGetValue(assemblyNamePath, out assembly);
			}

			if (assembly != null)
			{
				return assembly;
			}

			assembly = Assembly.LoadFrom(assemblyNamePath);
			if (assembly != null)
			{
				lock (loadedAssemblies)
				{
					loadedAssemblies[assemblyNamePath] = assembly;
					loadedAssemblies[assembly.FullName] = assembly;

					string versionToRegister;
					string executingAssemblyName = Assembly.GetExecutingAssembly().FullName;
					string executingAssemblyVersion = GetVersion(executingAssemblyName);
					// Runs at most once per process for each version of this executing assembly,
					// not of the loaded one. The directory of the first assembly loaded by path
					// becomes the install path for that version.
					if (!loadFromVersions.Contains(executingAssemblyVersion))
					{
						versionToRegister = executingAssemblyVersion;
						loadFromVersions.Add(versionToRegister);

						// First time for this version.
						string evvaVexPathEnvVarNameForTheDay = NativeConfiguration.InstallPathEnvironmentVar + versionToRegister;

						string envvar = PlatformUtil.GetEnvironmentString(evvaVexPathEnvVarNameForTheDay);
						// An existing value of the variable is never overwritten.
						if (envvar == null)
						{
							// May be null when neither this assembly nor the entry assembly has a
							// usable location.
							string assemblyDir = GetAssemblySourceDir(assembly);
							PlatformUtil.SetEnvironmentString(evvaVexPathEnvVarNameForTheDay, assemblyDir);
						}
					}
				}
			}

			return assembly;
		}

		/// <summary>
		/// Gets the type given its name.
		/// ItemLocations are searched first, then assembly, then framework.
		/// </summary>
		/// <param name="typeName">Type name.</param>
		/// <returns>Type.</returns>
		public static Type GetType(string typeName)
		{
			Type type = null;
			Exception rethrow = null;

			if (!string.IsNullOrEmpty(typeName))
			{
				try
				{
					// Everything after the first comma is treated as the assembly name, and
					// everything before it as the type name.
					int commaIndex = typeName.IndexOf(',');
					if (commaIndex < 0)
					{
						// Type name only.
						TypeLocation typeLocation = Locations.GetTypeLocation(typeName);
						if (typeLocation != null)
						{
							type = typeLocation.Type;
						}
					}
					else
					{
						// Type, Assembly.
						string typeString = typeName.Substring(0, commaIndex);
						string typeAssemblyName = typeName.Substring(commaIndex + 1).Trim();

						Assembly typeAssembly = Load(typeAssemblyName);
						if (typeAssembly != null)
						{
							type = typeAssembly.GetType(typeString);
						}
					}
				}
				catch (Exception e)
				{
					type = null;

					// Got an exception in assembly searches; the finally will try right out of framework.
					// Keep exceptions around in case we still don't find type.
					rethrow = e;
				}
				finally
				{
					// This fallback always runs after a failed lookup, including after an
					// exception, and receives the full original string.
					if (type == null)
					{
						// Try right out of framework.
						type = System.Type.GetType(typeName);
					}
				}

				// The earlier exception only surfaces when the framework fallback also found
				// nothing. It is wrapped so the original stays as the inner exception.
				if (type == null && rethrow != null)
				{
					throw new SystemException("Rethrow exception.", rethrow);
				}
			}

			return type;
		}

		/// <summary>
		/// Calls the static constructor of a class, if one exists.
		/// </summary>
		/// <param name="type">The type.</param>
		public static void CallStaticConstructor(Type type)
		{
			// The static constructor is the non-public, parameterless static constructor, so these
			// flags and an empty signature select it.
			var typeConstructor = type.GetConstructor(
				BindingFlags.Static | BindingFlags.NonPublic,
				null,
				new Type[] { },
				null);
			if (typeConstructor != null)
			{
				typeConstructor.Invoke(null, null);
			}
		}

		/// <summary>
		/// Gets the resource stream for the specified item.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <returns>The resource.</returns>
		public static Stream GetResourceAsStream(string resourceName)
		{
			ResourceLocation location = Locations.GetResourceLocation(resourceName);
			if (location == null)
			{
				return null;
			}

			return location.Stream;
		}

		/// <summary>
		/// Completes an assembly name so that is includes version, culture, and public key token.
		/// </summary>
		/// <param name="assemblyName">Short form Assembly or full form.</param>
		/// <returns>assemblyName.</returns>
		public static string CompleteAssemblyName(string assemblyName)
		{
			string shortName = GetShortAssemblyName(assemblyName);
			string version = GetVersion(assemblyName);
			string culture = GetCulture(assemblyName);
			string publicKeyToken = GetPublicKeyToken(assemblyName);
			if (version == null)
			{
				version = "10.1.1.2";
			}

			if (culture == null)
			{
				culture = ExecutingAssemblyCulture;
			}

			if (publicKeyToken == null)
			{
				publicKeyToken = ExecutingAssemblyPublicKeyToken;
			}

			System.Text.StringBuilder fullAssemblyName = new System.Text.StringBuilder(260);
			fullAssemblyName.Append(shortName);
			fullAssemblyName.Append(", Version=");
			fullAssemblyName.Append(version);
			fullAssemblyName.Append(", Culture=");
			fullAssemblyName.Append(culture);
			fullAssemblyName.Append(", PublicKeyToken=");
			fullAssemblyName.Append(publicKeyToken);
			return fullAssemblyName.ToString();
		}

		/// <summary>
		/// Executings the public key token.
		/// </summary>
		/// <value>The executing public key token.</value>
		public static string ExecutingAssemblyPublicKeyToken
		{
			get
			{
				// There is no lock here. Concurrent callers at worst compute the same value twice.
				if (executingAssemblyPublicKeyToken == null)
				{
					string fullName = Assembly.GetExecutingAssembly().FullName;
					executingAssemblyPublicKeyToken = GetPublicKeyToken(fullName);
				}

				return executingAssemblyPublicKeyToken;
			}
		}

		/// <summary>
		/// Executings the culture.
		/// </summary>
		/// <value>The executing culture.</value>
		public static string ExecutingAssemblyCulture
		{
			get
			{
				if (executingAssemblyCulture == null)
				{
					executingAssemblyCulture = GetCulture(Assembly.GetExecutingAssembly().FullName);
				}

				return executingAssemblyCulture;
			}
		}

		/// <summary>
		/// Gets the short name of the given assembly name.
		/// </summary>
		/// <param name="assemblyName">The assemblyName.</param>
		/// <returns>The name of the short assembly.</returns>
		public static string GetShortAssemblyName(string assemblyName)
		{
			int commaIndex = assemblyName.IndexOf(",", 0, StringComparison.Ordinal);
			if (commaIndex < 0)
			{
				return assemblyName;
			}
			else
			{
				return assemblyName.Substring(0, commaIndex);
			}
		}

		/// <summary>
		/// Gets the culture for the assembly.
		/// </summary>
		/// <param name="assemblyName">The assemblyName.</param>
		/// <returns>the culture for the assembly.</returns>
		public static string GetCulture(string assemblyName)
		{
			return GetDefinitionValue(assemblyName, "Culture");
		}

		/// <summary>
		/// Gets the public key token.
		/// </summary>
		/// <param name="assemblyName">The assemblyName.</param>
		/// <returns>Token.</returns>
		public static string GetPublicKeyToken(string assemblyName)
		{
			return GetDefinitionValue(assemblyName, "PublicKeyToken");
		}

		/// <summary>
		/// Gets the version of the assembly.
		/// </summary>
		/// <param name="assemblyName">The assemblyName.</param>
		/// <returns>version of the assembly.</returns>
		public static string GetVersion(string assemblyName)
		{
			return GetDefinitionValue(assemblyName, "Version");
		}

		/// <summary>
		/// Gets a value embedded in an assembly name that is set off by an equals sign.
		/// </summary>
		/// <param name="s">The s.</param>
		/// <param name="term">The term.</param>
		/// <returns>The value.</returns>
		public static string GetDefinitionValue(string s, string term)
		{
			if (s == null)
			{
				return null;
			}

			int termIndex = s.IndexOf(term + "=", 0, StringComparison.Ordinal);
			if (termIndex < 0)
			{
				return null;
			}

			int equalIndex = term.Length + 1;
			int valueStart = termIndex + equalIndex;
			int separatorIndex = s.IndexOf(",", valueStart, StringComparison.Ordinal);
			// IndexOf from valueStart returns either -1 or a position at or after valueStart,
			// which is at least 1. So "> 0" only tests whether a comma was found, and without one
			// the value runs to the end.
			if (separatorIndex > 0)
			{
				return s.Substring(valueStart, separatorIndex - valueStart);
			}
			else
			{
				return s.Substring(valueStart);
			}
		}
	}
}
