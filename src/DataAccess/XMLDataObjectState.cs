/*
 * Groups mutable state as plain internal fields with no behavior of its own; every field starts at
 * zero or null.
 */
using System.Collections;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    public class XMLDataObjectState
    {
        internal int tagType = 0;
        internal string[] attributeValues = null;

        /// <summary>
        /// ArrayList is untyped, so code reading it must cast each element.
        /// </summary>
        internal ArrayList dataObjectArray = null;
        internal IDataObject dataObject = null;
        internal IHierarchicalDataObject parentOfCHILDREN = null;

        internal int depth = 0;
    }
}
