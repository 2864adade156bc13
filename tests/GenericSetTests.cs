using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class GenericSetTests
    {
        [Fact]
        public void GenericSet_HoldsEachValueOnceForIntLongAndDoubleKeys()
        {
            var ints = new GenericSet<int>(new[] { 1, 2, 2, 3 });
            // RetainAll returns true because 1 was removed. The 4 is not added.
            Assert.True(ints.RetainAll(new[] { 2, 3, 4 }));
            Assert.Equal(2, ints.Count);
            Assert.False(ints.Contains(1));

            // 1L << 40 lies outside the int range, so this exercises real long keys. The duplicate
            // is held once.
            var longs = new GenericSet<long>(new[] { 1L << 40, 5L, 1L << 40 });
            Assert.Equal(2, longs.Count);
            Assert.True(longs.Contains(1L << 40));
            Assert.True(longs.Remove(5L));

            var doubles = new GenericSet<double>();
            // AddAll skips the second 0.5.
            doubles.AddAll(new[] { 0.5, 2.25, 0.5 });
            Assert.Equal(2, doubles.Count);
            Assert.True(doubles.ContainsAll(new[] { 2.25, 0.5 }));
            Assert.False(doubles.Contains(1.0));
        }
    }
}
