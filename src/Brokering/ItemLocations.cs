using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using StringComparer = System.StringComparer;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering
{
	///<summary>
	/// Abstract representation of the mapping between items (classesand resources) and
	/// location (assemblies) of items.
	///</summary>
    sealed internal class ItemLocations
    {
		/// <summary>
		/// XPath to Assembly element in index file.
		/// </summary>
		private const string assembliesElement  = "assemblies";

		/// <summary>
		/// Name of the element describing the assembly.
		/// </summary>
		private const string assemblyElement    = "assembly";

		/// <summary>
		/// Name of element describing a namespace in an assembly.
		/// </summary>
		private const string namespaceElement   = "namespace";

		/// <summary>
		/// Name of attribute describing the name.
		/// </summary>
		private const string nameAttribute      = "name";

		/// <summary>
		/// Name of attribute describing the number of namespaces in an assembly.
		/// </summary>
		private const string numberOfNamespacesAttribute       = "noOfNamespaces";

		/// <summary>
		/// Name of attribute describing the number of assemblies.
		/// </summary>
		private const string numberOfAssembliesAttribute       = "noOfAssemblies";

		/// <summary>
		/// Mapping between class name and its location (type + assembly)
		/// </summary>
		Dictionary<string, TypeLocation> typeNameToLocation;

		/// <summary>
		/// Mapping between namespace and assemblies exposing that namespace.
		/// 1-to-N relationship.
		/// </summary>
		Dictionary<string, List<string>> nameSpacesToAssemblies;

		/// <summary>
		/// Mapping between resource name and its location (type + assembly)
		/// </summary>
		Dictionary<string, ResourceLocation> resourceNameToLocation;

		/// <summary>
		/// Creates a new instance of the locations of items.
		/// The locations are initialized to the empty set of locations.
		/// </summary>
		public ItemLocations()
		{
			// The sizes are initial capacities only. Ordinal comparers make every lookup
			// case-sensitive and culture-independent.
			typeNameToLocation = new Dictionary<string, TypeLocation>(2001, StringComparer.Ordinal);
			resourceNameToLocation = new Dictionary<string, ResourceLocation>(401, StringComparer.Ordinal);
			nameSpacesToAssemblies = new Dictionary<string, List<string>>(401, StringComparer.Ordinal);
		}

		/// <summary>
		/// Creates a new instance of the locations of items.
        /// The locations are read from the xml structured specified in codebase.xml in stable\components\utilities 
        /// and specified for the index.xml file in stable/components/utilities/index.xsl
		/// </summary>
		/// <param name="fileName">
		/// The file name (index file) from which the locations are to be read.
		/// </param>
		public ItemLocations(string fileName)
		{
			// The index file is read as a resource of this assembly. A missing resource is written
			// to the console and raised as a SystemException.
			using (System.IO.Stream stream = ResourceUtil.GetResourceAsStream(fileName, typeof(ItemLocations).Assembly))
			{
                if (stream == null)
                {
                    string message = "Could not open "+fileName+" with item locations.";
                    Console.Out.WriteLine(message);
                    throw new SystemException(message);
                }
			    using (XmlTextReader xmlReader = new XmlTextReader(stream))
			    {
			        // Every element seen at this level is taken as the root "assemblies" element.
			        // Its noOfNamespaces attribute must be present and numeric, or int.Parse
			        // throws. ParseAssemblies then consumes everything up to the root's closing
			        // tag.
			        while (xmlReader.Read())
			        {
			            XmlNodeType nodeType = xmlReader.NodeType;
			            if (nodeType == XmlNodeType.Element)
			            {
			                string atts = xmlReader.GetAttribute(numberOfNamespacesAttribute);
			                int noOfNamespaces = int.Parse(atts, CultureInfo.InvariantCulture);
			                // Presizes for the namespace count with about half again as headroom,
			                // e.g. 400 gives 400 / 2 * 3 + 1 = 601. The file carries only
			                // namespaces, so the checks below create the type and resource tables.
			                nameSpacesToAssemblies = new Dictionary<string, List<string>>(noOfNamespaces / 2 * 3 + 1, StringComparer.Ordinal);
			                ParseAssemblies(xmlReader);
			            }
			        }
			    }

				// Ensure that all are initialized if is is not found to be part of the index file.
				if (typeNameToLocation == null)
					typeNameToLocation = new Dictionary<string, TypeLocation>(2001, StringComparer.Ordinal);

				if (resourceNameToLocation == null)
					resourceNameToLocation = new Dictionary<string, ResourceLocation>(401, StringComparer.Ordinal);

				if (nameSpacesToAssemblies == null)
					nameSpacesToAssemblies = nameSpacesToAssemblies = new Dictionary<string, List<string>>(401, StringComparer.Ordinal);
			}
		}

		/// <summary>
		/// Returns at the first end tag, which is the root's. Each assembly element is handed with
		/// its name to ParseNamespaces, which consumes it up to its own end tag.
		/// </summary>
		private void ParseAssemblies(XmlTextReader xmlReader)
		{
			while (xmlReader.Read())
			{
				XmlNodeType nodeType = xmlReader.NodeType;

				if(nodeType == XmlNodeType.EndElement)
					return;

				if(nodeType == XmlNodeType.Element)
					ParseNamespaces(xmlReader, xmlReader.GetAttribute(nameAttribute));
			}
		}

		/// <summary>
		/// Relies on namespace elements being empty (&lt;namespace name="..."/&gt;). An empty
		/// element yields no EndElement node, so only the assembly's closing tag ends the loop. An
		/// assembly listed twice for a namespace is added twice.
		/// </summary>
		private void ParseNamespaces(XmlTextReader xmlReader, string assemblyName)
		{
			while(xmlReader.Read())
			{
				XmlNodeType nodeType = xmlReader.NodeType;

				if (nodeType == XmlNodeType.Element)
				{
					string namespaceName = xmlReader.GetAttribute(nameAttribute);

					List<string> assemblyList = null ;
					if ( ! this.nameSpacesToAssemblies.TryGetValue(namespaceName, out assemblyList)
						 )
					{
						assemblyList = new List<string>();             
						nameSpacesToAssemblies[namespaceName] = assemblyList;
					}

					assemblyList.Add(assemblyName);
				}
				else if (nodeType == XmlNodeType.EndElement)
					return;
			}
		}
		
		///<summary>
		/// Gets the location of the type.
		///</summary>
		///<param name="typeName">
		/// The class name.
		///</param>
		///<returns>
		/// The location of the type.
		///</returns>
		public TypeLocation GetTypeLocation(string typeName)
		{
            // Only hits are cached, so a miss is searched again, loading assemblies, on each call.
            // The search starts with the full type name as the namespace prefix: "A.B.C" tries the
            // assemblies of "A.B.C", then "A.B", then "A".
            TypeLocation typeLocation;
            if (!typeNameToLocation.TryGetValue(typeName, out typeLocation))
            {
                typeLocation = SearchForType(typeName, typeName);
                if (typeLocation != null)
                {
                    typeNameToLocation[typeName] = typeLocation;
                }
            }

		    return typeLocation;
		}

		///<summary>
		/// Gets a list of assemblies for a given namespace.
		///</summary>
		///<param name="namespaceName">
		/// The name of the namespace of interest.
		///</param>
		///<returns>
		/// A list of assemblies for a given namespace.
		///</returns>
		/// <remarks>
		/// The returned list containes assemblies SIMPLE NAMES, not FULL NAMES.
		/// </remarks>
		public List<string> GetAssemblyListForNamespace(string namespaceName)
		{
			// Returns null for an unknown namespace. Otherwise it returns the list held in the
			// index itself, so changes made by the caller change the index.
			List<string> assemblyNames = null;
			this.nameSpacesToAssemblies.TryGetValue(namespaceName, out assemblyNames);
			return assemblyNames;
		}

		/// <summary>
		/// Loads the assemblies decCribed with the namespacePrefix.
		/// </summary>
		/// <param name="namespaceName">
		/// The namespace name describing the assembly that shall be loaded.
		/// </param>
		/// <returns>
		/// A list of assemblies matching the namespace prefix.
		/// </returns>
		private Assembly[] LoadAssembly(string namespaceName)
		{
			// Loads every assembly listed for exactly this namespace, in index order. An unknown
			// namespace gives an empty array.
			List<string> assemblyNameList;
			if ( this.nameSpacesToAssemblies.TryGetValue(namespaceName, out assemblyNameList) )
			{
				Assembly[] assemblyArray = new Assembly[ assemblyNameList.Count ];

				for (int i = 0; i < assemblyArray.Length; i++)
				{
					Assembly assembly = AssemblyUtil.Load( assemblyNameList[i] );
					assemblyArray[i] = assembly;
				}
				return assemblyArray;
			}
			return new Assembly[0];
		}

		/// <summary>
		/// Searches recursively for a type.
		/// </summary>
		/// <param name="namespacePrefix">
		/// The namespace describing the type.
		/// If a namespace cannot be resolved, then the longest match is loaded
		/// and tried.
		/// </param>
		/// <param name="typeName">
		/// The name of a type (class, struct, interface, enum, etc.).
		/// </param>
		/// <returns>
		/// The type location that was input.
		/// </returns>
		private TypeLocation SearchForType(string namespacePrefix, string typeName)
		{
			// Load assemblies given namespace prefix:
			Assembly[] assemblies = LoadAssembly(namespacePrefix);

			// For each assembly request the type.
			foreach (Assembly assembly in assemblies)
			{
                if (assembly != null)
                {
					// Is null if the type could not be found.
					Type type = assembly.GetType(typeName);
					if (type != null)
						return new TypeLocation(type);
				}
			}

			// If namespace did not have a match, test by searching with one less level of namespace hierarchy.
			int namespaceIndex = namespacePrefix.LastIndexOf('.');
			// Stops when no dot is left or the only dot is the first character.
			if (namespaceIndex > 0)
			{
				namespacePrefix = namespacePrefix.Substring(0, namespaceIndex);
				return SearchForType(namespacePrefix, typeName); // Iterate one recursion cycle less deep.
			}

			return null;
		}

		///<summary>
		/// Gets the location of the type.
		///</summary>
		///<param name="resourceName">
		/// The resource name (as in .resx or .properties.)
		///</param>
		///<returns>
		/// The location of the type.
		///</returns>
		public ResourceLocation GetResourceLocation(string resourceName)
		{
			// The search starts with the whole resource name as the namespace prefix and an empty
			// suffix.
			ResourceLocation resourceLocation;
			if (! resourceNameToLocation.TryGetValue(resourceName, out resourceLocation)  )
			{
				// ResourceName not found in the remoting index.
				resourceLocation = SearchForResource(resourceName, string.Empty);
				if (resourceLocation != null)
					resourceNameToLocation[resourceName] = resourceLocation;
			}

			return resourceLocation;
		}

		/// <summary>
		/// Gets a resource location (to file) of a resource after has searched the entire remoting index
		/// namespace for namespace.
		/// </summary>
		/// <param name="namespacePrefix">
		/// Start namespace where the assembly containing the resource is located.
		/// For handled namespace,
		/// </param>
		/// <param name="resourceName"></param>
		/// <returns>
		/// The resource location.
		/// </returns>
		private ResourceLocation SearchForResource(string namespacePrefix, string resourceName)
		{
			// Load assemblies given namespace prefix:
			Assembly[] assemblies = LoadAssembly(namespacePrefix);

			// For each assembly request the resource.
			foreach (Assembly assembly in assemblies)
			{
				// Is null if the resource could not be found.
				ManifestResourceInfo manifestResourceInfo = assembly.GetManifestResourceInfo(namespacePrefix+resourceName);
                if (manifestResourceInfo != null)
				{
                    // A resource linked from another assembly reports that assembly. Otherwise
                    // ReferencedAssembly is null and the probed assembly is named.
                    return new ResourceLocation( namespacePrefix+resourceName, (manifestResourceInfo.ReferencedAssembly ?? assembly).FullName );
				}
			}

			// If namespace did not have a match, test by searching with one less level of namespace hierarchy.
			int namespaceIndex = namespacePrefix.LastIndexOf('.');
			if (namespaceIndex > 0)
			{
				// Substring keeps the dot, so prefix + name always spells the full resource name.
				// "A.B.x.resx" is probed under that same name in the assemblies of "A.B.x.resx",
				// "A.B.x", "A.B" and "A".
				resourceName = namespacePrefix.Substring(namespaceIndex) + resourceName;
                namespacePrefix = namespacePrefix.Substring(0, namespaceIndex);
				return SearchForResource(namespacePrefix, resourceName); // Iterate one recursion cycle less deep.
			}

			return null;
		}

		///<summary>
		/// Adds a known type location.
		///</summary>
		///<param name="typeLocation">
		/// The type location of the type to add.
		///</param>
		public void Add(TypeLocation typeLocation)
		{
			// A later location for the same name replaces the earlier one.
			typeNameToLocation[typeLocation.TypeName] = typeLocation;
		}

		///<summary>
		/// Adds a known resource location.
		///</summary>
		///<param name="resourceLocation">
		/// The resource location of the resource to add.
		///</param>
		public void Add(ResourceLocation resourceLocation)
		{
			resourceNameToLocation[resourceLocation.ResourceName] = resourceLocation;
		}

		///<summary>
		/// Adds a known assembly
		///</summary>
		///<param name="assembly">
		/// The assembly to add.
		///</param>
		public void Add(Assembly assembly)
		{
			// Registers every type and manifest resource. Their namespaces reach the index file
			// only through WriteToFile.
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
				Add(new TypeLocation(type));
			}

			string[] resources = assembly.GetManifestResourceNames();
			foreach (String resourceName in resources)
			{
				Add(new ResourceLocation(resourceName, assembly.FullName));
			}
		}

		private static Hashtable GetNameSpacesInAssembly(Hashtable assemblyToNameSpaces, string assemblyName)
		{
			Hashtable nameSpaceHashtable = (Hashtable)assemblyToNameSpaces[assemblyName];
			if (nameSpaceHashtable == null)
			{
				nameSpaceHashtable = new Hashtable();
				assemblyToNameSpaces[assemblyName] = nameSpaceHashtable;
			}

			return nameSpaceHashtable;
		}

		///<summary>
		/// Writes all collected locations to a file.
		///</summary>
		///<param name="fileName">
		/// The file to write to. The file is overwritten if existing.
		///</param>
		///<exception cref="IOException">
		/// A classic IOException.
		///</exception>
		public void WriteToFile(string fileName)
		{
			// Both tables are used as sets: assembly name to itself, and assembly name to a table
			// of its namespaces with null values. Types, resources and the namespace index read
			// from file all feed them.
			Hashtable assemblyHashtable = new Hashtable(51);
			Hashtable assemblyToNameSpaces = new Hashtable(17);

			// Collect all assembly names.
			foreach (TypeLocation typeLocation in typeNameToLocation.Values)
			{
				string assemblyName = typeLocation.AssemblyName;

				Hashtable nameSpaceHashtable = GetNameSpacesInAssembly(assemblyToNameSpaces, assemblyName);

				// Types in the global namespace are listed under the empty namespace name.
				if (typeLocation.Type.Namespace != null )
					nameSpaceHashtable[typeLocation.Type.Namespace] = null;
				else
					nameSpaceHashtable[string.Empty] = null;

				assemblyHashtable[assemblyName] = assemblyName;
			}

			// For namespaces only used by resources.
			foreach (ResourceLocation resourceLocation in resourceNameToLocation.Values)
			{
				string assemblyName = resourceLocation.AssemblyName;
				Hashtable nameSpaceHashtable = GetNameSpacesInAssembly(assemblyToNameSpaces, assemblyName);

				nameSpaceHashtable[resourceLocation.NameSpace] = null;

				assemblyHashtable[assemblyName] = assemblyName;
			}

			// Namespaces
			foreach (string namespaceName in this.nameSpacesToAssemblies.Keys)
			{
				List<string> assemblyNameList = this.nameSpacesToAssemblies[namespaceName];
				foreach (string assemblyName in assemblyNameList)
				{
					Hashtable nameSpaceHashtable = GetNameSpacesInAssembly(assemblyToNameSpaces, assemblyName);
					nameSpaceHashtable[namespaceName] = null;
					assemblyHashtable[assemblyName] = assemblyName;
				}
			}

			// Need to store number of elements but do not know yet, so collect all elements from hashtable,
			// instead of using enumerator.
			Hashtable namespaceNameArray = new Hashtable(17);
			// A namespace found in two assemblies counts twice here. The reading constructor
			// presizes its dictionary from this total.
			int noOfNameSpaces = 0;
			foreach (string assemblyName in assemblyToNameSpaces.Keys)
			{
				ArrayList listForAssemlyName =  new ArrayList( ((Hashtable)assemblyToNameSpaces[assemblyName]).Keys );
				// Sorting keeps the output order the same between runs for the same content.
				listForAssemlyName.Sort();
				namespaceNameArray[assemblyName] = listForAssemlyName;
				noOfNameSpaces += listForAssemlyName.Count;
			}

			ArrayList assemblyNameArray = new ArrayList( assemblyHashtable.Values );
			assemblyNameArray.Sort();
			// With a null encoding the writer produces UTF-8. An existing file is overwritten.
			using (XmlTextWriter xmlTextWriter = new XmlTextWriter(fileName, null))
			{
				xmlTextWriter.Formatting = Formatting.Indented;
				xmlTextWriter.WriteStartDocument();
				xmlTextWriter.WriteStartElement(assembliesElement);
				int noOfAssemblies = assemblyNameArray.Count;
				xmlTextWriter.WriteAttributeString(numberOfAssembliesAttribute, System.Convert.ToString(noOfAssemblies));
				// The reading constructor uses only this root count. The per-assembly counts and
				// noOfAssemblies are not read back.
				xmlTextWriter.WriteAttributeString(numberOfNamespacesAttribute, System.Convert.ToString(noOfNameSpaces));

				foreach (string assemblyName in assemblyNameArray)
				{
					xmlTextWriter.WriteStartElement(assemblyElement);
					xmlTextWriter.WriteAttributeString(nameAttribute, assemblyName);
					ArrayList arrayList = (ArrayList)namespaceNameArray[assemblyName];
					if (arrayList == null)
						arrayList = new ArrayList();
					int nameSpaces = arrayList.Count;
					xmlTextWriter.WriteAttributeString(numberOfNamespacesAttribute, System.Convert.ToString(nameSpaces));
					foreach (string namespaceName in arrayList)
					{
						// Written with no content, so the writer closes it as an empty element,
						// the form ParseNamespaces expects.
						xmlTextWriter.WriteStartElement(namespaceElement);
						xmlTextWriter.WriteAttributeString(nameAttribute, namespaceName);
						xmlTextWriter.WriteEndElement();
					}
					xmlTextWriter.WriteEndElement();
				}
				xmlTextWriter.WriteEndElement();
			}
		}
    }
}
