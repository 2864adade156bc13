/*
 * Builds a CRC check file for a folder tree with -calculate and verifies the unchanged tree. It
 * then changes one file, deletes one and adds one, and checks that verification fails and lists
 * each change in its own property.
 */
using System.IO;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.CRC;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CRCCheckTests
    {
        [Fact]
        public void CRCCheck_MakesAFolderCheckFileThenVerifyReportsAddedMissingAndCorruptFiles()
        {
            using (var dir = new TempFolder())
            using (var outDir = new TempFolder())
            {
                string a = dir.File("a.txt", "alpha");
                string b = dir.File("b.txt", "beta");
                Directory.CreateDirectory(Path.Combine(dir.Path, "sub"));
                string c = dir.File(Path.Combine("sub", "c.txt"), "gamma");
                // The check file is kept in a separate folder so that it is not part of the tree
                // being checked.
                string list = outDir.File("crc.bin");
                var calc = new CRCCalculate();

                var make = new CRCCheck();
                make.Init("-indir " + dir.Path + " -out " + list + " -calculate", calc, null);
                Assert.True(make.Run());

                var verifier = new CRCVerify();
                verifier.Init(calc);
                var check = new CRCCheck();
                check.Init("-indir " + dir.Path + " -verify -crccheckfile " + list, calc, verifier);
                Assert.True(check.Run());
                // A clean run leaves CorruptFiles null rather than empty.
                Assert.Null(check.CorruptFiles);

                File.WriteAllText(a, "ALPHA");
                File.Delete(b);
                string d = dir.File("d.txt", "delta");
                // The same CRCCheck object is initialised again for the second run.
                check.Init("-indir " + dir.Path + " -verify -crccheckfile " + list, calc, verifier);
                Assert.False(check.Run());
                Assert.Equal(new[] { a }, check.CorruptFiles);
                Assert.Equal(new[] { b }, check.MissingFiles);
                Assert.Equal(new[] { d }, check.AddedFiles);
            }
        }
    }
}
