/*
 * Edits data objects of the PIIM dictionary with DAIUpdateUtil and checks the results through
 * DAIUtil. The first test renames, moves, copies, removes and bulk-moves attributes, appends to a
 * sequence, and strips private attributes, also inside nested items. It then checks that no nested
 * type is written where the sequence takes a single type. The second test builds a light sequence
 * holding items of different types, one with its own nested sequence, and checks which items get
 * their type written.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAIUpdateUtilTests
    {
        private const uint Modality = 0x00080060;
        private const uint SeriesDescription = 0x0008103E;
        private const uint SopInstanceUid = 0x00080018;
        private const uint RequestAttributesSequence = 0x00400275;
        private const uint ModalityLutSequence = 0x00283000;
        private const uint PmsNestedType = 0x200110C1;
        /// <summary>
        /// PrivateA and PrivateB sit in odd group 0019, so RemoveNonDICOMAttributes takes them away
        /// while the even-group tags stay.
        /// </summary>
        private const uint PrivateA = 0x00191001;
        private const uint PrivateB = 0x00191002;
        private const uint LightSequence = 0x2001F023;

        [Fact]
        public void Update_RenamesMovesExtendsAndStripsNonDicomAttributesInPlace()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IDataObject from = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            IDataObject to = DataItemsFactoryUtil.CreateDataObject("Series", dictionary, "DEFAULT");
            DAIUtil.SetInt32Value(from, PrivateA, 5);
            DAIUtil.SetStringValue(from, Modality, "MR");
            DAIUtil.SetStringValue(from, SeriesDescription, "head");

            // a renamed attribute keeps value and representations
            DAIUpdateUtil.ChangeDataAttributeTag(from, PrivateA, PrivateB);
            Assert.False(from.HasAttribute(PrivateA));
            Assert.Equal(5, DAIUtil.GetInt32Value(from, PrivateB));
            Assert.Equal(DICOMValueRep.SL, DAIUtil.GetDicomValueRepresentation(from, PrivateB));

            DAIUpdateUtil.MoveDataAttribute(Modality, from, to);
            // With the last argument false the attribute is copied under PrivateA and stays in
            // from. The overload above moves the attribute and leaves nothing behind.
            DAIUpdateUtil.MoveDataAttribute(SeriesDescription, from, PrivateA, to, false);
            Assert.False(from.HasAttribute(Modality));
            Assert.Equal("MR", DAIUtil.GetStringValue(to, Modality));
            Assert.Equal(DICOMValueRep.CS, DAIUtil.GetDicomValueRepresentation(to, Modality));
            Assert.Equal("head", DAIUtil.GetStringValue(to, PrivateA));
            Assert.Equal("head", DAIUtil.GetStringValue(from, SeriesDescription));
            DAIUpdateUtil.RemoveDataAttribute(from, SeriesDescription);
            // By now from holds only PrivateB, so moving all attributes leaves from empty and puts
            // the renamed value 5 into to.
            DAIUpdateUtil.MoveAllAttributes(from, to);
            Assert.Equal(0, from.NumberOfAttributes);
            Assert.Equal(5, DAIUtil.GetInt32Value(to, PrivateB));

            // extending a sequence appends the new items
            IDataObject first = Item(dictionary);
            IDataObject second = Item(dictionary);
            // The first call starts the sequence and the second appends to it, so the items keep
            // the order of the calls.
            DAIUpdateUtil.ExtendPMSDataObjectArrayValue(to, RequestAttributesSequence, new[] { first });
            DAIUpdateUtil.ExtendPMSDataObjectArrayValue(to, RequestAttributesSequence, new[] { second });
            Assert.Equal(new[] { first, second }, DAIUtil.GetDataObjectArrayValue(to, RequestAttributesSequence));

            // odd (private) groups go, also inside nested items
            DAIUpdateUtil.RemoveNonDICOMAttributes((IDataObjectModify)to);
            // Before stripping, to holds Modality, PrivateA, PrivateB and the sequence; only the
            // two even-group tags remain, in this order.
            Assert.Equal(new[] { Modality, RequestAttributesSequence }, to.AttributeTags);
            Assert.False(second.HasAttribute(PrivateA));
            // Inside the items, only the private Int32 goes; the SOP instance UID stays.
            Assert.Equal("1.2.3", DAIUtil.GetStringValue(second, SopInstanceUid));

            // the nested type is only written down where a sequence may hold several types
            DAIUtil.SetDataObjectArrayValue(to, ModalityLutSequence, new[] { Item(dictionary) });
            DAIUpdateUtil.CheckForAddingNestedTypeAttribute(to.GetAttribute(ModalityLutSequence), dictionary);
            Assert.False(DAIUtil.GetDataObjectArrayValue(to, ModalityLutSequence)[0].HasAttribute(PmsNestedType));
        }

        [Fact]
        public void CheckForAddingNestedTypeAttribute_WritesTheItemTypeWhereTheSequenceAllowsSeveralTypes()
        {
            IDataDictionary dictionary = DAIDictionaryUtil.PIIMDictionary;
            IDataObject state = DataItemsFactoryUtil.CreateDataObject("PresentationState", dictionary, "DEFAULT");
            IDataObject parallel = DataItemsFactoryUtil.CreateDataObject("ParallelLight", dictionary, "DEFAULT");
            IDataObject ambient = DataItemsFactoryUtil.CreateDataObject("AmbientLight", dictionary, "DEFAULT");
            IDataObject diverging = DataItemsFactoryUtil.CreateDataObject("DivergingLight", dictionary, "DEFAULT");
            // The ambient item already names a type and holds its own light sequence, so both the
            // keep rule and the walk into nested sequences are covered.
            DAIUtil.SetStringValue(ambient, PmsNestedType, "Kept");
            DAIUtil.SetDataObjectArrayValue(ambient, LightSequence, new[] { diverging });
            DAIUtil.SetDataObjectArrayValue(state, LightSequence, new[] { parallel, ambient });

            // Only the sequence attribute and the dictionary are passed; the items are changed in
            // place, so the assertions read the same objects.
            DAIUpdateUtil.CheckForAddingNestedTypeAttribute(state.GetAttribute(LightSequence), dictionary);

            Assert.Equal("ParallelLight", DAIUtil.GetStringValue(parallel, PmsNestedType));
            Assert.Equal("Kept", DAIUtil.GetStringValue(ambient, PmsNestedType));   // an item that names its type keeps it
            Assert.Equal("DivergingLight", DAIUtil.GetStringValue(diverging, PmsNestedType));   // also in the items' sequences
        }

        /// <summary>
        /// Builds a sequence item with a UID that must survive stripping and a private Int32 that
        /// must go.
        /// </summary>
        private static IDataObject Item(IDataDictionary dictionary)
        {
            IDataObject item = DataItemsFactoryUtil.CreateDataObject("PresentationAspect", dictionary, "DEFAULT");
            DAIUtil.SetStringValue(item, SopInstanceUid, "1.2.3");
            DAIUtil.SetInt32Value(item, PrivateA, 1);
            return item;
        }
    }
}
