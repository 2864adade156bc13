/*
 * Walks a ByteBuffer that wraps a caller's array through trimming, cursor moves and removals at
 * both ends. It then shows that writes land in that same array and that a longer append throws.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Caching;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ByteBufferTests
    {
        [Fact]
        public void ByteBuffer_WalksAndNarrowsAWrappedArrayAndWritesIntoItButCannotGrowIt()
        {
            var bytes = new byte[] { 9, 1, 2, 3, 9, 9 };
            using (ByteBuffer buffer = ByteBuffer.Alloc(bytes))
            {
                // Trimming 9 at both ends narrows the view to 1, 2, 3 without copying, as the
                // later check of the bytes array shows.
                buffer.TrimStart(9);
                buffer.TrimEnd(9);
                Assert.Equal(3, buffer.Size());
                buffer.First();
                Assert.Equal(1, buffer.Next());
                Assert.Equal(2, buffer.Current());
                Assert.Equal(1, buffer.Handled());
                Assert.Equal(2, buffer.Remaining());
                Assert.Equal(1, buffer.Previous());
                Assert.Equal(3, buffer.Last());
                buffer.RemoveFirst();
                buffer.RemoveLast();
                Assert.Equal(new byte[] { 2 }, buffer.GetBytes());
                buffer.Next();
                Assert.True(buffer.AtEnd());

                buffer.Append(7);
                Assert.Equal(new byte[] { 2, 7 }, buffer.GetBytes());
                // The appended 7 landed at index 3 of the caller's array, just past the narrowed
                // view.
                Assert.Equal(new byte[] { 9, 1, 2, 7, 9, 9 }, bytes);
                Assert.Throws<FailException>(() => buffer.Append(new byte[] { 5, 5 }));
                buffer.Wrap(new byte[] { 4, 5 });
                Assert.Equal(4, buffer.Current());
            }
        }
    }
}
