using System.Collections;
using System.Collections.Generic;
using System.Resources;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UIReverserTests
    {
        [Fact]
        public void UIReverser_ReversesUiStringsKeepingLineBreaksAndSubstitutionsWhole()
        {
            using (var dir = new TempFolder())
            {
                using (var writer = new ResXResourceWriter(dir.File("en.resx")))
                {
                    writer.AddResource("string.save", "Save &As");
                    writer.AddResource("tooltip.two", "ab\r\ncd");
                    writer.AddResource("string.open", "Open {Exam:Protocol} now");
                    writer.AddResource("string.pal", "abba");
                    writer.AddResource("string.general.punctuation.colon", ": ");
                    writer.AddResource("icon.ok", "left alone");
                }
                int code = dir.XBuild(typeof(UIReverser),
                    "<UIReverser OriginalTextsFile=\"en.resx\" ReversedTextsFile=\"rev.resx\" />", out string output);
                Assert.True(code == 0, output);

                var reversed = new Dictionary<string, string>();
                using (var reader = new ResXResourceReader(dir.File("rev.resx")))
                {
                    foreach (DictionaryEntry entry in reader)
                    {
                        reversed[(string)entry.Key] = (string)entry.Value;
                    }
                }
                Assert.Equal("sA evaS", reversed["string.save"]);
                Assert.Equal("dc\r\nba", reversed["tooltip.two"]);
                Assert.Equal("won {Exam:Protocol} nepO", reversed["string.open"]);
                Assert.Equal("abba.palindrome", reversed["string.pal"]);
                Assert.Equal(": ", reversed["string.general.punctuation.colon"]);
                Assert.False(reversed.ContainsKey("icon.ok"));
            }
        }
    }
}
