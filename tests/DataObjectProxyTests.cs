/*
 * Tests the proxy classes that wrap a data object. DataObjectProxy gives typed access and change
 * events, NestedDataObjectProxy reports changes of objects held in sequence values,
 * CascadedDataObjectProxy raises inner changes at the root along with their origin, and
 * DataObjectProxySet proxies a list of objects. Objects come from the New step. Each event test
 * records one text line per event through Seen and compares the whole ordered list.
 */
using System.Collections.Generic;
using System.Linq;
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
            // MRMFImage takes its representations from the dictionary. So SetInt on 0x00280010
            // stores a ushort array, while on 0x00280008 it stores an int array.
            IDataObject image = New("MRMFImage");
            IDataObject item1 = New("MFImageObject", (0x00080018u, "1"));
            IDataObject item2 = New("MFImageObject", (0x00080018u, "2"));
            var proxy = new DataObjectProxy(image);

            proxy.SetInt(0x00280010, 512);
            proxy.SetInt(0x00280008, 3);
            proxy.SetDoubleArray(0x00280030, 0.5, 0.25);
            proxy.SetString(0x00100010, "Doe^John");
            proxy.SetDataObjectArray(0x1001100F, item1);
            // Add appends item2 after item1, and the array read and the query below both rely on
            // that order.
            proxy.AddDataObjectArray(0x1001100F, item2);
            proxy.SetInt(0x00200013, 5);
            // Clears the value but keeps the attribute, so the checks further down see it as
            // present with no value.
            proxy.SetNoValue(0x00200013);

            Assert.Equal(new ushort[] { 512 }, proxy.GetAttributeValue(0x00280010));
            Assert.Equal(new[] { 3 }, proxy.GetAttributeValue(0x00280008));
            Assert.Equal(512, proxy.GetInt(0x00280010));
            Assert.Equal(new[] { 0.5, 0.25 }, proxy.GetDoubleArray(0x00280030));
            Assert.Equal("Doe^John", proxy.GetString(0x00100010));
            Assert.Equal(new[] { item1, item2 }, proxy.GetDataObjectArray(0x1001100F));
            // The query names the sequence by its dictionary name and picks the item whose
            // SOPInstanceUID is 2.
            Assert.Same(item2, proxy.SelectSingleObject("MRMultiFrameSequence[SOPInstanceUID == '2']"));
            Assert.True(proxy.HasAttribute(0x00200013) && !proxy.HasAttributeValue(0x00200013));
            // A value-less attribute yields the fallback -7.
            Assert.Equal(-7, proxy.GetInt(0x00200013, -7));

            proxy.RemoveDataObjectArray(0x1001100F, item1);
            // One call removes several tags.
            proxy.RemoveAttribute(0x00280030, 0x00200013);

            Assert.Equal(new[] { item2 }, proxy.GetDataObjectArray(0x1001100F));
            Assert.False(proxy.HasAttribute(0x00280030) || proxy.HasAttribute(0x00200013));
        }
            /// <summary>"Transition tag,tag..." of a proxy event.</summary>
        private static string Seen(DataObjectProxy p) =>
            p.Transition + " " + string.Join(",", (p.Tags ?? new uint[0]).Select(t => t.ToString("X8")));

        [Fact]
        public void DataObjectProxy_ReportsAttributeContextAndTransientChangesOfItsSourceOnce()
        {
            IDataObject image = New("MRMFImage");
            var proxy = new DataObjectProxy(image);
            var seen = new List<string>();
            // The listener runs inside the SetInt call that raised it, so Rebounded is true while
            // it handles that event.
            proxy.AttributeChangedEvent += p =>
            {
                seen.Add(Seen(p));
                if (p.Transition == DataObjectProxy.StateTransition.AttributeAdded && p.Affected(0x00280010))
                {
                    p.SetInt(0x00280011, 512);   // a change made by a listener is not reported again
                    seen.Add("rebounded " + p.Rebounded);
                }
            };
            proxy.ContextChangedEvent += p => seen.Add("context " + Seen(p));
            proxy.AttributeTransientChangedEvent += p => seen.Add("transient " + Seen(p));

            // The first set reports an add and the second a change. A set between Enter and Leave
            // reaches only the transient event.
            proxy.SetInt(0x00280010, 512);
            proxy.SetInt(0x00280010, 256);
            proxy.Enter();
            proxy.SetInt(0x00280008, 3);
            proxy.Leave();
            // Setting context object 0 raises the context event with tag 0, shown as 00000000.
            proxy.Context.set_ContextObject(0, "note");
            proxy.RemoveAttribute(0x00280010);

            Assert.Equal(new[]
            {
                "AttributeAdded 00280010", "rebounded True", "AttributeChanged 00280010",
                "transient AttributeTransientAdded 00280008", "context ContextAdded 00000000", "AttributeRemoved 00280010",
            }, seen);
            // The listener's write took effect even though it raised no event.
            Assert.Equal(512, proxy.GetInt(0x00280011));
        }

        [Fact]
        public void NestedDataObjectProxy_ReportsNestedObjectsAddedChangedInsideAndRemoved()
        {
            IDataObject item = New("MFImageObject", (0x00080018u, "1"));
            IDataObject image = New("MRMFImage");
            var proxy = new NestedDataObjectProxy(image);
            var seen = new List<string>();
            proxy.NestedObjectChangedEvent += p => seen.Add(Seen(p));

            // Adding the item reports NestedObjectAdded and the write inside it reports
            // NestedObjectChanged. The Rows write on the image reports nothing here, and after
            // removal the item's writes are no longer reported.
            proxy.SetDataObjectArray(0x1001100F, item);
            DataObjectProxy.SetString(item, 0x00080018, "2");
            proxy.SetInt(0x00280010, 512);
            proxy.RemoveAttribute(0x1001100F);
            DataObjectProxy.SetString(item, 0x00080018, "3");

            Assert.Equal(new[] { "NestedObjectAdded 1001100F", "NestedObjectChanged 1001100F", "NestedObjectRemoved 1001100F" }, seen);
        }

        [Fact]
        public void CascadedDataObjectProxy_BubblesChangesOfNestedObjectsToTheRootWithTheirOrigin()
        {
            IDataObject item1 = New("MFImageObject", (0x00080018u, "1"));
            IDataObject item2 = New("MFImageObject", (0x00080018u, "2"));
            IDataObject image = New("MRMFImage", (0x1001100Fu, new[] { item1 }));
            var proxy = new CascadedDataObjectProxy(image);
            var seen = new List<string>();
            // Origin is the object where the change happened; the root has no SOP instance UID, so
            // GetString falls back to root.
            proxy.AttributeChangedEvent += p => seen.Add(Seen(p) + " in " + DataObjectProxy.GetString(p.Origin, 0x00080018, "root"));

            // item1 was already in the sequence when the proxy was built, so it is watched from
            // the start.
            DataObjectProxy.SetInt(item1, 0x00280010, 512);
            proxy.AddDataObjectArray(0x1001100F, item2);
            DataObjectProxy.SetInt(item2, 0x00280010, 256);
            proxy.RemoveDataObjectArray(0x1001100F, item1);
            // item1 was removed above, so this write produces no event.
            DataObjectProxy.SetInt(item1, 0x00280010, 128);

            Assert.Equal(new[]
            {
                "AttributeAdded 00280010 in 1", "AttributeChanged 1001100F in root", "AttributeAdded 00280010 in 2", "AttributeChanged 1001100F in root",
            }, seen);
        }

        [Fact]
        public void DataObjectProxySet_ProxiesEachObjectOnceAndStopsReportingWhenRemoved()
        {
            IDataObject a = New("MFImageObject");
            IDataObject b = New("MFImageObject");
            var seen = new List<string>();
            // The callback tags each event with a or b by comparing the proxy's source.
            var set = new DataObjectProxySet(p => seen.Add(Seen(p) + (p.Source == a ? " a" : p.Source == b ? " b" : "")));

            // a is listed twice but proxied once, and each new proxy reports Stable with no tags.
            set.Set(new[] { a, b, a });
            DataObjectProxy.SetInt(b, 0x00280010, 512);
            // Removing b reports SourceCleared, and b's later writes are not seen; Count drops to
            // 1.
            set.Remove(b);
            DataObjectProxy.SetInt(b, 0x00280010, 256);

            Assert.Equal(1, set.Count);
            Assert.Same(a, ((DataObjectProxy)set.GetMember(a)).Source);
            Assert.Equal(new[] { "Stable  a", "Stable  b", "AttributeAdded 00280010 b", "SourceCleared " }, seen);
        }
    }
}
