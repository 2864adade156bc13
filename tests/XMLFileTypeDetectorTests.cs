/*
 * Checks that XMLFileTypeDetector classifies XML text: a DOCTYPE with an inline DTD gives DTD, an
 * xsi:schemaLocation attribute gives Schema, and plain elements give Unknown.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class XMLFileTypeDetectorTests
    {
        [Fact]
        public void GetXMLStringType_TellsDtdSchemaAndUnknownApart()
        {
            Assert.Equal(XMLFileTypeDetector.XMLFileType.DTD,
                XMLFileTypeDetector.GetXMLStringType("<?xml version=\"1.0\"?><!DOCTYPE note [<!ELEMENT note (#PCDATA)>]><note>x</note>"));
            Assert.Equal(XMLFileTypeDetector.XMLFileType.Schema,
                XMLFileTypeDetector.GetXMLStringType("<root xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:a a.xsd\"/>"));
            Assert.Equal(XMLFileTypeDetector.XMLFileType.Unknown,
                XMLFileTypeDetector.GetXMLStringType("<root><child/></root>"));
        }
    }
}
