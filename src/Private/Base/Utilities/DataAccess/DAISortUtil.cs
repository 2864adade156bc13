using System.Collections;
using System.Collections.Generic;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    ////Utility class for sorting and grouping data objects
    /// </summary>
    public static class DAISortUtil
    {

        /// <summary>
        /// Sort an array of data objects based on the comparer
        /// </summary>
        /// <param name="dataObjectArray"></param>
        /// <param name="comparer"></param>
        public static void SortDataObjects(IDataObject[] dataObjectArray, IComparer comparer)
        {
            //Sort the result
            if (comparer != null)
                System.Array.Sort(dataObjectArray, comparer);
        }

        /// <summary>
        /// Sort a list of data objects based on the comparer
        /// </summary>
        /// <param name="dataObjects"></param>
        /// <param name="dictionary"></param>
        /// <param name="tag"></param>
        public static void SortDataObjects(List<IDataObject> dataObjects, IDataDictionary dictionary, uint tag)
        {
            
            // A null dictionary falls back to DAIDictionaryUtil.PIIMDictionary, so callers may
            // pass null to mean the default model.
            if(dictionary == null)
            dictionary = DAIDictionaryUtil.PIIMDictionary;

            // Construct the comparer
            IComparer<IDataObject> comparer = CreateGenericComparer(dictionary, tag);
            // The comparer is null when the tag has no attribute definition in the dictionary.
            // List.Sort then uses the default comparer for IDataObject rather than ordering by the
            // attribute.
            dataObjects.Sort(comparer);
           
        }

        /// <summary>
        /// Create a comparer to be passed to one of the sort or group methods
        ///
        /// This version allows comparing based a particular attribute. In order
        /// to compare, an IDataDictionary is used to convert the type of the
        /// incoming data object into a comparable type.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static IComparer CreateComparer(
            IDataDictionary dictionary,
            uint tag
            )
        {
            // Stays null when the dictionary is null or does not define the tag. Every grouping
            // overload turns a null comparer into a null result.
            IComparer comparer = null;
            if (dictionary != null)
            {
                // The attribute definition supplies the representation. The comparer then reads
                // every object's value as that type, whatever the object's own type is.
                IDataAttributeDefinition definition = dictionary.get_AttributeDefinition(tag);

                if (definition != null)
                {
                    int representation = definition.Representation;
                    comparer = new DataAttributeComparer(tag, representation);
                }
            }

            return comparer;
        }

        /// <summary>
        /// Create a comparer to be passed to one of the sort or group methods
        ///
        /// This version allows comparing based a particular attribute. In order
        /// to compare, an IDataDictionary is used to convert the type of the
        /// incoming data object into a comparable type.
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static IComparer<IDataObject> CreateGenericComparer(
            IDataDictionary dictionary,
            uint tag
            )
        {
            // Same rules as CreateComparer, but typed for List<IDataObject>.Sort. It returns null
            // in the same cases.
            IComparer<IDataObject> comparer = null;
            if (dictionary != null)
            {
                IDataAttributeDefinition definition = dictionary.get_AttributeDefinition(tag);

                if (definition != null)
                {
                    int representation = definition.Representation;
                    comparer = new DataAttributeComparer<IDataObject>(tag, representation);
                }
            }

            return comparer;
        }

        /// <summary>
        /// Groups an array of IDataObjects according to the provided comparer.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer.
        /// </summary>
        /// <param name="dataObjects">an array of objects to be grouped</param>
        /// <param name="comparer">an IComparer instance used to determine how
        /// dataObjects are combined</param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            IDataObject[] dataObjects,
            IComparer comparer
            )
        {
            // The result is null, not an empty list, for null or empty input or a null comparer.
            ArrayList grouped = null;
            if (dataObjects != null && 0 < dataObjects.Length && comparer != null)
            {
                grouped = new ArrayList();
                // Sorts the caller's array in place. The loop depends on this: equal elements must
                // be adjacent so a single pass can split them into runs. Array.Sort is not stable,
                // so the order inside a group is not the input order.
                SortDataObjects(dataObjects, comparer);

                ArrayList currentgroup = null;
                IDataObject previous = null;
                for (int i = 0; i < dataObjects.Length; i++)
                {
                    // Each element is compared only with the one before it. With a consistent
                    // comparer, every member of a run compares equal to the first member.
                    IDataObject current = dataObjects[i];
                    // If this is the first time or a new group begins
                    if (previous == null || comparer.Compare(previous, current) != 0)
                    {
                        // begin a new group
                        currentgroup = new ArrayList();
                        // The outer list holds one ArrayList per run, in sorted order.
                        grouped.Add(currentgroup);
                    }
                    // Add the current child to the current group.
                    currentgroup.Add(current);

                    // Remember previous child to know if a new group is starting.
                    previous = current;

                } // for (int i = 0; i < dataObjects.Length; i++)
            } // if (dataObjects != null && 0 < dataObjects.Length && comparer != null)

            return grouped;
        } // public static ICollection GroupDataObjects(IDataObject[] dataObjects, IComparer comparer)

        /// <summary>
        /// Groups a collection of IDataObjects according to the provided
        /// comparer.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer.
        /// </summary>
        /// <param name="dataObjects">a collection of objects to be grouped
        /// </param>
        /// <param name="comparer">an IComparer instance used to determine how
        /// dataObjects are combined</param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            ICollection dataObjects,
            IComparer comparer
            )
        {
            ICollection grouped = null;
            // Copies into a new array so the sort does not reorder the caller's collection. Every
            // element must be an IDataObject for the copy into the typed array to succeed.
            if (dataObjects != null && 0 < dataObjects.Count)
            {
                IDataObject[] dataObjectsArray = new IDataObject[dataObjects.Count];
                dataObjects.CopyTo(dataObjectsArray, 0);
                // A null comparer is not checked here. The array overload returns null for it.
                grouped = GroupDataObjects(dataObjectsArray, comparer);
            }
            return grouped;
        }

        /// <summary>
        /// Groups a list of IDataObjects according to the provided comparer.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer.
        /// </summary>
        /// <param name="dataObjects">a list of objects to be grouped
        /// </param>
        /// <param name="comparer">an IComparer instance used to determine how
        /// dataObjects are combined</param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            IList<IDataObject> dataObjects,
            IComparer comparer
            )
        {
            ICollection grouped = null;
            if (dataObjects != null && 0 < dataObjects.Count)
            {
                // Copies into a new array so the sort does not reorder the caller's list.
                IDataObject[] dataObjectsArray = new IDataObject[dataObjects.Count];
                for (int i = 0; i < dataObjects.Count; i++)
                {
                    dataObjectsArray[i] = dataObjects[i];
                }
                grouped = GroupDataObjects(dataObjectsArray, comparer);
            }
            return grouped;
        }

        /// <summary>
        /// Groups an array of IDataObjects according to the provided tag and
        /// dictionary.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer.
        /// </summary>
        /// <param name="dataObjects">an array of objects to be grouped</param>
        /// <param name="tag">the tag identifying the data attribute on which
        /// the grouping is performed</param>
        /// <param name="dictionary">an IDataAttributeDictionary instance used
        /// to identify the data type of the tag</param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            IDataObject[] dataObjects,
            IDataDictionary dictionary,
            uint tag
            )
        {
            // Like the other overloads, a null dictionary means DAIDictionaryUtil.PIIMDictionary.
            if(dictionary == null)
            dictionary = DAIDictionaryUtil.PIIMDictionary;

            // An unknown tag gives a null comparer, so the method returns null instead of a single
            // group.
            IComparer comparer = CreateComparer(dictionary, tag);
            return GroupDataObjects(dataObjects, comparer);
        }

        /// <summary>
        /// Groups a list of IDataObjects according to the provided tag and
        /// dictionary.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer.
        /// </summary>
        /// <param name="dataObjects">a list of objects to be grouped</param>
        /// <param name="tag">the tag identifying the data attribute on which
        /// the grouping is performed</param>
        /// <param name="dictionary">an IDataAttributeDictionary instance used
        /// to identify the data type of the tag</param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            IList<IDataObject> dataObjects,
            IDataDictionary dictionary,
            uint tag
            )
        {
            if(dictionary == null)
            dictionary = DAIDictionaryUtil.PIIMDictionary;

            // An unknown tag gives a null comparer, so the method returns null instead of a single
            // group.
            IComparer comparer = CreateComparer(dictionary, tag);
            return GroupDataObjects(dataObjects, comparer);
        }

        /// <summary>
        /// Groups a collection of IDataObjects according to the provided tags
        ///  and dictionary.
        ///
        /// The result is a collection holding a new collection. Each of these
        /// contained collections holds a series of data objects that where
        /// grouped together by the comparer based on the tag that is last
        /// in the array of tags.
        /// </summary>
        /// <param name="dataObjects">a collection of objects to be grouped</param>
        /// <param name="dictionary">an IDataAttributeDictionary instance used
        /// to identify the data type of the tag</param>
        /// <param name="tags">an array of tags identifying the data attribute
        /// on which the grouping is performed. Note that the last tag defines
        /// the last grouping, meaning that it will generate the the collection
        /// of collections, and earlier tags define groupings within the last.
        /// </param>
        /// <returns></returns>
        public static ICollection GroupDataObjects(
            ICollection dataObjects,
            IDataDictionary dictionary,
            uint[] tags
            )
        {
            // Each pass over a tag splits every current group by that tag. The result is a flat
            // list of the finest groups, ordered by the first tag and then by each later tag.
            // Example with tags {A, B} and objects (A=1,B=x), (A=1,B=y), (A=2,B=x): after A there
            // are two groups, [1x,1y] and [2x]. After B there are three, [1x], [1y] and [2x].
            ArrayList grouped = null;
            
            if(dictionary == null)
            dictionary = DAIDictionaryUtil.PIIMDictionary;

            if (dataObjects != null && 0 < dataObjects.Count && tags != null && 0 < tags.Length)
            {
                grouped = new ArrayList();
                // The whole input starts as the single group that the first tag splits.
                grouped.Add(dataObjects);
                // If a tag yields no groups, for example because the dictionary does not define
                // it, regrouped stays null. The loop then stops and the whole result is null.
                for (int i = 0; grouped != null && i < tags.Length; i++)
                {
                    ArrayList regrouped = null;
                    IComparer comparer = CreateComparer(dictionary, tags[i]);
                    foreach (ICollection children in grouped)
                    {
                        // Each child group is copied before it is sorted, so neither the input nor
                        // earlier groups are reordered.
                        ICollection grouped2 = GroupDataObjects(children, comparer);
                        if (grouped2 != null)
                        {
                            if (regrouped == null)
                            {
                                regrouped = new ArrayList();
                            }
                            // AddRange flattens the groups, so the result never nests deeper than
                            // a list of groups.
                            regrouped.AddRange(grouped2);
                        }
                    }
                    grouped = regrouped;
                }
            }
            return grouped;
        }

        /// <summary>
        /// Groups the direct children of dataObject by the tags, following the same rules as the
        /// multi-tag GroupDataObjects. The result is null for a null object or when no tags are
        /// given.
        /// </summary>
        public static ICollection GroupChildrenByTag(
            IHierarchicalDataObject dataObject,
            IDataDictionary dictionary,
            uint[] tags
            )
        {
            ICollection dataObjects = null;
            if (dataObject != null && tags != null && 0 < tags.Length)
            {
                IList children = dataObject.Children;
                // Children is a non-generic IList, so the ICollection overload is used. That
                // overload copies the children, so their order on the parent is not changed.
                dataObjects = GroupDataObjects(children, dictionary, tags);
            }

            return dataObjects;
        }

        /// <summary>
        /// Ordering rules: null sorts before non-null, and a missing attribute sorts before a
        /// present one. Two nulls, or two objects both without the attribute, compare equal.
        /// </summary>
        private static int Compare(IDataObject o1, IDataObject o2, uint tag, int representation)
        {
            int compared = 0;
            if (o1 == null && o2 == null)
            {
                compared = 0;
            }
            else if (o1 == null)
            {
                compared = -1;
            }
            else if (o2 == null)
            {
                compared = 0 + 1;
            }
            else
            {
                bool o1HasAttribute = o1.HasAttribute(tag);
                bool o2HasAttribute = o2.HasAttribute(tag);

                if (!(o1HasAttribute || o2HasAttribute))
                {
                    compared = 0;
                }
                else if (!o1HasAttribute)
                {
                    compared = -1;
                }
                else if (!o2HasAttribute)
                {
                    compared = 0 + 1;
                }
                else
                {
                    // We have an instance of the data object. We could retrieve the
                    // attribute using o1.GetAttributeValue(tag), but this actually
                    // converts pretty much all static representation data types to
                    // managed data types. This eats up heap in a major way.
                    //
                    // Instead, we ask the helpers in DAIUtil to get the attribute.
                    System.IComparable o1value = null;
                    System.IComparable o2value = null;
                    // Both values are read with the same getter, so CompareTo always receives the
                    // same boxed type. Reading them as different types would make CompareTo throw.
                    switch (representation)
                    {
                        case DataAttributeRepresentation.DA_SBIN:
                            {
                                o1value = DAIUtil.GetInt32Value(o1, tag);
                                o2value = DAIUtil.GetInt32Value(o2, tag);
                                break;
                            }
                        case DataAttributeRepresentation.DA_UBIN:
                            {
                                o1value = DAIUtil.GetUInt32Value(o1, tag);
                                o2value = DAIUtil.GetUInt32Value(o2, tag);
                                break;
                            }
                        case DataAttributeRepresentation.DA_SSHORT:
                            {
                                o1value = DAIUtil.GetInt16Value(o1, tag);
                                o2value = DAIUtil.GetInt16Value(o2, tag);
                                break;
                            }
                        case DataAttributeRepresentation.DA_USHORT:
                            {
                                o1value = DAIUtil.GetUInt16Value(o1, tag);
                                o2value = DAIUtil.GetUInt16Value(o2, tag);
                                break;
                            }
                        // String.CompareTo compares using the current culture, so string order can
                        // vary between cultures.
                        case DataAttributeRepresentation.DA_STR:
                            {
                                o1value = DAIUtil.GetStringValue(o1, tag);
                                o2value = DAIUtil.GetStringValue(o2, tag);
                                break;
                            }
                        case DataAttributeRepresentation.DA_FLOAT:
                            {
                                o1value = DAIUtil.GetSingleValue(o1, tag);
                                o2value = DAIUtil.GetSingleValue(o2, tag);
                                break;
                            }
                        case DataAttributeRepresentation.DA_DOUBLE:
                            {
                                o1value = DAIUtil.GetDoubleValue(o1, tag);
                                o2value = DAIUtil.GetDoubleValue(o2, tag);
                                break;
                            }
                        // We don't currently sort these data types
                        case DataAttributeRepresentation.DA_SCHAR:
                        case DataAttributeRepresentation.DA_UCHAR:
                        case DataAttributeRepresentation.DA_COMPLEX:
                        case DataAttributeRepresentation.DA_BINARY_OBJECT:
                        case DataAttributeRepresentation.DA_DEFINED_TERM:
                        // An unsupported representation leaves both values null. All such objects
                        // then compare equal and fall into one group.
                        default:
                            {
                                break;
                            }
                    }

                    // A value the getter could not produce is treated like a missing attribute and
                    // sorts first.
                    if (o1value == null && o2value == null)
                    {
                        compared = 0;
                    }
                    else if (o1value == null)
                    {
                        compared = -1;
                    }
                    else if (o2value == null)
                    {
                        compared = 0 + 1;
                    }
                    else
                    {
                        compared = o1value.CompareTo(o2value);
                    }
                }
            }

            return compared;
        }

        /// <summary>
        /// A comparer for data objects. If both data objects contain the tag,
        /// then it will compare the attribute value of the tag. If neither
        /// contains that tag, this comparer returns '0'; a data object without
        /// the tag is ordered before one that contains it.
        /// </summary>
        private class DataAttributeComparer : IComparer
        {

            /// <summary>
            /// The tag of the attribute to compare
            /// </summary>
            private uint tag;

            /// <summary>
            /// The data attribute representation to which the value of the tag must be converted
            /// </summary>
            private int representation;

            /// <summary>
            /// The tag and representation are fixed at construction, so a comparer instance always
            /// orders by one attribute.
            /// </summary>
            public DataAttributeComparer(uint tag, int representation)
            {
                this.tag = tag;
                this.representation = representation;
            }

            public int Compare(
                object o1,
                object o2
                )
            {
                // An argument that is not an IDataObject becomes null and sorts before every data
                // object.
                IDataObject dataObject1 = o1 as IDataObject;
                IDataObject dataObject2 = o2 as IDataObject;

                return DAISortUtil.Compare(dataObject1, dataObject2, tag, representation);
            }
        }

        /// <summary>
        /// A comparer for data objects. If both data objects contain the tag,
        /// then it will compare the attribute value of the tag. If neither
        /// contains that tag, this comparer returns '0'; a data object without
        /// the tag is ordered before one that contains it.
        /// </summary>
        private class DataAttributeComparer<T> : IComparer<T> where T : IDataObject
        {

            /// <summary>
            /// The tag of the attribute to compare
            /// </summary>
            private uint tag;

            /// <summary>
            /// The data attribute representation to which the value of the tag must be converted
            /// </summary>
            private int representation;

            /// <summary>
            /// Initialize a DataAttributeComparer instance
            /// </summary>
            /// <param name="tag">The tag to compare</param>
            /// <param name="representation">The representation to be used for comparison</param>
            public DataAttributeComparer(uint tag, int representation)
            {
                this.tag = tag;
                this.representation = representation;
            }

            /// <summary>
            /// Compare the two data objects
            /// </summary>
            /// <param name="o1">T</param>
            /// <param name="o2">T</param>
            /// <returns>&lt;0 if the first is smaller than the second
            /// 0 if there is equality
            /// &gt;0 if the first is greater than the second
            /// </returns>
            public int Compare(T o1, T o2)
            {
                return DAISortUtil.Compare(o1, o2, tag, representation);
            }
        }
    }
}
