/*
 * Hooks the current AppDomain's AssemblyResolve event, so assemblies the runtime fails to find can
 * be loaded from a native install directory. Registration happens once per process and is guarded
 * by a static flag. The handler loads a requested assembly only when its version string matches
 * that of the executing assembly, or when IsFrozenAssembly accepts it. It then picks the 64-bit or
 * 32-bit install path by process bitness and loads the .dll named after the assembly's short name.
 * In every other case, or on error, it returns null, so the runtime goes on with its normal
 * failure handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.IO;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
    /// <summary>
    /// All MIP Agents shall invoke the RegisterForAssemblyResolution method for them to be able to load assemblies on demand as when required.
    /// </summary>
    public class AssemblyResolver
    {
        /// <summary>
        /// Keeps repeated calls from subscribing the handler more than once.
        /// </summary>
        private static bool registeredForAssemblyResolution;

        /// <summary>
        /// All MIP Agents shall invoke this method for them to be able to load assemblies on demand as when required.
        /// </summary>
        public static bool RegisterForAssemblyResolution() {

            // Later calls skip the subscription and just return the stored flag.
            if (!registeredForAssemblyResolution) {
                try {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                    Log.LogDebug(LogEvent.assemblyResolver, "Registering for AssemblyResolution on MIP version10.1.1.2");

                }
                catch (Exception e) {
                    Log.LogFailed(LogEvent.assemblyResolver, "Error occured while registering for AssemblyResolution , Reason:" + e.Message);                   
                    registeredForAssemblyResolution = false;
                }
                registeredForAssemblyResolution = true;
            }
            return registeredForAssemblyResolution;
        }

        /// <summary>
        /// On assemnly resolve event based on requested assembly it loads new Assembly by comparing with currrent MIP Assemblies.
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args) {
            // Stays null unless a file was found and loaded; the runtime treats a null return as
            // not resolved by this handler.
            Assembly loadedAssembly = null;
            string requestedAssemblyName = args.Name;
            try {
                string mipAssemblyName = Assembly.GetExecutingAssembly().FullName;
                string executingMIPVersion = AssemblyUtil.GetVersion(mipAssemblyName);
                string requestedAssemblyVersion = AssemblyUtil.GetVersion(requestedAssemblyName);

                 // Versions are compared as strings, ignoring case, with the invariant culture. A
                 // request for another version is tried only if IsFrozenAssembly accepts it.
                 if (string.Compare(executingMIPVersion, requestedAssemblyVersion, true, System.Globalization.CultureInfo.InvariantCulture) == 0 || IsFrozenAssembly(requestedAssemblyName) ) {
                    string shortName = AssemblyUtil.GetShortAssemblyName(requestedAssemblyName);
                    
                    shortName = shortName + ".dll";
                    string installPath = string.Empty;
                    // An IntPtr size of 8 bytes means a 64-bit process, which needs the x64
                    // install directory; otherwise the x86 directory is used.
                    if (IntPtr.Size == 8)
                    {
                        installPath = NativeConfiguration.InstallPathX64;   //64bit dlls
                    }
                    else
                    {
                        installPath = NativeConfiguration.InstallPathX86;       //32bit dlls
                    }
                    string dllPath = installPath + Path.DirectorySeparatorChar + shortName;

                    // A missing file is only logged; the handler returns null instead of throwing.
                    if (File.Exists(dllPath)) {
                        loadedAssembly = AssemblyUtil.LoadFrom(dllPath);
                        if (loadedAssembly != null) {
                            Log.LogDebug(LogEvent.assemblyResolver, "Requested assembly " + requestedAssemblyName
                                + " loaded successfully");
                        }
                    }
                    else {
                        Log.LogDebug(LogEvent.assemblyResolver, "Requested Assembly " 
                            + requestedAssemblyName + " not found in current MIP, skipping loading of assembly");
                    }
                }
                else {
                    Log.LogDebug(LogEvent.assemblyResolver, "Assembly Resolver: Requested Assembly Version does not match with executing MIP version,"
                        + " hence skipping the load of assembly " + Environment.NewLine + " requestedAssemblyVersion :: " + requestedAssemblyVersion
                        +  Environment.NewLine + " executing MIP Version ::" + executingMIPVersion);
                }
            }
            catch (Exception e) {
                // Any exception, including one from the AssemblyUtil parsing helpers, is logged
                // and swallowed, so a failed resolve never raises out of the event.
                Log.LogInfoAlways(LogEvent.assemblyResolver, "Error occured while loading Assembly"
                         + requestedAssemblyName + ", Reason:" + e.Message, e);
            }
            return loadedAssembly;
        }

        /// <summary>
        /// Checks whether the required assembly version desired by Custome MIP is available in current MIP.
        /// </summary>
        private static bool IsFrozenAssembly(string requestedAssemblyName){
            // Returns true only when all three conditions hold: InstallPaths has at least one
            // entry, the requested name has a public key token equal to that of the executing
            // assembly (ignoring case), and no InstallPaths key equals InstallPathEnvironmentVar
            // followed by the requested version.
            bool isAssemblyAvailable = false;
             string requestedAssemblyVersion = AssemblyUtil.GetVersion(requestedAssemblyName);
             string requestedAssemblyPublicKeyToken = AssemblyUtil.GetPublicKeyToken(requestedAssemblyName);
             string mipPublicKeyToken = AssemblyUtil.GetPublicKeyToken(Assembly.GetExecutingAssembly().FullName);
             
             IList<KeyValuePair<string, string>> list = NativeConfiguration.InstallPaths;
             if (list != null && list.Count >0) {
                 // Builds the key under which a configured install path for the requested version
                 // would be listed, by appending the version string to the environment-variable
                 // name.
                 string tempInstallPath = 
                     NativeConfiguration.InstallPathEnvironmentVar + requestedAssemblyVersion;
                 IEnumerable<KeyValuePair<string, string>> result =  from KeyValuePair<string, string> pair in list
                                                                     where pair.Key.Equals(tempInstallPath, StringComparison.InvariantCultureIgnoreCase)
                                                                     select pair;

                // An empty or absent public key token on the request rules it out before the token
                // comparison, so unsigned assemblies are never accepted here.
                if (!string.IsNullOrEmpty(requestedAssemblyPublicKeyToken) &&
                    mipPublicKeyToken.Equals(requestedAssemblyPublicKeyToken, StringComparison.InvariantCultureIgnoreCase) && result.Count()==0)
                {
                    isAssemblyAvailable = true;
                }
            }
             return isAssemblyAvailable;
        }
    }
}
