using System;
using System.Globalization;
using System.Reflection;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	/// <summary>
	/// Describs the location of a "spoken name" (also called resource name) of a resource, often a .properties file for a Strings object.
	/// </summary>
	public class ResourceLocation
	{
		private string resourceName;

		/// <summary>
		/// Gets the name of the resource (often assembly-unqualified like UIBB.Strings.)
		/// </summary>
		public virtual string ResourceName
		{
			get { return this.resourceName; }
		}

        /// <summary>
        /// The extensions used to split a resource name into name space (and a directory).
        /// </summary>
        private static readonly string[] extensions = 
        {
            ".properties",
            ".exe.config",
            ".resources",
            ".dotd",
            ".xml",
			".xsl",
			".xsd",
			".log",
            ".bmp",
            ".dad",
            ".apf",
            ".png",
            ".cur",
            ".cs",
        };

        /// <summary>
        /// Entries are tried in array order, and the first one found anywhere in the lower-cased
        /// name wins, even if a later entry sits further right. If none is found, the result is 0.
        /// </summary>
        private int ExtensionIndex
        {
            get
            {
                int extensionIndex = 0;
                foreach (string extension in extensions)
                {
                    // Uses the last occurrence, so for "A.properties.properties" the index of the
                    // second ".properties" is returned.
                    extensionIndex = resourceName.ToLower( CultureInfo.InvariantCulture ).LastIndexOf( extension );
                    if (extensionIndex >= 0) break;
                }
                // Turns the -1 of a name without any listed extension into 0, so NameSpace gets an
                // empty prefix and returns the whole name.
                return Math.Max(0, extensionIndex);
            }
        }
		/// <summary>
		/// Tries to heuristically determine the name space of a resource based on its name
		/// in the resource table. Will not work correctly in all cases.
		/// </summary>
		public string NameSpace
		{
			get 
			{
                // Example: for "UIBB.Strings.properties" the extension starts at 12, the prefix is
                // "UIBB.Strings", and the last period is at 4, giving "UIBB".
                int lastIndexOfPeriod = resourceName.Substring( 0, ExtensionIndex ).LastIndexOf('.');
				if (lastIndexOfPeriod >= 0)
				    return resourceName.Substring(0, lastIndexOfPeriod );
				return resourceName;
			}
		}

		/// <summary>
		/// Gets the assembly name of the assembly in which the resource resides.
		/// </summary>
		public virtual string AssemblyName
		{
			get { return this.assemblyName; }
		}

		/// <summary>
		/// Gets the resource as an intput Stream by assembly name and resource name.
		/// </summary>
		public virtual System.IO.Stream Stream
		{
			get
			{
				// The assembly is loaded on first access and then reused for later streams of this
				// location.
				if (this.assembly == null)
				{
					this.assembly = AssemblyUtil.Load(assemblyName);
				}
				// Returns null if the assembly holds no manifest resource with exactly this name.
				return assembly.GetManifestResourceStream(this.resourceName);
			}
		}

		/// <summary>
		/// Creates a new instance of resource location.
		/// </summary>
		/// <param name="theResourceName">
		/// The name of the resource, by convention with the extension .properties.
		/// </param>
		/// <param name="theAssemblyName">
		/// The assembly name in which the resource resides.
		/// </param>
		public ResourceLocation(string theResourceName, string theAssemblyName)
		{
			this.resourceName = theResourceName;
			this.assemblyName = theAssemblyName;
		}

		private string assemblyName;

		private Assembly assembly;
	}
}
