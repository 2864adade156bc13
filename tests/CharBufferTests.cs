/*
 * Checks pooled CharBuffer and ByteBuffer instances: appending past the initial size, splitting
 * and trimming text, and StringCache returning one shared string for equal content. It also checks
 * that Wrap moves the cursor to the first char and leaves the caller's array unchanged.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Caching;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CharBufferTests
    {
        [Fact]
        public void CharBuffer_AppendsSplitsAndTrimsPooledTextWhoseStringsStringCacheShares()
        {
            using (CharBuffer buffer = CharBuffer.Alloc(4))
            {
                buffer.Append(" a, b ,c".ToCharArray());
                Assert.Equal(" a, b ,c", buffer.String);
                // Splitting at commas and trimming spaces yields a, b and c.
                Assert.Equal(new[] { "a", "b", "c" }, buffer.SplitAndTrim(',', ' ', true, true));
                string first = StringCache.Cache(buffer.Split(',')[1]);
                // A separate string with the same content comes back as the instance that was
                // cached first.
                Assert.Same(first, StringCache.Cache(new string(" b ".ToCharArray())));
            }
            using (ByteBuffer bytes = ByteBuffer.Alloc(2))
            {
                bytes.Append(new byte[] { 0, 7, 8, 0 });
                bytes.Trim(0);
                Assert.Equal(new byte[] { 7, 8 }, bytes.GetBytes());
            }
        }

        [Fact]
        public void CharBuffer_WrapStartsAtTheFirstCharLeavesTheCallersArrayAloneAndAReusedBufferGrows()
        {
            char[] kept = "keep this".ToCharArray();
            using (CharBuffer buffer = CharBuffer.Alloc(kept))
            {
                // Moving to the end first shows that Wrap resets the cursor to the start.
                buffer.Last();
                buffer.Wrap("ab".ToCharArray());
                Assert.Equal('a', buffer.Current());
                buffer.Wrap(kept);
                buffer.Wrap("xy");
                Assert.Equal("keep this", new string(kept));
                buffer.Wrap(kept); // back to the pool wrapping the caller's array
            }
            using (CharBuffer reused = CharBuffer.Alloc("a"))
            {
                // A buffer allocated from a one-char string takes ten more chars, which shows that
                // a reused buffer grows past its starting size.
                reused.Append("bcdefghijk".ToCharArray());
                Assert.Equal("abcdefghijk", reused.String);
            }
        }
    }
}
