/*
 * Checks that FindReadWriteAllowed takes the read and write flags from media entries typed cd or
 * DVD, whatever the case of the type and the flag values, and skips other types such as USB.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.DataAccess;
using static Zentevik.EvvaVex.Private.Base.Utilities.Tests.DataObjectSteps;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class MediaUtilTests
    {
        [Fact]
        public void FindReadWriteAllowed_ReadsTheFlagsOfCdAndDvdEntries()
        {
            var media = new[]
            {
                New("DICOMRemovableMediaRepository", (0x30011044u, "cd"), (0x30011045u, "TRUE"), (0x30011046u, "false")),
                New("DICOMRemovableMediaRepository", (0x30011044u, "DVD")),
                New("DICOMRemovableMediaRepository", (0x30011044u, "USB"), (0x30011045u, "TRUE"), (0x30011046u, "TRUE")),
            };

            // The DVD entry has no flags at all, yet both of its results come out true.
            MediaUtil.FindReadWriteAllowed(media, out bool cdRead, out bool cdWrite, out bool dvdRead, out bool dvdWrite);

            Assert.Equal((true, false, true, true), (cdRead, cdWrite, dvdRead, dvdWrite));
        }
    }
}
