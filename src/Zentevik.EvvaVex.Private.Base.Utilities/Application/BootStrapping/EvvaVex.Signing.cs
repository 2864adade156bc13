using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping {
	/// <summary>
	/// Questions about the signature of assemblies, answered from the same public key token list
	/// as the trust check; and the loading of signed assemblies when the process is an NUnit console runner.
	/// </summary>
	/// <remarks>
	/// Nothing here adds a key to the trusted list or changes the outcome of the trust check:
	/// every assembly loaded through <see cref="PatchNunitConsole"/> is still checked by
	/// BootStrap.Trace when it is loaded.
	/// </remarks>
	internal partial class EvvaVex {
		/// <summary>
		/// Tells whether an assembly is signed with one of the known public keys (the embedded
		/// "...BootStrapping.PublicKeys.txt" and the external "PublicKeys.txt" lists).
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <returns>False for a null or unsigned assembly, or when the key lists cannot be read.</returns>
		internal static bool IsIntegerSigned(Assembly assembly) {
			if (assembly == null) {
				return false;
			}
			byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
			if (publicKeyToken == null || publicKeyToken.Length != 8) {
				return false;
			}
			if (Has(publicKeyToken)) {
				return true;
			}
			try {
				AddInternalPublicKeys();
				if (!Has(publicKeyToken)) {
					AddExternalPublicKeys();
				}
			} catch (Exception) {
				// a key list that cannot be read proves no signature
				return false;
			}
			return Has(publicKeyToken);
		}

		/// <summary>
		/// Tells whether this process is an NUnit console runner (nunit-console, nunit3-console,
		/// nunit-agent ...), whose folder does not hold the assemblies under test.
		/// </summary>
		internal static bool ShouldPatchNunit() {
			if (!nunitChecked) {
				string runner = null;
				try {
					string[] args = Environment.GetCommandLineArgs();
					if (args.Length > 0 && !string.IsNullOrEmpty(args[0])) {
						runner = Path.GetFileNameWithoutExtension(args[0]);
					}
				} catch (Exception) {
					runner = null;
				}
				if (runner != null) {
					runner = runner.ToLowerInvariant();
					isNunitRunner = runner.StartsWith("nunit") && (runner.Contains("console") || runner.Contains("agent"));
				}
				nunitChecked = true;
			}
			return isNunitRunner;
		}

		/// <summary>
		/// Lets an NUnit console runner find the assemblies signed with the given public key token
		/// that it cannot resolve itself: they are looked up in the folder of this library (where the
		/// assemblies under test are) and loaded when name and public key token match the request.
		/// </summary>
		/// <param name="publicKeyToken">The public key token as 16 hexadecimal characters;
		/// anything else (e.g. "null") is ignored.</param>
		internal static void PatchNunitConsole(string publicKeyToken) {
			byte[] token = ToByteArray(publicKeyToken);
			if (token == null) {
				return;
			}
			lock (patchedTokens) {
				if (IsPatched(token)) {
					return;
				}
				patchedTokens.Add(token);
				if (!nunitResolveHooked) {
					AppDomain.CurrentDomain.AssemblyResolve += OnNunitAssemblyResolve;
					nunitResolveHooked = true;
				}
			}
		}

		/// <summary>
		/// AssemblyResolve handler installed by <see cref="PatchNunitConsole"/>.
		/// </summary>
		private static Assembly OnNunitAssemblyResolve(object sender, ResolveEventArgs args) {
			AssemblyName requested;
			try {
				requested = new AssemblyName(args.Name);
			} catch (Exception) {
				return null;
			}
			byte[] token = requested.GetPublicKeyToken();
			if (!IsPatched(token)) {
				return null;
			}
			string location = Location(typeof(EvvaVex).Assembly);
			if (location == null) {
				return null;
			}
			string folder = Path.GetDirectoryName(location);
			foreach (string extension in new string[] { ".dll", ".exe" }) {
				string path = Path.Combine(folder, requested.Name + extension);
				if (!File.Exists(path)) {
					continue;
				}
				try {
					AssemblyName found = AssemblyName.GetAssemblyName(path);
					if (string.Equals(found.Name, requested.Name, StringComparison.OrdinalIgnoreCase)
						&& Compare(found.GetPublicKeyToken(), token)) {
						return Assembly.LoadFrom(path);
					}
				} catch (Exception) {
					// not a loadable assembly: try the next candidate
				}
			}
			return null;
		}

		/// <summary>
		/// Tells whether <see cref="PatchNunitConsole"/> was called for the public key token.
		/// </summary>
		private static bool IsPatched(byte[] token) {
			lock (patchedTokens) {
				foreach (byte[] patched in patchedTokens) {
					if (Compare(patched, token)) {
						return true;
					}
				}
			}
			return false;
		}

		private static bool nunitChecked = false;
		private static bool isNunitRunner = false;
		private static bool nunitResolveHooked = false;
		private static List<byte[]> patchedTokens = new List<byte[]>(2);
	}
}
