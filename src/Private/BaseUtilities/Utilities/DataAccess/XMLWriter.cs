/*
 * Writes UTF-8 encoded XML text to a stream, starting with an XML declaration as soon as the
 * writer is constructed. Open and Close bracket an element and move the indentation level up and
 * down, so every Open needs a matching Close. Write applies the indentation only to the first text
 * after a line break. Attribute values and element text are escaped before writing.
 */
using System.IO;
using System.Collections;
using System.Text;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;

namespace Zentevik.EvvaVex.Private.Base.Utilities.DataAccess
{
	/// <summary>
	/// Writes indented XML elements and attributes to a stream.
	/// </summary>
	public class XMLWriter
	{
		#region private members
		private int indentationLevel;
		private int indentationStep;
		private System.IO.Stream outputStream;
		/// <summary>
		/// True right after a line break, telling Write to prefix the next text with indentation.
		/// </summary>
		private bool newLineStarted;
		#endregion
		#region constructor
		public XMLWriter(System.IO.Stream theOutputStream)
		{
			outputStream = theOutputStream;
			indentationLevel = 0;
			indentationStep = 4;
			newLineStarted = true;
			this.Writeln("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
		}
		#endregion
		#region private methods
		private void IncreaseIndentation()
		{
			indentationLevel++;
		}
		private void DecreaseIndentation()
		{
			indentationLevel--;
		}
		#endregion

		#region public methods
		public virtual void Write(string s)
		{
			if (s == null) return; // ignore it

			if (newLineStarted)
			{
				newLineStarted = false;
				string indentString = "";
				// Indentation is indentationStep spaces per level: at level 2 with the step of 4,
				// the line gets 8 leading spaces.
				for (int i=0; i<indentationStep; i++)
				{
					indentString += " ";
				}
				for (int i=0; i<indentationLevel; i++)
				{
					s = indentString + s;
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			outputStream.Write(bytes, 0, bytes.Length);
		}
		
		public virtual void Writeln(string s)
		{
			if(s == null) 
			{
				this.Write(SystemConstants.eol);
			}
			else
			{
				// The end-of-line goes into the same Write call, so the indentation check runs
				// once for the line, and newLineStarted is then set for the next line.
				this.Write(s+SystemConstants.eol);
			}
			newLineStarted = true;
		}
		
		public virtual void Writeln()
		{
			this.Write(SystemConstants.eol);
			newLineStarted = true;
		}
		
		public virtual void Open(XMLElementType element)
		{
			this.Open(element, true);
		}
		
		public virtual void Open(XMLElementType element, bool newLine)
		{
			this.Write("<" + element.Name + ">");
			this.IncreaseIndentation();
			if (newLine) this.Writeln();
		}

		// helper function: all elements must look like <elem name="att"...>,
		// which means all attribute lists must look like "name1=val1 name2=val2
		// ...", where there's exactly one space between the values.
		private void WriteAttributes(IList attributes)
		{
			if(attributes == null)
				return;

			int nrAtts = attributes.Count;
			// don't write a space before the first attribute
			bool first = true;
			for(int i1=0; i1<nrAtts; i1++)
			{
				XMLAttribute att = (XMLAttribute)attributes[i1];
				if (!first) this.Write(" ");
				this.Write(att.Name + "=\"" + System.Security.SecurityElement.Escape(System.Convert.ToString(att.Value)) + "\"");
				first = false;
			}
		}

		public virtual void Open(XMLElementType element, IList attributes)
		{
			this.Open(element, attributes, true);
		}

		public virtual void Open(XMLElementType element, IList attributes, bool newLine)
		{
			// The space after the name is written even when attributes is null or empty, which
			// gives for example "<item >".
			this.Write("<" + element.Name + " ");
			this.WriteAttributes(attributes);
			this.Write(">");
			this.IncreaseIndentation();
			if (newLine) this.Writeln();
		}
		
		public virtual void Close(XMLElementType element)
		{
			// Decreases before writing so the closing tag lines up with its opening tag. After an
			// inline Open, the closing tag lands on the same line without indentation.
			this.DecreaseIndentation();
			this.Writeln("</" + element.Name + ">");
		}
		
		public virtual void Write(XMLElementType element, string text)
		{
			this.Open(element, false);
			this.Write(System.Security.SecurityElement.Escape(text));
			this.Close(element);
		}
		
		public virtual void Write(XMLElementType element, IList attributes, string text)
		{
			this.Open(element, attributes, false);
			this.Write(System.Security.SecurityElement.Escape(text));
			this.Close(element);
		}
		
		/// <summary>
		/// The self-closing form leaves the indentation level unchanged, so no Close is needed.
		/// </summary>
		public virtual void Write(XMLElementType element, IList attributes)
		{
			this.Write("<" + element.Name + " ");
			this.WriteAttributes(attributes);
			this.Writeln("/>");
		}
		#endregion
	}
}
