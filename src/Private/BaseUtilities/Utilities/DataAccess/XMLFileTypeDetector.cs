#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Xml;

#endregion

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Utility class detecting the xml type of a given file.
	/// </summary>
	public class XMLFileTypeDetector
	{
		#region Nested Types
		/// <summary>
		/// Enumarates the types of XML files
		/// </summary>
		public enum XMLFileType : int
		{
			/// <summary>
			/// DTD File
			/// </summary>
			DTD, 
			
			/// <summary>
			/// XSD File.
			/// </summary>
			Schema, 
			
			/// <summary>
			/// The type has not been determined.
			/// </summary>
			Unknown
		};
		#endregion

		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		private XMLFileTypeDetector()
		{
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Returns the XML file type of the given XML file. Note that the file referred to in the
		/// URL must be accessible; that is, it must point to a disk, web or FTP location.
		/// </summary>
		/// <param name="url">The URL of the file to examine.</param>
		/// <returns>The type of XML file.</returns>
		public static XMLFileType GetFileType(string url)
		{
			// With no base URI, the reader is created from the stream alone.
			return GetFileType(url, null);
		}

		/// <summary>
		/// Returns the XML file type of the given XML file. Note that the file referred to in the
		/// URL must be accessible; that is, it must point to a disk, web or FTP location.
		/// </summary>
		/// <param name="url">The URL of the file to examine.</param>
		/// <param name="baseUri">The base location for loading related resources.</param>
		/// <returns>The type of XML file.</returns>
		public static XMLFileType GetFileType(string url, string baseUri)
		{
			XMLFileType type = XMLFileType.Unknown;

			// open the file.
			FileStream strm;
			try
			{
				// Only FileNotFoundException maps to Unknown. Other open errors, such as a missing
				// directory or denied access, propagate. CheckXMLFileType closes the stream.
				strm = new FileStream(url, FileMode.Open, FileAccess.Read);
			}
			catch (FileNotFoundException)
			{
				// return unknown if file not found
				return type;
			}

			// use the common function for both schema and string
			return CheckXMLFileType(strm, baseUri);
		}


		/// <summary>
		/// Checks the given XML file to find out whether it is a DTD file or some other
		/// XML file (likely an XML Schema). The function does this by examining the
		/// nodes in the file.
		/// </summary>
		/// <param name="stream">The stream containing the file.</param>
		/// <param name="baseUri">The base location for loading related resources.</param>
		/// <returns>XMLFileType Enum containing file type.</returns>
		/// <exception cref="System.Xml.XmlException">Thrown for all exceptions originating
		/// from the System.Xml.XmlTextReader.</exception>
		private static XMLFileType CheckXMLFileType(System.IO.Stream stream, string baseUri)
		{
			XMLFileType type = XMLFileType.Unknown;

			XmlTextReader reader = null;

			if(baseUri != null)
			{
				// Appends a backslash so the base is treated as a folder. An empty baseUri makes
				// Substring throw ArgumentOutOfRangeException.
				if(baseUri.Substring(baseUri.Length-1, 1) != @"\")
					baseUri = baseUri + @"\";
				reader = new XmlTextReader(baseUri, stream);
			}
			else
			{
				reader = new XmlTextReader(stream);
			}
			// No resolver, so external DTDs and entities are never fetched. Detection uses only
			// the given content.
			reader.XmlResolver = null;

//			the file may be a schema, a dtd and some other things too.
			bool read = true;
			// Stops at the first decisive node. If there is neither a DOCTYPE nor an element with
			// xsi:schemaLocation, the whole document is read and the result is Unknown.
			while(read)
			{
				// must use a try-catch so the file is closed properly.
				try
				{
					// read the next node
					read = reader.Read();
				}
				catch (XmlException)
				{
					// close and rethrow
					reader.Close();
					stream.Close();
					throw;
				}
				
				switch(reader.NodeType)
				{
					// the schema will be the root element
					case XmlNodeType.Element:
						// Checked on every element, not just the root. The lookup uses the literal
						// prefix "xsi", so the same attribute under another prefix is not seen.
						if(reader.GetAttribute("xsi:schemaLocation") != null)
							type = XMLFileType.Schema;
						break;

					// read to the end of the DOCTYPE 
					case XmlNodeType.DocumentType:
						// A DOCTYPE precedes the root element, so a document with both is reported
						// as DTD.
						type = XMLFileType.DTD;
						break;
					default:
						break;
				}
				if(type != XMLFileType.Unknown) break;
			}
			reader.Close();
			stream.Close();
			return type;
		}


		/// <summary>
		/// Returns the XML file type of the given XML string.
		/// </summary>
		/// <param name="xml">The String to examine.</param>
		/// <returns>The type of XML file.</returns>
		public static XMLFileType GetXMLStringType(string xml)
		{
			return GetXMLStringType(xml, null);
		}
		
		
		/// <summary>
		/// Returns the XML file type of the given XML string.
		/// </summary>
		/// <param name="xml">The String to examine.</param>
		/// <param name="baseUri">The base location for loading related resources.</param>
		/// <returns>The type of XML file.</returns>
		public static XMLFileType GetXMLStringType(string xml, string baseUri)
		{
			// ASCII turns each non-ASCII character into '?'. This does not affect the markup being
			// searched for.
			ASCIIEncoding encoding = new ASCIIEncoding();  
			byte[] bytes = encoding.GetBytes(xml);
			MemoryStream stream = new MemoryStream(bytes);
			return CheckXMLFileType(stream, baseUri);
		}
		#endregion
	}
	
}
