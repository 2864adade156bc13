using System;
using System.Collections;

using Zentevik.EvvaVex.Private.Interfaces.Utilities.Collections;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Collections;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.Dictionary;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Query;

using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Config.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Config;
using Zentevik.EvvaVex.Private.Interfaces.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities;

using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject.Collections;
using System.Collections.Generic;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Utility like functions on DataObjects / DataAttributes to improve readability.
	/// These functions return nothing as they change the provided DataObject.
	/// </summary>
	[ControlledByTqt("This private class/interface will become public. Breaking changes need review by TQT.")]
    public static class DAIUpdateUtil
    {
		/// <summary>
		/// Tag written by AddNestedTypeAttributeToDataObject to hold a nested object's Type string.
		/// If it is already present, the type is not written again.
		/// </summary>
		private const uint PmsNestedTypeTag = 0x200110C1;

		#region DataObject update

        /// <summary>
        /// Removes the attribute represented by the specified tag from a data object.
        /// </summary>
        /// <param name="dataObject">The DataObject to remove the attribute from.</param>
        /// <param name="tag">The tag ID of the attribute to remove.</param>
		public static void RemoveDataAttribute(IDataObject dataObject, uint tag)
        {
            // A null data object is ignored without an error.
            if (dataObject != null)
            {
                dataObject.RemoveTag(tag);
            }
        }

        #region Move Data Attribute functions

        /// <summary>
        /// Move a data attribute from 1 DataObject to another
        /// </summary>
        /// <param name="tag">The tag ID of the attribute</param>
        /// <param name="fromDataObject">The DataObject containing the value</param>
        /// <param name="toDataObject">The Dataobject where the value should be</param>
		public static void MoveDataAttribute(uint tag, IDataObject fromDataObject, IDataObject toDataObject)
        {
            // Same tag on both sides, and the source attribute is always removed.
            DataObjectToolkit.MoveDataAttribute(tag, fromDataObject, tag, toDataObject, true);
        }


        /// <summary>
        /// Move a data attribute from 1 DataObject to another
        /// </summary>
        /// <param name="fromTag">The tag ID of the attribute in the source DataObject</param>
        /// <param name="fromDataObject">The DataObject containing the value</param>
        /// <param name="toTag">The tag ID of the attribute in the destination DataObject</param>
        /// <param name="toDataObject">The Dataobject where the value should be</param>
		/// <param name="removeOriginal">Indicates if the original attribute is to be removed from the source DataObject</param>
		public static void MoveDataAttribute(uint fromTag, IDataObject fromDataObject,
		    uint toTag, IDataObject toDataObject, bool removeOriginal)
        {
            DataObjectToolkit.MoveDataAttribute(fromTag, fromDataObject, toTag, toDataObject, removeOriginal);
        }


        /// <summary>
        /// Moves all data attributes from 1 DataObject to another, removing the source DataObject attributes
        /// </summary>
        /// <param name="fromDataObject">The source DataObject to move</param>
        /// <param name="toDataObject">The destination DataObject</param>
        public static void MoveAllAttributes(IDataObject fromDataObject, IDataObject toDataObject)
        {
            MoveAllAttributes(fromDataObject, toDataObject, true);
        }


        /// <summary>
        /// Moves all data attributes from 1 DataObject to another
        /// </summary>
        /// <param name="fromDataObject">The source DataObject to move</param>
        /// <param name="toDataObject">The destination DataObject</param>
        /// <param name="removeOriginal">Indicates if the original attribute is to be removed from the source DataObject</param>
		public static void MoveAllAttributes(IDataObject fromDataObject,
		    IDataObject toDataObject, bool removeOriginal)
		{
			// A null source or destination makes the call do nothing rather than throw.
			if (fromDataObject == null || toDataObject == null)
			{
				return;
			}
			uint[] originalDataObjectAttributeTags = fromDataObject.AttributeTags;
			// With no tags there is nothing to copy, so the capacity is left untouched too.
			if (originalDataObjectAttributeTags == null || originalDataObjectAttributeTags.Length <= 0)
			{
				return;
			}

			int originalDataObjectNumberOfAttributes = originalDataObjectAttributeTags.Length;
			// Sorting makes the attributes get copied in ascending tag order.
			Array.Sort(originalDataObjectAttributeTags);

            // Reserves room once for the existing plus the incoming attributes. For example, 5
            // existing and 3 incoming gives a capacity of 8, even if some tags later overwrite
            // existing ones.
            if (toDataObject is IPkgDataObject)
            {
				((IPkgDataObject)toDataObject).EnsureCapacity(toDataObject.NumberOfAttributes + originalDataObjectNumberOfAttributes);
			}

			for (int i = 0; i < originalDataObjectNumberOfAttributes; i++)
			{
                // The 'as' casts give null when the objects do not implement these access
                // interfaces.
                DataItemsFactoryUtil.CopyAttribute(fromDataObject as IDataObjectReadAccess,
                    toDataObject as IDataObjectWriteAccess, originalDataObjectAttributeTags[i]);
				// Each source tag is removed right after it is copied, so a failure part way
				// leaves the remaining tags in the source.
				if (removeOriginal)
				{
					fromDataObject.RemoveTag(originalDataObjectAttributeTags[i]);
				}
			}
        }
        #endregion

        #region ChangeDataAttributeTag

        /// <summary>
        /// Changes a tag in a data object.
        /// </summary>
        /// <param name="dataObject">The DataObject to where the attribute tag should change.</param>
        /// <param name="originalTag">The tag ID of the attribute</param>
		/// <param name="newTag">The new tag ID of the attribute</param>
	    public static void ChangeDataAttributeTag(IDataObject dataObject, uint originalTag, uint newTag)
	    {
			int representation = -1;
			int nrOfElements = -1;

			// dataObject must not be null. A missing originalTag leaves the object unchanged.
			if (dataObject.HasAttribute(originalTag))
			{
				// The stored representation and element count are reused so that the attribute
				// under newTag keeps its type and size.
				IDataAttribute attribute = AttributeInfoUtil.GetStoredVRInformation(dataObject, originalTag,
				                                                                     out representation, out nrOfElements);
				IDataAttributeValue val = null;

				if (attribute != null)
				{
					val = attribute.Value;
				}
				else
				{
					val = dataObject.GetAttributeValue(originalTag);
				}

                // Removal must come before the set. When newTag equals originalTag, removing
                // afterwards would delete the value just written.
                dataObject.RemoveTag(originalTag);

                if (val == null)
                {
                    // An attribute without a value is recreated without a value, keeping its
                    // representation.
                    dataObject.SetAttributeNoValue(newTag, representation, nrOfElements);
                }
                else
                {
                    dataObject.SetAttributeValue(newTag, representation, nrOfElements, val);
                }
			}
	    }
	    #endregion

    	/// <summary>
		/// Adds the given extended values to the already present PMSDataObjectArray. If the
		/// array attribute is not present (or the atribute is not of type PMSDataObjectArray)
		/// a new attribute is added with the given values.
		/// </summary>
		/// <param name="dataObject">The dataObject</param>
		/// <param name="tag">The tag of the attribute to extend</param>
		/// <param name="extendedValues">The values that wil be added</param>
		public static void ExtendPMSDataObjectArrayValue(IDataObject dataObject, uint tag, IDataObject[] extendedValues)
		{
			// Only DataObjectArrays are processed (but array of 0 and 1 length to support the Isite 2.0 SDK with settable DataObjectArray )
			int extendedObjectCount = extendedValues.Length;
			int totalCount = extendedObjectCount;
			// extendedValues must not be null, since its Length is read above. An existing value
			// that is not an object array is replaced, not extended.
			IDataAttributeValue attributeValue = DataObjectToolkit.GetAttributeValue(dataObject, tag);
			if (attributeValue is IDataObjectArray)
			{
				//get the old values
				int originalCount = attributeValue.NrOfElements;
				totalCount += originalCount;
				// For example, 2 existing and 3 extended objects give 5 slots: originals at 0..1,
				// extended at 2..4.
				IDataObject[] totalValues = new IDataObject[totalCount];
				IDataObject[] originalValues = ((IDataObjectArray)attributeValue).GetElementsRange(0, originalCount - 1);
				originalValues.CopyTo(totalValues, 0);

				extendedValues.CopyTo(totalValues, originalCount);
				dataObject.SetDataObject(tag, (int)RepresentationType.PNArray, -1, totalValues);
			}
			else
			{
				// No array yet, or another kind of value: the attribute then holds only the
				// extended values.
				dataObject.SetDataObject(tag, (int)RepresentationType.PNArray, -1, extendedValues);
			}
        }

        #region RemoveNonDicomAttributes

        /// <summary>
        /// Removes all non-DICOM attributes from the DataObject. Non-DICOM attribute are the attributes with group-ID, that is odd.
        /// </summary>
        /// <param name="dataObject">The dataobject from which the non-DICOM attributes are removed</param>
        public static void RemoveNonDICOMAttributes(IDataObjectModify dataObject)
        {
            // The tag list is taken once, so removing tags inside the loop does not shift the
            // indices being walked.
            IList attributeTags = ((IDataObject)dataObject).AttributeTags;

            int nrOfAttributeTags = attributeTags.Count;
            for (int i = 0; i < nrOfAttributeTags; i++)
            {
                uint dataAttributeTag = (uint)attributeTags[i];
                uint groupId = Tag.GetGroup(dataAttributeTag);
                // An odd group number marks a non-DICOM attribute. For example, group 9 is removed
                // and group 10 is kept.
                if ((groupId & 1) != 0)
                {
                    dataObject.RemoveTag(dataAttributeTag);
                }
                else
                {
                    int representation = -1;

                    // Only kept attributes are examined. Nested objects inside them are cleaned
                    // recursively.
                    IDataAttribute foundAttribute = AttributeInfoUtil.GetStoredPmsVR((IDataObject)dataObject, dataAttributeTag, out representation);

                    if ((representation == (int)RepresentationType.PN) || (representation == (int)RepresentationType.PNArray))
                    {
                        IDataObject[] nestedObjects = null;

                        if (foundAttribute != null)
                        {
                            nestedObjects = foundAttribute.DataObject;
                        }
                        else
                        {
							nestedObjects = dataObject.GetDataObject(dataAttributeTag);
                        }

                        if (nestedObjects != null)
                        {
                            int nrOfNestedObjects = nestedObjects.Length;

                            if (nrOfNestedObjects > 0)
                            {
                                for (int j = 0; j < nestedObjects.Length; j++)
                                {
                                    // Each nested object must implement IDataObjectModify, or the
                                    // cast throws.
                                    DAIUpdateUtil.RemoveNonDICOMAttributes((IDataObjectModify)nestedObjects[j]);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Check for addings nested type attribute.
        /// <remarks />
        /// If dataobject contains pms nested dataobjects, adds attributes for each nested type.
        /// Method to avoid that framework wire the existing DICOM to PMS attribute with same tag;
        /// when getting the IDataObject from wired service (e.g. ImageDisplay).
        /// </summary>
        /// <param name="attribute">The data attribute that may contain nested dataobjects.</param>
        /// <param name="dictionary">The dictionary containing the attribute definition.</param>
		public static void CheckForAddingNestedTypeAttribute(IDataAttribute attribute, IDataDictionary dictionary)
        {
			// Without a dictionary definition, nestedDefinitions stays null. No type tags are then
			// added at this level, but the nested objects are still walked.
			IDataAttributeDefinition attrDef = Dictionary.GetAttributeDefinition(attribute.Tag, dictionary);

			IList nestedDefinitions = null;
			if (attrDef != null)
			{
				nestedDefinitions = attrDef.NestedObjectTypeDefinitions;
			}

            int representation = attribute.PMSRepresentation;
	
            if (representation == (int)RepresentationType.PN)
            {
                AddNestedTypeAttributeToDataObject(attribute.Value as IDataObject, nestedDefinitions, dictionary);
            }
            else if (representation == (int)RepresentationType.PNArray)
            {
                int nrOfDataObjects = attribute.NrOfElements;
                for (int index = 0; index < nrOfDataObjects; index++)
                {
                    // The value is cast to IDataObjectArray for each element.
                    AddNestedTypeAttributeToDataObject(((IDataObjectArray)attribute.Value)[index], nestedDefinitions, dictionary);
                }
            }
        }

        /// <summary>
        /// Add the nested type attribute to the given dataobject.
        /// </summary>
        /// <param name="dataObject">The dataobject with optional nested dataobjects.</param>
        /// <param name="nestedDefinitions">The nested definitions for this dataobject.</param>
        /// <param name="dictionary">The dictionary to use to retrieve the attribute definition.</param>
		private static void AddNestedTypeAttributeToDataObject(IDataObject dataObject, IList nestedDefinitions, IDataDictionary dictionary)
        {
            // A value that is not a data object arrives here as null and is skipped.
            if (dataObject == null)
            {
                return;
            }

			// The type is recorded only when more than one nested type is possible, so a reader
			// can tell which one this is. An existing type tag is never overwritten.
			if ((nestedDefinitions != null) && (nestedDefinitions.Count > 1)
				&& ! dataObject.HasAttribute(PmsNestedTypeTag))
			{
				//This should be the Foregin (DICOM) type
				string theType = dataObject.Type;
				// Objects with no type, or of type FOREIGN in any letter case, get no type tag.
				if (theType == null || string.Compare(theType, "FOREIGN", StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return;
				}
				string[] values = new string[1];
				values[0] = theType;
				// The object must implement IDataObjectWriteAccess, or the cast throws.
				IDataObjectWriteAccess doMod = (IDataObjectWriteAccess)dataObject;
				doMod.SetString(PmsNestedTypeTag, PMSValueRep.String, DICOMValueRep.LO, values);
			}

			// This calls CheckForAddingNestedTypeAttribute, which calls back here, so together
			// they walk the whole nested tree.
			int nrOfAttributes = dataObject.NumberOfAttributes;
			IList attributes = dataObject.Attributes;
			for (int attributeIndex = 0; attributeIndex < nrOfAttributes; attributeIndex++)
			{
				IDataAttribute nestedAttribute = (IDataAttribute)attributes[attributeIndex];
				int rep = nestedAttribute.PMSRepresentation;
				if ((rep == (int)RepresentationType.PN) || (rep == (int)RepresentationType.PNArray))
				{
					CheckForAddingNestedTypeAttribute(nestedAttribute, dictionary);
				}
			}
		}
    }
	#endregion
}
