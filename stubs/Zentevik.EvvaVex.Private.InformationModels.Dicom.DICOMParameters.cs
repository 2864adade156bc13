// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.InformationModels.Dicom.DICOMParameters
{
    /// <summary>Keeps this namespace present; the library imports it.</summary>
    internal static class NamespaceMarker
    {
    }
}
