/*
 * Tests the DataObjectUtil helpers that move, merge, query and initialise data objects according
 * to the dictionary's type definitions. Objects are built with New from DataObjectSteps out of
 * (tag, value) pairs and are read back through IDataObjectReadAccess. Uids reduces an object array
 * to one string per object, so that expected results and their order can be written as string
 * arrays. FilterObject and InitializeDataObject are checked for which attributes of a target type
 * they carry over or add. CompleteDataObject is checked for how it merges a second object into a
 * first, and SelectObjects and SelectSingleObject for their path and filter syntax.
 */
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Brokering;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DataObjectUtilTests
    {
        /// <summary>
        /// Takes element [0] of the strings at 0x00080018, so every object passed in must hold a
        /// value there. The filters call this attribute SOPInstanceUID, and it serves as each
        /// item's identity in the assertions.
        /// </summary>
        private static string[] Uids(IDataObject[] objects) =>
            objects.Select(o => ((IDataObjectReadAccess)o).GetString(0x00080018)[0]).ToArray();

        /// <summary>
        /// Stores rows at 0x00280010, the attribute the filter expressions call Rows, so that an
        /// item's UID and size can be chosen together in one call.
        /// </summary>
        private static IDataObject Item(string uid, ushort rows) =>
            New("MFImageObject", (0x00080018u, uid), (0x00280010u, rows));

        [Fact]
        public void FilterObject_CopiesTheTypesAttributesAndAddsMissingType2OnesWithoutValue()
        {
            // The source mixes attributes the Patient type takes (0x00100010, 0x00101030, and
            // 0x00100040 whose value is null) with 0x0020000D, which Patient does not take.
            IDataObject source = New("Study", (0x00100010u, "Doe^Jane"), (0x00100020u, "P1"), (0x0020000Du, "1.2.3"), (0x00101030u, 60.5), (0x00100040u, null));
            IDataObject patient = DataItemsFactoryUtil.CreateDataObject("Patient");

            // With these arguments the Patient attributes are taken out of source rather than
            // copied, which the final check of source.AttributeTags shows.
            DataObjectUtil.FilterObject(patient, source, true, false, 1, null, true);

            Assert.Equal(new[] { "Doe^Jane" }, ((IDataObjectReadAccess)patient).GetString(0x00100010));
            Assert.Equal(new[] { 60.5 }, ((IDataObjectReadAccess)patient).GetDouble(0x00101030));
            Assert.False(patient.HasAttribute(0x0020000D));
            // 0x00100030 never was in source, yet it now exists with a null value: a missing type
            // 2 attribute is added without value.
            Assert.True(patient.HasAttribute(0x00100030) && patient.GetAttributeValue(0x00100030) == null);
            Assert.False(patient.HasAttribute(0x00101020)); // type 3: left out
            // An attribute whose source value is null is still carried over, and it stays null.
            Assert.True(patient.HasAttribute(0x00100040) && patient.GetAttributeValue(0x00100040) == null);
            Assert.Equal(new uint[] { 0x0020000D }, source.AttributeTags); // moved, not copied, also without value

            // a sequence item of another type is left out, without leaving an empty slot
            IDataObject series = New("Series", (0x1001100Fu, new[] { Item("7.1", 1), New("Study", (0x00080018u, "7.2")), Item("7.3", 3) }));
            // An empty Series is the target, and its sequence 0x1001100F is filtered item by item.
            // The middle item is a Study, not an MFImageObject, so it is dropped.
            IDataObject filtered = DataItemsFactoryUtil.CreateDataObject("Series");
            DataObjectUtil.FilterObject(filtered, series, false, false, 1, null, false);
            // Only two UIDs come back, in source order, so the dropped item leaves no null entry
            // in the array.
            Assert.Equal(new[] { "7.1", "7.3" }, Uids(((IDataObjectReadAccess)filtered).GetDataObject(0x1001100F)));
        }

        [Fact]
        public void CompleteDataObject_CompletesItemsOfTheSameIdentityAndPutsNewItemsInFront()
        {
            // The stem has identity "9" at 0x0020000E and one item with UID "1" that has no rows
            // value. The graft differs in 0x0020000E, adds 0x00080060, and holds items "2" and
            // "1".
            IDataObject stem = New("Series", (0x0020000Eu, "9"), (0x1001100Fu, new[] { New("MFImageObject", (0x00080018u, "1")) }));
            IDataObject graft = New("Series", (0x0020000Eu, "other"), (0x00080060u, "MR"),
                (0x1001100Fu, new[] { Item("2", 64), Item("1", 128) }));

            // 0x00080018 is the tag that pairs items of the two sequences. Graft item "1" matches
            // stem item "1", and graft item "2" matches nothing.
            Assert.True(DataObjectUtil.CompleteDataObject(stem, graft, new uint[] { 0x00080018 }));

            IDataObject[] items = ((IDataObjectReadAccess)stem).GetDataObject(0x1001100F);
            // Where the stem already has a value, it keeps it: "9" and not "other".
            Assert.Equal(new[] { "9" }, ((IDataObjectReadAccess)stem).GetString(0x0020000E));
            // An attribute that only the graft has is added to the stem.
            Assert.Equal(new[] { "MR" }, ((IDataObjectReadAccess)stem).GetString(0x00080060));
            // The unmatched item "2" is put before the existing ones.
            Assert.Equal(new[] { "2", "1" }, Uids(items));
            // The matched item "1" gains the rows value 128 from its graft counterpart, which
            // shows that matched items are completed rather than replaced.
            Assert.Equal(new ushort[] { 128 }, ((IDataObjectReadAccess)items[1]).GetUInt16(0x00280010));
        }

        [Fact]
        public void SelectObjects_FindsNestedObjectsByPathAndFilter()
        {
            // The three items have rows 512, 128 and 256, and the UIDs "1", "2" and "3" in that
            // order.
            IDataObject study = New("Study", (0x0020000Du, "1.2"),
                (0x1001100Fu, new[] { Item("1", 512), Item("2", 128), Item("3", 256) }));

            // Only 512 exceeds 256, so only "1" is selected.
            Assert.Equal(new[] { "1" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[Rows > 256]")));
            // The values 128 and 256 pass, and the results keep sequence order: "2" then "3".
            Assert.Equal(new[] { "2", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[Rows <= 256]")));
            // The path names the sequence by #tag and the item type by name, and it selects the
            // same items as the sequence name. With >= 256, the values 512 and 256 pass.
            Assert.Equal(new[] { "1", "3" }, Uids(DataObjectUtil.SelectObjects(study, "#1001100F.MFImageObject[Rows >= 256]")));
            // Only item "2" has fewer than 256 rows, and the negated equality holds for it because
            // its UID is "2".
            Assert.Equal(new[] { "2" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[Rows < 256 && !(SOPInstanceUID == '1')]")));
            // Item "3" matches the pattern '3$' on its UID, and item "1" matches by Rows == 512.
            Assert.Equal(new[] { "1", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[SOPInstanceUID ~ '3$' || Rows == 512]")));
            // "[@]" leaves the choice to the delegate, which picks the item with 256 rows, so the
            // result is "3".
            Assert.Equal("3", Uids(new[] { DataObjectUtil.SelectSingleObject(study, "MRMultiFrameSequence[@]",
                o => ((IDataObjectReadAccess)o).GetUInt16(0x00280010)[0] == 256) })[0]);
            // No item holds a Frame, so the path yields null.
            Assert.Null(DataObjectUtil.SelectSingleObject(study, "MRMultiFrameSequence.Frame"));
            // both operands of && and || are taken, whatever the first one gives
            Assert.Equal(new[] { "2" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[Rows > 100 && (SOPInstanceUID == '9' || Rows == 128)]")));
            // Item "1" passes by its UID, and item "3" (256) passes by the bracketed range. Item
            // "2" (128) fails both sides.
            Assert.Equal(new[] { "1", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[SOPInstanceUID == '1' || (Rows < 300 && Rows > 200)]")));
            // a tag number alone tests its presence
            Assert.Equal(new[] { "1", "2", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[#00280010]")));
            // No item carries 0x00081030, so the presence test matches none.
            Assert.Empty(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[#00081030]"));
            // a null query gives the root, or no items
            Assert.Same(study, DataObjectUtil.SelectSingleObject(study, null));
            Assert.Empty(DataObjectUtil.SelectObjects(study, null));
        }

        [Fact]
        public void SelectObjects_ComparesTwoAttributesAndTakesABracketInsideAQuotedString()
        {
            // Rows and columns are 512/512, 128/256 and 256/256, so only the first and last items
            // are square.
            IDataObject study = New("Study", (0x0020000Du, "1.2"), (0x1001100Fu, new[] {
                New("MFImageObject", (0x00080018u, "1"), (0x00280010u, (ushort)512), (0x00280011u, (ushort)512)),
                New("MFImageObject", (0x00080018u, "2"), (0x00280010u, (ushort)128), (0x00280011u, (ushort)256)),
                New("MFImageObject", (0x00080018u, "3"), (0x00280010u, (ushort)256), (0x00280011u, (ushort)256)) }));

            // Both sides of == are attribute names, and each side is read from the same item.
            Assert.Equal(new[] { "1", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[Rows == Columns]")));
            // The ']' inside 'a]b' does not end the filter. No UID equals 'a]b', so Rows > 200
            // alone decides: 512 and 256 pass.
            Assert.Equal(new[] { "1", "3" }, Uids(DataObjectUtil.SelectObjects(study, "MRMultiFrameSequence[SOPInstanceUID != 'a]b' && Rows > 200]")));
        }

        [Fact]
        public void InitializeDataObject_AddsTheTypesAttributesWithoutValueAndOneEmptyItemPerSequence()
        {
            // The PIIM dictionary supplies the Series type definition and the entries for nested
            // types and sequences.
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            IDataObjectTypeDefinition seriesType = piim.GetObjectTypeDefinition("Series");
            IDataObject some = DataItemsFactoryUtil.CreateIDataObject((Broker)null);
            IDataObject all = DataItemsFactoryUtil.CreateIDataObject((Broker)null);
            IDataObject flat = DataItemsFactoryUtil.CreateIDataObject((Broker)null);

            // The three calls differ only in the recursion level (1 or 0) and the final flag. Only
            // a call with the flag set adds type 1 attributes.
            DataObjectUtil.InitializeDataObject((IPkgDataObject)some, seriesType, piim, 1, null, false);
            DataObjectUtil.InitializeDataObject((IPkgDataObject)all, seriesType, piim, 1, null, true);
            DataObjectUtil.InitializeDataObject((IPkgDataObject)flat, seriesType, piim, 0, null, true);

            // The object's type is taken from the definition it is initialised with.
            Assert.Equal("Series", some.Type);
            // type 2 and 3 attributes without value; type 1 ones only when all are asked for
            Assert.True(some.HasAttribute(0x00200011) && some.GetAttributeValue(0x00200011) == null);
            Assert.True(some.HasAttribute(0x0008103E) && some.GetAttributeValue(0x0008103E) == null);
            // 0x0020000E is a type 1 attribute, so it is added only when the flag is set.
            Assert.False(some.HasAttribute(0x0020000E));
            Assert.True(all.HasAttribute(0x0020000E) && all.GetAttributeValue(0x0020000E) == null);
            // the sequence gets one item of its nested type, itself initialised; at recursion level 0 no item
            IDataObject[] items = ((IDataObjectReadAccess)some).GetDataObject(0x1001100F);
            // The single item's type comes from the sequence's nested type, and the item is
            // initialised one level down.
            Assert.Equal("MFImageObject", items[0].Type);
            Assert.Single(items);
            Assert.Empty(items[0].AttributeTags);   // its attributes are type 1
            // With the flag set, the nested item also gets its type 1 attributes, in this order.
            Assert.Equal(new uint[] { 0x00080018, 0x10011010 }, ((IDataObjectReadAccess)all).GetDataObject(0x1001100F)[0].AttributeTags);
            // At level 0 there is no recursion, so the sequence attribute exists without any item.
            Assert.True(flat.HasAttribute(0x1001100F) && flat.GetAttributeValue(0x1001100F) == null);

            // a sequence of more than one nested type gets no item, only the attribute without value
            IDataObject state = DataItemsFactoryUtil.CreateDataObject("PresentationState", piim, "DEFAULT");
            // Sequence attributes are initialised directly from their dictionary entry, piim[tag].
            // 0x2001F023 allows several nested types, so even with the flag set it gets no item.
            DataObjectUtil.InitSequenceAttributeValue(0x2001F023, piim[0x2001F023], (IDataObjectAttributeModify)state, piim, 1, null, true);
            DataObjectUtil.InitSequenceAttributeValue(0x2001F022, piim[0x2001F022], (IDataObjectAttributeModify)state, piim, 1, null, false);
            Assert.True(state.HasAttribute(0x2001F023) && state.GetAttributeValue(0x2001F023) == null);
            // 0x2001F022 has the single nested type PresentationAspect, so it gets one item of
            // that type even with the flag cleared.
            Assert.Equal("PresentationAspect", ((IDataObjectReadAccess)state).GetDataObject(0x2001F022)[0].Type);
        }
    }
}
