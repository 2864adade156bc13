using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Exceptions.DataAccess.Control;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataAccessChain;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Control;
using Zentevik.EvvaVex.Public.Exceptions.Dicom;
using Zentevik.EvvaVex.Public.InformationModels;
using Zentevik.EvvaVex.Private.InformationModels.Dicom;
using Zentevik.EvvaVex.Public.Interfaces.RuntimeConfiguration;
namespace Zentevik.EvvaVex.Private.Base.Utilities.Dicom
{
}
