using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
	/// <summary>
	/// Access to DICOMComposition configuration for constructing DICOM Composition objects
	/// </summary>
	public class ConfigDICOMCompositionAccess : Interfaces.Config.Setting.IConfigDICOMCompositionAccess
	{
        /// <summary>
        /// Init may succeed only once, and both getters throw until it has run.
        /// </summary>
        private IDataObject composedObject = null;
        private bool initialized = false;
        
        /// <summary>
        /// Initialization of composed object.
        /// </summary>
        public virtual void Init(IDataObject composedObj)
        {
            // A second Init always throws, even with the same object, so the composed object
            // cannot be replaced once set.
            if (initialized)
                throw new FailException("OBJECT_ALREADY_INITIALIZED");

            composedObject = composedObj;
            initialized = true;
        }
        
        /// <summary>
        /// Gets the <see cref="IDataObject"/> describing the configuration of how a dataobject should be converted to be stored in a DICOM object.
        /// </summary>
        /// <param name="objectConversionType">Object type </param>
        /// <returns><see cref="IDataObject"/> not null</returns>
        public virtual IDataObject GetObjectConversionForStore(string objectConversionType)
        {
            if (!initialized)
                throw new FailException("Object Not Initialized");

            // Store and retrieve share one lookup and differ only in the attribute tag they read
            // from the composed object.
            return GetObjectConversionType(0x30011078u, objectConversionType);
        }

        /// <summary>
        /// Gets the <see cref="IDataObject"/> describing the configuration of how a dataobject should be converted when retrieved from a DICOM object.
        /// </summary>
        /// <param name="objectConversionType">Object type </param>
        /// <returns><see cref="IDataObject"/> not null</returns>
        public virtual IDataObject GetObjectConversionForRetrieve(string objectConversionType)
        {
            if (!initialized)
                throw new FailException("Object Not Initialized");

            return GetObjectConversionType(0x30011079u, objectConversionType);
        }

        /// <summary>
        /// Returns the first entry whose type matches, or null after a warning when the attribute,
        /// the entry array or a matching entry is absent.
        /// </summary>
        private IDataObject GetObjectConversionType(uint tag, string objectType)
        {
            IDataObject retVal = null;
            IDataObject objectConversions = (IDataObject)composedObject.GetAttributeValue(tag);
            if (objectConversions != null)
            {
                IDataObjectArray objectConversionTypes = (IDataObjectArray)objectConversions.GetAttributeValue(DICOMObject.ObjectConversionEntry);
                int noElements = 0;
                // A missing entry array counts as zero entries, so it ends in the same warning as
                // no match.
                if (objectConversionTypes != null)
                    noElements = objectConversionTypes.NrOfElements;
                for (int i = 0; i < noElements; i++)
                {
                    //get string representation of object type
                    string objectTypeConfigValue = DAIUtil.GetStringValue(objectConversionTypes[i], DICOMObject.ObjectConversionType);
                    // Matching ignores case under the invariant culture, so "Image" and "IMAGE"
                    // hit the same entry. Entries without a type are skipped, and with duplicates
                    // the first one wins.
                    if ((objectTypeConfigValue != null) && (string.Compare(objectTypeConfigValue, objectType, true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                    {
                        retVal = (IDataObject)objectConversionTypes[i];
                        break;
                    }
                }
            }

            if (retVal == null)
                Log.LogWarning(LogEvent.missingConfig, "The object conversions for " + objectType + " is not configured");

            return retVal;
        }
    }
}
