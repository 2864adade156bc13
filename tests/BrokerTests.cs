/*
 * Checks the Broker against its shipped context definitions. Aliases resolve through chains of
 * parent contexts. CreateInstance gives a new object on each call, CreateInstanceFromCache gives
 * one object per broker, and GetSingleton gives one object shared across brokers. Unknown aliases
 * raise BrokerObjectCreationException, and every context name in BrokerConstants is served.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
            // The same alias is absent from MCS_COM_FALLBACK, so an alias is not visible from
            // every context.
            Assert.False(Broker.GetBroker("MCS_COM_FALLBACK").HasAlias("TextStream"));
            object created = xmlStreamer.CreateInstance("TextStream");
            Assert.IsType<TextStream>(created);
            // A BrokerKey for the same alias creates a second, distinct instance.
            Assert.NotSame(created, xmlStreamer.CreateInstance(BrokerKey.GetBrokerKey("TextStream")));

            object cached = dicomMedia.CreateInstanceFromCache("TextStream");
            Assert.Same(cached, dicomMedia.CreateInstanceFromCache("TextStream"));
            // The cache is kept per broker, so another context gets its own cached object.
            Assert.NotSame(cached, xmlStreamer.CreateInstanceFromCache("TextStream"));

            ICpuUsage cpu = (ICpuUsage)dicomMedia.GetSingleton("ICPUUsage");
            // The broker returned for a null name yields the same singleton object as DICOM_MEDIA.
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

        [Fact]
        public void Broker_ServesEveryContextThatBrokerConstantsNamesFromTheShippedDefinitions()
        {
            var shipped = new Dictionary<string, Broker>();
            // Loads the shipped definitions directly from the index in the Broker assembly, as the
            // reference for what each broker should report.
            BrokerStreamUtil.LoadBrokerDefinitions(Broker.BrokerDefinitionsIndex, shipped, typeof(Broker).Assembly);
            // Every public literal field except pmsPrefix holds a context name; the count check
            // fails the test whenever a constant is added or removed.
            List<string> contexts = typeof(BrokerConstants).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.IsLiteral && field.Name != nameof(BrokerConstants.pmsPrefix))
                .Select(field => (string)field.GetRawConstantValue()).ToList();

            Assert.Equal(67, contexts.Count);
            foreach (string name in contexts)
            {
                Assert.True(shipped.ContainsKey(name), name + " is not defined");
                Broker broker = Broker.GetBroker(name);
                Assert.Equal(name, broker.ContextName);
                Assert.Equal(shipped[name].Context.ParentContextName, broker.Context.ParentContextName);
                // every chain of parents ends in DEFAULT
                Assert.True(broker.HasAlias("TextStream"), name);
            }
        }
    }
}
