/*
 * Runs the CurrentDir build task inside a generated MSBuild project in a temporary folder, then
 * reads the build output to see that the task reports that folder.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class CurrentDirTests
    {
        [Fact]
        public void CurrentDir_GivesTheProjectsFolder()
        {
            using (var dir = new TempFolder())
            {
                int code = dir.XBuild(typeof(CurrentDir),
                    "<CurrentDir><Output TaskParameter=\"CurrentDirectory\" PropertyName=\"Here\" /></CurrentDir>" +
                    "<Message Text=\"HERE=$(Here)|\" Importance=\"high\" />", out string output);

                Assert.True(code == 0, output);
                // The bar after the property marks where the value ends, so a path that merely
                // starts with the folder would not match.
                Assert.Contains("HERE=" + dir.Path + "|", output);
            }
        }
    }
}
