using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Logging;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class LogOriginatorIdsTests
    {
        [Fact]
        public void LoadedOriginatorsMapIdsToNamespacesAndBack()
        {
            Assert.Equal(-1, LogOriginatorIds.GetOriginatorId("No.Such.Namespace"));
            LogOriginatorIds.LoadOriginatorsFromResource();

            Assert.Equal("Zentevik.EvvaVex.Private.Base.Utilities.Brokering", LogOriginatorIds.GetNameSpace(70054));
            Assert.Equal(70060, LogOriginatorIds.GetOriginatorId("Zentevik.EvvaVex.Private.Base.Utilities.Metrics"));
            Assert.Null(LogOriginatorIds.GetNameSpace(12345));
        }
    }
}
