/*
 * Builds Series data objects with a modality and, where given, a series number, then checks how
 * DAISortUtil sorts and groups them by tag values. Grouping puts objects equal in every given tag
 * together and orders the groups by those values. Sorting follows the dictionary's representation
 * of the tag, and children of a hierarchy level are grouped the same way. A last test orders the
 * dictionary's type and attribute definitions with the two comparers.
 */
using System.Collections;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DAISortUtilTests
    {
        private const uint Modality = 0x00080060u;
        private const uint SeriesNumber = 0x00200011u;

        /// <summary>
        /// A null number leaves SeriesNumber unset, which the sort test uses to see where objects
        /// without the tag end up.
        /// </summary>
        private static IDataObject Series(string modality, int? number)
        {
            IDataObject series = DataItemsFactoryUtil.CreateDataObject("Series", DAIDictionaryUtil.PIIMDictionary, "DEFAULT");
            DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)series, Modality, modality);
            if (number.HasValue)
            {
                DataItemsFactoryUtil.SetIInt32((IDataObjectWriteAccess)series, SeriesNumber, number.Value);
            }
            return series;
        }

        [Fact]
        public void DAISortUtil_GroupsDataObjectsEqualInAllTagsOrderedByTheTagValues()
        {
            IDataObject mr1 = Series("MR", 1), ct2 = Series("CT", 2), ct1 = Series("CT", 1), ct1b = Series("CT", 1);

            // Even with a null dictionary the groups come out ordered: CT 1 twice, then CT 2, then
            // MR 1, so the first tag decides before the second.
            ArrayList groups = new ArrayList(DAISortUtil.GroupDataObjects(new IDataObject[] { mr1, ct2, ct1, ct1b }, null, new uint[] { Modality, SeriesNumber }));

            Assert.Equal(3, groups.Count);
            Assert.Equal(2, ((ArrayList)groups[0]).Count);
            Assert.Contains((object)ct1, ((ArrayList)groups[0]).ToArray());
            Assert.Contains((object)ct1b, ((ArrayList)groups[0]).ToArray());
            Assert.Equal(new object[] { ct2 }, ((ArrayList)groups[1]).ToArray());
            Assert.Equal(new object[] { mr1 }, ((ArrayList)groups[2]).ToArray());
        }

        [Fact]
        public void DAISortUtil_SortsObjectsWithoutTheTagFirstAndByTheDictionaryRepresentation()
        {
            IDataObject ten = Series("CT", 10), nine = Series("CT", 9), none = Series("CT", null);
            List<IDataObject> list = new List<IDataObject> { ten, nine, none };

            // The list is sorted in place; the object without SeriesNumber ends up before both
            // numbered ones.
            DAISortUtil.SortDataObjects(list, DAIDictionaryUtil.PIIMDictionary, SeriesNumber);

            Assert.Equal(new[] { none, nine, ten }, list.ToArray());   // by Int32, not as text ("10" < "9")
            // For a tag the dictionary does not know, no comparer can be built, so both the
            // comparer and the grouping give null.
            Assert.Null(DAISortUtil.CreateComparer(DAIDictionaryUtil.PIIMDictionary, 0x7777AAAAu));
            Assert.Null(DAISortUtil.GroupDataObjects(new IDataObject[] { ten, nine }, DAIDictionaryUtil.PIIMDictionary, 0x7777AAAAu));
        }

        [Fact]
        public void DAISortUtil_GroupsTheChildrenOfAHierarchyLevelByTheirTags()
        {
            IDataObject ct1 = Series("CT", 1), mr2 = Series("MR", 2), ct1b = Series("CT", 1), mr1 = Series("MR", 1);
            IHierarchicalDataObject examination = (IHierarchicalDataObject)DataObjectSteps.Adopt(
                DataItemsFactoryUtil.CreateDataObject("Examination", DAIDictionaryUtil.PIIMDictionary, "DEFAULT"), ct1, mr2, ct1b, mr1);

            // Series number comes first here, so CT 1 and MR 1 both sort before MR 2, and modality
            // then puts CT 1 ahead of MR 1.
            ArrayList groups = new ArrayList(DAISortUtil.GroupChildrenByTag(examination, null, new uint[] { SeriesNumber, Modality }));

            Assert.Equal(3, groups.Count);
            Assert.Equal(2, ((ArrayList)groups[0]).Count);
            Assert.Contains((object)ct1, ((ArrayList)groups[0]).ToArray());
            Assert.Contains((object)ct1b, ((ArrayList)groups[0]).ToArray());
            Assert.Equal(new object[] { mr1 }, ((ArrayList)groups[1]).ToArray());
            Assert.Equal(new object[] { mr2 }, ((ArrayList)groups[2]).ToArray());
            // An empty tag list gives null, and so does a series that was given no children.
            Assert.Null(DAISortUtil.GroupChildrenByTag(examination, null, new uint[0]));
            Assert.Null(DAISortUtil.GroupChildrenByTag((IHierarchicalDataObject)ct1, null, new uint[] { Modality }));
        }

        [Fact]
        public void DataDefinitionComparers_SortDictionaryDefinitionsByNameAndByTag()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            OrderedCollection types = new OrderedCollection();
            types.AddAll(piim.AllObjectTypeDefinitions);
            OrderedCollection attributes = new OrderedCollection();
            attributes.AddAll(piim.AllAttributeDefinitions);

            types.QuickSort(new DataObjectTypeDefinitionComparer());
            attributes.QuickSort(new DataAttributeDefinitionComparer());

            // Strict less-than between neighbours also shows that no two definitions share a name
            // or a tag.
            for (int i = 1; i < types.Count; i++)
            {
                Assert.True(((IDataObjectTypeDefinition)types[i - 1]).Name.CompareTo(((IDataObjectTypeDefinition)types[i]).Name) < 0);
            }
            for (int i = 1; i < attributes.Count; i++)
            {
                Assert.True(((IDataAttributeDefinition)attributes[i - 1]).Tag < ((IDataAttributeDefinition)attributes[i]).Tag);
            }
            // A value that is not a definition compares as Equal instead of throwing.
            Assert.Equal(CompareResult.Equal, new DataObjectTypeDefinitionComparer().Compare("not a definition", types[0]));
        }
    }
}
