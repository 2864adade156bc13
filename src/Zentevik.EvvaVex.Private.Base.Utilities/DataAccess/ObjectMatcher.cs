/*
 * Declares a predicate that decides whether one IDataObject matches, returning true on a match.
 */
using Zentevik.EvvaVex.Public.Exceptions.DataAccess.Control;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
    public delegate bool MatchHandler(IDataObject obj);
}
