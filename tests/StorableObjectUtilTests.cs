/*
 * Tests that StorableObjectUtil.IsFullAccessCheap asks the repository client of a storable object
 * only when that client implements ICheapAccess, and otherwise reports access as cheap. Two stub
 * clients cover both cases: a plain one whose repository members all return null, and a cost-aware
 * one that reports a fixed answer. StoredObject wraps either client. Its other members throw
 * NotSupportedException or return fixed values, so a passing test also shows that
 * IsFullAccessCheap never calls the throwing ones.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Interfaces.DataAccess.Repository;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.Repository;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>A repository client as the platform's repository layer hands it to the library's caller.</summary>
    public class PlainRepositoryClient : IRepositoryClient
    {
        public IRepositoryDefinition RepositoryDefinition => null;
        public IDataRepository DataRepository => null;
        public IDataRepositoryConnection RepositoryConnection => null;
        public IRepositoryCache RepositoryCache => null;
    }

    /// <summary>A repository client that tells whether full access to its objects is cheap.</summary>
    public class CostAwareRepositoryClient : PlainRepositoryClient, ICheapAccess
    {
        public CostAwareRepositoryClient(bool cheap)
        {
            // The flag is stored as given. FullAccessAllowed is true for every instance, so
            // instances differ only in FullAccessCheap.
            FullAccessCheap = cheap;
        }

        public bool FullAccessCheap { get; }
        public bool FullAccessAllowed => true;
    }

    /// <summary>A storable object of a repository client; only its client is used here.</summary>
    public class StoredObject : IStorableObject
    {
        public StoredObject(IRepositoryClient client)
        {
            RepositoryClient = client;
        }

        public IRepositoryClient RepositoryClient { get; }
        public string ObjectType => "Patient";
        /// <summary>
        /// If IsFullAccessCheap read this member or ObjectTypeLevel, the test would fail with
        /// NotSupportedException instead of reaching its assertion.
        /// </summary>
        public IDataObject OriginalDataObject => throw new NotSupportedException();
        public ObjectTypeLevel ObjectTypeLevel => throw new NotSupportedException();
        public IDataObject Parent => null;
        public IList<IStorableObjectKey> TryGetChildKeys => null;
        public IList<IStorableObjectKey> ChildKeys { set => throw new NotSupportedException(); }
        public void Load() => throw new NotSupportedException();
    }

    public class StorableObjectUtilTests
    {
        [Fact]
        public void IsFullAccessCheap_AsksAClientThatKnowsItsCostAndElseAssumesCheap()
        {
            // A null object yields true rather than throwing, and so does a client without
            // ICheapAccess. Only a cost-aware client that answers false makes the result false.
            Assert.True(StorableObjectUtil.IsFullAccessCheap(null));
            Assert.True(StorableObjectUtil.IsFullAccessCheap(new StoredObject(new PlainRepositoryClient())));
            Assert.True(StorableObjectUtil.IsFullAccessCheap(new StoredObject(new CostAwareRepositoryClient(true))));
            Assert.False(StorableObjectUtil.IsFullAccessCheap(new StoredObject(new CostAwareRepositoryClient(false))));
        }
    }
}
