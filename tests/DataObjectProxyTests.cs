using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DataObjectProxyTests
    {
        [Fact]
        public void DataObjectProxy_SetsAndGetsValuesInTheRepresentationTheDictionaryGivesTheTag()
        {
            IDataObject image = New("MRMFImage");
            IDataObject item1 = New("MFImageObject", (0x00080018u, "1"));
            IDataObject item2 = New("MFImageObject", (0x00080018u, "2"));
            var proxy = new DataObjectProxy(image);

            proxy.SetInt(0x00280010, 512);
            proxy.SetInt(0x00280008, 3);
            proxy.SetDoubleArray(0x00280030, 0.5, 0.25);
            proxy.SetString(0x00100010, "Doe^John");
            proxy.SetDataObjectArray(0x1001100F, item1);
            proxy.AddDataObjectArray(0x1001100F, item2);
            proxy.SetInt(0x00200013, 5);
            proxy.SetNoValue(0x00200013);

            Assert.Equal(new ushort[] { 512 }, proxy.GetAttributeValue(0x00280010));
            Assert.Equal(new[] { 3 }, proxy.GetAttributeValue(0x00280008));
            Assert.Equal(512, proxy.GetInt(0x00280010));
            Assert.Equal(new[] { 0.5, 0.25 }, proxy.GetDoubleArray(0x00280030));
            Assert.Equal("Doe^John", proxy.GetString(0x00100010));
            Assert.Equal(new[] { item1, item2 }, proxy.GetDataObjectArray(0x1001100F));
            Assert.Same(item2, proxy.SelectSingleObject("MRMultiFrameSequence[SOPInstanceUID == '2']"));
            Assert.True(proxy.HasAttribute(0x00200013) && !proxy.HasAttributeValue(0x00200013));
            Assert.Equal(-7, proxy.GetInt(0x00200013, -7));

            proxy.RemoveDataObjectArray(0x1001100F, item1);
            proxy.RemoveAttribute(0x00280030, 0x00200013);

            Assert.Equal(new[] { item2 }, proxy.GetDataObjectArray(0x1001100F));
            Assert.False(proxy.HasAttribute(0x00280030) || proxy.HasAttribute(0x00200013));
        }
    }
}
