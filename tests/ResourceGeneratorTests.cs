/*
 * Checks the resource generator's entry point, which takes a list file and an existing .resx and
 * adds the images the list names. Each image is stored under its file name without extension. It
 * returns 0 on success and 1 when the list cannot be read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;
using Generator = Zentevik.EvvaVex.Private.Base.Utilities.ResourceGenerator.ResourceGenerator;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class ResourceGeneratorTests
    {
        [Fact]
        public void Main_PutsTheListedImagesIntoTheResx()
        {
            using (var dir = new TempFolder())
            {
                using (var bitmap = new Bitmap(3, 2))
                {
                    // A PNG and a BMP are saved so that more than one image format is covered. The
                    // 3x2 size is read back later to show the pixels came through.
                    bitmap.Save(dir.File("arrow.png"), ImageFormat.Png);
                    bitmap.Save(dir.File("grid.bmp"), ImageFormat.Bmp);
                }
                // This text file matches neither listed pattern, so the final count checks that it
                // stays out of the resx.
                dir.File("notes.txt", "not an image");
                // The list holds a '#' line and two wildcard paths rather than plain names. The
                // count of 3 later shows that the '#' line adds nothing and each pattern expands
                // to the matching files.
                dir.File("list.txt", "# images\n" + dir.File("*.png") + "\n" + dir.File("*.bmp") + "\n");
                // Mono's ResXResourceWriter cannot write an empty .resx, so the tool adds to an existing one here.
                dir.WriteResx("icons.resx", ("title", "Icons"));

                // The list path comes first and the resx path second.
                Assert.Equal(0, Generator.Main(new[] { dir.File("list.txt"), dir.File("icons.resx") }));

                Dictionary<string, object> values = dir.ReadResx<object>("icons.resx");
                Assert.Equal("Icons", values["title"]);
                Assert.Equal(new Size(3, 2), Assert.IsAssignableFrom<Image>(values["arrow"]).Size);
                Assert.IsAssignableFrom<Image>(values["grid"]);
                // The three entries are the existing title plus one per image.
                Assert.Equal(3, values.Count);
            }
        }

        [Fact]
        public void Main_ReturnsOneForAListThatCannotBeReadOrWrongArguments()
        {
            using (var dir = new TempFolder())
            {
                dir.WriteResx("icons.resx", ("title", "Icons"));
                Assert.Equal(1, Generator.Main(new[] { dir.File("missing.txt"), dir.File("icons.resx") }));
                // This call also names a target that is not a .resx, and the list is still
                // missing, so it returns 1 again.
                Assert.Equal(1, Generator.Main(new[] { dir.File("missing.txt"), dir.File("icons.txt") }));
            }
        }
    }
}
