// Stand-in for the platform's private dictionary interfaces: only the members this library calls.
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels
{
    /// <summary>A dictionary that also knows nested (non top level) object types.</summary>
    public partial interface IGetNestedObjectTypeDefinition
    {
        bool HasNestedObjectTypeDefinition(string objectType);

        /// <summary>The definition of a nested object type (null when unknown).</summary>
        IDataObjectTypeDefinition GetNestedObjectTypeDefinition(string objectType);
    }

    /// <summary>A dictionary made of a primary and secondary dictionaries, searched in that order.</summary>
    public partial interface IMultiDataDictionary : IDataDictionary
    {
        void Init(IDataDictionary primaryDictionary);
        void AddSecondaryDataDictionary(IDataDictionary secondaryDictionary);
    }
}
