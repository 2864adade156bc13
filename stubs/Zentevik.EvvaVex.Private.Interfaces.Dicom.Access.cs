// Stand-in for the platform assembly that holds namespace Zentevik.EvvaVex.Private.Interfaces.Dicom.Access:
// only the members this library calls, declared in the shape its callers use.
using System;

namespace Zentevik.EvvaVex.Private.Interfaces.Dicom.Access
{
    public partial interface IDICOMAssociateDescriptor
    {
    }

}
