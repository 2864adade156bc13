using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Repository;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.InformationModels;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// The cache is static, so type names answered in one test stay answered in the other.
    /// </summary>
    public class IsKindOfCacheTests
    {
        /// <summary>A storable object whose content is loaded: only its type and data object are used here.</summary>
        private sealed class LoadedObject : IStorableObject
        {
            public LoadedObject(IDataObject dataObject)
            {
                OriginalDataObject = dataObject;
            }

            /// <summary>
            /// The type comes from the data object, the same source the cache reads.
            /// </summary>
            public string ObjectType => OriginalDataObject.Type;
            public IDataObject OriginalDataObject { get; }
            public ObjectTypeLevel ObjectTypeLevel => throw new NotSupportedException();
            public IDataObject Parent => null;
            public IList<IStorableObjectKey> TryGetChildKeys => null;
            public IList<IStorableObjectKey> ChildKeys { set => throw new NotSupportedException(); }
            public IRepositoryClient RepositoryClient => null;
            public void Load() => throw new NotSupportedException();
        }

        /// <summary>The key of a storable object of a type; the object itself only when it can be loaded.</summary>
        private sealed class Key : IStorableObjectKey
        {
            /// <summary>
            /// A null storable object stands for an object that cannot be loaded.
            /// </summary>
            public Key(string objectType, IStorableObject storableObject)
            {
                ObjectType = objectType;
                StorableObject = storableObject;
            }

            public string ObjectType { get; }
            public IStorableObject StorableObject { get; }
            public IRepositoryClient RepositoryClient => null;
            public string ROID => null;
        }

        [Fact]
        public void IsKindOfCache_PlacesObjectTypesInTheHierarchyAndSortsThem()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            // An MR image is a kind of Image but not of Series, which sits on another branch of
            // the hierarchy.
            Assert.True(IsKindOfCache.IsKindOf("Image", piim.GetObjectTypeDefinition("MRImage")));
            Assert.False(IsKindOfCache.IsKindOf("Series", piim.GetObjectTypeDefinition("MRImage")));

            // A Study data object sits at study level. An MR image, having no level of its own, is
            // a leaf of the other kind.
            Assert.Equal(ObjectTypeLevel.StudyLevel, IsKindOfCache.DetermineObjectTypeLevel(DataItemsFactoryUtil.CreateDataObject("Study", piim, "DEFAULT")));
            Assert.Equal(ObjectTypeLevel.OtherLeaf, IsKindOfCache.DetermineObjectTypeLevel(DataItemsFactoryUtil.CreateDataObject("MRImage", piim, "DEFAULT")));
            // A type definition works as well as a data object.
            Assert.Equal(ObjectTypeLevel.OtherNonLeaf, IsKindOfCache.DetermineObjectTypeLevel(piim.GetObjectTypeDefinition("VolumeSet")));
            Assert.True(IsKindOfCache.IsLeaf(DataItemsFactoryUtil.CreateDataObject("RTPlan", piim, "DEFAULT")));
            Assert.False(IsKindOfCache.IsLeaf(DataItemsFactoryUtil.CreateDataObject("Study", piim, "DEFAULT")));

            // Patient is the top level, 1; Image is 5, below the study and series levels.
            Assert.Equal(1, IsKindOfCache.HierarchyLevel("Patient"));
            Assert.Equal(5, IsKindOfCache.HierarchyLevel("Image"));
            // Types of one level are ordered by name.
            Assert.True(IsKindOfCache.CompareOnHierarchyLevel("PresentationState", "Image") > 0);
            string[] types = { "PresentationState", "Series", "Image", "Patient" };
            // The array is sorted in place: by level first, then by name within a level.
            IsKindOfCache.SortOnHierarchyLevel(types);
            Assert.Equal(new[] { "Patient", "Series", "Image", "PresentationState" }, types);
        }
        [Fact]
        public void IsKindOf_AsksTheDataObjectOnceAndAnswersLaterFromTheCacheOfItsTypeName()
        {
            IDataDictionary piim = DAIDictionaryUtil.PIIMDictionary;
            IDataObject ctImage = DataItemsFactoryUtil.CreateDataObject("CTImage", piim, "DEFAULT");
            // The first question asks the data object, and the answer is cached under its type
            // name.
            Assert.True(IsKindOfCache.IsKindOf("Image", ctImage));
            // the same type name, in any case, without asking the object
            Assert.True(IsKindOfCache.IsKindOf("ctimage", ctImage));
            // A null object is answered no, not an exception.
            Assert.False(IsKindOfCache.IsKindOf("Image", (IDataObject)null));

            // a storable object asks its loaded data object
            var pdf = new LoadedObject(DataItemsFactoryUtil.CreateDataObject("EncapsulatedPDF", piim, "DEFAULT"));
            // An encapsulated PDF counts as an EmbeddedDocument and not as an Image.
            Assert.True(IsKindOfCache.IsKindOf("EmbeddedDocument", pdf));
            Assert.False(IsKindOfCache.IsKindOf("Image", (IDataObject)pdf.OriginalDataObject));
            // A null storable object is answered no as well.
            Assert.False(IsKindOfCache.IsKindOf("Image", (IStorableObject)null));

            // a key loads its object the first time; afterwards the cached answer needs no object, while a question
            // not yet cached, asked of a key whose object cannot be had, is answered no
            var dose = new LoadedObject(DataItemsFactoryUtil.CreateDataObject("RTDose", piim, "DEFAULT"));
            // Order matters here. The next line works only because this one cached "Image" for
            // RTDose.
            Assert.True(IsKindOfCache.IsKindOf("Image", new Key("RTDose", dose)));
            Assert.True(IsKindOfCache.IsKindOf("Image", new Key("RTDose", null)));
            // "Series" was never asked for RTDose, and the key has no object, so the answer is no.
            Assert.False(IsKindOfCache.IsKindOf("Series", new Key("RTDose", null)));
        }
    }
}
