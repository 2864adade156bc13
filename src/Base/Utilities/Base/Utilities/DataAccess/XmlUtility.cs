using System;
using System.Xml;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// This Class is used to add the hex precision to incomming xml values
	/// </summary>
	public class HexConversionExecutor : IXMLContextExecutor
	{
		/// <summary>
		/// Element e.g. "PIIM:Tag"
		/// </summary>
		string elementName;
		/// <summary>
		/// amount of symbols
		/// </summary>
		uint space;


		/// <summary>
		/// Needs to be called before DataObjectStream.AsXml
		/// Needs an element name (e.g. PIIM:Tag) and the number of hex signs (in 4 steps)
		/// </summary>
		/// <param name="name">Name of the element (e.g. "PIIM:Tag")</param>
		/// <param name="input">Number of hex symbols in steps of 4</param>
		public HexConversionExecutor(string name, uint input)
		{
			elementName = name;
			space      = input;
			
		}

		/// <summary>
		/// Receives an xmlDoc and adds hex number based on the input above to an element
		/// </summary>
		/// <param name="xmlDoc"> XML document containing an element</param>
		public void Execute(XmlDocument xmlDoc)
		{
			int               i;
			// With space 8 the pattern is "0x{0:X8}", so 32 becomes "0x00000020". The precision is
			// a minimum; longer values are not cut.
			string            stringSpace = "0x{0:X" + space.ToString() + "}";

			XmlNodeList       tmpNodeList;
			XmlNode           tmpNode;


			tmpNodeList = xmlDoc.GetElementsByTagName(elementName);
			for (i = 0; i < tmpNodeList.Count; i++)
			{
				// Each matched element's first child must hold decimal text that fits in a uint.
				// An empty element throws NullReferenceException, and non-numeric or too large
				// text throws. Running Execute twice fails, because the values are then already
				// hex.
				tmpNode = tmpNodeList[i].FirstChild;
				tmpNode.Value = String.Format(stringSpace, System.Convert.ToUInt32(tmpNode.Value));
			}

			//Add to XML Document that HexConversion is needed on the client side
			XmlProcessingInstruction piElement = xmlDoc.CreateProcessingInstruction("OpenEyeDataObjectStreamer", "Name=\"" + elementName + "\" Precision=\"" + space.ToString() + "\"");
			// Placed before the root element so the instruction precedes it. Each call adds
			// another one.
			xmlDoc.InsertBefore(piElement, xmlDoc.DocumentElement);
		}

	}
}
