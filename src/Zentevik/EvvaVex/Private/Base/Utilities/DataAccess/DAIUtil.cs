using System;
using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.NativeUtilities;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Bulk;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// This class contains useful methods and convenience methods to interact with the IDataObject, IDataDictionary objects and its attibutes.
    /// </summary>
    public static class DAIUtil
    {
        /// <summary>
        /// Dicom value representation for signed long values.
        /// </summary>
        private const int DicomVRSignedLong = 16;

        /// <summary>
        /// Dicom value representation for signed short values.
        /// </summary>
        private const int DicomVRSignedShort = 18;

        /// <summary>
        /// Given an IDataObject containing in its hierarchy any number of nested IDataObjects, this method
        /// searches the tree of nested IDataObjects looking for the tag value. When it finds the value,
        /// the value
        /// and its parent tag value are written to the collection
        /// The collection will have an even number of entries, where are value is followed by the parent tag value that was
        /// found this value in.
        /// </summary>
        /// <param name="dataObject">the dataObject to search</param>
        /// <param name="tag"></param>
        /// <param name="collection">The list where the found values will be written to</param>
        public static void FindTagInNestedDataObjects(IDataObject dataObject, uint tag, IList collection)
        {
            // Passes findFirstOnly as false, so the toolkit collects every match instead of
            // stopping at the first.
            DataObjectToolkit.FindTagInNestedDataObjects(dataObject, tag, collection, false);
        }

        /// <summary>
        /// Find the tag in the hierarchy and returns all occurences.
        /// returns an empty list if no results are found, or when the dataObject == null
        /// </summary>
        /// <param name="dataObject">Object to search the tag in</param>
        /// <param name="tag"></param>
        /// <param name="collection">returned collection has an entry for each tag id (key) with a IList (value) containing the found dataObjects</param>
        public static void FindTagInNestedDataObjects(IDataObject dataObject, uint tag,
                                                        out IDictionary<uint, IList<IDataObject>> collection)
        {
            // A new dictionary is built on every call, so nothing the caller held before is kept.
            // The root is passed with parent tag 0, so a match on the root object itself is filed
            // under key 0.
            collection = new Dictionary<uint, IList<IDataObject>>();
            FindTagInNestedDataObjects(dataObject, tag, 0, collection);
        }

        /// <summary>
        /// Depth-first walk that adds an object before it visits that object's children. Matches
        /// are grouped by the tag of the attribute through which the object was reached, not by the
        /// object's own type. So matches reached through the same attribute tag under different
        /// parents end up in one list. Example: a root that carries the tag and has attribute 40
        /// holding two items that also carry it gives {0: [root], 40: [item1, item2]}.
        /// </summary>
        private static void FindTagInNestedDataObjects(IDataObject dataObject, uint tag, uint parentTag,
                                                        IDictionary<uint, IList<IDataObject>> collection)
        {
            if (dataObject == null)
            {
                return;
            }

            if (dataObject.HasAttribute(tag))
            {
                IList<IDataObject> subCollection = null;
                // A missing key and a key mapped to null both get a fresh list. Because a list is
                // only created when an object is added to it, every key in the result maps to a
                // list with at least one entry.
                if (collection.ContainsKey(parentTag))
                {
                    subCollection = collection[parentTag];
                }
                if (subCollection == null)
                {
                    subCollection = new List<IDataObject>();
                    collection[parentTag] = subCollection;
                }
                subCollection.Add(dataObject);
            }

            // AttributeTags may be null. That is treated as an object with no attributes, so the
            // walk stops at this object.
            uint[] tags = dataObject.AttributeTags;
            int nrOfAttributes = 0;
            if (tags != null)
            {
                nrOfAttributes = tags.Length;
            }
            for (int attributeIndex = 0; attributeIndex < nrOfAttributes; attributeIndex++)
            {
                uint currentTag = tags[attributeIndex];
                int pmsVR = DefConstants.PMSVRUndefined;
                AttributeInfoUtil.GetStoredPmsVR(dataObject, currentTag, out pmsVR);
                // Only attributes stored as a data object or a data object array are descended
                // into. Every other stored kind, including undefined, is skipped.
                switch (pmsVR)
                {
                    case DefConstants.PMSVRDataObject:
                        {
                            // GetDataObjectValue returns only the first item of the attribute. For
                            // a plain data object attribute, only that item is searched; arrays
                            // are handled in the next case.
                            IDataObject currentValue = GetDataObjectValue(dataObject, currentTag);
                            // The child is filed under currentTag, the attribute that holds it;
                            // this is what makes the dictionary key the parent tag.
                            FindTagInNestedDataObjects(currentValue, tag, currentTag, collection);
                            break;
                        }
                    case DefConstants.PMSVRDataObjectArray:
                        {
                            IDataObject[] currentValues = GetDataObjectArrayValue(dataObject, currentTag);
                            // A null array is skipped. Null items inside a non-null array reach
                            // the null check at the top of the recursive call and add nothing.
                            if (currentValues != null)
                            {
                                foreach (IDataObject currentValue in currentValues)
                                {
                                    FindTagInNestedDataObjects(currentValue, tag, currentTag, collection);
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Given an IDataObject containing in its hierarchy any number of nested IDataObjects, this method
        /// searches the tree of nested IDataObjects looking for the tag value. When it finds the value,
        /// and returns the containing dataObject to the collection
        /// </summary>
        /// <param name="dataObject">the dataObject to search</param>
        /// <param name="tag">the tag to look for</param>
        public static IDataObject FindFirstTagInNestedDataObjects(IDataObject dataObject, uint tag)
        {
            IDataObject result = null;

            IList results = new ArrayList();

            // Passing true lets the toolkit stop after the first match. The result list is local
            // and is dropped after this call.
            DAIUtil.FindTagInNestedDataObjects(dataObject, tag, results, true);
            if (results.Count > 0)
            {
                // Only the first entry is used. The 'as' cast gives null instead of throwing if
                // that entry is not an IDataObject, and an empty list also gives null.
                result = results[0] as IDataObject;
            }

            return result;
        }

        /// <summary>
        /// Same as method FindTagInNestedDataObjects, but can stop after the first occurence is found
        /// </summary>
        public static void FindTagInNestedDataObjects(
            IDataObject dataObject, uint tag, IList collection, bool findFirstOnly)
        {
            // Both public overloads that take an IList end here, so they share one search.
            DataObjectToolkit.FindTagInNestedDataObjects(dataObject, tag, collection, findFirstOnly);
        }

        /// <summary>
        /// Find the tag in the hierarchy using the additional info from the dictionary.
        /// returns null if not found
        /// </summary>
        /// <param name="dictionary">the dictionary with additional hierarchic info</param>
        /// <param name="typeAncestorsToTags">a dictionary with array of tags keyed by ancestor type.</param>
        /// <param name="dataObject">the dataobject to search the tag in.</param>
        /// <param name="tag">the tag</param>
        /// <returns>resulting dataObject or null if not found</returns>
        public static IDataObject FindTagInHierarchy(
            IDataDictionary dictionary, IDictionary typeAncestorsToTags, IDataObject dataObject, uint tag)
        {
            // A null object comes back as null. An object that carries the tag itself comes back
            // at once, before any dictionary or table is read.
            if (dataObject == null ||
                dataObject.HasAttribute(tag))
            {
                return dataObject;
            }
            // When either lookup table is absent, the search falls back to the overload that takes
            // no dictionary, and the listed-tag precheck below does not apply.
            if ( dictionary == null
                 || typeAncestorsToTags == null )
            {
                return FindTagInHierarchy(dataObject,tag);
            }

            uint[] tagArray = null;
            // Only the top super type of the object's type is used as the key, so every type under
            // one top type shares one tag list.
            string topLevelParent = DAIDictionaryUtil.GetTopSuperObjectType(dataObject.Type, dictionary);
            // A null or empty top type name skips the table lookup. That leaves tagArray null, so
            // the method returns null without walking the parents.
            bool validTypeKey = ! String.IsNullOrEmpty(topLevelParent );
            if (validTypeKey && typeAncestorsToTags.Contains(topLevelParent))
            {
                // Values in the ancestor table must be uint[]; any other value type makes this
                // cast throw InvalidCastException.
                tagArray = (uint[])typeAncestorsToTags[topLevelParent];
            }
            // The arrays in the ancestor table must be sorted ascending, since Array.BinarySearch
            // assumes it; with an unsorted array a listed tag can be reported as absent. The tag
            // must be listed for the object's top super type, otherwise null comes back at once
            // and no parent is visited. For example, with tagArray {5, 9, 20}, tag 9 gives index 1
            // and the walk goes on, while tag 10 gives the complement of 2, that is -3, and null
            // is returned.
            if (tagArray == null || Array.BinarySearch(tagArray,tag) < 0)
            {
                return null;
            }
            // A do/while is used so the first test is on the parent, because the object itself was
            // already tested at the top of the method. The loop stops at the first ancestor that
            // carries the tag, or gives null after passing the root.
            do
            {
                // The cast throws InvalidCastException when the object does not implement
                // IHierarchicalDataObject. So an object whose top type lists the tag must be
                // hierarchical to be searched here.
                dataObject = ((IHierarchicalDataObject)dataObject).Parent;
            } while (dataObject != null && !dataObject.HasAttribute(tag));

            return dataObject;
        }

        /// <summary>
        /// Find the tag in the hierarchy.
        /// returns null if not found
        /// </summary>
        /// <param name="dataObject">Object to search the tag in</param>
        /// <param name="tag"></param>
        public static IDataObject FindTagInHierarchy(IDataObject dataObject, uint tag)
        {
            // This overload consults no dictionary and no ancestor tag table.
            return DataObjectToolkit.FindTagInHierarchy(dataObject, tag);
        }

        /// <summary>
        /// Finds the tag in a dataObject
        /// </summary>
        /// <param name="dataObject">Object to search the tag in</param>
        /// <param name="tag"></param>
        public static IDataObject FindTag(IDataObject dataObject, uint tag)
        {
            return DataObjectToolkit.FindTag(dataObject, tag);
        }

        /// <summary>
        /// Find the tag in a dataObject.
        /// </summary>
        /// <param name="dataObject">Object to search the tag in</param>
        /// <param name="tag">The tag to search for</param>
        /// <param name="up">parameter to indicate direction of search; true is search up,
        /// false is search down in hierarchy</param>
        /// <returns>IDataObject which contains the specified tag</returns>
        public static IDataObject FindTag(IDataObject dataObject, uint tag, bool up)
        {
            return DataObjectToolkit.FindTag(dataObject, tag, up);
        }

        /// <summary>
        /// Returns the value an IDataObject attribute value interface
        /// This value can be cast to the proper array based on the PMS Representation
        /// constants in PmsRepresentation.cs
        /// </summary>
        /// <param name="dataObject">The IDataObject</param>
        /// <param name="tag">The tag of the Attribute we need the value from.</param>
        /// <returns>A typecast of the array with values.</returns>
        public static Array GetValue(IDataObject dataObject, uint tag)
        {
            int pmsRepresentation;
            // The cast throws InvalidCastException when the object does not implement
            // IDataObjectReadAccess.
            IDataObjectReadAccess dor = (IDataObjectReadAccess) dataObject;
            // The stored kind, not the dictionary, picks the getter below.
            AttributeInfoUtil.GetStoredPmsVR(dataObject, tag, out pmsRepresentation);

            // Scalar and array kinds share one getter, so a single value also comes back as an
            // array. The caller must cast the returned Array to the element type that matches the
            // kind.
            switch (pmsRepresentation)
            {
                case DefConstants.PMSVRBulkData:
                    return dor.GetBulkData(tag);
                case DefConstants.PMSVRByteArray:
                case DefConstants.PMSVRByteArrayBinaryOnly:
                    return dor.GetByte(tag);
                case DefConstants.PMSVRDataObject:
                case DefConstants.PMSVRDataObjectArray:
                    return dor.GetDataObject(tag);
                case DefConstants.PMSVRDataROID:
                case DefConstants.PMSVRDataROIDArray:
                    return dor.GetDataROID(tag);
                case DefConstants.PMSVRDouble:
                case DefConstants.PMSVRDoubleArray:
                    return dor.GetDouble(tag);
                case DefConstants.PMSVRInt16:
                case DefConstants.PMSVRInt16Array:
                    return dor.GetInt16(tag);
                case DefConstants.PMSVRInt32:
                case DefConstants.PMSVRInt32Array:
                    return dor.GetInt32(tag);
                case DefConstants.PMSVRInt64:
                case DefConstants.PMSVRInt64Array:
                    return dor.GetInt64(tag);
                case DefConstants.PMSVRSingle:
                case DefConstants.PMSVRSingleArray:
                    return dor.GetSingle(tag);
                case DefConstants.PMSVRString:
                case DefConstants.PMSVRStringArray:
                    return dor.GetString(tag);
                case DefConstants.PMSVRUInt16:
                case DefConstants.PMSVRUInt16Array:
                    return dor.GetUInt16(tag);
                case DefConstants.PMSVRUInt32:
                case DefConstants.PMSVRUInt32Array:
                    return dor.GetUInt32(tag);
                // Undefined and any kind not listed above give null. So null here does not tell an
                // absent attribute from a kind that this switch does not handle.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Searches for an object on a specific level in the hierarchy.
        /// If the provided object is already on the specific level the obj itself is returned.
        /// If the level is not found NULL is returned.
        /// </summary>
        /// <param name="dataObject">object to start from</param>
        /// <param name="level">searching level</param>
        /// <returns>null if object or level not found, otherwise the object on the specified level</returns>
        public static IDataObject FindObjectOnLevelInHierarchy(IDataObject dataObject, ObjectTypeLevel level)
        {
            IDataObject retval = null;

            if (dataObject != null)
            {
                // An Unknown or Undefined level stops the search with null, even when an ancestor
                // further up has a known level.
                ObjectTypeLevel objLevel = RepositoryUtil.GetObjectTypeLevel(dataObject);
                if ((objLevel != ObjectTypeLevel.Unknown) &&
                    (objLevel != ObjectTypeLevel.Undefined))
                {
                    if (level == objLevel)
                    {
                        retval = dataObject;
                    }
                    else
                    {
                        // The walk goes up only while the wanted level is smaller than the current
                        // one. So ObjectTypeLevel values must grow away from the root for anything
                        // to be found. A wanted level larger than the object's own level gives
                        // null, because the search never goes down. Example: an object on level 3
                        // with wanted level 1 recurses to its parent on level 2, then to the
                        // grandparent on level 1, which is returned.
                        if (level < objLevel)
                        {
                            // A non-hierarchical object cannot go up, so it gives null unless it
                            // was already on the wanted level.
                            IHierarchicalDataObject hierachObj = dataObject as IHierarchicalDataObject;
                            if (hierachObj != null)
                            {
                                retval = FindObjectOnLevelInHierarchy(hierachObj.Parent, level);
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Searches for an object postition below a given level in the hierarchy.
        /// Below is defined as the object in the hierarchy below the 
        /// specified object level in the direction toward the root of the hierarchy.
        /// If the specified level is the root level or object returns null.
        /// </summary>
        /// <param name="dataObject">dataObject to start searching from</param>
        /// <param name="level">searching level</param>
        /// <returns>null if object or parent object is not found or cannot find level in hierarchy, otherwise the object</returns>
        public static IDataObject FindObjectBelowLevelInHierarchy(IDataObject dataObject, ObjectTypeLevel level)
        {
            IDataObject retval = null;

            // The result is the object just under the wanted level on the path from the start,
            // that is, the child whose parent is on that level. The start object's own level is
            // never checked, only those of its parents. Example: with A on level 1, its child B on
            // level 2, and B's child C on level 3, a call on C with level 1 sees parent B on 2,
            // recurses on B, sees parent A on 1, and returns B. A call on C with level 2 returns
            // C.
            IHierarchicalDataObject hIObj = dataObject as IHierarchicalDataObject;
            if (hIObj != null)
            {
                IHierarchicalDataObject parentObj = hIObj.Parent;
                if (parentObj != null)
                {
                    // A start object without a parent, or with a parent on level Unknown or
                    // Undefined, gives null.
                    ObjectTypeLevel objLevel = RepositoryUtil.GetObjectTypeLevel(parentObj);
                    if ((objLevel != ObjectTypeLevel.Unknown) &&
                        (objLevel != ObjectTypeLevel.Undefined))
                    {
                        if (level == objLevel)
                        {
                            retval = dataObject;
                        }
                        else
                        {
                            // This uses the same ordering rule as FindObjectOnLevelInHierarchy. A
                            // wanted level larger than the parent's level gives null, since the
                            // walk only goes toward the root.
                            if (level < objLevel)
                            {
                                retval = FindObjectBelowLevelInHierarchy(parentObj, level);
                            }
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Finds the first parent with a certain object type in the hierarchy of a given object.
        /// </summary>
        /// <param name="hierarchObj">hierarchical data object to search the object type in</param>
        /// <param name="objectType">the object type to search for </param>
        /// <returns>the HIDataObject with the given objectType or null</returns>
        public static IHierarchicalDataObject  FindObjectTypeInHierarchy( IHierarchicalDataObject hierarchObj, string objectType )
        {
            // The start object itself is tested first, so it is returned when it matches. After
            // that each parent is tested up to the root. A null start gives null.
            while (hierarchObj != null)
            {
                // The match uses IsKindOfType, not equality of type names.
                if (hierarchObj.IsKindOfType(objectType) )
                {
                    return hierarchObj;
                }
                hierarchObj = hierarchObj.Parent;
            }
            return null;
        }

        /// <summary>
        /// Return attribute from a data object
        /// </summary>
        /// <param name="dataObject">Data object to get attribute from</param>
        /// <param name="tag">The tag to find an attribute for</param>
        /// <returns>IDataAttribute</returns>
        public static IDataAttribute GetAttribute(IDataObject dataObject, uint tag)
        {
            if (dataObject == null)
            {
                // A null object gives null instead of throwing, which lets the hierarchy lookups
                // below chain this after a search that found nothing.
                return null;
            }
            return dataObject.GetAttribute(tag);
        }

        /// <summary>
        /// Get the attribute value of a certain tag
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <returns>IDataAttributeValue</returns>
        public static IDataAttributeValue GetAttributeValue(IDataObject dataObject, uint tag)
        {
            if (dataObject == null)
            {
                return null;
            }
            return dataObject.GetAttributeValue(tag);
        }

        /// <summary>
        /// Returns the attribute value of a certain tag in a certain level of an IDataObject
        /// hierarchy. The hierarchy levels are defined by levels in the dictionary.
        /// </summary>
        /// <param name="dictionary">dictionary with additional hierarchic info</param>
        /// <param name="typeAncestorsToTags">dictionary containing array of tags keyed by object type</param>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <returns>IDataAttributeValue</returns>
        public static IDataAttributeValue GetAttributeValueInHierarchy(
            IDataDictionary dictionary, IDictionary  typeAncestorsToTags, IDataObject dataObject, uint tag)
        {
            // FindTagInHierarchy gives null when nothing is found, and GetAttributeValue turns
            // that into a null result rather than an exception.
            dataObject = FindTagInHierarchy(dictionary, typeAncestorsToTags, dataObject, tag);
            return GetAttributeValue(dataObject, tag);
        }

        /// <summary>
        /// Returns the attribute value of a certain tag in the hierarchy
        /// method uses attributeinfo to determine the object where to start.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static IDataAttributeValue GetAttributeValueInHierarchy(
            IDataObject dataObject, uint tag)
        {
            // A null result from the search passes through GetAttributeValue as null.
            dataObject = FindTagInHierarchy(dataObject, tag );
            return GetAttributeValue(dataObject, tag);
        }

        /// <summary>
        /// Gets an integer value for a specified attribute taking into account the actual pms representation, regardless of
        /// what the data is stored as. Remember that sometimes object will return a value as a different type than what is specified
        /// in the dictionary. So to be absolutely sure that the values returned are correct this method NEEDS the dictionary that has
        /// the information of the specified attribute.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static int GetIntegerValue(IDataObject dataObject, uint tag)
        {
            int retval = 0;
            IDataAttribute att = null;

            // The order of these tests matters. An object that implements
            // IDataObjectDictionaryAccess uses its own representation lookup even if it also
            // implements IGetDataDictionary. Only objects that implement neither fall back to the
            // attribute's own PMSRepresentation.
            if (dataObject is IDataObjectDictionaryAccess)
            {
                retval = (DAIUtil.GetIntegerValue(dataObject as IDataObjectDictionaryAccess, tag));
            }
            else
            {
                if (dataObject is IGetDataDictionary)
                {
                    retval = DAIUtil.GetIntegerValue(dataObject as IGetDataDictionary, tag);
                }
                else
                {
                    if (dataObject != null)
                    {
                        att = dataObject.GetAttribute(tag);
                        IDataAttributeValue attValue = null;
                        if (att != null)
                        {
                            attValue = att.Value;
                        }
                        // A missing attribute and an attribute without a value both give 0, which
                        // is the same result as a stored 0.
                        if (attValue == null)
                        {
                            return 0;
                        }
                        // The casts below throw InvalidCastException when the value object does
                        // not implement the interface that matches PMSRepresentation.
                        int pmsRep = att.PMSRepresentation;

                        // Only scalar integer kinds are read. Arrays, Int64, floating point and
                        // string kinds fall through and leave 0.
                        switch (pmsRep)
                        {
                            case DefConstants.PMSVRUInt16:
                                retval = ((IUInt16) attValue).Value;
                                break;
                            case DefConstants.PMSVRInt16:
                                retval = ((IInt16) attValue).Value;
                                break;
                            case DefConstants.PMSVRUInt32:
                                {
                                    // In the default unchecked context, the uint to int cast
                                    // wraps: 4294967295 becomes -1 and 2147483648 becomes
                                    // -2147483648. Values up to 2147483647 pass unchanged. In a
                                    // build with checked arithmetic, the same cast throws
                                    // OverflowException.
                                    retval = (int) (((IUInt32) attValue).Value);
                                    break;
                                }
                            case DefConstants.PMSVRInt32:
                                {
                                    retval = ((IInt32) attValue).Value;
                                    break;
                                }
                        }
                    }
                }
            }

            return retval;
        }
        /// <summary>
        /// Version of GetIntegerValue using an IDataObjectDictionaryAccess object.
        /// </summary>
        /// <param name="inDataObject"></param>
        /// <param name="requriedTag"></param>
        /// <returns></returns>
        public static int GetIntegerValue(IDataObjectDictionaryAccess inDataObject, uint requriedTag)
        {
            int result = 0;

            if (inDataObject != null)
            {
                int pmesRep = inDataObject.GetPMSRepresentation(requriedTag);
                // If the object is not also an IDataObject, dataObj is null and every getter below
                // returns 0 instead of throwing.
                IDataObject dataObj = inDataObject as IDataObject;

                // Only scalar integer kinds are read, and each getter takes just the first stored
                // element. Array kinds and other kinds give 0. A UInt32 value above 2147483647
                // wraps as in the overload above; for example, 3000000000 becomes -1294967296.
                switch (pmesRep)
                {
                    case DefConstants.PMSVRUInt32:
                        result = (int) (GetUInt32Value(dataObj, requriedTag));
                        break;
                    case DefConstants.PMSVRInt32:
                        result = (GetInt32Value(dataObj, requriedTag));
                        break;
                    case DefConstants.PMSVRUInt16:
                        result = GetUInt16Value(dataObj, requriedTag);
                        break;
                    case DefConstants.PMSVRInt16:
                        result = GetInt16Value(dataObj, requriedTag);
                        break;
                }
            }

            return result;
            
        }
        /// <summary>
        /// Version of GetIntegerValue using an IGetDataDictionary object.
        /// </summary>
        /// <param name="inDataObject"></param>
        /// <param name="requriedTag"></param>
        /// <returns></returns>
        public static int GetIntegerValue(IGetDataDictionary inDataObject, uint requriedTag)
        {
            int result = 0;

            if (inDataObject != null)
            {
                // Dictionary may be null here; the called overload then uses the PIIM dictionary.
                // An object that is not an IDataObject is passed as null and gives 0.
                result = GetIntegerValue(inDataObject as IDataObject, inDataObject.Dictionary, requriedTag);
            }

            return result;
        }

        /// <summary>
        /// Gets an integer value for a specified attribute taking into account the actual pms representation, regardless of
        /// what the data is stored as. Remember that sometimes object will return a value as a different type than what is specified
        /// in the dictionary. This version will prefer to use the provided dictionary param to find out the pms representation.
        /// This version does not give a lot of feedback it
        /// will simply return 0 in case of a problem.
        /// </summary>
        /// <param name="dataObject">The object to get the integer value from</param>
        /// <param name="dictionary">The dictionary prefered dictionary to use to determine the type (PMS representation) of the specified tag.</param>
        /// <param name="tag">The tag of interest.</param>
        /// <returns>An interger value for the specified attribute.</returns>
        public static int GetIntegerValue(IDataObject dataObject, IDataDictionary dictionary, uint tag)
        {

            int retval = 0;

            if (dataObject != null)
            {
                if (dictionary == null)
                {
                    // A null dictionary falls back to the PIIM dictionary, so callers may pass
                    // null.
                    dictionary = DAIDictionaryUtil.PIIMDictionary;
                }
                // The kind comes from the dictionary, not from what the object stores. A stored
                // kind that differs from the dictionary is read through the getter the dictionary
                // names.
                int rep = DAIDictionaryUtil.GetPMSValueRepresentation(tag, dictionary);

                try
                {
                    switch (rep)
                    {
                        case DefConstants.PMSVRUInt32:
                            retval = (int) (GetUInt32Value(dataObject, tag));
                            break;
                        case DefConstants.PMSVRInt32:
                            retval = (GetInt32Value(dataObject, tag));
                            break;
                        case DefConstants.PMSVRUInt16:
                            retval = GetUInt16Value(dataObject, tag);
                            break;
                        case DefConstants.PMSVRInt16:
                            retval = GetInt16Value(dataObject, tag);
                            break;
                    }
                }
                catch (FailException)
                {
                    if (!dataObject.HasAttribute(tag))
                    {
                        throw;
                    } 
                }
            }

            return retval;
        }

        /// <summary>
        /// Gets an integer array value for a specified attribute taking into account the actual pms representation, regardless of
        /// what the data is stored as. Remember that sometimes object will return a value as a different type than what is specified
        /// in the dictionary. This version will prefer to use the provided dictionary param to find out the pms representation.
        /// This version does not give a lot of feedback it
        /// will simply return null in case of a problem.
        /// </summary>
        /// <param name="dataObject">The object to get the integer value from</param>
        /// <param name="dictionary">The dictionary prefered dictionary to use to determine the type (PMS representation) of the specified tag.</param>
        /// <param name="tag">The tag of interest.</param>
        /// <returns>An integer array value for the specified attribute.</returns>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, IDataDictionary dictionary, uint tag)
        {
            int[] retval = null;


            if (dataObject != null)
            {
                if (dictionary == null)
                {
                    dictionary = DAIDictionaryUtil.PIIMDictionary;
                }
                // Only array kinds are handled. A scalar kind in the dictionary, such as Int32,
                // gives null even when the attribute exists.
                int rep = DAIDictionaryUtil.GetPMSValueRepresentation(tag, dictionary);
                // An absent attribute gives null without any read.
                if (dataObject.HasAttribute(tag))
                {
                    // The cast throws InvalidCastException when the object does not implement
                    // IDataObjectReadAccess.
                    IDataObjectReadAccess dar = (IDataObjectReadAccess) dataObject;

                    switch (rep)
                    {
                        case DefConstants.PMSVRUInt32Array:
                            {
                                uint[] uintArray = dar.GetUInt32(tag);
                                if (uintArray != null)
                                {
                                    // The UInt32 values are written into a new int array of the
                                    // same length; a null source leaves the result null.
                                    retval = new int[uintArray.Length];
                                    NativeUtilities.Copy.UInt32sToInt32s(uintArray, retval);
                                }
                                break;
                            }
                        case DefConstants.PMSVRInt32Array:
                            // The Int32 array is returned as the getter gives it, so it can be
                            // null.
                            retval = dar.GetInt32(tag);
                            break;
                        case DefConstants.PMSVRUInt16Array:
                            {
                                ushort[] ushortArray = dar.GetUInt16(tag);
                                if (ushortArray != null)
                                {
                                    // Widening from ushort is lossless: 65535 stays 65535. An
                                    // empty source gives an empty result, not null.
                                    retval = new int[ushortArray.Length];

                                    for (int i = 0; i < ushortArray.Length; i++)
                                    {
                                        retval[i] = ushortArray[i];
                                    }
                                }
                                break;
                            }
                        case DefConstants.PMSVRInt16Array:
                            {
                                short[] shortArray = dar.GetInt16(tag);
                                if (shortArray != null)
                                {
                                    // Widening from short keeps the sign: -1 stays -1 and -32768
                                    // stays -32768.
                                    retval = new int[shortArray.Length];

                                    for (int i = 0; i < shortArray.Length; i++)
                                    {
                                        retval[i] = shortArray[i];
                                    }
                                }
                                break;
                            }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Does stringarray contain stringValue
        /// </summary>
        /// <param name="pmsStringArray">The IStringArray object to check for stringvalue</param>
        /// <param name="stringValue">the stringValue to check for</param>
        /// <returns>true if success, false otherwise</returns>
        public static bool ContainsString(IStringArray pmsStringArray, string stringValue)
        {
            // A null array or a null value gives false instead of throwing.
            if ((pmsStringArray == null) || (stringValue == null))
            {
                return false;
            }
            int numVals = pmsStringArray.NrOfElements;
            for (int i = 0; i < numVals; i++)
            {
                // string.Equals is ordinal and case-sensitive, so "abc" does not match "ABC". A
                // null element never matches.
                if (stringValue.Equals(pmsStringArray[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Find out wether one value argument is in the collection or not
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="stringValue"></param>
        public static bool ContainsString(IList collection, string stringValue)
        {
            if ((collection == null) || (stringValue == null))
            {
                return false;
            }
            int valuesCount = collection.Count;
            for (int i = 0; i < valuesCount; i++)
            {
                // Equals(object) matches only elements that are strings with the same characters.
                // A non-string element never matches, even if its ToString text is equal.
                if (stringValue.Equals(collection[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the PMSRepresentation (V.R.) for a given IDataAttributeValue eg: StringArray having VR 'PmsRepresentation.STRING_ARRAY'
        /// The Value Representations are defined in the constantsclass PMSRepresentation.cs
        /// </summary>
        /// <param name="attValue">The IDataAttributeValue.</param>
        /// <returns>The Value Representation of the IDataAttributeValue.</returns>
        public static int GetPMSRepresentation(IDataAttributeValue attValue)
        {
            // The guard keeps the message, which calls attValue.ToString, from being built unless
            // details logging is on and lessDAIUtilDetails is off.
            if (LogEvent.details.isOn && !LogEvent.lessDAIUtilDetails.isOn)
            {
                Log.LogInfo(LogEvent.details, "GetPMSRepresentation(" + attValue + ")");
            }

            // Null, or a value that matches none of the interfaces below, gives Undefined.
            int pmsRep = DefConstants.PMSVRUndefined;
            if (attValue == null)
            {
                pmsRep = DefConstants.PMSVRUndefined;
            }
            else
            {
                // The first matching interface wins. Tests run in this order: scalar numbers and
                // string, then data object, ROID, bulk data and byte array, then the array kinds.
                // A value that implements more than one of these interfaces gets the earliest kind
                // in that order.
                if (attValue is IInt16)
                {
                    pmsRep = DefConstants.PMSVRInt16;
                }
                else
                {
                    if (attValue is IUInt16)
                    {
                        pmsRep = DefConstants.PMSVRUInt16;
                    }
                    else
                    {
                        if (attValue is IInt32)
                        {
                            pmsRep = DefConstants.PMSVRInt32;
                        }
                        else
                        {
                            if (attValue is IUInt32)
                            {
                                pmsRep = DefConstants.PMSVRUInt32;
                            }
                            else
                            {
                                if (attValue is IInt64)
                                {
                                    pmsRep = DefConstants.PMSVRInt64;
                                }
                                else
                                {
                                    if (attValue is ISingle)
                                    {
                                        pmsRep = DefConstants.PMSVRSingle;
                                    }
                                    else
                                    {
                                        if (attValue is IDouble)
                                        {
                                            pmsRep = DefConstants.PMSVRDouble;
                                        }
                                        else
                                        {
                                            if (attValue is IString)
                                            {
                                                pmsRep = DefConstants.PMSVRString;
                                            }
                                            else
                                            {
                                                if (attValue is IDataObject)
                                                {
                                                    pmsRep = DefConstants.PMSVRDataObject;
                                                }
                                                else
                                                {
                                                    if (attValue is IDataROID)
                                                    {
                                                        pmsRep = DefConstants.PMSVRDataROID;
                                                    }
                                                    else
                                                    {
                                                        if (attValue is IBulkData)
                                                        {
                                                            pmsRep = DefConstants.PMSVRBulkData;
                                                        }
                                                        else
                                                        {
                                                            if (attValue is IByteArray)
                                                            {
                                                                // IByteArray always maps to the plain byte array
                                                                // kind. The binary-only byte array kind is never
                                                                // returned by this method.
                                                                pmsRep = DefConstants.PMSVRByteArray;
                                                            }
                                                            else
                                                            {
                                                                if (attValue is IInt16Array)
                                                                {
                                                                    pmsRep = DefConstants.PMSVRInt16Array;
                                                                }
                                                                else
                                                                {
                                                                    if (attValue is IUInt16Array)
                                                                    {
                                                                        pmsRep = DefConstants.PMSVRUInt16Array;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (attValue is IInt32Array)
                                                                        {
                                                                            pmsRep = DefConstants.PMSVRInt32Array;
                                                                        }
                                                                        else
                                                                        {
                                                                            if (attValue is IUInt32Array)
                                                                            {
                                                                                pmsRep = DefConstants.PMSVRUInt32Array;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (attValue is IInt64Array)
                                                                                {
                                                                                    pmsRep = DefConstants.PMSVRInt64Array;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (attValue is ISingleArray)
                                                                                    {
                                                                                        pmsRep = DefConstants.PMSVRSingleArray;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (attValue is IDoubleArray)
                                                                                        {
                                                                                            pmsRep = DefConstants.PMSVRDoubleArray;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (attValue is IStringArray)
                                                                                            {
                                                                                                pmsRep = DefConstants.PMSVRStringArray;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (attValue is IDataROIDArray)
                                                                                                {
                                                                                                    pmsRep = DefConstants.PMSVRDataROIDArray;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (attValue is IDataObjectArray)
                                                                                                    {
                                                                                                        pmsRep = DefConstants.PMSVRDataObjectArray;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return pmsRep;
        }

        /// <summary>
        /// Get the PMSRepresentation of an attribute and return it as a string
        /// The Value Representations are defined in the constantsclass PMSRepresentation.cs
        /// </summary>
        /// <param name="dataObject">dataobject with the attribute that should be represented as a string</param>
        /// <param name="tag">tag of the attribute</param>
        /// <returns>The value representation of the attribute as a string</returns>
        public static string GetStringRepresentationOfValue(IDataObject dataObject, uint tag)
        {
            int PMSRepresentation = DefConstants.PMSVRUndefined;
            // Precondition: dataObject is not null. It is used directly, and a null object throws
            // NullReferenceException.
            IDataAttributeValue attValue = dataObject.GetAttributeValue(tag);
            // The stored VR is looked up only when there is a value. With no value, Undefined and
            // a null value are passed on.
            if (attValue != null)
            {
                AttributeInfoUtil.GetStoredPmsVR(dataObject, tag, out PMSRepresentation);
            }

            
            return GetStringRepresentationOfValue(PMSRepresentation, attValue);
        }

        /// <summary>
        /// Returns a string based on the passed value. See the method below for the conversion rules.
        /// The value is automatically converted to a string, depending on its type.
        /// </summary>
        /// <param name="attrValue">any coded, non-coded or hierarchical value.</param>
        /// <param name="isInvariantCulture">bool indicating whether to use invariant culture or not</param>
        /// <returns>string value of converted value or null if NOK</returns>
        public static string GetStringRepresentationOfValue(IDataAttributeValue attrValue, bool isInvariantCulture)
        {
            // Here the kind comes from the runtime type of the value, not from the stored VR. So
            // the result can differ from the overload that takes a dataObject and reads the stored
            // kind; for example, the binary-only byte kind is never passed from here.
            return GetStringRepresentationOfValue(GetPMSRepresentation(attrValue), attrValue, isInvariantCulture);
        }

        /// <summary>
        /// Same as GetStringRepresentationOfValue(IDataAttributeValue attrValue, bool isInvariantCulture) above, but uses invariant culture always
        /// </summary>
        /// <param name="attrValue">any coded, non-coded or hierarchical value.</param>
        /// <returns>string value of converted value or null if NOK</returns>
        public static string GetStringRepresentationOfValue(IDataAttributeValue attrValue)
        {
            return GetStringRepresentationOfValue(GetPMSRepresentation(attrValue), attrValue);
        }

        /// <summary>
        /// Returns a string based on the value PmsRepresentation. See the method below for the conversion rules.
        /// The value is automatically converted to a string, depending on its type.
        /// </summary>
        /// <param name="pmsRepresentation">int which represents the pmsVR of attValue</param>
        /// <param name="attValue">any coded, non-coded or hierarchical value.</param>
        /// <returns>string value of converted value or null if NOK</returns>
        public static string GetStringRepresentationOfValue(int pmsRepresentation, IDataAttributeValue attValue)
        {
            // All overloads without a culture flag end here, passing true for isInvariantCulture.
            return GetStringRepresentationOfValue(pmsRepresentation, attValue, true); //by default, use invariant culture
        }

        /// <summary>
        /// Returns a string based on the passed value.
        /// The value is automatically converted to a string, depending on its type
        /// </summary>
        /// <param name="pmsRepresentation">int which represents the pmsVR of attValue</param>
        /// <param name="attValue">any coded, non-coded or hierarchical value.</param>
        /// <param name="isInvariantCulture">Bool, indicating whether to use invariant culture or not</param>
        /// <returns>string value of converted value or null if NOK</returns>
        public static string GetStringRepresentationOfValue(int pmsRepresentation, IDataAttributeValue attValue, bool isInvariantCulture)
        {
            // The same guard as in GetPMSRepresentation, so the message and its ToString calls are
            // only built when that logging is enabled.
            if (LogEvent.details.isOn && !LogEvent.lessDAIUtilDetails.isOn)
            {
                Log.LogInfo(LogEvent.details,
                    "GetStringRepresentationOfValue(" + pmsRepresentation + ", " + attValue + ")");
            }
            // Any int is accepted by this enum cast; the cast does not check that the value is a
            // defined PmsRepresentation member.
            string result = DataObjectToolkit.GetStringRepresentationOfValue((PmsRepresentation)pmsRepresentation, attValue, isInvariantCulture);
            return result;
        }

        /// <summary>
        /// Get the byte[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, or null if the tag is not present.</returns>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag , byte[] def )
        {
            bool present;
            // The default is used only when the getter gives null. An empty array counts as
            // present and is returned instead of def.
            byte[] result = GetByteArrayValue(dataObject, tag, out present);
            if ( !present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the byte[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, or null.</returns>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            byte[] result = null;
            present = false;
            if (dataObject != null)
            {
                // The cast throws InvalidCastException for an object without
                // IDataObjectReadAccess. A null object is never cast and gives null with present
                // false.
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetByte(tag);
                if ( result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the byte[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, or null if the tag is not present.</returns>
        public static byte[] GetByteArrayValue(IDataObject dataObject, uint tag)
        {
            // A null default means a missing tag gives null.
            return GetByteArrayValue(dataObject, tag,  null);
        }

        /// <summary>
        /// Get the first short value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag.</returns>
        public static short GetInt16Value(IDataObject dataObject, uint tag, short def)
        {
            bool present;
            short result;

            result = GetInt16Value(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first short value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the the tag is present or not</param>
        /// <returns>The first value of the specified tag.</returns>
        public static short GetInt16Value(IDataObject dataObject, uint tag, out bool present)
        {
            short result = 0;
            present = false;
            
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                short[] results = accessor.GetInt16(tag);
                // Single-value getters need at least one element. [7, 8, 9] gives 7 with present
                // true, and the later elements are ignored. An empty array gives 0 with present
                // false, so the overload with a default returns def in that case.
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first short value for the specified tag.
        /// If no value is found, default value of 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag.</returns>
        public static short GetInt16Value(IDataObject dataObject, uint tag)
        {
            // A missing tag and a stored 0 both return 0; use the overload with the out flag to
            // tell them apart.
            return GetInt16Value(dataObject, tag, ((short)0));
        }

        /// <summary>
        /// Get the short[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, can be null if tag is not present.</returns>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag, short[] def)
        {
            bool present;
            short[] result = GetInt16ArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the short[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, can be null if tag is not present.</returns>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            short[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetInt16(tag);
                // Array getters count any non-null array as present, even an empty one, unlike the
                // single-value getters, which need an element.
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the short[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static short[] GetInt16ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt16ArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first ushort value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag. 0 is returned if the tag has no values.</returns>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag, ushort def)
        {
            bool present;
            ushort result = GetUInt16Value(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first ushort value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag.</returns>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag, out bool present)
        {
            ushort result = 0;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                ushort[] results = accessor.GetUInt16(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Get the first ushort value for the specified tag.
        /// If no value is found, default value of 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag.</returns>
        public static ushort GetUInt16Value(IDataObject dataObject, uint tag)
        {
            return GetUInt16Value(dataObject, tag, (ushort) 0);
        }

        /// <summary>
        /// Get the ushort[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, can be null</returns>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag, ushort[] def)
        {
            bool present;
            ushort[] result = GetUInt16ArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }
        /// <summary>
        /// Get the ushort[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, can be null</returns>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            ushort[] result = null;
            present = false;

            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetUInt16(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the ushort[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, can be null</returns>
        public static ushort[] GetUInt16ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetUInt16ArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first int value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag.</returns>
        public static int GetInt32Value(
            IDataObject dataObject, uint tag, int def)
        {
            bool present;
            int result;

            result = GetInt32Value(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first int value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag.</returns>
        /// <param name="present">Indicates if the tag is present or not</param>
        public static int GetInt32Value(IDataObject dataObject, uint tag, out bool present)
        {
            int result = 0;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                int[] results = accessor.GetInt32(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first int value for the specified tag.
        /// If no value is found the default value of 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag.</returns>
        public static int GetInt32Value(IDataObject dataObject, uint tag)
        {
            // The int literal 0 binds to the overload that takes a default value, not the one with
            // the out flag, which needs a variable.
            return GetInt32Value(dataObject, tag, 0);
        }

        /// <summary>
        /// Get the int[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, CAN BE NULL!!!</returns>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag, int[] def)
        {
            bool present;
            int[] result = GetInt32ArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the int[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, CAN BE NULL.</returns>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            int[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetInt32(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the int[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static int[] GetInt32ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt32ArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first uint value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag, uint def)
        {
            bool present;
            uint result = GetUInt32Value(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the uint value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or 0 if the tag isn't present.</returns>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag, out bool present)
        {
            uint result = 0;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                uint[] results = accessor.GetUInt32(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first uint value for the specified tag.
        /// If no value is found default value of 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static uint GetUInt32Value(IDataObject dataObject, uint tag)
        {
            return GetUInt32Value(dataObject, tag, ((uint)0));
        }

        /// <summary>
        /// Get the uint[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] def)
        {
            bool present;
            uint[] result = GetUInt32ArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the uint[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            uint[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetUInt32(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the uint[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static uint[] GetUInt32ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetUInt32ArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first long value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static long GetInt64Value(IDataObject dataObject, uint tag, long def)
        {
            bool present;
            long result = GetInt64Value(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the long value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not.</param>
        /// <returns>The first value of the specified tag, or 0 if the tag isn't present.</returns>
        public static long GetInt64Value(IDataObject dataObject, uint tag, out bool present)
        {
            long result = 0;
            present = false;

            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                long[] results = accessor.GetInt64(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                } 
            }

            return result;
        }

        /// <summary>
        /// Get the first long value for the specified tag.
        /// If no value found, default value 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static long GetInt64Value(IDataObject dataObject, uint tag)
        {
            return GetInt64Value(dataObject, tag, 0);
        }

        /// <summary>
        /// Get the long[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="def">the default value</param>
        /// <returns>The value of the specified tag, can CAN BE NULL</returns>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag, long[] def)
        {
            bool present;
            long[] result = GetInt64ArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the long[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag CAN BE NULL</returns>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            long[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetInt64(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the long[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag CAN BE NULL</returns>
        public static long[] GetInt64ArrayValue(IDataObject dataObject, uint tag)
        {
            return GetInt64ArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static float GetSingleValue(IDataObject dataObject, uint tag, float def)
        {
            bool present;
            float result;

            result = GetSingleValue(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or 0 if the tag isn't present.</returns>
        public static float GetSingleValue(IDataObject dataObject, uint tag, out bool present)
        {
            float result = 0;
            present = false;

            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                float[] results = accessor.GetSingle(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// If no value found, default value is 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static float GetSingleValue(IDataObject dataObject, uint tag)
        {
            // The int literal 0 converts to float and binds to the overload that takes a default
            // value.
            return GetSingleValue(dataObject, tag, 0);
        }

        /// <summary>
        /// Get the float[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag, float[] def)
        {
            bool present;
            float[] result = GetSingleArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the float[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            float[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetSingle(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the float[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static float[] GetSingleArrayValue(IDataObject dataObject, uint tag)
        {
            return GetSingleArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static double GetDoubleValue(IDataObject dataObject, uint tag, double def)
        {
            bool present;
            double result;

            result = GetDoubleValue(dataObject, tag, out present);

            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or 0 if the tag isn't present.</returns>
        public static double GetDoubleValue(IDataObject dataObject, uint tag, out bool present)
        {
            double result = 0;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                double[] results = accessor.GetDouble(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// if there is no value for the specified tag, the default value 0 is returned
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or 0 if the tag has no values.</returns>
        public static double GetDoubleValue(IDataObject dataObject, uint tag)
        {
            return GetDoubleValue(dataObject, tag, 0);
        }

        /// <summary>
        /// Get the double[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag, double[] def)
        {
            bool present;
            double[] result = GetDoubleArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the double[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            double[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetDouble(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the double[] values for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, CAN BE NULL</returns>
        public static double[] GetDoubleArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDoubleArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or null if not present.</returns>
        public static string GetStringValue(IDataObject dataObject, uint tag, out bool present)
        {
            string result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                string[] results = accessor.GetString(tag);
                // The first string can itself be null while present is true, which the overload
                // with a default cannot tell apart from a missing tag.
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static string GetStringValue(IDataObject dataObject, uint tag, string def)
        {
            bool present;
            string result = GetStringValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static string GetStringValue(this IDataObject dataObject, uint tag)
        {
            // Declared with this, so it can also be called as dataObject.GetStringValue(tag). Null
            // can only bind to the string default overload, since an out argument needs a
            // variable.
            return GetStringValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the string[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, can be null if tag is not present.</returns>
        public static string[] GetStringArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            string[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetString(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the string[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The of the specified tag, can be null</returns>
        public static string[] GetStringArrayValue(IDataObject dataObject, uint tag, string[] def)
        {
            bool present;
            string[] result = GetStringArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the string[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The of the specified tag, can be null</returns>
        public static string[] GetStringArrayValue(this IDataObject dataObject, uint tag)
        {
            // Also an extension method. Null binds to the string[] default overload, so a missing
            // tag gives null.
            return GetStringArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or null if not present.</returns>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag, out bool present)
        {
            string result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                string[] results = accessor.GetDataROID(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag, string def)
        {
            bool present;
            string result = GetDataROIDValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or null if not present.</returns>
        public static string GetDataROIDValue(IDataObject dataObject, uint tag)
        {
            return GetDataROIDValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            string[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetDataROID(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag, string[] def)
        {
            bool present;
            string[] result = GetDataROIDArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static string[] GetDataROIDArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDataROIDArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first dataObject value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, or null if the tag is not present.</returns>
        public static IDataObject GetDataObjectValue(IDataObject dataObject, uint tag, out bool present)
        {
            IDataObject result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                // Only the first item is returned. Use GetDataObjectArrayValue to get all items of
                // a sequence.
                IDataObject[] results = accessor.GetDataObject(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first dataObject value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static IDataObject GetDataObjectValue(IDataObject dataObject, uint tag, IDataObject def)
        {
            bool present;
            IDataObject result = GetDataObjectValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first dataObject value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, or null if the tag is not present.</returns>
        public static IDataObject GetDataObjectValue(this IDataObject dataObject, uint tag)
        {
            // Also an extension method. A missing tag gives null, the same as a null first item.
            return GetDataObjectValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag, out bool present)
        {
            IDataObject[] result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                result = accessor.GetDataObject(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        ///<param name="def">the default value</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag, IDataObject[] def)
        {
            bool present;
            IDataObject[] result = GetDataObjectArrayValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }
            return result;
        }

        /// <summary>
        /// Get the dataROID[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The value of the specified tag, can be null if the tag is not present.</returns>
        public static IDataObject[] GetDataObjectArrayValue(IDataObject dataObject, uint tag)
        {
            return GetDataObjectArrayValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the first BulkData value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The first value of the specified tag, can be null.</returns>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag, out bool present)
        {
            IBulkData result = null;
            present = false;
            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                IBulkData[] results = accessor.GetBulkData(tag);
                if (results != null && 0 < results.Length)
                {
                    result = results[0];
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Get the first value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="def">the default value</param>
        /// <returns>The first value of the specified tag, or 0 The tag has no values.</returns>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag, IBulkData def)
        {
            bool present;
            IBulkData result = GetBulkDataValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Get the first BulkData value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <returns>The first value of the specified tag, can be null.</returns>
        public static IBulkData GetBulkDataValue(IDataObject dataObject, uint tag)
        {
            return GetBulkDataValue(dataObject, tag, null);
        }

        /// <summary>
        /// Get the byte[] value for the specified tag.
        /// </summary>
        /// <param name="dataObject">The IDataObject to check.</param>
        /// <param name="tag">The required tag.</param>
        /// <param name="present">Indicates if the tag is present or not</param>
        /// <returns>The value of the specified tag</returns>
        public static byte[] GetByteArrayForBinaryValue(IDataObject dataObject, uint tag, out bool present)
        {
            byte[] result = null;
            present = false;

            if (dataObject != null)
            {
                IDataObjectReadAccess accessor = (IDataObjectReadAccess)dataObject;
                // Reads through the same GetByte call as GetByteArrayValue. The binary-only
                // marking is applied on the write side, in SetByteArrayForBinaryValue.
                result = accessor.GetByte(tag);
                if (result != null)
                {
                    present = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a byte array for a byte array that is in binary only form.
        /// This method is needed for when the byte array consists of binary data only.
        ///  This is because without this method it is not possible to distinguish between a UTF8 string and binary data.
        /// </summary>
        /// <param name="dataObject"> IDataObject object.</param>
        /// <param name="tag">Tag for the attribute whoose value is needed.</param>
        /// <param name="def">the default value</param>
        /// <returns>byte array with the hex string value.</returns>
        public static byte[] GetByteArrayForBinaryValue(IDataObject dataObject, uint tag, byte[] def)
        {
            bool present;
            byte[] result = GetByteArrayForBinaryValue(dataObject, tag, out present);
            if (!present)
            {
                result = def;
            }

            return result;
        }

        /// <summary>
        /// Gets a byte array for a byte array that is in binary only form.
        /// This method is needed for when the byte array consists of binary data only.
        ///  This is because without this method it is not possible to distinguish between a UTF8 string and binary data.
        /// </summary>
        /// <param name="dataObject">IDataObject object.</param>
        /// <param name="tag">Tag for the attribute whoose value is needed.</param>
        /// <returns>byte array with the hex string value.</returns>
        public static byte[] GetByteArrayForBinaryValue(IDataObject dataObject, uint tag)
        {
            return GetByteArrayForBinaryValue(dataObject, tag, null);
        }

        /// <summary>
        /// Set the byte[] attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetByteArrayValue(IDataObject dataObject, uint tag, byte[] attrValue)
        {
            if (dataObject != null)
            {
                // The cast throws InvalidCastException when the object does not implement
                // IDataObjectWriteAccess. A null object is ignored and nothing is written.
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetByte(tag, DefConstants.PMSVRByteArray, -1, attrValue);
            }
        }

        /// <summary>
        /// Set the short attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetInt16Value(IDataObject dataObject, uint tag, short attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // The single value is stored as a one-element array with the scalar kind. That
                // element is what the single-value getters read back as element 0.
                writer.SetInt16(tag, DefConstants.PMSVRInt16, DicomVRSignedShort,
                    new short[] { attrValue });
            }
        }

        /// <summary>
        /// Set the short array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetInt16ArrayValue(IDataObject dataObject, uint tag, short[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetInt16(tag, DefConstants.PMSVRInt16Array, DicomVRSignedShort,
                    attrValue);
            }
        }

        /// <summary>
        /// Set the ushort attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetUInt16Value(IDataObject dataObject, uint tag, ushort attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // The scalar is wrapped in a one-element array, so GetUInt16Value reads it back as
                // element 0.
                writer.SetUInt16(tag, DefConstants.PMSVRUInt16, DefConstants.DataVRUShort, new ushort[] { attrValue });
            }
        }

        /// <summary>
        /// Set the ushort array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetUInt16ArrayValue(IDataObject dataObject, uint tag, ushort[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetUInt16(tag, DefConstants.PMSVRUInt16Array, DefConstants.DataVRUShort, attrValue);
            }
        }


        /// <summary>
        /// Set the int attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetInt32Value(IDataObject dataObject, uint tag, int attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // A one-element array with the Int32 kind; GetInt32Value and GetIntegerValue read
                // it back as element 0.
                writer.SetInt32(tag, DefConstants.PMSVRInt32, DicomVRSignedLong, new int[] { attrValue });
            }
        }

        /// <summary>
        /// Set the int attribute value as an integer string PMSVR.
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetIntegerStringValue(IDataObject dataObject, uint tag, int attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // This uses the same Int32 kind as SetInt32Value; only the DICOM VR differs. So
                // GetInt32Value reads the value back the same way.
                writer.SetInt32(tag, DefConstants.PMSVRInt32, DefConstants.DataVRIntegerString, new int[] { attrValue });
            }
        }

        /// <summary>
        /// Set the int array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetInt32ArrayValue(IDataObject dataObject, uint tag, int[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetInt32(tag, DefConstants.PMSVRInt32Array, DicomVRSignedLong, attrValue);
            }
        }

        /// <summary>
        /// Set the int array attribute value as an integer string PMSVR.
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetIntegerStringArrayValue(IDataObject dataObject, uint tag, int[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // This uses the same Int32 array kind as SetInt32ArrayValue; only the DICOM VR
                // differs.
                writer.SetInt32(tag, DefConstants.PMSVRInt32Array, DefConstants.DataVRIntegerString, attrValue);
            }
        }

        /// <summary>
        /// Set the Uint attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetUInt32Value(IDataObject dataObject, uint tag, uint attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetUInt32(tag, DefConstants.PMSVRUInt32, DefConstants.DataVRUnsignedLong,
                    new uint[] { attrValue });
            }
        }

        /// <summary>
        /// Set the Uint array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetUInt32(tag, DefConstants.PMSVRUInt32Array, DefConstants.DataVRUnsignedLong, attrValue);
            }
        }

        /// <summary>
        /// Set the uint array attribute value specifieng the date vr
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <param name="dicomVR">The dicom value representation of the attribute</param>
        public static void SetUInt32ArrayValue(IDataObject dataObject, uint tag, uint[] attrValue, int dicomVR)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // The caller picks the DICOM VR here. The overload without dicomVR always uses
                // DataVRUnsignedLong.
                writer.SetUInt32(tag, DefConstants.PMSVRUInt32Array, dicomVR, attrValue);
            }
        }

        /// <summary>
        /// Set the Float attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetSingleValue(IDataObject dataObject, uint tag, float attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetSingle(tag, DefConstants.PMSVRSingle, DefConstants.DataVRFloatingPointSingle,
                    new float[] { attrValue });
            }
        }

        /// <summary>
        /// Set the Int64 attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <remarks>
        /// the latest dictionary loader has no int64 as valid pmsVR:
        /// no further development/support for this type as inside CIM the data is 
        /// converted to SINGLE values.
        /// in order to make it available this method can be used to set a long valueArray, but the
        /// dataObject.SetAttributeNoValue(uint tag, int pmsVR, int dicomVR) function can not be used to
        /// set the undefined value.
        /// </remarks>
        public static void SetInt64Value(IDataObject dataObject, uint tag, long attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetInt64(tag, DefConstants.PMSVRInt64, DefConstants.DataVRUndefined, new long[] { attrValue});
            }
        }

        /// <summary>
        /// Set the Int64 array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <remarks>
        /// the latest dictionary loader has no int64 as valid pmsVR:
        /// no further development/support for this type as inside CIM the data is 
        /// converted to SINGLE values.
        /// in order to make it available this method can be used to set a long valueArray, but the
        /// dataObject.SetAttributeNoValue(uint tag, int pmsVR, int dicomVR) function can not be used to
        /// set the undefined values.
        /// </remarks>
        public static void SetInt64ArrayValue(IDataObject dataObject, uint tag, long[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetInt64(tag, DefConstants.PMSVRInt64Array, DefConstants.DataVRUndefined, attrValue);
            }
        }

        /// <summary>
        /// Set the Float array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetSingleArrayValue(IDataObject dataObject, uint tag, float[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetSingle(tag, DefConstants.PMSVRSingleArray, DefConstants.DataVRFloatingPointSingle,
                    attrValue);
            }
        }

        /// <summary>
        /// Set the Double attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDoubleValue(IDataObject dataObject, uint tag, double attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetDouble(tag, DefConstants.PMSVRDouble, DefConstants.DataVRFloatingPointDouble,
                    new double[] { attrValue });
            }
        }

        /// <summary>
        /// Set the Double array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDoubleArrayValue(IDataObject dataObject, uint tag, double[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetDouble(tag, DefConstants.PMSVRDoubleArray, DefConstants.DataVRFloatingPointDouble, attrValue);
            }
        }

        /// <summary>
        /// Set the Double attribute as string value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDoubleStringValue(IDataObject dataObject, uint tag, double attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // This uses the same Double kind as SetDoubleValue; only the DICOM VR differs, so
                // GetDoubleValue reads it back unchanged.
                writer.SetDouble(tag, DefConstants.PMSVRDouble, DefConstants.DataVRDecimalString,
                    new double[] { attrValue });
            }
        }

        /// <summary>
        /// Set the Double array attribute as string value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDoubleStringArrayValue(IDataObject dataObject, uint tag, double[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // This uses the same double array kind as SetDoubleArrayValue, with the decimal
                // string DICOM VR.
                writer.SetDouble(tag, DefConstants.PMSVRDoubleArray, DefConstants.DataVRDecimalString, attrValue);
            }
        }

        /// <summary>
        /// Set the String attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetStringValue(IDataObject dataObject, uint tag, string attrValue)
        {
            // The overload without a VR passes DataVRUndefined.
            SetStringValue(dataObject, tag, attrValue, DefConstants.DataVRUndefined);
        }

        /// <summary>
        /// Set the String attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <param name="dicomVR">VR of attribute.</param>
        public static void SetStringValue(IDataObject dataObject, uint tag, string attrValue, int dicomVR)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // A null value clears the attribute to no value through SetAttributeNoValue, with
                // DataVRUndefined; the given dicomVR is not used. If the object does not implement
                // IDataObjectAttributeModify, a null value writes nothing and the old value stays.
                if (attrValue != null)
                {
                    writer.SetString(tag, DefConstants.PMSVRString, dicomVR, new string[] { attrValue });
                }
                else
                {
                    IDataObjectAttributeModify modDO = dataObject as IDataObjectAttributeModify;
                    if (modDO != null)
                    {
                        modDO.SetAttributeNoValue(tag, DefConstants.PMSVRString, DefConstants.DataVRUndefined);
                    }
                }
            }
        }

        /// <summary>
        /// Set the String array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetStringArrayValue(IDataObject dataObject, uint tag, string[] attrValue)
        {
            SetStringArrayValue(dataObject, tag, attrValue, DefConstants.DataVRUndefined);
        }

        /// <summary>
        /// Set the String array attribute value. Also sets the dicom VR
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <param name="dicomVr">The dicom value representation</param>
        public static void SetStringArrayValue(IDataObject dataObject, uint tag, string[] attrValue, int dicomVr)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // A null array goes straight to SetString; the no-value path of the single-value
                // setter is not used here.
                writer.SetString(tag, DefConstants.PMSVRStringArray, dicomVr, attrValue);
            }
        }


        /// <summary>
        /// Set the DataROID attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDataROIDValue(IDataObject dataObject, uint tag, string attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // A null value takes the no-value path, as in SetStringValue. An object without
                // IDataObjectAttributeModify keeps its old value.
                if (attrValue != null)
                {
                    writer.SetDataROID(tag, DefConstants.PMSVRDataROID, DefConstants.DataVRUndefined,
                        new string[] { attrValue });
                }
                else
                {
                    IDataObjectAttributeModify modDO = dataObject as IDataObjectAttributeModify;
                    if (modDO != null)
                    {
                        modDO.SetAttributeNoValue(tag, DefConstants.PMSVRDataROID, DefConstants.DataVRUndefined);
                    }
                }
            }
        }

        /// <summary>
        /// Set the DataROID array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDataROIDArrayValue(IDataObject dataObject, uint tag, string[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                writer.SetDataROID(tag, DefConstants.PMSVRDataROIDArray, DefConstants.DataVRUndefined, attrValue);
            }
        }

        /// <summary>
        /// Set the DataObject attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDataObjectValue(IDataObject dataObject, uint tag, IDataObject attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                if (attrValue != null)
                {
                    // A non-null value is written as a sequence of items with one element. The
                    // null path marks the attribute with no value and DataVRUndefined instead.
                    writer.SetDataObject(tag, DefConstants.PMSVRDataObject, DefConstants.DataVRSequenceOfItems,
                        new IDataObject[] { attrValue });
                }
                else
                {
                    IDataObjectAttributeModify modDO = dataObject as IDataObjectAttributeModify;
                    if (modDO != null)
                    {
                        modDO.SetAttributeNoValue(tag, DefConstants.PMSVRDataObject, DefConstants.DataVRUndefined);
                    }
                }
            }
        }

        /// <summary>
        /// Set the DataObject array attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetDataObjectArrayValue(IDataObject dataObject, uint tag, IDataObject[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                // The array goes to SetDataObject as given, with the sequence-of-items VR.
                writer.SetDataObject(tag, DefConstants.PMSVRDataObjectArray, DefConstants.DataVRSequenceOfItems,
                    attrValue);
            }
        }


        /// <summary>
        /// Set the BulkData attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        /// <param name="dicomVr">The dicom value representation.</param>
        public static void SetBulkDataValue(IDataObject dataObject, uint tag, IBulkData attrValue, int dicomVr)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess writer = (IDataObjectWriteAccess)dataObject;
                if (attrValue != null)
                {
                    // The dicomVr argument is used only for a non-null value. The null path always
                    // passes DataVRUndefined.
                    writer.SetBulkData(tag, DefConstants.PMSVRBulkData, dicomVr, new IBulkData[] { attrValue });
                }
                else
                {
                    IDataObjectAttributeModify modDO = dataObject as IDataObjectAttributeModify;
                    if (modDO != null)
                    {
                        modDO.SetAttributeNoValue(tag, DefConstants.PMSVRBulkData, DefConstants.DataVRUndefined);
                    }
                }
            }
        }

        /// <summary>
        /// Set the BulkData attribute value
        /// </summary>
        /// <param name="dataObject">The object containing the attribute</param>
        /// <param name="tag">The attribute tag</param>
        /// <param name="attrValue">The value to set</param>
        public static void SetBulkDataValue(IDataObject dataObject, uint tag, IBulkData attrValue)
        {
            // The overload without a VR passes DataVRUndefined.
            SetBulkDataValue(dataObject, tag, attrValue, DefConstants.DataVRUndefined);
        }


        /// <summary>
        /// Sets the ByteArray as a byte array that is in binary only form.
        /// This method is needed for when the byte array consists of binary data only.
        /// This is because without this method it is not possible to distinguish between a UTF8 string and binary data.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <param name="tag"></param>
        /// <param name="attrValue"> must contain the binary data</param>
        public static void SetByteArrayForBinaryValue(IDataObject dataObject, uint tag, byte[] attrValue)
        {
            if (dataObject != null)
            {
                IDataObjectWriteAccess dow = (IDataObjectWriteAccess)dataObject;
                // Only this setter writes the binary-only byte kind. SetByteArrayValue writes the
                // plain byte array kind for the same bytes.
                dow.SetByte(tag,
                            DefConstants.PMSVRByteArrayBinaryOnly,
                            DefConstants.DataVRUndefined,
                            attrValue);
            }
        }

        /// <summary>
        /// Retrieve the DicomVR for a certain attribute
        /// </summary>
        /// <param name="dataObject">The dataObject for which the attribute value should be retrieved</param>
        /// <param name="tag">The attribute tag</param>
        /// <returns>The dicom representation</returns>
        public static int GetDicomValueRepresentation(IDataObject dataObject, uint tag)
        {
            int result = DefConstants.DataVRUndefined;
            // Any exception from the lookup is swallowed. The result keeps DataVRUndefined unless
            // the lookup had already written to the out variable before it threw.
            try
            {
                AttributeInfoUtil.GetStoredDicomVR(dataObject, tag, out result);
            }
            catch (Exception)
            {

            }
            return result;
        }


        /// <summary>
        /// Get the PMS Representation for the specified tag
        /// </summary>
        /// <param name="dataObject">The data storage object</param>
        /// <param name="tag">The tag to get the representation from.</param>
        /// <returns>An int representing the representation.</returns>
        public static int GetPMSValueRepresentation(IDataObject dataObject, uint tag)
        {
            int Result = DefConstants.PMSVRUndefined;

            // The same guard applies to the PMS kind. GetValue and the nested tag search call
            // GetStoredPmsVR without it, so exceptions from the lookup propagate there.
            try
            {
                AttributeInfoUtil.GetStoredPmsVR(dataObject, tag, out Result);
            }
            catch (Exception)
            {

            }

            return Result;
        }
    }
}
