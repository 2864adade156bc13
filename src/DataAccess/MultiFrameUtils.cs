using System;
using System.Collections;
using System.Globalization;

using Zentevik.EvvaVex.Private.Base.Utilities;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;

using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using Zentevik.EvvaVex.Public.Interfaces.Miscellaneous;
using Zentevik.EvvaVex.Public.Types;
using Zentevik.EvvaVex.Public.Utilities;


namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Utility methods for multi-frame images, enhanced spectroscopy and volume sets
	/// </summary>
	public static class MultiFrameUtils
	{
		/// <summary>
		/// Tests if the dataObject passed is an MF Image.
		/// </summary>
		/// <param name="dataObject">the dataobject to be tested</param>
		/// <returns>result of the test</returns>
		public static bool IsMultiFrameImage(IDataObject dataObject)
		{
            return dataObject != null && dataObject.IsKindOfType("MFImage");
		}
		/// <summary>
		/// Tests if the object definition passed is an MF Image or any super class of MFImage
		/// </summary>
		/// <param name="objectDefinition">the object definition to be tested</param>
		/// <returns>result of the test</returns>
		public static bool IsMultiFrameImage(IDataObjectTypeDefinition objectDefinition)
		{
		    // Walks up the Super chain, so a type derived from MFImage also counts. The name
		    // comparison ignores case.
		    while (objectDefinition != null)
		    {
		        if (String.Compare(objectDefinition.Name, "MFIMAGE", true) == 0)
		        {
		            return true;
		        }
		        objectDefinition = objectDefinition.Super;
		    }
		    return false;
		}
		/// <summary>
		/// Tests if the object type passed is an MF Image
		/// </summary>
		/// <param name="objectType">the objectType to be tested</param>
		/// <param name="dataDictionary">the dataDictionary to use for the test</param>
		/// <returns>result of the test</returns>
		public static bool IsMultiFrameImage(string objectType, IDataDictionary dataDictionary)
		{
			// dataDictionary must not be null here. Only IsVolumeSet substitutes a default
			// dictionary.
			IDataObjectTypeDefinition objDef = dataDictionary.GetObjectTypeDefinition(objectType);
			if (objDef == null)
			{
				// For an unknown type, null or "FOREIGN" gives false and any other name throws
				// NotPresentException. Unlike IsEnhancedSpectroscopy and IsVolumeSet, this
				// overload does not consult supportForeignObjects.
				if (objectType == null || String.Compare(objectType, "FOREIGN", true, CultureInfo.InvariantCulture) == 0)
				{
					// This is the default case in patient history, where no IDataObject is given as input. ObjectType is described to be "Foreign" if unknown when returned.
					return false;
				}
				throw new NotPresentException("Unknown objectType:" + objectType);
			}

			return IsMultiFrameImage(objDef);
		}
		/// <summary>
		/// Returns the NumberOfFrames of a dataobject or zero if the object is not a MultiFrameImage
		/// </summary>
		/// <param name="dataObject">The dataObject</param>
		/// <param name="isMultiFrame">If it is a multiFrame image</param>
		/// <returns>the NumberOfFrames of a dataobject or zero if the object is not a MultiFrameImage</returns>
		public static int GetNrOfFrames(IDataObject dataObject,bool isMultiFrame)
		{
			int nrOfFrames = 0;
			// A non-multi-frame object gives 0. A multi-frame object without the frame count
			// attribute counts as one frame.
			if (isMultiFrame)
			{
				nrOfFrames = 1;
				if (dataObject.HasAttribute(0x00280008u))
				{
					nrOfFrames = DAIUtil.GetIntegerValue(dataObject, DAIDictionaryUtil.DICOMDictionary, 0x00280008u);
				}
			}
			return nrOfFrames;
		}
		/// <summary>
		/// Returns the NrOfSFImages of a dataobject or zero if the object is not a MultiFrameImage
		/// </summary>
		/// <param name="dataObject">The dataObject</param>
		/// <param name="isMultiFrame">If it is a multiFrame image</param>
		/// <returns>the NrOfSFImages of a dataobject or zero if the object is not a MultiFrameImage</returns>
		public static int GetNrOfSFImages(IHierarchicalDataObject dataObject,bool isMultiFrame)
		{
			int nrOfSFImages = 0;
			if (isMultiFrame)
			{
				// The count comes from the MR multi-frame sequence item on the parent, not from
				// the object itself. It is the same tag that AddMFImageObjectSequence writes, and
				// the unsigned value is cast to int. If the attribute is missing, the result is 0.
				IDataObject parentObject = (IDataObject)dataObject.Parent;
				IDataObject mrMRMFSeqAttr=(IDataObject)DAIUtil.GetAttributeValue(parentObject, ComponentTags.MRMRMultiFrameSequence);
				IUInt32 att =(IUInt32)DAIUtil.GetAttributeValue(mrMRMFSeqAttr, 0x10011010u);
				if (att != null)
				{
					nrOfSFImages = (int)att.Value;
				}
			}
			return nrOfSFImages;
		}
		/// <summary>
		/// Returns the size of the volume definition dataObject
		/// </summary>
		/// <param name="volumeDef">The volume definition dataObject</param>
		/// <param name="bulkIsMust"></param>
		/// <returns>the size of the volume definition dataObject</returns>
		public static int GetVolumeDefinitionSize(IDataObject volumeDef, bool bulkIsMust)
		{
			// When bulkIsMust is true, a definition without the 0x200110FF attribute counts as
			// size 0. Example: 10 frames of 131072 bytes each give 1310720.
			if (bulkIsMust == false || volumeDef.HasAttribute(0x200110FFu) == true) //volumeDef has Bulk Attribute 
			{
				int nrOfFrames = DAIUtil.GetIntegerValue(volumeDef, 0x200170A6u);
				int frameSize  = GetFrameSize(volumeDef);
				return nrOfFrames * frameSize;
			}
			return 0;
		}
		/// <summary>
		/// Returns the Size of the volume set sequence of the volume set 
		/// </summary>
		/// <param name="volumeSet">The volumeset dataObject that contains the VolumeSet Sequence</param>
		/// <param name="bulkIsMust"></param>
		/// <returns>the Size of the volume set sequence of the volume set</returns>
		public static int GetVolumeSetSize(IHierarchicalDataObject volumeSet, bool bulkIsMust)
		{
			IDataObject currentVolumeDef;
			int volumeSetSize = 0;// Size of a volume set: the sum of the size of all its volume definition. 

			IList volumeDefList = volumeSet.Children;			

			// A null child list gives 0. Children that are not IDataObject are skipped.
			if (volumeDefList != null)  //could be null, if we stored by Type var ID
			{
				for (int i = 0; i < volumeDefList.Count; i++)
				{
					currentVolumeDef = volumeDefList[i] as IDataObject;  // this is now a containment not a reference
					if (currentVolumeDef != null)
					{
						volumeSetSize += GetVolumeDefinitionSize(currentVolumeDef, bulkIsMust);
					}
				}
			}
			return volumeSetSize;
		}
		/// <summary>
		/// Gets the FrameSize of a MultiframeImage
		/// </summary>
		/// <param name="composite">Composite object that lead to a Multiframe image</param>
		/// <returns>The FrameSize</returns>
		public static int GetFrameSize(IDataObject composite)
		{
			try
			{
				int Columns = DAIUtil.GetIntegerValue(composite,DAIDictionaryUtil.DICOMDictionary,0x00280010u) & 0xffff;
				int Rows = DAIUtil.GetIntegerValue(composite,DAIDictionaryUtil.DICOMDictionary,0x00280011u) & 0xffff;
				int BitsAllocated = DAIUtil.GetIntegerValue(composite,DAIDictionaryUtil.DICOMDictionary,0x00280100u) & 0xffff;
				string PhotometricInterpretation = DAIUtil.GetStringValue(composite,0x00280004u);
				// This branch uses twice the rows, plus one when the row count is odd, with whole
				// bytes per sample, and it does not read SamplesPerPixel. Example: Columns 256,
				// Rows 3 and BitsAllocated 8 give 256 * 7 * 1 = 1792.
				if (PhotometricInterpretation !=null && string.Compare(PhotometricInterpretation, "YBR_FULL_422", true, CultureInfo.InvariantCulture) == 0)
				{
					//Weird case
					int rowCount = Rows*2 + (Rows %2==1?1:0);
					return Columns * rowCount *(BitsAllocated/8);
				}
				int SamplesPerPixel = DAIUtil.GetIntegerValue(composite, DAIDictionaryUtil.DICOMDictionary, 0x00280002u) & 0xffff;
				// The product is computed in int before dividing by 8.0, and the result is rounded
				// up so a partial trailing byte counts. Example: 3 * 3 * 12 bits * 1 sample / 8 =
				// 13.5, which becomes 14 bytes.
				double size = (Columns * Rows * BitsAllocated * SamplesPerPixel) / 8.0;
				return (int)System.Math.Ceiling(size);
			}
			catch(NotPresentException e)
			{
				Log.LogNonRecoverableError(LogEvent.multiframeUtil,"Required attribute to calculte frame size is not present",e);
				throw new FailException("Required attribute to calculte frame size is not present",e);
			}
		}
		/// <summary>
		/// Gets the FrameSize of Enhanced Spectroscopy
		/// </summary>
		/// <param name="composite">Composite object that lead to a Multiframe image</param>
		/// <returns>The FrameSize</returns>
		public static int GetSpectroscopyFrameSize(IDataObject composite)
		{
			// GetNrOfVoxels already multiplies by the frame count, so dividing by it again gives
			// the bytes of one frame. Example: 16 * 16 * 3 voxels * 4096 / 3 = 1048576. If the
			// frame count reads as 0, GetNrOfVoxels, evaluated first, throws before the division.
			return GetNrOfVoxels(composite) * GetVoxelSize(composite) / GetNrOfFrames(composite , true);
		}

        /// <summary>
        /// Returns null for a null object and also for an empty sequence. A missing sequence throws
        /// InConstraintException.
        /// </summary>
        public static IList GenerateSFImages(IDataObject bigImageObject)
        {
            if (bigImageObject == null)
            {
                return null;
            }
            // The cast requires the sequence value to be an IDataObjectArray. Any other type
            // throws InvalidCastException.
            IDataObjectArray mrMRMFSeqAttr = (IDataObjectArray)DAIUtil.GetAttributeValue(bigImageObject, ComponentTags.MRMRMultiFrameSequence);
            if (mrMRMFSeqAttr == null)
            {
                Log.LogNonRecoverableError(LogEvent.multiframeUtil, "EMR Object doesn't contain MR MultiFrame Sequence");
                throw new InConstraintException("EMR Object doesn't contain MR MultiFrame Sequence");
            }
            OrderedCollection sfImageObjectList = null;
            int element = mrMRMFSeqAttr.NrOfElements;
            if (element > 0)
            {
                sfImageObjectList = new OrderedCollection();
                for (int i = 0; i < element; i++)
                {
                    IDataObject dataObject = mrMRMFSeqAttr[i];
                    sfImageObjectList.Add(dataObject);
                }
            }
            return sfImageObjectList;
        }

        /// <summary>
        /// Does nothing if the series already has the MR multi-frame sequence. Otherwise it adds a
        /// single MFImageObject item that holds the UID and the image count.
        /// </summary>
        public static void AddMFImageObjectSequence(IDataObject seriesObject, string mfSOPInstanceUID, short nrSFImageObjects, IDataDictionary dataDictionary)
        {
            IDataAttributeValue tempAttr = DAIUtil.GetAttributeValue(seriesObject, ComponentTags.MRMRMultiFrameSequence);
            if (tempAttr == null)
            {
                if (mfSOPInstanceUID == null)
                {
                    IDataDictionary configDictionary = DAIDictionaryUtil.ConfigDictionary;
                    // A fresh UID is generated when the caller passes none.
                    mfSOPInstanceUID = DicomUIDGenerator.DicomUID;
                }

                IBroker broker = Broker.GetBroker("PMS_DICOM");
                // create emr transfer syntax info object and set the attributes in seriesobject
                IDataObject mrMRMFObject = (IDataObject)broker.CreateInstance("IDataObject");
                ((IPkgDataObject)mrMRMFObject).Init("MFImageObject", dataDictionary);
                ((IDataObjectWriteAccess)mrMRMFObject).SetString(0x00080018u, ValueRepresentation.UI, AttributeValueType.String, new String[] { mfSOPInstanceUID });
                ((IDataObjectWriteAccess)mrMRMFObject).SetUInt32(0x10011010u, ValueRepresentation.UL, AttributeValueType.UInt32, new uint[] { (uint)nrSFImageObjects });
                ((IDataObjectAttributeModify)seriesObject).SetAttributeValue(ComponentTags.MRMRMultiFrameSequence, ValueRepresentation.SQ, AttributeValueType.DataObject, (IDataAttributeValue)mrMRMFObject);
            }
        }
        /// <summary>
        /// Gets the definition of the Frame data object. That is: if object definition
        /// represents an object that can have signal data the definition of its SFImage or
        /// Volume Definition are returned. If the passed definition represents any of
        /// these two it is returned.
        /// </summary>
        /// <param name="imageObjectDefinition">An object definition</param>
        /// <returns>the definition of the Frame data object,
        ///	or null if the object cannot have signal data defined under it</returns>
        public static string GetFrameObjectType(IDataObjectTypeDefinition imageObjectDefinition)
        {
            // Returns null unless the type or one of its ancestors is MFImage,
            // EnhancedSpectroscopy or VolumeSet.
            if (!IsMultiFrameImage(imageObjectDefinition) && !IsEnhancedSpectroscopy(imageObjectDefinition) && !IsVolumeSet(imageObjectDefinition))
            {
                return null;//this is the meaning for object passed without children. i.e. not MultiFrame obj or SFImage
            }
            String frameObjectType = null;
            IList children = imageObjectDefinition.Children;
            int nrChildren = children.Count;
            // A definition without child types falls back to the nearest ancestor that has
            // children. If none has any, the result is null.
            if (nrChildren < 1)
            {
                IDataObjectTypeDefinition tmpdef = imageObjectDefinition.Super;
                while (tmpdef != null && nrChildren < 1)
                {
                    children = tmpdef.Children;
                    nrChildren = children.Count;
                    tmpdef = tmpdef.Super;
                }
            }
            if (nrChildren >= 1)
            {
                //MFImage has one children: MR Multi-frame Sequence
                //EnhancedSpectroscopy has one children: VolumeSet
                IDataObjectTypeDefinition frameObjectDef = (IDataObjectTypeDefinition)children[0];
                frameObjectType = frameObjectDef.Name;
            }
            return frameObjectType;
        }

        /// <summary>
        /// Tests if the dataObject passed is an Enhanced Spectroscopy image.
        /// </summary>
        /// <param name="dataObject">the dataobject to be tested</param>
        /// <returns>result of the test</returns>
        public static bool IsEnhancedSpectroscopy(IDataObject dataObject)
        {
            return dataObject != null && dataObject.IsKindOfType("EnhancedSpectroscopy");
        }

        /// <summary>
        /// Tests if the object definition passed is an Enahnced Spectroscopy image or any 
        /// super class of Enahnced Spectroscopy
        /// </summary>
        /// <param name="objectDefinition">the object definition to be tested</param>
        /// <returns>result of the test</returns>
        public static bool IsEnhancedSpectroscopy(IDataObjectTypeDefinition objectDefinition)
        {
            while (objectDefinition != null)
            {
                if (String.Compare(objectDefinition.Name, "ENHANCEDSPECTROSCOPY", true) == 0)
                {
                    return true;
                }
                objectDefinition = objectDefinition.Super;
            }
            return false;
        }

        /// <summary>
        /// Tests if the object type passed is an Enhanced Spectroscopy
        /// </summary>
        /// <param name="objectType">the objectType to be tested</param>
        /// <param name="dataDictionary">the dataDictionary to use for the test</param>
        /// <returns>result of the test</returns>
        public static bool IsEnhancedSpectroscopy(string objectType, IDataDictionary dataDictionary)
        {
            IDataObjectTypeDefinition objDef = dataDictionary.GetObjectTypeDefinition(objectType);
            if (objDef == null)
            {
                // Unlike IsMultiFrameImage, a null or "FOREIGN" type gives false only when the
                // root setting supportForeignObjects is true. By default, and for any other
                // unknown name, this throws NotPresentException.
                if (objectType == null || String.Compare(objectType, "FOREIGN", true, CultureInfo.InvariantCulture) == 0)
                {
                    if (Wall.RootGetBoolean("supportForeignObjects", false))
                    {
                        return false;
                    }
                }
                throw new NotPresentException("Unknown objectType:" + objectType);
            }
            return IsEnhancedSpectroscopy(objDef);
        }

        /// <summary>
        /// Tests if the dataObject passed is an Volume Set image.
        /// </summary>
        /// <param name="dataObject">the dataobject to be tested</param>
        /// <returns>result of the test</returns>
        public static bool IsVolumeSet(IDataObject dataObject)
        {
            return dataObject != null && dataObject.IsKindOfType("VolumeSet");
        }

        /// <summary>
        /// Tests if the object definition passed is an VolumeSet or any super class of VolumeSet.
        /// Note: This assumes that VolumeSet or any obj:classkind name does not change.
        /// </summary>
        /// <param name="objectDefinition">the object definition to be tested</param>
        /// <returns>result of the test</returns>
        public static bool IsVolumeSet(IDataObjectTypeDefinition objectDefinition)
        {
            while (objectDefinition != null)
            {
                // The comparison ignores case, so "VOLUMESET" matches as well.
                if (String.Compare(objectDefinition.Name, "VolumeSet", true) == 0)
                {
                    return true;
                }
                objectDefinition = objectDefinition.Super;
            }
            return false;
        }

        /// <summary>
        /// Tests if the object type passed is a VolumeSet
        /// </summary>
        /// <param name="objectType">the objectType to be tested</param>
        /// <param name="dataDictionary">the dataDictionary to use for the test</param>
        /// <returns>result of the test</returns>
        public static bool IsVolumeSet(string objectType, IDataDictionary dataDictionary)
        {
            // A null dictionary falls back to CompleteMultiDictionary. The other overloads need a
            // non-null dictionary.
            if (dataDictionary == null)
            {
                dataDictionary = DAIDictionaryUtil.CompleteMultiDictionary;
            }
            IDataObjectTypeDefinition objDef = dataDictionary.GetObjectTypeDefinition(objectType);
            if (objDef == null)
            {
                if (objectType == null || String.Compare(objectType, "FOREIGN", true, CultureInfo.InvariantCulture) == 0)
                {
                    if (Wall.RootGetBoolean("supportForeignObjects", false))
                    {
                        return false;
                    }
                }
                throw new NotPresentException("Unknown objectType:" + objectType);
            }
            return IsVolumeSet(objDef);
        }
        /// <summary>
        /// Returns the VoxelSize of EnhancedSpectroscopy
        /// </summary>
        /// <param name="composite">Composite object that lead to a Enhanced Spectroscopy image</param>
        /// <returns>The VoxelSize</returns>
        public static int GetVoxelSize(IDataObject composite)
        {
            int SpectroscopyAcquisitionDataColumns = DAIUtil.GetIntegerValue(composite, DAIDictionaryUtil.DICOMDictionary, 0x00289001u);
            int spectroscopyAcquisitionPointsPerDataVector = DAIUtil.GetIntegerValue(composite, DAIDictionaryUtil.DICOMDictionary, 0x00289002u);
            string spectroscopyAcquisitionDataType = DAIUtil.GetStringValue(composite, 0x00289108u);
            // Each point is a 4-byte float, and a complex point counts twice. Example: 1 column *
            // 1024 points, complex, gives 1 * 1024 * 2 * 4 = 8192 bytes.
            int voxelSize = SpectroscopyAcquisitionDataColumns * spectroscopyAcquisitionPointsPerDataVector;
            // The data type attribute must be present, because ToUpper is called on it directly.
            if (spectroscopyAcquisitionDataType.ToUpper().Equals("COMPLEX"))
            {
                voxelSize *= 2;
            }
            voxelSize *= 4;//float
            // A zero in columns or points makes the size 0, which is logged and thrown as
            // FailException.
            if (voxelSize == 0)
            {
                String errorStr = "Required attributes to calculate voxel size is not present";
                Log.LogNonRecoverableError(LogEvent.multiframeUtil, errorStr);
                throw new FailException(errorStr);
            }
            return voxelSize;
        }
        /// <summary>
        /// Returns the number of VoxelSize of EnhancedSpectroscopy
        /// </summary>
        /// <param name="dataObject">Composite object that lead to a Enhanced Spectroscopy image</param>
        /// <returns>The NrOfVoxels</returns>
        public static int GetNrOfVoxels(IDataObject dataObject)
        {
            int columns = DAIUtil.GetIntegerValue(dataObject, DAIDictionaryUtil.DICOMDictionary, 0x00280010u) & 0xffff;
            int rows = DAIUtil.GetIntegerValue(dataObject, DAIDictionaryUtil.DICOMDictionary, 0x00280011u) & 0xffff;
            int nrOfFrames = DAIUtil.GetIntegerValue(dataObject, DAIDictionaryUtil.DICOMDictionary, 0x00280008u); //No of voxels are per frame volume 
            // Example: 16 columns * 16 rows * 3 frames = 768 voxels. A zero in any factor is
            // logged and thrown as FailException.
            int nrOfVoxels = columns * rows * nrOfFrames; 
            if (nrOfVoxels == 0)
            {
                String errorStr = "Required attributee to calculate number of voxels are not present";
                Log.LogNonRecoverableError(LogEvent.multiframeUtil, errorStr);
                throw new FailException(errorStr);
            }
            return nrOfVoxels;
        }

    }

}
