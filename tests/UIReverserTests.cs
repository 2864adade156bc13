/*
 * Runs the UIReverser build task on a small resource file and reads back the reversed file. It
 * checks how line breaks, accelerator markers, substitutions, palindromes, punctuation keys and
 * keys of other kinds are handled.
 */
using System.Collections.Generic;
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
                dir.WriteResx("en.resx",
                    ("string.save", "Save &As"),
                    ("tooltip.two", "ab\r\ncd"),
                    ("string.open", "Open {Exam:Protocol} now"),
                    ("string.pal", "abba"),
                    ("string.general.punctuation.colon", ": "),
                    ("icon.ok", "left alone"));
                // Runs the task from the given project element; a non-zero code fails the test
                // with the build output.
                int code = dir.XBuild(typeof(UIReverser),
                    "<UIReverser OriginalTextsFile=\"en.resx\" ReversedTextsFile=\"rev.resx\" />", out string output);
                Assert.True(code == 0, output);

                Dictionary<string, string> reversed = dir.ReadResx<string>("rev.resx");
                // "Save &As" reversed character by character would be "sA& evaS"; the ampersand is
                // dropped.
                Assert.Equal("sA evaS", reversed["string.save"]);
                // The line break is kept as "\r\n" instead of being reversed to "\n\r".
                Assert.Equal("dc\r\nba", reversed["tooltip.two"]);
                // Only the text around {Exam:Protocol} is reversed; the substitution stays whole.
                Assert.Equal("won {Exam:Protocol} nepO", reversed["string.open"]);
                // "abba" reverses to itself, and the output has ".palindrome" appended.
                Assert.Equal("abba.palindrome", reversed["string.pal"]);
                // The punctuation entry is copied unchanged.
                Assert.Equal(": ", reversed["string.general.punctuation.colon"]);
                // The icon entry is not written to the reversed file.
                Assert.False(reversed.ContainsKey("icon.ok"));
            }
        }
    }
}
