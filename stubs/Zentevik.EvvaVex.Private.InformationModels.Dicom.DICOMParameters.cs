// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters
{
    /// <summary>How images are processed when transferred between PIIM and DICOM.</summary>
    public enum PIIM2DICOMProcessingMode
    {
        dicomTo99Standard = 0,
        dicomTo99ExtendedSpecial = 1,
        dicomTo2000Standard = 2,
        dicomTo2000Extended = 3,
        dicomTo2000ExtendedSpecial = 4,
        dicomToSC = 5,
        toDicom99Standard = 6,
        toDicom99ExtendedSpecial = 7,
        toDicom2000Standard = 8,
        toDicom2000Extended = 9,
        toDicom2000Special = 10,
        pIimToSC = 11,
        convertToProcessedImage = 12,
        dicomToProcessedPixelData = 13,
    }
}
