/*
 * Declares the callback shape for handing a DataObjectProxy instance to a handler that returns
 * nothing.
 */
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataAccessChain;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Control;
using Zentevik.EvvaVex.Public.InformationModels;
using Zentevik.EvvaVex.Public.Exceptions.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Exceptions.DataAccess.Control;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{ 
    /// <summary>
    /// Internal, so code outside this assembly cannot see this delegate type by default.
    /// </summary>
    internal delegate void DataObjectProxyEventHandler(DataObjectProxy obj);
}
