// Stand-in for the platform's dictionary toolkit (namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary):
// only the members this library calls. Lookups in a given dictionary are done for real on the dictionary
// interfaces; the platform's own dictionaries are read once from their definition data, the resource
// DataDictionaries.xml (see Zentevik.EvvaVex.Private.InformationModels.DataDictionaryReader).
using System;
using System.Collections;
using System.Globalization;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary
{
    /// <summary>The platform's data dictionaries and lookups in them.</summary>
    public static partial class Dictionary
    {
        #region The platform's dictionaries

        /// <summary>The PIIM (patient information) dictionary.</summary>
        public static IDataDictionary PIIMDictionary { get { return Read("PIIM"); } }

        /// <summary>The DICOM dictionary.</summary>
        public static IDataDictionary DICOMDictionary { get { return Read("DICOM"); } }

        /// <summary>The configuration dictionary.</summary>
        public static IDataDictionary ConfigDictionary { get { return Read("Config"); } }

        /// <summary>The audit dictionary.</summary>
        public static IDataDictionary AuditDictionary { get { return Read("Audit"); } }

        /// <summary>The user information dictionary.</summary>
        public static IDataDictionary UserInformationDictionary { get { return Read("UserInformation"); } }

        /// <summary>The PIM dictionary.</summary>
        public static IDataDictionary PIMDictionary { get { return Read("PIM"); } }

        /// <summary>The FSIM dictionary.</summary>
        public static IDataDictionary FSIMDictionary { get { return Read("FSIM"); } }

        /// <summary>The APIM dictionary.</summary>
        public static IDataDictionary ApimDictionary { get { return Read("APIM"); } }

        /// <summary>The AFIM dictionary.</summary>
        public static IDataDictionary AfimDictionary { get { return Read("AFIM"); } }

        /// <summary>The data handling dictionary.</summary>
        public static IDataDictionary DataHandlingDictionary { get { return Read("DataHandling"); } }

        /// <summary>The export dictionary.</summary>
        public static IDataDictionary ExportDictionary { get { return Read("Export"); } }

        /// <summary>The PIIM DICOM dictionary.</summary>
        public static IDataDictionary PIIMDICOMDictionary { get { return Read("PIIMDICOM"); } }

        /// <summary>The PIM multi dictionary.</summary>
        public static IDataDictionary PIMMultiDictionary { get { return Read("PIMMulti"); } }

        /// <summary>The complete multi dictionary (all information models).</summary>
        public static IDataDictionary CompleteMultiDictionary { get { return Read("CompleteMulti"); } }

        private static IDataDictionary Read(string name)
        {
            return Zentevik.EvvaVex.Private.InformationModels.DataDictionaryReader.GetPlatformDictionary(name);
        }

        #endregion

        #region Lookups

        /// <summary>The name of the topmost super type of the object type, or null if unknown.</summary>
        public static string GetTopSuperObjectType(string objectType, IDataDictionary dictionary)
        {
            if (objectType == null || dictionary == null)
            {
                return null;
            }
            IDataObjectTypeDefinition top = GetTopSuperObjectTypeDef(dictionary.GetObjectTypeDefinition(objectType));
            return top != null ? top.Name : null;
        }

        /// <summary>The topmost super type definition (the definition itself if it has no super type).</summary>
        public static IDataObjectTypeDefinition GetTopSuperObjectTypeDef(IDataObjectTypeDefinition definition)
        {
            while (definition != null && definition.Super != null)
            {
                definition = definition.Super;
            }
            return definition;
        }

        /// <summary>The attribute definition of the tag, or null.</summary>
        public static IDataAttributeDefinition GetAttributeDefinition(uint tag, IDataDictionary dictionary)
        {
            return dictionary != null ? dictionary.GetAttributeDefinition(tag) : null;
        }

        /// <summary>
        /// The attribute definition with that name (ignoring case), or null. With expensiveFallback,
        /// a name of the form "gggg,eeee" (hexadecimal) is also looked up as a tag.
        /// </summary>
        public static IDataAttributeDefinition GetAttributeDefinition(string name, IDataDictionary dictionary, bool expensiveFallback)
        {
            if (name == null || dictionary == null)
            {
                return null;
            }
            IList all = dictionary.AllAttributeDefinitions;
            if (all != null)
            {
                foreach (IDataAttributeDefinition definition in all)
                {
                    if (definition != null && string.Compare(definition.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return definition;
                    }
                }
            }
            if (expensiveFallback)
            {
                string[] parts = name.Trim('(', ')', ' ').Split(',');
                uint group, element;
                if (parts.Length == 2
                    && uint.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out group)
                    && uint.TryParse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out element)
                    && group <= 0xFFFFu && element <= 0xFFFFu)
                {
                    return dictionary.GetAttributeDefinition(Tag.GetTag(group, element));
                }
            }
            return null;
        }

        /// <summary>The attribute definition of the tag in the dictionary, or null.</summary>
        public static IDataAttributeDefinition SearchAttributeDefinition(uint tag, IDataDictionary dictionary)
        {
            return GetAttributeDefinition(tag, dictionary);
        }

        /// <summary>The name of the tag in the complete multi dictionary; the tag as text if unknown.</summary>
        public static string GetTagName(uint tag)
        {
            return GetTagName(tag, CompleteMultiDictionary);
        }

        /// <summary>The name of the tag in the dictionary; the tag as text if unknown.</summary>
        public static string GetTagName(uint tag, IDataDictionary dictionary)
        {
            string name = GetTagName(tag, dictionary, false);
            return name ?? Tag.ToString(tag);
        }

        /// <summary>
        /// The name of the tag in the dictionary, or null if unknown. With expensiveSearch, an
        /// unknown tag gets a name made from its group and element.
        /// </summary>
        public static string GetTagName(uint tag, IDataDictionary dictionary, bool expensiveSearch)
        {
            IDataAttributeDefinition definition = GetAttributeDefinition(tag, dictionary);
            if (definition != null)
            {
                return definition.Name;
            }
            return expensiveSearch ? Tag.ToString(tag) : null;
        }

        #endregion
    }
}
