/*
 * Runs the platform start-up once and requires Init to report success.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BootStrapTests
    {
        [Fact]
        public void Init_RunsThePlatformStartToItsEnd()
        {
            Assert.True(BootStrap.Init());
        }
    }
}
