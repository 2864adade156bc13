/*
 * Tests Match, a wildcard pattern in which * stands for any run of characters, including none, and
 * ? for exactly one. The pattern must always cover the whole text.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class MatchTests
    {
        [Fact]
        public void Match_AsteriskStandsForAnyCharactersAndQuestionMarkForOne()
        {
            Match match = new Match("IM*_?.dcm");

            Assert.True(match.Matches("IM0001_A.dcm"));
            Assert.True(match.Matches("IM_7.dcm"));
            // ? takes only one character, so "AB" before ".dcm" fails; the next two texts fail
            // because of an extra character before the IM prefix or after the .dcm suffix.
            Assert.False(match.Matches("IM0001_AB.dcm"));
            Assert.False(match.Matches("XIM0001_A.dcm"));
            Assert.False(match.Matches("IM0001_A.dcmx"));
        }

        [Fact]
        public void Match_PatternsWithoutAsteriskMustMatchTheWholeText()
        {
            Assert.True(new Match("a?c").Matches("abc"));
            Assert.False(new Match("a?c").Matches("abcd"));
            Assert.True(new Match("abc").Matches("abc"));
            Assert.False(new Match("abc").Matches("ab"));
            Assert.True(new Match("").Matches(""));
            Assert.False(new Match("").Matches("a"));
        }

        [Fact]
        public void Match_PartsBetweenAsterisksAreFoundInOrderWithoutOverlap()
        {
            Assert.True(new Match("a*b*c").Matches("axxbyyc"));
            Assert.False(new Match("a*b*c").Matches("acb"));
            // "ab*b" needs a further b after the first two characters, so the b of "ab" cannot be
            // used twice.
            Assert.False(new Match("ab*b").Matches("ab"));
            Assert.True(new Match("ab*b").Matches("abb"));
            Assert.True(new Match("*a?").Matches("xab"));
            Assert.False(new Match("*a?").Matches("xabz"));
            // In "*?b*", ? takes a, b matches b, and both asterisks match nothing.
            Assert.True(new Match("*?b*").Matches("ab"));
        }

        [Fact]
        public void Match_NullPatternMatchesOnlyNullAndAsteriskMatchesEverything()
        {
            Assert.True(new Match(null).Matches(null));
            Assert.False(new Match(null).Matches("a"));
            // A null text matches only a null pattern or a bare "*".
            Assert.False(new Match("a*").Matches(null));
            Assert.True(new Match("*").Matches(null));
            Assert.True(new Match("*").Matches(""));
            Assert.False(new Match("a*").Matches(""));
        }
    }
}
