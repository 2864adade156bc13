using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class DicomUIDGeneratorTests
    {
        [Fact]
        public void DicomUIDGenerator_MakesUniqueValidUidsUnderTheRootAndSerialNumber()
        {
            DicomUIDGenerator.Init("1.2.826.0.1.3680043.2.1143", "SN-00420");
            Assert.True(DicomUIDGenerator.Initialized);

            var uids = new HashSet<string>();
            for (int i = 0; i < 1000; i++)
            {
                string uid = DicomUIDGenerator.DicomUID;
                Assert.StartsWith("1.2.826.0.1.3680043.2.1143.420.", uid);
                Assert.InRange(uid.Length, 1, 64);
                Assert.Matches(new Regex(@"^(0|[1-9][0-9]*)(\.(0|[1-9][0-9]*))*$"), uid);
                Assert.True(uids.Add(uid), uid);
            }
        }
    }
}
