/*
 * Runs the Xslt build task through xbuild in a temporary project and checks that each input is
 * transformed into the result at the same position and reported in Outputs, and that the task
 * fails when the two lists differ in length.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class XsltTests
    {
        [Fact]
        public void Xslt_TransformsEachInputIntoItsResultAndReturnsThemAsOutputs()
        {
            using (var dir = new TempFolder())
            {
                dir.File("a.xml", "<doc><item/><item/></doc>");
                dir.File("b.xml", "<doc><item/></doc>");
                // The stylesheet writes the number of item elements, so a.xml gives 2 and b.xml
                // gives 1, which shows which input went to which result.
                dir.File("count.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                    "<xsl:template match=\"/\"><count><xsl:value-of select=\"count(//item)\"/></count></xsl:template></xsl:stylesheet>");
                // The Outputs parameter is collected as item Done and printed with high
                // importance, so it appears in xbuild's output.
                int code = dir.XBuild(typeof(Xslt),
                    "<Xslt Inputs=\"a.xml;b.xml\" Results=\"a.out;b.out\" Stylesheet=\"count.xsl\"><Output TaskParameter=\"Outputs\" ItemName=\"Done\" /></Xslt>" +
                    "<Message Text=\"DONE=@(Done)\" Importance=\"high\" />", out string output);

                // On failure, xbuild's output becomes the assertion message.
                Assert.True(code == 0, output);
                Assert.Contains("DONE=a.out;b.out", output);
                Assert.Contains("<count>2</count>", File.ReadAllText(dir.File("a.out")));
                Assert.Contains("<count>1</count>", File.ReadAllText(dir.File("b.out")));
            }
        }

        [Fact]
        public void Xslt_FailsWhenInputsAndResultsDoNotPair()
        {
            using (var dir = new TempFolder())
            {
                dir.File("a.xml", "<doc/>");
                dir.File("s.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"/>");
                // One input but two results, so the task must fail with its error message.
                int code = dir.XBuild(typeof(Xslt), "<Xslt Inputs=\"a.xml\" Results=\"a.out;b.out\" Stylesheet=\"s.xsl\" />", out string output);

                Assert.NotEqual(0, code);
                Assert.Contains("Number of Inputs must match number of Results.", output);
            }
        }
    }
}
