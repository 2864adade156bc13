using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class IsKindOfCacheTests
    {
        [Fact]
        public void IsKindOfCache_PlacesObjectTypesInTheHierarchyAndSortsThem()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            Assert.True(IsKindOfCache.IsKindOf("Image", piim.GetObjectTypeDefinition("MRImage")));
            Assert.False(IsKindOfCache.IsKindOf("Series", piim.GetObjectTypeDefinition("MRImage")));

            Assert.Equal(ObjectTypeLevel.StudyLevel, IsKindOfCache.DetermineObjectTypeLevel(DataItemsFactoryUtil.CreateDataObject("Study", piim, "DEFAULT")));
            Assert.Equal(ObjectTypeLevel.OtherLeaf, IsKindOfCache.DetermineObjectTypeLevel(DataItemsFactoryUtil.CreateDataObject("MRImage", piim, "DEFAULT")));
            Assert.Equal(ObjectTypeLevel.OtherNonLeaf, IsKindOfCache.DetermineObjectTypeLevel(piim.GetObjectTypeDefinition("VolumeSet")));
            Assert.True(IsKindOfCache.IsLeaf(DataItemsFactoryUtil.CreateDataObject("RTPlan", piim, "DEFAULT")));
            Assert.False(IsKindOfCache.IsLeaf(DataItemsFactoryUtil.CreateDataObject("Study", piim, "DEFAULT")));

            Assert.Equal(1, IsKindOfCache.HierarchyLevel("Patient"));
            Assert.Equal(5, IsKindOfCache.HierarchyLevel("Image"));
            // Types of one level are ordered by name.
            Assert.True(IsKindOfCache.CompareOnHierarchyLevel("PresentationState", "Image") > 0);
            string[] types = { "PresentationState", "Series", "Image", "Patient" };
            IsKindOfCache.SortOnHierarchyLevel(types);
            Assert.Equal(new[] { "Patient", "Series", "Image", "PresentationState" }, types);
        }
    }
}
