using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class EvvaVexTests
    {
        [Fact]
        public void TrustCheck_ReportsAnUnsignedAssemblyUntrustedAndTrustsTheFramework()
        {
            Assert.False(BootStrapping.EvvaVex._(typeof(EvvaVexTests).Assembly));
            Assert.False(BootStrapping.EvvaVex._(typeof(BootStrap).Assembly));
            Assert.True(BootStrapping.EvvaVex._(typeof(object).Assembly));
            Assert.True(BootStrapping.EvvaVex._(typeof(System.Xml.XmlDocument).Assembly));
        }
    }
}
