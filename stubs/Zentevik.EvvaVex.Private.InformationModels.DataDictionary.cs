// Stand-in for the platform's data dictionaries (object type and attribute definitions, multi
// dictionaries and the dictionary factory): a small working replacement that reads dictionary
// definition data in a plain XML form (see EmbeddedResources/DataDictionaries.xml).
//
// The definition data: <Model> elements hold <Attribute Tag="ggggeeee" Name=".." PmsVR="STRING"
// DicomVR="PN" [NestedTypes="T1 T2"]/> and <ObjectType Name=".." [Parent=".."] [Super=".."]
// [Nested="true"] Attributes="ggggeeee[:mandatoriness] ..."/>, mandatoriness being 1, 1C, 2 or 3
// (default 3). A type inherits the attributes, mandatoriness and parent of its super type.
// <Dictionary Name=".." Models="M1 M2"/> elements name the dictionaries made of models; a file
// without them is one dictionary of all its models.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Types;

namespace Zentevik.EvvaVex.Private.InformationModels
{
    #region Attribute definition

    /// <summary>The definition of an attribute: tag, name and value representations.</summary>
    public class DataAttributeDefinition : IDataAttributeDefinition
    {
        private readonly uint tag;
        private readonly string name;
        private readonly int representation;
        private readonly int dicomRepresentation;
        private readonly string[] nestedTypeNames;
        private IList nestedTypes;

        /// <summary>Creates a definition; nested type names are resolved in the owning dictionary.</summary>
        public DataAttributeDefinition(uint tag, string name, int representation, int dicomRepresentation, string[] nestedTypeNames)
        {
            this.tag = tag;
            this.name = name;
            this.representation = representation;
            this.dicomRepresentation = dicomRepresentation;
            this.nestedTypeNames = nestedTypeNames;
        }

        /// <summary>The tag.</summary>
        public uint Tag { get { return tag; } }

        /// <summary>The attribute name.</summary>
        public string Name { get { return name; } }

        /// <summary>The PMS value representation.</summary>
        public int Representation { get { return representation; } }

        /// <summary>The DICOM value representation.</summary>
        public int DICOMRepresentation { get { return dicomRepresentation; } }

        /// <summary>The object types allowed as nested value, or null if none are declared.</summary>
        public IList NestedObjectTypeDefinitions { get { return nestedTypes; } }

        internal void Resolve(DataDictionary dictionary)
        {
            if (nestedTypeNames == null || nestedTypeNames.Length == 0)
            {
                return;
            }
            ArrayList types = new ArrayList();
            foreach (string typeName in nestedTypeNames)
            {
                IDataObjectTypeDefinition type = dictionary.FindType(typeName);
                if (type == null)
                {
                    throw new InvalidDataException("Nested type " + typeName + " of attribute " + name + " is not defined.");
                }
                types.Add(type);
            }
            nestedTypes = ArrayList.ReadOnly(types);
        }

        /// <summary>The name and tag.</summary>
        public override string ToString()
        {
            return name + " (" + tag.ToString("X8", CultureInfo.InvariantCulture) + ")";
        }
    }

    #endregion

    #region Object type definition

    /// <summary>The definition of an object type: its attributes, super type and place in the hierarchy.</summary>
    public class DataObjectTypeDefinition : IDataObjectTypeDefinition
    {
        /// <summary>Mandatoriness of an attribute the type does not define.</summary>
        public const int NotAllowed = 4;

        private readonly string name;
        private readonly string parentName;
        private readonly string superName;
        private readonly bool nested;
        private readonly List<KeyValuePair<uint, int>> ownAttributes;
        private DataObjectTypeDefinition parent;
        private DataObjectTypeDefinition super;
        private readonly ArrayList children = new ArrayList();
        private ArrayList attributeDefinitions;
        private Dictionary<uint, int> mandatoriness;

        /// <summary>Creates a definition; the names of parent and super type are resolved in the owning dictionary.</summary>
        public DataObjectTypeDefinition(string name, string parentName, string superName, bool nested, List<KeyValuePair<uint, int>> ownAttributes)
        {
            this.name = name;
            this.parentName = parentName;
            this.superName = superName;
            this.nested = nested;
            this.ownAttributes = ownAttributes;
        }

        /// <summary>The type name.</summary>
        public string Name { get { return name; } }

        /// <summary>Whether this type only occurs nested in attributes (not a top level type).</summary>
        public bool IsNested { get { return nested; } }

        /// <summary>The parent type in the object hierarchy, or null.</summary>
        public IDataObjectTypeDefinition Parent { get { return parent; } }

        /// <summary>The super type, or null.</summary>
        public IDataObjectTypeDefinition Super { get { return super; } }

        /// <summary>The types whose parent this type is declared to be.</summary>
        public IList Children { get { return ArrayList.ReadOnly(children); } }

        /// <summary>The attribute definitions of this type, those of the super types first.</summary>
        public IList AttributeDefinitions { get { return ArrayList.ReadOnly(attributeDefinitions); } }

        /// <summary>Whether the type (or a super type) defines the attribute.</summary>
        public bool HasAttributeDefinition(uint tag)
        {
            return mandatoriness.ContainsKey(tag);
        }

        /// <summary>0 (1), 1 (1C), 2 (2), 3 (3), or 4 if the attribute is not defined for the type.</summary>
        public int GetMandatoriness(uint tag)
        {
            int value;
            return mandatoriness.TryGetValue(tag, out value) ? value : NotAllowed;
        }

        internal void ResolveLinks(DataDictionary dictionary)
        {
            if (superName != null)
            {
                super = dictionary.FindType(superName);
                if (super == null)
                {
                    throw new InvalidDataException("Super type " + superName + " of " + name + " is not defined.");
                }
            }
            if (parentName != null)
            {
                parent = dictionary.FindType(parentName);
                if (parent == null)
                {
                    throw new InvalidDataException("Parent type " + parentName + " of " + name + " is not defined.");
                }
                parent.children.Add(this);
            }
        }

        internal void ResolveAttributes(DataDictionary dictionary, int depth)
        {
            if (attributeDefinitions != null)
            {
                return;
            }
            if (depth > 100)
            {
                throw new InvalidDataException("The super types of " + name + " form a cycle.");
            }
            attributeDefinitions = new ArrayList();
            mandatoriness = new Dictionary<uint, int>();
            if (super != null)
            {
                super.ResolveAttributes(dictionary, depth + 1);
                attributeDefinitions.AddRange(super.attributeDefinitions);
                foreach (KeyValuePair<uint, int> pair in super.mandatoriness)
                {
                    mandatoriness[pair.Key] = pair.Value;
                }
                if (parent == null && super.parent != null)
                {
                    parent = super.parent;
                }
            }
            foreach (KeyValuePair<uint, int> pair in ownAttributes)
            {
                IDataAttributeDefinition definition = dictionary.GetAttributeDefinition(pair.Key);
                if (definition == null)
                {
                    throw new InvalidDataException("Attribute " + pair.Key.ToString("X8", CultureInfo.InvariantCulture) + " of " + name + " is not defined.");
                }
                if (!mandatoriness.ContainsKey(pair.Key))
                {
                    attributeDefinitions.Add(definition);
                }
                mandatoriness[pair.Key] = pair.Value;
            }
        }

        /// <summary>The type name.</summary>
        public override string ToString()
        {
            return name;
        }
    }

    #endregion

    #region Dictionary

    /// <summary>A data dictionary: object type definitions (top level and nested) and attribute definitions.</summary>
    public class DataDictionary : IDataDictionary, IGetNestedObjectTypeDefinition, IAttributeDefinitionIndexer
    {
        private readonly string name;
        private readonly Dictionary<string, DataObjectTypeDefinition> types = new Dictionary<string, DataObjectTypeDefinition>(StringComparer.Ordinal);
        private readonly ArrayList topLevelTypes = new ArrayList();
        private readonly Dictionary<uint, DataAttributeDefinition> attributes = new Dictionary<uint, DataAttributeDefinition>();
        private readonly ArrayList allAttributes = new ArrayList();

        /// <summary>Creates a dictionary of the given models of the definition document.</summary>
        /// <param name="name">The dictionary name.</param>
        /// <param name="document">The definition data.</param>
        /// <param name="models">The names of the models to take; null for all.</param>
        public DataDictionary(string name, XmlDocument document, ICollection<string> models)
        {
            this.name = name;
            List<DataObjectTypeDefinition> read = new List<DataObjectTypeDefinition>();
            List<DataAttributeDefinition> readAttributes = new List<DataAttributeDefinition>();
            foreach (XmlElement model in document.DocumentElement.SelectNodes("Model"))
            {
                if (models != null && !models.Contains(model.GetAttribute("Name")))
                {
                    continue;
                }
                foreach (XmlElement element in model.SelectNodes("Attribute"))
                {
                    DataAttributeDefinition attribute = ReadAttribute(element);
                    if (attributes.ContainsKey(attribute.Tag))
                    {
                        throw new InvalidDataException("Attribute " + attribute + " is defined twice.");
                    }
                    attributes.Add(attribute.Tag, attribute);
                    allAttributes.Add(attribute);
                    readAttributes.Add(attribute);
                }
                foreach (XmlElement element in model.SelectNodes("ObjectType"))
                {
                    DataObjectTypeDefinition type = ReadType(element);
                    if (types.ContainsKey(type.Name))
                    {
                        throw new InvalidDataException("Object type " + type.Name + " is defined twice.");
                    }
                    types.Add(type.Name, type);
                    read.Add(type);
                    if (!type.IsNested)
                    {
                        topLevelTypes.Add(type);
                    }
                }
            }
            if (models != null)
            {
                foreach (string model in models)
                {
                    if (document.DocumentElement.SelectSingleNode("Model[@Name='" + model + "']") == null)
                    {
                        throw new InvalidDataException("Model " + model + " of dictionary " + name + " is not defined.");
                    }
                }
            }
            foreach (DataObjectTypeDefinition type in read)
            {
                type.ResolveLinks(this);
            }
            foreach (DataObjectTypeDefinition type in read)
            {
                type.ResolveAttributes(this, 0);
            }
            foreach (DataAttributeDefinition attribute in readAttributes)
            {
                attribute.Resolve(this);
            }
        }

        #region IDataDictionary

        /// <summary>The top level object type definition of that name, or null.</summary>
        public IDataObjectTypeDefinition GetObjectTypeDefinition(string objectType)
        {
            DataObjectTypeDefinition type = FindType(objectType);
            return type != null && !type.IsNested ? type : null;
        }

        /// <summary>Whether a top level object type of that name is defined.</summary>
        public bool HasObjectTypeDefinition(string objectType)
        {
            return GetObjectTypeDefinition(objectType) != null;
        }

        /// <summary>All top level object type definitions.</summary>
        public IList AllObjectTypeDefinitions { get { return ArrayList.ReadOnly(topLevelTypes); } }

        /// <summary>All attribute definitions.</summary>
        public IList AllAttributeDefinitions { get { return ArrayList.ReadOnly(allAttributes); } }

        /// <summary>Whether the tag is defined.</summary>
        public bool HasAttributeDefinition(uint tag)
        {
            return attributes.ContainsKey(tag);
        }

        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        public IDataAttributeDefinition GetAttributeDefinition(uint tag)
        {
            DataAttributeDefinition definition;
            return attributes.TryGetValue(tag, out definition) ? definition : null;
        }

        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        public IDataAttributeDefinition get_AttributeDefinition(uint tag)
        {
            return GetAttributeDefinition(tag);
        }

        /// <summary>AttributeDefinition[tag]: the attribute definition of the tag, or null.</summary>
        public IAttributeDefinitionIndexer AttributeDefinition { get { return this; } }

        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        public IDataAttributeDefinition this[uint tag] { get { return GetAttributeDefinition(tag); } }

        #endregion

        #region IGetNestedObjectTypeDefinition

        /// <summary>Whether a nested object type of that name is defined.</summary>
        public bool HasNestedObjectTypeDefinition(string objectType)
        {
            return GetNestedObjectTypeDefinition(objectType) != null;
        }

        /// <summary>The nested object type definition of that name, or null.</summary>
        public IDataObjectTypeDefinition GetNestedObjectTypeDefinition(string objectType)
        {
            DataObjectTypeDefinition type = FindType(objectType);
            return type != null && type.IsNested ? type : null;
        }

        #endregion

        internal DataObjectTypeDefinition FindType(string objectType)
        {
            DataObjectTypeDefinition type;
            return objectType != null && types.TryGetValue(objectType, out type) ? type : null;
        }

        /// <summary>The dictionary name.</summary>
        public override string ToString()
        {
            return name;
        }

        #region Reading

        private static DataAttributeDefinition ReadAttribute(XmlElement element)
        {
            uint tag = ParseTag(element.GetAttribute("Tag"));
            string attributeName = element.GetAttribute("Name");
            int pms = (int)(PmsRepresentation)Enum.Parse(typeof(PmsRepresentation), element.GetAttribute("PmsVR"), false);
            string dicomText = element.GetAttribute("DicomVR");
            int dicom = dicomText.Length == 0 ? -1 : (int)(ValueRepresentation)Enum.Parse(typeof(ValueRepresentation), dicomText, false);
            string nested = element.GetAttribute("NestedTypes");
            string[] nestedNames = nested.Length == 0 ? null : nested.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new DataAttributeDefinition(tag, attributeName, pms, dicom, nestedNames);
        }

        private static DataObjectTypeDefinition ReadType(XmlElement element)
        {
            List<KeyValuePair<uint, int>> own = new List<KeyValuePair<uint, int>>();
            foreach (string item in element.GetAttribute("Attributes").Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(':');
                int mandatoriness = 3;
                if (parts.Length > 1)
                {
                    switch (parts[1])
                    {
                        case "1": mandatoriness = 0; break;
                        case "1C": mandatoriness = 1; break;
                        case "2": mandatoriness = 2; break;
                        case "3": mandatoriness = 3; break;
                        default: throw new InvalidDataException("Unknown mandatoriness " + item);
                    }
                }
                own.Add(new KeyValuePair<uint, int>(ParseTag(parts[0]), mandatoriness));
            }
            string parent = element.GetAttribute("Parent");
            string super = element.GetAttribute("Super");
            return new DataObjectTypeDefinition(element.GetAttribute("Name"),
                                                parent.Length == 0 ? null : parent,
                                                super.Length == 0 ? null : super,
                                                element.GetAttribute("Nested") == "true",
                                                own);
        }

        private static uint ParseTag(string text)
        {
            return uint.Parse(text.Replace(",", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        #endregion
    }

    #endregion

    #region Multi dictionary

    /// <summary>A dictionary made of a primary and secondary dictionaries, searched in that order.</summary>
    public class MultiDataDictionary : IMultiDataDictionary, IGetNestedObjectTypeDefinition, IAttributeDefinitionIndexer
    {
        private readonly List<IDataDictionary> dictionaries = new List<IDataDictionary>();

        /// <summary>Sets the primary dictionary (the one searched first); earlier dictionaries are dropped.</summary>
        public void Init(IDataDictionary primaryDictionary)
        {
            if (primaryDictionary == null)
            {
                throw new ArgumentNullException("primaryDictionary");
            }
            dictionaries.Clear();
            dictionaries.Add(primaryDictionary);
        }

        /// <summary>Adds a dictionary searched after those added before.</summary>
        public void AddSecondaryDataDictionary(IDataDictionary secondaryDictionary)
        {
            if (dictionaries.Count == 0)
            {
                throw new InvalidOperationException("The multi dictionary has no primary dictionary (Init first).");
            }
            if (secondaryDictionary == null)
            {
                throw new ArgumentNullException("secondaryDictionary");
            }
            dictionaries.Add(secondaryDictionary);
        }

        /// <summary>The first definition of that object type, or null.</summary>
        public IDataObjectTypeDefinition GetObjectTypeDefinition(string objectType)
        {
            return First(dictionary => dictionary.GetObjectTypeDefinition(objectType));
        }

        /// <summary>Whether any dictionary defines the object type.</summary>
        public bool HasObjectTypeDefinition(string objectType)
        {
            return GetObjectTypeDefinition(objectType) != null;
        }

        /// <summary>The object type definitions of all dictionaries, a name defined earlier hiding later ones.</summary>
        public IList AllObjectTypeDefinitions
        {
            get { return FirstOfEach<IDataObjectTypeDefinition, string>(dictionary => dictionary.AllObjectTypeDefinitions, definition => definition.Name); }
        }

        /// <summary>The attribute definitions of all dictionaries, a tag defined earlier hiding later ones.</summary>
        public IList AllAttributeDefinitions
        {
            get { return FirstOfEach<IDataAttributeDefinition, uint>(dictionary => dictionary.AllAttributeDefinitions, definition => definition.Tag); }
        }

        /// <summary>Whether any dictionary defines the tag.</summary>
        public bool HasAttributeDefinition(uint tag)
        {
            return GetAttributeDefinition(tag) != null;
        }

        /// <summary>The first definition of the tag, or null.</summary>
        public IDataAttributeDefinition GetAttributeDefinition(uint tag)
        {
            return First(dictionary => dictionary.GetAttributeDefinition(tag));
        }

        /// <summary>The first definition of the tag, or null.</summary>
        public IDataAttributeDefinition get_AttributeDefinition(uint tag)
        {
            return GetAttributeDefinition(tag);
        }

        /// <summary>AttributeDefinition[tag]: the first definition of the tag, or null.</summary>
        public IAttributeDefinitionIndexer AttributeDefinition { get { return this; } }

        /// <summary>The first definition of the tag, or null.</summary>
        public IDataAttributeDefinition this[uint tag] { get { return GetAttributeDefinition(tag); } }

        /// <summary>Whether any dictionary defines the nested object type.</summary>
        public bool HasNestedObjectTypeDefinition(string objectType)
        {
            return GetNestedObjectTypeDefinition(objectType) != null;
        }

        /// <summary>The first definition of the nested object type, or null.</summary>
        public IDataObjectTypeDefinition GetNestedObjectTypeDefinition(string objectType)
        {
            return First(dictionary =>
            {
                IGetNestedObjectTypeDefinition nested = dictionary as IGetNestedObjectTypeDefinition;
                return nested != null ? nested.GetNestedObjectTypeDefinition(objectType) : null;
            });
        }

        /// <summary>The first result of the lookup that is not null, in search order; null if there is none.</summary>
        private T First<T>(Func<IDataDictionary, T> lookup) where T : class
        {
            foreach (IDataDictionary dictionary in dictionaries)
            {
                T found = lookup(dictionary);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The definitions of all dictionaries, one of each key: the first in search order hides later ones.</summary>
        private IList FirstOfEach<TDefinition, TKey>(Func<IDataDictionary, IList> definitions, Func<TDefinition, TKey> keyOf)
        {
            ArrayList all = new ArrayList();
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (IDataDictionary dictionary in dictionaries)
            {
                foreach (TDefinition definition in definitions(dictionary))
                {
                    if (seen.Add(keyOf(definition)))
                    {
                        all.Add(definition);
                    }
                }
            }
            return all;
        }

        /// <summary>The names of the dictionaries, in search order.</summary>
        public override string ToString()
        {
            return "Multi(" + string.Join(", ", dictionaries.ConvertAll(d => d.ToString()).ToArray()) + ")";
        }
    }

    #endregion

    #region Factory

    /// <summary>
    /// Reads data dictionaries from definition files: the index file is looked for in the search
    /// directory, else among the fallback assembly's manifest resources (by its file name).
    /// Backslashes in the file name are path separators.
    /// </summary>
    public class DataDictionaryFactory : IPkgDataDictionaryFactory
    {
        /// <summary>Reads the dictionary of all models in the index file.</summary>
        public IDataDictionary CreateDataDictionary(string searchDir, string indexFileName, Assembly fallback)
        {
            if (indexFileName == null)
            {
                throw new ArgumentNullException("indexFileName");
            }
            string relative = indexFileName.Replace('\\', '/');
            XmlDocument document = null;
            if (searchDir != null)
            {
                string path = Path.Combine(searchDir, relative);
                if (!File.Exists(path))
                {
                    path = Path.Combine(searchDir, Path.GetFileName(relative));
                }
                if (File.Exists(path))
                {
                    document = new XmlDocument();
                    document.Load(path);
                }
            }
            if (document == null && fallback != null)
            {
                document = DataDictionaryReader.LoadResource(fallback, Path.GetFileName(relative));
            }
            if (document == null)
            {
                throw new FileNotFoundException("Data dictionary index file not found: " + indexFileName
                                                + " (search directory: " + (searchDir ?? "none") + ", fallback assembly: "
                                                + (fallback != null ? fallback.GetName().Name : "none") + ").");
            }
            return new DataDictionary(Path.GetFileNameWithoutExtension(relative), document, null);
        }
    }

    /// <summary>Reads the platform's dictionaries from the definition data resource.</summary>
    public static class DataDictionaryReader
    {
        /// <summary>The manifest resource holding the platform's dictionary definitions.</summary>
        public const string ResourceName = "DataDictionaries.xml";

        private static readonly object sync = new object();
        private static XmlDocument platformDocument;
        private static readonly Dictionary<string, IDataDictionary> platformDictionaries = new Dictionary<string, IDataDictionary>(StringComparer.Ordinal);

        /// <summary>The XML document of a manifest resource of the assembly, or null if it has none of that name.</summary>
        public static XmlDocument LoadResource(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return null;
                }
                XmlDocument document = new XmlDocument();
                document.Load(stream);
                return document;
            }
        }

        /// <summary>The platform dictionary of that name (a Dictionary element of the definition data), read once.</summary>
        public static IDataDictionary GetPlatformDictionary(string name)
        {
            lock (sync)
            {
                IDataDictionary dictionary;
                if (platformDictionaries.TryGetValue(name, out dictionary))
                {
                    return dictionary;
                }
                if (platformDocument == null)
                {
                    platformDocument = LoadResource(typeof(DataDictionaryReader).Assembly, ResourceName);
                    if (platformDocument == null)
                    {
                        throw new FileNotFoundException("Resource " + ResourceName + " not found in " + typeof(DataDictionaryReader).Assembly.GetName().Name);
                    }
                }
                XmlElement element = (XmlElement)platformDocument.DocumentElement.SelectSingleNode("Dictionary[@Name='" + name + "']");
                if (element == null)
                {
                    throw new InvalidDataException("Dictionary " + name + " is not defined in " + ResourceName);
                }
                string[] models = element.GetAttribute("Models").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                dictionary = new DataDictionary(name, platformDocument, new HashSet<string>(models, StringComparer.Ordinal));
                platformDictionaries.Add(name, dictionary);
                return dictionary;
            }
        }
    }

    #endregion
}
