using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace Zentevik.EvvaVex.Private.Base.Utilities.BuildTasks
{
    /// <summary>
    /// This task has no use as part of the build. It is used once during the development of Platform to find the current directory.
    /// Since the current directory (as opposed to the base directory of the app domain) is 
    /// not set by nant/noce, we needed a way to get the correct current directory.
    /// </summary>
    public class CurrentDir : Task
    {
        private ITaskItem current;

        /// <summary>
        /// Gets the Output directory
        /// </summary>
        [Output]
        public ITaskItem CurrentDirectory
        {
            // Stays null until Execute has run.
            get { return current; }
        }

        /// <summary>
        /// The method that gets called in specs. cs-MSBuild task
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Takes the directory of the project file running this task, not the process current
            // directory. Example: "C:\src\a\b.csproj" gives "C:\src\a".
            string project = BuildEngine.ProjectFileOfTaskNode;
            string projectdir = Path.GetDirectoryName(project);
            current = new TaskItem(projectdir);
            return true;
        }
    }
}
