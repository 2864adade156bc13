/*
 * Checks that a true condition passes silently and a false one throws AssertException, whose
 * message is "Assertion failed: " followed by the given text.
 */
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class AssertionTests
    {
        [Fact]
        public void Assertion_PassesQuietlyOrThrowsAnAssertExceptionNamingTheFailure()
        {
            Assertion.Assert(true, "never shown");
            var e = Assert.Throws<AssertException>(() => Assertion.Assert(1 > 2, "one exceeds two"));
            Assert.Equal("Assertion failed: one exceeds two", e.Message);
        }
    }
}
