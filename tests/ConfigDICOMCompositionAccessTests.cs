/*
 * Checks ConfigDICOMCompositionAccess and the static AssociationContexts against a configuration
 * whose local node Here lists two store object conversions and one Store association context. The
 * access object must be initialised once with the local DICOM node before lookups. Conversions are
 * then found by object type name, and AssociationContexts answers whether a SOP belongs to a named
 * context.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Config;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using Zentevik.EvvaVex.Private.Base.Utilities.Dicom;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Interfaces.DataAccess.DataObject;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    [Collection("Configuration")]
    public class ConfigDICOMCompositionAccessTests
    {
        [Fact]
        public void ConfigDICOMCompositionAccess_FindsTheConversionOfAnObjectTypeAndContextsTheirSops()
        {
            using (var dir = new TempFolder())
            {
                ConfigurationAccessLayer cal = ConfigurationAccessLayerTests.UseConfiguration(dir.File("SetupRegistry.xml",
                    "<DataObject Kind='PersistentDataObject' Type='Configuration'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='LocalDefaults'>" +
                    "<Attribute Name='LocalDICOMRepositoryID'><Value>Here</Value></Attribute></DataObject>" +
                    "<DataObject Kind='PersistentDataObject' Type='System'><Children>" +
                    "<DataObject Kind='PersistentDataObject' Type='DICOMNetworkRepository'>" +
                    "<Attribute Name='RepositoryID'><Value>Here</Value></Attribute>" +
                    "<Attribute Tag='30011078' PMSVR='DATA_OBJECT'><DataObject Kind='DataObject' Type='ObjectConversions'>" +
                    "<Attribute Tag='3001107B' PMSVR='DATA_OBJECT_ARRAY'>" +
                    "<DataObject Kind='DataObject' Type='ObjectConversion'><Attribute Tag='3001107C' PMSVR='STRING'><Value>CTImage</Value></Attribute></DataObject>" +
                    "<DataObject Kind='DataObject' Type='ObjectConversion'><Attribute Tag='3001107C' PMSVR='STRING'><Value>MRImage</Value></Attribute>" +
                    "<Attribute Tag='30011088' PMSVR='STRING'><Value>1.2.840.10008.1.2</Value></Attribute></DataObject>" +
                    "</Attribute></DataObject></Attribute>" +
                    "<Attribute Tag='300110B8' PMSVR='DATA_OBJECT_ARRAY'><DataObject Kind='DataObject' Type='AssociationContext'>" +
                    "<Attribute Tag='300114DE' PMSVR='STRING'><Value>Store</Value></Attribute>" +
                    "<Attribute Tag='30011021' PMSVR='STRING_ARRAY'><Value>1.2.3</Value><Value>1.2.4</Value></Attribute></DataObject></Attribute>" +
                    "</DataObject></Children></DataObject></Children></DataObject>"));

                var access = new ConfigDICOMCompositionAccess();
                // A lookup before Init throws FailException, so Init has to come first.
                Assert.Throws<FailException>(() => access.GetObjectConversionForStore("MRImage"));
                access.Init(cal.LocalDICOMNetworkRepository);
                // A second Init on the same object also throws; an instance is initialised only
                // once.
                Assert.Throws<FailException>(() => access.Init(cal.LocalDICOMNetworkRepository));
                // The name is matched regardless of case: "mrimage" finds the MRImage conversion,
                // and its 30011088 string is read back from it.
                Assert.Equal("1.2.840.10008.1.2", DAIUtil.GetStringValue(access.GetObjectConversionForStore("mrimage"), 0x30011088u));
                // An object type without a conversion gives null, not an exception.
                Assert.Null(access.GetObjectConversionForStore("SRDocument"));
                // Retrieve conversions are looked up separately from store ones; this node defines
                // none, so the result is null even for MRImage.
                Assert.Null(access.GetObjectConversionForRetrieve("MRImage"));

                // The Store context lists 1.2.3 and 1.2.4, so 1.2.4 is in and 1.2.5 is out.
                Assert.True(AssociationContexts.IsSOPConfiguredForContext("1.2.4", "Store"));
                Assert.False(AssociationContexts.IsSOPConfiguredForContext("1.2.5", "Store"));
                // QueryRetrieve appears nowhere in this configuration, yet 1.2.5 counts as
                // configured for it.
                Assert.True(AssociationContexts.IsSOPConfiguredForContext("1.2.5", "QueryRetrieve"));

                // Switches back to the shipped file before the temporary folder is removed.
                ConfigurationAccessLayerTests.UseConfiguration("SetupRegistry.xml");
            }
        }
    }
}
