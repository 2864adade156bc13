using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataAccessChain;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Control;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{ 
}
