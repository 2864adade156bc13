using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DateTimeUtilTests
    {
        [Fact]
        public void AddSeconds_KeepsTheFractionAndCarriesIntoTheMinutes()
        {
            Assert.Equal("20200101120101.123456", new DateTimeUtil("20200101120000.123456").AddSeconds(61).ToString());
            Assert.Equal("20200101120001.123400", new DateTimeUtil("20200101120000.1234").AddSeconds(1).ToString());
        }

        [Fact]
        public void LongValue_GivesMillisecondDigitsForEveryValidLength()
        {
            Assert.Equal(20200101120000123L, new DateTimeUtil("20200101120000.123456").LongValue());
            Assert.Equal(20200101120000500L, new DateTimeUtil("20200101120000.5").LongValue());
            Assert.Equal(20200101000000000L, new DateTimeUtil("20200101").LongValue());
        }
    }
}
