/*
 * Checks that XMLWriter writes a UTF-8 declaration, indented elements, attributes and escaped
 * text, by parsing its output back with XmlDocument and comparing the values.
 */
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class XMLWriterTests
    {
        [Fact]
        public void XMLWriter_WritesIndentedElementsWithAttributesAndTextThatParseBack()
        {
            var stream = new MemoryStream();
            var writer = new XMLWriter(stream);
            var study = new XMLElementType("Study");
            var series = new XMLElementType("Series");
            writer.Open(study, new[] { new XMLAttribute("uid", "1.2"), new XMLAttribute("kind", "MR") });
            // The ü checks that characters outside ASCII come back unchanged after UTF-8 encoding.
            writer.Write(new XMLElementType("Description"), "Kopf ü");
            writer.Write(series, new[] { new XMLAttribute("number", "3") });
            // The stream is read right after this call, so the closing tag and all text must be on
            // the stream by then.
            writer.Close(study);

            string text = Encoding.UTF8.GetString(stream.ToArray());
            var doc = new XmlDocument();
            // Parsing starts at the root element, after the declaration.
            doc.LoadXml(text.Substring(text.IndexOf("<Study")));

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", text);
            // The child element is on a new line, indented four spaces under Study.
            Assert.Contains("\n    <Description>Kopf ü</Description>", text);
            Assert.Equal("1.2", doc.DocumentElement.GetAttribute("uid"));
            Assert.Equal("MR", doc.DocumentElement.GetAttribute("kind"));
            Assert.Equal("Kopf ü", doc.DocumentElement["Description"].InnerText);
            Assert.Equal("3", ((XmlElement)doc.DocumentElement.SelectSingleNode("Series")).GetAttribute("number"));
        }

        [Fact]
        public void XMLWriter_EscapesMarkupInAttributeValuesAndText()
        {
            var stream = new MemoryStream();
            var writer = new XMLWriter(stream);
            var study = new XMLElementType("Study");
            writer.Open(study, new[] { new XMLAttribute("description", "\"Head\" & <Neck>") });
            // Quotes, ampersands and angle brackets must be escaped; otherwise LoadXml would fail
            // or the values read back would differ from the ones written.
            writer.Write(new XMLElementType("Comment"), "a < b & c");
            writer.Close(study);

            string text = Encoding.UTF8.GetString(stream.ToArray());
            var doc = new XmlDocument();
            doc.LoadXml(text.Substring(text.IndexOf("<Study")));

            Assert.Equal("\"Head\" & <Neck>", doc.DocumentElement.GetAttribute("description"));
            Assert.Equal("a < b & c", doc.DocumentElement["Comment"].InnerText);
        }
    }
}
