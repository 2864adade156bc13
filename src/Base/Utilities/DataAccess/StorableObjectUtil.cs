using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
public static class StorableObjectUtil
{
  /// <summary>
  /// If StorableObject is an ICheapAccess, this returns FullAccessCheap, otherwise returns true
  /// </summary>
  public static bool IsFullAccessCheap(IStorableObject storableObject)
  {
    // This is also the result when storableObject is null or its repository client is not an
    // ICheapAccess.
    bool result = true; // default
    if (storableObject != null)
    {
      ICheapAccess cheapObject = storableObject.RepositoryClient as ICheapAccess;
      if (cheapObject != null)
      {
        result = cheapObject.FullAccessCheap;
      }
    }
    return result;
  }
}
}
