/*
 * Holds a name and value pair that XMLWriter writes as name="value", escaping the value. Both
 * parts are fixed at construction and exposed read-only.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Class for XMLAttributes.
	/// </summary>
	public class XMLAttribute
	{
		#region private members
		private string name;
		private string attributeValue;
		#endregion

		#region public methods and properties
		public virtual string Name
		{
			get {return name;}
		}
		public virtual string Value
		{
			get {return attributeValue;}
		}

		public XMLAttribute(string theName, string theValue)
		{
			name = theName;
			attributeValue = theValue;
		}
		#endregion
	}
}
