using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// Compare & sort two objectTypeDefinitions based on their names.
    /// </summary>
    public class DataObjectTypeDefinitionComparer : ICompareSort
    {
        #region ICompareSort Members

        /// <summary>
        /// Comparison template function,
        /// returns EQUAL if object1 or object2 is not IDataObjectTypeDefinition;
        /// returns SMALLER if object1.Name is before object2.Name;
        /// returns GREATER if object1.Name is after object2.Name;
        /// returns EQUAL if object1.Name == object2.Name;
        /// </summary>
        /// <param name="object1">An object.</param>
        /// <param name="object2">Another object.</param>
        /// <returns></returns>
        public virtual CompareResult Compare(object object1, object object2)
        {
            // If any is not IDataObjectTypeDefinition
            if (!(object1 is IDataObjectTypeDefinition) || !(object2 is IDataObjectTypeDefinition))
            {
                // Objects that are not type definitions compare equal to anything, so sorting a
                // mixed list leaves them in no defined order against the rest.
                return CompareResult.Equal;
            }

            string str1 = ((IDataObjectTypeDefinition)object1).Name;
            string str2 = ((IDataObjectTypeDefinition)object2).Name;

            // string.CompareTo uses the current culture, so the order can differ between cultures.
            // A null first name throws, while a null second name yields Greater.
            int result = str1.CompareTo(str2);

            if (result < 0)
            {
                return CompareResult.Less;
            }
            else if (result > 0)
            {
                return CompareResult.Greater;
            }

            return CompareResult.Equal;
        }


        #endregion

    }// End of DataObjectTypeDefinitionComparer
}
