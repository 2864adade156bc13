using System.Xml;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// This class is used for DataObjectStreaming and allows to add a namespace
	/// attribute (e.g. xmlns:PIIM)
	/// to the top element of the xml document.
	/// </summary>
	public class NamespaceExecutor : IXMLContextExecutor
	{
		/// <summary>
		/// Name of the added element (e.g. xmlns)
		/// </summary>
		string attName;
		/// <summary>
		/// The namespace of the attribute
		/// </summary>
		string attNamespace;
		/// <summary>
		/// The value of the attribute
		/// </summary>
		string attValue;



		/// <summary>
		/// Create a NamespaceExecutor and pass the name (e.g. "xmlns"), the namespace
		/// and the value (the common value is also PIIM) to this method.
		/// </summary>
		/// <param name="name">Name of the added element (eg "xmlns")</param>
		/// <param name="inputNamespace">Namespace of the attribute</param>
		/// <param name="context">Namespace Value</param>
		public NamespaceExecutor(string name, string inputNamespace, string context)
		{
			// No argument is checked here; a null name surfaces only when Execute calls
			// SetAttribute.
			attName      = name;
			attNamespace = inputNamespace;
			attValue     = context;
		}

		/// <summary>
		/// Create a NamespaceExecutor and pass the name (e.g. "xmlns"),
		/// no namespace is added to the element.
		/// </summary>
		/// <param name="name">Name of the added element (eg "xmlns")</param>
		/// <param name="context">Namespace Value</param>
		public NamespaceExecutor(string name, string context)
		{
			attName = name;
			attNamespace = null;
			attValue = context;
		}


		/// <summary>
		/// Receives an XML document and adds an attribute to the document.
		/// </summary>
		/// <param name="xmlDoc"> XML document containing an element</param>
		public void Execute(XmlDocument xmlDoc)
		{
			// Only null selects the two-argument SetAttribute; an empty namespace string still
			// takes the namespaced form. Either way an existing attribute of the same name is
			// overwritten. A document with no root element throws NullReferenceException.
			if (attNamespace != null)
			{
				xmlDoc.DocumentElement.SetAttribute(attName, attNamespace, attValue);
			}
			else
			{
				xmlDoc.DocumentElement.SetAttribute(attName, attValue);
			}
		}

	}
}
