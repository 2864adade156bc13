/*
 * Feeds BrokerStreamUtil.Main an XML definition file, an index file that lists another XML file,
 * and an output path. It then checks that the output holds the contexts and aliases of both
 * sources in sorted order.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BrokerStreamUtilTests
    {
        [Fact]
        public void BrokerStreamUtil_MergesDefinitionsFromXmlAndIndexIntoOneSortedFile()
        {
            using (var dir = new TempFolder())
            {
                string b = dir.File("b.xml", "<Contexts><Context Name=\"B\" ParentContext=\"A\"><Alias><AliasName>Z</AliasName><ClassName>Zc</ClassName></Alias>" +
                    "<Alias><AliasName>Y</AliasName><ClassName>Yc</ClassName></Alias></Context></Contexts>");
                string a = dir.File("a.xml", "<Contexts><Context Name=\"A\"><Alias><AliasName>X</AliasName><ClassName>Xc</ClassName></Alias></Context>" +
                    "<Context Name=\"B\"><Alias><AliasName>W</AliasName><ClassName>Wc</ClassName></Alias></Context></Contexts>");
                // The index holds a comment line, a blank line and the path of a.xml, so a.xml is
                // reached only through the index.
                string index = dir.File("in.apf", "// index\n\n" + a + "\n");

                BrokerStreamUtil.Main(new[] { b, index, dir.File("out.xml") });

                string merged = File.ReadAllText(dir.File("out.xml"));
                // Context B is defined in both files; its aliases are merged under one element in
                // the order W, Y, Z, and the ParentContext from b.xml is kept.
                Assert.Matches("(?s)Name=\"A\".*<AliasName>X</AliasName>.*Name=\"B\" ParentContext=\"A\".*<AliasName>W</AliasName>.*<AliasName>Y</AliasName>.*<AliasName>Z</AliasName>", merged);
            }
        }
    }
}
