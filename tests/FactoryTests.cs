using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class FactoryTests
    {
        [Fact]
        public void Factory_CreatesByClassBrokerReflectionOrPlainAlias()
        {
            Assert.IsType<TextStream>(Factory.CreateInstance("CLB:TextStream"));
            Assert.IsType<TextStream>(Factory.CreateInstance("CLB:TextStream@DICOM_MEDIA"));
            Assert.IsType<TextStream>(Factory.CreateInstance("REF:" + typeof(TextStream).FullName));
            Assert.IsType<TextStream>(Factory.CreateInstance("TextStream"));
            Assert.Null(Factory.CreateInstance("CLB:Nonexisting"));
            Assert.Throws<FailException>(() => Factory.CreateInstance("XYZ:TextStream"));

            Assert.True(Factory.CreateICPUUsage().CurrentCpuTime > 0);
        }
    }
}
