using Zentevik.EvvaVex.Public.Exceptions.Miscellaneous;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Threading
{
    /// <summary>
    /// Represents the death handler of the application
    /// </summary>
    public delegate void ServerUnreachableHandler();
}
