// Stand-in for the platform's nested object type lookup of data dictionaries
// (namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels): only the members this library calls.
using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Interfaces.DataAccess.InformationModels
{
    public partial interface IGetNestedObjectTypeDefinition
    {
        /// <summary>The definition of a nested object type (null when unknown).</summary>
        IDataObjectTypeDefinition GetNestedObjectTypeDefinition(string objectType);
    }
}
