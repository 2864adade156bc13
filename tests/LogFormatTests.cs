/*
 * Checks LogFormat's text helpers. ClassName gives the type's short name followed by ": ", with a
 * + before a nested type's name, and Exception and StackTrace describe a thrown exception.
 */
using System;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class LogFormatTests
    {
        private sealed class Nested
        {
        }

        [Fact]
        public void LogFormat_PrefixesTheShortClassNameAndDescribesTheException()
        {
            Assert.Equal("TextStream: ", LogFormat.ClassName(new TextStream()));
            Assert.Equal("LogFormatTests+Nested: ", LogFormat.ClassName(new Nested()));

            Exception caught;
            // The exception is really thrown and caught, so it carries a stack trace that names
            // this test method.
            try
            {
                throw new InvalidOperationException("disk gone");
            }
            catch (InvalidOperationException ex)
            {
                caught = ex;
            }
            Assert.Equal("Caught disk gone", LogFormat.Exception(caught));
            string trace = LogFormat.StackTrace(caught);
            Assert.Contains("disk gone", trace);
            Assert.Contains(nameof(LogFormat_PrefixesTheShortClassNameAndDescribesTheException), trace);
        }
    }
}
