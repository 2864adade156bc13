using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;


using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Exceptions.Security.Controlled;
using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;
using Zentevik.EvvaVex.Public.Exceptions.Filing;
using Zentevik.EvvaVex.Public.Interfaces.Log;
namespace Zentevik.EvvaVex.Private.Base.Utilities.Logging
{
}
