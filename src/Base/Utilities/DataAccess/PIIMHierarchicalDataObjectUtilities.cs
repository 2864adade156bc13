using System;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
public static class PIIMUtil
{
  /// <summary>
  /// Get the series to which the presentation state is referring to
  /// </summary>
  /// <param name="examination">IHierarchicalDataObject. Examination to which the presentation state will belong
  /// </param>
  /// <param name="presentationState">IHierarchicalDataObject. This represents presentation state object whose 
  /// series object is to be returned 
  /// </param>
  /// <returns>Series hierarchical data object</returns>
  public static IHierarchicalDataObject GetReferencedSeriesByPS(IHierarchicalDataObject examination, IHierarchicalDataObject presentationState)
  {
    // Returns null when the sequence is absent or empty, when its first item has no series UID, or
    // when no series of the examination matches.
    IHierarchicalDataObject currentSeries = null;
    // (0008,1115) Referenced Series Sequence
    IDataObject[] arrayPsReferencedImageSequence = DAIUtil.GetDataObjectArrayValue(presentationState, 0x00081115u);
    if(arrayPsReferencedImageSequence != null && arrayPsReferencedImageSequence.Length > 0)
    {
      // Only the first item is read; any further referenced series are ignored.
      IDataObject  psReferencedIS = arrayPsReferencedImageSequence[0];
      string referencedSeriesInstanceUid = DAIUtil.GetStringValue(psReferencedIS, PIMConstants.PS_ReferencedSeriesInstanceUIDTag);
      if(referencedSeriesInstanceUid != null)
      {
        currentSeries = GetMatchingSeriesInExam(examination, referencedSeriesInstanceUid);
      }
    }
    return currentSeries;
  }

  ///<summary>
  /// This method traverses the hierarchy to find the patient object.
  ///-----------------------------------------------------------------------------
  ///<param name="hdo">the object for which the patient is to be found</param>
  ///<returns>the patient object or null if none is found</returns>
  ///-----------------------------------------------------------------------------
  ///</summary>  
  public static IDataObject GetPatient(IHierarchicalDataObject hdo)
  {
    IDataObject patient = null;

    string typeObject = null;

    if (hdo != null)
      typeObject  = ((IDataObject)hdo).Type.ToUpper(); 
		
    // The starting object is tested first, so a patient passed in is returned itself. Type names
    // compare case-insensitively through ToUpper. If the walk passes the root without finding a
    // patient, the result is null.
    while ((hdo != null) && (!typeObject.Equals("PATIENT")))
    { 
      hdo = hdo.Parent;
      if (hdo != null)
        typeObject  = ((IDataObject)hdo).Type.ToUpper(); 
    }

    if (hdo != null)
      patient = hdo;
    return patient;
  }

  /// <summary>
  /// Get the series in examination whose series instance UID matches the 
  /// series instance UID passed.
  /// </summary>
  /// <param name="examination">Examination object whose children series
  /// are to be verified.</param>
  /// <param name="seriesInstanceUid">Series instance Uid to be verified</param>
  /// <returns>The series object if found else null</returns>
  private static IHierarchicalDataObject GetMatchingSeriesInExam(IHierarchicalDataObject examination, string seriesInstanceUid)
  {
    if(examination == null || seriesInstanceUid == null)
    {
      return null;
    }
    // Anything not of examination kind gives null rather than having its children searched.
    if(((IDataObject)examination).IsKindOfType(PIMConstants.EXAMINATION) == false)
    {
      return null;
    }
    System.Collections.IList currentChildren = examination.Children;
    if (currentChildren == null)
    {
      return null;
    }
    foreach(IHierarchicalDataObject currentSeries in currentChildren)
    {
      string currentSeriesInstanceUid = DAIUtil.GetStringValue(currentSeries, PIMConstants.SERIES_SeriesInstanceUIDTag);
      // This is an exact, case-sensitive string match, and the first matching child wins. Every
      // child is cast to IHierarchicalDataObject.
      if(currentSeriesInstanceUid == seriesInstanceUid)
      {
        return currentSeries;
      }
    }
    return null;
  }
}
}
