/*
 * Holds an element name, fixed at construction, that XMLWriter uses to build opening, closing and
 * self-closing tags.
 */
namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Class for XMLElementTypes
	/// </summary>
	public class XMLElementType
	{
		#region private members
		private string name;
		#endregion

		#region public methods and properties
		public virtual string Name
		{
			get {return name;}
		}

		public XMLElementType(string theName)
		{
			name = theName;
		}
		#endregion
	}
}
