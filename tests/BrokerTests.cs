using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Base.Utilities.Stream;
using Zentevik.EvvaVex.Private.Interfaces.Utilities.Metrics;
using Zentevik.EvvaVex.Public.Exceptions;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class BrokerTests
    {
        [Fact]
        public void Broker_CreatesByAliasFromTheShippedDefinitionsThroughParentContexts()
        {
            Broker xmlStreamer = Broker.GetBroker("XML_STREAMER");
            Broker dicomMedia = Broker.GetBroker("DICOM_MEDIA");

            // TextStream is defined in DEFAULT only: XML_STREAMER -> STREAMER -> DEFAULT
            Assert.True(xmlStreamer.HasAlias("TextStream"));
            Assert.False(Broker.GetBroker("MCS_COM_FALLBACK").HasAlias("TextStream"));
            object created = xmlStreamer.CreateInstance("TextStream");
            Assert.IsType<TextStream>(created);
            Assert.NotSame(created, xmlStreamer.CreateInstance(BrokerKey.GetBrokerKey("TextStream")));

            object cached = dicomMedia.CreateInstanceFromCache("TextStream");
            Assert.Same(cached, dicomMedia.CreateInstanceFromCache("TextStream"));
            Assert.NotSame(cached, xmlStreamer.CreateInstanceFromCache("TextStream"));

            ICpuUsage cpu = (ICpuUsage)dicomMedia.GetSingleton("ICPUUsage");
            Assert.Same(cpu, Broker.GetBroker(null).GetSingleton("ICPUUsage"));
            Assert.True(cpu.CurrentCpuTime > 0 && cpu.CurrentKernelTime <= cpu.CurrentCpuTime);
        }

        [Fact]
        public void Broker_UnknownAliasRaisesBrokerObjectCreationException()
        {
            Broker dicom = Broker.GetBroker("DICOM");

            Assert.False(dicom.HasAlias("Nonexisting"));
            Assert.Throws<BrokerObjectCreationException>(() => dicom.CreateInstanceFromCache("Nonexisting"));
            Assert.Throws<BrokerObjectCreationException>(() => Broker.CreateInstance("Nonexisting", "PMS_ACRNEMA_MOD"));
        }
    }
}
