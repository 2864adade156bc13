/*
 * Compares two data attribute definitions by their unsigned Tag alone, returning Less, Greater or
 * Equal for an ICompareSort consumer.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    public class DataAttributeDefinitionComparer : ICompareSort
    {
        #region ICompareSort methods
        /// <summary>
        /// Both arguments are cast unchecked, so each must implement IDataAttributeDefinition; a
        /// null argument reaches the Tag read and throws there.
        /// </summary>
        public virtual CompareResult Compare(object object1, object object2)
        {
            // get the defintions
            IDataAttributeDefinition dataAttributeDefinition1 = (IDataAttributeDefinition) object1;
            IDataAttributeDefinition dataAttributeDefinition2 = (IDataAttributeDefinition) object2;

            // get the tags to compare
            uint tag1 = dataAttributeDefinition1.Tag;
            uint tag2 = dataAttributeDefinition2.Tag;

            // compare
            if (tag1 < tag2)
            {
                return CompareResult.Less;
            }
            else if (tag1 > tag2)
            {
                return CompareResult.Greater;
            }
            // Definitions sharing a tag count as equal, whatever their other properties.
            return CompareResult.Equal;
        }
        #endregion
    }
}
