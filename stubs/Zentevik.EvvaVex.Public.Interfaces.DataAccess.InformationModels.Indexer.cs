// Stand-in for the platform's data dictionary indexer
// (namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels): only the members this library calls.
using System;

namespace Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels
{
    public partial interface IDataDictionary
    {
        /// <summary>The attribute definition of the tag, or null if unknown.</summary>
        IDataAttributeDefinition this[uint tag] { get; }
    }
}
