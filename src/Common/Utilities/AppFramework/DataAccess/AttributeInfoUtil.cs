using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using System.Collections.Generic;

using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    /// <summary>
    /// This class provides the helper methods to get the pms VR and dicom VR from the DataObject
    /// </summary>
    public static class AttributeInfoUtil
    {
        /// <summary>
        /// This method returns the IDataAttribute associated with the tag, and also the pmsVR and dicomVR
        /// which are stored in the attribute file. This method calls  GetStoredVRInformation() from
        /// DataObjectToolkit.
        /// </summary>
        /// <param name="inObject">
        /// DataObject containing the attribute with the passed tag.
        /// </param>
        /// <param name="pmsVR">
        /// The stored pmsVR value is returned by this API.
        /// </param>
        /// <param name="dicomVR">
        /// The stored dicomVR value is returned by this API.
        /// </param>
        /// <param name="requiredTag">
        /// Tag for which the IDataAttribute needs to be retrieved.
        /// </param>
        /// <returns>
        /// reference to the IDataAttribute corresponding to the requested tag.
        /// null if an attribute with the required tag is not present in the dataobject
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inObject is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttribute"/>
        public static IDataAttribute GetStoredVRInformation(IDataObject inObject, uint requiredTag,
                                                            out int pmsVR, out int dicomVR)
        {
            // There is no argument check here; inObject and requiredTag go to DataObjectToolkit as
            // given.
            return DataObjectToolkit.GetStoredVRInformation(inObject, requiredTag, out pmsVR, out dicomVR);
        }
        /// <summary>
        /// This method returns the attribute definition for the tag passed. The definition is taken from
        /// the data dictionary of the DataObject if available, otherwise from the attribute itself.
        /// </summary>
        /// <param name="inDataObject">
        /// DataObject containing the attribute with the passed tag
        /// </param>
        /// <param name="requiredTag">
        /// Tag for which the attribute definition needs to be retrieved.
        /// </param>
        /// <returns>
        /// reference to the IDataAttributeDefinition corresponding to the requested tag.
        /// null if no definition could be found
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inDataObject is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttributeDefinition"/>
        public static IDataAttributeDefinition GetStoredAttributeDefinition(IDataObject inDataObject,
                                                                    uint requiredTag)
        {
            if (inDataObject == null)
            {
                // This is a plain ArgumentException, as documented above. A catch block written
                // only for ArgumentNullException will not see it, and the other methods in this
                // class throw the same way.
                throw new ArgumentException("Data object can not be null");
            }

            // An object with dictionary access is answered from its dictionary alone. The
            // attribute itself is not consulted, even when the dictionary returns null.
            IDataObjectDictionaryAccess doWithDict = inDataObject as IDataObjectDictionaryAccess;

            IDataAttributeDefinition attrDef = null;

            if (doWithDict != null)
            {
                attrDef = doWithDict.GetAttributeDefinition(requiredTag);
            }
            else
            {
                IDataAttribute attr = inDataObject.GetAttribute(requiredTag);

                // The attribute-based fallback works only for IPkgDataAttribute. Any other
                // attribute type, or no attribute at all, leaves the result null.
                if (attr is IPkgDataAttribute)
                {
                    attrDef = ((IPkgDataAttribute)attr).AttributeDefinition;
                }
            }
            return attrDef;
        }
        /// <summary>
        /// This method retruns the PMS VR in its numeric value.It can be used to get
        /// value of PMS VR in attributes. It also returns the attribute.
        /// </summary>
        /// <param name="inDo">
        /// DataObject containing the attribute with the passed tag
        /// </param>
        /// <param name="tag">
        /// Tag for which the IDataAttribute needs to be retrieved.
        /// </param>
        /// <param name="pmsVR">
        /// The stored pmsVR value is returned by this API
        /// </param>
        /// <returns>
        /// reference to the IDataAttribute corresponding to the requested tag.
        /// null if an attribute with the required tag is not present in the dataobject
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inDo is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttribute"/>
        public static IDataAttribute GetStoredPmsVR(IDataObject inDo, uint tag,
                                                                    out int pmsVR)
        {
            if (inDo == null)
            {
                throw new ArgumentException("Data object can not be null");
            }

            IDataObjectDictionaryAccess doWithDict = inDo as  IDataObjectDictionaryAccess;

            IDataAttribute attr = null;
            // -1 means no VR was found.
            pmsVR = -1;

            // On the dictionary-access path the attribute is never fetched, so null is returned
            // whether or not the tag is present. Callers should read pmsVR rather than the return
            // value.
            if (doWithDict != null)
            {
                pmsVR = doWithDict.GetPMSRepresentation(tag);
            }
            else
            {
                attr = inDo.GetAttribute(tag);
                if (attr != null)
                {
                    pmsVR = attr.PMSRepresentation;
                }
            }
            return attr;
        }
        /// <summary>
        /// This method retruns the DICOM VR in its numeric value.It can be used to get
        /// value of DICOM VR in attributes. It also returns the attribute
        /// </summary>
        /// <param name="inDo">
        /// DataObject containing the attribute with the passed tag
        /// </param>
        /// <param name="tag">
        /// Tag for which the IDataAttribute needs to be retrieved.
        /// </param>
        /// <param name="dicomVR">
        /// The stored dicomVR value is returned by this API
        /// </param>
        /// <returns>
        /// reference to the IDataAttribute corresponding to the requested tag.
        /// null if an attribute with the required tag is not present in the dataobject
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inDo is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttribute"/>
        public static IDataAttribute GetStoredDicomVR(IDataObject inDo, uint tag,
                                                                    out int dicomVR)
        {
            if (inDo == null)
            {
                throw new ArgumentException("Data object can not be null");
            }

            IDataObjectDictionaryAccess doWithDict = inDo as  IDataObjectDictionaryAccess;

            IDataAttribute attr = null;
            // As in GetStoredPmsVR, -1 means no VR was found, and the attribute is returned only
            // on the fallback path below.
            dicomVR = -1;

            if (doWithDict != null)
            {
                dicomVR = doWithDict.GetDICOMRepresentation(tag);
            }
            else
            {
                attr = inDo.GetAttribute(tag);
                if (attr != null)
                {
                    dicomVR = attr.DICOMRepresentation;
                }
            }
            return attr;
        }
        /// <summary>
        /// This method retrieves PMS VR for the tag passed in both stored instance and the dataObject.  
        /// If the stored VRs have no valid value then returns DATA DICTIONARY VRs.
        /// </summary>
        /// <param name="inDo">
        /// DataObject containing the attribute with the passed tag
        /// </param>
        /// <param name="tag">
        /// Tag for which the IDataAttribute needs to be retrieved.
        /// </param>
        /// <param name="dictionary">
        /// Dictionary from which attribute definition should be picked.
        /// </param>
        /// <param name="pmsVR">
        /// The stored pmsVR value is returned by this API
        /// </param>
        /// <returns>
        /// reference to the IDataAttribute corresponding to the requested tag.
        /// null if an attribute with the required tag is not present in the dataobject
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inDo is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttribute"/>
        public static IDataAttribute GetStoredOrDefinedPmsVR(IDataObject inDo, IDataDictionary dictionary,
                                                                            uint tag, out int pmsVR)
        {
            if (inDo == null)
            {
                throw new ArgumentException("Data object can not be null");
            }

            IDataAttribute attr = null;
            pmsVR = -1;

            // Stored values win whenever the object holds the tag, and the dictionary argument is
            // used only when it does not. With the tag absent and no dictionary, pmsVR stays -1
            // and null is returned.
            if (inDo.HasAttribute(tag))
            {
                IDataObjectDictionaryAccess doWithDict = inDo as  IDataObjectDictionaryAccess;

                if (doWithDict != null)
                {
                    pmsVR = doWithDict.GetPMSRepresentation(tag);
                }
                else
                {
                    // The attribute is returned only on this path. Through dictionary access the
                    // return value stays null.
                    attr = inDo.GetAttribute(tag);
                    if (attr != null)
                    {
                        pmsVR = attr.PMSRepresentation;
                    }
                }
            }
            else if (dictionary != null)
            {
                IDataAttributeDefinition attrDef = dictionary.AttributeDefinition[tag];
                // The definition's Representation is taken as the PMS VR. A missing definition
                // gives -1.
                pmsVR = attrDef != null ? attrDef.Representation : -1;
            }

            return attr;
        }
        /// <summary>
        /// This method retrieves Dicom VR for the tag passed in both stored instance and the dataObject.  
        /// If the stored VRs have no valid value then returns DATA DICTIONARY VRs.
        /// </summary>
        /// <param name="inDo">
        /// DataObject containing the attribute with the passed tag
        /// </param>
        /// <param name="tag">
        /// Tag for which the IDataAttribute needs to be retrieved.
        /// </param>
        /// <param name="dictionary">
        /// Dictionary from which attribute definition should be picked.
        /// </param>
        /// <param name="dicomVR">
        /// The stored dicomVR value is returned by this API
        /// </param>
        /// <returns>
        /// reference to the IDataAttribute corresponding to the requested tag.
        /// null if an attribute with the required tag is not present in the dataobject
        /// </returns>
        /// <exception cref="System.ArgumentException">Raised when
        /// <list type="bullet">
        /// <item>inDo is passed as null.</item>
        /// </list>
        /// </exception>
        /// <see cref="IDataAttribute"/>
        public static IDataAttribute GetStoredOrDefinedDicomVR(IDataObject inDo, IDataDictionary dictionary,
                                                                            uint tag, out int dicomVR)
        {
            if (inDo == null)
            {
                throw new ArgumentException("Data object can not be null");
            }

            IDataAttribute attr = null;
            dicomVR = -1;

            // The order matches GetStoredOrDefinedPmsVR: stored values when the tag is present,
            // otherwise the dictionary definition's DICOMRepresentation, otherwise -1.
            if (inDo.HasAttribute(tag))
            {
                IDataObjectDictionaryAccess doWithDict = inDo as  IDataObjectDictionaryAccess;

                if (doWithDict != null)
                {
                    dicomVR = doWithDict.GetDICOMRepresentation(tag);
                }
                else
                {
                    attr = inDo.GetAttribute(tag);
                    if (attr != null)
                    {
                        dicomVR = attr.DICOMRepresentation;
                    }
                }
            }
            else if (dictionary != null)
            {
                IDataAttributeDefinition attrDef = dictionary.AttributeDefinition[tag];
                dicomVR = attrDef != null ? attrDef.DICOMRepresentation : -1;
            }

            return attr;
        }
    }
}
