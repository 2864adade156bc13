using System;

using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;


namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
public static class PresentationStateUtilities
{
	/// <summary>
	/// Determine whether the data object is a Presentation State (PR)
	/// References the following:
	/// o PIM dashData (7.5.2): "Modality-- Type: CS.  Used to distinguish different types of acquisition."
	///																				"<see cref="PrimaryImageObject.Modality"/>" link
	/// o SOP Class (DICOM specific): "...The Modality attribute (0008,0060) is used to denote the type of 
	///													composite SOP Instance from which data is being derived. When a
	///													Presentation State IOD is defined, this value shall be PR."
	/// </summary>
	/// <param name="dataObject"></param>
	/// <returns>true if the object is a Presentation State</returns>
	public static bool IsPresentationStateSeriesObject(IDataObject dataObject)
	{
		string theModality = DAIUtil.GetStringValue(dataObject, PIMConstants.MODALITY_Tag);
		// A missing modality gives false. The comparison ignores case, so a lowercase value still
		// marks a presentation state.
		return (theModality != null && String.Compare(theModality, PIMConstants.PRESENTATIONSTATE_ModalityType, true) == 0);
	}
}
}
