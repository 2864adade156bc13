using IDataObject = Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject.IDataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Config
{
    /// <summary>
    /// Utility functions for getting various information about transfer settings
    /// </summary>
    public static class TransferSettingsUtil
    {
        /// <summary>
        /// check DDicom repository type or not
        /// </summary>
        /// <param name="configurationObject">IDataObject</param>
        /// <returns>IsDICOMRepository</returns>
        public static bool IsDICOMRepository(IDataObject configurationObject)
        {
            bool result = false;

            // A null configuration object is not treated as an error; it simply yields false.
            if (configurationObject != null)
            {
                // Any one of these fixed type names counts as a DICOM repository, and checking
                // stops at the first match. A new DICOM repository type returns false unless its
                // name is added here.
                result = configurationObject.IsKindOfType("DICOMRepository") ||
                         configurationObject.IsKindOfType("DICOMFileRepository") ||
                         configurationObject.IsKindOfType("DICOMRemovableMediaRepository") ||
                         configurationObject.IsKindOfType("DICOMUSBRepository") ||
                         configurationObject.IsKindOfType("DICOMMODRepository") ||
                         configurationObject.IsKindOfType("DICOMNetworkRepository");
            }

            return result;
        }

        /// <summary>
        /// check if an object is a Processed image repository type or not
        /// </summary>
        /// <param name="configurationObject">IDataObject</param>
        /// <returns>IsProcessedImageRepository</returns>
        public static bool IsProcessedImageRepository(IDataObject configurationObject)
        {
            bool result = false;

            // As above, null yields false rather than throwing.
            if (configurationObject != null)
            {
                result = configurationObject.IsKindOfType("ImageFileFormatRepository") ;
            }

            return result;
        }
    }
}
