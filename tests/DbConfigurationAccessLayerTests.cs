/*
 * Exercises DbConfigurationAccessLayer against a temporary SetupRegistry.xml written from
 * ConfigurationAccessLayerTests.Configuration. StoreObject and DeleteObject change only the
 * layer's cache, and SaveCache writes the file. ClearCache reloads from the file, and Save on one
 * read object writes it through at once.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Public.Base.Foundation.ToolKit.DataAccess;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, so tests that switch the shared
    /// configuration file do not overlap.
    /// </summary>
    [Collection("Configuration")]
    public class DbConfigurationAccessLayerTests
    {
        [Fact]
        public void DbConfigurationAccessLayer_SaveCacheWritesAddedAndRemovedChildrenOnce()
        {
            using (var dir = new TempFolder())
            {
                string file = dir.File("SetupRegistry.xml", ConfigurationAccessLayerTests.Configuration);
                ConfigurationAccessLayerTests.UseConfiguration(file);
                DbConfigurationAccessLayer db = DbConfigurationAccessLayer.Instance;

                // The test configuration holds two DICOMNetworkRepository entries, THERE_AE and
                // HERE_AE.
                Assert.Equal(2, db.QueryHelper("DICOMNetworkRepository", null, null).Count);
                IPersistentDataObject system = (IPersistentDataObject)db.LocalSystem;
                IPersistentDataObject there = (IPersistentDataObject)db.GetDICOMNetworkRepository("THERE_AE");
                IDataObject added = DataItemsFactoryUtil.CreateDataObject("DICOMNetworkRepository");
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)added, RepositoryID.Value, "Added");

                // Changes stay in the cache until SaveCache; the removed node is deleted once, the added one stored.
                db.StoreObject(added, system, out IPersistentDataObject stored);
                db.DeleteObject(there);
                // Before SaveCache, the deleted node is still in the file.
                Assert.Contains("THERE_AE", File.ReadAllText(file));
                db.SaveCache();
                string saved = File.ReadAllText(file);
                Assert.Contains("Added", saved);
                Assert.DoesNotContain("THERE_AE", saved);

                // after a reload (its own, then another access layer's) the objects read are those of the configuration
                db.ClearCache();
                Assert.NotNull(db.GetDICOMNetworkRepository("HERE_AE"));
                // The other access layer's cache is cleared as well. The object saved next is
                // still read through db, and its change reaches the same file.
                ConfigurationAccessLayer.Instance.ClearCache();
                IPersistentDataObject here = (IPersistentDataObject)db.GetDICOMNetworkRepository("HERE_AE");
                DataItemsFactoryUtil.SetIString((IDataObjectWriteAccess)here, AETitle.Value, "MOVED_AE");
                here.Save();
                Assert.Contains("MOVED_AE", File.ReadAllText(file));

                // Points the configuration back at the usual file name, so later tests in the
                // collection do not use the temporary file.
                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
