/*
 * Keeps a sorted table of attribute tags that AnonymizeAttribute reports as needing anonymization,
 * and turns patient information into text for logging. The static constructor sorts the table
 * once, so every later lookup can use a binary search. Each AnonymizePatientInfoForDeployment
 * overload makes the same choice. Null input gives "NULL". Otherwise LogPatientInfo, read again on
 * every call, picks between wrapping the info in an "AnonymizationInfo { ... }" block and
 * replacing it with "{Filtered}".
 */
using System;
using System.Text;
using System.Collections;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
public static class PatientAnonymization
{
  /// <summary>
  /// Filled and sorted by the static constructor; AnonymizeAttribute depends on its sorted order.
  /// </summary>
  private static uint[] dicomAnonymizedAttributes = null;
  private static string anonymizationInfoOpenBrace   = "AnonymizationInfo {";
  private static string anonymizationInfoCloseBrace  = "}";
  private static string anonymizedPatientInfoString  = "{Filtered}";
  private static string nullStringUpper  = "NULL";

  static PatientAnonymization()
  {
    // Initialize some data used in the Anonymization routine and later used in the parser
    dicomAnonymizedAttributes = new uint[]
    {
                          524308U,
                          524368U,
                          524416U,
                          524417U,
                          524432U,
                          524434U,
                          524436U,
                          528400U,
                          528432U,
                          528446U,
                          528448U,
                          528456U,
                          528464U,
                          528480U,
                          528496U,
                          528512U,
                          532753U,
                          1048592U,
                          1048624U,
                          1048626U,
                          1048640U,
                          1052672U,
                          1052673U,
                          1052688U,
                          1052704U,
                          1052720U,
                          1052816U,
                          1057120U,
                          1057152U,
                          1057200U,
                          1064960U,
                          1576960U,
                          1577008U,
                          2097168U,
                          2097234U,
                          2097664U,
                          2113536U,
                          4194933U,
                          8913200U,
                          1048608U,
                          2097165U,
                          2097166U,
                          524312U,
                          1052736U,
                          1057108U
    };
		// The literal list is not in ascending order, and Array.BinarySearch gives undefined
		// results on unsorted input, so this sort must stay after the fill.
		System.Array.Sort(dicomAnonymizedAttributes);
  }

  /// <summary>
  /// Returns the shared sorted array itself, so callers must treat it as read-only or
  /// AnonymizeAttribute's lookups can go wrong.
  /// </summary>
  public static uint[] DicomAnonymizedAttributes
  {
    get
    {
      return dicomAnonymizedAttributes;
    }
  }

  public static bool AnonymizeAttribute(uint currentAttribute)
  {
    // BinarySearch returns the index when the tag is found and a negative bitwise complement
    // otherwise, so any result above -1 means the tag is in the table.
    bool returnValue = System.Array.BinarySearch(dicomAnonymizedAttributes, currentAttribute) > -1;
    return returnValue;
  }

  /// <summary>
  /// For a string argument, C# overload resolution prefers this exact-type overload over the
  /// IEnumerable one, so a string is written whole rather than character by character. Example with
  /// logging on: "abc" becomes "AnonymizationInfo {", eol, "abc", eol, "}".
  /// </summary>
  public static string AnonymizePatientInfoForDeployment(string thePatientInfo)
  {
    if(thePatientInfo != null)
    {
      if(LogPatientInfo == true)
      {
        StringBuilder info = new StringBuilder(anonymizationInfoOpenBrace);
        info.Append(SystemConstants.eol);
        info.Append(thePatientInfo);
        info.Append(SystemConstants.eol);
        info.Append(anonymizationInfoCloseBrace);
        return info.ToString();
      }
      else
      {
        return anonymizedPatientInfoString;
      }
    }
    else
    {
      return nullStringUpper;
    }
  }

	public static string AnonymizePatientInfoForDeployment(IDataAttributeValue thePatientInfo)
	{
    if(thePatientInfo != null)
    {
      if(LogPatientInfo == true)
      {
        StringBuilder info = new StringBuilder(anonymizationInfoOpenBrace);
        info.Append(SystemConstants.eol);
        info.Append(thePatientInfo);
        info.Append(SystemConstants.eol);
        info.Append(anonymizationInfoCloseBrace);
        return info.ToString();
      }
      else
      {
        return anonymizedPatientInfoString;
      }
    }
    else
    {
      return nullStringUpper;
    }
	}

  /// <summary>
  /// Anonymise method to anonymise @thePatientInfo if @thePatientInfo is not null and having characters and else present null
  /// </summary>
	public static string AnonymizePatientInfoForDeployment(IDataROIDArray thePatientInfo)
	{
    if(thePatientInfo != null)
    {
      if(LogPatientInfo == true)
      {
        StringBuilder info = new StringBuilder(anonymizationInfoOpenBrace);
        info.Append(SystemConstants.eol);
        // arrayLen holds the last index, so a separator follows every element but the last: three
        // elements give "a, b, c". Zero elements make arrayLen -1 and skip the loop, which leaves
        // only the braces and line ends.
        for(int i = 0, arrayLen = thePatientInfo.NrOfElements - 1; i <= arrayLen; ++i)
        {
          info.Append(thePatientInfo[i]);
          if(i < arrayLen)
          {
            info.Append(", ");
          }
        }
        info.Append(SystemConstants.eol);
        info.Append(anonymizationInfoCloseBrace);
        return info.ToString();
      }
      else
      {
        return anonymizedPatientInfoString;
      }
    }
    else
    {
      return nullStringUpper;
    }
	}

	public static string AnonymizePatientInfoForDeployment(IEnumerable thePatientInfo)
	{
    if (thePatientInfo != null)
    {
      if (LogPatientInfo == true)
      {
        StringBuilder info = new StringBuilder(anonymizationInfoOpenBrace);
        info.Append(SystemConstants.eol);
		// Used in search frame work in case of customised search attributes, patient info would be list of customised search attributes
		foreach (object thePatientInfoItem in thePatientInfo)
		{
		  // AppendLine ends every item with Environment.NewLine, so the last item is followed by
		  // that line end and then by eol before the brace. Each item must be non-null, since
		  // ToString is called on it.
		  info.AppendLine(thePatientInfoItem.ToString());
		}
        info.Append(SystemConstants.eol);
        info.Append(anonymizationInfoCloseBrace);
        return info.ToString();
      }
      else
      {
        return anonymizedPatientInfoString;
      }
    }
    else
    {
      return nullStringUpper;
    }
  }

  /// <summary>
  /// Gets a value indicating whether through process configuration(if LogEvent.ePHIXOR1 != LogEvent.ePHIXOR2) 
  /// or through backdoor try to log patient info.
  /// </summary>
  /// <value>
  /// <c>true</c> if [log patient info]; otherwise, <c>false</c>.
  /// </value>
	public static bool LogPatientInfo
	{
		get
		{
      // True when exactly one of the two ePHIXOR switches is on, or whenever
      // SystemConstants.BackDoors is set. With both switches on or both off and no BackDoors,
      // patient info is filtered.
      return LogEvent.ePHIXOR1.IsOn != LogEvent.ePHIXOR2.IsOn || SystemConstants.BackDoors;
		}
	}
}
}
