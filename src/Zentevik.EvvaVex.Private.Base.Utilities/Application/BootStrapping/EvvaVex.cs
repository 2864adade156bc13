/*
 * Decides whether a loaded assembly may be trusted by comparing its public key token with a list
 * of known 8-byte tokens. The list is seeded by the constructor and then filled lazily from two
 * key lists, first the embedded one and then an external one, when an unknown token turns up. If a
 * token is still unknown, the check asks a security policy method found by reflection, and then
 * tries the assembly's file. Every failure records the assembly and posts a "??"-prefixed
 * description through Wall.RootPut. All state is static, and the result for the entry assembly is
 * cached in two flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Foundation.ToolKit;
using Zentevik.EvvaVex.Private.Base.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping {
	/// <summary>
	/// Keeps the public key tokens of trusted assemblies and checks assemblies against them.
	/// The known tokens are read on demand from a txt file registered as embedded resource.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough()]
	internal partial class EvvaVex {
		/// <summary>
		/// Dynamic-method host assemblies are matched by this full-name prefix and judged by their
		/// host evidence, not by a public key token.
		/// </summary>
		private const string dynamicAssemblyName = "Anonymously Hosted DynamicMethods Assembly";

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		internal static bool _() {
			// A failed entry check sticks for the process lifetime, so later calls return false at
			// once without checking again.
			if (entryFailed) {
				return false;
			}
			if (entryAssemblyChecked) {
				return true;
			}
			// This can be null, and _(null) returns true, so a missing entry assembly is cached as
			// trusted.
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			// on shutdown the entry assembly fails VERIFY ! but is (probably) all running OK
			if (!_(entryAssembly)) {
				entryFailed = true;
				entryAssemblyChecked = true;
				UntrustedFail(entryAssembly);
				return false;
			}
			entryAssemblyChecked = true;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		internal static bool _(Assembly provided) {
			if (provided == null) {
				return true;
			}
			// Such an assembly is accepted only when at least one Url in its host evidence
			// contains "mscorlib.dll"; with no Url evidence, ok stays false.
			if (provided.FullName.StartsWith(dynamicAssemblyName)) {
				IEnumerator enu = provided.Evidence.GetHostEnumerator();
				bool ok = false;
				while (enu.MoveNext()) {
					if (enu.Current is Url) {
						Url url = (Url)enu.Current;
						if (url.Value.IndexOf("mscorlib.dll") != -1) {
							ok = true;
						}
					}
				}
				return ok;
			}
			// first do all REFLECTION stuff and fetching PublicKeyToken
			byte[] publicKeyToken = provided.GetName().GetPublicKeyToken();
			// is the key not known, then add it
			if (!Has(publicKeyToken)) {
				string name = provided.GetName().Name;
				Type runType = provided.GetType(name);
				// An assembly holding a type whose name equals the assembly's simple name, and
				// which implements the decorator interface, is accepted before any key list is
				// loaded.
				if (runType != null && runType.GetInterface(decoratorString) != null) {
					return true;
				}
				// when Licensing utilities are used there might be a dynamic compile involved (during TransparentProxy)
				if (!string.IsNullOrEmpty(name) && name.StartsWith("System.Xml.Xsl.CompiledQuery")) {
					return true;
				}

				// The embedded list is read only once, so after the first miss this call is cheap.
				AddInternalPublicKeys(); // we need to check ALL keys we need to recognize

				if (!Has(publicKeyToken)) {
					AddExternalPublicKeys();
					// Failure needs all three fallbacks to say no: the external keys, the security
					// policy and the file-based recheck.
					if (!Has(publicKeyToken) && !RequestAssemblyLoadPermission(provided) && !IsDynamicAssembly(provided)) {
						UntrustedFail(provided);
						return false;
					}
				}
			}
			// For a non-null assembly Verify returns true, so in practice this step only rejects
			// null.
			if (!Verify(provided)) {
				UntrustedFail(provided);
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHidden()]
		[System.Diagnostics.DebuggerStepThrough()]
		private static bool IsDynamicAssembly(Assembly provided) {
			IEnumerator hosts;
			// Host evidence with Url entries is needed to find the assembly's file; without it the
			// assembly counts as not dynamic.
			try { hosts = provided.Evidence.GetHostEnumerator(); } catch (ArgumentNullException) { return false; } // Mono: an assembly without a location has no Url
			while (hosts.MoveNext()) {
				Url host = (hosts.Current as Url);
				if (host != null) {
					try {
						string path = new Uri(host.Value).LocalPath;
						if (path == provided.Location) return false; // Mono raises AssemblyLoad again for a loaded path
						Assembly candidate = Assembly.LoadFrom(path);
						// The Equals test stops the check from recursing on the same assembly; a
						// different assembly loaded from the path is judged by the full check
						// instead.
						if (candidate != null && !candidate.Equals(provided)) {
							return _(candidate);
						}
					} catch {
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Registers a trusted public key token given as hexadecimal string.
		/// </summary>
		/// <param name="publicKeyToken">
		/// The public key token as 16 hexadecimal characters.
		/// </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHidden()]
		[System.Diagnostics.DebuggerStepThrough()]
		internal static void _(string publicKeyToken) {
			Add(ToByteArray(publicKeyToken));
		}

		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static bool RequestAssemblyLoadPermission(Assembly provided) {
			bool result = false;
			try {
				// The security assembly can never approve itself. This also ends the recursion
				// caused when the _(security) call below passes that assembly back through here.
				if (provided.FullName.ToUpper().Contains(SecurityAssemblyName.ToUpper())) {
					return false;
				}
				// reEntry is set in finally after the first call, so the security assembly and
				// method are looked up at most once; later calls only use the cached MethodInfo.
				if (!reEntry) {
					Assembly security = null;
					try {
						security = Assembly.Load(SecurityAssemblyName);
					} catch {
						//this assembly have to be here anway, because Licensing (security) is also rigged ... shoot in the foot really
						List<string> list = AssemblyUtil.GetAssembliesForNamespace(SecurityNamespace);
						if (list != null && list.Count > 0) {
							try {
								foreach (string assembly in list) {
									try {
										security = Assembly.Load(assembly);
										break;
									} catch {
										security = null;
									}
								}
							} catch {
								security = null;
							}
						}
					}
					// The policy assembly must pass the trust check itself before its method is
					// cached.
					if (security != null && _(security)) {
						Type secpol = security.GetType(SecurityPolicyType);
						if (secpol != null) {
							_requestAssemblyLoadPermissionMethod = secpol.GetMethod(SecurityPolicyMethod, BindingFlags.Static | BindingFlags.Public);
						}
					}
				}
				if (_requestAssemblyLoadPermissionMethod != null) {
					// A policy exception or a non-bool result ends in the catch, so the result is
					// false.
					result = (bool)_requestAssemblyLoadPermissionMethod.Invoke(null, new object[] {provided});
				}
			} catch (Exception) {
				result = false;
			} finally {
				reEntry = true;
			}
			return result;
		}

		private static void AddInternalPublicKeys() {
			// keysAdded is set before reading, so if reading throws, the list is never retried.
			lock (keys) {
				if (keysAdded) {
					return;
				}
				keysAdded = true;
				using (System.IO.Stream stream = typeof(EvvaVex).Assembly.GetManifestResourceStream("Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping.PublicKeys.txt")) {
					using (TextReader r = new StreamReader(stream)) {
						string line = r.ReadLine();
						while (line != null) {
							if (!string.IsNullOrEmpty(line)) {
								// For a line such as x = "00112233aabbccdd"; the last quote is at
								// 21 and the first at 4. The cut text has length 21 = 17 + 4, so
								// Substring(5) yields the 16 hex characters.
								int index = line.LastIndexOf('"');
								if (index >= 0) {
									line = line.Substring(0, index);
									int index1 = line.IndexOf('"');
									if (index1 >= 0 && line.Length == 17 + index1) {
										line = line.Substring(index1 + 1);
										// This skips Add's checks, so a null or duplicate entry
										// can be stored; Compare never matches a null entry.
										keys.Add(ToByteArray(line));
									}
								}
							}
							line = r.ReadLine();
						}
					}
				}
			}
		}

		private static void AddExternalPublicKeys() {
			lock (keys) {
				if (externalKeysAdded) {
					return;
				}
				externalKeysAdded = true;
				// The external list uses the same line format and has its own once-only flag.
				using (TextReader r = new StreamReader(ResourceUtil.GetResourceAsStream("PublicKeys.txt", Assembly.GetExecutingAssembly(), true))) {
					string line = r.ReadLine();
					while (line != null) {
						if (!string.IsNullOrEmpty(line)) {
							int index = line.LastIndexOf('"');
							if (index >= 0) {
								line = line.Substring(0, index);
								int index1 = line.IndexOf('"');
								if (index1 >= 0 && line.Length == 17 + index1) {
									line = line.Substring(index1 + 1);
									keys.Add(ToByteArray(line));
								}
							}
						}
						line = r.ReadLine();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static void Add(byte[] publicKeyToken) {
			// Only 8-byte tokens not already present are stored, so unparsable strings (null from
			// ToByteArray) are dropped.
			if (publicKeyToken != null && publicKeyToken.Length == 8 && !Has(publicKeyToken)) {
				keys.Add(publicKeyToken);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private EvvaVex() {
			// we always need this:
			_("223d991ebf2e6ef5");
			// The core library's token is always known, so framework assemblies pass without
			// loading any list.
			Assembly sysAssembly = typeof(object).Module.Assembly; // mscorlib 
			Add(sysAssembly.GetName().GetPublicKeyToken());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		internal static void _(StringBuilder sb, Assembly provided) {
			// A failing assembly gets a second "??" in front, because UntrustedFail has already
			// appended its own line.
			if (!_(provided)) {
				sb.Append("??");
			}
			Info(sb, provided);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static void Info(StringBuilder sb, Assembly provided) {
			if (provided == null) {
				sb.Append("??");
				return;
			}
			if (provided.GlobalAssemblyCache) {
				sb.Append("GAC: ");
			}
			sb.Append(provided.FullName);
			string location = Location(provided);
			if (location != null) {
				sb.Append(": ").Append(location);
			} else {
				sb.Append(": ??");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static void UntrustedFail(Assembly provided) {
			if (provided != null) {
				// A null assembly does not overwrite the last recorded untrusted assembly.
				untrusted = provided;
			}
			StringBuilder sb = new StringBuilder(120);
			sb.Append("??");
			Info(sb, provided);
			Wall.RootPut("U", sb.ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHidden()]
		[System.Diagnostics.DebuggerStepThrough()]
		private static string Location(Assembly assembly) {
			string location = null;
			// Reading Location can throw; a thrown exception and an empty string both give null.
			try {
				location = assembly.Location;
			} catch (Exception) {
			}
			if (location == null || location.Length == 0) {
				return null;
			} else {
				return location;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static bool Verify(Assembly assembly) {
			if (assembly == null) {
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static bool Has(byte[] publicKeyToken) {
			// This is a linear scan over all stored tokens. Lists are added under lock on keys,
			// but this scan does not lock.
			for (int count = keys.Count, n = 0; n < count; n++) {
				if (Compare((byte[])keys[n], publicKeyToken)) {
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerStepThrough()]
		[System.Diagnostics.DebuggerHidden()]
		private static bool Compare(byte[] a, byte[] b) {
			if (a == null || b == null) {
				return false;
			}
			int len = a.Length;
			// An empty stored token never matches, and both arrays must have the same length.
			if (len == 0) {
				return false;
			}
			if (len != b.Length) {
				return false;
			}
			for (int i = 0; i < len; i++) {
				if (a[i] != b[i]) {
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.DebuggerHidden()]
		[System.Diagnostics.DebuggerStepThrough()]
		internal static byte[] ToByteArray(string hexString) {
			if (hexString == null) {
				return null;
			}
			int charLength = hexString.Length;
			// Only exactly 16 characters are accepted, giving 8 bytes; for example, the pair "0a"
			// becomes byte 10. A non-hex character makes byte.Parse throw, and the method returns
			// null.
			if (charLength != 16) {
				return null;
			}
			try {
				byte[] bytes = new byte[charLength/2];
				for (int i = 0, j = 0; i < charLength; i += 2, j++) {
					String str = hexString.Substring(i, 2);
					bytes[j] = byte.Parse(str,
						System.Globalization.NumberStyles.HexNumber,
						System.Globalization.NumberFormatInfo.InvariantInfo);
				}
				return bytes;
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Once set, these two flags make _() return the cached entry result.
		/// </summary>
		private static bool entryAssemblyChecked = false;
		private static bool entryFailed = false;
		private static bool keysAdded = false;
		private static bool externalKeysAdded = false;
		/// <summary>
		/// This holds the most recent assembly that failed the check.
		/// </summary>
		private static Assembly untrusted = null;
		/// <summary>
		/// Field initializers run in textual order, so keys exists before the singleton constructor
		/// below adds to it.
		/// </summary>
		private static ArrayList keys = new ArrayList(20);
		/// <summary>
		/// Creating this instance during static initialization runs the private constructor, which
		/// seeds the key list.
		/// </summary>
		private static EvvaVex singleton = new EvvaVex();
		private static string decoratorString = "Zentevik.EvvaVex.Private.Interfaces.Utilities.IDecorator";
		/// <summary>
		/// This stays null if the policy type or method was not found; the permission request then
		/// returns false.
		/// </summary>
		private static MethodInfo _requestAssemblyLoadPermissionMethod = null;
		private static string SecurityAssemblyName = "Zentevik.EvvaVex.SystemIntegrator";
		private static string SecurityNamespace = "Zentevik.EvvaVex.SystemIntegrator.Security";
		private static string SecurityPolicyType = "Zentevik.EvvaVex.SystemIntegrator.Security.SecurityPolicy";
		private static string SecurityPolicyMethod = "RequestAssemblyLoadPermission";
		private static bool reEntry = false;
	}
}
