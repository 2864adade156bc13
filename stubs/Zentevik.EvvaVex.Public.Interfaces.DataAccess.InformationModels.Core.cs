// Stand-in for the platform's data dictionary interfaces (object type and attribute
// definitions): only the members this library calls.
using System.Collections;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels
{
    /// <summary>A data dictionary: the object types and attributes of an information model.</summary>
    public partial interface IDataDictionary
    {
        /// <summary>The object type definition of that name, or null if unknown.</summary>
        IDataObjectTypeDefinition GetObjectTypeDefinition(string objectType);

        bool HasObjectTypeDefinition(string objectType);

        /// <summary>All object type definitions (<see cref="IDataObjectTypeDefinition"/>).</summary>
        IList AllObjectTypeDefinitions { get; }

        /// <summary>All attribute definitions (<see cref="IDataAttributeDefinition"/>).</summary>
        IList AllAttributeDefinitions { get; }

        bool HasAttributeDefinition(uint tag);

        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        IDataAttributeDefinition GetAttributeDefinition(uint tag);

        /// <summary>The indexed property AttributeDefinition[tag] as a method: the definition of the tag, or null.</summary>
        IDataAttributeDefinition get_AttributeDefinition(uint tag);

        /// <summary>The indexed property AttributeDefinition: <c>AttributeDefinition[tag]</c> is the definition of the tag, or null.</summary>
        IAttributeDefinitionIndexer AttributeDefinition { get; }

        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        IDataAttributeDefinition this[uint tag] { get; }
    }

    /// <summary>The indexed property <see cref="IDataDictionary.AttributeDefinition"/>.</summary>
    public interface IAttributeDefinitionIndexer
    {
        IDataAttributeDefinition this[uint tag] { get; }
    }

    /// <summary>The definition of an object type.</summary>
    public partial interface IDataObjectTypeDefinition
    {
        string Name { get; }

        /// <summary>The parent type in the object hierarchy (e.g. Study for Examination), or null.</summary>
        IDataObjectTypeDefinition Parent { get; }

        /// <summary>The super type (the type this one specialises), or null.</summary>
        IDataObjectTypeDefinition Super { get; }

        /// <summary>The child types in the object hierarchy (<see cref="IDataObjectTypeDefinition"/>).</summary>
        IList Children { get; }

        /// <summary>The attribute definitions of this type (<see cref="IDataAttributeDefinition"/>).</summary>
        IList AttributeDefinitions { get; }

        bool HasAttributeDefinition(uint tag);

        /// <summary>The mandatoriness code of the attribute in this type.</summary>
        int GetMandatoriness(uint tag);
    }

    /// <summary>The definition of an attribute.</summary>
    public partial interface IDataAttributeDefinition
    {
        uint Tag { get; }
        string Name { get; }

        /// <summary>The PMS value representation.</summary>
        int Representation { get; }

        /// <summary>The DICOM value representation.</summary>
        int DICOMRepresentation { get; }

        /// <summary>The object types allowed as nested value (<see cref="IDataObjectTypeDefinition"/>), or null.</summary>
        IList NestedObjectTypeDefinitions { get; }
    }
}
